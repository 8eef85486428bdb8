/*
 * Code-behind for a XAML resource dictionary; its constructor adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.QuickActionBar
{
    public partial class Generic : ResourceDictionary
    {
        public Generic()
        {
        }
    }
}
