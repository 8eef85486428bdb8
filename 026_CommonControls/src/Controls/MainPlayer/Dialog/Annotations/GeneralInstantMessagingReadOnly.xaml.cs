/*
 * Shows imported report information as read-only chat messages. On construction, and whenever the
 * controller's importedReportDatas changes, a fresh ChatHistory is built. It holds a header naming
 * the report and its file path, the system and user notes when present, and then the description
 * of each generic import record. Messages are numbered from 1 in that order, and the history is
 * then handed to the GeneralChat control.
 */
using CommonControls.Code.MainPlayer.AnnotationProject;
using static CommonControls.Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using IXVELIO.DataTypeHandle;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for GeneralInstantMessagingReadOnly.xaml
    /// </summary>
    public partial class GeneralInstantMessagingReadOnly : UserControl, INotifyPropertyChanged
    {
        private ChatHistory m_ChatHistory;

        private AXPlayerController m_axPlayerController;
        public AXPlayerController axPlayerController
        {
            get { return m_axPlayerController; }
            set
            {
                // The static Equals also handles null on either side, so assigning the same
                // instance or null twice raises no event.
                if (Equals(m_axPlayerController, value))
                    return;

                m_axPlayerController = value;
                OnPropertyChanged("axPlayerController");
            }
        }

        public GeneralInstantMessagingReadOnly()
        {
            axPlayerController = AXPlayerController.Instance();
            InitializeComponent();

            GeneralChat.MouseUp += new MouseButtonEventHandler(GeneralChat_MouseUp);
            axPlayerController.PropertyChanged += new PropertyChangedEventHandler(AxPlayerController_PropertyChanged);

            HandleImportReportDatas();
        }

        private void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "importedReportDatas")
            {
                HandleImportReportDatas();
            }
        }

        private void HandleImportReportDatas()
        {
            ImportDatas importDatas = axPlayerController.importedReportDatas;
            // Replaces the history with an empty one, so earlier imports' messages are dropped.
            Initialise();
            if (importDatas != null)
            {
                string reportName = importDatas.reportName;
                string sender = reportName;
                // Example: with both notes present and two generic records, the header gets ID 1,
                // the system notes 2, the user notes 3 and the two descriptions 4 and 5.
                int messageCount = 1;
                AddMessage(messageCount++, string.Format("Imported " + reportName + " QC Report from \"{0}\"" + Environment.NewLine,
                    importDatas.importedFilepath),
                    sender);

                if (!importDatas.systemNotes.IsNullOrEmpty(true))
                {
                    AddMessage(messageCount++, string.Format("System Notes - " + Environment.NewLine + "{0}" + Environment.NewLine,
                        importDatas.systemNotes),
                        sender);
                }
                if (!importDatas.userNotes.IsNullOrEmpty(true))
                {
                    AddMessage(messageCount++, string.Format("User Notes - " + Environment.NewLine + "{0}" + Environment.NewLine,
                        importDatas.userNotes),
                        sender);
                }
                // Only generic records become messages here; the non-generic ones become timeline
                // markers elsewhere.
                foreach (ImportData importData in importDatas.datas)
                {
                    if (importData.isGeneric())
                    {
                        AddMessage(messageCount++, importData.description, sender);
                    }
                }
            }
            // Runs even without import data, so the chat then shows the empty history.
            Refresh();
        }

        private void GeneralChat_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A mouse-up anywhere in the chat moves keyboard focus to its message box.
            GeneralChat.ChatMessage.Focus();
        }

        public void Initialise()
        {
            m_ChatHistory = new ChatHistory();
        }

        public void AddMessage(int iMessageID, string sMessageText, string sSender)
        {
            // Every message uses the same grey brush and the current local time, and passes null
            // and 0 for the third and fourth arguments.
            m_ChatHistory.AddMessage(iMessageID, sMessageText, null, 0, sSender, true, (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#ff808080"), DateTime.Now);
        }

        public void Refresh()
        {
            // The chat control receives the history object itself, so later calls to AddMessage
            // change what it holds until Initialise swaps in a new one.
            GeneralChat.chatHistory = m_ChatHistory;
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
