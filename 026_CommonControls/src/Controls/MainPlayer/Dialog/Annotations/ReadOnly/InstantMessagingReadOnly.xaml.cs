/*
 * Shows the annotations from an imported third-party report as read-only chat histories, with one
 * tab per video frame. When the player controller reports new import data, the messages are
 * grouped by frame into a sorted map. Tagged tabs are then rebuilt from that map, coloured by
 * priority and given headers in the chosen display mode. Only the selected tab holds a live chat
 * control, built from that frame's history whenever the selection changes. Context menus and
 * commands move the player to an annotation's frame, set its priority, switch the header format,
 * or recalculate frames and timecodes on a background worker. Callers that fill the control
 * themselves must call Initialise, then AddMessage as often as needed, then Refresh.
 */
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using CommonControls.Code.MainPlayer.Database;
using DatabaseCOM;
using Npgsql;
using CommonControls.Code.MainPlayer.Diagnostics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.IO;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations.ReadOnly
{
    public partial class InstantMessagingReadOnly : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Set while CheckMenuItem ticks a priority item from code, so that MenuItem_Checked
        /// updates the menu but does not write a priority back through the annotations object.
        /// </summary>
        private bool m_bDontUpdatePriority;
        /// <summary>
        /// Makes item_ContextMenuOpening skip its priority-menu sync for one opening; it is reset
        /// to false at the end of every opening.
        /// </summary>
        private bool m_bGenericChatOpened;
        /// <summary>
        /// Control timecode start, read from the application playback settings when the control is
        /// constructed.
        /// </summary>
        private AppSettings.Playback.ControlTimeCode m_ctcOffset;
        /// <summary>
        /// Header format for annotation tabs; FRAMES by default, so headers start as 1-based frame
        /// numbers.
        /// </summary>
        public AnnotationTabHeaderDisplayMode m_AnnotationTabDisplayMode = AnnotationTabHeaderDisplayMode.FRAMES;

        /// <summary>
        /// map for frames to chat history and priority of annotation
        /// </summary>
        private SortedDictionary<long, HistoryAndPriority> frameToChatHistory = new SortedDictionary<long, HistoryAndPriority>();

        /// <summary>
        /// Holds one frame's message history and the single priority that sets the colour of that
        /// frame's tab.
        /// </summary>
        private class HistoryAndPriority
        {
            public Chat.ChatHistory chatHistory { get; set; }
            public int Priority { get; set; }
        }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes; it is set true when a
        /// recalculation starts and false when the worker finishes.
        /// </summary>
        public bool DisplayWaitMessage
        {
            get { return _displayWaitMessage; }
            set
            {
                if (_displayWaitMessage == value) return;
                _displayWaitMessage = value;
                OnPropertyChanged("DisplayWaitMessage");
            }
        }

        private bool _displayWaitMessage = false;

        /// <summary>
        /// The numeric values are fixed, so each mode keeps a stable integer value.
        /// </summary>
        public enum AnnotationTabHeaderDisplayMode
        {
            FRAMES = 0,
            TC = 1,
            CTC = 2,
            TIME = 3,
        }

        /// <summary>
        /// Tells the recalculation worker which way to convert: from frame positions to timecode
        /// strings, or from timecodes to frame numbers.
        /// </summary>
        private enum eRecalculateMode
        {
            FRAME_TO_TC = 0,
            TC_TO_FRAME = 1,
        }

        /// <summary>
        /// Setting this alone does not redraw the headers; the menu handlers call UpdateTabs
        /// afterwards.
        /// </summary>
        public AnnotationTabHeaderDisplayMode AnnotationTabDisplayMode
        {
            get { return m_AnnotationTabDisplayMode; }
            set
            {
                if (m_AnnotationTabDisplayMode == value) return;
                m_AnnotationTabDisplayMode = value;
                OnPropertyChanged("AnnotationTabDisplayMode");
            }
        }

        /// <summary>
        /// Builds the header text for a frame from the current display mode. FRAMES adds one, so
        /// frame 0 shows as "1" and frame 99 as "100". TC and CTC ask the player controller for a
        /// timecode string, and TIME converts the frame with the controller's frame rate and '.' as
        /// separator. An unknown mode returns null.
        /// </summary>
        private string TabHeader(long iFrameNumber)
        {
            string sTabHeader = null;

            switch (this.AnnotationTabDisplayMode)
            {
                case AnnotationTabHeaderDisplayMode.CTC:
                    sTabHeader = this.axPlayerController.GetCurrentControlTimecodeString(iFrameNumber, false);
                    break;

                case AnnotationTabHeaderDisplayMode.TC:
                    sTabHeader = this.axPlayerController.GetCurrentTimecodeString(iFrameNumber, false);
                    break;

                case AnnotationTabHeaderDisplayMode.FRAMES:
                    sTabHeader = (iFrameNumber + 1).ToString();
                    break;

                case AnnotationTabHeaderDisplayMode.TIME:
                    sTabHeader = IXVELIO.Util.VideoMaths.GetTimeFromFrame(iFrameNumber, this.axPlayerController.FrameRate, false, '.');
                    break;
                default:
                    break;
            }

            return sTabHeader;
        }

        private AXPlayerController _axPlayerController;

        /// <summary>
        /// Compares with Equals before assigning, so setting the same controller again raises no
        /// PropertyChanged.
        /// </summary>
        public AXPlayerController axPlayerController
        {
            get { return _axPlayerController; }
            set
            {
                if (Equals(_axPlayerController, value)) return;
                _axPlayerController = value;
                OnPropertyChanged("axPlayerController");
            }
        }

        /// <summary>
        /// Instant messaging history
        /// </summary>
        public InstantMessagingReadOnly()
        {
            // The controller must be set before InitializeComponent, and before the event
            // subscriptions below that go through it.
            this.axPlayerController = AXPlayerController.Instance();
            InitializeComponent();

            // subscribe an event to jump to a frame when the marker is clicked
            this.axPlayerController.annotations.MarkersClickEvent += Annotations_MarkersClickEvent;
            // SelectionChanged is where the chat control of the selected tab is created and
            // filled, so it must be attached before HandleImportReportDatas triggers the first
            // selection.
            this.AnnotationsTab.SelectionChanged += AnnotationsTab_SelectionChanged;
            this.AnnotationsTab.MouseUp += AnnotationsTab_MouseUp;

            AppSettings appSettings = AppSettingsManager.Instance.data;
            m_ctcOffset = appSettings.playback.controlTimeCodeStart;
            // Import data that the controller publishes later arrives through this handler. Data
            // that is already present is loaded straight away by the call below.
            this.axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;
            HandleImportReportDatas();
        }

        /// <summary>
        /// Clicking a marker both selects that frame's tab and moves the player to it. SelectTab
        /// does nothing if no tab matches the frame.
        /// </summary>
        private void Annotations_MarkersClickEvent(object sender, SelectFrameEventArgs e)
        {
            this.SelectTab(e.FrameNumber);
            this.GoToAnnotation(e.FrameNumber);
        }

        private void AxPlayerController_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "importedReportDatas")
            {
                HandleImportReportDatas();
            }
        }

        /// <summary>
        /// Rebuilds everything from scratch each time: Initialise clears the tagged tabs and the
        /// map, and Refresh recreates them. A null import therefore leaves the control with no
        /// annotation tabs.
        /// </summary>
        private void HandleImportReportDatas()
        {
            Import3rdPartyReportHelper.ImportDatas imp = axPlayerController.importedReportDatas;
            this.Initialise();

            if (imp != null)
            {
                string reportName = imp.reportName;

                // just refresh as all data changed
                int msgID = 1;
                foreach (Import3rdPartyReportHelper.ImportData data in imp.datas)
                {
                    // Generic entries have no frame position, so they get no tab here.
                    if (!data.isGeneric())
                    {
                        var start = data.startFrameNo;
                        var end = data.endFrameNo;
                        // An item counts as multi-frame only when both ends are known and differ.
                        // For example, start 10 and end 10 is treated as a single frame.
                        bool multiFrame = (start.HasValue && end.HasValue && start != end);

                        string text = "";
                        if (multiFrame)
                        {
                            // Frame numbers are shown 1-based. For start 99 and end 149 the text
                            // begins "Frame 100 (...) to 150 (...)". A missing timecode leaves its
                            // brackets empty.
                            text = string.Format("Frame {0} ({1}) to {2} ({3}) - " + Environment.NewLine + "{4}", start.Value + 1, data.startTimecode != null ? data.startTimecode.getDisplayString : "", end.Value + 1, data.endTimecode != null ? data.endTimecode.getDisplayString : "", data.description);
                        }
                        else
                        {
                            text = data.description;
                        }

                        int id = msgID++;
                        if (start.HasValue)
                        {
                            // Report levels become priorities by subtracting one, so level 1 gives
                            // priority 0, which is the first entry in the workspace colour codes.
                            this.AddMessage(start.Value, id, text, reportName, data.level - 1);
                        }
                        if (multiFrame)
                        {
                            this.AddMessage(end.Value, id, text, reportName, data.level - 1);
                        }
                    }
                }
            }
            this.Refresh();
        }

        /// <summary>
        /// After a mouse click on the tabs, keyboard focus moves into the selected tab's chat. A
        /// tab with no content yet is left alone.
        /// </summary>
        private void AnnotationsTab_MouseUp(object sender, MouseButtonEventArgs e)
        {
            TabItem selectedItem = (TabItem)this.AnnotationsTab.SelectedItem;
            if (selectedItem != null)
            {
                Chat.Chat chat = null;
                chat = (Chat.Chat)selectedItem.Content;

                if (chat != null)
                {
                    chat.ChatMessage.Focus();
                }
            }
        }

        /// <summary>
        /// Looks up the workspace colour list by priority index. An index at or beyond the list
        /// length gives null, and the tab then gets no background brush.
        /// </summary>
        public static System.Windows.Media.Color? GetPriorityColor(int iPriority)
        {
            if (iPriority < WorkspaceDetails.Settings.colorCodes.Count)
            {
                return WorkspaceDetails.Settings.colorCodes[iPriority];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Called to update all tabs of colours
        /// </summary>
        private void RecolourAnnotations()
        {
            // Only tagged tabs represent annotations. Tabs whose frame is not in the map keep
            // their current background.
            foreach (TabItem item in this.AnnotationsTab.Items)
            {
                if (item != null && item.Tag != null)
                {
                    long frameNumber = GetFrameFromTab(item);
                    if (this.frameToChatHistory.ContainsKey(frameNumber))
                    {
                        var priority = this.frameToChatHistory[frameNumber].Priority;
                        item.Background = InstantMessagingReadOnly.GetPriorityColorBrush(priority);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the priority colour in a new SolidColorBrush for each call, or returns null when
        /// the priority has no colour.
        /// </summary>
        public static System.Windows.Media.Brush GetPriorityColorBrush(int iPriority)
        {
            System.Windows.Media.Color? c = GetPriorityColor(iPriority);
            if (c != null)
            {
                return new SolidColorBrush() { Color = (System.Windows.Media.Color)c };
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The flag is raised around the IsChecked change because setting IsChecked runs
        /// MenuItem_Checked at once. Without it, opening a menu would write a priority back.
        /// </summary>
        private void CheckMenuItem(MenuItem menuItemByName)
        {
            this.m_bDontUpdatePriority = true;
            menuItemByName.IsChecked = true;
            this.m_bDontUpdatePriority = false;
        }

        /// <summary>
        /// Keeps the shared priority submenu in step with the tab it is opening on. If an item
        /// named "Priority" exists it is ticked without writing back. Otherwise every item from
        /// Priority1 to Priority12 that is found is unticked.
        /// </summary>
        private void item_ContextMenuOpening(Object sender, ContextMenuEventArgs e)
        {
            if (!this.m_bGenericChatOpened)
            {
                TabItem item = (TabItem)sender;
                if (item != null)
                {
                    if (item.Tag != null)
                    {
                        string strMenuItem = "Priority";
                        MenuItem matchingMenuItem = LogicalTreeHelper.FindLogicalNode(item.ContextMenu, strMenuItem) as MenuItem;
                        if (matchingMenuItem != null)
                        {
                            this.CheckMenuItem(matchingMenuItem);
                        }
                        else
                        {
                            for (int i = 1; i <= 12; i++)
                            {
                                strMenuItem = "Priority" + i.ToString();
                                matchingMenuItem = LogicalTreeHelper.FindLogicalNode(item.ContextMenu, strMenuItem) as MenuItem;
                                if (matchingMenuItem != null)
                                {
                                    matchingMenuItem.IsChecked = false;
                                }
                            }
                        }
                    }
                }
            }
            this.m_bGenericChatOpened = false;
        }

        /// <summary>
        /// Makes a chat control whose entry box is disabled and which has no context menu. If
        /// construction throws, the error is logged and null is returned.
        /// </summary>
        private Chat.Chat CreateChatControl()
        {
            Chat.Chat chat = null;

            try
            {
                chat = new CommonControls.Controls.MainPlayer.Dialog.Chat.Chat();
                chat.MessageEntry.IsEnabled = false;
                chat.ContextMenu = null;
            }
            catch (System.Exception exc)
            {
                Log.Instance.AddErrorDatabase(exc.ToString());
            }

            return chat;
        }

        /// <summary>
        /// Adds a chat only to a tab that has no content yet, so a tab that already holds a chat
        /// keeps it.
        /// </summary>
        private void AddChatControlToTab(TabItem tab)
        {
            if (tab != null && tab.Content == null)
            {
                Chat.Chat chat = CreateChatControl();
                chat.UsersDisplay = false;
                chat.ReadOnly = true;

                // don't need to add handlers to tab change as its readonly

                tab.Content = chat;
            }
        }

        /// <summary>
        /// At most one tab holds a chat control at a time. The old tab loses its control, and the
        /// new tagged tab gets a fresh one bound to its frame's history. An untagged tab is left
        /// empty.
        /// </summary>
        private void ChangedTabs(TabItem prevTab, TabItem newTab)
        {
            if (prevTab != null)
            {
				// just set content as null every time we click anyway
                prevTab.Content = null;
            }
            if (newTab != null)
            {
                if (newTab.Tag == null)
                {
                    newTab.Content = null;
                }
                else
                {
                    AddChatControlToTab(newTab);
                    var cc = (Chat.Chat)newTab.Content;
                    // Expects the new tab's frame to be a key in frameToChatHistory. Tabs are only
                    // made from that map's keys in Refresh, which keeps this true until the next
                    // Initialise.
                    cc.chatHistory = this.frameToChatHistory[GetFrameFromTab(newTab)].chatHistory;
                }
            }
        }

        /// <summary>
        /// A tab's Tag is the string "id,frame". For the tag "3,1200" this returns 1200. A tag
        /// without exactly one comma gives -1. The Tag must be a string, and its second part must
        /// be numeric, for the cast and the conversion to work.
        /// </summary>
        private long GetFrameFromTab(TabItem tab)
        {
            string[] sTagSplit = ((string)tab.Tag).Split(',');
            if (sTagSplit.Length == 2)
            {
                return Convert.ToInt64(sTagSplit[1]);
            }
            return -1;
        }

        /// <summary>
        /// Returns -1 both for a malformed tag and for a frame that has no entry in the map.
        /// </summary>
        public int GetPriorityFromTab(TabItem tab)
        {
            long lFrameNumber = GetFrameFromTab(tab);
            if (lFrameNumber == -1)
            {
                return -1;
            }
            else
            {
                if (this.frameToChatHistory.ContainsKey(lFrameNumber))
                {
                    return this.frameToChatHistory[lFrameNumber].Priority;
                }
            }
            return -1;
        }

        /// <summary>
        /// Reads the first part of the "id,frame" tag. For the tags made by Refresh, this is the
        /// tab's position in ascending frame order.
        /// </summary>
        private int GetAnnotationIDFromTag(TabItem tab)
        {
            string[] sTagSplit = ((string)tab.Tag).Split(',');
            if (sTagSplit.Length == 2)
            {
                return Convert.ToInt32(sTagSplit[0]);
            }
            return -1;
        }

        /// <summary>
        /// Removes only tagged tabs, so any untagged tab stays. The index is decremented after each
        /// removal because the following items shift down one place.
        /// </summary>
        private void RemoveTabs()
        {
            for (int iTabClean = 0; iTabClean < this.AnnotationsTab.Items.Count; iTabClean++)
            {
                TabItem item = (TabItem)AnnotationsTab.Items[iTabClean];
                if (item != null && item.Tag != null)
                {
                    this.AnnotationsTab.Items.Remove(item);
                    iTabClean--;
                }
            }
        }

        /// <summary>
        /// Must be called first and then Add Messages, then Refresh. Clears all Tabs
        /// </summary>
        public void Initialise()
        {
            RemoveTabs();
            // Replaces the map with a new, empty one, so all earlier histories and priorities are
            // dropped.
            this.frameToChatHistory = new SortedDictionary<long, HistoryAndPriority>();
        }

        /// <summary>
        /// Adds a message to be displayed to the user in the Annotations tab for iFrameNumber
        /// </summary>
        /// <param name="iFrameNumber"></param>
        /// <param name="iMessageID"></param>
        /// <param name="sMessageText"></param>
        /// <param name="sSender"></param>
        /// <param name="iPriority"></param>
        public void AddMessage(long iFrameNumber, int iMessageID, string sMessageText, string sSender, int iPriority)
        {
            // The priority is stored only when a frame is first seen. Later messages for the same
            // frame are added to its history but do not change the frame's priority or colour.
            if (!this.frameToChatHistory.ContainsKey(iFrameNumber))
            {
                this.frameToChatHistory[iFrameNumber] = new HistoryAndPriority() { Priority = iPriority, chatHistory = new Chat.ChatHistory() };
            }

            // Each message is added as grey (#ff808080) and stamped with the time it was added,
            // not a time taken from the report.
            this.frameToChatHistory[iFrameNumber].chatHistory.AddMessage(iMessageID, sMessageText, null, 0, sSender, true, (System.Windows.Media.SolidColorBrush)(new BrushConverter().ConvertFrom("#ff808080")), DateTime.Now);
        }

        /// <summary>
        /// Refresh the interface after messages have changed
        /// </summary>
        public void Refresh()
        {
            // now add tab from scatch
            int iTabNumber = 0;
            // Tab tags take a running index starting at 0 and the frame from the map key. Because
            // the map is sorted, the index matches ascending frame order.
            foreach (var kv in this.frameToChatHistory)
            {
                long key = kv.Key;
				int iFrameNumber = (int)key;
                this.AddTab(iTabNumber++, iFrameNumber);
            }
            // Colours and headers are applied after all tabs exist. AddTab always writes a
            // frame-number header, and UpdateTabs replaces it with the header for the current
            // display mode.
            RecolourAnnotations();
            UpdateTabs();
            // fake a tab selection to initialise chat box
            if (this.AnnotationsTab.Items.Count > 1)
            {
                // Changing the selection raises SelectionChanged, which builds the chat for the
                // newly selected tab. Index 1 is used whenever there are at least two tabs.
                this.AnnotationsTab.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// Searches in order and stops at the first tagged tab whose frame matches. If nothing
        /// matches, the current selection is kept.
        /// </summary>
        private void SelectTab(long iFrameNumber)
        {
            int? iTabIndex = null;

            for (int iTab = 0; iTab < this.AnnotationsTab.Items.Count && iTabIndex == null; iTab++)
            {
                TabItem item = (TabItem)this.AnnotationsTab.Items[iTab];
                if (item != null && item.Tag != null)
                {
                    if (GetFrameFromTab(item) == iFrameNumber)
                    {
                        iTabIndex = iTab;
                    }
                }
            }

            if (iTabIndex != null)
            {
                this.AnnotationsTab.SelectedIndex = (int)iTabIndex;
            }
        }

        /// <summary>
        /// SelectionChanged is a routed event, so selection changes inside child controls also
        /// reach this handler. Only events whose source is a TabControl switch tabs, and marking
        /// every event handled stops it travelling further.
        /// </summary>
        private void AnnotationsTab_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            TabItem oldTab = null;
            if (e.RemovedItems.Count > 0)
            {
                oldTab = (TabItem)e.RemovedItems[0];
            }
            if (e.Source is TabControl)
            {
                if (e.AddedItems.Count > 0)
                {
                    TabItem newTab = (TabItem)e.AddedItems[0];
                    if (oldTab != newTab)
                    {
                        ChangedTabs(oldTab, newTab);
                    }
                }
            }
            e.Handled = true;
        }

        private void MenuItem_Unchecked(object sender, RoutedEventArgs e)
        {
            // do nothing for now
        }

        /// <summary>
        /// Makes the sibling items under the same parent behave as a single choice by unticking
        /// every item but the sender. Unless CheckMenuItem is running, it also sends the new
        /// priority for the tab the context menu was opened on. Any exception is logged on the UI
        /// dispatcher and the annotations connection is marked as closed.
        /// </summary>
        private void MenuItem_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    MenuItem checkedMenuItem = (MenuItem)sender;
                    MenuItem parentMenuItem = (MenuItem)checkedMenuItem.Parent;
                    if (parentMenuItem != null)
                    {
                        foreach (MenuItem item in parentMenuItem.Items)
                        {
                            if (item != checkedMenuItem)
                            {
                                item.IsChecked = false;
                            }
                        }
                        if (!this.m_bDontUpdatePriority)
                        {
                            if (checkedMenuItem != null)
                            {
                                // The priority comes from the menu item's Tag, and the annotation
                                // ID from the tab's "id,frame" Tag.
                                int iPriority = Convert.ToInt16(checkedMenuItem.Tag);
                                ContextMenu cxtMenu = (ContextMenu)parentMenuItem.Parent;
                                if (cxtMenu != null)
                                {
                                    TabItem jumpToTab = cxtMenu.PlacementTarget as TabItem;
                                    if (jumpToTab != null)
                                    {
                                        if (jumpToTab.Tag != null)
                                        {
                                            // A -1 id, which means the tag was malformed, skips
                                            // the priority update.
                                            int iAnnotationID = GetAnnotationIDFromTag(jumpToTab);
                                            // set locally and via db
                                            if (iAnnotationID != -1)
                                            {
                                                axPlayerController.annotations.SetPriority(new AnnotationPriority() { AnnotationID = iAnnotationID, Priority = iPriority });
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (NpgsqlException exc)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() => { cPostGresDatabase.LogError(exc); }));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (System.IO.IOException exc)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() => { cPostGresDatabase.LogError(exc); }));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (UnrecognisedPglException exc)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() => { cPostGresDatabase.LogError(exc); }));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception exc)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() => { cPostGresDatabase.LogError(exc); }));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
        }

        /// <summary>
        /// Returns the chat of the selected tab, or null if that tab is untagged or has no chat
        /// control yet.
        /// </summary>
        private Chat.Chat GetCurrentChatControl()
        {
            var tab1 = (TabItem)AnnotationsTab.SelectedItem;
            if (tab1 != null)
            {
                if (tab1.Tag != null)
                {
                    if (tab1.Content != null)
                    {
                        return (Chat.Chat)tab1.Content;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The sender's parent is expected to be the context menu itself. Its PlacementTarget is
        /// the tab the menu was opened on, and that tab's frame is where the player goes.
        /// </summary>
        private void MenuItem_GotoAnnotation(object sender, RoutedEventArgs e)
        {
            MenuItem sourceMenuItem = (MenuItem)sender;
            if (sourceMenuItem != null)
            {
                ContextMenu cxtMenu = (ContextMenu)sourceMenuItem.Parent;
                if (cxtMenu != null)
                {
                    TabItem jumpToTab = cxtMenu.PlacementTarget as TabItem;
                    if (jumpToTab != null)
                    {
                        if (jumpToTab.Tag != null)
                        {
                            this.GoToAnnotation(GetFrameFromTab(jumpToTab));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the player to the frame, then raises the annotations tab-click event with the
        /// frame narrowed to int.
        /// </summary>
        private void GoToAnnotation(long iFrameNumber)
        {
            this.axPlayerController.annotations.GoToAnnotation(iFrameNumber);
            this.axPlayerController.annotations.OnAnnotationTabsClickEvent((int)iFrameNumber);
        }

        /// <summary>
        /// Finds the four display-mode items inside the cmAnnotation resource menu and ticks only
        /// the one matching the current mode. Setting the others to false raises Unchecked, not
        /// Checked, so the mode handlers below are not run again.
        /// </summary>
        private void SetAnnotationTabDisplayModeContextMenu()
        {
            MenuItem menuItemAnnotationsTabDisplayMode = LogicalTreeHelper.FindLogicalNode((ContextMenu)FindResource("cmAnnotation"), "menuItemAnnotationsTabDisplayMode") as MenuItem;

            MenuItem menuItemTC =
                LogicalTreeHelper.FindLogicalNode(menuItemAnnotationsTabDisplayMode, "menuItemDisplayTC") as MenuItem;
            MenuItem menuItemCTC =
                LogicalTreeHelper.FindLogicalNode(menuItemAnnotationsTabDisplayMode, "menuItemDisplayCTC") as MenuItem;
            MenuItem menuItemFrames =
                LogicalTreeHelper.FindLogicalNode(menuItemAnnotationsTabDisplayMode, "menuItemDisplayFrames") as MenuItem;
            MenuItem menuItemTime =
                LogicalTreeHelper.FindLogicalNode(menuItemAnnotationsTabDisplayMode, "menuItemDisplayTime") as MenuItem;

            switch (this.AnnotationTabDisplayMode)
            {
                case AnnotationTabHeaderDisplayMode.TC:
                    menuItemTC.IsChecked = true;
                    menuItemCTC.IsChecked = false;
                    menuItemFrames.IsChecked = false;
                    menuItemTime.IsChecked = false;
                    break;

                case AnnotationTabHeaderDisplayMode.CTC:
                    menuItemTC.IsChecked = false;
                    menuItemCTC.IsChecked = true;
                    menuItemFrames.IsChecked = false;
                    menuItemTime.IsChecked = false;
                    break;
                case AnnotationTabHeaderDisplayMode.FRAMES:
                    menuItemTC.IsChecked = false;
                    menuItemCTC.IsChecked = false;
                    menuItemFrames.IsChecked = true;
                    menuItemTime.IsChecked = false;
                    break;
                case AnnotationTabHeaderDisplayMode.TIME:
                    menuItemTC.IsChecked = false;
                    menuItemCTC.IsChecked = false;
                    menuItemFrames.IsChecked = false;
                    menuItemTime.IsChecked = true;
                    break;

                default:
                    break;
            }
        }


        /// <summary>
        /// Rewrites the header of every tagged tab using TabHeader, for example after the display
        /// mode changes.
        /// </summary>
        private void UpdateTabs()
        {
            for (int i = 0; i < this.AnnotationsTab.Items.Count; i++)
            {
                TabItem item = (TabItem)AnnotationsTab.Items[i];
                if (item != null && item.Tag != null)
                {
                    long frameNumber = this.GetFrameFromTab(item);
                    item.Header = this.TabHeader(frameNumber);
                }
            }
        }

        /// <summary>
        /// Each of the display-mode handlers sets the mode, syncs the menu ticks, and then redraws
        /// the headers, in that order.
        /// </summary>
        private void menuItemDisplayTC_Checked(object sender, RoutedEventArgs e)
        {
            this.AnnotationTabDisplayMode = AnnotationTabHeaderDisplayMode.TC;
            this.SetAnnotationTabDisplayModeContextMenu();
            this.UpdateTabs();
        }

        private void menuItemDisplayCTC_Checked(object sender, RoutedEventArgs e)
        {
            this.AnnotationTabDisplayMode = AnnotationTabHeaderDisplayMode.CTC;
            this.SetAnnotationTabDisplayModeContextMenu();
            this.UpdateTabs();
        }

        private void menuItemDisplayFrames_Checked(object sender, RoutedEventArgs e)
        {
            this.AnnotationTabDisplayMode = AnnotationTabHeaderDisplayMode.FRAMES;
            this.SetAnnotationTabDisplayModeContextMenu();
            this.UpdateTabs();
        }

        private void menuItemDisplayTime_Checked(object sender, RoutedEventArgs e)
        {
            this.AnnotationTabDisplayMode = AnnotationTabHeaderDisplayMode.TIME;
            this.SetAnnotationTabDisplayModeContextMenu();
            this.UpdateTabs();
        }

        /// <summary>
        /// The recalculation runs on a BackgroundWorker while the wait message is shown. The mode
        /// is passed as the only item in a list, which the DoWork handler checks.
        /// </summary>
        private void menuItemRecalculateTCFromFrame_Click(object sender, RoutedEventArgs e)
        {
            DisplayWaitMessage = true;

            // just use background work as procedure seems to work but UI just has waiting to display so use background 
            BackgroundWorker bgw = new BackgroundWorker();
            bgw.DoWork += BackgroundWorkerRecalculateAnnotationTabs_DoWork;
            List<object> lArgs = new List<object>();
            lArgs.Add(eRecalculateMode.FRAME_TO_TC);
            bgw.RunWorkerAsync(lArgs);
        }

        private void menuItemRecalculateFrameFromTC_Click(object sender, RoutedEventArgs e)
        {
            DisplayWaitMessage = true;

            BackgroundWorker bgw = new BackgroundWorker();
            bgw.DoWork += BackgroundWorkerRecalculateAnnotationTabs_DoWork;
            List<object> lArgs = new List<object>();
            lArgs.Add(eRecalculateMode.TC_TO_FRAME);
            bgw.RunWorkerAsync(lArgs);
        }

        /// <summary>
        /// For each annotation that has a timecode, the frame number is recomputed from the
        /// timecode using the controller's frame rate and drop-frame flag. An annotation without a
        /// timecode, but with a frame, gets a timecode generated from that frame. All changes are
        /// made to the annotations in place.
        /// </summary>
        private List<Annotation> RecalculateFramesFromTimecode()
        {
            List<Annotation> recalculatedAnnotations = new List<Annotation>();
            foreach (Annotation anno in axPlayerController.annotations.annotations)
            {
                // if TC is present, use it then
                string tc = anno.timecode;
                if (!String.IsNullOrEmpty(tc))
                {
                    long frameNumberFromTC = IXVELIO.Util.VideoMaths.ConvertTimeCodeToFrame(tc, axPlayerController.FrameRate, axPlayerController.isDropFrame);
                    // if differ, update
                    if (frameNumberFromTC != anno.frameNumber)
                    {
                        anno.frameNumber = frameNumberFromTC;
                    }
                }
                else
                {
                    // no tc - create
                    if (anno.frameNumber.HasValue)
                    {
                        string CTC = axPlayerController.GetCurrentTimecodeString(anno.frameNumber.Value, false);
                        anno.timecode = CTC;
                    }
                }
            }
            return recalculatedAnnotations;
        }

        /// <summary>
        /// Return list of annotations that changed
        /// </summary>
        /// <returns></returns>
        private List<Annotation> RecalculateTimecodeFromFramePositions()
        {
            List<Annotation> lChangedAnnotations = new List<Annotation>();
            // update all annotation timecodes with frame positions
            foreach (Annotation anno in axPlayerController.annotations.annotations)
            {
                // no need for frame specific hence tagged - they dont have a position to really figure out one way or the other
                if (anno.frameNumber.HasValue)
                {
                    string OLDCTC = anno.timecode;
                    string CTC = axPlayerController.GetCurrentTimecodeString(anno.frameNumber.Value, false);
                    if (OLDCTC != CTC)
                    {
                        anno.timecode = CTC;
                        lChangedAnnotations.Add(anno);
                    }
                }
            }
            return lChangedAnnotations;
        }

        /// <summary>
        /// Any argument that is not a one-item list makes the worker return early, and the wait
        /// message then stays set. After either recalculation the worker sleeps two seconds, so the
        /// wait message is shown for at least that long before it is cleared.
        /// </summary>
        private void BackgroundWorkerRecalculateAnnotationTabs_DoWork(object sender, DoWorkEventArgs e)
        {
            List<object> lArgs = e.Argument as List<object>;
            if (lArgs.Count != 1)
            {
                return;
            }
            eRecalculateMode eMode = (eRecalculateMode)Convert.ToInt16(lArgs[0]);

            if (eMode == eRecalculateMode.FRAME_TO_TC)
            {
                List<Annotation> lChangedAnnotations = RecalculateTimecodeFromFramePositions();
                // don't update here as could be in a loop
            }
            else if (eMode == eRecalculateMode.TC_TO_FRAME)
            {
                List<Annotation> lChangedAnnotations = RecalculateFramesFromTimecode();
                // don't update here as could be in a loop
            }

            System.Threading.Thread.Sleep(2000);
            DisplayWaitMessage = false;
        }

        /// <summary>
        /// Double click a tab to move the player to its frame
        /// </summary>
        private void tab_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TabItem selectedItem = (TabItem)this.AnnotationsTab.SelectedItem;
            if (selectedItem != null)
            {
                if (selectedItem.Tag != null)
                {
                    this.GoToAnnotation(GetFrameFromTab(selectedItem));
                }
            }

            System.Windows.Input.Keyboard.ClearFocus();
            Chat.Chat chat = (Chat.Chat)selectedItem.Content;

            if (chat != null)
            {
                chat.MessageEntry.Focus();
            }
            e.Handled = true;
        }

        /// <summary>
        /// The tag stores the given id and frame as "id,frame", which every Get...FromTab method
        /// parses. The header starts as the 1-based frame, and the chat content is created only
        /// when the tab is selected. A tab made with id -1 and frame -1 is added but hidden.
        /// </summary>
        public void AddTab(int iAnnotationID, long lFrameNumber)
        {
            TabItem item = new TabItem();
            var menuFanno = this.FindResource("cmAnnotation") as ContextMenu;
            item.ContextMenu = menuFanno;
            item.ContextMenuOpening += item_ContextMenuOpening;
            item.MouseDoubleClick += tab_MouseDoubleClick;
            item.Header = (lFrameNumber + 1).ToString();
            item.Tag = Convert.ToInt32(iAnnotationID).ToString() + "," + lFrameNumber.ToString();
            item.Content = null;
            // the deafult shared tab
            if (iAnnotationID == -1 && lFrameNumber == -1)
            {
                item.Visibility = Visibility.Hidden;
            }
            this.AnnotationsTab.Items.Add(item);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the event to a local before the null check, so a handler removed in between
        /// cannot cause a null call.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region commands
        private void NextAnnotationTab_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            this.axPlayerController.annotations.NextAnnotationMarker();
        }

        /// <summary>
        /// Enables Next only while the annotations object reports a next annotation; Prev below
        /// works the same way.
        /// </summary>
        private void NextAnnotationTab_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.axPlayerController.annotations.NextAnnotationAvailable())
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void PrevAnnotationTab_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            this.axPlayerController.annotations.PrevAnnotationMarker();
        }

        private void PrevAnnotationTab_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.axPlayerController.annotations.PrevAnnotationAvailable())
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Routed commands bound to the next and previous annotation handlers. Their owner type is
        /// InstantMessaging.
        /// </summary>
        public class Commands
        {
            public static readonly RoutedUICommand NextAnnotationTab =
                 new RoutedUICommand("Next Annotation Tab", "NextAnnotationTab", typeof(InstantMessaging));

            public static readonly RoutedUICommand PrevAnnotationTab =
                 new RoutedUICommand("Prev Annotation Tab", "PrevAnnotationTab", typeof(InstantMessaging));
        }

        #endregion
        /// <summary>
        /// Once the control is loaded, the display-mode menu ticks are synced with the current
        /// mode.
        /// </summary>
        private void ChatControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetAnnotationTabDisplayModeContextMenu();
        }
    }
}
