/*
 * Builds the ComponentResourceKey for the mute button resource on the first read of RK_muteButton,
 * then returns the cached instance on later reads.
 */
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MuteButton
{
    public class Generic
    {
     
       static     private ResourceKey _RK_muteButton;

       public static ResourceKey RK_muteButton
        {
            get
            {
                if (Generic._RK_muteButton == null)
                    Generic._RK_muteButton = (ResourceKey)new ComponentResourceKey(typeof(Generic), "RK_muteButton");
                return Generic._RK_muteButton;
            }
        }

       
    }
}
