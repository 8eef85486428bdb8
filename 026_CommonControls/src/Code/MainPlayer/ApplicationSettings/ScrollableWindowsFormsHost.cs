/*
 * Subclasses WindowsFormsHost with no added members; construction just runs the base constructor.
 */
using System.Windows.Forms.Integration;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    public class ScrollableWindowsFormsHost : WindowsFormsHost
    {
        public ScrollableWindowsFormsHost()
        {
        }
    }
}
