/*
 * Dialog control that saves a given Template as an online template through the ValidationManager
 * singleton. The template is saved under a description the user can edit, which starts as the
 * template's own description. The caller reads saveResult after the window closes. It starts as
 * Success and becomes OK, carrying the returned OnlineTemplate, only when SaveAsOnlineTemplate
 * returns without throwing. Save is enabled only while the description has text; errors show
 * message boxes in GUI mode and leave the dialog open.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF.Commands;

namespace CommonControls.Controls.MainPlayer.AssetMetadataValidationsManage
{
    /// <summary>
    /// Interaction logic for SaveAsOnlineTemplate.xaml
    /// </summary>
    public partial class SaveAsOnlineTemplate : UserControl, INotifyPropertyChanged
    {
        public SaveAsOnlineTemplate(Template inTemplateToBeSaved)
        {
            // Set before anything else, so a caller that cancels still reads a non-null result,
            // and that result is Success rather than the OK given after a real save.
            saveResult = new SaveResult {result = LogicState.Success};
            TemplateToBeSaved = inTemplateToBeSaved;
            // inTemplateToBeSaved must not be null, since its description is read here.
            TemplateDescription = TemplateToBeSaved.description;

            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Save, Save_Executed, Save_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed));
            InitializeComponent();
        }

        public Template TemplateToBeSaved
        {
            get => _templateToBeSaved;
            set
            {
                if (Equals(_templateToBeSaved, value)) return;
                _templateToBeSaved = value;
                OnPropertyChanged(nameof(TemplateToBeSaved));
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

        public SaveResult saveResult
        {
            get => _saveResult;
            set
            {
                if (Equals(_saveResult, value)) return;
                _saveResult = value;
                OnPropertyChanged(nameof(saveResult));
            }
        }


        private void Close()
        {
            var window = Window.GetWindow(this);
            window?.Close();
        }

        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Reset on each attempt, so the result reflects only this save.
            saveResult = new SaveResult {result = LogicState.Success};
            // A blank description stops the save and keeps the dialog open, with an error box only
            // in GUI mode.
            if (TemplateDescription.IsNullOrEmpty(true))
            {
                var message = Strings.AssetMetadataValidationsManage_OnlineTemplateSavedError_PleaseEnterDescription;
                var caption = Strings.AssetMetadataValidationsManage_OnlineTemplateSavedError_MessageBoxTitle;

                if (AXPlayerController.Instance().isGUIMode())
                    MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);

                return;
            }

            var validationManager = Singleton<ValidationManager>.Instance;
            try
            {
                var templateSaved = validationManager.SaveAsOnlineTemplate(TemplateDescription, TemplateToBeSaved);
                if (AXPlayerController.Instance().isGUIMode())
                    MessageBox.Show(Strings.AssetMetadataValidationsManage_CurrentMetadataSaveAsOnlineTemplateSaved_MessageBoxContent,
                    Strings.AssetMetadataValidationsManage_CurrentMetadataSaveAsOnlineTemplateSaved_MessageBoxTitle, MessageBoxButton.OK,
                    MessageBoxImage.Information);
                // Mutates the existing SaveResult instead of assigning a new one, so the
                // saveResult setter raises no PropertyChanged for this change.
                saveResult.result = LogicState.OK;
                saveResult.savedTemplate = templateSaved;
            }
            catch (Exception exception)
            {
                // Any exception from the save leaves saveResult at Success with no template, and
                // the dialog stays open for another attempt.
                if (AXPlayerController.Instance().isGUIMode())
                    MessageBox.Show(exception.Message, Strings.AssetMetadataValidationsManage_OnlineTemplateSavedError_MessageBoxTitle,
                    MessageBoxButton.OK, MessageBoxImage.Error);

                return;
            }

            // Reached only after a successful save; the event is marked handled and the window
            // closes.
            e.Handled = true;
            Close();
        }

        private void Save_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Keeps Save disabled while the description is empty or blank.
            e.CanExecute = !TemplateDescription.IsNullOrEmpty(true);
        }

        /// <summary>
        /// Outcome for the caller: Success means no save completed, whether the user cancelled or
        /// every attempt failed; OK comes with savedTemplate set.
        /// </summary>
        public class SaveResult
        {
            public LogicState result { get; set; }

            public OnlineTemplate savedTemplate { get; set; }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        private Template _templateToBeSaved;
        private string _templateDescription;
        private SaveResult _saveResult;
    }
}
