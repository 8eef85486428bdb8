/*
 * Shows the captions of the current media item in the embedded API viewer, fetching them off the
 * UI thread whenever the shared player controller reports a new curioInfo. The constructor and the
 * curioInfo handler use the same guard: if curioInfo, curioItem and _id are all set, a fetch
 * starts; otherwise the viewer is shown empty. Each fetch replaces the previous BackgroundWorker
 * held in a field. The completion handler drops results from any worker that is no longer that
 * field, so only the latest request reaches the viewer.
 */
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.Data;
using Newtonsoft.Json;
using IXVELIO.Object;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    /// <summary>
    /// Interaction logic for CurioCaptions.xaml
    /// </summary>
    public partial class CurioCaptions : UserControl, INotifyPropertyChanged
    {
        #region Members

        /// <summary>
        /// Holds the handler from the last completed fetch that returned a result; a completed
        /// fetch that returns none sets it back to null.
        /// </summary>
        private CurioCaptionsAPIHandler apiHandler;

        private const string SourceName = "Caption Selection:";

        private BackgroundWorker backgroundWorkerGetCaptions;

        /// <summary>
        /// Shared singleton controller; its curioInfo decides what is fetched, and its
        /// PropertyChanged event is subscribed in the constructor.
        /// </summary>
        private AXPlayerController axPlayerController = AXPlayerController.Instance();

        #endregion

        #region Controls

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructors
        public CurioCaptions()
        {
            apiHandler = null;
            axPlayerController.PropertyChanged += CurioCaptions_PropertyChanged;
            InitializeComponent();
            if (axPlayerController.curioInfo != null && axPlayerController.curioInfo.curioItem != null && axPlayerController.curioInfo.curioItem._id != null)
            {
                CreateGetCaptionsThread();
            }
            else
            {
                curioAPIViewerControl.SetData(null, 1, SourceName, false, false, false);
            }
        }

        ~CurioCaptions()
        {
        }
        #region Background - Get Captions
        private void CreateGetCaptionsThread()
        {
            // setting up the worker
            curioAPIViewerControl.LoadingData();
            // CancelAsync only sets CancellationPending, so the old worker keeps running until
            // DoWork next checks the flag. Its completion is then ignored by the sender check,
            // because the field already points at the new worker.
            if (backgroundWorkerGetCaptions != null && backgroundWorkerGetCaptions.IsBusy)
            {
                backgroundWorkerGetCaptions.CancelAsync();
            }
            backgroundWorkerGetCaptions = new BackgroundWorker();
            backgroundWorkerGetCaptions.WorkerSupportsCancellation = true;
            backgroundWorkerGetCaptions.DoWork += BackgroundWorkerGetCaptions_DoWork;
            backgroundWorkerGetCaptions.RunWorkerCompleted += BackgroundWorkerGetCaptions_RunWorkerCompleted;
            backgroundWorkerGetCaptions.RunWorkerAsync();
        }

        private void BackgroundWorkerGetCaptions_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Drops completions from replaced workers. Example: curioInfo changes twice quickly,
            // starting workers A and then B; when A finishes, sender is A but the field holds B,
            // so A's result is discarded and LoadedData is not called for it.
            if (sender != backgroundWorkerGetCaptions)
                return;

            // A cancelled run leaves apiHandler and the viewer's data as they were; only
            // LoadedData below runs.
            if (e.Cancelled is false)
            {
                if (e.Result != null)
                {
                    try
                    {
                        // The as-cast yields null for an unexpected result type, and in that case
                        // the viewer keeps its previous data.
                        apiHandler = e.Result as CurioCaptionsAPIHandler;
                        if (apiHandler != null)
                        {
                            curioAPIViewerControl.SetData(apiHandler.data, 1, SourceName, false, false, false);
                        }
                    }
                    catch (Exception ex)
                    { }
                }
                else
                {
                    // Reached when DoWork caught an exception, since that path reports a null
                    // result without cancelling.
                    apiHandler = null;
                    curioAPIViewerControl.SetData(null, 1, SourceName, false, false, false);
                }
            }
            // Runs on every completion that passed the sender check, cancelled or not, to end the
            // loading state that LoadingData started.
            curioAPIViewerControl.LoadedData();
        }

        private void BackgroundWorkerGetCaptions_DoWork(object sender, DoWorkEventArgs e)
        {
            var tmpWorker = sender as BackgroundWorker;
            try
            {
                // Cancellation is checked before and after the blocking fetch; a cancel that
                // arrives during the fetch is only noticed once the constructor returns.
                if (tmpWorker.CancellationPending)
                {
                    e.Cancel = true;
                    e.Result = null;
                    return;
                }
                // The handler's constructor does the fetch on this worker thread, and the id is
                // read here, so it reflects curioInfo when the worker runs, not when it was
                // queued.
                var tmpCaptionHandler = new CurioCaptionsAPIHandler(axPlayerController.curioInfo.curioItem._id);
                if (tmpWorker.CancellationPending || tmpCaptionHandler is null)
                {
                    e.Cancel = true;
                    e.Result = null;
                }
                else
                {
                    e.Result = tmpCaptionHandler;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are turned into an empty result so RunWorkerCompleted never sees
                // e.Error.
                e.Cancel = false;
                e.Result = null;
            }
        }
        #endregion
        #endregion

        #region Event Handlers
        private void CurioCaptions_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Only curioInfo changes matter; the same three-level null guard as in the constructor
        /// chooses between a new fetch and an empty viewer.
        /// </summary>
        private void CurioCaptions_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "curioInfo":
                    {
                        // if null dismiss
                        if (axPlayerController.curioInfo != null && axPlayerController.curioInfo.curioItem != null && axPlayerController.curioInfo.curioItem._id != null)
                        {
                            CreateGetCaptionsThread();
                        }
                        else
                        {
                            curioAPIViewerControl.SetData(null, 1, SourceName, false, false, false);
                        }
                        break;
                    }
                default:
                    break;
            }
        }
        #endregion

        #region Notify changes

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave it null.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

    }
}
