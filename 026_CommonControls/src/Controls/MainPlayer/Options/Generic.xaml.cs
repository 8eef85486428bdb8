/*
 * Code-behind for a XAML resource dictionary; its constructor does no setup.
 */
using System.Windows;

namespace CommonControls.Controls.MainPlayer.Options
{
    public partial class Generic : ResourceDictionary
    {
        public Generic()
        {
        }
    }
}
