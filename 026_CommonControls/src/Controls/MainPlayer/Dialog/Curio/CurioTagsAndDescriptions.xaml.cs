/*
 * Shows tags and descriptions for the current media item in the embedded API viewer and passes the
 * viewer's edit, delete, add-tag and delete-tag requests to the handler loaded for that item.
 * Loading follows the same pattern as the captions view: a curioInfo change on the shared
 * controller starts a BackgroundWorker that builds the handler off the UI thread, and only the
 * newest worker's completion is applied. Every edit request goes through apiHandler, so while it
 * is null those requests are ignored without any message. Failed edits are reported with a warning
 * dialog, and the add-tag path also reports its outcome through its event args.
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
    /// Interaction logic for CurioTagsAndDescriptions.xaml
    /// </summary>
    public partial class CurioTagsAndDescriptions : UserControl, INotifyPropertyChanged
    {
        #region Members

        /// <summary>
        /// Set only by a completed fetch from the current worker that returned a result; it is null
        /// before the first fetch finishes and after one that fails or is cancelled, and while it
        /// is null all four edit handlers do nothing.
        /// </summary>
        private CurioTagsAndDescriptionsAPIHandler apiHandler;

        private const string SourceName = "Source:";

        private BackgroundWorker backgroundWorkerGetTagsAndDescriptions;

        private AXPlayerController axPlayerController = AXPlayerController.Instance();

        #endregion

        #region Controls

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructors
        public CurioTagsAndDescriptions()
        {
            apiHandler = null;
            axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;
            InitializeComponent();
            // If the control is absent, neither the edit events nor the initial load are set up.
            if (curioAPIViewerControl != null)
            {
                curioAPIViewerControl.UpdateAPIEvent += CurioAPIViewerControl_UpdateAPIEvent;
                curioAPIViewerControl.DeleteAPIEvent += CurioAPIViewerControl_DeleteAPIEvent;
                curioAPIViewerControl.AddTagAPIEvent += CurioAPIViewerControl_AddTagAPIEvent;
                curioAPIViewerControl.DeleteAPITagEvent += CurioAPIViewerControl_DeleteAPITagEvent;
                if(axPlayerController.curioInfo != null && axPlayerController.curioInfo.curioItem != null && axPlayerController.curioInfo.curioItem._id != null)
                {
                    CreateGetTagsAndDescriptionsThreadThread();
                }
                else
                {
                    curioAPIViewerControl.SetData(null, 2, SourceName, false, false, true);
                }
            }
        }

        ~CurioTagsAndDescriptions()
        {
        }
        #endregion

        #region Event Handlers

        private void CurioCaptions_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// e.data is passed straight to the handler; a false return, not an exception, triggers the
        /// warning.
        /// </summary>
        private void CurioAPIViewerControl_DeleteAPIEvent(object sender, CurioAPIViewer.DeleteAPIDataEventArgs e)
        {
            if (apiHandler != null)
            {
                if (e != null && !apiHandler.DeleteDescriptions(e.data))
                {
                    MessageBox.Show(Window.GetWindow(this), resources.Strings.CannotAccessCurio, Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// e.success is written back for the viewer to read; when apiHandler or e is null it is
        /// left untouched. A false return from AddTag is reported as a tag that may already exist
        /// rather than as an access failure.
        /// </summary>
        private void CurioAPIViewerControl_AddTagAPIEvent(object sender, CurioAPIViewer.AddTagEventArgs e)
        {
            if (apiHandler != null)
            {
                if (e != null)
                {
                    if (!apiHandler.AddTag(e.data))
                    {
                        e.success = false;
                        MessageBox.Show(Window.GetWindow(this), resources.Strings.TagMayAlreadyExist, Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else
                    {
                        e.success = true;
                    }
                }
            }
        }

        /// <summary>
        /// A false result from DeleteTag shows the same access warning as the description handlers.
        /// </summary>
        private void CurioAPIViewerControl_DeleteAPITagEvent(object sender, CurioAPIViewer.DeleteAPITagEventArgs e)
        {
            if (apiHandler != null)
            {
                if (e != null && !apiHandler.DeleteTag(e.data))
                {
                    MessageBox.Show(Window.GetWindow(this), resources.Strings.CannotAccessCurio, Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Sends the edited description rows from the viewer to the handler; a false return shows
        /// the access warning.
        /// </summary>
        private void CurioAPIViewerControl_UpdateAPIEvent(object sender, CurioAPIViewer.UpdateAPIDataEventArgs e)
        {
            if (apiHandler != null)
            {
                if (e != null && !apiHandler.UpdateDescriptions(e.data))
                {
                    MessageBox.Show(Window.GetWindow(this), resources.Strings.CannotAccessCurio, Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
        #endregion

        #region Background - Get Tags And Descriptions
        private void CreateGetTagsAndDescriptionsThreadThread()
        {
            // setting up the worker
            curioAPIViewerControl.LoadingData();
            // CancelAsync only raises CancellationPending; the replaced worker finishes on its
            // own, and the sender check filters out its completion.
            if (backgroundWorkerGetTagsAndDescriptions != null && backgroundWorkerGetTagsAndDescriptions.IsBusy)
            {
                backgroundWorkerGetTagsAndDescriptions.CancelAsync();
            }
            backgroundWorkerGetTagsAndDescriptions = new BackgroundWorker();
            backgroundWorkerGetTagsAndDescriptions.WorkerSupportsCancellation = true;
            backgroundWorkerGetTagsAndDescriptions.DoWork += BackgroundWorkerGetTagsAndDescriptions_DoWork;
            backgroundWorkerGetTagsAndDescriptions.RunWorkerCompleted += BackgroundWorkerGetTagsAndDescriptions_RunWorkerCompleted;
            backgroundWorkerGetTagsAndDescriptions.RunWorkerAsync();
        }

        private void BackgroundWorkerGetTagsAndDescriptions_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Ignores completions from workers that have been replaced. Example: two quick
            // curioInfo changes start workers A and B; when A completes, the field already holds
            // B, so A cannot overwrite B's handler or end B's loading state.
            if (!ReferenceEquals(sender, backgroundWorkerGetTagsAndDescriptions))
            {
                return;
            }
            // When DoWork set e.Cancel, Cancelled is true here, and Result is not read on that
            // path.
            if (e.Cancelled is false)
            {
                if (e.Result != null)
                {
                    try
                    {
                        apiHandler = e.Result as CurioTagsAndDescriptionsAPIHandler;
                        if (apiHandler != null)
                        {
                            curioAPIViewerControl.SetData(apiHandler.data, 2, SourceName, true, false, true);
                        }
                    }
                    catch (Exception ex)
                    { }
                }
                else
                {
                    // A null result clears the handler but does not call SetData, so the viewer
                    // keeps showing whatever it held before.
                    apiHandler = null;
                }
            }
            else
            {
                // Cancelled runs also clear the handler, including those caused by an exception in
                // DoWork, so editing is disabled until the next successful fetch.
                apiHandler = null;
            }
            curioAPIViewerControl.LoadedData();
        }

        private void BackgroundWorkerGetTagsAndDescriptions_DoWork(object sender, DoWorkEventArgs e)
        {
            var tmpWorker = sender as BackgroundWorker;
            try
            {
                if (tmpWorker.CancellationPending)
                {
                    e.Cancel = true;
                    e.Result = null;
                    return;
                }
                // Builds the handler, and with it the API fetch, on the worker thread, using the
                // id that is current when the worker runs.
                var tmpTagsAndDescriptionsHandler = new CurioTagsAndDescriptionsAPIHandler(axPlayerController.curioInfo.curioItem._id);
                if (tmpWorker.CancellationPending || tmpTagsAndDescriptionsHandler is null)
                {
                    e.Cancel = true;
                    e.Result = null;
                }
                else
                {
                    e.Result = tmpTagsAndDescriptionsHandler;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported as cancellation, so RunWorkerCompleted never sees
                // e.Error and takes its cancelled branch.
                e.Cancel = true;
                e.Result = null;
            }
        }
        #endregion

        /// <summary>
        /// Reacts only to curioInfo. If curioInfo, curioItem and _id are all set, a new fetch
        /// starts; otherwise the viewer is reset to empty while apiHandler keeps its last value, so
        /// edit events still reach the previous handler.
        /// </summary>
        private void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "curioInfo":
                    {
                        // if null dismiss
                        if (axPlayerController.curioInfo != null && axPlayerController.curioInfo.curioItem != null && axPlayerController.curioInfo.curioItem._id != null)
                        {
                            CreateGetTagsAndDescriptionsThreadThread();
                        }
                        else
                        {
                            curioAPIViewerControl.SetData(null, 2, SourceName, false, false, true); 
                        }
                        break;
                    }
                default:
                    break;
            }
        }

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
