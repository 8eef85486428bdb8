/*
 * Loads speech-to-text data for the current curio item of the shared AXPlayerController on a
 * BackgroundWorker, shows it in curioAPIViewerControl, and passes the viewer's update and delete
 * edits back to the loaded handler. A load starts when the control is constructed and again
 * whenever the controller reports a "curioInfo" change, provided the item and its _id are set.
 * Only the newest worker's completion is applied, and it stores the handler in apiHandler. The
 * edit handlers do nothing while apiHandler is null.
 */
using CommonClass;
using CommonControls.Code.MainPlayer;
using CommonControls.Controls.MainPlayer.Dialog.Curio;
using CommonControls.Code.MainPlayer.Data;
using IrisDB;
using IXVELIO.Object;
using System;
using System.ComponentModel;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.AvalonDock.Layout;
using Xceed.Wpf.AvalonDock;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    /// <summary>
    /// Interaction logic for CurioSpeechToText.xaml
    /// </summary>
    public partial class CurioSpeechToText : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Set only by the completion of the current worker, and cleared when that worker is
        /// cancelled or returns no result, so edits made while loading or after a failed load are
        /// ignored.
        /// </summary>
        private CurioSpeeachToTextAPIHandler apiHandler;

        private const String SourceName = "Source:";

        /// <summary>
        /// Shared controller instance; its curioInfo is read both here on the UI thread and inside
        /// DoWork on the worker thread.
        /// </summary>
        private AXPlayerController axPlayerController = AXPlayerController.Instance();
        private BackgroundWorker backgroundWorkerGetSpeechToText;

        public event PropertyChangedEventHandler PropertyChanged;

        public CurioSpeechToText()
        {
            apiHandler = null;
            axPlayerController.PropertyChanged += CurioSpeechToText_PropertyChanged;
            InitializeComponent();

            // The viewer is created from XAML by InitializeComponent, so it can only be wired
            // after that call.
            if (curioAPIViewerControl != null)
            {
                curioAPIViewerControl.UpdateAPIEvent += CurioAPIViewerControl_UpdateAPIEvent;
                curioAPIViewerControl.DeleteAPIEvent += CurioAPIViewerControl_DeleteAPIEvent;
                if (axPlayerController.curioInfo != null && axPlayerController.curioInfo.curioItem != null && axPlayerController.curioInfo.curioItem._id != null)
                {
                    CreateGetSpeechToTextThread();
                }
                else
                {
                   curioAPIViewerControl.SetData(null, 0, SourceName, false, false, false);
                }
            }
        }

        private void CurioAPIViewerControl_DeleteAPIEvent(object sender, CurioAPIViewer.DeleteAPIDataEventArgs e)
        {
            if (apiHandler != null && e != null)
            {
                // A false return only shows a warning owned by the window hosting this control;
                // the viewer is not reloaded, so it keeps showing the edited data.
                if (!apiHandler.DeleteSpeechToText(e.data))
                {
                    System.Windows.MessageBox.Show(System.Windows.Window.GetWindow(this), resources.Strings.CannotAccessCurio, Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        private void CurioAPIViewerControl_UpdateAPIEvent(object sender, CurioAPIViewer.UpdateAPIDataEventArgs e)
        {
            if (apiHandler != null && e != null)
            {
                if (!apiHandler.UpdateSpeechToText(e.data))
                {
                    System.Windows.MessageBox.Show(System.Windows.Window.GetWindow(this), resources.Strings.CannotAccessCurio, Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        private void CreateGetSpeechToTextThread()
        {
            // Paired with the LoadedData call at the end of the completion handler.
            curioAPIViewerControl.LoadingData();

            // CancelAsync only sets CancellationPending, so the old worker keeps running. Its
            // completion still arrives, but the field below is replaced first, so the sender check
            // discards it. For example, load A starts, curioInfo changes, and load B starts; A's
            // completion is ignored and B's sets apiHandler.
            if (backgroundWorkerGetSpeechToText != null && backgroundWorkerGetSpeechToText.IsBusy)
            {
                backgroundWorkerGetSpeechToText.CancelAsync();
            }

            // A fresh worker per load gives each load its own identity for that sender comparison.
            backgroundWorkerGetSpeechToText = new BackgroundWorker();
            backgroundWorkerGetSpeechToText.WorkerSupportsCancellation = true;
            backgroundWorkerGetSpeechToText.DoWork += BackgroundWorkerGetSpeechToText_DoWork;
            backgroundWorkerGetSpeechToText.RunWorkerCompleted += BackgroundWorkerGetSpeechToText_RunWorkerCompleted;
            backgroundWorkerGetSpeechToText.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the UI thread. A completion from an earlier, cancelled worker can arrive after a
        /// newer load has started, and it is ignored.
        /// </summary>
        private void BackgroundWorkerGetSpeechToText_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (sender != backgroundWorkerGetSpeechToText)
            {
                return;
            }
            if (!e.Cancelled)
            {
                if (e.Result != null)
                {
                    try
                    {
                        // The as cast yields null for any other type, leaving the viewer unchanged
                        // while LoadedData still runs below.
                        apiHandler = e.Result as CurioSpeeachToTextAPIHandler;

                        if (apiHandler != null)
                        {
                            curioAPIViewerControl.SetData(apiHandler.data, 0, SourceName, true, true, false);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
                else
                {
                    apiHandler = null;
                }
            }
            else
            {
                apiHandler = null;
            }
            // Runs on every path of the current worker, so the LoadingData call made when the
            // latest load started is matched here.
            curioAPIViewerControl.LoadedData();
        }

        /// <summary>
        /// Runs on a pool thread. Cancellation is checked before and after building the handler, so
        /// a superseded load reports Cancelled instead of a result.
        /// </summary>
        private void BackgroundWorkerGetSpeechToText_DoWork(object sender, DoWorkEventArgs e)
        {
            var backgroundWorker = sender as BackgroundWorker;

            try
            {

                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    e.Result = null;
                    return;
                }

                // curioInfo is read when the work runs, not when it was queued; a later change
                // starts its own load anyway.
                var temp = new CurioSpeeachToTextAPIHandler(axPlayerController.curioInfo.curioItem._id);

                if (backgroundWorker.CancellationPending || temp == null)
                {
                    e.Cancel = true;
                    e.Result = null;
                }
                else
                {
                    e.Result = temp;
                }
            }
            catch (Exception ex)
            {
                // An exception is reported as a cancellation, so the completion clears apiHandler
                // just as it does for a real cancel.
                e.Cancel = true;
                e.Result = null;
            }
        }

        /// <summary>
        /// A load starts only when curioInfo, its curioItem and _id are set, as in the
        /// constructor; otherwise the viewer is emptied.
        /// </summary>
        private void CurioSpeechToText_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property names from the controller are ignored.
            if (e.PropertyName == "curioInfo")
            {
                if (axPlayerController.curioInfo != null && axPlayerController.curioInfo.curioItem != null && axPlayerController.curioInfo.curioItem._id != null)
                {
                    CreateGetSpeechToTextThread();
                }
                else
                {
                    curioAPIViewerControl.SetData(null, 0, SourceName, true, true, false);
                }
            }
        }

        ~CurioSpeechToText()
        {
        }

        private void CurioSpeechToText_Loaded(object sender, RoutedEventArgs e)
        {
           
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local keeps a subscriber removed between the null check
            // and the call from causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
