/*
 * Code-behind for a WPF chat panel. It shows one chat history beside a contact list, sends typed
 * messages, searches and highlights text inside messages, selects and drags attachments, and keeps
 * the message list pinned to the bottom or shows a "new messages" button. It does no storage or
 * network work itself: sending, attachment transfers, group creation and polling are all raised as
 * events for the host, and a one-second DispatcherTimer drives the polling events. Search state
 * lives in a CurrentSearchStatus. Search and PrepareSearchStatus rebuild it, the Prev/Next buttons
 * move its cursor, and HighlightSearchedText reads it to paint the current hit red and every other
 * hit blue. Scroll state is shared through m_bWasAtBottom: ScrollChanged keeps it current, and the
 * history's AddedNewMessagesEvent reads it.
 */
using CommonClass;
using IrisDB;
using Microsoft.WindowsAPICodePack.Dialogs;
using Newtonsoft.Json;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Xceed.Wpf.AvalonDock;
using IXVELIO;
using System.Runtime.CompilerServices;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF.Naviation;
using CommonControls.Controls.LoadingAdornedControl;

namespace CommonControls.Controls.MainPlayer.Dialog.Chat {
    /// <summary>
    /// Interaction logic for Chat.xaml
    /// </summary>
    public partial class Chat : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Created and started in the constructor; every tick runs
        /// dispatcherTimerUpdateMessages_Tick on the UI thread, since a DispatcherTimer raises Tick
        /// through the dispatcher.
        /// </summary>
        private DispatcherTimer timerUpdateMessages;
        /// <summary>
        /// Search cursor over all hits. itemStatus lists, in item order, each message that has at
        /// least one hit along with its hit count. currentItemIdx and currentMatchIdx name the one
        /// hit shown as current. Example: itemStatus [(2,3),(5,1)] means message 2 has three hits
        /// and message 5 has one, and the cursor ranges over (2,0),(2,1),(2,2),(5,0).
        /// </summary>
        class CurrentSearchStatus {
            public class ItemStatus {
                /// <summary>
                /// Index into ChatMessage.Items, counted by PrepareSearchStatus.
                /// </summary>
                public int itemIdx { get; set; }
                /// <summary>
                /// At least 1 for every entry PrepareSearchStatus adds, since it only adds messages
                /// with hits.
                /// </summary>
                public int totalMatchCnt { get; set; }
            }

            public List<ItemStatus> itemStatus { get; set; }
            /// <summary>
            /// Item index of the current hit; Search may restore it from a previous search.
            /// </summary>
            public int currentItemIdx { get; set; }
            /// <summary>
            /// Zero-based position of the current hit among the hits of that one message.
            /// </summary>
            public int currentMatchIdx { get; set; }

            /// <summary>
            /// False only when the cursor sits on the first hit of the first listed message. With
            /// [(2,3),(5,1)], (2,0) gives false and (5,0) gives true. The entries are compared by
            /// reference. PrepareSearchStatus creates the status only on a hit and then adds that
            /// message's entry, so a status it builds is never empty when First() runs.
            /// </summary>
            public bool hasPrevMatch {
                get {
                    var item = itemStatus.FirstOrDefault(item => item.itemIdx == currentItemIdx );
                    return itemStatus.First() != item || currentMatchIdx > 0;
                }
            }

            /// <summary>
            /// False only when the cursor sits on the last hit of the last listed message. With
            /// [(2,3),(5,1)], (5,0) gives false because 0 equals totalMatchCnt - 1, while (2,1)
            /// gives true.
            /// </summary>
            public bool hasNextMatch {
                get {
                    var item = itemStatus.FirstOrDefault(item => item.itemIdx == currentItemIdx);
                    return itemStatus.Last() != item || currentMatchIdx < item.totalMatchCnt - 1;
                }
            }
            /// <summary>
            /// Moves one hit back: first within the same message, otherwise to the last hit of the
            /// previous listed message, e.g. (5,0) becomes (2,2). Returns false and changes nothing
            /// when there is no earlier hit.
            /// </summary>
            public bool Prev() {
                if(!hasPrevMatch) { return false; }
                var item = itemStatus.FirstOrDefault(item => item.itemIdx == currentItemIdx);
                if (currentMatchIdx > 0) {
                    currentMatchIdx--;
                }
                else {
                    // This is reached only with currentMatchIdx at 0, and hasPrevMatch then
                    // guarantees item is not the first entry, so IndexOf(item) - 1 is at least 0.
                    var prevItem = itemStatus[itemStatus.IndexOf(item) - 1];
                    currentItemIdx = prevItem.itemIdx;
                    currentMatchIdx = prevItem.totalMatchCnt - 1;
                }
                return true;
            }
            /// <summary>
            /// Moves one hit forward: first within the same message, otherwise to hit 0 of the next
            /// listed message, e.g. (2,2) becomes (5,0). Returns false and changes nothing at the
            /// last hit.
            /// </summary>
            public bool Next () {
                if(!hasNextMatch) { return false; }
                var item = itemStatus.FirstOrDefault(item => item.itemIdx == currentItemIdx);
                if (currentMatchIdx < item.totalMatchCnt - 1) {
                    currentMatchIdx++;
                }
                else {
                    // This is reached only on the last hit of the message, and hasNextMatch then
                    // guarantees item is not the last entry, so the next index exists.
                    var nextItem = itemStatus[itemStatus.IndexOf(item) + 1];
                    currentItemIdx = nextItem.itemIdx;
                    currentMatchIdx = 0;
                }
                return true;
            }

            public CurrentSearchStatus() {
                itemStatus = new List<ItemStatus>();
            }

        }

        /// <summary>
        /// One-based ordinal of the hit painted red by the ordinal path (SearchText,
        /// HighlightSearchedText2 and the *_Click2 handlers); it counts hits across all realized
        /// messages in order. Search resets it to 1.
        /// </summary>
        private int m_iCurrentTextSearchNumber = 0;
        public const int m_iThumbnailWidth = 128;
        public const int m_iThumbnailHeight = 72;

        private CurrentSearchStatus m_currentSearchStatus;
        /// <summary>
        /// Compares by reference, so assigning the same instance raises nothing. Moving the cursor
        /// fields inside the object also raises nothing; the handlers that move it raise
        /// "searchText" themselves afterwards.
        /// </summary>
        private CurrentSearchStatus currentSearchStatus {
            get { return m_currentSearchStatus; }
            set {
                if (object.Equals(m_currentSearchStatus, value)) {
                    return;
                }
                m_currentSearchStatus = value;
                OnPropertyChanged("currentSearchStatus");
            }
        }

