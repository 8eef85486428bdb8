/*
 * A WPF user control that runs searches through axPlayerController.curioManager.api and shows the
 * results a page at a time, with a summary of the selected item. From each result the user can
 * download the original or a proxy, play a downloaded file, or add it to the current project.
 * Searching, paging, page-size changes and sort toggles all go through CreateSearchThread. It
 * packs the page and query text for a BackgroundWorker, whose DoWork builds a SearchedData with
 * the results, page-number list and Pagination; the completed handler then copies these onto the
 * bindable properties on the UI thread. Selecting a result starts a second worker that loads its
 * summary into summaryDetail. Sort keys live in sort_fields and are sent with every search, and
 * logging out through the shared annotations object clears everything shown.
 */
#region Usings

using System.Collections.Generic;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CommonControls.resources;
using Microsoft.Win32;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using CurioAPI.Data.Search;
using System.ComponentModel;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using System.Collections.ObjectModel;
using CurioAPI.Data.Summary;
using System.IO;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using ApplicationSettings = CommonControls.Code.MainPlayer.ApplicationSettings;
using SortFields = CurioAPI.API.Search.SortFields;

#endregion Usings

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    /// <summary>
    /// Interaction logic for CurioSearcher.xaml
    /// </summary>
    public partial class CurioSearcher : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Carries everything one search produces from the worker thread to the completed handler,
        /// so the four bindable outputs are assigned together and only on the UI thread.
        /// </summary>
        private class  SearchedData
        {
            #region -  Properties and Data Members  -
            public CurioAPI.Data.Search.SearchContent searchResults { get; set;}
            /// <summary>
            /// Page numbers for the link list; null in the empty-result case so no links are shown.
            /// </summary>
            public ObservableCollection<int> pages { get; set; }
            /// <summary>
            /// Built fresh by every successful search rather than updating the existing object, so
            /// a binding to pagination sees a new instance each time.
            /// </summary>
            public Pagination pagination { get; set; }

            public SummaryContent summaryDetail { get; set; }
            #endregion -  Properties and Data Members  -


        }
        #region -  Public Properties  -

        /// <summary>
        /// Describes the page-link bar: total page count, page size, and optional first and last
        /// links with their "..." text. The search worker fills firstPage and lastPage only when
        /// there are more than ten pages and the current page is far enough from that end. Each
        /// setter returns early on an equal value, so bindings refresh only on real changes.
        /// </summary>
        public class Pagination : INotifyPropertyChanged
        {
            private int m_itotalNumPages;
            public int totalNumPages
            {
                get
                {
                    return m_itotalNumPages;
                }
                set
                {
                    if (m_itotalNumPages == value)
                    {
                        return;
                    }
                    m_itotalNumPages = value;
                    OnPropertyChanged("totalNumPages");
                }
            }

            private string m_slastPage;
            public string lastPage
            {
                get
                {
                    return m_slastPage;
                }
                set
                {
                    if (string.Equals(m_slastPage, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    m_slastPage = value;
                    OnPropertyChanged("lastPage");
                }
            }

            private string m_slastPageContent;
            public string lastPageContent
            {
                get
                {
                    return m_slastPageContent;
                }
                set
                {
                    if (string.Equals(m_slastPageContent, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    m_slastPageContent = value;
                    OnPropertyChanged("lastPageContent");
                }
            }

            private string m_sfirstPage;
            public string firstPage
            {
                get
                {
                    return m_sfirstPage;
                }
                set
                {
                    if (string.Equals(m_sfirstPage, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    m_sfirstPage = value;
                    OnPropertyChanged("firstPage");
                }
            }

            private string m_sfirstPageContent;
            public string firstPageContent
            {
                get
                {
                    return m_sfirstPageContent;
                }
                set
                {
                    if (string.Equals(m_sfirstPageContent, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    m_sfirstPageContent = value;
                    OnPropertyChanged("firstPageContent");
                }
            }

            private int m_iNumItemsPerPage;
            public int numItemsPerPage
            {
                get
                {
                    return m_iNumItemsPerPage;
                }
                set
                {
                    if (m_iNumItemsPerPage == value)
                    {
                        return;
                    }
                    m_iNumItemsPerPage = value;
                    OnPropertyChanged("numItemsPerPage");
                }
            }
            /// <summary>
            /// New instances start at ten items per page; the empty-result path in the search
            /// worker relies on this, since it sets nothing else on the object it creates.
            /// </summary>
            public Pagination()
            {
                numItemsPerPage = m_iDefaultNumItems;
            }

            /// <summary>
            /// Blanks every field, with numItemsPerPage set to zero rather than back to the
            /// default, so a reset pagination shows no page count and hides both ellipsis links.
            /// </summary>
            public void reset()
            {
                totalNumPages = 0;
                lastPage = null;
                lastPageContent = null;
                firstPage = null;
                firstPageContent = null;
                numItemsPerPage = 0;
            }

            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Copying the event to a local before the null check means a handler removed on
            /// another thread between the check and the call cannot cause a null invocation.
            /// </summary>
            public virtual void OnPropertyChanged(string propertyName)
            {
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private const string m_sTokenType = null;
        private string m_sToken = null;
        private string m_sUri;
        const int m_iThumbWidth = 165;
        const int m_iThumbHeight = 145;
        /// <summary>
        /// Ten serves as the default page size, the floor below which the worker raises the page
        /// size, the page-count threshold for ellipsis links and the width of the page-number
        /// window, so changing it changes all of these.
        /// </summary>
        const int m_iDefaultNumItems = 10;
        /// <summary>
        /// searchResults, pages, pagination and summaryDetail are the outputs the view binds to;
        /// the search completed handler assigns all four from one SearchedData and ClearAll nulls
        /// or resets them.
        /// </summary>
        public SearchContent searchResults
        {
            get
            {
                return m_searchResults;
            }
            set
            {
                if (Equals(m_searchResults, value))
                {
                    return;
                }
                m_searchResults = value;
                OnPropertyChanged("searchResults");
            }
        }

        /// <summary>
        /// One-based number of the page being shown or requested. The worker passes currentPage - 1
        /// to the API, so page 1 is index 0, and Search only runs while this is above zero.
        /// </summary>
        public int currentPage
        {
            get
            {
                return m_iCurrentPage;
            }
            set
            {
                if (m_iCurrentPage == value)
                {
                    return;
                }
                m_iCurrentPage = value;
                OnPropertyChanged("currentPage");
            }
        }

        public ObservableCollection<int> pages
        {
            get
            {
                return m_pages;
            }
            set
            {
                if (Equals(m_pages, value))
                {
                    return;
                }
                m_pages = value;
                OnPropertyChanged("pages");
            }
        }

        /// <summary>
        /// Summary of the selected result; set by the summary worker, nulled when the selection is
        /// cleared, and also replaced by each search's SearchedData.
        /// </summary>
        public SummaryContent summaryDetail
        {
            get
            {
                return m_SummaryDetail;
            }
            set
            {
                if (Equals(m_SummaryDetail, value))
                {
                    return;
                }
                m_SummaryDetail = value;
                OnPropertyChanged("summaryDetail");
            }
        }
        #endregion -  Public Properties  -

        #region Constructors

        /// <summary>
        /// Ordered sort keys sent with every search. The sort toggle handlers add, flip or remove
        /// entries, so the order is the order in which toggles were first set.
        /// </summary>
        private List<SortFields> sort_fields = new List<SortFields>();
        /// <summary>
        /// The shared controller instance; every API call, the annotations object and playback in
        /// this control go through it.
        /// </summary>
        private AXPlayerController axPlayerController = AXPlayerController.Instance(null, false, null);

        public List<string> AudioItems
        {
            get
            {
                return m_AudioItems;
            }
            set
            {
                if (Equals(m_AudioItems, value))
                {
                    return;
                }
                m_AudioItems = value;
                OnPropertyChanged("AudioItems");
            }
        }

        public string sortContent
        {
            get
            {
                return m_sortContent;
            }
            set
            {
                if (string.Equals(m_sortContent, value, StringComparison.Ordinal))
                {
                    return;
                }
                m_sortContent = value;
                OnPropertyChanged("sortContent");
            }
        }

        /// <summary>
        /// Page size passed to the API. It starts at zero and the worker raises any value below ten
        /// to twenty, so the first search uses 20 items per page; the text box and button accept
        /// only 11 to 100.
        /// </summary>
        public int NumOfItems
        {
            get
            {
                return m_NumOfItems;
            }
            set
            {
                if (m_NumOfItems == value)
                {
                    return;
                }
                m_NumOfItems = value;
                OnPropertyChanged("NumOfItems");
            }
        }

        public Pagination pagination
        {
            get
            {
                return m_pagination;
            }
            set
            {
                if (Equals(m_pagination, value))
                {
                    return;
                }
                m_pagination = value;
                OnPropertyChanged("pagination");
            }
        }

        /// <summary>
        /// currentPage starts at 1 so the currentPage &gt; 0 check in Search passes on the first
        /// query. The subscription to the shared annotations object lets the control react to
        /// log-out.
        /// </summary>
        public CurioSearcher()
        {
            InitializeComponent();
            currentPage = 1;
            axPlayerController.annotations.PropertyChanged += Annotations_PropertyChanged;
        }
        /// <summary>
        /// Empties the results view. Pagination is reset in place rather than replaced, then pages,
        /// results and summary are nulled, each raising its own change notification.
        /// </summary>
        private void ClearAll()
        {
            if(pagination != null)
            {
                this.pagination.reset();
            }
            this.pages = null; this.searchResults = null; this.summaryDetail = null;
        }
        /// <summary>
        /// Restores the splitter column width saved in the state settings and hooks DragCompleted
        /// so later drags write the width back. It runs from the Loaded handler, after the named
        /// elements exist.
        /// </summary>
        private void  Controls()
        {
            GrdSplitter.DragCompleted += GridSplitter_DragCompleted;
            var s = CommonControls.Code.MainPlayer.ApplicationSettings.SettingsManagerBase<StateSettingsManager, StateSettings>.Instance.data;
            Splitter.Width = new GridLength(s.curioSearcher.Width);
        }

        /// <summary>
        /// Only loggedInUser changes matter here; a null user means log-out, and the view is
        /// cleared so results from the previous session are not left on screen.
        /// </summary>
        private void Annotations_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "loggedInUser")
            {
                // clear player if user logged out

                if (axPlayerController.annotations.loggedInUser == null)
                {
                    ClearAll();
                }
            }
        }

        public event EventHandler<EventArgs> ExitEvent = null;
        /// <summary>
        /// Raises ExitEvent with this control as the sender and does nothing when there are no
        /// subscribers.
        /// </summary>
        protected void OnExit(EventArgs args)
        {
            if (ExitEvent != null)
            {
                ExitEvent(this, args);
            }
        }

        #endregion Constructors

        #region -  Methods  -
        /// <summary>
        /// Returns grid1's Width boxed as an object; a Width that was never set in WPF reads as
        /// NaN.
        /// </summary>
        private object GetCurrentWidth()
        {
            Grid g = grid1;
            var width = g.Width; 
            return width;
        }
       
        /// <summary>
        /// Shows all four summary wait adorners before starting the summary worker; its completed
        /// handler hides them. A cleared selection nulls summaryDetail instead, so no summary stays
        /// up for an item no longer selected.
        /// </summary>
        private void OnSelected(object sender, RoutedEventArgs e)
        {
            var listBox = e.Source as ListBox;
            if (listBox.SelectedValue != null)
            {
                try
                {
                    this.tabwaitControl0.IsAdornerVisible = true;
                    this.tabwaitControl1.IsAdornerVisible = true;
                    this.tabwaitControl2.IsAdornerVisible = true;
                    this.tabwaitControl3.IsAdornerVisible = true;
                    OnSelectedThread();
                }
                catch (Exception)
                {
                    MessageBox.Show(Strings.CannotAccessCurio, ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }
            else
            {
                summaryDetail = null;
            }
        }

        /// <summary>
        /// The item comes from CurioFilesGridView rather than the event source. A busy summary
        /// worker is asked to cancel and a new one is built for every selection, so each run has
        /// its own cancel flag; the item's _id is the worker argument.
        /// </summary>
        private void OnSelectedThread()
        {
            if (backgroundWorkerSummary != null && backgroundWorkerSummary.IsBusy)
            {
                backgroundWorkerSummary.CancelAsync();
            }

            var curioItem = CurioFilesGridView.SelectedValue as CurioSearchResultsItem;
            if (curioItem != null && curioItem.result != null)
            {
                backgroundWorkerSummary = new BackgroundWorker();
                backgroundWorkerSummary.WorkerSupportsCancellation = true;
                backgroundWorkerSummary.DoWork += BackgroundWorkerSummary_DoWork;
                backgroundWorkerSummary.RunWorkerCompleted += BackgroundWorkerSummary_RunWorkerCompleted;
                backgroundWorkerSummary.RunWorkerAsync(curioItem.result._id);
            }
        }

        /// <summary>
        /// This runs on a worker thread. It checks the worker passed as sender, so a newer
        /// worker's cancel flag is never read in place of its own.
        /// </summary>
        private void BackgroundWorkerSummary_DoWork(object sender, DoWorkEventArgs e)
        {
            var bw = sender as BackgroundWorker;
            try
            {
                // Cancellation is checked both before and after the GetSummary call, so a summary
                // that arrives after a newer selection is reported as cancelled and never shown.
                if (bw.CancellationPending)
                {
                    e.Cancel = true;
                    e.Result = null;
                    return;
                }
                String id = e.Argument.ToString();
                if (id != null)
                {
                    SummaryContent content = axPlayerController.curioManager.api.GetSummary(id);
                    if (!bw.CancellationPending && content !=null)
                    {
                        e.Result = content;
                        return;
                    }
                }

                // A missing id or a null summary also ends as a cancel, so the completed handler
                // keeps the previous summaryDetail.
                e.Cancel = true;
                e.Result = null;
            }
            catch (Exception)
            {
                // API exceptions are turned into a cancel here instead of reaching
                // RunWorkerCompleted as e.Error.
                e.Cancel = true;
                e.Result = null;
            }
        }

        /// <summary>
        /// Runs on the UI thread. A summary is applied only when the run was neither cancelled nor
        /// empty, and the adorners are hidden in every case.
        /// </summary>
        private void BackgroundWorkerSummary_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled == false && e.Result != null)
            {
                try
                {
                    this.summaryDetail = e.Result as SummaryContent;
                }
                catch (Exception)
                {

                }
            }
            this.tabwaitControl0.IsAdornerVisible = false;
            this.tabwaitControl1.IsAdornerVisible = false;
            this.tabwaitControl2.IsAdornerVisible = false;
            this.tabwaitControl3.IsAdornerVisible = false;
        }

        private void OnUnselected(object sender, RoutedEventArgs e)
        {
            var listBox = e.Source as ListBox;
        }


        /// <summary>
        /// Every search, page link, paging button and page-number entry ends here. A still-busy
        /// earlier worker is asked to cancel, and a new worker is built each time so each run has
        /// its own cancel flag.
        /// </summary>
        private void CreateSearchThread(int iPage)
        {
            if(backgroundWorkerSearch!=null && backgroundWorkerSearch.IsBusy)
            {
                backgroundWorkerSearch.CancelAsync();
            }
            backgroundWorkerSearch = new BackgroundWorker();
            backgroundWorkerSearch.WorkerSupportsCancellation = true;
            backgroundWorkerSearch.DoWork += BackgroundWorkerSearch_DoWork;
            backgroundWorkerSearch.RunWorkerCompleted += BackgroundWorkerSearch_RunWorkerCompleted;

            // call the search method on a different thread
            var args = new List<object>();
            // The argument order of page, grid width, grid height and search text must match the
            // indexes BackgroundWorkerSearch_DoWork reads.
            args.Add(iPage);
            args.Add(CurioFilesGridView.ActualWidth);
            args.Add(CurioFilesGridView.ActualHeight);

            // The text is read here on the UI thread, since WPF controls cannot be read from the
            // worker thread.
            string searchString = textBoxSearch.Text;

            args.Add(searchString);

            backgroundWorkerSearch.RunWorkerAsync(args);
        }

        /// <summary>
        /// Runs on the UI thread. A cancelled run changes nothing, so the previous page stays on
        /// screen when a search fails, finds no hits or is superseded. Exceptions are swallowed and
        /// the wait adorner is hidden in all cases.
        /// </summary>
        private void BackgroundWorkerSearch_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e != null && e.Cancelled == false)
                {
                    if (e.Result != null)
                    {
                        // set all the search results together
                        SearchedData searchedData = e.Result as SearchedData;
                        if(searchedData !=null)
                        {
                            this.searchResults = searchedData.searchResults;
                            this.pages = searchedData.pages;
                            this.pagination = searchedData.pagination;
                            this.summaryDetail = searchedData.summaryDetail;
                        }
                    }
                    else
                    {
                        // A result that is null but not cancelled clears the view rather than
                        // leaving stale results.
                        ClearAll();
                    }

                }
            }
            catch (Exception)
            {
                
            }
            this.waitControl.IsAdornerVisible = false;
        }

        /// <summary>
        /// Builds a SearchedData off the UI thread and has three outcomes. An empty result list
        /// produces a blank pagination with null pages, which clears the view. A null response,
        /// zero hits or a pending cancel marks the run cancelled. Otherwise the method computes the
        /// page count, the ellipsis links and a window of up to ten page numbers.
        /// </summary>
        private void BackgroundWorkerSearch_DoWork(object sender, DoWorkEventArgs e)
        {
            var bw = sender as BackgroundWorker;
            e.Result = null;
            try
            {                
                if (bw.CancellationPending)
                {
                    e.Cancel = true;
                    e.Result = null;
                    return;
                }

                var args = e.Argument as List<object>;

                int currentPage = Convert.ToInt32(args[0]);
                double maxWidth = Convert.ToDouble(args[1]);
                double maxHeight = Convert.ToDouble(args[2]);
                string searchString = args[3].ToString();

                // Page 0 is cancelled before the API is called, because the API would receive
                // index -1.
                if (currentPage == 0)
                {
                    e.Cancel = true;
                    e.Result = null;
                    return;
                }

                SearchedData sData = new SearchedData();

                // Example: NumOfItems of 0 on the first search becomes 20, while a value of
                // exactly 10 is kept.
                if (NumOfItems < m_iDefaultNumItems)
                {
                    NumOfItems = 20;
                }

                sData.searchResults = axPlayerController.curioManager.api.Search(searchString, sort_fields, NumOfItems, currentPage - 1);

                // A non-null response with zero results is treated as a real empty answer, unlike
                // a null response, so its SearchedData is returned and clears the view.
                if (sData.searchResults != null && sData.searchResults.results != null && sData.searchResults.results.Count == 0)
                {
                    sData.pagination = new Pagination();
                    sData.searchResults = new SearchContent();
                    sData.searchResults.results = null;
                    sData.pages = null;
                    sData.summaryDetail = null;

                }
                else if (bw.CancellationPending || sData.searchResults == null || sData.searchResults.total_hits < 1)
                {
                    e.Cancel = true;
                    e.Result = null;
                }
                else
                {
                    // Integer ceiling of hits over page size: 45 hits at 20 per page gives 44 / 20
                    // + 1 = 3 pages, and 40 hits gives 39 / 20 + 1 = 2.
                    var totalNumPages = (int)((sData.searchResults.total_hits - 1) / NumOfItems + 1);
                    Pagination pagination = new Pagination();
                    pagination.numItemsPerPage = NumOfItems;
                    pagination.totalNumPages = totalNumPages;
                    // Ellipsis links appear only beyond ten pages. The leading "1 ..." shows once
                    // the current page is past 5, and the trailing link to the last page shows
                    // while more than five pages remain. With 30 pages, page 12 shows both, page 3
                    // only the trailing one and page 27 only the leading one.
                    if (totalNumPages > m_iDefaultNumItems)
                    {
                        if (currentPage > 5)
                        {
                            pagination.firstPage = "1";
                            pagination.firstPageContent = "...";
                        }
                        else
                        {
                            pagination.firstPage = null;
                            pagination.firstPageContent = null;
                        }

                        if ((totalNumPages - currentPage) > 5)
                        {
                            pagination.lastPage = totalNumPages.ToString();
                            pagination.lastPageContent = "...";
                        }
                        else
                        {
                            pagination.lastPage = null;
                            pagination.lastPageContent = null;
                        }
                    }
                    else
                    {
                        pagination.firstPage = null;
                        pagination.firstPageContent = null;
                        pagination.lastPage = null;
                        pagination.lastPageContent = null;
                    }
                    sData.pagination = pagination;

                    sData.pages = new ObservableCollection<int>();
                    
                    if (totalNumPages > m_iDefaultNumItems)
                    {
                        if (currentPage > 5)
                        {
                            if ((currentPage % 2 == 0) || (currentPage % 2 != 0))
                            {
                                // num counts the pages after the current one. While it is above
                                // five the window runs from current - 4 to current + 5 (30 pages,
                                // page 12: 8 to 17). Nearer the end the start moves down so ten
                                // numbers still end on the last page (30 pages, page 28, num 2: 21
                                // to 30). A current page above the total matches no branch and
                                // leaves the list empty.
                                int num = totalNumPages - currentPage;
                                if (num > 5)
                                {
                                    int last = 5 + currentPage;
                                    for (int i = currentPage - 4; i <= last; i++)
                                    {
                                        sData.pages.Add(i);
                                    }
                                }
                                else if (num == 5)
                                {
                                    int last = num + currentPage;
                                    for (int i = currentPage - 4; i <= last; i++)
                                    {
                                        sData.pages.Add(i);
                                    }
                                }

                                else if (num == 4)
                                {
                                    int last = num + currentPage;
                                    for (int i = currentPage - 5; i <= last; i++)
                                    {
                                        sData.pages.Add(i);
                                    }
                                }
                                else if (num == 3)
                                {
                                    int last = num + currentPage;
                                    for (int i = currentPage - 6; i <= last; i++)
                                    {
                                        sData.pages.Add(i);
                                    }
                                }

                                else if (num == 2)
                                {
                                    int last = num + currentPage;
                                    for (int i = currentPage - 7; i <= last; i++)
                                    {
                                        sData.pages.Add(i);
                                    }
                                }

                                else if (num == 1)
                                {
                                    int last = num + currentPage;
                                    for (int i = currentPage - 8; i <= last; i++)
                                    {
                                        sData.pages.Add(i);
                                    }
                                }

                                else if (num == 0)
                                {
                                    int last = num + currentPage;
                                    for (int i = currentPage - 9; i <= last; i++)
                                    {
                                        sData.pages.Add(i);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Within the first five pages of a long result set the list is simply
                            // 1 to 10.
                            if (((currentPage % 2 == 0) || (currentPage % 2 != 0)) && sData.pages != null)
                            {
                                if (totalNumPages >= m_iDefaultNumItems)
                                {
                                    for (int i = 1; i <= m_iDefaultNumItems; i++)
                                    {
                                        sData.pages.Add(i);
                                    }
                                }
                                else
                                {
                                    for (int i = 1; i <= totalNumPages; i++)
                                    {
                                        sData.pages.Add(i);
                                    }
                                }
                            }
                        }

                    }
                    else if (((currentPage % 2 == 0) || (currentPage % 2 != 0)))
                    {
                        // With ten pages or fewer every page is listed: 7 pages give 1 to 7.
                        if (sData.pages != null)
                        {
                            if (totalNumPages >= m_iDefaultNumItems)
                            {
                                for (int i = 1; i <= m_iDefaultNumItems; i++)
                                {
                                    sData.pages.Add(i);
                                }
                            }
                            else
                            {
                                for (int i = 1; i <= totalNumPages; i++)
                                {
                                    sData.pages.Add(i);
                                }
                            }
                        }
                    }

                    e.Result = sData;

                }//end else
                // This also runs after the cancelled branch, but the completed handler reads
                // Result only when Cancelled is false, so that value is never applied.
                e.Result = sData;
            }
            catch (Exception)
            {
                // Any exception marks the run cancelled, leaving the previous results on screen.
                e.Cancel = true;
                e.Result = null;
            }          
           
        }

        /// <summary>
        /// Always restarts at page 1, because a new query, sort order or page size changes which
        /// items each page holds. It needs the API object and a currentPage above zero. The catch
        /// covers only starting the worker; failures inside the search end as a cancel in the
        /// worker.
        /// </summary>
        private void Search()
        {
            if (axPlayerController.curioManager.api != null && currentPage > 0)
            {
           
                try
                {
                    this.waitControl.IsAdornerVisible = true;
                    currentPage = 1;
                    CreateSearchThread(1);
                }
                catch (Exception)
                {
                    MessageBox.Show(Strings.CannotAccessCurio, ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }
        }

        /// <summary>
        /// A logged-in user is required before searching; the Return key in the search box applies
        /// the same check.
        /// </summary>
        private void buttonSearch_Clicked(object sender, RoutedEventArgs e)
        {
            if(axPlayerController.annotations.loggedInUser ==null)
            {
                MessageBox.Show(Strings.NeedLogIn, ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            Search();
        }
        /// <summary>
        /// Callback passed to DownloadFile; it writes the numeric progress as a string and the
        /// status text onto the item being downloaded.
        /// </summary>
        private void Progress(CurioItemData result, string sProgressText, int iProgress, long iMax)
        {
            result.DownloadProgress = iProgress.ToString();
            result.DownloadTextStatus = sProgressText;
        }

        /// <summary>
        /// Asks for confirmation with No as the default button. On Yes it takes the result item
        /// from the button's DataContext and clears its Downloading flag.
        /// </summary>
        private void ButtonCancelDownload_Click(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            if (b != null)
            {
                var confirmResult = MessageBox.Show("Are you sure you wish to cancel?",
                        ApplicationSettings.Config.ProductName,
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question,
                        MessageBoxResult.No);
                if (confirmResult != MessageBoxResult.Yes)
                    return;

                CurioSearchResultsItem itemData = b.DataContext as CurioSearchResultsItem;
                if (itemData != null && itemData.result != null)
                {
                    itemData.result.Downloading = false;
                }
            }
        }

        /// <summary>
        /// Acts only when the item's file already exists at DownloadedLocation. It wraps that file
        /// in a single-file asset package, saves the package into the current project and raises
        /// OnUpdatedProject with that project's ID.
        /// </summary>
        private void MenuItemReplaceAssetMedia_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = e.Source as MenuItem;
            if (menuItem != null)
            {
                CurioSearchResultsItem itemData = menuItem.DataContext as CurioSearchResultsItem;
                if (itemData != null && File.Exists(itemData.result.DownloadedLocation))
                {
                    var assetPackage = axPlayerController.CreateAssetPackageForSingleFile(itemData.result.DownloadedLocation, false);
                    if (assetPackage != null)
                    {
                        // Save a package to project
                        axPlayerController.annotations.SaveAssetsPackageToProject(assetPackage, axPlayerController.annotations.currentProject, true, true);
                        axPlayerController.annotations.OnUpdatedProject(new UpdatedProjectEventArgs() { ProjectID = axPlayerController.annotations.currentProject.ProjectID });
                    }
                }
            }
        }

        /// <summary>
        /// Records the selected result as the controller's curioInfo without loading or downloading
        /// any file.
        /// </summary>
        private void MenuItemImportMetadata_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = e.Source as MenuItem;
            if (menuItem != null)
            {
                CurioSearchResultsItem itemData = menuItem.DataContext as CurioSearchResultsItem;
                if (itemData != null)
                {
                    axPlayerController.curioInfo = new CurioInfo() { curioItem = itemData.result };

                }
            }
        }

        /// <summary>
        /// curioInfo is set before Load so the loaded package is paired with its result item. A
        /// missing downloaded file or a failed package falls through to the error message naming
        /// the expected path.
        /// </summary>
        private void MenuItemPlayFile_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = e.Source as MenuItem;
            if (menuItem != null)
            {
                CurioSearchResultsItem itemData = menuItem.DataContext as CurioSearchResultsItem;
                if (itemData != null && File.Exists(itemData.result.DownloadedLocation))
                {
                    var assetPackage = axPlayerController.CreateAssetPackageForSingleFile(itemData.result.DownloadedLocation, false);
                    if (assetPackage != null)
                    {
                        axPlayerController.curioInfo = new CurioInfo() { curioItem = itemData.result };
                        
                        axPlayerController.Load(assetPackage, "", true, null, false);
                        return;
                    }
                }
                MessageBox.Show(String.Format(Strings.UnableToLoadFile, itemData.result.DownloadedLocation), ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// The image's Tag carries the result item, and clicking it starts a download of the
        /// original.
        /// </summary>
        private void DownloadFromCurio_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender == null)
                return;

            Image image = sender as Image;

            if (image != null)
            {
                CurioItemData curioItem = image.Tag as CurioItemData;

                if (curioItem != null)
                {
                    Download(curioItem);
                }
            }
        }

        /// <summary>
        /// Asks for a target path and then downloads on this thread. A proxy of "clip.mov" with
        /// ProxyExt ".mp4" is suggested as "clip.proxy.mp4", while the original keeps its own file
        /// name; unnamed items fall back to "proxy" or "original" plus ProxyExt. A false return and
        /// an exception show different messages.
        /// </summary>
        private void Download(CurioItemData results, bool bDownloadProxy = false)
        {
            if (results != null && results._id != null)
            {
                var sfd = new SaveFileDialog
                {
                    Filter = "All files (*.*)|*.*",
                    FilterIndex = 0,
                    RestoreDirectory = true,
                    OverwritePrompt = true,
                };

                if (bDownloadProxy == true)
                {
                    if (results.name != null)
                    {
                        sfd.FileName = Path.GetFileNameWithoutExtension(results.name) + ".proxy" + results.ProxyExt;
                    }
                    else
                    {
                        sfd.FileName = "proxy" + results.ProxyExt;
                    }
                }
                else
                {
                    if (results.name != null)
                    {
                        sfd.FileName = Path.GetFileName(results.name);
                    }
                    else
                    {
                        sfd.FileName = "original" + results.ProxyExt;
                    }
                }

                // The download runs only on a true dialog result, so cancelling the dialog leaves
                // the item untouched.
                if (sfd.ShowDialogWithoutException() == true)
                {
                    // Progress state is reset before DownloadFile starts reporting through
                    // Progress.
                    results.Downloading = true;
                    results.DownloadTextStatus = "";
                    results.DownloadProgress = "0";
                    try
                    {
                        if (axPlayerController.curioManager.api.DownloadFile(sfd.FileName, results, bDownloadProxy, Progress) == false)
                        {
                            MessageBox.Show(Strings.CannotDownloadFile, ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(Strings.CannotAccessCurio, ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Menu items carry the result item in Tag, as the download image does.
        /// </summary>
        private void MenuItem_DownloadOriginal(object sender, RoutedEventArgs e)
        {
            if (sender == null)
                return;

            MenuItem menuItem = sender as MenuItem;

            if (menuItem != null)
            {
                CurioItemData results = menuItem.Tag as CurioItemData;
                if (results != null)
                {
                    Download(results);
                }
            }
        }

        /// <summary>
        /// Asks the API for the proxy response to learn its real URI, takes the file extension from
        /// that URI and downloads it as a proxy. A URI ending in clip.webm sets ProxyExt to
        /// ".webm", and a URI with no extension falls back to ".mp4". Any exception, null response
        /// or missing URI shows ProxyNotAvailable.
        /// </summary>
        private void MenuItem_DownloadProxy(object sender, RoutedEventArgs e)
        {
            if (sender == null)
                return;

            MenuItem menuItem = sender as MenuItem;

            if (menuItem != null)
            {
                CurioItemData results = menuItem.Tag as CurioItemData;
                if (results != null)
                {
                    System.Net.HttpWebResponse response = null;
                    try
                    {
                        response = axPlayerController.curioManager.api.GetProxyDetails(results._id);
                    }
                    catch (Exception)
                    {
                        response = null;
                    }

                    if (response != null && response.ResponseUri != null)
                    {
                        string sOrgDownload = Uri.UnescapeDataString(response.ResponseUri.ToString());
                        // The response is closed as soon as its URI has been read; only the
                        // address is used from it.
                        response.Close();
                        if (sOrgDownload != null)
                        {
                            results.ProxyExt = System.IO.Path.GetExtension(sOrgDownload);
                            if (String.IsNullOrEmpty(results.ProxyExt))
                            {
                                results.ProxyExt = ".mp4";
                            }
                            Download(results, true);
                            return;
                        }
                    }
                    else
                    {
                        if (response != null)
                        {
                            response.Close();
                        }
                        MessageBox.Show(Strings.ProxyNotAvailable, ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
            }
        }

        /// <summary>
        /// Page links bind to the int items of pages, so the number comes from DataContext.
        /// Clicking the current page does nothing; any other page is stored in currentPage before
        /// the worker starts, so the current-page display changes before the results arrive.
        /// </summary>
        private void PageNumber_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var click_source = sender as TextBlock;
            if (click_source != null)
            {
                int iPage = Convert.ToInt32(click_source.DataContext);

                if (iPage != currentPage)
                {
                    currentPage = iPage;
                    waitControl.IsAdornerVisible = true;
                    CreateSearchThread(iPage);
                }
            }
        }
        /// <summary>
        /// Stops at page 1 and searches the preceding page with the same query text and sort.
        /// </summary>
        private void Button_Click_Prev(object sender, RoutedEventArgs e)
        {
            if (currentPage > 1)
            {
                currentPage = currentPage - 1;
                waitControl.IsAdornerVisible = true;
                CreateSearchThread(currentPage);
            }
        }
        /// <summary>
        /// The upper bound comes from the last search's pagination; before any search pagination is
        /// null and the button does nothing.
        /// </summary>
        private void Button_Click_Next(object sender, RoutedEventArgs e)
        {
            if (pagination != null && currentPage < pagination.totalNumPages)
            {
                currentPage = currentPage + 1;
                waitControl.IsAdornerVisible = true;
                CreateSearchThread(currentPage);
            }
        }
        /// <summary>
        /// Accepts only a whole number from 1 up to the current totalNumPages; any other input
        /// shows the error and keeps the current page. SearchPage_KeyDown applies the same rule on
        /// Return.
        /// </summary>
        private void Button_Click_Go(object sender, RoutedEventArgs e)
        {
            int iPageNum;
            bool bResult = Int32.TryParse(searchPage.Text, out iPageNum);
            if (!bResult)
            {
                MessageBox.Show("please input valid Page number", "INPUT ERROR", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            if (pagination == null || iPageNum <= 0 || iPageNum > pagination.totalNumPages)
            {
                MessageBox.Show("please input valid Page number", "INPUT ERROR", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            else
            {
                if (iPageNum <= pagination.totalNumPages && iPageNum > 0)
                {
                    currentPage = iPageNum;
                    waitControl.IsAdornerVisible = true;
                    CreateSearchThread(currentPage);
                }
            }
        }
        /// <summary>
        /// Same as PageNumber_MouseUp but takes the number from the text block's Text;
        /// Convert.ToInt32 throws FormatException on non-numeric text, and nothing here catches it.
        /// </summary>
        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var click_source = sender as TextBlock;
            if (click_source != null)
            {
                int iPage = Convert.ToInt32(click_source.Text);

                if (iPage != currentPage)
                {
                    currentPage = iPage;
                    waitControl.IsAdornerVisible = true;
                    CreateSearchThread(iPage);
                }
            }
        }
        private void CurioSearcherControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
        /// <summary>
        /// Return in the search box behaves like the search button, including the log-in check.
        /// </summary>
        private void TextBoxSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if(axPlayerController.annotations.loggedInUser ==null)
                {
                    MessageBox.Show(Strings.NeedLogIn, ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                Search();
            }
        }
        /// <summary>
        /// Third state of a sort toggle. The toggle's key is dropped from sort_fields and the
        /// search rerun from page 1. The Name toggle sorts on "name.raw", so that key is matched as
        /// well; the other toggles use their element name as the field.
        /// </summary>
        private void Name_Indeterminate(object sender, RoutedEventArgs e)
        {
            ToggleButton asc_button = e.Source as ToggleButton;
            string name = asc_button.Name;

            if (asc_button.IsChecked == null)
            {
                string to_remove = "";
                if (name == "Name")
                {
                    Name.Content = "\uF077 Name";
                    to_remove = "name.raw";
                }
                if (name == "last_harvested")
                {
                    last_harvested.Content = "\uF077 Last Analyzed";
                }
                if (name == "last_modified")
                {
                    last_modified.Content = "\uF077 Last Modified";
                }
                if (name == "file_size")
                {
                    file_size.Content = "\uF077 File Size";
                }

                foreach (var field in sort_fields.ToList())
                {
                    if (field.field == asc_button.Name || field.field == to_remove)
                    {
                        sort_fields.Remove(field);
                    }
                }
                Search();
            }
        }
        
        /// <summary>
        /// Checked means ascending. An existing key for this toggle is switched to ascending in
        /// place, keeping its position in sort_fields; otherwise a new ascending key is appended,
        /// with Name mapped to "name.raw". The search then restarts at page 1.
        /// </summary>
        private void Name_Checked(object sender, RoutedEventArgs e)
        {
            sortContent = "\uF077 Name";
            ToggleButton asc_button = e.Source as ToggleButton;
            string name = asc_button.Name;

            if ((bool)asc_button.IsChecked)
            {
                string to_remove = "";
                if (asc_button.Name == "Name")
                {
                    Name.Content = "\uF077 Name";
                    to_remove = "name.raw";
                }
                if (asc_button.Name == "last_harvested")
                {
                    last_harvested.Content = "\uF077 Last Analyzed";
                }
                if (asc_button.Name == "last_modified")
                {
                    last_modified.Content = "\uF077 Last Modified";
                }
                if (asc_button.Name == "file_size")
                {
                    file_size.Content = "\uF077 File Size";
                }

                // When keys already exist, a match is flipped in place and only a miss appends;
                // with an empty list the key is appended directly.
                if (sort_fields.Count != 0)
                {
                    int count = 0;
                    foreach (var field in sort_fields.ToList())
                    {
                        if (field.field == name || field.field == to_remove)
                        {
                            field.ascending = true;
                            count++;
                        }
                    }
                    if (count == 0)
                    {
                        if (name == "last_harvested")
                        {
                            SortFields newField = new SortFields();
                            newField.ascending = true;
                            newField.field = "last_harvested";
                            sort_fields.Add(newField);
                        }
                        if (name == "last_modified")
                        {
                            SortFields newField = new SortFields();
                            newField.ascending = true;
                            newField.field = "last_modified";
                            sort_fields.Add(newField);
                        }
                        if (name == "file_size")
                        {
                            SortFields newField = new SortFields();
                            newField.ascending = true;
                            newField.field = "file_size";
                            sort_fields.Add(newField);
                        }
                        if (name == "Name")
                        {
                            SortFields newField = new SortFields();
                            newField.ascending = true;
                            newField.field = "name.raw";
                            sort_fields.Add(newField);
                        }
                    }
                }
                else
                {
                    if (name == "last_harvested")
                    {
                        SortFields newField = new SortFields();
                        newField.ascending = true;
                        newField.field = "last_harvested";
                        sort_fields.Add(newField);
                    }
                    if (name == "last_modified")
                    {
                        SortFields newField = new SortFields();
                        newField.ascending = true;
                        newField.field = "last_modified";
                        sort_fields.Add(newField);
                    }
                    if (name == "file_size")
                    {
                        SortFields newField = new SortFields();
                        newField.ascending = true;
                        newField.field = "file_size";
                        sort_fields.Add(newField);
                    }
                    if (name == "Name")
                    {
                        SortFields newField = new SortFields();
                        newField.ascending = true;
                        newField.field = "name.raw";
                        sort_fields.Add(newField);
                    }
                }

                Search();
            }
        }

        /// <summary>
        /// Writes the splitter column width into the shared state settings so Controls restores it
        /// the next time the control loads.
        /// </summary>
        void GridSplitter_DragCompleted(object sender, RoutedEventArgs w)
        {
            var width = GetCurrentWidth(); 
           var s= SettingsManagerBase<StateSettingsManager, StateSettings>.Instance.data;
            s.curioSearcher.Width = Splitter.Width.Value ;
        }


        /// <summary>
        /// Unchecked means descending and mirrors Name_Checked with ascending set to false: an
        /// existing key is flipped in place and a missing one is appended, then the search restarts
        /// at page 1.
        /// </summary>
        private void Name_Unchecked(object sender, RoutedEventArgs e)
        {
            ToggleButton dsc_button = e.Source as ToggleButton;

            string name = dsc_button.Name;
            if ((bool)dsc_button.IsChecked == false)
            {
                string to_remove = "";
                if (dsc_button.Name == "Name")
                {
                    Name.Content = "\uF078 Name";
                    to_remove = "name.raw";
                }
                if (dsc_button.Name == "last_harvested")
                {
                    last_harvested.Content = "\uF078 Last Analyzed";
                }
                if (dsc_button.Name == "last_modified")
                {
                    last_modified.Content = "\uF078 Last Modified";
                }
                if (dsc_button.Name == "file_size")
                {
                    file_size.Content = "\uF078 File Size";
                }
                if (sort_fields.Count != 0)
                {
                    int count = 0;
                    foreach (var field in sort_fields.ToList())
                    {
                        if (field.field == name || field.field == to_remove)
                        {
                            field.ascending = false;
                            count++;
                        }
                    }
                    if(count == 0)
                    {
                        if (name == "last_harvested")
                        {
                            SortFields newField = new SortFields();
                            newField.ascending = false;
                            newField.field = "last_harvested";
                            sort_fields.Add(newField);
                        }
                        if (name == "last_modified")
                        {
                            SortFields newField = new SortFields();
                            newField.ascending = false;
                            newField.field = "last_modified";
                            sort_fields.Add(newField);
                        }
                        if (name == "file_size")
                        {
                            SortFields newField = new SortFields();
                            newField.ascending = false;
                            newField.field = "file_size";
                            sort_fields.Add(newField);
                        }
                        if (name == "Name")
                        {
                            SortFields newField = new SortFields();
                            newField.ascending = false;
                            newField.field = "name.raw";
                            sort_fields.Add(newField);
                        }
                    }
                }
                else
                {
                    if (name == "last_harvested")
                    {
                        SortFields newField = new SortFields();
                        newField.ascending = false;
                        newField.field = "last_harvested";
                        sort_fields.Add(newField);
                    }
                    if (name == "last_modified")
                    {
                        SortFields newField = new SortFields();
                        newField.ascending = false;
                        newField.field = "last_modified";
                        sort_fields.Add(newField);
                    }
                    if (name == "file_size")
                    {
                        SortFields newField = new SortFields();
                        newField.ascending = false;
                        newField.field = "file_size";
                        sort_fields.Add(newField);
                    }
                    if (name == "Name")
                    {
                        SortFields newField = new SortFields();
                        newField.ascending = false;
                        newField.field = "name.raw";
                        sort_fields.Add(newField);
                    }
                }
                Search();
            }
        }

        /// <summary>
        /// Same validation as the Go button, triggered by Return in the page box.
        /// </summary>
        private void SearchPage_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                int iPageNum;
                bool bResult = Int32.TryParse(searchPage.Text, out iPageNum);
                if (!bResult)
                {
                    MessageBox.Show("please input valid Page number", "INPUT ERROR", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                if (pagination == null || iPageNum <= 0 || iPageNum > pagination.totalNumPages)
                {
                    MessageBox.Show("please input valid Page number", "INPUT ERROR", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                else
                {
                    if (iPageNum <= pagination.totalNumPages && iPageNum > 0)
                    {
                        currentPage = iPageNum;
                        waitControl.IsAdornerVisible = true;
                        CreateSearchThread(currentPage);
                    }
                }
            }
        }
        /// <summary>
        /// Each named checkbox sets a fixed page size and reruns the search from page 1; other
        /// checkboxes and unchecked states change nothing.
        /// </summary>
        private void ItemsPerPage_Checked(object sender, RoutedEventArgs e)
        {
            var input = e.Source as CheckBox;
            if (input != null)
            {
                if ((bool)input.IsChecked && input.Name == "ItemsPerPage20")
                {
                    NumOfItems = m_iDefaultNumItems;
                    Search();
                }
                else if ((bool)input.IsChecked && input.Name == "ItemsPerPage30")
                {

                    NumOfItems = 20;
                    Search();
                }
            }
            
        }
        private void ItemsPerPage_Unchecked(object sender, RoutedEventArgs e)
        {
            var input = e.Source as Button;
            if (input != null)
            {
                var name = input.Content.ToString();
            }
        }
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Accepts 11 to 100 items per page on Return; other input is ignored without a message.
        /// </summary>
        private void NumItems_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                int num;
                if (int.TryParse(NumItems.Text, out num) && num < 101 && num > m_iDefaultNumItems)
                {
                    NumOfItems = num;
                    Search();
                }
            }
        }

        /// <summary>
        /// Same range as NumItems_KeyDown. int.Parse throws on non-numeric text and the empty catch
        /// swallows it, so the page size stays as it was.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (e.Source != null)
                {
                    int num = int.Parse(NumItems.Text);
                    if (NumItems.Text != null && num < 101 && num > m_iDefaultNumItems)
                    {
                        NumOfItems = num;
                        Search();
                    }

                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Controls runs from Loaded because it needs the splitter elements and the settings data.
        /// </summary>
        private void CurioSearcherControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (e != null)
            {
                Controls();
            }
        }

        #endregion -  Methods  -

        #region INotifyPropertyChanged Members

        [field: NonSerialized] public event PropertyChangedEventHandler PropertyChanged;

        private CurioAPI.Data.Search.SearchContent m_searchResults;
        private int m_iCurrentPage;
        private ObservableCollection<int> m_pages;
        private List<String> m_AudioItems;
        /// <summary>
        /// The two worker fields hold the most recent worker of each kind; older workers are only
        /// asked to cancel and are not waited for.
        /// </summary>
        private BackgroundWorker backgroundWorkerSearch = null;
        private BackgroundWorker backgroundWorkerSummary = null;
        private CurioAPI.Data.Summary.SummaryContent m_SummaryDetail = null;
        private string m_sortContent;
        private int m_NumOfItems;
        private Pagination m_pagination;

        /// <summary>
        /// Raises PropertyChanged for the control's own bindable properties, using the same
        /// copy-then-check pattern as Pagination.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    #endregion INotifyPropertyChanged Members
}
