/*
 * Runs the bundled Photon Java analyzer over IMF package folders and turns its log output into an
 * observable result tree for data binding. Validate takes a ValidateFiles set and starts one java
 * process per package folder through ProcessHelper on a BackgroundWorker. It polls that worker
 * from the calling thread so a CancellationToken can kill the process. Each log line matched by
 * one of two patterns becomes a Result.Error and is counted into that folder's
 * ValidateEntry.Summary; the entries are gathered into a Result whose summary property totals them
 * on every read. Paths supplies the classpath and the java.exe location, and JavaExeDetected
 * checks that the executable exists.
 */
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using IXVELIO.Serialization.JsonNet;
using IXVELIO.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;

namespace CommonControls.Code.IMF
{
    //validator by photon IMP
    public class PhotonValidator
    {

        /// <summary>
        /// Locations derived from the configured application directory; BASE_DIR is both the
        /// classpath root for the analyzer jars and the home of the bundled JRE.
        /// </summary>
        public class Paths
        {
            /// <summary>
            /// Static fields are computed once at type initialization, so a later change to the
            /// configured application directory does not move BASE_DIR.
            /// </summary>
            public static string BASE_DIR = Path.Combine(CommonControls.Code.MainPlayer.ApplicationSettings.Config.Paths.ApplicationDirectory, "PhotonIMFValidator");
            public static string PHOTON = Path.Combine(BASE_DIR, "*");

            private static string _JAVA = null;
            /// <summary>
            /// Built lazily on first read and cached in _JAVA; it points at the JRE inside
            /// BASE_DIR, not at any java found on the system PATH.
            /// </summary>
            public static string JAVA
            {
                get
                {
                    if (_JAVA == null)
                    {
                        _JAVA = Path.Combine(BASE_DIR, "jre/bin/java.exe");
                    }
                    return _JAVA;
                }
            }
        }

        /// <summary>
        /// Checked on every read, so it reflects the executable being added or removed after
        /// startup.
        /// </summary>
        public static bool JavaExeDetected
        {
            get
            {
                string pathJava = Paths.JAVA;
                if (pathJava.IsNullOrEmpty(true))
                {
                    return false;
                }
                else
                {
                    return File.Exists(pathJava);
                }
            }
        }

        /// <summary>
        /// Root of a validation run: one ValidateEntry per package folder, a return code, error
        /// messages and a computed total. Each setter returns early when the value is unchanged, so
        /// bindings only see real changes.
        /// </summary>
        public class Result : INotifyPropertyChanged
        {
            /// <summary>
            /// A JSON integer maps onto these values in Deserialize; Validate itself only ever sets
            /// SUCCESS.
            /// </summary>
            public enum ReturnCode
            {
                SUCCESS = 0,
                INVALID_ARGUMENTS = 1,
                FAIL = 3
            }

            /// <summary>
            /// Totals across all entries, produced fresh by Result.summary on each read; it is a
            /// snapshot, so editing its counts does not touch the entries.
            /// </summary>
            public class TotalSummary : INotifyPropertyChanged
            {
                private int _errorCount;
                public int errorCount
                {
                    get { return _errorCount; }
                    set
                    {
                        if (_errorCount == value)
                            return;
                        _errorCount = value;
                        // hasErrorOrWarning is derived from both counts, so a change to either
                        // must also make bindings re-read it.
                        OnPropertyChanged("hasErrorOrWarning");
                        OnPropertyChanged("errorCount");
                    }
                }

                private int _warningCount;
                public int warningCount
                {
                    get { return _warningCount; }
                    set
                    {
                        if (_warningCount == value)
                            return;
                        _warningCount = value;
                        OnPropertyChanged("hasErrorOrWarning");
                        OnPropertyChanged("warningCount");
                    }
                }

                public bool hasErrorOrWarning
                {
                    get
                    {
                        // With errorCount 0 and warningCount 2 this is true; only both counts at
                        // zero give false.
                        return errorCount > 0 || warningCount > 0;
                    }
                }

                #region INotifyPropertyChanged Members

                /// <summary>
                /// The field: target applies NonSerialized to the compiler-generated delegate field
                /// behind the event, keeping subscribers out of binary serialization.
                /// </summary>
                [field: NonSerializedAttribute()]
                public event PropertyChangedEventHandler PropertyChanged;

                /// <summary>
                /// Raises PropertyChanged synchronously on the caller's thread and does nothing
                /// when no handler is subscribed.
                /// </summary>
                public virtual void OnPropertyChanged(string propertyName)
                {
                    if (PropertyChanged != null)
                        PropertyChanged(
                            this,
                            new PropertyChangedEventArgs(propertyName));
                }

                #endregion
            }