        /// <summary>
        /// Slack in device-independent pixels for the bottom check: with ScrollableHeight 500, an
        /// offset of 499.2 still counts as at the bottom.
        /// </summary>
        private const double ScrollBottomTolerance = 1.0;
        /// <summary>
        /// Whether the list was at the bottom at the last scroll change, starting true. New-message
        /// handling reads it alongside a live check, so a reader who was following the end keeps
        /// being followed even if the added messages have already grown ScrollableHeight when the
        /// event runs.
        /// </summary>
        private bool m_bWasAtBottom = true;
        /// <summary>
        /// Captured by buttonNewMessages_Loaded. Until then SetNewMessagesIndicatorVisible does
        /// nothing at all, including resetting the count.
        /// </summary>
        private Button m_buttonNewMessages;
        /// <summary>
        /// Counts AddedNewMessagesEvent raises, one per raise, while the reader is scrolled up. It
        /// is reset to 0 whenever the indicator is hidden.
        /// </summary>
        private int m_iNewMessagesCount;
        /// <summary>
        /// The viewer that currently carries this control's ScrollChanged handler, kept so the
        /// handler is attached once and removed from a previous viewer.
        /// </summary>
        private ScrollViewer m_chatMessageScrollViewerWithEvents;

        /// <summary>
        /// The scrollViewer member of the ChatMessage element, or null while ChatMessage is not yet
        /// created; every caller in this class except HighlightSearchedText's one-shot scroll
        /// checks for null.
        /// </summary>
        public ScrollViewer ChatMessageScrollViewer {
            get { return ChatMessage == null ? null : ChatMessage.scrollViewer; }
        }

        public event EventHandler<EventArgs> FilterUserEvent;

        /// <summary>
        /// Each On... raiser below follows this shape: it invokes its event only when a handler is
        /// attached and passes this control as sender, so with no subscribers the call does
        /// nothing.
        /// </summary>
        protected void OnFilterUser(EventArgs args)
        {
            if (FilterUserEvent != null)
            {
                FilterUserEvent(this, args);
            }
        }

        /// <summary>
        /// Raised by Send; the host receives the text and a timestamp and decides what to store or
        /// transmit.
        /// </summary>
        public event EventHandler<SentMessageArgs> SentMessageEvent;

        protected void OnSentMessage(SentMessageArgs args)
        {
            if (SentMessageEvent != null)
            {
                SentMessageEvent(this, args);
            }
        }

        /// <summary>
        /// Send leaves ID null. dateTimeStamp is local time formatted as month-day-year, a space,
        /// then 24-hour hours and minutes.
        /// </summary>
        public class SentMessageArgs : EventArgs
        {
            public int? ID;
            public string message;
            public string dateTimeStamp;
        }

        public event EventHandler<DeleteMessageArgs> DeleteMessageEvent;

        protected void OnDeleteMessage(DeleteMessageArgs args)
        {
            if (DeleteMessageEvent != null)
            {
                DeleteMessageEvent(this, args);
            }
        }

        public class DeleteMessageArgs : EventArgs
        {
            public int? ID;
        }

        /// <summary>
        /// Carries the id of the message whose cancel-download button was pressed.
        /// </summary>
        public event EventHandler<CancelDownloadAttachmentArgs> CancelDownloadAttachmentEvent;

        protected void OnCancelDownloadAttachment(CancelDownloadAttachmentArgs args)
        {
            if (CancelDownloadAttachmentEvent != null)
            {
                CancelDownloadAttachmentEvent(this, args);
            }
        }

        public class CancelDownloadAttachmentArgs : EventArgs
        {
            public int? ID;
        }

        /// <summary>
        /// Carries the id of the message whose cancel-upload button was pressed.
        /// </summary>
        public event EventHandler<CancelUploadAttachmentArgs> CancelUploadAttachmentEvent;

        protected void OnCancelUploadAttachment(CancelUploadAttachmentArgs args)
        {
            if (CancelUploadAttachmentEvent != null)
            {
                CancelUploadAttachmentEvent(this, args);
            }
        }

        public class CancelUploadAttachmentArgs : EventArgs
        {
            public int? ID;
        }

        /// <summary>
        /// Raised by the context-menu download item and by the retry-download button, each with the
        /// message's id.
        /// </summary>
        public event EventHandler<DownloadAttachmentArgs> DownloadAttachmentEvent;

        protected void OnDownloadAttachment(DownloadAttachmentArgs args) {
            if (DownloadAttachmentEvent != null) {
                DownloadAttachmentEvent(this, args);
            }
        }

        public class DownloadAttachmentArgs : EventArgs {
            public int? ID;
        }

        /// <summary>
        /// Raised by the retry-upload button after it clears the message's failed flag.
        /// </summary>
        public event EventHandler<UploadAttachmentArgs> UploadAttachmentEvent;

        protected void OnUploadAttachment(UploadAttachmentArgs args) {
            if (UploadAttachmentEvent != null) {
                UploadAttachmentEvent(this, args);
            }
        }

        public class UploadAttachmentArgs : EventArgs {
            public int? ID;
        }

        /// <summary>
        /// Raised on a double click on an attachment, with that message's id.
        /// </summary>
        public event EventHandler<DoubleClickAttachmentArgs> DoubleClickAttachmentEvent;

        protected void OnDoubleClickAttachment(DoubleClickAttachmentArgs args)
        {
            if (DoubleClickAttachmentEvent != null)
            {
                DoubleClickAttachmentEvent(this, args);
            }
        }

        public class DoubleClickAttachmentArgs : EventArgs
        {
            public int? ID;
        }

        /// <summary>
        /// Raised on each timer tick, but only while a chatHistory is set.
        /// </summary>
        public event EventHandler<EventArgs> GetNewMessagesEvent;

        protected void OnGetNewMessages(EventArgs args)
        {
            if (GetNewMessagesEvent != null)
            {
                GetNewMessagesEvent(this, args);
            }
        }

        /// <summary>
        /// Raised on every timer tick, whether or not a chatHistory is set.
        /// </summary>
        public event EventHandler<EventArgs> GetMessagesWaitingEvent;

        protected void OnGetMessagesWaiting(EventArgs args)
        {
            if (GetMessagesWaitingEvent != null)
            {
                GetMessagesWaitingEvent(this, args);
            }
        }

        public event EventHandler<InstantiateChatArgs> InstantiateChatEvent;

        protected void OnInstantiateChat(InstantiateChatArgs args)
        {
            if (InstantiateChatEvent != null)
            {
                InstantiateChatEvent(this, args);
            }
        }

        public class InstantiateChatArgs : EventArgs
        {
            public int ID;
            public bool isGroupChat;
        }

        /// <summary>
        /// Raised by MenuItem_Click, which names the new group with the current timestamp.
        /// </summary>
        public event EventHandler<NewChatGroupArgs> NewChatGroupEvent;

        protected void OnNewChatGroup(NewChatGroupArgs args)
        {
            if (NewChatGroupEvent != null)
            {
                NewChatGroupEvent(this, args);
            }
        }

        public class NewChatGroupArgs : EventArgs
        {
            public string name;
        }

        /// <summary>
        /// Contact list shown beside the chat. GetContactById scans its contactsList.
        /// </summary>
        private IndividualContacts m_individualContacts = new IndividualContacts();
        public IndividualContacts individualContacts
        {
            get { return m_individualContacts; }
            set
            {
                if (object.Equals(m_individualContacts, value))
                {
                    return;
                }
                m_individualContacts = value;
                OnPropertyChanged("individualContacts");
            }
        }

