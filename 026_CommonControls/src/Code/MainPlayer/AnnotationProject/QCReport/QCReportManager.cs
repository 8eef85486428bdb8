/*
 * Builds quality-control reports for the opened asset package from a report configuration, then
 * writes them where the user picks. The configuration comes from a server API or database, or else
 * from a built-in set embedded as a zip, and is unpacked into shared temp folders. While signed
 * in, a background loop checks the server for a new configuration once a minute. Generation
 * snapshots player and project state, serialises it to XML or JSON, and can run one or two XSLT
 * passes on it. It can also turn the result, read as HTML, into PDF by running wkhtmltopdf.
 * Property-change events track whether loudness and language detection have finished, so the UI
 * can warn before generating.
 */
using IXVELIO;
using IXVELIO.WPF;
using IXVELIO.DataTypeHandle;
using IXVELIO.IO;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using IXVELIO.Util;
using IXVELIO.Video;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using System.Web;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using CommonControls.Code.MainPlayer.LanguageDetection;
using System.Windows;
using System.Windows.Documents;
using CommonControls.resources;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Data;
using System.Windows.Data;
using System.Collections.Concurrent;
using CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data;
using System.Text.RegularExpressions;
using CommonControls.Code.MainPlayer.Database;
using IXVELIO.WPF.Windows.RWindow;
using Ionic.Zip;
using CommonControls.Controls.MainPlayer.Dialog.QcReport;
using System.Reflection;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport
{
    public partial class QCReportManager : ObjectWithApplyDefaultValue
    {
        /// <summary>
        /// Cached once per process. Every temp folder below is a child of this path, so all report
        /// scratch files share one root under the application temp directory.
        /// </summary>
        static string _BaseTempDir = null;
        static string BaseTempDir
        {
            get
            {
                if (_BaseTempDir == null)
                {
                    _BaseTempDir = Path.Combine(CommonControls.Code.MainPlayer.ApplicationSettings.Config.Paths.AppTempDirectory, "QCReport");
                }
                // Runs on every access, not only the first, so the root is recreated if it is
                // deleted while the app runs. The child folder getters below depend on this
                // because they build their paths through BaseTempDir.
                DirectoryHelper.CreateDirectoryIfNotExist(_BaseTempDir);
                return _BaseTempDir;
            }
        }
        /// <summary>
        /// Holds the unpacked server config. It is one fixed folder, so each server config load
        /// clears it and extracts into it again. Only the most recently unpacked server config has
        /// files here.
        /// </summary>
        static string _ConfigTempDir = null;
        static string ConfigTempDir
        {
            get
            {
                if (_ConfigTempDir == null)
                {
                    _ConfigTempDir = Path.Combine(BaseTempDir, "Config");
                }
                return _ConfigTempDir;
            }
        }
        /// <summary>
        /// Holds the unpacked embedded config zip. Both the default entry list and every built-in
        /// QCReportConfig point their TempExtractedDir here.
        /// </summary>
        static string _BuiltInConfigTempDir = null;
        static string BuiltInConfigTempDir
        {
            get
            {
                if (_BuiltInConfigTempDir == null)
                {
                    _BuiltInConfigTempDir = Path.Combine(BaseTempDir, "Config_BuiltIn");
                }
                return _BuiltInConfigTempDir;
            }
        }
        /// <summary>
        /// Scratch area for HTML inputs, PDF outputs and copied working folders. Callers build
        /// unique names inside it and delete their own files afterwards.
        /// </summary>
        static string _WorkingTempDir = null;
        static string WorkingTempDir
        {
            get
            {
                if (_WorkingTempDir == null)
                {
                    _WorkingTempDir = Path.Combine(BaseTempDir, "Working");
                }
                return _WorkingTempDir;
            }
        }
        /// <summary>
        /// Unlike the other child folders, this getter creates its folder on first access, because
        /// the footer file is written straight into it.
        /// </summary>
        static string _PDFDefaultTempDir = null;
        static string PDFDefaultTempDir
        {
            get
            {
                if (_PDFDefaultTempDir == null)
                {
                    _PDFDefaultTempDir = Path.Combine(BaseTempDir, "PDFDefault");
                    DirectoryHelper.CreateDirectoryIfNotExist(_PDFDefaultTempDir);
                }
                return _PDFDefaultTempDir;
            }
        }
        static string _PDFDefaultFooterHtmlFilePath = null;
        static string PDFDefaultFooterHtmlFilePath
        {
            get
            {
                if (_PDFDefaultFooterHtmlFilePath == null)
                {
                    _PDFDefaultFooterHtmlFilePath = Path.Combine(PDFDefaultTempDir, "footer.html");
                }
                // Checked on every access, not only the first, so a footer removed from temp is
                // extracted from the assembly again the next time a PDF is built.
                if(File.Exists(_PDFDefaultFooterHtmlFilePath) == false)
                {
                    try
                    {
                        var assembly = Assembly.GetExecutingAssembly();
                        // Embedded resource names are the assembly name plus the resource folder
                        // path joined with dots. If no resource matches, the stream is null,
                        // nothing is written and the path is still returned.
                        using (Stream stream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".resources.QcReport.WkhtmltopdfTemplates.footer.html"))
                        {
                            if (stream != null)
                            {
                                using (FileStream filestream = new FileStream(_PDFDefaultFooterHtmlFilePath, FileMode.Create, System.IO.FileAccess.Write))
                                {
                                    stream.CopyTo(filestream);
                                }
                            }
                        } 
                    }
                    catch (Exception ex)
                    {
                    }
                }
                return _PDFDefaultFooterHtmlFilePath;
            }
        }
        /// <summary>
        /// Public and settable from outside. Setting it back to null makes the next read of
        /// DefaultQCReportEntryList rebuild the list and extract the embedded zip again.
        /// </summary>
        public static List<QCReportConfig.ReportEntry> _DefaultQCReportEntryList = null;
        /// <summary>
        /// Built once per process. The list always starts with two raw-data entries flagged
        /// IsIrisXML and IsIrisJSON; these have no XSLT and output the serialised data as it is.
        /// Every entry from the embedded config zip follows them. If extraction or validation
        /// fails, only the two raw entries remain.
        /// </summary>
        public static List<QCReportConfig.ReportEntry> DefaultQCReportEntryList
        {
            get
            {
                if (_DefaultQCReportEntryList == null)
                {
                    List<QCReportConfig.ReportEntry> retEntryList = new List<QCReportConfig.ReportEntry>()
                    {
                        new QCReportConfig.ReportEntry(){ ReportName = "Iris QC Report (xml)", Extension = ".xml" , IsIrisXML = true },
                        new QCReportConfig.ReportEntry(){ ReportName = "Iris QC Report (json)", Extension = ".json", IsIrisJSON = true },
                    };
                    // The built-in folder is deleted before extraction, so files left by an
                    // earlier run cannot mix with the contents of the current embedded zip.
                    string targetTempDir = BuiltInConfigTempDir;
                    try
                    {
                        if (Directory.Exists(targetTempDir))
                        {
                            Directory.Delete(targetTempDir, true);
                        }
                        var assembly = Assembly.GetExecutingAssembly();
                        string manifestResourceName = assembly.GetName().Name + ".resources.QcReport.QCReportConfig.zip";
                        using (Stream stream = assembly.GetManifestResourceStream(manifestResourceName))
                        using (ZipFile zipFile = ZipFile.Read(stream))
                        {
                            zipFile.ExtractAll(targetTempDir, ExtractExistingFileAction.OverwriteSilently);
                        }
                        // forBuiltIn is true so ReadQCReportConfig does not prepend
                        // DefaultQCReportEntryList. With false it would read this getter while
                        // _DefaultQCReportEntryList is still null and enter this block again
                        // without end. configFileIsRequired is false, so a zip without config.json
                        // still gives a valid config with only the raw entries.
                        ReadQCReportConfigResult rs = ReadQCReportConfig(targetTempDir, false, true);
                        if (rs.Success)
                        {
                            var currentQCReportConfig = rs.Config;
                            retEntryList.AddRange(currentQCReportConfig.ReportEntries);
                        }
                        else
                        {
                            // A built-in config that fails validation has its extracted folder
                            // removed, and the list keeps only the two raw entries.
                            Directory.Delete(targetTempDir, true);
                        }
                    }
                    catch(Exception ex)
                    {

                    }
                    // Assigned after a failure too, so a broken embedded zip is not tried again
                    // until the field is reset to null.
                    _DefaultQCReportEntryList = retEntryList;
                }
                return _DefaultQCReportEntryList;
            }
        }
        #region Properties
        AnnotationProjectManager apm;
        QCReportConfig _currentQCReportConfig;
        /// <summary>
        /// The getter does not return null. When the field is empty it builds a built-in config
        /// from a fresh copy of DefaultQCReportEntryList, so code that sets this to null gets the
        /// built-in fallback on the next read. The copy keeps later edits to one config's list from
        /// changing the shared default list.
        /// </summary>
        public QCReportConfig currentQCReportConfig
        {
            get
            {
                if (_currentQCReportConfig == null)
                {
                    _currentQCReportConfig = new QCReportConfig()
                    {
                        IsBuiltIn = true,
                        ReportEntries = new List<QCReportConfig.ReportEntry>(DefaultQCReportEntryList),
                        TempExtractedDir = BuiltInConfigTempDir,
                    };
                }
                return _currentQCReportConfig;
            }
            set
            {
                if (Object.Equals(_currentQCReportConfig, value))
                        return;
                _currentQCReportConfig = value;
                OnPropertyChanged(nameof(currentQCReportConfig));
            }
        }
        /// <summary>
        /// When false, ReadQCReportConfigFromServer clears the config to the built-in fallback and
        /// DoActionWhenLogin starts no polling worker.
        /// </summary>
        bool _SchemaSupported;
        bool SchemaSupported
        {
            get => _SchemaSupported;
            set
            {
                if (_SchemaSupported == value)
                    return;
                _SchemaSupported = value;
                OnPropertyChanged(nameof(SchemaSupported));
            }
        }
        /// <summary>
        /// Holds at most one polling worker. Starting a new worker cancels the previous one first,
        /// and logout cancels it.
        /// </summary>
        BackgroundWorker bw_DetechChanges;
        /// <summary>
        /// Milliseconds passed to Thread.Sleep, so the worker polls once a minute.
        /// </summary>
        const int DetechChanges_Interval = 60000;
        #endregion
        #region Methods
        /// <summary>
        /// Subscribes to the events that change login, project and readiness state. Each handler is
        /// removed before it is added, so this manager's handler is not attached twice to the same
        /// source.
        /// </summary>
        public QCReportManager(AnnotationProjectManager in_apm)
        {
            apm = in_apm;
            apm.PropertyChanged -= Apm_PropertyChanged;
            apm.PropertyChanged += Apm_PropertyChanged;
            var xPlayerControl = AXPlayerController.Instance();
            xPlayerControl.PropertyChanged -= AxPlayerController_PropertyChanged;
            xPlayerControl.PropertyChanged += AxPlayerController_PropertyChanged;
            // The monitor is a DependencyObject and a binding target, which WPF ties to the thread
            // that creates it. It is therefore built on the UI dispatcher thread even when the
            // manager is constructed on another thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                monitorDependencyObject = new MonitorDependencyObject();
                Binding bd;
                bd = new Binding();
                {
                    bd.Source = xPlayerControl;
                    // A property path binding follows assetMetadata, then loudness, then
                    // integrated. Replacing any object along that chain, not only the final value,
                    // pushes a new value into the monitor and raises a change of AllDataIsReady.
                    bd.Path = new PropertyPath("assetMetadata.loudness.integrated");
                }
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.loudnessIntegratedProperty, bd);
                monitorDependencyObject.PropertyChanged -= monitorDependencyObject_PropertyChanged;
                monitorDependencyObject.PropertyChanged += monitorDependencyObject_PropertyChanged;
            });
        }
        MonitorDependencyObject _monitorDependencyObject;
        MonitorDependencyObject monitorDependencyObject { get => _monitorDependencyObject; set { if (Object.Equals(_monitorDependencyObject, value)) return; _monitorDependencyObject = value; OnPropertyChanged(nameof(monitorDependencyObject)); } }
        /// <summary>
        /// Exists to receive the binding. WPF can bind into a dependency property but not into a
        /// plain CLR property, and the change callback turns each pushed value into a
        /// PropertyChanged event that the manager listens to.
        /// </summary>
        public class MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(string propertyName) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }
            public static readonly DependencyProperty loudnessIntegratedProperty =
            DependencyProperty.Register("loudnessIntegrated", typeof(double?), typeof(MonitorDependencyObject), new FrameworkPropertyMetadata(OnLoudnessIntegratedChanged));
            /// <summary>
            /// Binding updates write through SetValue and do not pass through the CLR setter below,
            /// so this callback is where they become a PropertyChanged notification.
            /// </summary>
            private static void OnLoudnessIntegratedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject)) { return; }
                monitorDependencyObject.OnPropertyChanged(nameof(monitorDependencyObject.loudnessIntegrated));
            }
            public double? loudnessIntegrated
            {
                set
                {
                    // Compares against the current value first, so assigning an equal value from
                    // code writes nothing and raises no notification.
                    if (Object.Equals(loudnessIntegrated, value))
                        return;
                    SetValue(loudnessIntegratedProperty, value);
                    OnPropertyChanged(nameof(loudnessIntegrated));
                }
                get
                {
                    return (double?)GetValue(loudnessIntegratedProperty);
                }
            }
        }
        /// <summary>
        /// The loudness value itself is not stored here. Any change of it only makes listeners read
        /// AllDataIsReady again.
        /// </summary>
        private void monitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MonitorDependencyObject.loudnessIntegrated))
            {
                OnPropertyChanged(nameof(AllDataIsReady));
            }
        }
        /// <summary>
        /// Reports a change in any of the three player properties that AllDataIsReady reads as a
        /// change of AllDataIsReady. This lets UI bound to readiness refresh as loudness
        /// calculation, language detection or subtitle detection moves on; other property names are
        /// ignored.
        /// </summary>
        private void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var xPlayerControl = AXPlayerController.Instance();
            if (e.PropertyName == nameof(AXPlayerController.assetAudioTrackLoudnessCalculating))
            {
                OnPropertyChanged(nameof(AllDataIsReady));
                return;
            }
            if (e.PropertyName == nameof(AXPlayerController.languageDetectionState))
            {
                OnPropertyChanged(nameof(AllDataIsReady));
                return;
            }
            if (e.PropertyName == nameof(AXPlayerController.isExternalSubtitlesLanguageDetectionAllCompleted))
            {
                OnPropertyChanged(nameof(AllDataIsReady));
                return;
            }
        }
        /// <summary>
        /// On a login change the steps run in order. The schema check decides whether a server
        /// config is read, the read sets currentQCReportConfig, and only then can polling start.
        /// Both DoActionWhenLogin and DoActionWhenLogout are called, and each returns at once
        /// unless the current IsLogin value matches its case, so only the matching one acts.
        /// </summary>
        private async void Apm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(apm.IsLogin))
            {
                await CheckSchemaSupported();
                await ReadQCReportConfigFromServer();
                DoActionWhenLogin();
                DoActionWhenLogout();
            }
            if (e.PropertyName == nameof(apm.ProjectOpened))
            {
                OnPropertyChanged(nameof(AllDataIsReady));
                OnPropertyChanged(nameof(CanGenerateReport));
            }
        }
        /// <summary>
        /// Only a SUCCESS status from the API counts as support. Any other outcome, including
        /// having no API client, falls back to asking the database through apm.DoAction. When not
        /// logged in, the previous value is left unchanged.
        /// </summary>
        private async Task CheckSchemaSupported()
        {
            if (!apm.IsLogin)
            {
                return;
            }
            // The null-conditional calls give a null task when the player has no API client or no
            // configs controller. The await is then skipped and the database is asked instead.
            var task = AXPlayerController.Instance().api?.QcReportConfigs?.GetActiveQcReportConfig(null, true);
            var result = task == null ? null : await task;
            if (result != null && result.APIResponse != null && result.APIResponse.Status == CommonControls.Code.API.Data.APIResponse.eStatus.SUCCESS)
            {
                SchemaSupported = true;
                return;
            }
            apm.DoAction(adb =>
            {
                SchemaSupported = adb.db.QCReport_Config_SchemaSupported();
            }, ex =>
            {
            }, null, null, ex =>
            {
            }, false);
        }
        /// <summary>
        /// Starts the once-a-minute poll that picks up server config changes after login. Any
        /// running worker is cancelled and dropped first, so a repeated login does not leave two
        /// pollers updating currentQCReportConfig.
        /// </summary>
        private void DoActionWhenLogin()
        {
            if (!apm.IsLogin)
            {
                return;
            }
            if (bw_DetechChanges != null)
            {
                bw_DetechChanges.CancelAsync();
            }
            bw_DetechChanges = null;
            if (SchemaSupported == false)
            {
                return;
            }
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += async (bw_sender, bw_e) =>
            {
                // The sleep comes first, so the first poll runs one interval after login, which
                // has just loaded the config. Cancellation and login are checked only after waking
                // and between steps, so a cancelled worker can sleep up to a minute before it
                // exits.
                while (true)
                {
                    System.Threading.Thread.Sleep(DetechChanges_Interval);
                    if (!apm.IsLogin)
                    {
                        break;
                    }
                    try
                    {
                        var bw_s = bw_sender as BackgroundWorker;
                        if (bw_s.CancellationPending)
                        {
                            break;
                        }
                        IrisDB.cPostGresDatabase.QCReport_Data config = null;
                        bool doDbFetch = true;
                        {
                            // The currently loaded QCReport_Data is passed to the API call. If the
                            // call does not report success, the database is queried instead.
                            var r = await GetQCReportConfig_ForIris(currentQCReportConfig?.QCReport_Data);
                            if (r.success)
                            {
                                config = r.qcReportData;
                                doDbFetch = false;
                            }
                        }
                        if (doDbFetch)
                        {

                            // The database query is given the current config's last update time. A
                            // built-in config has none, so the value is null then.
                            DateTime? lastFetchTime = null;
                            if (currentQCReportConfig != null)
                            {
                                lastFetchTime = currentQCReportConfig.LastUpdatedAt;
                            }
                            using (var db = apm.getDbNewInstance())
                            {
                                if (bw_s.CancellationPending)
                                {
                                    break;
                                }
                                config = db.QCReport_GetConfig_ForIris(lastFetchTime);
                                db.CloseConnection();
                            }
                        }
                        if (bw_s.CancellationPending)
                        {
                            break;
                        }
                        // The converter decides whether anything changes. Null data, a default
                        // record over a built-in config, or an unchanged update time all leave the
                        // current config as it is.
                        QCReport_Data_To_CurrentQCReportConfig(config);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            };
            bw_DetechChanges = worker;
            bw_DetechChanges.RunWorkerAsync();
        }
        /// <summary>
        /// Stops polling on logout. The worker also leaves its loop at its next wake when it sees
        /// that IsLogin is false.
        /// </summary>
        private void DoActionWhenLogout()
        {
            if (apm.IsLogin)
            {
                return;
            }
            if (bw_DetechChanges != null)
            {
                bw_DetechChanges.CancelAsync();
            }
            bw_DetechChanges = null;
        }
        /// <summary>
        /// Static loader for callers that already hold a database connection. It reads the latest
        /// config without a time filter and returns null only when an exception reaches this
        /// method.
        /// </summary>
        public static QCReportConfig LoadQCReportConfig(cPostGresDatabase db)
        {
            try
            {
                var db_config = db.QCReport_GetConfig_ForIris(null);
                return QCReport_Data_To_QCReportConfig(db_config);
            }
            catch (Exception ex)
            {
            }
            return null;
        }
        /// <summary>
        /// Turns a database or API record into a config ready for use. Only a record that is not
        /// the default is unpacked from its zip bytes. A null record, a default record, or one
        /// whose zip or config.json fails gives a fresh built-in config instead, so the result is
        /// never null.
        /// </summary>
        public static QCReportConfig QCReport_Data_To_QCReportConfig(IrisDB.cPostGresDatabase.QCReport_Data db_config)
        {
            if (db_config != null && db_config.is_default_config == false)
            {
                try
                {
                    // ConfigTempDir is one shared folder, so it is cleared before each unpack.
                    // After this step only the record being loaded has files there.
                    string targetTempDir = ConfigTempDir;
                    if (Directory.Exists(targetTempDir))
                    {
                        Directory.Delete(targetTempDir, true);
                    }
                    using (MemoryStream stream = new MemoryStream(db_config.data))
                    using (ZipFile zipFile = ZipFile.Read(stream))
                    {
                        zipFile.ExtractAll(targetTempDir, ExtractExistingFileAction.OverwriteSilently);
                    }
                    // The default flags make config.json optional and prepend the default entries.
                    // The resulting list therefore starts with the raw XML and JSON entries and
                    // the embedded entries, followed by the server's own entries.
                    ReadQCReportConfigResult rs = ReadQCReportConfig(targetTempDir);
                    if (rs.Success)
                    {
                        QCReportConfig config = rs.Config;
                        // The record and its update time are kept so the poller can send the
                        // record back, and so QCReport_Data_To_CurrentQCReportConfig can skip
                        // records with the same time.
                        config.QCReport_Data = db_config;
                        config.LastUpdatedAt = db_config.last_updated_at;
                        return config;
                    }
                    else
                    {
                        Directory.Delete(targetTempDir, true);
                    }
                }
                catch (Exception ex)
                {
                }
            }
            return new QCReportConfig()
            {
                IsBuiltIn = true,
                ReportEntries = new List<QCReportConfig.ReportEntry>(DefaultQCReportEntryList),
                TempExtractedDir = BuiltInConfigTempDir,
            };
        }
        /// <summary>
        /// Applies a fetched record to currentQCReportConfig and returns whether it did. For
        /// example, if the current LastUpdatedAt is T and the poll returns a record with
        /// last_updated_at T, it returns false and nothing reloads. A record with a later time T2
        /// is unpacked and becomes current. A default record can replace a server config but is
        /// ignored when the current config is built-in.
        /// </summary>
        bool QCReport_Data_To_CurrentQCReportConfig (IrisDB.cPostGresDatabase.QCReport_Data db_config)
        {
            if (db_config == null)
            {
                return false;
            }
            if (db_config.is_default_config)
            {
                // The getter builds a built-in config when the field is empty, so this check is
                // true both when a built-in config is set and when nothing was loaded yet.
                if (currentQCReportConfig?.IsBuiltIn ?? false)
                {
                    return false;
                }
            }
            // Built-in configs have no LastUpdatedAt, so the time comparison only applies once a
            // server record has been loaded.
            if (currentQCReportConfig != null && currentQCReportConfig.LastUpdatedAt != null)
            {
                if (db_config.last_updated_at == currentQCReportConfig.LastUpdatedAt)
                {
                    return false;
                }
            }
            try
            {
                currentQCReportConfig = QCReport_Data_To_QCReportConfig(db_config);
                return true;
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Loads the config after a login change. When logged out or when the schema is
        /// unsupported, it clears the field to get the built-in fallback. Otherwise it tries the
        /// API first and the database only when the API call does not succeed. When the API
        /// succeeds but the converter declines the record, the database is not asked.
        /// </summary>
        async Task ReadQCReportConfigFromServer()
        {
            if (!apm.IsLogin)
            {
                currentQCReportConfig = null;
                return;
            }
            if (!SchemaSupported)
            {
                currentQCReportConfig = null;
                return;
            }

            // Try API first
            bool success = false;
            var apiResult = await GetQCReportConfig_ForIris();
            if (apiResult.success)
            {
                var apiData = apiResult.qcReportData;
                success = QCReport_Data_To_CurrentQCReportConfig(apiData);
            }
            else
            {
                // Fall back to database
                var db = apm.dbAndIsLogin;
                // When dbAndIsLogin gives null, the database step is skipped and success stays
                // false.
                if (db != null)
                {
                    apm.DoAction(adb =>
                    {
                        var db_config = adb.db.QCReport_GetConfig_ForIris(null);
                        success = QCReport_Data_To_CurrentQCReportConfig(db_config);
                    }, null, null, null, null, false, db);
                }
            }
            
            // No source produced a new config, so the field is cleared and the getter builds the
            // built-in config on the next read.
            if (success == false)
            {
                currentQCReportConfig = null;
            }
            // Raised without a condition, because the setter only notifies on a different value.
            // This makes bound views read the config again even when the field was already null.
            OnPropertyChanged(nameof(currentQCReportConfig));
        }
        /// <summary>
        /// Wraps the API call into a flat result. success is true only when a response with an
        /// APIResponse reporting SUCCESS came back. rawResponse keeps whatever came back, and with
        /// no API client the result is simply unsuccessful.
        /// </summary>
        private async Task<GetQCReportConfig_ForIris_Result> GetQCReportConfig_ForIris(IrisDB.cPostGresDatabase.QCReport_Data lastFetchConfigData = null)
        {
            GetQCReportConfig_ForIris_Result frs = new GetQCReportConfig_ForIris_Result();
            var task = AXPlayerController.Instance().api?.QcReportConfigs?.GetActiveQcReportConfig(lastFetchConfigData);
            var result = task == null ? null : await task;
            frs.rawResponse = result;
            if (result == null)
            {
                return frs;
            }
            if (result.APIResponse == null || result.APIResponse.Status != CommonControls.Code.API.Data.APIResponse.eStatus.SUCCESS)
            {
                return frs;
            }
            frs.success = true;
            frs.qcReportData = result.APIResponse?.data;
            return frs;
        }

        /// <summary>
        /// Matches $(name) with a lazy group, so "$(A)-$(B)" gives two macros rather than one match
        /// spanning both. "$()" does not match because the name needs at least one character.
        /// </summary>
        static Regex MacrosRegex = new Regex(@"\$\((?<macro_name>.+?)\)");
        /// <summary>
        /// Expands the one known file-name macro, PackageName, matched without regard to case, then
        /// passes the whole string to FileHelper.GetSafeFilename with "_". For example, "QC Report
        /// - $(PackageName)" with package name Ep01 becomes "QC Report - Ep01" before that step. An
        /// unknown macro such as "$(Other)" is left as written.
        /// </summary>
        public static string ProcessMacros(string str, IrisQcReport data)
        {
            return FileHelper.GetSafeFilename(
                MacrosRegex.Replace(str, (m) =>
                {
                    if (String.Equals(m.Groups["macro_name"].Value, "PackageName", StringComparison.OrdinalIgnoreCase))
                    {
                        return data.AssetPackageInfo.PackageName;
                    }
                    return m.Groups[0].Value;
                })
            , "_");
        }
        /// <summary>
        /// Expands the four path macros used in wkhtmltopdf argument strings, matched without
        /// regard to case; unknown macros stay as written. Values are inserted as they are, so
        /// argument templates add their own quotes, as the default WkhtmltopdfArgs does around
        /// "$(HtmlFilePath)".
        /// </summary>
        private static string ProcessMacrosPDF(string str, PDFMacros data)
        {
            return MacrosRegex.Replace(str, (m) =>
            {
                var name = m.Groups["macro_name"].Value;
                if (String.Equals(name, "HtmlFilePath", StringComparison.OrdinalIgnoreCase))
                {
                    return data.HtmlFilePath;
                }
                if (String.Equals(name, "OutputFilePath", StringComparison.OrdinalIgnoreCase))
                {
                    return data.OutputFilePath;
                }
                if (String.Equals(name, "DefaultFooterHtmlFilePath", StringComparison.OrdinalIgnoreCase))
                {
                    return data.DefaultFooterHtmlFilePath;
                }
                if (String.Equals(name, "CurrentDirectoryPath", StringComparison.OrdinalIgnoreCase))
                {
                    return data.CurrentDirectoryPath;
                }
                return m.Groups[0].Value;
            });
        }

        /// <summary>
        /// Writes the HTML to a uniquely named file in WorkingTempDir and converts it. The finally
        /// block deletes that file whether or not conversion succeeded, and exceptions still reach
        /// the caller.
        /// </summary>
        public static byte[] GeneratePDF_FromHtmlString(string html, string wkhtmltopdfArgs, string currentWorkingDirectory, string tempOutputDir = null)
        {
            string filePath = null;
            try
            {
                filePath = FileHelper.GetUniqueFilePath(WorkingTempDir) + ".html";
                System.IO.File.WriteAllText(filePath, html);
                return GeneratePDF_FromHtmlFile(filePath, wkhtmltopdfArgs, currentWorkingDirectory, tempOutputDir);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (String.IsNullOrEmpty(filePath) == false && System.IO.File.Exists(filePath))
                {
                    try
                    {
                        System.IO.File.Delete(filePath);
                    }
                    catch (Exception ex2)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Runs the wkhtmltopdf path from settings with macro-expanded arguments and returns the
        /// PDF bytes. A missing or empty output file counts as failure and throws. The output file
        /// is deleted in finally, so the returned array is the only copy. A null or empty
        /// tempOutputDir means WorkingTempDir is used.
        /// </summary>
        public static byte[] GeneratePDF_FromHtmlFile(string filePath, string wkhtmltopdfArgs, string currentWorkingDirectory, string tempOutputDir = null)
        {
            string outputPdfPath = null;
            string tempOutputDir_final = tempOutputDir;
            if (tempOutputDir_final == null || tempOutputDir_final.Length == 0)
            {
                tempOutputDir_final = WorkingTempDir;
            }
            try
            {
                outputPdfPath = FileHelper.GetUniqueFilePath(tempOutputDir_final) + ".pdf";

                string path = CommonControls.Code.MainPlayer.ApplicationSettings.Config.Paths.Wkhtmltopdf;
                var args = wkhtmltopdfArgs;
                // The output path is chosen before macro expansion so that $(OutputFilePath) names
                // the file read back below. With the default arguments, $(HtmlFilePath) becomes
                // the input .html path, $(DefaultFooterHtmlFilePath) the extracted footer
                // (re-extracted here if missing), and $(OutputFilePath) this .pdf path.
                args = ProcessMacrosPDF(args, new PDFMacros()
                {
                    HtmlFilePath = filePath,
                    OutputFilePath = outputPdfPath,
                    DefaultFooterHtmlFilePath = PDFDefaultFooterHtmlFilePath,
                    CurrentDirectoryPath = currentWorkingDirectory,
                });
                // The process result is not inspected. Success is judged only by the output file
                // checked below.
                ProcessHelper.RunProcess(path, args, null, false, 20000, true, true, null, null);
                if (System.IO.File.Exists(outputPdfPath) == false)
                {
                    throw new Exception("Fail to generate PDF");
                }
                var b = System.IO.File.ReadAllBytes(outputPdfPath);
                if(b.IsNullOrEmpty())
                {
                    throw new Exception("Fail to generate PDF");
                }
                return b;
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (String.IsNullOrEmpty(outputPdfPath) == false && System.IO.File.Exists(outputPdfPath))
                {
                    try
                    {
                        System.IO.File.Delete(outputPdfPath);
                    }
                    catch (Exception ex2)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Holds the values ProcessMacrosPDF puts into the arguments; one instance is created per
        /// conversion.
        /// </summary>
        private class PDFMacros
        {
            public string HtmlFilePath;
            public string OutputFilePath;
            public string DefaultFooterHtmlFilePath;
            public string CurrentDirectoryPath;
        }
        public void ReadQCReportConfigFromLocalTest()
        {
            var rs = ReadQCReportConfig(@"C:\DevMachine\Development\Test\IrisQCReport\ConfigTemplate\Sample");
            if (rs.Success)
            {
                currentQCReportConfig = rs.Config;
            }
        }
        /// <summary>
        /// When Success is false, ErrorMsg gives the reason and Config stays null.
        /// </summary>
        public class ReadQCReportConfigResult
        {
            public bool Success { get; set; }
            public string ErrorMsg { get; set; }
            public QCReportConfig Config { get; set; }
        }
        /// <summary>
        /// Reads and checks dir/config.json. A missing file gives an empty config unless
        /// configFileIsRequired is set. The first invalid entry stops the load with a message
        /// naming its index. On success the default entries are prepended unless forBuiltIn is set,
        /// and TempExtractedDir is set to dir so relative paths in entries resolve later.
        /// </summary>
        public static ReadQCReportConfigResult ReadQCReportConfig(string dir, bool configFileIsRequired = false, bool forBuiltIn = false)
        {
            var rs = new ReadQCReportConfigResult();
            QCReportConfig retConfig = null;

            var filePath = Path.Combine(dir, "config.json");
            if (File.Exists(filePath))
            {
                try
                {
                    // A JSON literal null deserialises to null and is reported as a parse error.
                    // Malformed JSON throws from the deserializer and reaches the same catch
                    // below.
                    retConfig = JsonConvert.DeserializeObject<QCReportConfig>(File.ReadAllText(filePath));
                    if (retConfig == null)
                    {
                        throw new Exception("Cannot not parse config file json.");
                    }

                    if (retConfig.ReportEntries != null)
                    {
                        // Entries are checked in file order, and the first failure rejects the
                        // whole config. For example, if entry 2 has a blank Extension, ErrorMsg
                        // becomes "Config file error." followed by a new line and "Report Entry 2
                        // : Extension cannot be empty."
                        for(int i = 0; i < retConfig.ReportEntries.Count; i++)
                        {
                            var re = retConfig.ReportEntries[i];
                            string err_prefix = $"Report Entry {i} : ";
                            if (String.IsNullOrWhiteSpace(re.ReportName))
                            {
                                throw new Exception(err_prefix + "Report name cannot be empty.");
                            }
                            if (String.IsNullOrWhiteSpace(re.Extension))
                            {
                                throw new Exception(err_prefix + "Extension cannot be empty.");
                            }
                            if (String.IsNullOrWhiteSpace(re.XSLT_FilePath))
                            {
                                throw new Exception(err_prefix + "XSLT Path cannot be empty.");
                            }
                            // Paths in the config are taken relative to the extracted folder.
                            // Path.Combine returns the second part unchanged when it is rooted, so
                            // an absolute path is used as it stands.
                            var xslt_dir_path = Path.Combine(dir, re.XSLT_FilePath);
                            if (!File.Exists(xslt_dir_path))
                            {
                                throw new Exception(err_prefix + "XSLT file does not exist.");
                            }
                            try
                            {
                                // Compiling during the load reports a broken stylesheet before any
                                // report is made, and the compiled transform is kept on the entry
                                // for all later report runs.
                                XslCompiledTransform xsl = new XslCompiledTransform();
                                xsl.Load(xslt_dir_path);
                                re.XSLT_Transform = xsl;
                            }
                            catch(Exception ex)
                            {
                                throw new Exception(err_prefix + "XSLT file is not valid");
                            }
                            
                            // XSLT targets allow one level of chaining. For example, entry B
                            // targets A and A has no target, so B is valid, and at report time the
                            // XML passes through A's XSLT and then B's. If A itself had a target,
                            // B is rejected. IDs are compared with ==, so case matters.
                            if (String.IsNullOrWhiteSpace(re.XSLT_TargetID) == false)
                            {
                                var target_re = retConfig.ReportEntries.FirstOrDefault(cc => cc.ID == re.XSLT_TargetID);
                                if (target_re == null)
                                {
                                    throw new Exception(err_prefix + "No entry matched with XSLT Target ID.");
                                }
                                if (String.IsNullOrWhiteSpace(target_re.XSLT_TargetID) == false)
                                {
                                    throw new Exception(err_prefix + "XSLT Target ID cannot be set for the entry with XSLT Target ID.");
                                }
                            }

                            // A working directory is optional but must exist inside the config
                            // folder when set. Its contents are copied next to the HTML before a
                            // PDF is built.
                            if (String.IsNullOrWhiteSpace(re.WorkingDirectory) == false)
                            {
                                var working_dir_path = Path.Combine(dir, re.WorkingDirectory);
                                if (!Directory.Exists(working_dir_path))
                                {
                                    throw new Exception(err_prefix + "Working direcotry does not exist");
                                }
                            }
                            if (String.IsNullOrWhiteSpace(re.ReportDefaultFileName))
                            {
                                throw new Exception(err_prefix + "Report default file name cannot be empty.");
                            }

                            // Output as a folder needs a source folder that exists plus non-blank
                            // names for the output folder and for the report file inside it. Both
                            // names may contain $(PackageName).
                            if (re.OutputWithCopiedDirectory != null)
                            {
                                var owcd = re.OutputWithCopiedDirectory;
                                if (String.IsNullOrWhiteSpace(owcd.TargetDirectoryToCopy))
                                {
                                    throw new Exception(err_prefix + "Target directory to copy cannot be empty.");
                                }
                                var target_dir_to_copy_path = Path.Combine(dir, owcd.TargetDirectoryToCopy);
                                if (!Directory.Exists(target_dir_to_copy_path))
                                {
                                    throw new Exception(err_prefix + "Target directory to copy does not exist.");
                                }
                                if (String.IsNullOrWhiteSpace(owcd.OutputDirectoryDefaultName))
                                {
                                    throw new Exception(err_prefix + "Output directory default name cannot be empty.");
                                }
                                if (String.IsNullOrWhiteSpace(owcd.OutputReportDefaultFileName))
                                {
                                    throw new Exception(err_prefix + "Output report default file name cannot be empty.");
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    rs.ErrorMsg = "Config file error. " + Environment.NewLine + ex.Message;
                    return rs;
                }
            }
            else
            {
                if (configFileIsRequired)
                {
                    rs.ErrorMsg = "Config file does not exist";
                    return rs;
                }
                retConfig = new QCReportConfig();
            }

            // A config.json without entries, or with an explicit null list, ends up with an empty
            // list so the insert below has a list to work on.
            if (retConfig.ReportEntries.IsNullOrEmpty())
            {
                retConfig.ReportEntries = new List<QCReportConfig.ReportEntry>();
            }
            // Prepending puts the raw XML and JSON entries and the embedded entries ahead of this
            // config's own entries in the list. The built-in load skips this step so it does not
            // read DefaultQCReportEntryList while that list is still being built.
            if (forBuiltIn == false)
            {
                retConfig.ReportEntries.InsertRange(0, DefaultQCReportEntryList);
            }

            retConfig.TempExtractedDir = dir;
            rs.Config = retConfig;
            rs.Success = true;
            return rs;
        }
        /// <summary>
        /// Result of collecting report data. When Success is false, Data is null and ErrorMsg says
        /// why.
        /// </summary>
        public class GenerateReportDataResult
        {
            public bool Success { get; set; }
            public string ErrorMsg { get; set; }
            public IrisQcReport Data { get; set; }
        }
        /// <summary>
        /// One result for a whole run. Reports holds one item per entry produced, with Binary set
        /// for PDF entries and Text set for the others.
        /// </summary>
        public class GenerateReportResult
        {
            public bool Success { get; set; }
            public string ErrorMsg { get; set; }
            public IrisQcReport Data { get; set; }
            public List<ReportData> Reports { get; set; }
            public GenerateReportResult()
            {
                Reports = new List<ReportData>();
            }
            public class ReportData
            {
                public QCReportConfig.ReportEntry ReportEntry { get; set; }
                public string Text { get; set; }
                public byte[] Binary { get; set; }
            }
        }
        /// <summary>
        /// Collects what a report needs from the live session. Player, project and workspace
        /// objects are first cloned through JSON, so later UI changes do not reach a report being
        /// built on another thread. Returns null when the database action did not finish its body,
        /// and callers pass that null on.
        /// </summary>
        public GenerateReportDataResult GenerateReportData(bool ignoreDataWhichIsNotReady = false, GenerateQCReport_CustomSettings customSettings = null)
        {
            var rs = new GenerateReportDataResult();
            var db = apm.dbAndIsLogin;
            if (db == null)
            {
                rs.ErrorMsg = "You have not signed in.";
                return rs;
            }

            bool handled = false;
            PersonalProjectDetails project;
            WorkspaceDetails workspace;
            AssetMetadata assetMetadata;
            AssetPackage assetPackage;
            DataTable dt_annotation_messages = null;
            var xPlayerControl = AXPlayerController.Instance();

            assetPackage = xPlayerControl.currentAssetPackage.CloneByJsonSerialization();
            assetMetadata = xPlayerControl.assetMetadata.CloneByJsonSerialization();
            project = apm.projectManager.currentProject.CloneByJsonSerialization();
            workspace = apm.workspaceManager.currentWorkspace.CloneByJsonSerialization();
            var projectID = apm.projectManager.currentProject.ProjectID;

            // Only the message query needs the database. handled and Success are set after the
            // query returns, so a failed query leads to the null return below.
            apm.DoActionWithTransaction(e =>
            {
                dt_annotation_messages = e.db.Messages_GetMessagesByProjectIDIncBlankMessages(projectID);
                handled = true;
                rs.Success = true;

            }, null, null, null, null, db);

            if (!handled)
            {
                return null;
            }
            if (!rs.Success)
            {
                return rs;
            }

            // ignoreDataWhichIsNotReady and customSettings are passed to the data builder
            // unchanged.
            var qc_report_data = QCReportDataHelper.Prepare(xPlayerControl, apm, workspace, project, assetMetadata, assetPackage, dt_annotation_messages, ignoreDataWhichIsNotReady, customSettings);
            rs.Data = qc_report_data;
            return rs;
        }

        /// <summary>
        /// Variant for a project id that needs no open player. A null from the data builder becomes
        /// an error result rather than a null return.
        /// </summary>
        public static GenerateReportDataResult GenerateReportData(cPostGresDatabase db, int projectID, IrisUser loggedInUser)
        {
            GenerateReportDataResult brs = new GenerateReportDataResult();
            var qc_report_data = QCReportDataHelper.PrepareForProject(db, projectID, loggedInUser);
            if( qc_report_data == null )
            {
                brs.ErrorMsg = "Failed to get report data for the asset package. Probably asset package is not opened in Iris products yet.";
            }
            else
            {
                brs.Data = qc_report_data;
                brs.Success = true;
            }
            return brs;
        }

        public GenerateReportResult GenerateReport(QCReportConfig.ReportEntry reportEntry, bool ignoreDataWhichIsNotReady = false, IrisQcReport Data = null, GenerateQCReport_CustomSettings customSettings = null)
        {
            return GenerateReport(new List<QCReportConfig.ReportEntry>() { reportEntry }, ignoreDataWhichIsNotReady, Data, customSettings); 
        }

        /// <summary>
        /// Built once and reused. The contract resolver and the string enum converter shape only
        /// the QC report JSON, so enum values appear as names there.
        /// </summary>
        private static JsonSerializerSettings _QcReportJsonSerializerSettings = null;
        private static JsonSerializerSettings QcReportJsonSerializerSettings
        {
            get
            {
                if (_QcReportJsonSerializerSettings == null)
                {
                    _QcReportJsonSerializerSettings = new JsonSerializerSettings()
                    {
                        ContractResolver = new JsonSerializeContractResolver(),
                        Converters =
                        {
                            new Newtonsoft.Json.Converters.StringEnumConverter(),
                        },
                    };
                }
                return _QcReportJsonSerializerSettings;
            }
        }
        /// <summary>
        /// Gives members that carry JsonIgnoreInQcReportAttribute, including one found on an
        /// inherited declaration, a ShouldSerialize that returns false. Such members are left out
        /// of the QC report JSON but are still written by Newtonsoft.Json under other settings.
        /// </summary>
        private class JsonSerializeContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (member.GetCustomAttributes(typeof(JsonIgnoreInQcReportAttribute), true).Length != 0)
                {
                    property.ShouldSerialize = instance =>
                    {
                        return false;
                    };
                }
                return property;
            }
        }
        /// <summary>
        /// Marker attribute with no members; JsonSerializeContractResolver looks for it.
        /// </summary>
        public class JsonIgnoreInQcReportAttribute : System.Attribute
        {
        }
        /// <summary>
        /// XmlSerializer overrides for the report XML, built once. The first group removes the
        /// default value from loudness members so they are written even when they equal their
        /// declared default. The second group leaves two members out of the XML.
        /// </summary>
        private static XmlAttributeOverrides _QcReportXmlAttributeOverrides = null;
        private static XmlAttributeOverrides QcReportXmlAttributeOverrides
        {
            get
            {
                if (_QcReportXmlAttributeOverrides == null)
                {
                    var attrOverrides = new XmlAttributeOverrides();
                    {
                        {
                            // One XmlAttributes instance is shared by all default-removing
                            // overrides. An override replaces the member's own serialisation
                            // attributes, so XmlDefaultValue null removes the omission that a
                            // DefaultValue would cause.
                            var a = new XmlAttributes();
                            {
                                a.XmlDefaultValue = null;
                            }
                            attrOverrides.Add(typeof(AXPlayerWrapper.LoudnessProfile.Units), nameof(AXPlayerWrapper.LoudnessProfile.Units.loudness), a);
                            attrOverrides.Add(typeof(AXPlayerWrapper.LoudnessProfile.Units), nameof(AXPlayerWrapper.LoudnessProfile.Units.loudnessRange), a);
                            Type typ = typeof(AXPlayerWrapper.LoudnessProfile.Parameters);
                            // XmlSerializer writes only read-write properties, and only those with
                            // a DefaultValueAttribute need the override.
                            foreach (var pi in typ.GetProperties())
                            {
                                if (pi.CanRead && pi.CanWrite)
                                {
                                    if (pi.GetCustomAttributes(true).Any(attr => attr is System.ComponentModel.DefaultValueAttribute))
                                    {
                                        var n = pi.Name;
                                        attrOverrides.Add(typ, n, a);
                                    }
                                }
                            }
                        }
                        {
                            var a = new XmlAttributes();
                            {
                                a.XmlIgnore = true;
                            }
                            attrOverrides.Add(typeof(AssetMetadata.Audio), nameof(AssetMetadata.Audio.loudness_measurement_result), a);
                            attrOverrides.Add(typeof(CommonControls.Code.MainPlayer.Data.Annotation.DataDetection), nameof(CommonControls.Code.MainPlayer.Data.Annotation.DataDetection.dataDetectionTypes), a);
                        }
                    }
                    _QcReportXmlAttributeOverrides = attrOverrides;
                }
                return _QcReportXmlAttributeOverrides;
            }
        }

        /// <summary>
        /// Static path that generates one report for a project from a database, a user and a given
        /// config, without the live player. Thumbnails can be cleared first to make the output
        /// smaller.
        /// </summary>
        public static GenerateReportResult GenerateReportForProject(
            cPostGresDatabase db, int projectID, IrisUser loggedInUser, 
            QCReportConfig qcReportConfig, QCReportConfig.ReportEntry reportEntry, 
            bool excludeThumbnails = false
            )
        {
            GenerateReportResult brs = new GenerateReportResult();
            var r = GenerateReportData(db, projectID, loggedInUser);
            if( r == null )
            {
                return null;
            }
            if( r.Success == false)
            {
                brs.ErrorMsg = r.ErrorMsg;
                return brs;
            }
            if(r.Data == null)
            {
                brs.ErrorMsg = r.ErrorMsg;
                return brs;
            }
            brs.Data = r.Data;
            if(excludeThumbnails)
            {
                NullifyQCReportAnnotationThumbnails(brs.Data);
            }
            // The result of GenerateReportInternal replaces brs entirely and carries the same
            // Data.
            brs = GenerateReportInternal(new List<QCReportConfig.ReportEntry>() { reportEntry }, qcReportConfig, brs.Data);
            return brs;
        }

        /// <summary>
        /// Produces one ReportData per entry, in order. The JSON and XML are each serialised at
        /// most once per run and shared by all entries. Any exception stops the loop: Success stays
        /// false, ErrorMsg gets the message, and reports made before the failure stay in Reports.
        /// </summary>
        private static GenerateReportResult GenerateReportInternal(
            IEnumerable<QCReportConfig.ReportEntry> reportEntries, 
            QCReportConfig qcReportConfig, 
            IrisQcReport Data
            )
        {
            var brs = new GenerateReportResult();
            brs.Data = Data;
            try
            {
                string data_xml_string = null;
                string data_json_string = null;
                foreach (var re in reportEntries)
                {
                    string input_text = null;
                    if (re.IsIrisJSON)
                    {
                        if (data_json_string == null)
                        {
                            data_json_string = JsonConvert.SerializeObject(Data, Newtonsoft.Json.Formatting.Indented, QcReportJsonSerializerSettings);
                        }
                        input_text = data_json_string;
                    }
                    else
                    {
                        if (data_xml_string == null)
                        {
                            // The XML is built in two steps. The object is serialised with the
                            // overrides, and then its QCResult element is swapped for a version
                            // converted through JSON.
                            string prev_xmlstr = Data.GetSerializedXML(null, QcReportXmlAttributeOverrides);
                            {
                                // Data.QCResult goes to JSON and back to XML under a QCResult
                                // root, so that element's shape follows Newtonsoft.Json's
                                // conversion rules rather than XmlSerializer's. ImportNode is
                                // required because the node belongs to a different XmlDocument.
                                var converted_qcresult = JsonConvert.SerializeObject(Data.QCResult);
                                XmlDocument f_el = JsonConvert.DeserializeXmlNode(converted_qcresult, "QCResult");
                                if (f_el != null && f_el.ChildNodes.Count > 0)
                                {
                                    XmlNode f_node = f_el.ChildNodes[0];
                                    if (f_node != null)
                                    {
                                        XmlDocument p_xml = new XmlDocument();
                                        {
                                            p_xml.LoadXml(prev_xmlstr);
                                        }
                                        f_node = p_xml.ImportNode(f_node, true);
                                        XmlNode old_qcr = p_xml.DocumentElement.SelectSingleNode("QCResult");
                                        if (old_qcr == null)
                                        {
                                            // With no existing QCResult, the new node goes after
                                            // AssetPackageInfo. If AssetPackageInfo is also
                                            // missing, InsertAfter receives null and places the
                                            // node first under the root.
                                            p_xml.DocumentElement.InsertAfter(f_node, p_xml.DocumentElement.SelectSingleNode("AssetPackageInfo"));
                                        }
                                        else
                                        {
                                            p_xml.DocumentElement.ReplaceChild(f_node, old_qcr);
                                        }
                                        prev_xmlstr = p_xml.AsString();
                                    }
                                }
                            }
                            data_xml_string = prev_xmlstr;
                        }
                        // There are three cases. Raw XML entries use the XML as it is. An entry
                        // without a target runs its own XSLT once. An entry with a target runs the
                        // target's XSLT and then its own XSLT on that output.
                        if (re.IsIrisXML)
                        {
                            input_text = data_xml_string;
                        }
                        else
                        {
                            if (String.IsNullOrWhiteSpace(re.XSLT_TargetID))
                            {
                                input_text = XMLHelper.TransformByXSLT(data_xml_string, re.XSLT_Transform);
                            }
                            else
                            {
                                // A targeted entry is left out of Reports, with no error, when
                                // there is no config or its target ID matches no entry.
                                if (qcReportConfig == null)
                                {
                                    continue;
                                }
                                var target_re = qcReportConfig.ReportEntries.FirstOrDefault(tre => tre.ID == re.XSLT_TargetID);
                                if (target_re == null)
                                {
                                    continue;
                                }
                                string xslt1_output = XMLHelper.TransformByXSLT(data_xml_string, target_re.XSLT_Transform);
                                string xslt2_output = XMLHelper.TransformByXSLT(xslt1_output, re.XSLT_Transform);
                                input_text = xslt2_output;
                            }
                        }
                    }

                    var rd = new GenerateReportResult.ReportData()
                    {
                        ReportEntry = re,
                    };

                    // PDF entries treat the text produced so far as HTML. With a working
                    // directory, a fresh folder gets a copy of the config's working files and the
                    // HTML is written beside them, so relative references resolve. The folder is
                    // removed afterwards, even on failure.
                    if (re.IsPDF)
                    {
                        if(re.HasWorkingDirectory)
                        {
                            string WorkingDirPath = DirectoryHelper.GetUniqueDirectoryPath(WorkingTempDir);
                            try
                            {
                                DirectoryHelper.CreateDirectoryIfNotExist(WorkingDirPath);
                                DirectoryHelper.DirectoryCopy(Path.Combine(qcReportConfig.TempExtractedDir, re.WorkingDirectory), WorkingDirPath, true, true);
                                string HtmlFilePath = FileHelper.GetUniqueFilePath(WorkingDirPath) + ".html";
                                File.WriteAllText(HtmlFilePath, input_text);

                                rd.Binary = GeneratePDF_FromHtmlFile(HtmlFilePath, re.WkhtmltopdfArgs, qcReportConfig.TempExtractedDir);
                            }
                            catch (Exception ex)
                            {
                                // Any error in this branch, including a conversion failure,
                                // becomes this one message and ends up in ErrorMsg.
                                throw new Exception("Fail to generate PDF");
                            }
                            finally
                            {
                                if (Directory.Exists(WorkingDirPath))
                                {
                                    Directory.Delete(WorkingDirPath, true);
                                }
                            }
                        }
                        else
                        {
                            // Without a working directory the HTML is written to a temp file in
                            // WorkingTempDir. $(CurrentDirectoryPath) still expands to the
                            // config's extracted folder.
                            rd.Binary = GeneratePDF_FromHtmlString(input_text, re.WkhtmltopdfArgs, qcReportConfig.TempExtractedDir);
                        }
                    }
                    else
                    {
                        rd.Text = input_text;
                    }
                    brs.Reports.Add(rd);
                }
                brs.Success = true;
            }
            catch (Exception ex)
            {
                brs.ErrorMsg = ex.Message;
            }
            return brs;
        }
        /// <summary>
        /// Clears Thumbnail in place on both annotation lists and skips null items. Data with no
        /// AssetPackageInfo is left unchanged.
        /// </summary>
        public static void NullifyQCReportAnnotationThumbnails(IrisQcReport data)
        {
            if (data?.AssetPackageInfo == null)
            {
                return;
            }
            if (data.AssetPackageInfo.Annotations != null)
            {
                foreach (var m in data.AssetPackageInfo.Annotations)
                {
                    if (m == null) continue;
                    m.Thumbnail = null;
                }
            }
            if (data.AssetPackageInfo.AnnotationsWithSegmentData != null)
            {
                foreach (var m in data.AssetPackageInfo.AnnotationsWithSegmentData)
                {
                    if (m == null) continue;
                    m.Thumbnail = null;
                }
            }
        }
        /// <summary>
        /// Instance entry point. When Data is not given, it is collected from the live session. The
        /// current config, which its getter never leaves null, supplies XSLT targets and extracted
        /// folders. A null from data collection is returned as null.
        /// </summary>
        public GenerateReportResult GenerateReport(
            IEnumerable<QCReportConfig.ReportEntry> reportEntries,
            bool ignoreDataWhichIsNotReady = false, IrisQcReport Data = null, GenerateQCReport_CustomSettings customSettings = null
            )
        {
            var rs = new GenerateReportResult();
            if ( Data == null)
            {
                var r = GenerateReportData(ignoreDataWhichIsNotReady, customSettings);
                if (r == null)
                {
                    return null;
                }
                if (r.Success == false)
                {
                    rs.ErrorMsg = r.ErrorMsg;
                    return rs;
                }
                if (r.Data == null)
                {
                    rs.ErrorMsg = r.ErrorMsg;
                    return rs;
                }

                Data = r.Data;
            }
            rs.Data = Data;
            rs = GenerateReportInternal(reportEntries, currentQCReportConfig, Data);
            return rs;
        }

        /// <summary>
        /// The generate command only needs an opened project. AllDataIsReady is separate and
        /// decides whether the prompt window appears first.
        /// </summary>
        public bool CanGenerateReport { get { return apm.ProjectOpened; } }
        /// <summary>
        /// True when asset metadata exists and each optional analysis is either switched off or
        /// finished. Language detection counts as done when its state is IDLE or COMPLETED, or when
        /// the detection API is not installed. Loudness counts as done when no calculation is
        /// running and no measurement work is in any status other than Completed. An empty work
        /// list gives Any false, which equals false, so loudness is ready. A null list gives null,
        /// which does not equal false, so it is not ready.
        /// </summary>
        public bool AllDataIsReady
        {
            get
            {
                var xPlayerControl = AXPlayerController.Instance();
                var lmm = Singleton<AudioLoudnessManager.AudioLoudnessManager>.Instance;
                var fm = Singleton<CommonClass.Applications.FeaturesMgr>.Instance;
                bool langDetectReady = false;
                if(fm.IsEnable(CommonClass.Applications.FeaturesMgr.Feature.Language_Detection) && xPlayerControl.EnableLanguageDetect)
                {
                    if (xPlayerControl.languageDetectionState == AXPlayerWrapper.LanguageDetectionState.IDLE ||
                         xPlayerControl.languageDetectionState == AXPlayerWrapper.LanguageDetectionState.COMPLETED ||
                         xPlayerControl.languageDetectionAPIInstalledState?.State != LanguageDetectionManager.LanguageDetectionAPIInstalledState.StateCode.Installed)
                    {
                        langDetectReady = true;
                    }
                }
                else
                {
                    langDetectReady = true;
                }
                // External subtitle language detection has no feature switch here and must be
                // complete in every case.
                bool extLangDetectIsReady = xPlayerControl.isExternalSubtitlesLanguageDetectionAllCompleted;
                bool audioLoudnessIsReady = false;
                if(fm.IsEnable(CommonClass.Applications.FeaturesMgr.Feature.Audio_Loudness_Measurement) && xPlayerControl.enableAudioTrackLoudnessMeasurement)
                {
                    if (!xPlayerControl.assetAudioTrackLoudnessCalculating)
                    {
                        if (lmm.assetAudioTrackLoudnessMeasurementWorks?.Any(lm => lm.State?.Status != LoudnessMeasurementWorkStatus.Completed) == false)
                        {
                            audioLoudnessIsReady = true;
                        }
                    }
                }
                else
                {
                    audioLoudnessIsReady = true;
                }
                if ((xPlayerControl.assetMetadata != null) && audioLoudnessIsReady && langDetectReady && extLangDetectIsReady)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// When data is not ready, or custom settings are requested, a prompt window opens first
        /// and generation starts only from its callbacks. The second callback generates while
        /// ignoring data that is not ready. Settings from the prompt are passed only when
        /// withCustomSettings is true. Otherwise generation starts at once.
        /// </summary>
        public void GenerateReportAndPromptSaveDialog(QCReportConfig.ReportEntry reportEntry, Window owner = null, bool withCustomSettings = false)
        {
            if (apm.projectManager.currentProject == null)
            {
                return;
            }
            bool DataIsReady = AllDataIsReady;
            if (DataIsReady == false || withCustomSettings == true)
            {
                var xPlayerControl = AXPlayerController.Instance();
                if (owner == null)
                {
                    owner = xPlayerControl.mainWindowAsOwner;
                }
                var win = new GenerateQcReport_Prompt(withCustomSettings)
                {
                    Owner = owner,
                    apm = apm,
                    Callback_Generate = (customSettings) => {
                        GenerateReport_Internal_Async(reportEntry, owner, false, (withCustomSettings ? customSettings : null));
                    },
                    Callback_GenerateWithoutLoudness = (customSettings) => {
                        GenerateReport_Internal_Async(reportEntry, owner, true, (withCustomSettings ? customSettings : null));
                    },
                };
                win.ShowDialog();
                return;
            }
            GenerateReport_Internal_Async(reportEntry, owner, false, null);
        }
        public void GenerateReportWithCustomSettingsAndPromptSaveDialog(QCReportConfig.ReportEntry reportEntry, Window owner = null)
        {
        }
        /// <summary>
        /// In GUI mode a modal notice window is shown, and the work starts from its Loaded event on
        /// a pool thread. The finally block closes the window through the dispatcher, which ends
        /// ShowDialog whether generation succeeded or threw. Without GUI mode the work just runs on
        /// a pool thread.
        /// </summary>
        private async Task GenerateReport_Internal_Async(QCReportConfig.ReportEntry reportEntry, Window owner = null, bool ignoreDataWhichIsNotReady = false, GenerateQCReport_CustomSettings customSettings = null)
        {
            var xPlayerControl = AXPlayerController.Instance();
            var GUIMode = xPlayerControl.isGUIMode();
            
            RWindow win = null;
            if (GUIMode)
            {
                var waiting_win = new GenerateQcReport_GeneratingNotice();
                win = RWindow.WindowWrapperForDialog(waiting_win, xPlayerControl.mainWindowAsOwner);
                win.SizeToContent = SizeToContent.WidthAndHeight;
                win.Title = string.Format(CommonControls.resources.Strings.GenerateQcReport_Prompt_Title);
                {
                    win.CanMaximize = false;
                    win.CanMinimize = false;
                    win.Loaded += async(sender, e) =>
                    {
                        await Task.Run(() =>
                        {
                            try
                            {
                                GenerateReport_Internal(reportEntry, owner, ignoreDataWhichIsNotReady, customSettings);
                            }
                            catch (Exception ex)
                            {
                            }
                            finally
                            {
                                try
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        if (win != null)
                                        {
                                            win.Close();
                                        }
                                    });
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        });
                    };
                }
                win.ShowDialog();
            }
            else
            {
                await Task.Run(() =>
                {
                    GenerateReport_Internal(reportEntry, owner, ignoreDataWhichIsNotReady, customSettings);
                });
            }
        }
        /// <summary>
        /// Runs off the UI thread: it generates the report, then uses Dispatcher.Invoke for each
        /// dialog and message box. The output is either one file chosen through a save dialog or,
        /// for entries with OutputWithCopiedDirectory, a new folder holding a copy of the config's
        /// directory plus the report file.
        /// </summary>
        private void GenerateReport_Internal(QCReportConfig.ReportEntry reportEntry, Window owner = null, bool ignoreDataWhichIsNotReady = false, GenerateQCReport_CustomSettings customSettings = null)
        {
            var xPlayerControl = AXPlayerController.Instance();
            if (owner == null)
            {
                owner = xPlayerControl.mainWindowAsOwner;
            }
            // Read before generation. The folder-output step later takes its source folder from
            // this config's TempExtractedDir.
            var tempProcessDir = currentQCReportConfig;
            var rs = GenerateReport(reportEntry, ignoreDataWhichIsNotReady, null, customSettings);
            if (rs.Success)
            {
                if(reportEntry.IsOutputWithCopiedDirectory == false)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var dialog = new Microsoft.Win32.SaveFileDialog();
                        // The default file name is the macro-expanded ReportDefaultFileName plus
                        // the extension, for example "QC Report - Ep01" plus ".pdf". The filter
                        // lists only this entry's extension.
                        dialog.FileName = ProcessMacros(reportEntry.ReportDefaultFileName, rs.Data) + reportEntry.Extension;
                        dialog.DefaultExt = reportEntry.Extension;
                        dialog.SetFilters(new List<IXVELIO.DataTypeHandle.FileDialogExtensions.FD_Filter>()
                                    {
                                        new IXVELIO.DataTypeHandle.FileDialogExtensions.FD_Filter()
                                        {
                                            exts = new List<string> (){ reportEntry.Extension },
                                            description = reportEntry.ReportName,
                                            isDefault = true,
                                        },
                                    });
                        bool? dialogResult = CommonControls.Code.MainPlayer.DataTypeHandle.CommonDialogExtensions.ShowDialogWithoutException(dialog, owner);
                        if (dialogResult == true)
                        {
                            string savedFilePath = dialog.FileName;
                            try
                            {
                                // The produced report is found by reference to the entry that was
                                // passed in. Binary output is written when present; otherwise the
                                // text is written.
                                var r = rs.Reports.FirstOrDefault(rd => rd.ReportEntry == reportEntry);

                                if (r.Binary != null)
                                {
                                    File.WriteAllBytes(savedFilePath, r.Binary);
                                }
                                else
                                {
                                    File.WriteAllText(savedFilePath, r.Text);
                                }
                            }
                            catch (Exception ex)
                            {
                                if (AXPlayerController.Instance().isGUIMode())
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        MessageBox.Show(owner, ex.Message, CommonControls.resources.Strings.QCReport_AssetPackage_ExportFail_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                                    });
                                }
                            }
                        }
                    });
                    return;
                }
                // For folder output the user picks a parent folder. A cancelled picker leaves
                // selectedPath null and nothing is written.
                string selectedPath = null;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var dialog2 = new CommonOpenFileDialog()
                    {
                        IsFolderPicker = true,
                    };
                    if (dialog2.ShowDialog() == CommonFileDialogResult.Ok)
                    {
                        selectedPath = dialog2.FileName;
                    }
                });
                if (selectedPath != null)
                {
                    try
                    {
                        var owcd = reportEntry.OutputWithCopiedDirectory;
                        // The folder name is macro-expanded and made unique inside the chosen
                        // parent through GetNextUniquePath. The config's TargetDirectoryToCopy is
                        // then copied into it, and the report is written inside under
                        // OutputReportDefaultFileName plus the extension.
                        string dirName = ProcessMacros(owcd.OutputDirectoryDefaultName, rs.Data);
                        string dirPath = Path.Combine(selectedPath, dirName);
                        dirPath = DirectoryHelper.GetNextUniquePath(dirPath);
                        DirectoryHelper.CreateDirectoryIfNotExist(dirPath);
                        DirectoryHelper.DirectoryCopy(Path.Combine(tempProcessDir.TempExtractedDir, owcd.TargetDirectoryToCopy), dirPath, true, true);
                        var r = rs.Reports.FirstOrDefault(rd => rd.ReportEntry == reportEntry);

                        string fileName = ProcessMacros(owcd.OutputReportDefaultFileName, rs.Data) + reportEntry.Extension;
                        string savedFilePath = Path.Combine(dirPath, fileName);
                        if (r.Binary != null)
                        {
                            File.WriteAllBytes(savedFilePath, r.Binary);
                        }
                        else
                        {
                            File.WriteAllText(savedFilePath, r.Text);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (AXPlayerController.Instance().isGUIMode())
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                MessageBox.Show(owner, ex.Message, CommonControls.resources.Strings.QCReport_AssetPackage_ExportFail_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                            });
                        }
                    }
                }
            }
            else
            {
                // Generation errors are shown only in GUI mode; outside it nothing is displayed.
                if (AXPlayerController.Instance().isGUIMode())
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show(owner, rs.ErrorMsg, CommonControls.resources.Strings.QCReport_AssetPackage_ExportFail_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    });
                }
            }
        }
        #endregion

        /// <summary>
        /// Mirrors config.json. ReportEntries and IsBuiltIn can come from the file. Members marked
        /// JsonIgnore are filled in by the loaders: TempExtractedDir from the extracted folder, and
        /// QCReport_Data and LastUpdatedAt from the server record.
        /// </summary>
        public class QCReportConfig : ObjectWithApplyDefaultValue
        {
            List<ReportEntry> _ReportEntries;
            public List<ReportEntry> ReportEntries
            {
                get => _ReportEntries;
                set
                {
                    if (Object.Equals(_ReportEntries, value))
                        return;
                    _ReportEntries = value;
                    OnPropertyChanged(nameof(ReportEntries));
                }
            }
            DateTime? _LastUpdatedAt;
            [JsonIgnore]
            public DateTime? LastUpdatedAt
            {
                get => _LastUpdatedAt;
                set
                {
                    if (Nullable.Equals(_LastUpdatedAt, value))
                        return;
                    _LastUpdatedAt = value;
                    OnPropertyChanged(nameof(LastUpdatedAt));
                }
            }
            string _TempExtractedDir;
            [JsonIgnore]
            public string TempExtractedDir
            {
                get => _TempExtractedDir;
                set
                {
                    if (String.Equals(_TempExtractedDir, value, StringComparison.Ordinal))
                        return;
                    _TempExtractedDir = value;
                    OnPropertyChanged(nameof(TempExtractedDir));
                }
            }
            IrisDB.cPostGresDatabase.QCReport_Data _QCReport_Data;
            [JsonIgnore]
            public IrisDB.cPostGresDatabase.QCReport_Data QCReport_Data
            {
                get => _QCReport_Data;
                set
                {
                    if (Object.Equals(_QCReport_Data, value))
                        return;
                    _QCReport_Data = value;
                    OnPropertyChanged(nameof(QCReport_Data));
                }
            }
            bool _IsBuiltIn;
            /// <summary>
            /// Set on configs built from the embedded zip. QCReport_Data_To_CurrentQCReportConfig
            /// uses it to ignore default server records.
            /// </summary>
            public bool IsBuiltIn
            {
                get => _IsBuiltIn;
                set
                {
                    if (_IsBuiltIn == value)
                        return;
                    _IsBuiltIn = value;
                    OnPropertyChanged(nameof(IsBuiltIn));
                }
            }
            /// <summary>
            /// Starts with an empty list, so a config.json without ReportEntries still gives a
            /// list.
            /// </summary>
            public QCReportConfig()
            {
                ReportEntries = new List<ReportEntry>();
            }
            /// <summary>
            /// One selectable report, whose kind follows from its flags. IsIrisXML and IsIrisJSON
            /// mark the raw data entries. XSLT_FilePath, compiled into XSLT_Transform during the
            /// load, turns the XML into text. XSLT_TargetID runs another entry's XSLT first, and
            /// IsPDF converts the resulting text, read as HTML, into PDF.
            /// </summary>
            public class ReportEntry : ObjectWithApplyDefaultValue
            {
                string _ID;
                /// <summary>
                /// Matched by other entries' XSLT_TargetID using ordinal comparison.
                /// </summary>
                public string ID
                {
                    get => _ID;
                    set
                    {
                        if (String.Equals(_ID, value, StringComparison.Ordinal))
                            return;
                        _ID = value;
                        OnPropertyChanged(nameof(ID));
                    }
                }
                string _XSLT_FilePath;
                public string XSLT_FilePath
                {
                    get => _XSLT_FilePath;
                    set
                    {
                        if (String.Equals(_XSLT_FilePath, value, StringComparison.Ordinal))
                            return;
                        _XSLT_FilePath = value;
                        OnPropertyChanged(nameof(XSLT_FilePath));
                    }
                }
                string _XSLT_TargetID;
                public string XSLT_TargetID
                {
                    get => _XSLT_TargetID;
                    set
                    {
                        if (String.Equals(_XSLT_TargetID, value, StringComparison.Ordinal))
                            return;
                        _XSLT_TargetID = value;
                        OnPropertyChanged(nameof(XSLT_TargetID));
                    }
                }
                string _ReportName;
                [DefaultValue("QC Report")]
                public string ReportName
                {
                    get => _ReportName;
                    set
                    {
                        if (String.Equals(_ReportName, value, StringComparison.Ordinal))
                            return;
                        _ReportName = value;
                        OnPropertyChanged(nameof(ReportName));
                    }
                }
                string _Extension;
                public string Extension
                {
                    get => _Extension;
                    set
                    {
                        if (String.Equals(_Extension, value, StringComparison.Ordinal))
                            return;
                        _Extension = value;
                        OnPropertyChanged(nameof(Extension));
                    }
                }
                bool _IsPDF;
                public bool IsPDF
                {
                    get => _IsPDF;
                    set
                    {
                        if (_IsPDF == value)
                            return;
                        _IsPDF = value;
                        OnPropertyChanged(nameof(IsPDF));
                    }
                }
                string _WkhtmltopdfArgs;
                /// <summary>
                /// The default argument string uses three of the four PDF macros and quotes each
                /// path, so paths with spaces stay single arguments.
                /// </summary>
                [DefaultValue("--dpi 1000 --image-dpi 1000 --image-quality 100 --zoom 1.25 -T 10 -B 12 -L 10 -R 10 \"$(HtmlFilePath)\" --footer-spacing 2 --footer-html \"$(DefaultFooterHtmlFilePath)\" \"$(OutputFilePath)\"")]
                public string WkhtmltopdfArgs
                {
                    get => _WkhtmltopdfArgs;
                    set
                    {
                        if (String.Equals(_WkhtmltopdfArgs, value, StringComparison.Ordinal))
                            return;
                        _WkhtmltopdfArgs = value;
                        OnPropertyChanged(nameof(WkhtmltopdfArgs));
                    }
                }
                string _WorkingDirectory;
                public string WorkingDirectory
                {
                    get => _WorkingDirectory;
                    set
                    {
                        if (String.Equals(_WorkingDirectory, value, StringComparison.Ordinal))
                            return;
                        _WorkingDirectory = value;
                        // HasWorkingDirectory is derived from this value, so its change is
                        // announced as well.
                        OnPropertyChanged(nameof(HasWorkingDirectory));
                        OnPropertyChanged(nameof(WorkingDirectory));
                    }
                }
                string _ReportDefaultFileName;
                [DefaultValue("QC Report - $(PackageName)")]
                public string ReportDefaultFileName
                {
                    get => _ReportDefaultFileName;
                    set
                    {
                        if (String.Equals(_ReportDefaultFileName, value, StringComparison.Ordinal))
                            return;
                        _ReportDefaultFileName = value;
                        OnPropertyChanged(nameof(ReportDefaultFileName));
                    }
                }
                OutputWithCopiedDirectoryConfig _OutputWithCopiedDirectory;
                public OutputWithCopiedDirectoryConfig OutputWithCopiedDirectory
                {
                    get => _OutputWithCopiedDirectory;
                    set
                    {
                        if (Object.Equals(_OutputWithCopiedDirectory, value))
                            return;
                        _OutputWithCopiedDirectory = value;
                        // IsOutputWithCopiedDirectory is derived from this value, so its change is
                        // announced as well.
                        OnPropertyChanged(nameof(IsOutputWithCopiedDirectory));
                        OnPropertyChanged(nameof(OutputWithCopiedDirectory));
                    }
                }
                [JsonIgnore]
                public bool HasWorkingDirectory
                {
                    get { return !WorkingDirectory.IsNullOrEmpty(true); }
                }
                [JsonIgnore]
                public bool IsOutputWithCopiedDirectory
                {
                    get { return OutputWithCopiedDirectory != null; }
                }
                bool _IsIrisXML;
                [JsonIgnore]
                public bool IsIrisXML
                {
                    get => _IsIrisXML;
                    set
                    {
                        if (_IsIrisXML == value)
                            return;
                        _IsIrisXML = value;
                        OnPropertyChanged(nameof(IsIrisXML));
                    }
                }
                /// <summary>
                /// IsIrisXML and IsIrisJSON are marked JsonIgnore, so config.json cannot set them.
                /// Only the two entries built in DefaultQCReportEntryList carry them.
                /// </summary>
                bool _IsIrisJSON;
                [JsonIgnore]
                public bool IsIrisJSON
                {
                    get => _IsIrisJSON;
                    set
                    {
                        if (_IsIrisJSON == value)
                            return;
                        _IsIrisJSON = value;
                        OnPropertyChanged(nameof(IsIrisJSON));
                    }
                }
                XslCompiledTransform _XSLT_Transform;
                [JsonIgnore]
                public XslCompiledTransform XSLT_Transform
                {
                    get => _XSLT_Transform;
                    set
                    {
                        if (Object.Equals(_XSLT_Transform, value))
                            return;
                        _XSLT_Transform = value;
                        OnPropertyChanged(nameof(XSLT_Transform));
                    }
                }
                /// <summary>
                /// Generated fresh for each instance and not read from JSON, so two loads of the
                /// same entry get different values.
                /// </summary>
                [JsonIgnore]
                public string uuid = Guid.NewGuid().ToString();

                /// <summary>
                /// Settings for output as a folder. TargetDirectoryToCopy is relative to the config
                /// folder, and both names may use $(PackageName).
                /// </summary>
                public class OutputWithCopiedDirectoryConfig : ObjectWithApplyDefaultValue
                {
                    string _TargetDirectoryToCopy;
                    public string TargetDirectoryToCopy
                    {
                        get => _TargetDirectoryToCopy;
                        set
                        {
                            if (String.Equals(_TargetDirectoryToCopy, value, StringComparison.Ordinal))
                                return;
                            _TargetDirectoryToCopy = value;
                            OnPropertyChanged(nameof(TargetDirectoryToCopy));
                        }
                    }
                    string _OutputDirectoryDefaultName;
                    [DefaultValue("QC Report - $(PackageName)")]
                    public string OutputDirectoryDefaultName
                    {
                        get => _OutputDirectoryDefaultName;
                        set
                        {
                            if (String.Equals(_OutputDirectoryDefaultName, value, StringComparison.Ordinal))
                                return;
                            _OutputDirectoryDefaultName = value;
                            OnPropertyChanged(nameof(OutputDirectoryDefaultName));
                        }
                    }
                    string _OutputReportDefaultFileName;
                    [DefaultValue("Report")]
                    public string OutputReportDefaultFileName
                    {
                        get => _OutputReportDefaultFileName;
                        set
                        {
                            if (String.Equals(_OutputReportDefaultFileName, value, StringComparison.Ordinal))
                                return;
                            _OutputReportDefaultFileName = value;
                            OnPropertyChanged(nameof(OutputReportDefaultFileName));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overrides chosen in the prompt window and passed to QCReportDataHelper.Prepare.
        /// </summary>
        public class GenerateQCReport_CustomSettings : ObjectWithApplyDefaultValue
        {
            double _FrameRate;
            public double FrameRate
            {
                get => _FrameRate;
                set
                {
                    // The equality test uses the incoming raw value, while the stored value is the
                    // result of GetAccurateVideoFrameRate.
                    if (_FrameRate == value)
                        return;
                    double new_value = value.GetAccurateVideoFrameRate();
                    _FrameRate = new_value;
                    OnPropertyChanged(nameof(FrameRate));
                }
            }
            bool _IsDropFrame;
            public bool IsDropFrame
            {
                get => _IsDropFrame;
                set
                {
                    if (_IsDropFrame == value)
                        return;
                    _IsDropFrame = value;
                    OnPropertyChanged(nameof(IsDropFrame));
                }
            }
        }

        /// <summary>
        /// success is true only for a SUCCESS API status. qcReportData can still be null when the
        /// response carries no data.
        /// </summary>
        public class GetQCReportConfig_ForIris_Result
        {
            public bool success;
            public CommonControls.Code.API.Controllers.QcReportConfigsController.GetQcReportConfigs_APIResult rawResponse;
            public IrisDB.cPostGresDatabase.QCReport_Data qcReportData;
        }
    }
}
