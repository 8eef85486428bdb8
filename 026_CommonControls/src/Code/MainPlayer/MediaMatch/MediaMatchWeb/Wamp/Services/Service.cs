/*
 * Exposes player operations to WAMP clients: start a two-file comparison, save a frame as a PNG,
 * read the comparison result with marker details, close files, and shut down. Each public method
 * wraps its work in a TaskRun helper. The helper runs the work on the thread pool, optionally
 * marshals it to the WPF dispatcher thread, and turns exceptions into a fallback return value
 * instead of a faulted task. The nested classes define the parameter and result shapes that
 * clients exchange. Shutdown closes the main window and the application, then closes the host
 * through MediaMatchWampHostManager.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data;
using CommonControls.Code.MainPlayer.Diagnostics;
using CommonControls.Code.MainPlayer.CompareFileDifference;
using CommonControls.Code.MainPlayer.CompareFileDifference.FileDiff;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using IXVELIO.Video;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using TimecodeData = IXVELIO.Video.TimecodeData;

namespace CommonControls.Code.MainPlayer.MediaMatch.MediaMatchWeb.Wamp.Services
{
    public class Service : IService
    {
        MediaMatchWampHostManager wampHostManager { get; set; }

        AXPlayerController axPlayerController { get; set; }
   
        public Service(MediaMatchWampHostManager inWampHostManager, AXPlayerController inAXPlayerController)
        {
            wampHostManager = inWampHostManager;
            axPlayerController = inAXPlayerController;
        }

        /// <summary>
        /// Newtonsoft maps JSON keys to these member names as written. A null diffThresholdPercent
        /// keeps the current threshold setting.
        /// </summary>
        public class CompareJobParams
        {
            public string source1_file_path;
            public string source2_file_path;
            public double? diffThresholdPercent;
        }

        /// <summary>
        /// In GetFramePicture, Source1 grabs from the main player, Source2 from the comparison
        /// source player, and Result from the comparison result player. The numeric values are 0, 1
        /// and 2.
        /// </summary>
        public class GetFramePictureParams
        {
            public enum SourceType
            {
                Source1 = 0,
                Source2,
                Result
            }

            public SourceType source_type;
            public long frame_no;
            public string output_path;
        }

        /// <summary>
        /// Filled by JSON-cloning the comparison manager's result, so only properties whose names
        /// match that result's members receive values. Each setter skips the change notification
        /// when the value is unchanged.
        /// </summary>
        public class CompareResultData : ObjectWithApplyDefaultValue
        {
            long _TimelineTotalNoOfFrames;
            public long TimelineTotalNoOfFrames
            {
                get
                { 
                    return _TimelineTotalNoOfFrames; 
                }
                set 
                {
                    if (this._TimelineTotalNoOfFrames == value)
                        return;

                    _TimelineTotalNoOfFrames = value;
                    OnPropertyChanged("TimelineTotalNoOfFrames");
                }
            }


            SourceResult _Source1;
            public SourceResult Source1
            {
                get { return _Source1; }
                set
                {
                    if (Equals(_Source1, value))
                        return;

                    _Source1 = value;
                    OnPropertyChanged("Source1");
                }
            }

            SourceResult _Source2;
            public SourceResult Source2
            {
                get { return _Source2; }
                set
                {
                    if (Equals(_Source2, value))
                        return;

                    _Source2 = value;
                    OnPropertyChanged("Source2");
                }
            }

            /// <summary>
            /// Adds per-diff marker and position details, which GetCompareResult fills after
            /// cloning.
            /// </summary>
            public class DiffData : FileDiffHelper.DiffResult.Diff
            {
                CompareFileDifferenceManager.MarkerWithPositionDatas _details;
                public CompareFileDifferenceManager.MarkerWithPositionDatas details
                {
                    get { return _details; }
                    set
                    {
                        if (Equals(_details, value))
                            return;

                        _details = value;
                        OnPropertyChanged("details");
                    }
                }
            }

            public class SourceResult
            {
                public double FrameRate { get; set; }
                public bool IsDropFrame { get; set; }
                public TimecodeData StartTimecode { get; set; }
                public ProjectData AssetMetadata { get; set; }
                public List<DiffData> Diffs { get; set; }
                public FileDiffHelper.DiffResult.PositionMapping PositionMapping { get; set; }
            }
        }

        private void OnRpcCallReceived()
        {
        }

        /// <summary>
        /// Runs the action on a pool thread. When actionInMainUIThread is true, Dispatcher.Invoke
        /// blocks that thread until the UI thread has run the action. Exceptions are swallowed, so
        /// the returned task always completes normally.
        /// </summary>
        private async Task TaskRun(Action action, bool actionInMainUIThread = false)
        {
            await Task.Run(() =>
            {
                OnRpcCallReceived();
                try
                {
                    if (actionInMainUIThread == true)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            action();
                        });
                    }
                    else
                    {
                        action();
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        private async Task TaskRunInMainUIThread(Action action)
        {
            await TaskRun(action, true);
        }

        /// <summary>
        /// The result starts as the fallback, so if the dispatcher call throws, the catch still
        /// returns the fallback.
        /// </summary>
        private async Task<T> TaskRun<T>(T fallbackValueWhenHasException, Func<T> action, bool actionInMainUIThread = false)
        {
            return await Task.Run<T>(() =>
            {
                OnRpcCallReceived();
                try
                {
                    if (actionInMainUIThread == true)
                    {
                        T rs = fallbackValueWhenHasException;
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            rs = action();
                        });
                        return rs;
                    }
                    else
                    {
                        return action();
                    }
                }
                catch (Exception)
                {
                    return fallbackValueWhenHasException;
                }
            });
        }

        /// <summary>
        /// Receives a task the caller has already created, so this only awaits it. The flag decides
        /// whether that await runs inside a dispatcher callback.
        /// </summary>
        private async Task<T> TaskRun<T>(T fallbackValueWhenHasException, Task<T> action, bool actionInMainUIThread = false)
        {
            return await Task.Run<T>(async () =>
            {
                OnRpcCallReceived();
                try
                {
                    if (actionInMainUIThread == true)
                    {
                        T rs = fallbackValueWhenHasException;
                        await Application.Current.Dispatcher.Invoke(async () =>
                        {
                            rs = await action;
                        });
                        return rs;
                    }
                    else
                    {
                        return await action;
                    }
                }
                catch (Exception)
                {
                    return fallbackValueWhenHasException;
                }
            });
        }

        private async Task<T> TaskRunInMainUIThread<T>(T fallbackValueWhenHasException, Func<T> action)
        {
            return await TaskRun<T>(fallbackValueWhenHasException, action, true);
        }

        /// <summary>
        /// The action produces its own task. On the pool path that task is awaited, and any
        /// exception from it yields the fallback value.
        /// </summary>
        private async Task<T> TaskRunWithAsyncTask<T>(T fallbackValueWhenHasException, Func<Task<T>> action, bool actionInMainUIThread = false)
        {
            return await Task.Run(async () =>
            {
                OnRpcCallReceived();
                try
                {
                    if (actionInMainUIThread == true)
                    {
                        T rs = fallbackValueWhenHasException;
                        Application.Current.Dispatcher.Invoke(new Action(async () =>
                        {
                            rs = await action();
                        }));
                        return rs;
                    }
                    else
                    {
                        return await action();
                    }
                }
                catch (Exception)
                {
                    return fallbackValueWhenHasException;
                }
            });
        }

        private async Task<T> TaskRunWithAsyncTaskInMainUIThread<T>(T fallbackValueWhenHasException, Func<Task<T>> action)
        {
            return await TaskRunWithAsyncTask<T>(fallbackValueWhenHasException, action, true);
        }

        /// <summary>
        /// Closes the window only when the application is not already closing. Closing is done on
        /// the dispatcher because WPF windows belong to the UI thread. The host is closed
        /// afterwards in a separate try, so a failure while closing the window does not keep the
        /// host open.
        /// </summary>
        private void InternalShutdown()
        {
            //Close all 
            if (axPlayerController.applicationIsClosing == false)
            {
                try
                {
                    Application application = Application.Current;
                    if (application != null)
                    {
                        application.Dispatcher.Invoke(() =>
                        {
                            // The flag is set before Close so that it is already in effect while
                            // the window closes.
                            axPlayerController.closeWithoutPrompt = true;
                            axPlayerController.mainWindow.Close();
                            Application.Current.Shutdown();
                        });
                    }
                }
                catch (Exception)
                {
                }
            }

            try
            {
                if (wampHostManager != null)
                {
                    wampHostManager.CloseHost();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs off the UI thread, since InternalShutdown marshals its own UI work to the
        /// dispatcher. The process is ended in all cases by the 30-second worker started at the
        /// end.
        /// </summary>
        public async Task Shutdown()
        {
            await TaskRun(() =>
            {
                Singleton<Log>.Instance.AddAccessToFile($"Wamp call Shut down");

                System.DateTime startTime = System.DateTime.Now;
                // Waits about one second in 10 ms sleeps before closing anything.
                while (System.DateTime.Now.Subtract(startTime).TotalSeconds <= 1.0f)
                {
                    Thread.Sleep(10);
                }

                InternalShutdown();

               //Forcibly exit the process after 30 seconds
               BackgroundWorker timerForForcibly = new BackgroundWorker();

                // DoWork runs on a pool thread. After 30 s it calls Environment.Exit(0), which
                // ends the process even if the normal shutdown has not finished.
                timerForForcibly.DoWork += (sender, e) =>
                {
                    Thread.Sleep(30000);
                    Environment.Exit(0);
                };

                timerForForcibly.RunWorkerAsync();

            }, false);
        }

        /// <summary>
        /// Runs on the UI thread. It builds an asset package from each path, optionally stores and
        /// applies a new diff threshold, loads source 1 into the main player and source 2 into the
        /// comparison source player, then starts the comparison. It returns true once
        /// StartCompareFileDifference returns, and false on any exception.
        /// </summary>
        public async Task<bool> StartComparison(Service.CompareJobParams jobParams)
        {
            return await TaskRunInMainUIThread<bool>(false, () =>
            {
                try
                {
                    AssetPackage source1Package = axPlayerController.CreateAssetPackageForSingleFile(jobParams.source1_file_path);
                    AssetPackage source2Package = axPlayerController.CreateAssetPackageForSingleFile(jobParams.source2_file_path);

                    if (jobParams.diffThresholdPercent != null)
                    {
                        AppSettings appSettingData = AppSettingsManager.Instance.data;
                        // The threshold is changed in memory and applied to MediaMatch, but it is
                        // not saved here.
                        appSettingData.mediaMatch.diffThresholdPercent = jobParams.diffThresholdPercent.Value;
                        axPlayerController.ApplyAppSettings_MediaMatch();
                    }

                    axPlayerController.Load(source1Package);
                    axPlayerController.Comparison_CompareSource_OCX.Value.Load(source2Package);

                    axPlayerController.compareFileDifferenceManager.StartCompareFileDifference();
                    return true;
                }
                catch(Exception)
                {

                }

                return false;
            });
        }

        /// <summary>
        /// Runs off the UI thread. It pauses the main player, seeks the chosen player to frame_no
        /// and waits, then grabs a snapshot to a file. It re-saves that snapshot as PNG at
        /// output_path and deletes the snapshot file in finally. It returns false when no snapshot
        /// path comes back, for example when the comparison player is absent, or on any exception.
        /// </summary>
        public async Task<bool> GetFramePicture(Service.GetFramePictureParams param)
        {
            return await TaskRun<bool>(false, () =>
            {
                axPlayerController.Pause();
                long imgFrameNo = param.frame_no;

                var source = axPlayerController.Comparison_CompareSource_OCX?.Value;
                var result = axPlayerController.Comparison_CompareResult_OCX?.Value;

                GetFramePictureParams.SourceType sourceType = param.source_type;
                string snapshotFilePath = null;

                Bitmap bitmap = null;
                try
                {
                    if (sourceType == GetFramePictureParams.SourceType.Source1)
                    {
                        axPlayerController.PauseAndGoToPositionAndWaitItFinish(imgFrameNo);
                        snapshotFilePath = axPlayerController.GetScreenBitmap(AXPlayerController.eScreenGrabMode.ACTUAL_SIZE);

                    }
                    else if (sourceType == GetFramePictureParams.SourceType.Source2)
                    {
                        source?.PauseAndGoToPositionAndWaitItFinish(imgFrameNo);
                        snapshotFilePath = source?.GetScreenBitmap(AXPlayerController.eScreenGrabMode.ACTUAL_SIZE);
                    }
                    else if (sourceType == GetFramePictureParams.SourceType.Result)
                    {
                         // The Result mode seeks the comparison source player but grabs the image
                         // from the result player.
                         source?.PauseAndGoToPositionAndWaitItFinish(imgFrameNo);
                         snapshotFilePath = result?.GetScreenBitmap(AXPlayerController.eScreenGrabMode.ACTUAL_SIZE);
                    }

                    if(snapshotFilePath != null)
                    {
                        // Bitmap keeps the source file locked until it is disposed. Disposing
                        // before the finally block lets the snapshot be deleted.
                        bitmap = new Bitmap(snapshotFilePath);
                    }

                    if (bitmap != null)
                    {
                        bitmap.Save(param.output_path, ImageFormat.Png);
                        bitmap.Dispose();
                        return true;
                    }
                }
                catch(Exception)
                {
                    return false;
                }
                finally
                {
                    try
                    {
                        if (!StringExtensions.IsNullOrEmpty(snapshotFilePath, false))
                        {
                            File.Delete(snapshotFilePath);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                return false;

            });
        }

        /// <summary>
        /// Returns null when no comparison work or result exists. Otherwise each diff of each
        /// source gets details computed from that source's mark-in offset (0 when none), frame
        /// rate, drop-frame flag and start timecode. For example, a source1_markIn of 100 passes an
        /// offset of 100 for every Source1 diff. A null Diffs list throws inside the loop, and
        /// TaskRun then returns null.
        /// </summary>
        public async Task<CompareResultData> GetCompareResult()
        {
            return await TaskRun<CompareResultData>(null, () => {

                var curCompareFileDifferenceManager = axPlayerController.compareFileDifferenceManager;

                // The JSON round trip copies the manager's result into the client-facing shape, so
                // adding details does not modify the manager's own data.
                CompareResultData resultDatas = curCompareFileDifferenceManager.compareFileDifferenceWork
                    ?.result?.CloneToTargetTypeByJsonSerialization<CompareFileDifferenceManager.CompareFileDifferenceWork.Result, CompareResultData>();


                if (resultDatas != null)
                {

                    if (resultDatas.Source1 != null)
                    {
                        long offSetFrameForMarkIn = 0;

                        if (curCompareFileDifferenceManager.compareFileDifferenceWork?.source1_markIn != null)
                        {
                            offSetFrameForMarkIn = (long)curCompareFileDifferenceManager.compareFileDifferenceWork?.source1_markIn;
                        }

                        foreach (var diff in resultDatas.Source1.Diffs)
                        {
                            diff.details = curCompareFileDifferenceManager.GetMarkerWithPositionDatas(diff, offSetFrameForMarkIn, resultDatas.Source1.FrameRate, resultDatas.Source1.IsDropFrame, resultDatas.Source1.StartTimecode);

                        }
                    }

                    if (resultDatas.Source2 != null)
                    {
                        long offSetFrameForMarkIn = 0;

                        if (curCompareFileDifferenceManager.compareFileDifferenceWork?.source2_markIn != null)
                        {
                            offSetFrameForMarkIn = (long)curCompareFileDifferenceManager.compareFileDifferenceWork?.source2_markIn;
                        }

                        foreach (var diff in resultDatas.Source2.Diffs)
                        {
                            diff.details = curCompareFileDifferenceManager.GetMarkerWithPositionDatas(diff, offSetFrameForMarkIn, resultDatas.Source2.FrameRate, resultDatas.Source2.IsDropFrame, resultDatas.Source2.StartTimecode);
                        }
                    }
                }

                return resultDatas;
            }, false);
        }

        /// <summary>
        /// Runs on the UI thread. The main player and the comparison source player are closed in
        /// separate try blocks, so a failure closing one does not skip the other.
        /// </summary>
        public async Task CloseAllFiles()
        {
             await TaskRunInMainUIThread(() =>
             {

                 try
                 {
                     axPlayerController.CloseFile();
                 }
                 catch(Exception)
                 {
                     
                 }

                 try
                 {
                     axPlayerController.Comparison_CompareSource_OCX?.Value?.CloseFile();
                 }
                 catch (Exception)
                 {

                 }
             });
        }
    }
}
