/*
 * User control that shows a report in an embedded web browser. The report comes either from a URL
 * passed to LoadContent or from an XML file the user picks through a menu item. It also exposes
 * PropertyChanged for bindings.
 */
using CommonControls.Code.MainPlayer.DataTypeHandle;
using Microsoft.Win32;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace CommonControls.Controls.MainPlayer.ReportViewer
{
    public partial class ReportViewer : UserControl, INotifyPropertyChanged
    {
        public ReportViewer()
        {            
            InitializeComponent();
        }

        #region Metadata Report
        public void LoadContent(string sUrl)
        {
            // Navigates the browser directly, so the argument may be a web address or a local file
            // path such as the dialog's FileName.
            webBrowser.Navigate(sUrl);
        }
        #endregion


        private void menuItemLoadReport_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog oSelectDialog = new OpenFileDialog();
            oSelectDialog.Filter = "XML files|*.xml|All files (*.*)|*.*";

            if (oSelectDialog.ShowDialogWithoutException(null) == true)
                LoadContent(oSelectDialog.FileName);

            return;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
