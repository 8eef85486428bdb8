/*
 * Loads OCR data for the controller's current item on a BackgroundWorker and hands it to the
 * embedded viewer control. A load starts at construction and again whenever the shared controller
 * reports a changed curioInfo with an item id; without one the viewer gets null data. The worker
 * builds a CurioOCRAPIHandler off the UI thread, and only the completion handler, back on the UI
 * thread, stores it in apiHandler. Edits and deletions raised by the viewer go to that handler,
 * and a false result shows a warning.
 */
using System;
using System.Web;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CommonControls.Code;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using TwoFactorAuthNet;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    /// <summary>
    /// Interaction logic for CurioOCR.xaml
    /// </summary>
    public partial class CurioOCR : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Null until a load completes uncancelled, and reset to null when a load fails; while
        /// null, the viewer's update and delete events are ignored.
        /// </summary>
        private CurioOCRAPIHandler apiHandler;

        AXPlayerController axPlayerController = AXPlayerController.Instance();

        private const String SourceName = "Caption Selection:";

        /// <summary>
        /// Only the most recently created worker counts; results from earlier ones are dropped in
        /// the completion handler.
        /// </summary>
        private BackgroundWorker backgroundWorkerGetOCR;

        public CurioOCR()
        {
            apiHandler = null;

            axPlayerController.PropertyChanged += new PropertyChangedEventHandler(CurioOCR_PropertyChanged);

            InitializeComponent();

            if (curioAPIViewerControl != null)
            {
                curioAPIViewerControl.UpdateAPIEvent += new EventHandler<CurioAPIViewer.UpdateAPIDataEventArgs>(CurioAPIViewerControl_UpdateAPIEvent);
                curioAPIViewerControl.DeleteAPIEvent += new EventHandler<CurioAPIViewer.DeleteAPIDataEventArgs>(CurioAPIViewerControl_DeleteAPIEvent);

                if (axPlayerController.curioInfo != null && 
                    axPlayerController.curioInfo.curioItem != null && 
                    axPlayerController.curioInfo.curioItem._id != null)
                {
                    //Creates a thread that will get the OCR of the Cario Item as long as it is signed in to curio
                    CreateGetOCRThread();
                }
                else
                    curioAPIViewerControl.SetData(null, 3, SourceName, false, false, false);
            }
        }

        private void CurioAPIViewerControl_DeleteAPIEvent(object sender, CurioAPIViewer.DeleteAPIDataEventArgs e)
        {
            if (apiHandler != null &&
                e != null)
            {
                // A false return, not an exception, triggers the warning, and the message box is
                // owned by the window containing this control.
                if (!apiHandler.DeleteSpeechToText(e.data))
                {
                    MessageBox.Show(Window.GetWindow(this), CommonControls.resources.Strings.CannotAccessCurio, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        private void CurioAPIViewerControl_UpdateAPIEvent(object sender, CurioAPIViewer.UpdateAPIDataEventArgs e)
        {
            if (apiHandler != null &&
                e != null)
            {
                if (!apiHandler.UpdateOCR(e.data))
                {
                    MessageBox.Show(Window.GetWindow(this), CommonControls.resources.Strings.CannotAccessCurio, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        private void CreateGetOCRThread()
        {
            curioAPIViewerControl.LoadingData();

            // A running worker is only asked to cancel: its DoWork checks CancellationPending just
            // before and after building the handler, so a construction in progress still finishes,
            // and its completion is then dropped by the sender check.
            if (backgroundWorkerGetOCR != null)
            {
                if (backgroundWorkerGetOCR.IsBusy)
                    backgroundWorkerGetOCR.CancelAsync();
            }

            backgroundWorkerGetOCR = new BackgroundWorker();
            backgroundWorkerGetOCR.WorkerSupportsCancellation = true;
            backgroundWorkerGetOCR.DoWork += new DoWorkEventHandler(BackgroundWorkerGetOCR_DoWork);
            backgroundWorkerGetOCR.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorkerGetOCR_RunWorkerCompleted);
            backgroundWorkerGetOCR.RunWorkerAsync();
        }

        private void BackgroundWorkerGetOCR_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Replaced workers still raise completion; this check keeps a stale result from
            // overwriting apiHandler or ending the newer load's loading state.
            if (sender != backgroundWorkerGetOCR)
                return;

            // Cancelled must be tested before Result, because reading Result on a cancelled worker
            // throws InvalidOperationException; DoWork sets Cancel on any failure, so a failed
            // load arrives here as cancelled.
            if (e.Cancelled != true)
            {
                if (e.Result != null)
                {
                    try
                    {
                        apiHandler = e.Result as CurioOCRAPIHandler;

                        if (apiHandler != null)
                        {
                            curioAPIViewerControl.SetData(apiHandler.data, 3, SourceName, true, false, false);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
                else
                    apiHandler = null;
            }
            else
                apiHandler = null;

            // Runs for every completion of the current worker, success or not, so the loading
            // state begun in CreateGetOCRThread is ended.
            curioAPIViewerControl.LoadedData();
        }

        private void BackgroundWorkerGetOCR_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            try
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    e.Result = null;
                    return;
                }

                // This local shadows the field, so the worker thread never writes apiHandler; if
                // curioInfo or its item is cleared meanwhile, the resulting exception is caught
                // below and reported as cancellation.
                CurioOCRAPIHandler apiHandler = new CurioOCRAPIHandler(axPlayerController.curioInfo.curioItem._id);

                if (worker.CancellationPending || apiHandler == null)
                {
                    e.Cancel = true;
                    e.Result = null;
                }
                else
                {
                    e.Result = apiHandler;
                }
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                e.Result = null;
            }
        }

        /// <summary>
        /// Like the constructor, this checks curioInfo, its curioItem and _id; without them the
        /// viewer is emptied.
        /// </summary>
        private void CurioOCR_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property names from the controller are ignored; unlike the constructor path,
            // the null-data call here passes true as its fourth argument.
            if (e.PropertyName == "curioInfo")
            {
                if (axPlayerController.curioInfo != null && axPlayerController.curioInfo.curioItem != null && axPlayerController.curioInfo.curioItem._id != null)
                {
                    //Creates a thread that will get the OCR of the Cario Item as long as it is signed in to curio
                    CreateGetOCRThread();
                }
                else 
                    curioAPIViewerControl.SetData(null, 3, SourceName, true, false, false);
            }
        }

        ~CurioOCR()
        {
        }

        private void CurioOCR_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #region INotifyChanges

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