            private ReturnCode _returnCode;
            public ReturnCode returnCode
            {
                get
                {
                    return _returnCode;
                }
                set
                {
                    if (_returnCode == value)
                        return;
                    _returnCode = value;
                    OnPropertyChanged("returnCode");
                }
            }

            /// <summary>
            /// Outcome for one package folder. Validate creates it as PROCESS_FAIL and only moves
            /// it to PASSED or NOT_PASSED after at least one log line matched.
            /// </summary>
            public class ValidateEntry : INotifyPropertyChanged
            {
                /// <summary>
                /// PROCESS_FAIL also covers a run whose output was empty or matched neither log
                /// pattern.
                /// </summary>
                public enum ValidateResult
                {
                    PASSED,
                    NOT_PASSED,
                    FILE_NOT_EXIST,
                    PROCESS_FAIL
                }

                /// <summary>
                /// Plain counters without change notification; Validate increments them in place
                /// while parsing, so bindings see the totals through Result.summary rather than
                /// through this object.
                /// </summary>
                public class Summary
                {
                    public int errorCount = 0;
                    public int warningCount = 0;
                }

                private string _filePath;
                public string filePath
                {
                    get
                    {
                        return _filePath;
                    }
                    set
                    {
                        // Ordinal comparison: paths that differ only in letter case still count as
                        // a change and notify.
                        if (string.Equals(_filePath, value, StringComparison.Ordinal))
                            return;
                        _filePath = value;
                        OnPropertyChanged("filePath");
                    }
                }

                private ValidateResult _result;
                public ValidateResult result
                {
                    get
                    {
                        return _result;
                    }
                    set
                    {
                        if (_result == value)
                            return;
                        _result = value;
                        OnPropertyChanged("result");
                    }
                }

                private Summary _summary;
                public Summary summary
                {
                    get
                    {
                        return _summary;
                    }
                    set
                    {
                        // Summary does not override Equals, so this compares references: assigning
                        // a different instance always notifies, while mutating the current one
                        // never does.
                        if (object.Equals(_summary, value))
                            return;
                        _summary = value;
                        OnPropertyChanged("summary");
                    }
                }

                private List<Error> _errors;
                public List<Error> errors
                {
                    get
                    {
                        return _errors;
                    }
                    set
                    {
                        // Only replacing the list notifies; Add and Remove on the same list raise
                        // nothing because List<T> has no change events.
                        if (object.Equals(_errors, value))
                            return;
                        _errors = value;
                        OnPropertyChanged("errors");
                    }
                }

                #region INotifyPropertyChanged Members

                [field: NonSerializedAttribute()]
                public event PropertyChangedEventHandler PropertyChanged;

                public virtual void OnPropertyChanged(string propertyName)
                {
                    if (PropertyChanged != null)
                        PropertyChanged(
                            this,
                            new PropertyChangedEventArgs(propertyName));
                }
                #endregion
            }

            private List<ValidateEntry> _entries;
            public List<ValidateEntry> entries
            {
                get
                {
                    return _entries;
                }
                set
                {
                    if (object.Equals(_entries, value))
                        return;
                    _entries = value;
                    // summary is computed from entries, so replacing the list also tells bindings
                    // to re-read the totals.
                    OnPropertyChanged("summary");
                    OnPropertyChanged("entries");
                }
            }

            private List<string> _errMsgs;
            public List<string> errMsgs
            {
                get
                {
                    return _errMsgs;
                }
                set
                {
                    if (object.Equals(_errMsgs, value))
                        return;
                    _errMsgs = value;
                    OnPropertyChanged("errMsgs");
                }
            }

            /// <summary>
            /// Shared by every Deserialize call and built once from JsonSerializerHelper when
            /// Result is first used.
            /// </summary>
            public static JsonSerializerSettings jsonSerializerSettings = JsonSerializerHelper.GetJsonSerializerSettingsWithErrorIgnored();

            /// <summary>
            /// Maps JSON onto the public properties of Result and its nested types. summary has no
            /// setter, so JSON cannot replace it; each read still builds the total from entries.
            /// </summary>
            public static Result Deserialize(string json)
            {
                Result result;
                result = Newtonsoft.Json.JsonConvert.DeserializeObject<Result>(json, jsonSerializerSettings);
                return result;
            }
            /// <summary>
            /// One parsed analyzer log line. Validate fills errorCode and errorLevel with the same
            /// captured level text, e.g. ERROR, WARN or any other level the pattern found.
            /// </summary>
            public class Error : INotifyPropertyChanged
            {
                private string _errorCode;
                public string errorCode
                {
                    get
                    {
                        return _errorCode;
                    }
                    set
                    {
                        if (string.Equals(_errorCode, value, StringComparison.Ordinal))
                            return;
                        _errorCode = value;
                        OnPropertyChanged("errorCode");
                    }
                }

