/*
 * Dialog control that lets the user pick a template file and import it through the
 * ValidationManager singleton, either as a local template or as an online one. Browse fills
 * filePath and defaults TemplateDescription to the file name. Both import commands are enabled
 * only while both values hold text, and the online one also requires the AnnotationProjectManager
 * to be logged in. A successful import closes the hosting window, while a failed one leaves it
 * open so the user can retry. Message boxes appear only in GUI mode.
 */
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using CommonControls.resources;
using Microsoft.Win32;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF.Commands;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonControls.Code.MainPlayer.AnnotationProject;

namespace CommonControls.Controls.MainPlayer.AssetMetadataValidationsManage
{
    /// <summary>
    /// Interaction logic for ImportTemplate.xaml
    /// </summary>
    public partial class ImportTemplate : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Routed commands that the XAML binds to; the constructor registers the bindings that
        /// handle them on this control.
        /// </summary>
        public class Commands
        {
            public static readonly RoutedUICommand ImportAsLocalTemplate = new RoutedUICommand("Import As Local Template",
                "ImportAsLocalTemplate", typeof(ImportTemplate));
            public static readonly RoutedUICommand ImportAsOnlineTemplate = new RoutedUICommand("Import As Online Template",
                "ImportAsOnlineTemplate", typeof(ImportTemplate));
        }

        public ImportTemplate()
        {
            _ = AXPlayerController.Instance().assetMetadata;
            // Bindings are registered on the control itself, so any element inside it that raises
            // these commands reaches these handlers.
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Browse, Browse_Executed));

            CommandBindings.Add(new CommandBinding(Commands.ImportAsLocalTemplate, ImportAsLocalTemplate_Executed,
                ImportAsLocalTemplate_CanExecute));
            CommandBindings.Add(new CommandBinding(Commands.ImportAsOnlineTemplate, ImportAsOnlineTemplate_Executed,
                ImportAsOnlineTemplate_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed));
            InitializeComponent();
        }

        /// <summary>
        /// Closes the window that hosts this control; when the control sits in no window, GetWindow
        /// gives null and nothing happens.
        /// </summary>
        private void Close()
        {
            var window = Window.GetWindow(this);
            window?.Close();
        }

        private bool DoImportOnlineTemplate()
        {
            return DoImportTemplate(true);
        }

        /// <summary>
        /// Imports filePath under TemplateDescription and returns true unless ImportTemplate
        /// throws, so callers close the dialog only on success; outside GUI mode the same results
        /// come back without message boxes.
        /// </summary>
        private bool DoImportTemplate(bool isOnline = false)
        {
            var validationManager = Singleton<ValidationManager>.Instance;
            try
            {
                validationManager.ImportTemplate(filePath, TemplateDescription, isOnline);
                // Non-GUI runs skip the success box but still report success.
                if (!AXPlayerController.Instance().isGUIMode())
                    return true;
                MessageBox.Show(Strings.AssetMetadataValidationsManage_ImportTemplateSuccess_MessageBoxContent,
                    Strings.AssetMetadataValidationsManage_ImportTemplateSuccess_MessageBoxTitle, MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            catch (Exception e)
            {
                // The exception is swallowed and turned into false, so the failure never
                // propagates out of the command handler.
                if (!AXPlayerController.Instance().isGUIMode())
                    return false;
                MessageBox.Show(e.Message, Strings.AssetMetadataValidationsManage_ImportTemplateFail_MessageBoxTitle,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only a confirmed dialog changes the fields, and each pick overwrites the description;
        /// for example, choosing rules_v2.xml sets the description to rules_v2.
        /// </summary>
        private void Browse_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var fileDialog = new OpenFileDialog();
            fileDialog.SetFilters(ValidationManager.TEMPLATE_FILE_FD_FILTER);
            if (fileDialog.ShowDialogWithoutException() == true)
            {
                filePath = fileDialog.FileName;
                TemplateDescription = Path.GetFileNameWithoutExtension(filePath);
            }
        }

        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void ImportAsLocalTemplate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A failed import returns without marking the event handled, so the dialog stays open.
            if (!DoImportTemplate())
                return;
            e.Handled = true;
            Close();
        }

        /// <summary>
        /// Shared by both CanExecute handlers: it needs a description and a file path, both with
        /// text.
        /// </summary>
        private bool CommonCanExecute()
        {
            if (TemplateDescription.IsNullOrEmpty(true))
                return false;

            return !filePath.IsNullOrEmpty(true);
        }

        private void ImportAsLocalTemplate_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var result = CommonCanExecute();

            e.CanExecute = result;
        }

        private void ImportAsOnlineTemplate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!DoImportOnlineTemplate())
                return;
            e.Handled = true;
            Close();
        }

        private void ImportAsOnlineTemplate_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var result = CommonCanExecute();

            // Online import additionally needs a logged-in annotation project session.
            if (result && !Singleton<AnnotationProjectManager>.Instance.IsLogin)
                result = false;

            e.CanExecute = result;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged

        public string filePath
        {
            get => _filePath;
            // PropertyChanged is raised only when the text really changes under ordinal
            // comparison, so assigning the same path twice notifies once.
            set
            {
                if (string.Equals(_filePath, value, StringComparison.Ordinal)) return;
                _filePath = value;
                OnPropertyChanged(nameof(filePath));
            }
        }

        public bool IsOnline
        {
            get => _isOnline;
            set
            {
                if (_isOnline == value) return;
                _isOnline = value;
                OnPropertyChanged(nameof(IsOnline));
            }
        }

        public string TemplateDescription
        {
            get => _templateDescription;
            set
            {
                if (string.Equals(_templateDescription, value, StringComparison.Ordinal)) return;
                _templateDescription = value;
                OnPropertyChanged(nameof(TemplateDescription));
            }
        }

        private string _filePath;
        private bool _isOnline;
        private string _templateDescription;
    }
}
