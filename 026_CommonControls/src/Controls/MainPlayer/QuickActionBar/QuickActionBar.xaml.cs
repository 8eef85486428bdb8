/*
 * Quick action bar control whose only code-behind behavior is opening a file in the comparison
 * source player through the CompareSource OpenFile command.
 */
using CommonControls.Code.MainPlayer.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.QuickActionBar
{
    public partial class QuickActionBar : UserControl
    {
        static QuickActionBar()
        {
            // Makes WPF look up this control's style by its own type key rather than
            // UserControl's.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(QuickActionBar), new FrameworkPropertyMetadata(typeof(QuickActionBar)));
        }

        public QuickActionBar()
        {
            CommandBindings.Add(new CommandBinding(CompareSource.CompareSource.Commands.OpenFile, this.OpenFile_Executed));

            InitializeComponent();
        }

        void OpenFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The null-conditional access turns the command into a no-op when no comparison source
            // controller exists.
            var axController = AXPlayerController.Instance().Comparison_CompareSource_OCX?.Value;

            if (axController == null) return;
            axController.BrowseAsset();
        }
    }
}