        private ChatHistory m_chatHistory;
        /// <summary>
        /// Swapping the history moves the AddedNewMessagesEvent subscription to the new history and
        /// hides the indicator. For a non-null history it also attaches the scroll handler and
        /// queues a jump to the end. Setting null leaves no subscription and no scroll.
        /// </summary>
        public ChatHistory chatHistory
        {
            get { return m_chatHistory; }
            set
            {
                if (object.Equals(m_chatHistory, value))
                {
                    return;
                }
                // Unsubscribe first so the old history can no longer drive scrolling or the
                // new-message count of this control.
                if (m_chatHistory != null) {
                    m_chatHistory.AddedNewMessagesEvent -= m_chatHistory_AddedNewMessagesEvent;
                }
                m_chatHistory = value;
                OnPropertyChanged("chatHistory");
                SetNewMessagesIndicatorVisible(false);

                if (value != null) {
                    // Attaching the scroll handler here as well as on Loaded covers a viewer that
                    // did not exist yet when the control loaded; repeated calls are harmless.
                    AttachChatMessageScrollViewerEvents();
                    var scroller = ChatMessageScrollViewer;
                    if (scroller != null) {
                        // Background priority sits below layout and render, so the jump to the end
                        // runs after the newly bound messages have been measured and the extent
                        // includes them.
                        scroller.Dispatcher.BeginInvoke(new Action(() => {
                            scroller.ScrollToEnd();
                            m_bWasAtBottom = true;
                        }), DispatcherPriority.Background);
                    }
                    // Subscribed last, so the initial jump above is not mixed with a new-message
                    // event raised during the swap.
                    m_chatHistory.AddedNewMessagesEvent += m_chatHistory_AddedNewMessagesEvent;
                }
            }
        }

        /// <summary>
        /// When the reader was at or is at the bottom, the indicator is hidden and the list follows
        /// the end after layout. Otherwise the count grows and the button shows, e.g. two raises
        /// while scrolled up give "2 New Messages".
        /// </summary>
        private void m_chatHistory_AddedNewMessagesEvent(object sender, EventArgs e) {
            var scroller = ChatMessageScrollViewer;
            if (scroller == null) {
                return;
            }
            if (m_bWasAtBottom || IsScrolledToBottom(scroller)) {
                SetNewMessagesIndicatorVisible(false);
                scroller.Dispatcher.BeginInvoke(new Action(() => {
                    scroller.ScrollToEnd();
                    m_bWasAtBottom = true;
                }), DispatcherPriority.Background);
            }
            else {
                m_iNewMessagesCount++;
                SetNewMessagesIndicatorVisible(true);
            }
        }

        /// <summary>
        /// Idempotent: returns early when there is no viewer or this viewer already has the
        /// handler. It moves the handler from any previous viewer and re-reads the bottom state so
        /// the flag matches the viewer just attached.
        /// </summary>
        private void AttachChatMessageScrollViewerEvents() {
            var scroller = ChatMessageScrollViewer;
            if (scroller == null || scroller == m_chatMessageScrollViewerWithEvents) {
                return;
            }
            if (m_chatMessageScrollViewerWithEvents != null) {
                m_chatMessageScrollViewerWithEvents.ScrollChanged -= ChatMessageScrollViewer_ScrollChanged;
            }
            m_chatMessageScrollViewerWithEvents = scroller;
            m_chatMessageScrollViewerWithEvents.ScrollChanged += ChatMessageScrollViewer_ScrollChanged;
            m_bWasAtBottom = IsScrolledToBottom(scroller);
        }

