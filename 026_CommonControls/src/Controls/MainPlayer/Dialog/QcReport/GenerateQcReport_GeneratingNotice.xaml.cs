/*
 * Code-behind for a user control whose content comes entirely from its XAML; the constructor only
 * loads that markup.
 */
using CommonControls.Code.MainPlayer.AnnotationProject.QCReport;
using IXVELIO.WPF.Windows;
using IXVELIO.WPF.Windows.RWindow;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.Dialog.QcReport
{
    public partial class GenerateQcReport_GeneratingNotice : UserControl
    {
        public GenerateQcReport_GeneratingNotice()
        {
            InitializeComponent();
        }
    }
}
