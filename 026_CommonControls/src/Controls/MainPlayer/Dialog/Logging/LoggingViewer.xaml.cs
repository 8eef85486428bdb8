/*
 * Shows log entries in a DataGrid of LogClass rows and adds a case-insensitive text search that
 * numbers every match across the rows and steps through them. SearchValue resets the counters and
 * walks the grid rows in display order. For each row, SearchLogData stores the range of global
 * match numbers the row holds (firstMatchNumber to lastMatchNumber) and which of its matches is
 * current (matchNumber). Rows added later are searched one at a time through the CollectionChanged
 * hook attached on Loaded. The Next and Prev buttons move m_lCurrentMatchNumber and find the row
 * whose range contains it, starting from m_iCurrentMatchRow. A sort renumbers the ranges in the
 * new row order.
 */
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CommonControls.Controls.MainPlayer.Dialog.Logging
{
    /// <summary>
    /// LoggingViewer.xaml 的交互逻辑
    /// </summary>
    public partial class LoggingViewer : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// An offset closer than this to an edge counts as being at that edge when deciding whether
        /// to keep following new rows.
        /// </summary>
        private const Int32 m_iMinScrollDistance = 1;
        /// <summary>
        /// The index in dgLogGrid.Items of the row holding the current match, or -1 when there is
        /// no current match.
        /// </summary>
        private Int32 m_iCurrentMatchRow = -1;
        /// <summary>
        /// The running count of matches over the searched rows, which is also the highest global
        /// match number handed out.
        /// </summary>
        private Int64 m_lTotalSearchMatches = 0;
        private Int64 _m_lCurrentMatchNumber;
        /// <summary>
        /// The 1-based global number of the highlighted match, or 0 when there is none. It raises
        /// PropertyChanged so that bindings can display it.
        /// </summary>
        public Int64 m_lCurrentMatchNumber
        {
            get => _m_lCurrentMatchNumber;
            set
            {
                if (_m_lCurrentMatchNumber == value) return;
                _m_lCurrentMatchNumber = value;
                OnPropertyChanged(nameof(m_lCurrentMatchNumber));
            }
        }

        private CommonControls.Code.MainPlayer.Data.AXPlayerController axPlayerController = AXPlayerController.Instance(null, false, null);

        public event PropertyChangedEventHandler PropertyChanged;

        public LoggingViewer()
        {
            InitializeComponent();
            axPlayerController.logHandler.PropertyChanged += LogHandler_PropertyChanged;
        }

        private void ItemSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions are searched here. Removals and resets do not renumber the existing
            // matches.
            if (e.Action == NotifyCollectionChangedAction.Add) 
            {
                System.Collections.IList items = e.NewItems;
                // Unlike the Enter-key path, this text is not trimmed.
                string sMatchValue = tbSearch.Text;
                if(!string.IsNullOrEmpty(sMatchValue) && items != null && items.Count > 0)
                {
                    // Only the first new item is searched, even when a batch adds several.
                    LogClass logData = items[0] as LogClass;

                    // Items.Count already includes the new row, so its position is one less.
                    SearchLogData(logData, sMatchValue, dgLogGrid.Items.Count - 1);
                }
            }
        }

        private void LogHandler_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void menuClearLog(object sender, RoutedEventArgs e)
        {
            axPlayerController.logHandler.Clear();
        }

        private void menuInfo_Click(object sender, RoutedEventArgs e)
        {
            // Each level menu item only asks the log handler to reapply its filter. The handler
            // does not read the menu item's own state here.
            axPlayerController.logHandler.ApplyFilter();
        }

        private void menuWarning_Click(object sender, RoutedEventArgs e)
        {
            axPlayerController.logHandler.ApplyFilter();
        }

        private void menuError_Click(object sender, RoutedEventArgs e)
        {
            axPlayerController.logHandler.ApplyFilter();
        }

        private void LoggingViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // Incremental search is attached only when ItemsSource is an ObservableCollection of
            // LogClass. Otherwise new rows stay unsearched until the next Enter.
            ObservableCollection<CommonControls.Code.MainPlayer.Data.LogClass> source2 = dgLogGrid.ItemsSource as ObservableCollection<CommonControls.Code.MainPlayer.Data.LogClass>;
            if (source2 != null)
            {
                source2.CollectionChanged += ItemSource_CollectionChanged;
            }
        }

        private void ScrollToBottom()
        {
            var itemsSource = axPlayerController.logHandler.filteredLoggingData;
            // Scroll new item in view  
            if (itemsSource != null && itemsSource.Count > 0)
            {
                dgLogGrid.ScrollIntoView(itemsSource[itemsSource.Count - 1]);
            }
        }

        /// <summary>
        /// Keeps following new rows. When the first column is sorted descending, a view within one
        /// unit of the top stays at the top, and any other view is shifted by the growth in extent
        /// so the same rows stay visible. Otherwise, a view whose bottom sat at the old end follows
        /// to the new end. For example, with offset 90, viewport 10 and extent growing from 100 to
        /// 105, |90+10-(105-5)| is 0, so the view scrolls to the end.
        /// </summary>
        private void dgLogGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = GetScrollViewer((System.Windows.Controls.DataGrid)sender);
            bool descending = false;
            if (dgLogGrid.Columns != null && dgLogGrid.Columns.Count > 0)
            {
                if (dgLogGrid.Columns[0].SortDirection == System.ComponentModel.ListSortDirection.Descending)
                {
                    descending = true;
                }
            }
            
            if (descending == true)
            {
                if (scrollViewer.VerticalOffset < m_iMinScrollDistance)
                {
                    scrollViewer.ScrollToTop();
                }
                else
                {
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + e.ExtentHeightChange);
                }
            }
            else
            {
                //When scroll to bottom
                if (Math.Abs(scrollViewer.VerticalOffset +
                    scrollViewer.ViewportHeight - (e.ExtentHeight - e.ExtentHeightChange)) < m_iMinScrollDistance)
                {
                    scrollViewer.ScrollToEnd();
                } 
            }
           
        }

        /// <summary>
        /// Searches the visual tree depth-first and returns the first ScrollViewer found. It
        /// returns null when the element is null or the tree has no ScrollViewer. A child that is
        /// not a UIElement turns into null and ends that branch.
        /// </summary>
        private ScrollViewer GetScrollViewer(UIElement element)
        {
            if (element == null) return null;

            ScrollViewer retour = null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element) && retour == null; i++)
            {
                if (VisualTreeHelper.GetChild(element, i) is ScrollViewer)
                {
                    retour = (ScrollViewer)(VisualTreeHelper.GetChild(element, i));
                }
                else
                {
                    retour = GetScrollViewer(VisualTreeHelper.GetChild(element, i) as UIElement);
                }
            }
            return retour;
        }


        private void tbSearch_KeyDown(object sender, KeyEventArgs e) 
        {
            if (e.Key == Key.Return)
            {
                // Enter runs a fresh search over all rows with the trimmed text.
                string sMatchValue = tbSearch.Text.Trim();
                SearchValue(sMatchValue);
            }
        }

        /// <summary>
        /// Counts occurrences by lowercasing both the message and the search text, which makes the
        /// match case-insensitive. A matching row receives the next block of global numbers, so
        /// rows with 2, 0 and 3 matches get 1–2, nothing and 3–5. A row without a match has all of
        /// its search fields cleared.
        /// </summary>
        private void SearchLogData(LogClass logData, string sMatchValue, int iRowNumber, bool bScrollIntoView = true) 
        {
            String checkingText = logData.message;
            String lowerCheckingText = null;
            
            if(checkingText != null)
                lowerCheckingText = checkingText.ToLower();
            // A null message still reaches FindMatch, but its result is used only when the message
            // is not null.
            Int64 lMatchesInLine = IXVELIO.Util.strings.FindMatch(lowerCheckingText, sMatchValue.ToLower());
            if (checkingText != null && lMatchesInLine > 0)
            {
                // matchNumber is the current match's position within this row. It stays 0 unless
                // this row holds the current match.
                logData.matchNumber = 0;
                // The first matching row becomes current, with its first match selected.
                if (m_iCurrentMatchRow == -1)
                {
                    m_iCurrentMatchRow = iRowNumber;
                    m_lCurrentMatchNumber = 1;
                    logData.matchNumber = 1;
                    if (bScrollIntoView)
                    {
                        dgLogGrid.ScrollIntoView(logData);
                    }
                }
                logData.firstMatchNumber = m_lTotalSearchMatches + 1;
                m_lTotalSearchMatches += lMatchesInLine;
                // Next is enabled only when there is more than one match, because the first match
                // is already current.
                if (m_lTotalSearchMatches > 1)
                {
                    buttonNextMatch.IsEnabled = true;
                }
                logData.searchText = sMatchValue;
                logData.lastMatchNumber = m_lTotalSearchMatches;
            }
            else
            {
                logData.searchText = null;
                logData.firstMatchNumber = 0;
                logData.lastMatchNumber = 0;
                logData.matchNumber = 0;
            }
        }

        /// <summary>
        /// Clears all state and disables both buttons before renumbering. Items is walked in its
        /// current sorted and filtered order, so match numbers follow what the user sees.
        /// </summary>
        private void SearchValue(string sMatchValue, bool bScrollIntoView = true)
        {
            this.buttonNextMatch.IsEnabled = false;
            this.buttonPrevMatch.IsEnabled = false;
            m_lTotalSearchMatches = 0;
            m_lCurrentMatchNumber = 0;
            m_iCurrentMatchRow = -1;
            int iRowNumber = 0;
            foreach (var item in dgLogGrid.Items)
            {
                LogClass logData = item as LogClass;
                SearchLogData(logData, sMatchValue, iRowNumber, bScrollIntoView);

                iRowNumber++;
            }

            //Show prompt when search value is not empty and no mactch been found
            if (!String.IsNullOrEmpty(sMatchValue) && m_lTotalSearchMatches == 0)
            {
                // Outside GUI mode the missing-match prompt is suppressed.
                if (AXPlayerController.Instance(null, false, null).isGUIMode())
                {
                    MessageBox.Show("Cannot find " + sMatchValue, "Search Text", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

        }

        /// <summary>
        /// For example, if row 0 holds matches 1–2 and row 4 holds 3–5, and the current match is 2
        /// on row 0, then Next makes it 3. The scan skips row 0, whose last number 2 is below 3,
        /// and stops at row 4, where it clears row 0's marker and sets row 4's matchNumber to 1.
        /// </summary>
        private void NextMatchButton_Click(object sender, RoutedEventArgs e)
        {
            m_lCurrentMatchNumber++;
            if (m_lTotalSearchMatches == m_lCurrentMatchNumber)
            {
                this.buttonNextMatch.IsEnabled = false;
            }
            this.buttonPrevMatch.IsEnabled = true;
            LogClass curLogData = dgLogGrid.Items[m_iCurrentMatchRow] as LogClass;
            bool bFound = false;
            for (Int32 i = m_iCurrentMatchRow; i < dgLogGrid.Items.Count && !bFound; i++)
            {
                LogClass logData = dgLogGrid.Items[i] as LogClass;
                if (logData.lastMatchNumber >= m_lCurrentMatchNumber)
                {
                    if(m_iCurrentMatchRow != i)
                    {
                        curLogData.matchNumber = 0;
                    }
                    // A row just reached still has matchNumber 0, so it becomes 1. Staying on the
                    // same row advances to that row's next match.
                    logData.matchNumber++;
                    m_iCurrentMatchRow = i;
                    bFound = true;
                    dgLogGrid.ScrollIntoView(logData);
                }
            }
        }

        private void PrevMatchButton_Click(object sender, RoutedEventArgs e)
        {
            // Going back from match 3 on a row that holds 3–5 gives 2. The scan then moves back to
            // the earlier row whose first number is 1 or more and at most 2, and selects that
            // row's last match.
            m_lCurrentMatchNumber--;
            if (m_lCurrentMatchNumber == 1)
            {
                this.buttonPrevMatch.IsEnabled = false;
            }
            this.buttonNextMatch.IsEnabled = true;
            LogClass curLogData = dgLogGrid.Items[m_iCurrentMatchRow] as LogClass;
            bool bFound = false;
            for (Int32 i = m_iCurrentMatchRow; i >= 0 && !bFound; i--)
            {
                LogClass logData = dgLogGrid.Items[i] as LogClass;
                // Rows with firstMatchNumber 0 have no matches and are skipped.
                if (logData.firstMatchNumber > 0 && logData.firstMatchNumber <= m_lCurrentMatchNumber)
                {
                    if (m_iCurrentMatchRow != i)
                    {
                        curLogData.matchNumber = 0;
                        // Entering a row from below selects its last match, for example 2 for a
                        // row that holds 1–2.
                        logData.matchNumber = (Int32)(logData.lastMatchNumber - logData.firstMatchNumber + 1);
                    }
                    else
                    {
                        logData.matchNumber--;
                    }
                    m_iCurrentMatchRow = i;
                    bFound = true;
                    dgLogGrid.ScrollIntoView(logData);
                }
            }
        }

        private void ResetSearch()
        {
            this.tbSearch.Text = "";
            m_lTotalSearchMatches = 0;
            m_lCurrentMatchNumber = 0;
            m_iCurrentMatchRow = -1;
        }

        /// <summary>
        /// Sorting is raised before the sort is applied, so the current row can still be read at
        /// its old index here.
        /// </summary>
        private void dgLogGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            ChangeSearchMatchNumbers();
        }

        
        private void ChangeSearchMatchNumbers() 
        {
            if (m_iCurrentMatchRow > -1 && dgLogGrid.Items.Count > m_iCurrentMatchRow)
            {
                LogClass currentMatchRow = dgLogGrid.Items[m_iCurrentMatchRow] as LogClass;
                // This is the current match's position within its row, so current match 4 on a row
                // holding 3–5 gives 2.
                Int64 currentMatchNumberOnRow = m_lCurrentMatchNumber - currentMatchRow.firstMatchNumber + 1;

                // The work is queued on the dispatcher so that the loop runs after the sort and
                // sees Items in the new order.
                this.Dispatcher.BeginInvoke((System.Action)(() =>
                {
                    Int64 lMatchNumber = 1;
                    m_lCurrentMatchNumber = 0;
                    Boolean bFound = false;
                    for (Int32 i = 0; i < dgLogGrid.Items.Count; i++)
                    {
                        LogClass logData = dgLogGrid.Items[i] as LogClass;
                        // The same row object is found by reference at its new index.
                        if (logData == currentMatchRow) 
                        {
                            m_iCurrentMatchRow = i;
                            // The position within the row is added to the matches counted in the
                            // rows before it.
                            m_lCurrentMatchNumber += currentMatchNumberOnRow;
                            bFound = true;
                        }

                        if (logData.firstMatchNumber > 0 && logData.lastMatchNumber > 0)
                        {
                            Int64 lMatches = logData.lastMatchNumber - logData.firstMatchNumber + 1;
                            if (!bFound) 
                            {
                                m_lCurrentMatchNumber += lMatches;
                            }
                            
                            // Ranges are renumbered contiguously in the new order. If row B with 3
                            // matches now comes before row A with 2, B gets 1–3 and A gets 4–5,
                            // and a current match that was A's second becomes 3 + 2 = 5.
                            logData.firstMatchNumber = lMatchNumber;
                            lMatchNumber = lMatches + lMatchNumber;
                            logData.lastMatchNumber = lMatchNumber - 1;

                        }
                    }

                    // The buttons are enabled again according to where the current match now sits
                    // among all the matches.
                    if (m_lCurrentMatchNumber == 1)
                    {
                        this.buttonPrevMatch.IsEnabled = false;
                    }
                    else
                    {
                        this.buttonPrevMatch.IsEnabled = true;
                    }

                    if (m_lTotalSearchMatches == m_lCurrentMatchNumber)
                    {
                        this.buttonNextMatch.IsEnabled = false;
                    }
                    else
                    {
                        this.buttonNextMatch.IsEnabled = true;
                    }
                }));
                
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