        /// <summary>
        /// Runs for every scroll change, whether from the user or from extent growth. Reaching the
        /// bottom by any means hides the indicator and resets the count.
        /// </summary>
        private void ChatMessageScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e) {
            var scroller = sender as ScrollViewer;
            if (scroller == null) {
                return;
            }
            m_bWasAtBottom = IsScrolledToBottom(scroller);
            if (m_bWasAtBottom) {
                SetNewMessagesIndicatorVisible(false);
            }
        }

        /// <summary>
        /// True when there is nothing to scroll (ScrollableHeight 0 or less) or the offset is
        /// within ScrollBottomTolerance of the end.
        /// </summary>
        private bool IsScrolledToBottom(ScrollViewer scrollViewer) {
            return scrollViewer.ScrollableHeight <= 0 ||
                scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight - ScrollBottomTolerance;
        }

        /// <summary>
        /// Hiding resets the count to 0. The label uses at least 1, so a count of 0 reads "1 New
        /// Message" and 3 reads "3 New Messages". Visibility switches between Visible and
        /// Collapsed, so a hidden button takes no space.
        /// </summary>
        private void SetNewMessagesIndicatorVisible(bool visible) {
            if (m_buttonNewMessages != null) {
                if (!visible) {
                    m_iNewMessagesCount = 0;
                }

                int messageCount = Math.Max(m_iNewMessagesCount, 1);
                m_buttonNewMessages.Content = messageCount == 1 ? "1 New Message" : messageCount + " New Messages";
                m_buttonNewMessages.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The button is only reachable once it has loaded, so it is captured from its own Loaded
        /// event.
        /// </summary>
        private void buttonNewMessages_Loaded(object sender, RoutedEventArgs e) {
            m_buttonNewMessages = sender as Button;
        }

        /// <summary>
        /// Sets the bottom flag right away instead of waiting for ScrollChanged, so a message
        /// arriving before that event still follows the end.
        /// </summary>
        private void buttonNewMessages_Click(object sender, RoutedEventArgs e) {
            if (ChatMessageScrollViewer != null) {
                ChatMessageScrollViewer.ScrollToEnd();
                m_bWasAtBottom = true;
            }
            SetNewMessagesIndicatorVisible(false);
        }

        /// <summary>
        /// True: Enter sends and Ctrl+Enter inserts a newline. False: Enter always inserts a
        /// newline. The Enter-send menu item's Checked and Unchecked handlers toggle it.
        /// </summary>
        private bool m_bEnterSend = true;
        public bool isEnterSend
        {
            get { return m_bEnterSend; }
            set
            {
                if (m_bEnterSend == value)
                {
                    return;
                }
                m_bEnterSend = value;
                OnPropertyChanged("isEnterSend");
            }
        }

        /// <summary>
        /// Loaded from resources in the constructor and passed to
        /// NavigationHelper.AutoAttachHyperlink each time a message's inlines are rebuilt for
        /// highlighting.
        /// </summary>
        private ContextMenu m_hyperlinkContextMenu;
        public ContextMenu hyperlinkContextMenu {
            get { return m_hyperlinkContextMenu; }
            set {
                if (object.Equals(m_hyperlinkContextMenu, value)) {
                    return;
                }
                m_hyperlinkContextMenu = value;
                OnPropertyChanged("hyperlinkContextMenu");
            }
        }

        /// <summary>
        /// The last query Search applied: the query text after a search with hits, "" after an
        /// empty query. An equal string raises nothing, which is why Search and the Prev/Next
        /// handlers raise "searchText" explicitly.
        /// </summary>
        private string m_strPrevSearchString;
        public string searchText {
            get { return m_strPrevSearchString; }
            set {
                if(string.Equals(m_strPrevSearchString, value)) {
                    return;
                }
                m_strPrevSearchString = value;
                OnPropertyChanged("searchText");
            }
        }

        private ObservableCollection<ChatMessage> m_selectedAttachments;
        /// <summary>
        /// Messages whose attachment is selected. Image_MouseUp creates the collection on first use
        /// and keeps each member's attachment.Selected true. The drag hands over this collection
        /// itself as its payload.
        /// </summary>
        public ObservableCollection<ChatMessage> SelectedAttachments {
            get { return m_selectedAttachments; }
            set {
                if(object.Equals(m_selectedAttachments, value)) {
                    return;
                }
                m_selectedAttachments = value;
                OnPropertyChanged("SelectedAttachments");
            }
        }

        /// <summary>
        /// Polling step: new messages are requested only when a history is bound, while the
        /// waiting-messages request goes out every second regardless.
        /// </summary>
        private void dispatcherTimerUpdateMessages_Tick(object sender,EventArgs e) {
            if(chatHistory != null) {
                OnGetNewMessages(new EventArgs());
            }
            OnGetMessagesWaiting(new EventArgs());
        }

        private bool m_bUsersDisplay;
        /// <summary>
        /// Setting false collapses the SplitterWidth definition to width 0. Setting true again only
        /// raises the notification and does not restore a width.
        /// </summary>
        public bool UsersDisplay
        {
            get { return m_bUsersDisplay; }
            set
            {
                if (m_bUsersDisplay == value)
                {
                    return;
                }
                m_bUsersDisplay = value;
                OnPropertyChanged("UsersDisplay");
                if (value == false)
                {
                    SplitterWidth.Width = new GridLength(0);
                }
            }
        }

        /// <summary>
        /// One-shot flag set in the constructor: the first HighlightSearchedText call scrolls the
        /// viewer to the end and clears it.
        /// </summary>
        private bool m_bScrollToEnd;

        private bool m_bReadOnly;
        /// <summary>
        /// Only stores the value and raises the notification; this class reads it nowhere else.
        /// </summary>
        public bool ReadOnly
        {
            get { return m_bReadOnly; }
            set
            {
                if (m_bReadOnly == value)
                {
                    return;
                }
                m_bReadOnly = value;
                OnPropertyChanged("ReadOnly");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name and does nothing when no handler is attached.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// UsersDisplay is set before InitializeComponent. Changing it from false to true never
        /// touches SplitterWidth, which InitializeComponent creates.
        /// </summary>
        public Chat() {
            UsersDisplay = true;
            InitializeComponent();
            // The context menu comes from the control's resources, so this needs
            // InitializeComponent to have run first.
            this.hyperlinkContextMenu = this.FindResource(ContextMenus.ResourceKeys.HyperlinkContextMenuKey) as ContextMenu;
            this.m_bScrollToEnd = true;
            this.isEnterSend = true;
            // The null check means a single timer per control; it runs for the control's lifetime
            // and is never stopped here.
            if (this.timerUpdateMessages == null) {
                this.timerUpdateMessages = new DispatcherTimer();
                this.timerUpdateMessages.Tick += new System.EventHandler(this.dispatcherTimerUpdateMessages_Tick);
                // 1000 ms, so the tick and both polling events fire about once per second.
                this.timerUpdateMessages.Interval = new System.TimeSpan(0, 0, 0, 0, 1000);
                this.timerUpdateMessages.Start();
            }
        }

        /// <summary>
        /// Linear scan of contactsList that returns the first contact with a matching ID, or null
        /// when none matches or the list is empty.
        /// </summary>
        private IndividualContact GetContactById(int iUserID)
        {
            bool bFound = false;
            int i = 0;
            while (!bFound && (i < individualContacts.contactsList.Count))
            {
                if (individualContacts.contactsList[i].ID == iUserID)
                {
                    bFound = true;
                }
                else
                {
                    i++;
                }
            }
            if (bFound)
            {
                return individualContacts.contactsList[i];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Text that is empty or only whitespace is ignored. Otherwise the untrimmed text is raised
        /// with a local timestamp, the entry box is cleared, the search is re-run keeping the
        /// current hit, and the list jumps to the end.
        /// </summary>
        private void Send()
        {
            if (MessageEntry.Text.Trim().Length > 0)
            {
                DateTime datetimeNow = DateTime.Now;
                string strTimeStampLocal = datetimeNow.ToString("HH:mm");

                string strTimeStamp = datetimeNow.ToString("MM-dd-yyyy") + " "  + strTimeStampLocal;
                
                SentMessageArgs args;
                args = new SentMessageArgs();
                args.ID = null;
                args.message = MessageEntry.Text;
                args.dateTimeStamp = strTimeStamp;

                OnSentMessage(args);

                MessageEntry.Text = "";

                // Re-running the search lets the hit list pick up the message just sent, while
                // keeping the red hit where it was if that hit still exists.
                SearchKeepPreviousSearchStatus();

                if (ChatMessageScrollViewer != null)
                {
                    ChatMessageScrollViewer.ScrollToEnd();
                }
            }
        }

        /// <summary>
        /// Re-runs the current search but keeps the cursor where it was and suppresses the "Cannot
        /// find" dialog.
        /// </summary>
        public void SearchKeepPreviousSearchStatus() {
            Search(true);
        }
        /// <summary>
        /// Searches for the trimmed search-box text. The default false starts the cursor at the
        /// first hit and shows a dialog when nothing matches.
        /// </summary>
        public void Search(bool keepPrevSearchStatus = false) {
            Search(textBoxSearch.Text.Trim(), keepPrevSearchStatus);
        }

        private void MessageEntry_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (!isEnterSend || (((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)))
                {
                    //when isEnterSend == false, we just need to insert a newline
                    MessageEntry.AppendText(Environment.NewLine);
                    // AppendText always adds at the end of the text, even when the caret was in
                    // the middle, so the caret is moved to the end to keep typing after the new
                    // line.
                    MessageEntry.CaretIndex = MessageEntry.Text.Length;
                    //when isEnterSend == true, if hold Control key(or Alt key), we also need to insert a newline
                }
                else
                {
                    //when isEnterSend == true, if release Control key(or alt key), we directly send the messages
                    if (isEnterSend)
                        Send();
                }
            }
        }


        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            Send();
        }

        /// <summary>
        /// Asks the host for a new chat group named with the current timestamp, in the same format
        /// Send uses.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            DateTime datetimeNow = DateTime.Now;
            string strTimeStampLocal = datetimeNow.ToString("HH:mm");

            string strTimeStamp = datetimeNow.ToString("MM-dd-yyyy") + " " + strTimeStampLocal;

            NewChatGroupArgs args = new NewChatGroupArgs();
            args.name = strTimeStamp;

            OnNewChatGroup(args);
        }

        /// <summary>
        /// Same value as ChatMessageScrollViewer, so it can be null before the list element exists.
        /// </summary>
        public ScrollViewer GetChatMessageControl()
        {
            return ChatMessageScrollViewer;
        }

        private void menuItemEnterSend_Unchecked(object sender, RoutedEventArgs e)
        {
            isEnterSend = false;
        }

        private void menuItemEnterSend_Checked(object sender, RoutedEventArgs e)
        {
            isEnterSend = true;
        }

        /// <summary>
        /// Sets Included on every message from iUserID. When such a message carries a date stamp,
        /// the next message from another sender with no stamp takes that stamp over. Example: A
        /// (user 7, stamp X), B (user 3, empty); excluding 7 hides A and gives B stamp X. A later
        /// message whose stamp equals the remembered one has it cleared, so the date does not
        /// appear twice.
        /// </summary>
        private void filterUser(int iUserID, bool bInclude)
        {
            bool bNoDateStampFound = false;
            string strDateStamp = "";

            foreach (ChatMessage cm in chatHistory.chatMessages)
            {
                if (cm.senderID == iUserID)
                {
                    cm.Included = bInclude;
                    if (cm.dateStampToDisplay != "")
                    {
                        strDateStamp = cm.dateStampToDisplay;
                        bNoDateStampFound = true;
                    }
                }
                else if (bNoDateStampFound)
                {
                    if (cm.dateStampToDisplay == "")
                    {
                        cm.dateStampToDisplay = strDateStamp;
                        bNoDateStampFound = false;
                        strDateStamp = "";
                    }
                    else if (cm.dateStampToDisplay == strDateStamp)
                    {
                        cm.dateStampToDisplay = "";
                    }
                }
            }
        }

        /// <summary>
        /// Each contact row's checkbox has that IndividualContact as DataContext, so checking it
        /// includes that contact's messages.
        /// </summary>
        private void checkBoxIncludeChatMessages_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            IndividualContact ic = (IndividualContact)cb.DataContext;

            filterUser(ic.ID, true);
        }

        /// <summary>
        /// Unchecking the row's checkbox excludes that contact's messages through the same
        /// filterUser pass.
        /// </summary>
        private void checkBoxIncludeChatMessages_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            IndividualContact ic = (IndividualContact)cb.DataContext;

            filterUser(ic.ID, false);
        }

        /// <summary>
        /// Depth-first: each child is tested before its own subtree, and the first T met is
        /// returned. Returns null for a null root or when no descendant is a T.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }
                    T childItem = FindVisualChild<T>(child);
                    if (childItem != null) return childItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first search by type and name. It descends only through children that are not a T,
        /// so a T with the wrong name ends that branch without its subtree being searched. With an
        /// empty name the first T met is returned.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject depObj, string childName) where T : DependencyObject
        {
            if (depObj == null) return null;
            T foundChild=default(T);
            int childrenCount = VisualTreeHelper.GetChildrenCount(depObj);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);
                // If the child is not of the request child type child
                if (child as T == null)
                {
                    // recursively drill down the tree
                    foundChild = FindVisualChild<T>(child, childName);
                    // If the child is found, break so we do not overwrite the found child. 
                    if (foundChild != null) break;
                }
                else if (!String.IsNullOrEmpty(childName))
                {
                    var frameworkElement = child as FrameworkElement;
                    // If the child's name is set for search
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        // if the child's name is of the request name
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    // child element found.
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }

        /// <summary>
        /// Only realized item containers are visited, because ContainerFromIndex returns null for
        /// items not generated yet. Setting IsChecked raises the checkbox's Checked or Unchecked
        /// handler, so each change re-runs filterUser for that contact.
        /// </summary>
        private void SelectAllUsers(bool bSelected)
        {
            if (IndividualContactsListBox != null)
            {
                for (int i = 0; i < IndividualContactsListBox.Items.Count; i++)
                {
                    UIElement element = (UIElement)IndividualContactsListBox.ItemContainerGenerator.ContainerFromIndex(i);
                    if (element != null)
                    {
                        CheckBox cb = FindVisualChild<CheckBox>(element);
                        cb.IsChecked = bSelected;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the TextBlock named "textBlockMessage" inside the item's container, or null when
        /// that container is not realized.
        /// </summary>
        private TextBlock GetChatMessageByIndex(int iIndex)
        {
            UIElement element = (UIElement)ChatMessage.ItemContainerGenerator.ContainerFromIndex(iIndex);
            TextBlock textBlockMessage = null;
            if (element == null) {
                return textBlockMessage;
            }
            textBlockMessage = FindVisualChild<TextBlock>(element, "textBlockMessage");
            return textBlockMessage;
        }
        /// <summary>
        /// Ordinal path: re-highlights every realized message from iStartIndex, passing the running
        /// hit total so numbering continues across messages. Next is disabled when the total equals
        /// the current ordinal and Prev is disabled at ordinal 1, so with three hits and ordinal 3
        /// only Prev is enabled. Returns whether any hit was found.
        /// </summary>
        private bool SearchText(string sText, int iStartPos, int iStartIndex)
        {
            int iItemIndex = iStartIndex;
            int iNumberFound = 0;
            while (iItemIndex < ChatMessage.Items.Count)
            {
                TextBlock textBlockMessage = GetChatMessageByIndex(iItemIndex);
                if (textBlockMessage != null) {
                    int found = HighlightSearchedText2(this.textBoxSearch.Text, textBlockMessage,iNumberFound);
                    iNumberFound += found;
                }

                iItemIndex++;
            }
            if (iNumberFound == m_iCurrentTextSearchNumber)
            {
                SearchNext.IsEnabled = false;
            }
            else  if (iNumberFound > 1)
            {
                SearchNext.IsEnabled = true;
            }

            if (m_iCurrentTextSearchNumber == 1)
            {
                SearchPrev.IsEnabled = false;
            }
            else
            {
                SearchPrev.IsEnabled = true;
            }

            return iNumberFound > 0;
        }
        /// <summary>
        /// Highlight the given text in the TextBlock control.
        /// </summary>
        /// <param name="sTextToSearch"></param>
        /// <param name="tb"></param>
        public int HighlightSearchedText2(string sTextToSearch, TextBlock tb, int iNumFound)
        {
            // Rebuilds the TextBlock's inlines from its Tag through AutoAttachHyperlink, then
            // splits each Run or Hyperlink text around case-insensitive hits. The hit whose
            // overall ordinal, iNumFound plus the local count, equals m_iCurrentTextSearchNumber
            // is bold red; other hits are bold blue. Returns the local hit count.
            int iStartIndex = 0;
            int iSearchStartIndex = 0;
            bool bToEnd = false;
            int iNumberFound = 0;
            var itemTag = tb.Tag as string;
            List<Inline> ivList = NavigationHelper.Instance.AutoAttachHyperlink(tb, itemTag, this.hyperlinkContextMenu);
            for (int i = 0; i < ivList.Count; ++i) {
                var iv = ivList[i];
                String innerText = null;
                if (iv is Run) {
                    innerText = (iv as Run).Text;
                }
                else if (iv is Hyperlink) {
                    // A Hyperlink's text is taken from its first inline only.
                    innerText = (((iv as Hyperlink).Inlines.FirstInline) as Run).Text;
                }

                if (innerText != null) {
                    List<Inline> newInlines = new List<Inline>();
                    bToEnd = false;
                    iSearchStartIndex = 0;
                    while (!bToEnd) {
                        int index;
                        // An empty query yields one Run with the whole text, so the inline is
                        // rebuilt unchanged and no hits are counted.
                        if (sTextToSearch.IsNullOrEmpty()) {
                            index = -1;
                        }
                        else {
                            index = innerText.IndexOf(sTextToSearch, iSearchStartIndex, StringComparison.OrdinalIgnoreCase);
                        }
                        if (index == -1) {
                            bToEnd = true;
                            // Each split starts with the text before the hit and ends with the
                            // rest after the last hit; for "ab ab" and the query "ab" the pieces
                            // are "", hit, " ", hit, "".
                            newInlines.Add(new Run(innerText.Substring(iSearchStartIndex)));
                        }
                        else {
                            newInlines.Add(new Run(innerText.Substring(iSearchStartIndex, index - iSearchStartIndex)));
                            iNumberFound++;

                            if (iNumFound + iNumberFound == m_iCurrentTextSearchNumber) {
                                var runHighlight = new Run(sTextToSearch) { FontWeight = FontWeights.Bold, Foreground = Brushes.Red };
                                newInlines.Add(runHighlight);
                            }
                            else {
                                newInlines.Add(new Run(sTextToSearch) { FontWeight = FontWeights.Bold, Foreground = Brushes.Blue });
                            }
                            iSearchStartIndex = index + sTextToSearch.Length;
                        }
                    }
                    if (iv is Run) {
                        ivList.Remove(iv);
                        ivList.InsertRange(i, newInlines);
                        // Skips past the pieces just inserted so they are not searched again: a
                        // Run split into five pieces advances i by four before the loop's own
                        // increment.
                        i += newInlines.Count - 1;
                    }
                    else if (iv is Hyperlink) {
                        Hyperlink link = iv as Hyperlink;
                        // A Hyperlink keeps its own object and only has its content replaced, so
                        // the link stays in place in ivList.
                        link.Inlines.Clear();
                        link.Inlines.AddRange(newInlines);
                    }
                }
            }
            tb.Inlines.Clear();
            tb.Inlines.AddRange(ivList);
            return iNumberFound;
        }

        /// <summary>
        /// Same splitting as HighlightSearchedText2, but the current hit comes from
        /// currentSearchStatus: a hit is red when this message's itemIdx and its zero-based hit
        /// number within the message match the cursor. If no status exists yet, the first hit met
        /// creates one pointing at itself. ivList may be null and is then skipped.
        /// </summary>
        public void HighlightSearchedText(string sTextToSearch, TextBlock tb, int itemIdx)
        {
            var itemTag = tb.Tag as string;
            List<Inline> ivList = NavigationHelper.Instance.AutoAttachHyperlink(tb, itemTag, this.hyperlinkContextMenu);
            int iNumberFound = 0;
            if (ivList != null) {
                for (int i = 0; i < ivList.Count; ++i) {
                    var iv = ivList[i];
                    String innerText = null;
                    if (iv is Run) {
                        innerText = (iv as Run).Text;
                    }
                    else if (iv is Hyperlink) {
                        innerText = (((iv as Hyperlink).Inlines.FirstInline) as Run).Text;
                    }

                    if (innerText != null) {
                        List<Inline> newInlines = new List<Inline>();
                        int index = 0;
                        int iStartIndex = 0;
                        bool bToEnd = false;

                        while (!bToEnd) {

                            if (sTextToSearch.IsNullOrEmpty()) {
                                index = -1;
                            }
                            else {
                                index = innerText.IndexOf(sTextToSearch, iStartIndex, StringComparison.OrdinalIgnoreCase);
                            }
                            if (index == -1) {
                                bToEnd = true;
                                newInlines.Add(new Run(innerText.Substring(iStartIndex)));
                            }
                            else {
                                newInlines.Add(new Run(innerText.Substring(iStartIndex, index - iStartIndex)));
                                if (currentSearchStatus == null) {
                                    currentSearchStatus = new CurrentSearchStatus() { currentItemIdx = itemIdx, currentMatchIdx = iNumberFound };
                                }
                                if (currentSearchStatus.currentItemIdx == itemIdx && currentSearchStatus.currentMatchIdx == iNumberFound) {
                                    var runHighlight = new Run(sTextToSearch) { FontWeight = FontWeights.Bold, Foreground = Brushes.Red };
                                    newInlines.Add(runHighlight);
                                }
                                else {
                                    newInlines.Add(new Run(sTextToSearch) { FontWeight = FontWeights.Bold, Foreground = Brushes.Blue });
                                }
                                iStartIndex = index + sTextToSearch.Length;
                                // The count runs over the message's inlines in display order, the
                                // same left-to-right order in which PrepareSearchStatus counts
                                // hits over messageText; this per-message count is what ties the
                                // cursor to one run.
                                iNumberFound++;
                            }
                        }

                        if (iv is Run) {
                            ivList.Remove(iv);
                            ivList.InsertRange(i, newInlines);
                            i += newInlines.Count - 1;
                        }
                        else if (iv is Hyperlink) {
                            Hyperlink link = iv as Hyperlink;
                            link.Inlines.Clear();
                            link.Inlines.AddRange(newInlines);
                        }
                    }
                }
            }

            tb.Inlines.Clear();
            if (ivList != null) {
                tb.Inlines.AddRange(ivList);
            }

            // The one-shot jump to the end happens on the first call after construction, whether
            // or not anything matched.
            if (m_bScrollToEnd == true)
            {
                ChatMessageScrollViewer.ScrollToEnd();
                m_bScrollToEnd = false;
            }

        }

        /// <summary>
        /// Checks every realized contact checkbox, which includes each of those contacts' messages.
        /// </summary>
        private void CheckBoxSelectDeselectAll_Checked(object sender, RoutedEventArgs e)
        {
            SelectAllUsers(true);
        }

        /// <summary>
        /// Unchecks every realized contact checkbox, which excludes each of those contacts'
        /// messages.
        /// </summary>
        private void CheckBoxSelectDeselectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            SelectAllUsers(false);
        }

        /// <summary>
        /// Builds itemStatus by counting case-insensitive, non-overlapping hits in each
        /// ChatMessage's messageText. Each step resumes after the previous hit, so "aaa" searched
        /// for "aa" counts 1. Only ChatMessage items are visited and counted for itemIdx. Expects
        /// currentSearchStatus to be null on entry, as Search leaves it, or entries would be
        /// appended to an old list.
        /// </summary>
        private void PrepareSearchStatus(string sTextToSearch) {
            var msgList = ChatMessage.Items.OfType<ChatMessage>();
            int itemIdx = 0;
            foreach (var msg in msgList) {
                var innerText = msg.messageText;
                int numFound = 0;
                int index = 0;
                int iStartIndex = 0;
                bool bToEnd = false;

                while (!bToEnd) {

                    if (sTextToSearch.IsNullOrEmpty()) {
                        index = -1;
                    }
                    else {
                        index = innerText.IndexOf(sTextToSearch, iStartIndex, StringComparison.OrdinalIgnoreCase);
                    }
                    if (index == -1) {
                        bToEnd = true;
                    }
                    else {
                        if (currentSearchStatus == null) {
                            // The first hit found anywhere creates the status with its cursor at
                            // that hit: numFound is still 0 here, so the cursor starts at (first
                            // item with a hit, 0).
                            currentSearchStatus = new CurrentSearchStatus() { currentItemIdx = itemIdx, currentMatchIdx = numFound };
                        }
                        iStartIndex = index + sTextToSearch.Length;
                        numFound++;
                    }
                }

                if (numFound > 0) {
                    currentSearchStatus.itemStatus.Add(new CurrentSearchStatus.ItemStatus() { totalMatchCnt = numFound, itemIdx = itemIdx });
                }
                itemIdx++;
            }
        }
        /// <summary>
        /// Rebuilds the search state from scratch. With keepPrevSearchStatus, the old cursor
        /// position is copied back onto the rebuilt state, so new messages do not move the red hit.
        /// The position is kept only when that hit still exists in the new hit list.
        /// </summary>
        private void Search(string sText, bool keepPrevSearchStatus = false)
        {
            // Resets the ordinal path to its first hit, so both search paths restart together.
            m_iCurrentTextSearchNumber = 1;
            // -1 marks "no previous position"; no entry has itemIdx -1, so prevStillValid is false
            // whenever these sentinels stay.
            int prevItemIdx = -1, prevMatchIdx = -1;
            if(keepPrevSearchStatus && currentSearchStatus != null) {
                prevItemIdx = currentSearchStatus.currentItemIdx;
                prevMatchIdx = currentSearchStatus.currentMatchIdx;
            }

            // Clearing first makes PrepareSearchStatus build a fresh status, and the setter raises
            // the change.
            currentSearchStatus = null;
            if (!sText.IsNullOrEmpty()) {
                PrepareSearchStatus(sText);
                if (currentSearchStatus != null) {
                    // Brings the message holding the first hit into view, using its index in
                    // ChatMessage.Items.
                    var idx = ChatMessage.Items[currentSearchStatus.currentItemIdx];
                    ChatMessage.ScrollIntoView(idx);
                }
                else {
                    // Silent when keeping the previous status, so sending a message never pops a
                    // "Cannot find" dialog.
                    if (keepPrevSearchStatus == false) {
                        MessageBox.Show("Cannot find " + textBoxSearch.Text, "Search Text", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

            }
            else
            {
                searchText = "";
            }
            if (currentSearchStatus != null) {
                // The old hit is restored only if its message still has enough hits. Example: the
                // previous cursor was (5,2); the new list has item 5 with three hits, so it is
                // restored, but with two hits it is not and the cursor stays on the first hit.
                bool prevStillValid = currentSearchStatus.itemStatus.Any(item => item.itemIdx == prevItemIdx && prevMatchIdx < item.totalMatchCnt);
                if (prevItemIdx >= 0 && prevStillValid) {
                    currentSearchStatus.currentItemIdx = prevItemIdx;
                }
                if (prevMatchIdx >= 0 && prevStillValid) {
                    currentSearchStatus.currentMatchIdx = prevMatchIdx;
                }

                // The searchText setter skips an equal string, so the explicit raise below still
                // tells listeners that the cursor may have moved.
                searchText = sText;
                SearchNext.IsEnabled = currentSearchStatus != null && currentSearchStatus.hasNextMatch;
                SearchPrev.IsEnabled = currentSearchStatus != null && currentSearchStatus.hasPrevMatch;
                OnPropertyChanged("searchText");
            }
            else {
                SearchNext.IsEnabled = false;
                SearchPrev.IsEnabled = false;
            }
        }

        /// <summary>
        /// Enter in the search box starts a fresh search that begins at the first hit and can show
        /// the not-found dialog.
        /// </summary>
        private void textBoxSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Search(false);
            }
        }

        /// <summary>
        /// Moves the cursor back one hit; when there is none, nothing changes. Otherwise listeners
        /// are told via "searchText", both buttons are re-evaluated, and the message holding the
        /// new hit is scrolled into view.
        /// </summary>
        private void SearchPrev_Click(object sender, RoutedEventArgs e)
        {
            if (!currentSearchStatus.Prev()) { return; }
            this.OnPropertyChanged("searchText");
            SearchNext.IsEnabled = currentSearchStatus != null && currentSearchStatus.hasNextMatch;
            SearchPrev.IsEnabled = currentSearchStatus != null && currentSearchStatus.hasPrevMatch;
            scrollToCurrentSearchResult();
        }

        /// <summary>
        /// Indexes chatHistory.chatMessages with the cursor's item index; the bound check skips
        /// scrolling when that index is past the end.
        /// </summary>
        private void scrollToCurrentSearchResult() {
            if(currentSearchStatus != null && currentSearchStatus.currentItemIdx < this.chatHistory.chatMessages.Count) {
                ChatMessage.ScrollIntoView(this.chatHistory.chatMessages[currentSearchStatus.currentItemIdx]);
            }
        }
        /// <summary>
        /// Mirror of SearchPrev_Click, stepping forward through the hits.
        /// </summary>
        private void SearchNext_Click(object sender, RoutedEventArgs e)
        {
            if (!currentSearchStatus.Next()) { return; }
            this.OnPropertyChanged("searchText");
            SearchNext.IsEnabled = currentSearchStatus != null && currentSearchStatus.hasNextMatch;
            SearchPrev.IsEnabled = currentSearchStatus != null && currentSearchStatus.hasPrevMatch;
            scrollToCurrentSearchResult();
        }

        /// <summary>
        /// Ordinal path: lowers the red ordinal by one and re-highlights every realized message
        /// from index 0.
        /// </summary>
        private void SearchPrev_Click2(object sender, RoutedEventArgs e)
        {
            m_iCurrentTextSearchNumber--;
            if (textBoxSearch.Text.Length != 0)
            {
                if (!SearchText(this.textBoxSearch.Text, 0,0))
                {
                    System.Windows.MessageBox.Show("Cannot find " + textBoxSearch.Text, "", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Ordinal path: raises the red ordinal by one and re-highlights every realized message
        /// from index 0.
        /// </summary>
        private void SearchNext_Click2(object sender, RoutedEventArgs e)
        {
            m_iCurrentTextSearchNumber++;
            if (textBoxSearch.Text.Length != 0)
            {
                if (!SearchText(this.textBoxSearch.Text, 0, 0))
                {
                    System.Windows.MessageBox.Show("Cannot find " + textBoxSearch.Text, "", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Set when an attachment panel's context menu opens and cleared by the download menu item,
        /// so that item acts on the message whose menu was opened.
        /// </summary>
        private ChatMessage contextMenuChatMessage;

        private void menuItemDownloadAttachmentMessage_Click(object sender, RoutedEventArgs e) {
            if (contextMenuChatMessage != null) {
                // Cleared after use, so a second click with no new menu opening raises nothing.
                OnDownloadAttachment(new DownloadAttachmentArgs() { ID = contextMenuChatMessage.id });
                contextMenuChatMessage = null;
            }
        }

        /// <summary>
        /// Takes the message from the panel's DataContext; a non-StackPanel sender leaves the
        /// previous value in place.
        /// </summary>
        private void menuItemDownloadAttachment_ContextMenuOpening(object sender, ContextMenuEventArgs e) {
            StackPanel sp = (sender as StackPanel);
            if (sp != null) {
                contextMenuChatMessage = ((sender as StackPanel).DataContext) as ChatMessage;
            }
        }

        /// <summary>
        /// ClickCount 2 picks out the second press of a double click; the Grid's DataContext
        /// supplies the message whose id is raised.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                Grid grid = (sender as Grid);
                if (grid != null)
                {
                    ChatMessage chatMessage = (grid.DataContext) as ChatMessage;
                    OnDoubleClickAttachment(new DoubleClickAttachmentArgs() { ID = chatMessage.id });
                }
            }
        }

        /// <summary>
        /// Selection rules: a plain left or right click selects only this attachment, and Ctrl+left
        /// toggles it in or out of the set. Example: with A selected, Ctrl+click B gives {A,B},
        /// Ctrl+click A then gives {B}, and a plain click on C gives {C}. Messages without an
        /// attachment are ignored.
        /// </summary>
        private void Image_MouseUp(object sender, MouseButtonEventArgs e) {

            if (e.ChangedButton == MouseButton.Left || e.ChangedButton == MouseButton.Right) {
                StackPanel activeItem = (sender as StackPanel);
                if (activeItem != null) {
                    // Ctrl counts only with the left button; Ctrl with a right click behaves as a
                    // plain click.
                    bool ctrlDown = ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && e.ChangedButton == MouseButton.Left);
                    ChatMessage message = (activeItem.DataContext) as ChatMessage;
                    if (message.attachment != null) {
                        ChatMessage exsitAttachment = this.SelectedAttachments == null ? null : this.SelectedAttachments.FirstOrDefault(item => item == message);
                        // A right click on an already selected attachment leaves the selection as
                        // it is, so a multi-selection survives opening a context menu.
                        if (exsitAttachment != null && e.ChangedButton == MouseButton.Right) {
                            return;
                        }
                        if (SelectedAttachments == null) {
                            SelectedAttachments = new ObservableCollection<ChatMessage>();
                        }
                        if (!ctrlDown) {
                            foreach (var item in SelectedAttachments) {
                                item.attachment.Selected = false;
                            }
                            SelectedAttachments.Clear();
                            SelectedAttachments.Add(message);
                            message.attachment.Selected = true;
                        }
                        else {
                            if (exsitAttachment != null) {
                                exsitAttachment.attachment.Selected = false;
                                SelectedAttachments.Remove(exsitAttachment);
                            }
                            else {
                                SelectedAttachments.Add(message);
                                message.attachment.Selected = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the failed flag before asking the host to upload again.
        /// </summary>
        private void ButtonRetryUpload_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                ChatMessage chatMessage = button.DataContext as ChatMessage;
                chatMessage.attachment.FailedUpload = false;
                OnUploadAttachment(new UploadAttachmentArgs() { ID = (chatMessage.id) });
            }
        }

        /// <summary>
        /// Only raises the event; any state change on the attachment is left to the host.
        /// </summary>
        private void ButtonCancelDownloadAttachment_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                ChatMessage chatMessage = button.DataContext as ChatMessage;
                OnCancelDownloadAttachment(new CancelDownloadAttachmentArgs() { ID = chatMessage.id });
            }
        }

        /// <summary>
        /// Only raises the event; any state change on the attachment is left to the host.
        /// </summary>
        private void ButtonCancelUploadAttachment_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                ChatMessage chatMessage = button.DataContext as ChatMessage;
                OnCancelUploadAttachment(new CancelUploadAttachmentArgs() { ID = chatMessage.id });
            }
        }

        /// <summary>
        /// Only clears FailedUpload; no event is raised, so nothing is retried.
        /// </summary>
        private void ButtonCancelUpload_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                ChatMessage chatMessage = button.DataContext as ChatMessage;
                chatMessage.attachment.FailedUpload = false;
            }
        }

        /// <summary>
        /// Clears the failed flag before asking the host to download again.
        /// </summary>
        private void ButtonRetryDownload_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                ChatMessage chatMessage = button.DataContext as ChatMessage;
                chatMessage.attachment.FailedDownload = false;
                OnDownloadAttachment(new DownloadAttachmentArgs() { ID = chatMessage.id });
            }
        }

        /// <summary>
        /// Only clears FailedDownload; no event is raised.
        /// </summary>
        private void ButtonCancelDownload_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                ChatMessage chatMessage = button.DataContext as ChatMessage;
                chatMessage.attachment.FailedDownload = false;
            }
        }

        /// <summary>
        /// True while DoDragDrop runs. DoDragDrop blocks until the drop ends, so mouse moves during
        /// a drag cannot start another one.
        /// </summary>
        bool bStartDrag;
        /// <summary>
        /// Press position relative to the window root; GetPosition(null) is used for both press and
        /// move so the distances compare like with like.
        /// </summary>
        Point lastMousePos;
        /// <summary>
        /// Set on a left press and cleared once a drag starts, so one press starts at most one
        /// drag.
        /// </summary>
        bool bClickedNode = false;

        /// <summary>
        /// The payload is the selection collection itself, keyed by its type, and the only effect
        /// offered is Move. A null collection starts no drag, but the flag is still reset.
        /// </summary>
        private void StartDrag(MouseEventArgs e, ObservableCollection<ChatMessage> messages) {
            bStartDrag = true;
            if (messages != null) {
                var data = new DataObject(typeof(ObservableCollection<ChatMessage>), messages);
                DragDrop.DoDragDrop(ChatControl, data, DragDropEffects.Move);
            }
            bStartDrag = false;
        }

        private void Grid_PreviewMouseMove(object sender, MouseEventArgs e) {
            Point currentPos = e.GetPosition(null);

            // A drag starts only while the left button is held after a press on this grid and no
            // drag is already running.
            if (e.LeftButton == MouseButtonState.Pressed && !bStartDrag
                && bClickedNode) {
                // A threshold of 10 pixels on either axis: pressing at (100,100) and moving to
                // (108,111) starts a drag because Y moved 11.
                if (Math.Abs(currentPos.X - lastMousePos.X) > 10.0 ||
                    Math.Abs(currentPos.Y - lastMousePos.Y) > 10.0) {
                    bClickedNode = false;
                    if (sender is Grid) {
                        StartDrag(e, this.SelectedAttachments);
                    }
                }
            }
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            bClickedNode = true;
            lastMousePos = e.GetPosition(null);
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var grid = (Grid)sender;
            // Caps column 0 so columns 1 and 2 always fit: with width 800, column 2 MinWidth 300
            // and column 1 width 5, column 0 may grow to at most 495.
            var maxWidth = e.NewSize.Width - grid.ColumnDefinitions[2].MinWidth - grid.ColumnDefinitions[1].ActualWidth;
            // Clamped so a grid narrower than the other two columns gives column 0 a maximum of 0
            // instead of a negative width.
            if(maxWidth < 0) { maxWidth = 0; }
            grid.ColumnDefinitions[0].MaxWidth = maxWidth;
        }



        /// <summary>
        /// Same fresh search as pressing Enter in the search box.
        /// </summary>
        private void buttonSearch_Click(object sender, RoutedEventArgs e) {
            this.Search(false);
        }

        /// <summary>
        /// Marking the request handled stops it from bubbling further, so ancestors such as an
        /// enclosing ScrollViewer do not scroll in response to it.
        /// </summary>
        private void ChatMessage_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e) {
            //suppress this event for now
            e.Handled = true;
        }

        /// <summary>
        /// Attaches the scroll handler once the control has loaded, covering a history that was set
        /// before the viewer existed.
        /// </summary>
        private void ChatControl_Loaded(object sender, RoutedEventArgs e) {
            AttachChatMessageScrollViewerEvents();
        }
    }
}
