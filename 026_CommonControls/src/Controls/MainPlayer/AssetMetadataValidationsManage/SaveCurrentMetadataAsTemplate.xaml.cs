/*
 * Lets the user save the player's current asset metadata as a validation template, either locally
 * or online depending on IsOnline. The constructor fills the description from the first video's
 * file name, binds the Save and Cancel routed commands, and then loads the XAML. Save_Executed
 * checks the description and, for a local save, rejects a description that is already in use. It
 * then hands the save to the ValidationManager singleton and closes the hosting window once the
 * save succeeds. Message boxes appear only when the controller reports GUI mode; otherwise each
 * outcome passes silently.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.Commands;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;

namespace CommonControls.Controls.MainPlayer.AssetMetadataValidationsManage
{
    /// <summary>
    /// Interaction logic for SaveCurrentMetadataAsTemplate.xaml
    /// </summary>
    public partial class SaveCurrentMetadataAsTemplate : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Chooses the save path in Save_Executed and which error message and title strings it
        /// shows; change notification lets bindings follow the mode.
        /// </summary>
        private bool _IsOnline = false;
        public bool IsOnline { get => _IsOnline; set
            {
                if (_IsOnline == value)
                    return;
                _IsOnline = value;
                OnPropertyChanged("IsOnline");
            }
        }

        private String _TemplateDescription = "";
        public String TemplateDescription
        {
            get { return _TemplateDescription; }
            set
            {
                // Ordinal comparison, so only an exact change of text raises PropertyChanged; a
                // change of case still counts as a change.
                if (string.Equals(_TemplateDescription, value, StringComparison.Ordinal))
                    return;
                _TemplateDescription = value;
                OnPropertyChanged("TemplateDescription");
            }
        }


        public SaveCurrentMetadataAsTemplate()
        {
            // Only the first entry of videos is used, and First() throws when that list is empty;
            // for example, a filename of "clip01.mov" gives the description "clip01".
            Code.MainPlayer.Data.AssetMetadata assetMetadata = AXPlayerController.Instance().assetMetadata;
            TemplateDescription = System.IO.Path.GetFileNameWithoutExtension(assetMetadata.videos.First().filename);

            // Save is enabled through Save_CanExecute; Cancel has no CanExecute handler, so its
            // binding reports it as always executable.
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Save, Save_Executed, Save_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed));
            InitializeComponent();
        }

        /// <summary>
        /// Finds the window hosting this control and does nothing when the control is not inside
        /// one.
        /// </summary>
        void Close()
        {
            var _Window = Window.GetWindow(this);
            if (_Window == null) return;
            _Window.Close();
        }

        internal void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        internal void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Checked again here even though Save_CanExecute also disables Save for an empty
            // description; the message and title are picked to match the online or local mode.
            if (TemplateDescription.IsNullOrEmpty(true))
            {
                var msg = IsOnline ? resources.Strings.AssetMetadataValidationsManage_OnlineTemplateSavedError_PleaseEnterDescription : resources.Strings.AssetMetadataValidationsManage_TemplateSavedError_PleaseEnterDescription;
                var title = IsOnline ? resources.Strings.AssetMetadataValidationsManage_OnlineTemplateSavedError_MessageBoxTitle : resources.Strings.AssetMetadataValidationsManage_TemplateSavedError_MessageBoxTitle;
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return;
            }

            ValidationManager validationManager = ValidationManager.Instance;

            if (!IsOnline)
            {
                // Both sides are trimmed and compared ignoring case, so an existing " Intro "
                // blocks a new "intro"; the online path skips this duplicate check.
                if (validationManager.templateList.Any(t => string.Compare(t.description.Trim(), TemplateDescription.Trim(), true) == 0))
                {
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(resources.Strings.AssetMetadataValidationsManage_TemplateSavedError_SameDescriptionExist, resources.Strings.AssetMetadataValidationsManage_TemplateSavedError_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    return;
                }
                validationManager.SaveCurrentMetadataAsTemplate(TemplateDescription, false, false);
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(resources.Strings.AssetMetadataValidationsManage_CurrentMetadataSaveAsTemplateSaved_MessageBoxContent, resources.Strings.AssetMetadataValidationsManage_CurrentMetadataSaveAsTemplateSaved_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {

                // An online failure shows the exception message and returns before Close, so the
                // dialog stays open for another try.
                try
                {
                    validationManager.SaveCurrentMetadataAsOnlineTemplate(TemplateDescription);
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(resources.Strings.AssetMetadataValidationsManage_CurrentMetadataSaveAsOnlineTemplateSaved_MessageBoxContent, resources.Strings.AssetMetadataValidationsManage_CurrentMetadataSaveAsOnlineTemplateSaved_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                catch (Exception ex)
                {
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(ex.Message, resources.Strings.AssetMetadataValidationsManage_OnlineTemplateSavedError_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    return;
                }
                
            }

            // Reached only after a successful local or online save; the command is marked handled
            // before the window closes.
            e.Handled = true;
            Close();
        }

        internal void Save_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save is enabled only when metadata is loaded and a description has been entered.
            e.CanExecute = AXPlayerController.Instance().assetMetadata != null &&
                !TemplateDescription.IsNullOrEmpty(true);
        }


        #region INotifyPropertyChanged member
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
