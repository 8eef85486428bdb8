/*
 * Code-behind for a WPF resource dictionary, with only an empty constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.PlaybackButtons
{
    public partial class Generic : ResourceDictionary
    {

        public Generic()
        {
        }
    }
}
