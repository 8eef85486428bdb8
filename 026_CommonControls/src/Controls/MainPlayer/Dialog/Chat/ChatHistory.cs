/*
 * Keeps one chat conversation as an observable list of messages and decides which date and time
 * stamps each message shows. AddMessage fills both the stamps it keeps and the stamps it displays.
 * It then hides the date when the previous message has the same date. It also hides the time, and
 * joins the two messages into one block, when the time and sender match too. The delete methods
 * remove messages and then call RebuildDisplayStamps, which redoes that grouping over the whole
 * list. Listeners learn about new messages through AddedNewMessagesEvent, and about property
 * changes through OnPropertyChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using IXVELIO.Object;

namespace CommonControls.Controls.MainPlayer.Dialog.Chat
{
    /// <summary>
    /// Represents a chat history collection, IE a chat conversation
    /// </summary>
    public class ChatHistory : ObjectWithNotifyChanges
    {
        private int m_iLastReadMessageIndex;
        public event EventHandler<EventArgs> AddedNewMessagesEvent;
        /// <summary>
        /// Raises AddedNewMessagesEvent with this history as the sender; AddMessage calls it only
        /// when a new message is added, not when existing text is updated.
        /// </summary>
        public void OnAddedNewMessages(EventArgs args)
        {
            if (AddedNewMessagesEvent != null)
                AddedNewMessagesEvent(this, args);
        }

        private ObservableCollection<ChatMessage> messages = new ObservableCollection<ChatMessage>();
        /// <summary>
        /// Unread count is the number of messages past the last-read index, e.g. 10 messages with
        /// an index of 7 gives 3.
        /// </summary>
        public int GetNumberUnread()
        {
            return chatMessages.Count - m_iLastReadMessageIndex;
        }

        public ObservableCollection<ChatMessage> chatMessages
        {
            get { return messages; }
            // ObservableCollection does not override Equals, so this is a reference check:
            // assigning the same collection instance raises no change notification.
            set
            {
                if (Equals(chatMessages, value)) return;
                messages = value;
                OnPropertyChanged("chatMessages");
            }
        }

        private int _senderID;
        public int senderID
        {
            get { return _senderID; }
            set
            {
                if (_senderID == value) return;
                _senderID = value;
                OnPropertyChanged("senderID");
            }
        }

        private string _sender;
        public string sender
        {
            get { return _sender; }
            set
            {
                if (string.Equals(_sender, value, StringComparison.Ordinal)) return;
                _sender = value;
                OnPropertyChanged("sender");
            }
        }

        private string _receiver;
        public string receiver
        {
            get { return _receiver; }
            set
            {
                if (string.Equals(_receiver, value, StringComparison.Ordinal)) return;
                _receiver = value;
                OnPropertyChanged("receiver");
            }
        }

        private int _receiverID;
        public int receiverID
        {
            get { return _receiverID; }
            set
            {
                if (_receiverID == value) return;
                _receiverID = value;
                OnPropertyChanged("receiverID");
            }
        }

        private long _chatHistoryID;
        public long chatHistoryID
        {
            get { return _chatHistoryID; }
            set
            {
                if (_chatHistoryID == value) return;
                _chatHistoryID = value;
                OnPropertyChanged("chatHistoryID");
            }
        }        

        private string _dateTimeLastRead;
        public string dateTimeLastRead
        {
            get { return _dateTimeLastRead; }
            set
            {
                if (string.Equals(_dateTimeLastRead, value, StringComparison.Ordinal)) return;
                _dateTimeLastRead = value;
                OnPropertyChanged("dateTimeLastRead");
            }
        }

        public ChatHistory()
        {
        }

        /// <summary>
        /// Swaps in a new empty collection rather than clearing the old one, so anything still
        /// holding or watching the old instance keeps the old messages.
        /// </summary>
        public void NewChat()
        {
            chatMessages = new ObservableCollection<ChatMessage>();
        }


        /// <summary>
        /// Messages not in the list are skipped, and a null argument does nothing; the stamps are
        /// rebuilt once, and only if at least one message was removed.
        /// </summary>
        public void DeleteMessages(ObservableCollection<ChatMessage> attachments)
        {
            bool bReset = false;
            if (attachments != null)
            {
                foreach (ChatMessage attachment in attachments)
                {
                    if (chatMessages.Remove(attachment))
                        bReset = true;
                }
            }
            
            if (bReset)
                RebuildDisplayStamps();
        }

        /// <summary>
        /// Removes only the first message with this id, then rebuilds the stamps, because the
        /// removed message may have been the one that showed the date or ended a block.
        /// </summary>
        public void DeleteMessage(int iID)
        {
            ChatMessage msg = chatMessages.FirstOrDefault(x => x.id == iID);
            if (msg != null)
            {
                chatMessages.Remove(msg);
                RebuildDisplayStamps();
            }
        }

        /// <summary>
        /// Each id goes through DeleteMessage, so the stamps are rebuilt once for every id that is
        /// found.
        /// </summary>
        public void DeleteMessages(System.Collections.Generic.List<int> msgIDs)
        {
            foreach(int msgID in msgIDs)
            {
                DeleteMessage(msgID);
            }
        }

        /// <summary>
        /// Adds a specific message to the chat history
        /// </summary>
        public void AddMessage(int? iID, string sMessage, ChatMessage.Attachments attachment, int iSenderID, string sSender, bool bIsSender, System.Windows.Media.Brush userColour, DateTime? dateTimeStamp = null)
        {
            // Trim needs a non-null sMessage; text that is blank after trimming, with no
            // attachment, adds nothing, but the stored text is the untrimmed sMessage.
            string s = sMessage.Trim();
            if (string.IsNullOrEmpty(s) && attachment == null)
                return;

            // A message whose id is already present only has its text updated; stamps, sender and
            // attachment stay as first added, and no event is raised. A null iID never matches an
            // existing message.
            ChatMessage existingMessage = iID.HasValue ? chatMessages.FirstOrDefault(x => x.id == iID) : null;
            if (existingMessage != null)
            {
                if (sMessage != existingMessage.messageText)
                    existingMessage.messageText = sMessage;
                return;
            }

            ChatMessage msg = new ChatMessage();
            msg.id = iID;
            msg.name = sSender;
            msg.messageText = sMessage;
            msg.isSender = bIsSender;
            msg.senderID = iSenderID;
            msg.userColour = userColour;
            msg.attachment = attachment;
            // Without a given stamp, the current local time is used.
            if (dateTimeStamp.HasValue == false)
            {
                DateTime timeStampToUse = DateTime.Now;
                msg.timeStampToDisplay = timeStampToUse.ToShortTimeStringForCurrentCultureInfo();
                msg.dateStampToDisplay = timeStampToUse.ToShortDateStringForCurrentCultureInfo();                
            }
            else
            {
                msg.timeStampToDisplay = dateTimeStamp.Value.ToShortTimeStringForCurrentCultureInfo();
                msg.dateStampToDisplay = dateTimeStamp.Value.ToShortDateStringForCurrentCultureInfo();                
            }

            // The full date and time strings are kept in the actual fields, because the display
            // fields may be blanked below; RebuildDisplayStamps later restores the display fields
            // from them.
            msg.actualDateStamp = msg.dateStampToDisplay;
            msg.actualTimeStamp = msg.timeStampToDisplay;
            msg.BeginBlock = true;
            msg.EndBlock = true;

            // The comparisons are on formatted strings, so the culture's short formats decide what
            // counts as the same date or time. For example, a previous message at 10:15 from
            // sender 4 and this one at 10:15 from sender 4: both stamps are hidden and the two
            // join one block. From sender 5 instead, only the date is hidden and a new block
            // starts.
            if (chatMessages != null && chatMessages.Count > 0)
            {
                if (msg.actualDateStamp == chatMessages[chatMessages.Count - 1].actualDateStamp)
                {
                    msg.dateStampToDisplay = "";
                    if (msg.actualTimeStamp == chatMessages[chatMessages.Count - 1].actualTimeStamp)
                    {
                        if (chatMessages[chatMessages.Count - 1].senderID == msg.senderID)
                        {
                            msg.timeStampToDisplay = "";
                            chatMessages[chatMessages.Count - 1].EndBlock = false;
                            msg.BeginBlock = false;
                        }
                    }
                }                
            }

            chatMessages.Add(msg);            
            OnAddedNewMessages(new EventArgs());
        }

        /// <summary>
        /// Returns null when no message has this id.
        /// </summary>
        public ChatMessage GetMessage(int iMessageID)
        {
            return chatMessages.FirstOrDefault(x => x.id == iMessageID);
        }

        /// <summary>
        /// Walks the list in order and applies the same grouping rules as AddMessage, starting
        /// again with all stamps shown. For example, if A shows the date and B hid it, deleting A
        /// leaves B first, so B shows its date again.
        /// </summary>
        private void RebuildDisplayStamps()
        {
            ChatMessage lastMsg = null;
            foreach (ChatMessage msg in chatMessages)
            {
                // Messages without actual stamps fall back to their display stamps, then to the
                // empty string. Writing these values back means later passes compare filled
                // values.
                string actualDateStamp = msg.actualDateStamp ?? msg.dateStampToDisplay ?? String.Empty;
                string actualTimeStamp = msg.actualTimeStamp ?? msg.timeStampToDisplay ?? String.Empty;

                msg.actualDateStamp = actualDateStamp;
                msg.actualTimeStamp = actualTimeStamp;

                msg.dateStampToDisplay = actualDateStamp;
                msg.timeStampToDisplay = actualTimeStamp;
                msg.BeginBlock = true;
                msg.EndBlock = true;

                if (lastMsg != null)
                {
                    if (msg.actualDateStamp == lastMsg.actualDateStamp)
                    {
                        msg.dateStampToDisplay = string.Empty;
                        if (msg.actualTimeStamp == lastMsg.actualTimeStamp && msg.senderID == lastMsg.senderID)
                        {
                            msg.timeStampToDisplay = string.Empty;
                            lastMsg.EndBlock = false;
                            msg.BeginBlock = false;
                        }
                    }
                }
                lastMsg = msg;
            }
        }
    }
}