                private string _errorLevel;
                public string errorLevel
                {
                    get
                    {
                        return _errorLevel;
                    }
                    set
                    {
                        if (string.Equals(_errorLevel, value, StringComparison.Ordinal))
                            return;
                        _errorLevel = value;
                        OnPropertyChanged("errorLevel");
                    }
                }

                private string _errorDescription;
                public string errorDescription
                {
                    get
                    {
                        return _errorDescription;
                    }
                    set
                    {
                        if (string.Equals(_errorDescription, value, StringComparison.Ordinal))
                            return;
                        _errorDescription = value;
                        OnPropertyChanged("errorDescription");
                    }
                }
                #region INotifyPropertyChanged Members

                [field: NonSerializedAttribute()]
                public event PropertyChangedEventHandler PropertyChanged;

                public virtual void OnPropertyChanged(string propertyName)
                {
                    if (PropertyChanged != null)
                        PropertyChanged(
                            this,
                            new PropertyChangedEventArgs(propertyName));
                }

                #endregion
            }

            /// <summary>
            /// Recomputed on every get by summing each entry's Summary; a null or empty entries
            /// list, or an entry with a null summary, adds zero. Example: entries with 2 errors/1
            /// warning and 0 errors/3 warnings give errorCount 2 and warningCount 4. Each get
            /// returns a new TotalSummary, so a subscriber to one instance never sees later
            /// changes.
            /// </summary>
            public TotalSummary summary
            {
                get
                {
                    TotalSummary totalSummary = new TotalSummary();

                    int errorCount = 0;
                    int warningCount = 0;
                    if (!EnumerableExtensions.IsNullOrEmpty(entries))
                    {
                        foreach (ValidateEntry entry in entries)
                        {
                            if (entry.summary != null)
                            {
                                errorCount += entry.summary.errorCount;
                                warningCount += entry.summary.warningCount;
                            }
                        }
                    }
                    totalSummary.errorCount = errorCount;
                    totalSummary.warningCount = warningCount;
                    return totalSummary;
                }
            }

            #region INotifyPropertyChanged Members

            [field: NonSerializedAttribute()]
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(
                        this,
                        new PropertyChangedEventArgs(propertyName));
            }
            #endregion
        }

        /// <summary>
        /// Input for Validate. hasFile is true when any one of the four sequences has an item, yet
        /// Validate also requires packageFolders itself to be non-empty.
        /// </summary>
        public class ValidateFiles
        {
            //ignore asset map and package list, because still has a chance to get PHOTON to parse for folder directly
            public IEnumerable<string> packageFolders { get; set; }
            public IEnumerable<string> assetMap { get; set; }
            public IEnumerable<string> pkl { get; set; }
            public IEnumerable<string> cpl { get; set; }

            public bool hasFile
            {
                get
                {
                    return EnumerableExtensions.IsNullOrEmpty(packageFolders) == false || EnumerableExtensions.IsNullOrEmpty(assetMap) == false || EnumerableExtensions.IsNullOrEmpty(pkl) == false || EnumerableExtensions.IsNullOrEmpty(cpl) == false;
                }
            }
        }

