/*
 * Provides the DCP encryption management panel, which runs certificate and KDM (key delivery
 * message) commands against a shared DCPManagerData. The static constructor registers the data
 * property and the default style, and each constructor runs Prepare before InitializeComponent so
 * that the command bindings and data exist before the XAML binds. The KDM list box comes from the
 * control template in OnApplyTemplate, and the KDM handlers use it to keep a sensible selection
 * after a list change, an import or a removal. Every prompt is shown only in GUI mode; in any
 * other mode the action goes ahead as if the user had confirmed.
 */
namespace CommonControls.Controls.DCP.Encryption.DCPManager
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using IXVELIO.DataTypeHandle;
    using IXVELIO.WPF.Windows.RWindow;

    using CommonControls.Code.DCP.Encryption;
    using static CommonControls.Code.DCP.Encryption.CertificateManager;
    using static CommonControls.Code.DCP.Encryption.KDMs;
    using CommonControls.Code.MainPlayer;
    using CommonControls.Code.MainPlayer.Data;
    using CommonControls.Code.MainPlayer.DataTypeHandle;

    public partial class DCPManager : UserControl, INotifyPropertyChanged
    {
        #region Static

        public static readonly DependencyProperty dataProperty;

        static DCPManager()
        {
            // The property is registered with a null default, so a DCPManager created without data
            // gets its value from Prepare.
            DCPManager.dataProperty = DependencyProperty.Register("data", typeof(DCPManagerData), typeof(DCPManager), new PropertyMetadata(null));
            // Points the default style key at this type so a theme style keyed on DCPManager is
            // applied.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DCPManager), new FrameworkPropertyMetadata(typeof(DCPManager)));
        }

        #endregion

        #region Instance

        /// <summary>
        /// Backing field for kdmImporting, which is true while a KDM import batch is in progress.
        /// </summary>
        private Boolean _kdmImporting = false;

        /// <summary>
        /// Set from the template in OnApplyTemplate and null until then, so every user other than
        /// ImportKDM checks it for null.
        /// </summary>
        private ListBox LB_kdms;


        public DCPManager()
        {
            // Prepare must run first so the data and the event subscription exist before the XAML
            // bindings are created.
            Prepare();
            InitializeComponent();
        }
        /// <param name="inData">May be null to use the default</param>
        public DCPManager(DCPManagerData inData)
        {
            // Assigned before Prepare, so Prepare keeps a non-null value and falls back to the
            // shared instance only when this is null.
            this.data = inData;
            Prepare();
            InitializeComponent();
        }

        #region Props

        [Bindable(true)]
        public DCPManagerData data
        {
            get { return (DCPManagerData)GetValue(dataProperty); }
            set { 
                // Skips SetValue and the notification when the value is unchanged, so assigning
                // the same data again raises nothing.
                if (Object.Equals(this.data, value))
                {
                    return;
                }
                SetValue(dataProperty, value);
                OnPropertyChanged("data");
            }
        }

        public Boolean kdmImporting
        {
            get { return _kdmImporting; }
            set
            {
                if (_kdmImporting == value)
                {
                    return;
                }
                _kdmImporting = value;
                OnPropertyChanged("kdmImporting");
            }
        }
        #endregion

        void Prepare()
        {
            this.CommandBindings.Add(new CommandBinding(Commands.UseCurrentMachineCertificate, this.UseCurrentMachineCertificate_Executed));
            this.CommandBindings.Add(new CommandBinding(Commands.UseUniversalCertificate, this.UseUniversalCertificate_Executed));
            this.CommandBindings.Add(new CommandBinding(Commands.ImportCertificate, this.ImportCertificate_Executed));
            this.CommandBindings.Add(new CommandBinding(Commands.ImportKDM, this.ImportKDM_Executed));
            this.CommandBindings.Add(new CommandBinding(Commands.RemoveKDM, this.RemoveKDM_Executed, this.RemoveKDM_CanExecute));
            this.CommandBindings.Add(new CommandBinding(Commands.ExportPublicCertificate, this.ExportPublicCertificate_Executed, this.ExportPublicCertificate_CanExecute));

            // With no data supplied, the control falls back to the data of the shared DCPManager
            // instance.
            if (this.data == null)
            {
                this.data = Code.DCP.Encryption.DCPManager.Instance(null).data;
            }
            // Removing before adding keeps the handler at most once if Prepare runs again on the
            // same kdms object.
            this.data.kdms.PropertyChanged -= this.Kdms_PropertyChanged;
            this.data.kdms.PropertyChanged += this.Kdms_PropertyChanged;
        }

        #region Event handlers
        
        /// <summary>
        /// When the kdms collection property is replaced, the first KDM is selected, or nothing if
        /// the list is empty.
        /// </summary>
        private void Kdms_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "kdms" && this.LB_kdms != null)
            {
                this.LB_kdms.SelectedItem = this.data.kdms.kdms.FirstOrDefault();
            }
        }
        #endregion


        #region Template

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call System.Windows.Controls.Control.ApplyTemplate(). In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Looks the part up by the name in ControlsName, so the template must use that exact
            // name or LB_kdms stays null.
            this.LB_kdms = this.GetTemplateChild(ControlsName.LB_kdms) as ListBox;

            base.OnApplyTemplate();
        }

        #endregion
        
        #region Commands

        private void UseCurrentMachineCertificate_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            // Outside GUI mode the check short-circuits and the machine certificate is used
            // without asking.
            if (!AXPlayerController.Instance(null, false, null).isGUIMode() || MessageBox.Show(resources.Strings.DCPManager_UseCurrentMachineCertificate_ConfirmPromptContent, resources.Strings.DCPManager_UseCurrentMachineCertificate_ConfirmPromptTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Runs asynchronously and reports through the callback. On success the certificate
                // is reloaded so the bound status updates; a failure is shown only in GUI mode and
                // is not reported otherwise.
                this.data.certMgr.UseMachineCertificateAsync(false, delegate(Exception ex)
                {
                    if (ex != null)
                    {
                        if (AXPlayerController.Instance(null, false, null).isGUIMode())
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                    else
                    {
                        this.data.certMgr.LoadCertificate();
                    }
                });
            }
        }
        private void UseUniversalCertificate_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            if (!AXPlayerController.Instance(null, false, null).isGUIMode() || MessageBox.Show(resources.Strings.DCPManager_UseUniversalCertificate_ConfirmPromptContent, resources.Strings.DCPManager_UseUniversalCertificate_ConfirmPromptTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Unlike the machine-certificate command, this call is synchronous and passes no
                // error callback.
                this.data.certMgr.ImportUniversalCertificate();
            }
        }
        
        private void ImportCertificate_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            // Loads the dialog content from its XAML URI, built from the configured component
            // prefix, and gives it this control's data so that an import changes the same
            // certificate manager.
            var ic = Application.LoadComponent(new Uri(Code.MainPlayer.ApplicationSettings.Config.componentPrefix + "Controls/DCP/Encryption/DCPManager/ImportCertificate/ImportCertificate.xaml", UriKind.RelativeOrAbsolute)) as ImportCertificate.ImportCertificate;
            ic.dcpMgr = this.data;

            // The dialog is owned by this control's window. ShowDialog blocks until the import
            // dialog closes itself on success or cancel.
            var rw = RWindow.WindowWrapperForDialog(ic, Window.GetWindow(this));
            rw.Title = resources.Strings.DCPManager_ImportCertificate_DialogTitle;
            rw.SizeToContent = SizeToContent.Height;
            rw.Width = 582;
            rw.MinWidth = 582;
            rw.ShowDialog();
        }
        private void ImportKDM_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            var ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.SetFilters(Code.DCP.Encryption.KDMs.FileDialogFilter.Open);
            // Several KDM files may be imported in one batch.
            ofd.Multiselect = true;

            if (ofd.ShowDialogWithoutException(null).GetValueOrDefault())
            {
                this.kdmImporting = true;
                
                // Captures the current selection so it can be restored once the batch succeeds.
                var prevItem = this.LB_kdms.SelectedItem as KDM;
                // Collects failures by file path so the batch carries on and all errors are
                // reported together at the end.
                var rex      = new Dictionary<String, Exception>();

                var bw = new BackgroundWorker();
                bw.DoWork += delegate(Object bwSender, DoWorkEventArgs bwEvent)
                {
                    // The loop runs through the dispatcher, which is the thread the message boxes
                    // use.
                    this.Dispatcher.Invoke(
                        delegate ()
                        {
                            foreach (var f in ofd.FileNames)
                            {
                                try
                                {
                                    // The first attempt does not overwrite. An ExistingException
                                    // leads to an overwrite prompt, and declining leaves the file
                                    // unimported with no error recorded.
                                    this.data.kdms.Import(f, false);
                                }
                                catch (ExistingException)// caused by the KDM file existing already
                                {
                                    var str = System.IO.Path.GetFileName(f) + Environment.NewLine + Environment.NewLine + resources.Strings.DCPManager_ImportKDM_OverrideExistPromptContent;
                                    if (!AXPlayerController.Instance(null, false, null).isGUIMode() || MessageBox.Show(str, resources.Strings.DCPManager_ImportKDM_OverrideExistPromptTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes) 
                                    {
                                        try
                                        {
                                            // A retry with overwrite on; its failure is recorded
                                            // against the same path.
                                            this.data.kdms.Import(f, true);
                                        }
                                        catch (Exception ex)
                                        {
                                            rex[f] = ex;              
                                        }
                                    }
                                }
                                catch (Exception err)
                                {
                                    rex[f] = err;                                
                                }
                            }
                        }
                    );
                    
                };
                bw.RunWorkerCompleted += delegate(Object bwSender, RunWorkerCompletedEventArgs bwEvent)
                {
                    // On any failure the errors are reported and the previous selection is not
                    // restored.
                    if (!rex.IsNullOrEmpty())
                    {
                        // For example, failures for a.kdm and b.kdm become "msg1 for " + newline +
                        // "a.kdm", then a blank line, then "msg2 for " + newline + "b.kdm".
                        String rexStr = rex.Select(r => r.Value.Message + " for  " + Environment.NewLine + System.IO.Path.GetFileName(r.Key)).sJoin(Environment.NewLine + Environment.NewLine);
                        if (AXPlayerController.Instance(null, false, null).isGUIMode())
                        {
                            MessageBox.Show(rexStr, resources.Strings.DCPManager_ImportKDM_ErrorPromptTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    }
                    else
                    {
                        // Keep the original selected KDM at its index
                        var idx = this.data.kdms.kdms.IndexOf(prevItem);
                        // IndexOf returns -1 if the earlier item is gone or nothing was selected,
                        // and Math.Max turns that into 0 so the first KDM is selected.
                        this.LB_kdms.SelectedIndex = Math.Max(idx, 0);
                    }

                    // Cleared in both branches, so the importing flag never stays set after the
                    // worker finishes.
                    this.kdmImporting = false;
                };
                bw.RunWorkerAsync();
            }
        }
        private void RemoveKDM_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            // The KDM to remove comes from the command parameter, not from the list selection.
            var kdm = e.Parameter as KDM;
            if (kdm == null)
            {
                return;
            }

            if (!AXPlayerController.Instance(null, false, null).isGUIMode() || MessageBox.Show(String.Format(resources.Strings.DCPManager_ImportKDM_RemoveConfirmPromptContent_StringFormat, kdm.fileName), resources.Strings.DCPManager_ImportKDM_RemoveConfirmPromptTitle, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                // The index is read before removal so the selection can stay at the same position
                // afterwards.
                var idx = this.LB_kdms.SelectedIndex;
                this.data.kdms.Remove(kdm);
                // Clamps to the new last item. With three KDMs and the last one (index 2) removed,
                // Count becomes 2, so index 1 is selected. An emptied list gives -1, which clears
                // the selection.
                this.LB_kdms.SelectedIndex = Math.Min(idx, this.LB_kdms.Items.Count - 1);
            }
            
        }
        private void ExportPublicCertificate_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            var sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.SetFilters(Code.DCP.Encryption.CertificateManager.FileDialogFilter.PublicCertificateSave);
            // Suggests the file name of the stored public certificate path without its extension;
            // the save filter supplies the extension.
            sfd.FileName = System.IO.Path.GetFileNameWithoutExtension(Code.DCP.Encryption.CertificateManager.Paths.CertPublic);

            if (sfd.ShowDialogWithoutException(null).GetValueOrDefault())
            {
                this.data.certMgr.ExportPublicCertifcate(sfd.FileName);
            }
        }

        private void RemoveKDM_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            // Disabled until the template is applied and a KDM is selected.
            e.CanExecute = this.LB_kdms != null && this.LB_kdms.SelectedIndex >= 0;
        }
        private void ExportPublicCertificate_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.data == null)
            {
                e.CanExecute = false;
                return;
            }

            var cert = this.data.certMgr.certificate;
            // Export is allowed only when the certificate status is READY.
            e.CanExecute = cert.status == Code.DCP.Encryption.CertificateManager.Certificate.Status.READY;
        }
