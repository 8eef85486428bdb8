/*
 * Keeps the annotation project that is open in the player in step with the database and the
 * notification API. Change events come from the player controller, its current asset package, the
 * annotations object, app settings (through a bound MonitorDependencyObject), metadata validation
 * and loudness measurement. All of them funnel into two debounce paths,
 * FireSaveAssetsPackageChangesToDB and FireSaveProjectDataChangesToDB. Each path restarts a 300 ms
 * DispatcherTimer whose tick hands the actual save to a BackgroundWorker. Alongside that it loads
 * and saves QC results, sends QC report notifications, creates IA workspaces and imports segment
 * data and QC report files on a project's first load. Most operations report failure through a
 * small result object with Success and ErrMsg rather than by throwing.
 */
using CommonControls.Code.API.Controllers;
using CommonControls.Code.MainPlayer.AnnotationProject.QCReport;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Controls.MainPlayer.Dialog.QcReport;
using Newtonsoft.Json.Linq;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.ProgramPattern.Tasks;
using IXVELIO.Object;
using IXVELIO.WPF.Bindings.Converters;
using IXVELIO.WPF.Windows.RWindow;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace CommonControls.Code.MainPlayer.AnnotationProject
{
    /// <summary>
    /// Never stores the open project itself: it reads it through AXPlayerController on each access.
    /// It relies on apm for login state, ProjectOpened, database instances and the sibling
    /// qcReportManager. The constructor creates timers and bindings through
    /// Application.Current.Dispatcher, so it needs a running WPF application.
    /// </summary>
    public class ProjectsManager : INotifyPropertyChanged
    {

        #region Static Refs

        #endregion Static Refs

        #region Data

        /// <summary>
        /// Debounce window for asset package saves. Every change restarts the timer, so a burst of
        /// changes closer together than 300 ms gives one save 300 ms after the last one. For
        /// example, markIn at 0 ms and markOut at 100 ms produce a single save at about 400 ms.
        /// </summary>
        private const int CurrentAssetPackageContentChangeSaveToDBTimer_INTERVAL_MILLISECONDS = 300;
        /// <summary>
        /// Same debounce window for project data saves. A validation change at 0 ms and a loudness
        /// completion at 250 ms lead to one save at about 550 ms, not two.
        /// </summary>
        private const int CurrentProjectDataChangeSaveToDBTimer_INTERVAL_MILLISECONDS = 300;

        /// <summary>
        /// Source of ProjectOpened, IsLogin, dbAndIsLogin, getDbNewInstance and qcReportManager.
        /// Every automatic save step checks its ProjectOpened before doing anything.
        /// </summary>
        AnnotationProjectManager apm = null;

        #endregion Data

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Events

        #region Properties

        /// <summary>
        /// Evaluated on each read, so two reads in one method can see different projects if the
        /// annotations object switches between them. Annotations_PropertyChanged re-raises its
        /// change under this name so that bindings refresh.
        /// </summary>
        public PersonalProjectDetails currentProject => AXPlayerController.Instance().annotations.currentProject;

        /// <summary>
        /// Both timers are created on the UI dispatcher in the constructor, so their Tick handlers
        /// run on that thread. That is why the ticks push the real saving onto a BackgroundWorker
        /// instead of doing it inline.
        /// </summary>
        private DispatcherTimer currentAssetPackageContentChangeSaveToDBTimer = null;
        private DispatcherTimer currentProjectDataChangeSaveToDBTimer = null;

        #endregion Properties

        #region Contructors

        /// <summary>
        /// Most subscriptions here detach before they attach, so the same handler of this instance
        /// is never added twice to one source. The player controller's PropertyChanged is only
        /// added. The timers and the settings bindings are created inside Dispatcher.Invoke,
        /// because a DispatcherTimer belongs to the dispatcher of the thread that creates it and
        /// dependency objects have thread affinity. The constructor can therefore be called from a
        /// background thread.
        /// </summary>
        public ProjectsManager(AnnotationProjectManager in_apm)
        {
            apm = in_apm;

            var axPlayerController = AXPlayerController.Instance();

            axPlayerController.PropertyChanged += axPlayerController_PropertyChanged;
            axPlayerController.LanguageDetectionInAssetMetadataChanged -= AxPlayerController_LanguageDetectionInAssetMetadataChanged;
            axPlayerController.LanguageDetectionInAssetMetadataChanged += AxPlayerController_LanguageDetectionInAssetMetadataChanged;

            apm.PropertyChanged -= Apm_PropertyChanged;
            apm.PropertyChanged += Apm_PropertyChanged;

            Application.Current.Dispatcher.Invoke(() =>
            {
                currentAssetPackageContentChangeSaveToDBTimer = new DispatcherTimer()
                {
                    Interval = TimeSpan.FromMilliseconds(CurrentAssetPackageContentChangeSaveToDBTimer_INTERVAL_MILLISECONDS)
                };
                currentAssetPackageContentChangeSaveToDBTimer.Tick += currentAssetPackageContentChangeSaveToDBTimer_Tick;
                currentProjectDataChangeSaveToDBTimer = new DispatcherTimer()
                {
                    Interval = TimeSpan.FromMilliseconds(CurrentProjectDataChangeSaveToDBTimer_INTERVAL_MILLISECONDS)
                };
                currentProjectDataChangeSaveToDBTimer.Tick += currentProjectDataChangeSaveToDBTimer_Tick;
            });

            axPlayerController.annotations.PropertyChanged -= Annotations_PropertyChanged;
            axPlayerController.annotations.PropertyChanged += Annotations_PropertyChanged;

            // Must exist before any QC report notification is sent.
            // SendNotificationForQCReport_Internal awaits RunActionTaskAsync on this process
            // without a null check.
            sendNoticationForQcReportProcess = new SendNoticationForQcReportProcess(SendNoticationForQcReportTask);

            Application.Current.Dispatcher.Invoke(() =>
            {
                var asm = ApplicationSettings.AppSettingsManager.Instance;
                // The monitor object turns changes to app settings into PropertyChanged events.
                // Each MultiBinding feeds one dependency property. Whenever any listed settings
                // path changes, the converter's output is written to that property, and its change
                // callback raises PropertyChanged for monitorDependencyObject_PropertyChanged.
                monitorDependencyObject = new MonitorDependencyObject();
                // The audio delay reacts to the delay type, the frame count and the millisecond
                // value. A change to any one of these three paths re-evaluates the binding.
                var binding_audioDelay = new MultiBinding()
                {
                    Converter = new Object_ReturnNewObject_MultiValueConverter(),
                };
                binding_audioDelay.Bindings.Add(new Binding("data.playback.audioDelay.delayType")
                {
                    Source = asm
                });
                binding_audioDelay.Bindings.Add(new Binding("data.playback.audioDelay.frames")
                {
                    Source = asm
                });
                binding_audioDelay.Bindings.Add(new Binding("data.playback.audioDelay.milliSeconds")
                {
                    Source = asm
                });
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.audioDelayProperty, binding_audioDelay);

                // The subtitle delay reacts to seven paths: the plain start offset, the offset
                // type, and every field of the start offset timecode including its sign. Any one
                // of them re-evaluates this binding.
                var binding_subtitleDelay = new MultiBinding()
                {
                    Converter = new Object_ReturnNewObject_MultiValueConverter(),
                };
                binding_subtitleDelay.Bindings.Add(new Binding("data.subtitle.startOffset")
                {
                    Source = asm
                });
                binding_subtitleDelay.Bindings.Add(new Binding("data.subtitle.startOffsetTimecode.isNegative")
                {
                    Source = asm
                });
                binding_subtitleDelay.Bindings.Add(new Binding("data.subtitle.startOffsetTimecode.hour")
                {
                    Source = asm
                });
                binding_subtitleDelay.Bindings.Add(new Binding("data.subtitle.startOffsetTimecode.min")
                {
                    Source = asm
                });
                binding_subtitleDelay.Bindings.Add(new Binding("data.subtitle.startOffsetTimecode.sec")
                {
                    Source = asm
                });
                binding_subtitleDelay.Bindings.Add(new Binding("data.subtitle.startOffsetTimecode.frame")
                {
                    Source = asm
                });
                binding_subtitleDelay.Bindings.Add(new Binding("data.subtitle.startOffsetType")
                {
                    Source = asm
                });
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.subtitleDelayProperty, binding_subtitleDelay);
            });
        }

        /// <summary>
        /// Attached only while logged in (see Apm_PropertyChanged). Only the three listed property
        /// names mark project data for saving; every other name is ignored.
        /// </summary>
        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "currentTemplate"
                || e.PropertyName == "audioValidated"
                || e.PropertyName == "onVideoActiveLineNumbersValidated")
            {
                FireSaveProjectDataChangesToDB();
            }
        }

        /// <summary>
        /// Only a measurement that reached Completed schedules a save. Null event args or a null
        /// State stop at the null-conditional chain, compare unequal, and do nothing.
        /// </summary>
        private void Alm_AssetAudioTrackLoudnessMeasurementWorkResultUpdated(object sender, AudioLoudnessManager.AudioLoudnessManager.LoudnessMeasurementWorkResultUpdatedEventArgs e)
        {
            if (e?.State?.Status == AudioLoudnessManager.LoudnessMeasurementWorkStatus.Completed)
            {
                FireSaveProjectDataChangesToDB();
            }
        }

        /// <summary>
        /// Any change to language detection in the asset metadata schedules a project data save,
        /// without looking at the event args.
        /// </summary>
        private void AxPlayerController_LanguageDetectionInAssetMetadataChanged(object sender, AXPlayerWrapper.LanguageDetectionInAssetMetadataChangedEventArgs e)
        {
            FireSaveProjectDataChangesToDB();
        }

        /// <summary>
        /// Reacts to two apm properties. ProjectOpened schedules a project data save; the timer
        /// still starts only when assetMetadata is loaded. IsLogin rewires the validation and
        /// loudness subscriptions.
        /// </summary>
        private void Apm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ProjectOpened")
            {
                FireSaveProjectDataChangesToDB();
            }
            else if (e.PropertyName == "IsLogin")
            {
                // Detaching unconditionally and reattaching only when logged in means repeated
                // IsLogin notifications never stack handlers. After a logout, neither singleton
                // calls back into this manager.
                AssetMetadataValidations.ValidationManager vm = Singleton<AssetMetadataValidations.ValidationManager>.Instance;
                vm.PropertyChanged -= Vm_PropertyChanged;
                if (apm.IsLogin)
                {
                    vm.PropertyChanged += Vm_PropertyChanged;
                }

                var alm = Singleton<AudioLoudnessManager.AudioLoudnessManager>.Instance;
                alm.AssetAudioTrackLoudnessMeasurementWorkResultUpdated -= Alm_AssetAudioTrackLoudnessMeasurementWorkResultUpdated;
                if (apm.IsLogin)
                {
                    alm.AssetAudioTrackLoudnessMeasurementWorkResultUpdated += Alm_AssetAudioTrackLoudnessMeasurementWorkResultUpdated;
                }
            }
        }

        #endregion Contructors

        #region MonitorDependencyObject

        /// <summary>
        /// Bridges WPF data binding to plain INotifyPropertyChanged. Bindings write the two
        /// dependency properties, and the registered change callbacks raise PropertyChanged so
        /// ordinary C# handlers can listen. The values are typed as object, and the code here only
        /// uses the fact that they changed, never their content.
        /// </summary>
        public class MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {

            #region Events

            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion Events

            #region Properties

            /// <summary>
            /// The metadata callback runs on every effective value change, including values pushed
            /// by the binding. Such values never pass through the CLR setter, so this callback is
            /// what makes binding-driven changes visible to listeners.
            /// </summary>
            public static readonly DependencyProperty audioDelayProperty =
                DependencyProperty.Register("audioDelay", typeof(object), typeof(MonitorDependencyObject),
                new FrameworkPropertyMetadata(OnAudioDelayChanged));
            static void OnAudioDelayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                MonitorDependencyObject o = d as MonitorDependencyObject;
                if (o == null)
                {
                    return;
                }
                o.OnPropertyChanged("audioDelay");
            }
            /// <summary>
            /// An assignment through this setter raises PropertyChanged twice: once from
            /// OnAudioDelayChanged, which SetValue triggers, and once directly. Downstream, both
            /// events only restart the debounce timer, so they still produce a single save. Equal
            /// values skip both events.
            /// </summary>
            public object audioDelay
            {
                get
                {
                    return GetValue(audioDelayProperty);
                }
                set
                {
                    if (Equals(audioDelay, value))
                    {
                        return;
                    }
                    SetValue(audioDelayProperty, value);
                    OnPropertyChanged("audioDelay");
                }
            }

            /// <summary>
            /// Same pattern as audioDelay, fed by the seven subtitle offset paths. Binding updates
            /// reach listeners through OnSubtitleDelayChanged.
            /// </summary>
            public static readonly DependencyProperty subtitleDelayProperty =
                DependencyProperty.Register("subtitleDelay", typeof(object), typeof(MonitorDependencyObject),
                new FrameworkPropertyMetadata(OnSubtitleDelayChanged));
            static void OnSubtitleDelayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                MonitorDependencyObject o = d as MonitorDependencyObject;
                if (o == null)
                {
                    return;
                }
                o.OnPropertyChanged("subtitleDelay");
            }
            public object subtitleDelay
            {
                get
                {
                    return GetValue(subtitleDelayProperty);
                }
                set
                {
                    if (Equals(subtitleDelay, value))
                    {
                        return;
                    }
                    SetValue(subtitleDelayProperty, value);
                    OnPropertyChanged("subtitleDelay");
                }
            }

            #endregion Properties

            #region Constructors



            #endregion Constructors
        }

        #endregion MonitorDependencyObject

        #region CreateWorkspaceAndProject

        /// <summary>
        /// Only projectName is read. CreateWorkspaceAndProjectByAssetPackageAndOpenItForIA passes
        /// it as both the workspace name and the project name, and a null params object passes null
        /// for both.
        /// </summary>
        public class CreateWorkspaceAndProjectParams
        {
            public string projectName { get; set; }
        }

        /// <summary>
        /// Success means the workspace was created and opening it was scheduled, not that the
        /// project is open yet. ErrMsg carries either the creation error or an exception message.
        /// </summary>
        public class CreateWorkspaceAndProjectByAssetPackageAndOpenItForIA_Result
        {
            public bool Success { get; set; }
            public string ErrMsg { get; set; }
            public CreatedResultData CreatedResult { get; set; }

            public class CreatedResultData
            {
                public int ProjectID { get; set; }
                public int AssetPackageID { get; set; }
            }
        }

        #endregion

        #region IA Project

        /// <summary>
        /// Calls OpenProjectByID with a null int? and five false flags, and keeps only the success
        /// flag of its result. Any other detail of the result is discarded.
        /// </summary>
        public bool OpenProjectByID_WithoutShowingModifyAssetDialog(int projectID)
        {
            return AXPlayerController.Instance().annotations.OpenProjectByID(projectID, (int?)null, false, false, false, false, false).success;
        }

        /// <summary>
        /// Closes any open IA project, creates a workspace with IA status, then opens the new
        /// project. The BackgroundWorker only marshals the open call back onto the UI dispatcher,
        /// so this method returns Success before the project is open. Code that needs the opened
        /// project belongs in callbackAfterProjectOpened, which runs right after OpenProjectByID on
        /// the UI thread. Exceptions from creation land in ErrMsg.
        /// </summary>
        public CreateWorkspaceAndProjectByAssetPackageAndOpenItForIA_Result CreateWorkspaceAndProjectByAssetPackageAndOpenItForIA(AssetPackage assetPackage, bool disableAutoPlay = false, CreateWorkspaceAndProjectParams createParams = null, Action callbackAfterProjectOpened = null)
        {
            CreateWorkspaceAndProjectByAssetPackageAndOpenItForIA_Result rs = new CreateWorkspaceAndProjectByAssetPackageAndOpenItForIA_Result();

            AXPlayerController axPlayerController = AXPlayerController.Instance();
            try
            {
                axPlayerController.annotations.CloseIAProject();
                string projectName = createParams?.projectName;
                var result = axPlayerController.annotations.CreateWorkspace(projectName, projectName, assetPackage, PersonalProjectDetails.PROJECT_STATUS.IA, false);
                if (result != null
                    && result.success)
                {
                    rs.CreatedResult = new CreateWorkspaceAndProjectByAssetPackageAndOpenItForIA_Result.CreatedResultData()
                    {
                        ProjectID = result.IDs.workspaceID,
                        AssetPackageID = result.IDs.projectID
                    };
                    // Dispatcher.Invoke blocks the worker thread until the UI thread has opened
                    // the project and run the callback. An exception raised there is caught by the
                    // BackgroundWorker, which has no completion handler, so it never reaches rs.
                    var openProjectBW = new BackgroundWorker();
                    openProjectBW.DoWork += (sender, e) =>
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            axPlayerController.annotations.OpenProjectByID(result.IDs.projectID, disableAutoPlay, true);
                            callbackAfterProjectOpened?.Invoke();
                        });
                    };
                    openProjectBW.RunWorkerAsync();
                    rs.Success = true;
                }
                else
                {
                    rs.ErrMsg = $"Fail to create project ({result.errorMessage})";
                }
            }
            catch (System.Exception ex)
            {
                rs.ErrMsg = ex.Message;
            }

            return rs;
        }

        public class Project_SaveQCResult_Result
        {
            public bool Success { get; set; }
            public string ErrMsg { get; set; }
        }

        /// <summary>
        /// Checks its preconditions in order: non-empty JSON, an open project, then a logged-in
        /// connection. The first one that fails becomes ErrMsg. The write runs in a transaction on
        /// an instance from getDbNewInstance. currentProject.qcResult is updated only after Commit
        /// returns, so a failed write leaves the in-memory value untouched. The catch rolls back
        /// only when the instance was obtained, and finally disposes it on both paths.
        /// </summary>
        public Project_SaveQCResult_Result SaveProjectQCResult(string qcResultJSON)
        {
            Project_SaveQCResult_Result rs = new Project_SaveQCResult_Result();

            cPostGresDatabase db = null;
            try
            {
                if (StringExtensions.IsNullOrEmpty(qcResultJSON))
                {
                    throw new Exception("Please provide qc result");
                }

                if (this.currentProject == null)
                {
                    throw new Exception("Asset Package is not opened");
                }

                // dbAndIsLogin serves only as a login and connection check here. The write itself
                // goes through the separate instance obtained next.
                if (apm.dbAndIsLogin == null)
                {
                    throw new Exception("You haven't signed in / No database connection.");
                }

                // The project ID is read before the database work, so a project switch during the
                // write cannot change which row is written. The later qcResult assignment,
                // however, reads currentProject again.
                int projectID = this.currentProject.ProjectID;
                db = apm.getDbNewInstance();
                db.BeginTransaction();
                db.Projects_SaveQCResult(projectID, qcResultJSON);
                db.Commit();

                this.currentProject.qcResult = qcResultJSON;

                rs.Success = true;
            }
            catch (System.Exception ex)
            {
                if (db != null)
                {
                    db.Rollback();
                }
                rs.ErrMsg = ex.Message;
            }
            finally
            {
                if (db != null)
                {
                    db.Dispose();
                }
            }

            return rs;
        }
        /// <summary>
        /// Runs the synchronous save on a thread-pool thread so that callers on the UI thread are
        /// not blocked. Failures come back inside the result object.
        /// </summary>
        public async Task<Project_SaveQCResult_Result> SaveProjectQCResultAsync(string qcResultJSON)
        {
            return await Task.Run(() =>
            {
                return this.SaveProjectQCResult(qcResultJSON);
            });
        }


        /// <summary>
        /// Returns silently when no project is open. When the QC report data is not all ready and
        /// the app runs with a GUI, a modal prompt offers two callbacks: Callback_Generate sends
        /// with ignoreDataWhichIsNotReady false, and Callback_GenerateWithoutLoudness sends with
        /// true. Without a GUI, or when all data is ready, sending starts directly with false.
        /// </summary>
        public void SendNotificationForQCReportDialog()
        {
            if (apm.projectManager.currentProject == null)
            {
                return;
            }

            if (!apm.qcReportManager.AllDataIsReady)
            {
                AXPlayerController axPlayerController = AXPlayerController.Instance();
                if (axPlayerController.isGUIMode())
                {
                    Window mainWindowAsOwner = axPlayerController.mainWindowAsOwner;
                    new SendNotificationForQcReport_Prompt()
                    {
                        Owner = mainWindowAsOwner,
                        apm = this.apm,
                        Callback_Generate = () =>
                        {
                            SendNotificationForQCReport_Internal();
                        },
                        Callback_GenerateWithoutLoudness = () =>
                        {
                            SendNotificationForQCReport_Internal(true);
                        },
                    }.ShowDialog();
                }
                else
                {
                    SendNotificationForQCReport_Internal();
                }
            }
            else
            {
                SendNotificationForQCReport_Internal();
            }
        }


        /// <summary>
        /// Holds the single-run process created in the constructor. The setter raises
        /// PropertyChanged only when a different process is assigned.
        /// </summary>
        public SendNoticationForQcReportProcess sendNoticationForQcReportProcess
        {
            get
            {
                return _sendNoticationForQcReportProcess;
            }
            set
            {
                if (Equals(_sendNoticationForQcReportProcess, value))
                {
                    return;
                }
                _sendNoticationForQcReportProcess = value;
                OnPropertyChanged("sendNoticationForQcReportProcess");
            }
        }
        private SendNoticationForQcReportProcess _sendNoticationForQcReportProcess = null;

        /// <summary>
        /// Keeps two outcomes apart. The inherited status says whether the task body completed,
        /// while SendNotificationResult.Success says whether the notification was actually
        /// accepted. A task can be Successful while the send failed.
        /// </summary>
        public class SendNoticationForQcReportTaskResult : TaskResult
        {
            public Project_QCResultChanged_SendNotification_Result SendNotificationResult
            {
                get
                {
                    return _SendNotificationResult;
                }
                set
                {
                    if (Equals(_SendNotificationResult, value))
                    {
                        return;
                    }
                    _SendNotificationResult = value;
                    OnPropertyChanged("SendNotificationResult");
                }
            }
            private Project_QCResultChanged_SendNotification_Result _SendNotificationResult = null;
        }

        /// <summary>
        /// ignoreDataWhichIsNotReady is passed unchanged to QCReportManager.GenerateReportData.
        /// </summary>
        public struct SendNoticationForQcReportParam
        {
            public bool ignoreDataWhichIsNotReady { get; set; }
        }
        /// <summary>
        /// Adds nothing to TaskProcessWithSingleRun; it fixes the result and parameter types. The
        /// constructor here passes no result callback, so callers await RunActionTaskAsync for the
        /// outcome.
        /// </summary>
        public class SendNoticationForQcReportProcess : TaskProcessWithSingleRun<SendNoticationForQcReportTaskResult, SendNoticationForQcReportParam>
        {
            public SendNoticationForQcReportProcess(Func<CancellationToken, SendNoticationForQcReportParam, SendNoticationForQcReportTaskResult> inAction, Action<SendNoticationForQcReportTaskResult> inResultCallback = null) : base(inAction, inResultCallback)
            {
            }
        }
        /// <summary>
        /// The send happens before the cancellation check, so a cancellation requested during
        /// sending cannot undo a notification that already went out. It only keeps status from
        /// being set to Successful here. Send failures do not throw: they come back inside
        /// SendNotificationResult.
        /// </summary>
        private SendNoticationForQcReportTaskResult SendNoticationForQcReportTask(CancellationToken cancelToken, SendNoticationForQcReportParam param)
        {
            return TaskHelper.WrapperForTaskResult<SendNoticationForQcReportTaskResult>((rs) =>
            {
                rs.SendNotificationResult = Project_QCResultChanged_SendNotification(param.ignoreDataWhichIsNotReady);
                cancelToken.ThrowIfCancellationRequested();
                rs.status = TaskResult.Status.Successful;
            });
        }

        /// <summary>
        /// In GUI mode, a modal sending-notice window is shown and the work starts from its Loaded
        /// event, so the notice is on screen before sending begins. ShowDialog keeps this method
        /// waiting until mainAction closes the window. Without a GUI, mainAction runs directly.
        /// Because it is an async lambda assigned to Action, it returns at its first await, so this
        /// method does not wait for the send to finish.
        /// </summary>
        private void SendNotificationForQCReport_Internal(bool ignoreDataWhichIsNotReady = false)
        {
            AXPlayerController axPlayerController = AXPlayerController.Instance();
            bool isGuiMode = axPlayerController.isGUIMode();
            RWindow win = null;

            // win is captured by reference and assigned before the window is shown. By the time
            // Loaded fires mainAction, it therefore refers to the live window that the message box
            // uses as owner and that is closed at the end.
            Action mainAction = async () =>
            {
                SendNoticationForQcReportParam param = new SendNoticationForQcReportParam()
                {
                    ignoreDataWhichIsNotReady = ignoreDataWhichIsNotReady,
                };
                SendNoticationForQcReportTaskResult result = await sendNoticationForQcReportProcess.RunActionTaskAsync(param);

                // In GUI mode the result box appears only when the task status is Successful. The
                // sending window is closed whatever the status, and errors from Close are
                // swallowed. Outside GUI mode the outcome is not shown at all.
                if (isGuiMode)
                {
                    if (result.status == TaskResult.Status.Successful)
                    {
                        var sendResult = result.SendNotificationResult;
                        MessageBoxImage img = MessageBoxImage.Information; ;
                        string content = CommonControls.resources.Strings.SendNotificationForQcReport_Result_Successful_MessageContent;
                        // The text defaults to the success message with an information icon. It
                        // switches to the failure message with an error icon when the inner send
                        // reported Success false, for example because report generation failed or
                        // the API rejected the call.
                        if (!sendResult.Success)
                        {
                            content = CommonControls.resources.Strings.SendNotificationForQcReport_Result_Failed_MessageContent;
                            img = MessageBoxImage.Error;
                        }
                        MessageBox.Show((Window)win, content, CommonControls.resources.Strings.SendNotificationForQcReport_Result_MessageBoxTitle, MessageBoxButton.OK, img);
                    }

                    try
                    {
                        if (win != null)
                        {
                            win.Close();
                        }
                    }
                    catch (Exception ex)
                    { }
                }
            };

            if (isGuiMode)
            {
                SendNotificationForQcReport_SendingNotice ctrl = new SendNotificationForQcReport_SendingNotice();
                win = RWindow.WindowWrapperForDialog(ctrl, owner: axPlayerController.mainWindowAsOwner);
                win.SizeToContent = SizeToContent.WidthAndHeight;
                win.Title = string.Format(CommonControls.resources.Strings.SendNotificationForQcReport_Prompt_Title);
                win.CanMaximize = false;
                win.CanMinimize = false;
                win.Loaded += (sender, e) =>
                {
                    mainAction();
                };
                win.ShowDialog();
            }
            else
            {
                mainAction();
            }
        }

        /// <summary>
        /// Checks for an open project and a login, generates the QC report data (honouring
        /// ignoreDataWhichIsNotReady), clears annotation thumbnails in it, and posts it under the
        /// ProjectQCReportChanged event. Every failure becomes ErrMsg, including a generation
        /// error, whose own message is rethrown as is.
        /// </summary>
        public Project_QCResultChanged_SendNotification_Result Project_QCResultChanged_SendNotification(bool ignoreDataWhichIsNotReady = false)
        {
            Project_QCResultChanged_SendNotification_Result rs = new Project_QCResultChanged_SendNotification_Result();

            try
            {
                if (this.currentProject == null)
                {
                    throw new Exception("Asset Package is not opened");
                }

                if (apm.dbAndIsLogin == null)
                {
                    throw new Exception("You haven't signed in / No database connection.");
                }

                int projectID = this.currentProject.ProjectID;

                AXPlayerController axPlayerController = AXPlayerController.Instance();

                // Prepare the Data
                QCReportManager.GenerateReportDataResult gdrs = apm.qcReportManager.GenerateReportData(ignoreDataWhichIsNotReady);
                if (!gdrs.Success)
                {
                    throw new Exception(gdrs.ErrorMsg);
                }
                QCReport.Data.IrisQcReport qcReportData = gdrs.Data;
                // Thumbnails are cleared in qcReportData before it is placed in the payload, so
                // the notification carries the report without them.
                QCReportManager.NullifyQCReportAnnotationThumbnails(qcReportData);

                var sendData = new Project_QCResultChanged_SendNotification_Data()
                {
                    assetPackageID = this.currentProject.ProjectID,
                    qcReportData = qcReportData,
                };
                var callResult = axPlayerController.api.Notification.SendNotification(NotificationController.Event.ProjectQCReportChanged, sendData);

                // Two failure shapes are told apart. A response that arrived with a non-success
                // status gives the generic message, followed by each API error message on its own
                // line when errors exist. A missing response gives the unreachable-server message.
                // A response whose status is SUCCESS while callResult.Success is false also takes
                // the second branch.
                if (!callResult.Success)
                {
                    if (callResult.APIResponse != null
                        && callResult.APIResponse?.Status != CommonControls.Code.API.Data.APIResponse.eStatus.SUCCESS)
                    {
                        string errMsg = "Failed to send notification";
                        var errs = callResult.APIResponse?.errors;
                        if (!errs.IsNullOrEmpty())
                        {
                            errMsg += " : " + errs.Select(err => err.message).sJoin(Environment.NewLine);
                        }
                        throw new Exception(errMsg);
                    }
                    else
                    {
                        throw new Exception("Failed to send notification (could not reach Iris Admin Server)");
                    }
                }

                rs.Success = true;
            }
            catch (System.Exception ex)
            {
                rs.ErrMsg = ex.Message;
            }

            return rs;
        }

        /// <summary>
        /// Success is true only after the API call reported success. ErrMsg holds the first failing
        /// check's or the exception's message.
        /// </summary>
        public class Project_QCResultChanged_SendNotification_Result
        {
            public bool Success { get; set; }
            public string ErrMsg { get; set; }
        }
        /// <summary>
        /// Payload for the ProjectQCReportChanged notification. assetPackageID is filled from the
        /// current project's ProjectID.
        /// </summary>
        public class Project_QCResultChanged_SendNotification_Data
        {
            public int assetPackageID;
            public QCReport.Data.IrisQcReport qcReportData;
        }

        #endregion IA Project

        #region Project Asset Package

        /// <summary>
        /// QCResultJSON is set only on success. It can be the stored JSON unchanged, when no
        /// metadata was given or reshaping failed, or a rebuilt JSON aligned with the metadata
        /// tracks.
        /// </summary>
        public class Project_LoadQCResult_Result
        {
            public bool Success { get; set; }
            public string ErrMsg { get; set; }
            public string QCResultJSON { get; set; }
        }

        /// <summary>
        /// Uses the connection from apm.dbAndIsLogin directly, with no new instance and no
        /// transaction, together with the player's current asset metadata. The static overload
        /// catches its own errors, so this catch only sees the precondition failures.
        /// </summary>
        public Project_LoadQCResult_Result LoadProjectQCResult()
        {
            Project_LoadQCResult_Result rs = new Project_LoadQCResult_Result();
            try
            {
                if (this.currentProject == null)
                {
                    throw new Exception("Asset Package is not opened");
                }

                cPostGresDatabase db = apm.dbAndIsLogin;

                if (db == null)
                {
                    throw new Exception("You haven't signed in / No database connection.");
                }

                int projectID = this.currentProject.ProjectID;

                AXPlayerController axPlayerController = AXPlayerController.Instance();
                rs = LoadProjectQCResult(db, projectID, axPlayerController.assetMetadata);

                return rs;
            }
            catch (System.Exception ex)
            {
                rs.ErrMsg = ex.Message;
            }

            return rs;
        }

        /// <summary>
        /// Loads the stored QC result JSON. When metadata is given, it rebuilds the videos, audios,
        /// captions and subtitles arrays so they line up one to one with the metadata tracks. Each
        /// output entry is found by matching asset_identifier, else taken by position from the
        /// stored entries that lack an identifier, else created fresh with status 0. A failure
        /// while reshaping keeps the JSON as loaded; only a failing database read makes the result
        /// unsuccessful.
        /// </summary>
        public static Project_LoadQCResult_Result LoadProjectQCResult(cPostGresDatabase db, int projectID, AssetMetadata assetMetadata)
        {
            Project_LoadQCResult_Result rs = new Project_LoadQCResult_Result();
            try
            {
                string qcResultJSON = null;
                qcResultJSON = db.Projects_LoadQCResult(projectID);

                if (assetMetadata != null)
                {
                    // Processing of qc result
                    try
                    {
                        // Builds a key of the form filepath_trackidx, with _captionstype appended
                        // when that key is present and non-empty, then trims it. For example,
                        // filepath "a.mov", track_idx 2 and captions_type "cc" give "a.mov_2_cc".
                        // A missing track_idx counts as 0, so "a.mov" alone gives "a.mov_0", and a
                        // missing filepath gives "_0". Any exception yields null.
                        Func<JObject, string> getAssetTrackIdentifier = (asset_identity) =>
                        {
                            try
                            {
                                string filepath = (asset_identity["filepath"] ?? "").ToString();
                                string track_idx = (asset_identity["track_idx"] ?? 0).ToString();

                                string result = $"{filepath}_{track_idx}";
                                // True only when captions_type exists and its string form is
                                // non-empty. A missing key, a null token or an empty string adds
                                // nothing to the key.
                                if (!((asset_identity["captions_type"] ?? null)?.ToString().IsNullOrEmpty() ?? true))
                                {
                                    result += $"_{(asset_identity["captions_type"] ?? null)?.ToString()}";
                                }
                                result = result.Trim();
                                return result;
                            }
                            catch (System.Exception ex)
                            {
                                return null;
                            }
                        };

                        // Returns a new array with exactly one entry per metadata track, in
                        // metadata order. Stored entries that match no track are left out of the
                        // result. Found entries go through CloneByJsonSerialization before their
                        // asset_identifier is overwritten.
                        Func<List<Data.AssetMetadata.TrackAsset>, JArray, bool, JArray> processEntries = (assets_from_assetMetadata, entries, isExternalSubtitles) =>
                        {
                            JArray newEntries = new JArray();
                            // Info: first, we process the entries which has asset_identifier
                            List<JObject> entries_with_identifier = new List<JObject>();
                            List<JObject> entries_without_identifier = new List<JObject>();
                            // Splits the stored entries once: entries with an asset_identifier can
                            // only be matched by key, and entries without one can only be matched
                            // by position.
                            if (!entries.IsNullOrEmpty())
                            {
                                foreach (JObject entry in entries)
                                {
                                    if (entry["asset_identifier"] != null)
                                    {
                                        entries_with_identifier.Add(entry);
                                    }
                                    else
                                    {
                                        entries_without_identifier.Add(entry);
                                    }
                                }
                            }
                            // Scans every identified entry without stopping early, so when several
                            // match case-insensitively the last one wins. No match returns null.
                            // Each stored identifier is rebuilt through getAssetTrackIdentifier,
                            // so stored and computed keys share one format.
                            Func<string, JObject> getEntryByAssetIdentifier = (asset_identifier) =>
                            {
                                JObject result = null;
                                foreach (JObject entry in entries_with_identifier)
                                {
                                    string _asset_identifier = getAssetTrackIdentifier(entry["asset_identifier"] as JObject).Trim();
                                    if (asset_identifier.Equals(_asset_identifier, StringComparison.OrdinalIgnoreCase))
                                    {
                                        result = entry;
                                    }
                                }
                                return result;
                            };

                            // Info: After that, we process the entries which don't have asset_identifier by order of displaying
                            var assets = assets_from_assetMetadata;
                            if (!assets.IsNullOrEmpty())
                            {
                                // The position fallback uses the track index i, not a count of
                                // unmatched tracks. Example with three tracks and stored entries X
                                // (identifier matching track 1), Y and Z (no identifiers): track 0
                                // takes Y, track 1 takes X, and track 2 looks for index 2 among
                                // [Y, Z], finds nothing and gets a fresh entry. Z is dropped.
                                for (int i = 0; i < assets.Count; i++)
                                {
                                    var asset = assets[i];
                                    // filename is read through dynamic, so a track type without
                                    // such a member throws at run time. The outer catch then keeps
                                    // the JSON as loaded for all four arrays. relative_index
                                    // becomes track_idx.
                                    JObject asset_identifier = new JObject()
                                    {
                                        { "filepath", (JToken)((dynamic)asset).filename },
                                        { "track_idx", asset.relative_index },
                                    };
                                    // Only external subtitles contribute captions_type, taken from
                                    // subType and only when non-empty. This mirrors the condition
                                    // under which getAssetTrackIdentifier appends it, so computed
                                    // and stored keys agree.
                                    if (isExternalSubtitles)
                                    {
                                        string captions_type = (asset as Data.AssetMetadata.ExternalSubtitle).subType;
                                        if (!captions_type.IsNullOrEmpty())
                                        {
                                            asset_identifier["captions_type"] = captions_type;
                                        }
                                    }
                                    string _asset_identifier = getAssetTrackIdentifier(asset_identifier);
                                    // Try getting the entry which has the same _asset_identifier
                                    JObject found_entry = getEntryByAssetIdentifier(_asset_identifier);
                                    if (found_entry == null)
                                    {
                                        // Get the entry from entries_without_identifier by position.
                                        if (entries_without_identifier.Count > i)
                                        {
                                            found_entry = entries_without_identifier[i];
                                        }
                                    }
                                    if (found_entry != null)
                                    {
                                        found_entry = found_entry.CloneByJsonSerialization<JObject>();
                                    }
                                    else
                                    {
                                        // A track with no stored entry gets status 0 and null
                                        // comments, so the result always has an entry for every
                                        // track.
                                        found_entry = new JObject();
                                        found_entry["status"] = 0;
                                        found_entry["comments"] = null;
                                    }
                                    // Every output entry gets the freshly built identifier. Saving
                                    // the returned JSON therefore stores identifiers for all
                                    // entries, and later loads can match by key rather than by
                                    // position.
                                    found_entry["asset_identifier"] = asset_identifier;
                                    newEntries.Add(found_entry);
                                }
                            }
                            return newEntries;
                        };

                        // JObject.Parse throws on null or malformed text. The exception is
                        // swallowed, and the skeleton below takes the place of the stored value.
                        JObject newQcResultJSONObject = null;
                        try
                        {
                            newQcResultJSONObject = JObject.Parse(qcResultJSON);
                        }
                        catch (System.Exception ex)
                        { }
                        if (newQcResultJSONObject == null)
                        {
                            newQcResultJSONObject = new JObject();
                            newQcResultJSONObject["videos"] = new JArray();
                            newQcResultJSONObject["audios"] = new JArray();
                            newQcResultJSONObject["captions"] = new JArray();
                            newQcResultJSONObject["subtitles"] = new JArray();
                        }

                        // Metadata subtitles fill the captions key, and externalSubtitles fill the
                        // subtitles key. Only the external ones are processed with
                        // isExternalSubtitles true. A stored key that is missing or not an array
                        // reaches processEntries as null through the as cast.
                        newQcResultJSONObject["videos"] = processEntries(assetMetadata.videos.Cast<Data.AssetMetadata.TrackAsset>().ToList(), newQcResultJSONObject["videos"] as JArray, false);
                        newQcResultJSONObject["audios"] = processEntries(assetMetadata.audios.Cast<Data.AssetMetadata.TrackAsset>().ToList(), newQcResultJSONObject["audios"] as JArray, false);
                        newQcResultJSONObject["captions"] = processEntries(assetMetadata.subtitles.Cast<Data.AssetMetadata.TrackAsset>().ToList(), newQcResultJSONObject["captions"] as JArray, false);
                        newQcResultJSONObject["subtitles"] = processEntries(assetMetadata.externalSubtitles.Cast<Data.AssetMetadata.TrackAsset>().ToList(), newQcResultJSONObject["subtitles"] as JArray, true);

                        // JToken.ToString writes indented JSON, so the returned text can differ in
                        // layout from the stored text even when no entry changed.
                        qcResultJSON = newQcResultJSONObject.ToString();
                    }
                    catch (System.Exception ex)
                    {
                    }
                }

                rs.QCResultJSON = qcResultJSON;
                rs.Success = true;
            }
            catch (System.Exception ex)
            {
                rs.ErrMsg = ex.Message;
            }

            return rs;
        }

        /// <summary>
        /// Runs the synchronous load on a thread-pool thread so that UI callers are not blocked.
        /// Errors come back in the result.
        /// </summary>
        public async Task<Project_LoadQCResult_Result> LoadProjectQCResultAsync()
        {
            return await Task.Run(() =>
            {
                return this.LoadProjectQCResult();
            });
        }

        /// <summary>
        /// Copies only fileSequencesProperties from the current package into the original package.
        /// If either argument is null, nothing happens.
        /// </summary>
        public void SetValuesToProjectOriginalAssetPackage(AssetPackage originalAssetPackage, AssetPackage currentAssetPackage)
        {
            if (originalAssetPackage == null) { return; }
            if (currentAssetPackage == null) { return; }

            originalAssetPackage.fileSequencesProperties = currentAssetPackage.fileSequencesProperties;
        }

        /// <summary>
        /// Works in the opposite direction and copies more: fileSequencesProperties,
        /// segmentDataFiles and qcReportFiles move from the original package onto the member's
        /// package. If either argument is null, nothing happens.
        /// </summary>
        public void ApplyValuesFromProjectOriginalAssetPackage(AssetPackage originalAssetPackage, AssetPackage assetPackageFromProjectMember)
        {
            if (originalAssetPackage == null) { return; }
            if (assetPackageFromProjectMember == null) { return; }

            assetPackageFromProjectMember.fileSequencesProperties = originalAssetPackage.fileSequencesProperties;

            assetPackageFromProjectMember.segmentDataFiles = originalAssetPackage.segmentDataFiles;
            assetPackageFromProjectMember.qcReportFiles = originalAssetPackage.qcReportFiles;
        }

        /// <summary>
        /// FilesImported is derived from the two counts, so each count setter also raises
        /// PropertyChanged for FilesImported. Success starts false and is set only by the import
        /// method.
        /// </summary>
        public class ImportSegmentDataFilesOrQcReportFilesOnFirstLoadOfProjectResult : ObjectWithApplyDefaultValue
        {
            bool _success = false;
            public bool Success { get => _success; set => SetObjectProperty(ref _success, value, nameof(Success)); }
            int _noOfSegmentDataFilesImported = 0;
            public int NoOfSegmentDataFilesImported { get => _noOfSegmentDataFilesImported; set => SetObjectProperty(ref _noOfSegmentDataFilesImported, value, new[] { nameof(FilesImported), nameof(NoOfSegmentDataFilesImported) }); }
            int _noOfQcReportFilesImported = 0;
            public int NoOfQcReportFilesImported { get => _noOfQcReportFilesImported; set => SetObjectProperty(ref _noOfQcReportFilesImported, value, new[] { nameof(FilesImported), nameof(NoOfQcReportFilesImported) }); }
            public bool FilesImported { get { if (NoOfSegmentDataFilesImported > 0) return true; if (NoOfQcReportFilesImported > 0) return true; return false; } }
            List<string> _errorMsgs = new List<string>();
            public List<string> ErrorMsgs { get => _errorMsgs; set => SetObjectProperty(ref _errorMsgs, value); }

            /// <summary>
            /// CallerMemberName fills in the calling property's name, so the ErrorMsgs setter
            /// raises "ErrorMsgs" without passing it explicitly.
            /// </summary>
            void SetObjectProperty<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            {
                SetObjectProperty(ref field, value, new[] { propertyName });
            }

            /// <summary>
            /// Stores the value and, only when it differs, raises PropertyChanged for each name.
            /// </summary>
            void SetObjectProperty<T>(ref T field, T value, string[] propertyNames)
            {
                if (EqualityComparer<T>.Default.Equals(field, value))
                    return;
                field = value;
                foreach (var name in propertyNames)
                    OnPropertyChanged(name);
            }
        }
        /// <summary>
        /// With no package, it reports success with nothing imported. Otherwise each segment data
        /// file is imported as annotations and each QC report file as a report. Imported files are
        /// removed from the package's lists, and the package is saved again as the project's
        /// original assets, so a later call skips them while failed files stay for another try.
        /// Success is true only when no error message was collected. No transaction is opened here.
        /// </summary>
        public ImportSegmentDataFilesOrQcReportFilesOnFirstLoadOfProjectResult ImportSegmentDataFilesOrQcReportFilesOnFirstLoadOfProject(cPostGresDatabase db, AssetPackage assetPackageFromProject, int projectID, int userID)
        {
            if (assetPackageFromProject == null)
            {
                return new ImportSegmentDataFilesOrQcReportFilesOnFirstLoadOfProjectResult() { Success = true };
            }

            AXPlayerController axPlayerController = AXPlayerController.Instance();

            ImportSegmentDataFilesOrQcReportFilesOnFirstLoadOfProjectResult rs = new ImportSegmentDataFilesOrQcReportFilesOnFirstLoadOfProjectResult();

            var segmentDataFiles = assetPackageFromProject.segmentDataFiles;
            if (!segmentDataFiles.IsNullOrEmpty())
            {
                List<Data.AssetPackage.SegmentDataFile> imported__segmentDataFiles = new List<Data.AssetPackage.SegmentDataFile>();
                foreach (var segmentDataFile in segmentDataFiles)
                {
                    // Files are imported one at a time. A null result or success false records the
                    // path and, when present, the error message, and the loop moves on. One bad
                    // file therefore does not stop the rest.
                    var snm_rs = axPlayerController.annotations.InsertAnnotationsByXMLFile(db, segmentDataFile.path, projectID, userID, false);
                    if (snm_rs != null
                        && snm_rs.success)
                    {
                        imported__segmentDataFiles.Add(segmentDataFile);
                    }
                    else
                    {
                        string errMsg = $"Failed to import segment data file \"{segmentDataFile.path}\".";
                        if (snm_rs != null)
                        {
                            errMsg += $" {snm_rs.errorMessage}";
                        }
                        rs.ErrorMsgs.Add(errMsg);
                    }
                }
                if (!imported__segmentDataFiles.IsNullOrEmpty())
                {
                    // Remove import successful segment data files from the project
                    try
                    {
                        var assetPackageTmp = assetPackageFromProject;
                        if (!assetPackageTmp.segmentDataFiles.IsNullOrEmpty())
                        {
                            List<string> segmentDataFilesImportedPaths = imported__segmentDataFiles.Select(s => s.path).ToList();
                            // The package object is changed in place, because assetPackageTmp is
                            // the same reference, so the caller's package also loses these
                            // entries. Matching is by path, so every entry sharing an imported
                            // path is removed, including duplicates.
                            assetPackageTmp.segmentDataFiles.RemoveAll(f => segmentDataFilesImportedPaths.Contains(f.path));
                            db.Project_SaveProjectOriginalAssets(projectID, assetPackageTmp.Serialize());
                            // The count is set only after the save returns. If the save throws,
                            // the list in memory has already been trimmed while the count stays 0,
                            // and an error message is added.
                            rs.NoOfSegmentDataFilesImported = imported__segmentDataFiles.Count;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        rs.ErrorMsgs.Add($"Failed to remove imported segment data files from the project. {ex.Message}");
                    }
                }
            }

            var qcReportFiles = assetPackageFromProject.qcReportFiles;
            if (!qcReportFiles.IsNullOrEmpty())
            {
                List<Data.AssetPackage.QcReportFile> imported__qcReportFiles = new List<Data.AssetPackage.QcReportFile>();
                foreach (var qcReportFile in qcReportFiles)
                {
                    // QC report import reports failures as a list of messages, which are joined
                    // with spaces into this file's single error line.
                    var snm_rs = ReportManager.ReportManager.ImportQcReportToProject(db, qcReportFile.path, projectID: projectID, userID: userID);
                    if (snm_rs != null
                        && snm_rs.Success)
                    {
                        imported__qcReportFiles.Add(qcReportFile);
                    }
                    else
                    {
                        string errMsg = $"Failed to import qc report file \"{qcReportFile.path}\".";
                        if (snm_rs != null)
                        {
                            errMsg += $" {snm_rs.ErrorMsgs.sJoin(" ")}";
                        }
                        rs.ErrorMsgs.Add(errMsg);
                    }
                }
                if (!imported__qcReportFiles.IsNullOrEmpty())
                {
                    // Remove import successful qc report files from the project
                    try
                    {
                        var assetPackageTmp = assetPackageFromProject;
                        if (!assetPackageTmp.qcReportFiles.IsNullOrEmpty())
                        {
                            List<string> qcReportFilesImportedPaths = imported__qcReportFiles.Select(s => s.path).ToList();
                            assetPackageTmp.qcReportFiles.RemoveAll(f => qcReportFilesImportedPaths.Contains(f.path));
                            // This save serializes the whole package again, so it also includes
                            // any segment data removals made earlier in this call.
                            db.Project_SaveProjectOriginalAssets(projectID, assetPackageTmp.Serialize());
                            rs.NoOfQcReportFilesImported = imported__qcReportFiles.Count;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        rs.ErrorMsgs.Add($"Failed to remove imported qc report files from the project. {ex.Message}");
                    }
                }
            }

            // Partial success still leaves Success false: one failed file among ten imported ones
            // gives counts above 0, FilesImported true and Success false.
            if (rs.ErrorMsgs.IsNullOrEmpty())
            {
                rs.Success = true;
            }

            return rs;
        }

        public class Project_SaveAssetPackageToProject_Result
        {
            public bool Success { get; set; }
            public string ErrMsg { get; set; }
        }
        /// <summary>
        /// Reads the stored original asset package, copies fileSequencesProperties from the
        /// player's current package into it, and writes it back in one transaction, so everything
        /// else in the stored original stays as it was. Inner errors are rolled back and rethrown
        /// to the outer catch, which turns them into ErrMsg. The using block disposes the instance
        /// in both cases.
        /// </summary>
        public Project_SaveAssetPackageToProject_Result Project_SaveAssetPackageToProject()
        {
            Project_SaveAssetPackageToProject_Result rs = new Project_SaveAssetPackageToProject_Result();
            try
            {
                var axPlayer = AXPlayerController.Instance();

                AssetPackage assetPackage = axPlayer.currentAssetPackage;
                    if (assetPackage == null)
                    {
                        throw new System.Exception("Asset Package is not opened");
                    }

                    if (this.currentProject == null)
                    {
                        throw new System.Exception("Asset Package is not opened");
                    }

                    if (apm.dbAndIsLogin == null)
                    {
                        throw new System.Exception("You haven't signed in / No database connection.");
                    }

                    int projectID = this.currentProject.ProjectID;

                    using (var db = apm.getDbNewInstance())
                    {
                        db.BeginTransaction();
                        try
                        {
                            AssetPackage originalAssetPackage = AssetPackage.Deserialize(db.Project_GetProjectOriginalAssets(projectID));
                            SetValuesToProjectOriginalAssetPackage(originalAssetPackage, assetPackage);

                            db.Project_SaveProjectOriginalAssets(projectID, originalAssetPackage.Serialize());

                            db.Commit();
                            rs.Success = true;
                        }
                        catch (System.Exception ex)
                        {
                            db.Rollback();
                            throw ex;
                        }
                    }
                }
            catch (System.Exception ex)
            {
                rs.ErrMsg = ex.Message;
            }

            return rs;
        }

        public async Task<Project_SaveAssetPackageToProject_Result> Project_SaveAssetPackageToProject_Async()
        {
            return await Task.Run(() =>
            {
                return this.Project_SaveAssetPackageToProject();
            });
        }

        /// <summary>
        /// Returns null instead of a failed result when no project is open, no metadata is loaded,
        /// or GetProjectData yields nothing. Otherwise it returns the API's SaveProjectData result.
        /// Project data goes through the API, whereas the asset package goes to the database.
        /// </summary>
        public async Task<ProjectController.SaveQCReportData_APIResult> Project_SaveProjectDataToProject_Async()
        {
            return await Task.Run(() =>
            {
                var axPlayerController = AXPlayerController.Instance();

                int? projectID = apm?.projectManager?.currentProject?.ProjectID;
                if (!projectID.HasValue)
                {
                    return null;
                }

                var assetMetadata = axPlayerController.assetMetadata;
                if (assetMetadata == null)
                {
                    return null;
                }
                var projectData = QCReportDataHelper.GetProjectData(assetMetadata);
                if (projectData == null)
                {
                    return null;
                }

                return axPlayerController.api.Project.SaveProjectData(projectID.Value, projectData);
            });
        }
        #endregion Project Asset Package

        #region Watch For Changes

        /// <summary>
        /// When a new package is set, the package handler is attached to it (detaching first
        /// prevents doubles on that package) and the settings monitor is listened to. When the
        /// package becomes null, only the monitor listener is removed, so setting changes stop
        /// reaching the package. A non-null assetMetadata schedules a project data save.
        /// </summary>
        private void axPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            AXPlayerController axPlayerController = AXPlayerController.Instance();
            if (e.PropertyName == "currentAssetPackage")
            {
                if (axPlayerController.currentAssetPackage != null)
                {
                    axPlayerController.currentAssetPackage.PropertyChanged -= currentAssetPackage_PropertyChanged;
                    axPlayerController.currentAssetPackage.PropertyChanged += currentAssetPackage_PropertyChanged;

                    monitorDependencyObject.PropertyChanged -= monitorDependencyObject_PropertyChanged;
                    monitorDependencyObject.PropertyChanged += monitorDependencyObject_PropertyChanged;
                }
                else
                {
                    monitorDependencyObject.PropertyChanged -= monitorDependencyObject_PropertyChanged;
                }
            }
            if (e.PropertyName == "assetMetadata")
            {
                if (axPlayerController.assetMetadata != null)
                {
                    FireSaveProjectDataChangesToDB();
                }
            }
        }

        /// <summary>
        /// Only markIn, markOut and volume changes schedule a package save. Each one restarts the
        /// same timer, so together they still give one save.
        /// </summary>
        private void currentAssetPackage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            AXPlayerController axPlayerController = AXPlayerController.Instance();
            if (e.PropertyName == "markIn")
            {
                FireSaveAssetsPackageChangesToDB();
            }
            if (e.PropertyName == "markOut")
            {
                FireSaveAssetsPackageChangesToDB();
            }
            if (e.PropertyName == "volume")
            {
                FireSaveAssetsPackageChangesToDB();
            }
        }

        /// <summary>
        /// Set once in the constructor. The private setter raises PropertyChanged only for a
        /// different instance.
        /// </summary>
        MonitorDependencyObject monitorDependencyObject
        {
            get
            {
                return _monitorDependencyObject;
            }
            set
            {
                if (Equals(_monitorDependencyObject, value))
                {
                    return;
                }
                _monitorDependencyObject = value;
                OnPropertyChanged("monitorDependencyObject");
            }
        }
        MonitorDependencyObject _monitorDependencyObject = null;

        /// <summary>
        /// Routes each monitored setting to its handler. Both handlers copy the global setting onto
        /// the open package and schedule a package save.
        /// </summary>
        private void monitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "audioDelay")
            {
                HandleWhenAudioDelayChanged();
            }
            else if (e.PropertyName == "subtitleDelay")
            {
                HandleWhenSubtitleDelayChanged();
            }
        }

        /// <summary>
        /// Copies the global audio delay setting onto the open package and schedules a save. A null
        /// setting writes null to the package. Nothing happens when no project is open or no
        /// package is loaded.
        /// </summary>
        private void HandleWhenAudioDelayChanged()
        {
            if (!apm.ProjectOpened)
            {
                return;
            }

            AssetPackage assetPackage = AXPlayerController.Instance().currentAssetPackage;
            if (assetPackage == null)
            {
                return;
            }

            var globalSettings = ApplicationSettings.AppSettingsManager.Instance.data;

            // Info: Since the current settings of audio delay is a reference.
            // We need to clone it to make this code working
            AssetPackage.AudioDelay new__audioDelayValue = globalSettings.playback.audioDelay == null ? null : globalSettings.playback.audioDelay.CloneByJsonSerialization<AssetPackage.AudioDelay>(); ;
            assetPackage.audioDelay = new__audioDelayValue;

            FireSaveAssetsPackageChangesToDB();
        }
        /// <summary>
        /// The package's subtitle delay is rebuilt from the whole settings data through
        /// ConvertFromAppSettings, so a change to any of the seven bound subtitle settings ends up
        /// here.
        /// </summary>
        private void HandleWhenSubtitleDelayChanged()
        {
            if (!apm.ProjectOpened)
            {
                return;
            }

            AssetPackage assetPackage = AXPlayerController.Instance().currentAssetPackage;
            if (assetPackage == null)
            {
                return;
            }

            var globalSettings = ApplicationSettings.AppSettingsManager.Instance.data;

            AssetPackage.SubtitleDelay new__subtitleDelayValue = AssetPackage.SubtitleDelay.ConvertFromAppSettings(globalSettings);
            assetPackage.subtitleDelay = new__subtitleDelayValue;

            FireSaveAssetsPackageChangesToDB();
        }

        /// <summary>
        /// Stops first, so each burst of Fire calls gives at most one tick. ProjectOpened is
        /// checked again because the project may have closed during the 300 ms wait. The save then
        /// runs on a BackgroundWorker so the dispatcher thread stays free.
        /// </summary>
        private void currentAssetPackageContentChangeSaveToDBTimer_Tick(object sender, EventArgs e)
        {
            currentAssetPackageContentChangeSaveToDBTimer.Stop();

            if (!apm.ProjectOpened)
            {
                return;
            }

            var originalValueSaveAssetsPackageChangesToDB_Runnable_BW = new System.ComponentModel.BackgroundWorker();
            originalValueSaveAssetsPackageChangesToDB_Runnable_BW.DoWork += (bw_sender, bw_e) =>
            {
                SaveAssetsPackageChangesToDB();
            };
            originalValueSaveAssetsPackageChangesToDB_Runnable_BW.RunWorkerAsync();
        }


        /// <summary>
        /// Stop followed by Start restarts the interval, which is what makes this a debounce. When
        /// no package is loaded, the Stop alone cancels any save that is still pending.
        /// </summary>
        public void FireSaveAssetsPackageChangesToDB()
        {
            // only proceed if there is a project opened
            if (!apm.ProjectOpened)
            {
                return;
            }

            var axPlayerController = AXPlayerController.Instance();
            currentAssetPackageContentChangeSaveToDBTimer.Stop();
            if (axPlayerController.currentAssetPackage != null)
            {
                currentAssetPackageContentChangeSaveToDBTimer.Start();
            }
        }

        /// <summary>
        /// Runs on the worker thread and makes two writes. The player's package is saved to the
        /// project through the annotations object. The original-asset copy is saved through
        /// Project_SaveAssetPackageToProject_Async, which is started but not awaited, so its result
        /// is not examined here.
        /// </summary>
        private void SaveAssetsPackageChangesToDB()
        {
            // only proceed if there is a project opened
            if (!apm.ProjectOpened)
            {
                return;
            }

            var axPlayerController = AXPlayerController.Instance();

            if (axPlayerController.currentAssetPackage != null)
            {
                // need to pass in the asset package for saving.
                // because the function below will look up the current asset package of player
                // whereas this function (SaveAssetsPackageChangesToDB) 
                // -> we need to save the current asset package of the project
                axPlayerController.annotations.SaveAssetsPackageToProjectThumbnailsUnaffected(axPlayerController.currentAssetPackage, axPlayerController.annotations.currentProject, true);
            }

            // We also need to save the original asset package of project
            Project_SaveAssetPackageToProject_Async();
        }

        /// <summary>
        /// Same debounce as the asset package path, but gated on assetMetadata instead of the
        /// current package. Without metadata, any pending project data save is cancelled.
        /// </summary>
        private void FireSaveProjectDataChangesToDB()
        {
            if (!apm.ProjectOpened)
            {
                return;
            }

            var axPlayerController = AXPlayerController.Instance();

            currentProjectDataChangeSaveToDBTimer.Stop();
            if (axPlayerController.assetMetadata != null)
            {
                currentProjectDataChangeSaveToDBTimer.Start();
            }
        }

        /// <summary>
        /// Stops the timer so it does not tick again, checks ProjectOpened again, then moves the
        /// save off the dispatcher thread.
        /// </summary>
        private void currentProjectDataChangeSaveToDBTimer_Tick(object sender, EventArgs e)
        {
            currentProjectDataChangeSaveToDBTimer.Stop();

            if (!apm.ProjectOpened)
            {
                return;
            }

            var saveProjectDataChangesToDBBW = new System.ComponentModel.BackgroundWorker();
            saveProjectDataChangesToDBBW.DoWork += (bw_sender, bw_e) =>
            {
                SaveProjectDataChangesToDB();
            };
            saveProjectDataChangesToDBBW.RunWorkerAsync();
        }

        /// <summary>
        /// Starts Project_SaveProjectDataToProject_Async without awaiting it. The API result it
        /// returns, or the null it returns for a missing project or metadata, is not inspected
        /// here.
        /// </summary>
        private void SaveProjectDataChangesToDB()
        {
            // only proceed if there is a project opened
            if (!apm.ProjectOpened)
            {
                return;
            }

            var axPlayerController = AXPlayerController.Instance();

            Project_SaveProjectDataToProject_Async();
        }

        /// <summary>
        /// Re-raises currentProject under this manager's name, so bindings on the pass-through
        /// property refresh. Every other annotations property is ignored.
        /// </summary>
        private void Annotations_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            AXPlayerController axPlayerController = AXPlayerController.Instance();
            if (e.PropertyName == "currentProject")
            {
                OnPropertyChanged("currentProject");
            }
        }

        #endregion Watch For Changes
    }
}