        /// <summary>
        /// Returns null when files is null, holds no paths or has no package folders, and also when
        /// cancellation is seen. Otherwise it returns a SUCCESS Result with one entry per folder in
        /// input order, even if every entry failed. Folders are processed one after another, and
        /// the calling thread is blocked until all are done.
        /// </summary>
        public static Result Validate(ValidateFiles files, CancellationToken cancelToken)
        {
            if (files == null)
            {
                return null;
            }
            if (!files.hasFile)
            {
                return null;
            }
            if (EnumerableExtensions.IsNullOrEmpty(files.packageFolders))
            {
                return null;
            }

            var entries = new List<Result.ValidateEntry>();

            // Older log format: a timestamp, the level in brackets, a bracketed source, then a
            // colon and the text. It is only used when the newer pattern matches nothing in the
            // output.
            var regexOld = new System.Text.RegularExpressions.Regex(@"[0-9]{1,2} [A-Za-z]{3} [0-9]{4} [0-9]{2}:[0-9]{2}:[0-9]{2},[0-9]{3} \[(?<level>[A-Za-z\s].+?)\] \[.+?\]: (?<description>.+)");
            // Newer format. For "[main] ERROR a.b.C - Missing track" the lazy level group stops
            // before the first space that is followed by a non-space token and " - ", giving level
            // "ERROR" and description "Missing track". Because . stops at line ends and
            // description takes the rest of the line, each output line yields at most one match.
            var regex = new System.Text.RegularExpressions.Regex(@"\[main\] (?<level>[A-Za-z\s].+?) [^\s]{1,} - (?<description>.+)");
            foreach (var file in files.packageFolders)
            {

                // Starts as PROCESS_FAIL with empty collections, so any run that never reaches the
                // result assignments below is reported as a failed entry rather than a missing
                // one.
                var entry = new Result.ValidateEntry()
                {
                    filePath = file,
                    result = Result.ValidateEntry.ValidateResult.PROCESS_FAIL,
                    errors = new List<Result.Error>(),
                    summary = new Result.ValidateEntry.Summary()
                };

                // The folder path is wrapped in quotes so a path with spaces reaches the analyzer
                // as a single argument.
                var fargs = string.Format(@"-cp ""{0}"" com.netflix.imflibrary.app.IMPAnalyzer ""{1}"" ", Paths.PHOTON, file);

                try
                {
                    // Set from ProcessHelper's callback on the worker thread so the polling loop
                    // below can kill the running java process on cancellation.
                    Process p = null;
                    // Running the process on a worker lets this thread check the CancellationToken
                    // every 10 ms instead of blocking for the whole run.
                    var bw = new BackgroundWorker();
                    bw.WorkerSupportsCancellation = true;

                    bw.DoWork += (processBW_sender, processBW_e) =>
                    {
                        //wait for 20 seconds maximum
                        var result = ProcessHelper.RunProcess(Paths.JAVA, fargs, null, false, 20000, true, true, (process) => p = process);

                        // Prefers standard output and falls back to standard error when output is
                        // empty, so a run that logs only to stderr is still parsed.
                        string msg = result.output;
                        if (msg.IsNullOrEmpty(false))
                        {
                            msg = result.error;
                        }
                        if (msg != null)
                        {
                            msg = msg.Trim();
                        }

                        if (!msg.IsNullOrEmpty(false))
                        {
                            var ms = regex.Matches(msg);
                            // The newer pattern is tried first; the older one only runs when no
                            // line matched, so in mixed output only the newer-format lines are
                            // kept.
                            if (ms.Count <= 0)
                            {
                                ms = regexOld.Matches(msg);
                            }
                            foreach (System.Text.RegularExpressions.Match m in ms)
                            {
                                // Level comparison ignores case. Levels other than ERROR and WARN,
                                // such as INFO, are still recorded in errors but are not counted.
                                string level = m.Groups["level"].Value.Trim();
                                if (string.Equals(level, "ERROR", StringComparison.OrdinalIgnoreCase))
                                {
                                    entry.summary.errorCount++;
                                }
                                else if (string.Equals(level, "WARN", StringComparison.OrdinalIgnoreCase))
                                {
                                    entry.summary.warningCount++;
                                }
                                var description = m.Groups["description"].Value.Trim();
                                entry.errors.Add(new Result.Error()
                                {
                                    errorCode = level,
                                    errorLevel = level,
                                    errorDescription = description
                                });
                            }

                            // Output with no ERROR or WARN lines counts as passed, but only when
                            // the patterns matched at least one line; otherwise it stays PROCESS_FAIL.
                            if (ms.Count > 0 && entry.summary.errorCount == 0 && entry.summary.warningCount == 0)
                            {
                                entry.result = Result.ValidateEntry.ValidateResult.PASSED;
                            }
                            else if (ms.Count > 0)
                            {
                                entry.result = Result.ValidateEntry.ValidateResult.NOT_PASSED;
                            }
                        }
                    };

                    bw.RunWorkerAsync();

                    // An exception thrown inside DoWork is passed to RunWorkerCompleted, not to
                    // the catch below; no handler is attached, so that entry keeps PROCESS_FAIL.
                    while (bw.IsBusy)
                    {
                        Thread.Sleep(10);
                        if (cancelToken.IsCancellationRequested)
                        {
                            try
                            {
                                if (p != null && !p.HasExited)
                                {
                                    // Errors from Kill, e.g. the process exiting between the
                                    // HasExited check and Kill, are swallowed so the cancellation
                                    // path still continues.
                                    p.Kill();
                                }
                            }
                            catch (Exception)
                            {
                            }
                            finally
                            {
                                bw.CancelAsync();
                            }
                            // Cancellation discards the whole result, including folders already
                            // finished, and returns null.
                            return null;
                        }
                    }


                    // Catches a cancellation that was requested while the worker was finishing,
                    // after the loop last checked.
                    if (cancelToken.IsCancellationRequested)
                    {
                        return null;
                    }
                }
                catch (Exception)
                {
                }

                // Added whether the run passed, failed or threw, which keeps entries in the same
                // order as packageFolders.
                entries.Add(entry);
            }

            return new Result()
            {
                entries = entries,
                returnCode = Result.ReturnCode.SUCCESS
            };
        }
    }
}
