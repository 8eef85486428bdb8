/*
 * Provides the content of the import-certificate dialog. Browse commands fill the private key path
 * and the public certificate path in an ImportCertificateData, and Import passes that data to the
 * certificate manager of dcpMgr. The opener must set dcpMgr before Import can do anything. After a
 * successful import, or on Cancel, the control closes the window that hosts it; after a failed
 * import the window stays open so the paths can be corrected.
 */
namespace CommonControls.Controls.DCP.Encryption.DCPManager.ImportCertificate
{
    #region

    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using IXVELIO.DataTypeHandle;

    using CommonControls.Code.DCP.Encryption;
    using static CommonControls.Code.DCP.Encryption.CertificateManager;
    using CommonControls.Code.MainPlayer;
    using CommonControls.Code.MainPlayer.Data;
    using CommonControls.Code.MainPlayer.DataTypeHandle;

    #endregion

    /// <summary>
    /// Interaction logic for ImportCertificate.xaml
    /// </summary>
    public partial class ImportCertificate : UserControl, INotifyPropertyChanged
    {
        #region Static
        
        /// <summary>RoutedUICommand for BrowsePrivateKey button</summary>
        public static readonly RoutedUICommand CMD_BrowsePrivateKey = new RoutedUICommand(resources.Strings.DCPManager_ImportCertificate_Browse, "BrowsePrivateKey", typeof(ImportCertificate));
        /// <summary>RoutedUICommand for BrowsePublicCert button</summary>
        public static readonly RoutedUICommand CMD_BrowsePublicCert = new RoutedUICommand(resources.Strings.DCPManager_ImportCertificate_Browse, "BrowsePublicCert", typeof(ImportCertificate));
        /// <summary>RoutedUICommand for Import button</summary>
        public static readonly RoutedUICommand CMD_Import = new RoutedUICommand(resources.Strings.DCPManager_ImportCertificate_Import, "ImportCertificate", typeof(ImportCertificate));
        /// <summary>The RoutedUICommand for the Cancel button</summary>
        public static readonly RoutedUICommand CMD_Cancel = new RoutedUICommand(resources.Strings.Cancel, "Cancel", typeof(ImportCertificate));
        
        /// <summary>
        /// Created lazily on first read and cached, so every call returns the same key instance.
        /// </summary>
        private static ResourceKey _RK_container;
        /// <summary>The ResourceKey for an <see cref="ImportCertificate" /> instance.</summary>
        public static ResourceKey RK_container
        {
            // The key is scoped to the DCPManager type rather than to ImportCertificate, so the
            // resource is looked up among DCPManager's component resources.
            get { return ImportCertificate._RK_container ?? (ImportCertificate._RK_container = new ComponentResourceKey(typeof(global::CommonControls.Controls.DCP.Encryption.DCPManager.DCPManager), "RK_container")); }
        }
       #endregion

        #region Instance

        private ImportCertificateData _data;
        private DCPManagerData _dcpMgr;

        public ImportCertificateData data
        {
            get
            {
                return this._data;
            }

            set
            {
                if (Object.Equals(this._data, value))
                {
                    return;
                }

                this._data = value;
                this.OnPropertyChanged("data");
            }
        }
        public DCPManagerData dcpMgr
        {
            get
            {
                return this._dcpMgr;
            }

            set
            {
                if (Object.Equals(this._dcpMgr, value))
                {
                    return;
                }

                this._dcpMgr = value;
                this.OnPropertyChanged("dcpMgr");
            }
        }
        #region Lifecycle

        public ImportCertificate()
        {
            // Data is created before the bindings and InitializeComponent, so the XAML bindings
            // and CMD_Import_CanExecute never read a null data object.
            this.data = new ImportCertificateData();

            this.CommandBindings.Add(new CommandBinding(ImportCertificate.CMD_BrowsePrivateKey, this.CMD_BrowsePrivateKey_Executed));
            this.CommandBindings.Add(new CommandBinding(ImportCertificate.CMD_BrowsePublicCert, this.CMD_BrowsePublicCert_Executed));
            this.CommandBindings.Add(new CommandBinding(ImportCertificate.CMD_Import, this.CMD_Import_Executed, this.CMD_Import_CanExecute));
            this.CommandBindings.Add(new CommandBinding(ImportCertificate.CMD_Cancel, this.CMD_Cancel_Executed));

            this.InitializeComponent();
        }

        #endregion
        #region Actions

        private void CMD_BrowsePrivateKey_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            var ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Multiselect = false;
            // Only one private key file can be chosen; cancelling the dialog leaves the previous
            // path unchanged.
            ofd.SetFilters(Code.DCP.Encryption.CertificateManager.FileDialogFilter.PrivateKeyImport);
            if (ofd.ShowDialogWithoutException(null).GetValueOrDefault())
            {
                this.data.privateKeyPath = ofd.FileName;
            }
        }
        private void CMD_BrowsePublicCert_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            var ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Multiselect = false;
            // Uses the same filter as the public certificate export, so the file types that can be
            // exported can also be picked here.
            ofd.SetFilters(Code.DCP.Encryption.CertificateManager.FileDialogFilter.PublicCertificateSave);
            if (ofd.ShowDialogWithoutException(null).GetValueOrDefault())
            {
                this.data.publicCertPath = ofd.FileName;
            }
        }

        private void CMD_Import_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            // Without a certificate manager to import into, the command does nothing.
            if (this.dcpMgr == null)
            {
                return;
            }

            // Starts as OK so the import goes ahead when no prompt is shown: when the status is
            // MISSING, or outside GUI mode.
            var confirmResult = MessageBoxResult.OK;
            // A confirmation is asked for only when a certificate already exists, because the
            // import will replace it.
            if (this.dcpMgr.certMgr.certificate.status != Certificate.Status.MISSING)
            {
                if (AXPlayerController.Instance(null, false, null).isGUIMode())
                {
                    confirmResult = MessageBox.Show(resources.Strings.DCPManager_ImportCertificate_Import_ConfirmPromptContent, resources.Strings.DCPManager_ImportCertificate_Import_ConfirmPromptTitle, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                }
            }
            if (confirmResult == MessageBoxResult.OK)
            {
                try
                {
                    // Any exception from the import skips the success message and the close, and
                    // is shown only in GUI mode.
                    this.dcpMgr.certMgr.ImportCertifcate(this.data);

                    if (AXPlayerController.Instance(null, false, null).isGUIMode())
                    {
                        MessageBox.Show(resources.Strings.DCPManager_ImportCertificate_ImportSuccess_MessageBoxContent, resources.Strings.DCPManager_ImportCertificate_ImportSuccess_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                    }

                    // Closes the window that hosts this control, which ends the ShowDialog call
                    // made by the opener.
                    Window.GetWindow(this).Close();
                }
                catch (Exception ex)
                {
                    if (AXPlayerController.Instance(null, false, null).isGUIMode())
                    {
                        MessageBox.Show(ex.Message, resources.Strings.DCPManager_ImportCertificate_ImportError_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
        }
        private void CMD_Cancel_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }
        private void CMD_Import_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            // Only the private key path is required; an empty public certificate path does not
            // disable Import.
            e.CanExecute = !this.data.privateKeyPath.IsNullOrEmpty();
        }
        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        ///<param name="propertyName">Name of the property that changed</param>
        public virtual void OnPropertyChanged(String propertyName)
        {
            // Copying the handler to a local keeps an unsubscribe between the check and the call
            // from causing a null call.
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #endregion
    }
}