#endregion

        #region Routed Commands

        /// <summary>
        /// Class containing routed commands for DCPManager
        /// </summary>
        public class Commands
        {
            /// <summary>
            /// Each command is owned by the DCPManager type and takes its display text from the
            /// string resources.
            /// </summary>
            public static readonly RoutedUICommand UseCurrentMachineCertificate = new RoutedUICommand(resources.Strings.DCPManager_UseCurrentMachineCertificate, "UseCurrentMachineCertificate ", typeof(DCPManager));
            public static readonly RoutedUICommand UseUniversalCertificate = new RoutedUICommand(resources.Strings.DCPManager_UseUniversalCertificate, "UseUniversalCertificate", typeof(DCPManager));
            public static readonly RoutedUICommand ImportCertificate = new RoutedUICommand(resources.Strings.DCPManager_ImportCertificate, "ImportCertificate", typeof(DCPManager));
            /// <summary>Parameter: n/a</summary>
            public static readonly RoutedUICommand ExportPublicCertificate = new RoutedUICommand(resources.Strings.DCPManager_ExportPublicCertificate, "ExportPublicCertificate", typeof(DCPManager));      

            public static readonly RoutedUICommand ImportKDM = new RoutedUICommand(resources.Strings.DCPManager_ImportKDM, "ImportKDM", typeof(DCPManager));
            /// <summary>Parameter: the KDM to remove</summary>
            public static readonly RoutedUICommand RemoveKDM = new RoutedUICommand(resources.Strings.DCPManager_RemoveKDM, "RemoveKDM", typeof(DCPManager));

        }
#endregion

#region ControlsName
        /// <summary>
        /// Holds the template part names that OnApplyTemplate looks up.
        /// </summary>
        public class ControlsName
        {
            public const String LB_kdms = "LB_kdms";
        }
#endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        ///<param name="propertyName">Name of the property that changed</param>
        public virtual void OnPropertyChanged(String propertyName)
        {
            // Copying the handler to a local means an unsubscribe between the null check and the
            // call cannot make the call fail.
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #endregion
    }
}
