/*
 * Keeps an in-memory log for a viewer and writes the same entries to a rolling file logger.
 * LogData appends each entry to loggingData and, if its state is enabled by the
 * FilterInfo/FilterWarning/FilterError flags, also to filteredLoggingData. ApplyFilter rebuilds
 * the filtered view by turning those flags into a bit mask for getFilteredLogs. GetLogs uses the
 * same mask helper with a caller-supplied mask and an optional text search, then returns one page
 * of the result with the total match count. All three filter flags start true, so every Info,
 * Warning and Critical entry is shown until a flag is cleared.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace CommonControls.Code.MainPlayer.Data
{
    public class LogHandler : ObjectWithNotifyChanges
    {
        private ObservableCollection<LogClass> _loggingData;

        public ObservableCollection<LogClass> loggingData
        {
            get => _loggingData;
            set
            {
                if (object.Equals(_loggingData, value))
                    return;
                _loggingData = value;
                OnPropertyChanged("loggingData");
            }
        }

        /// <summary>
        /// Holds only entries whose state is currently enabled. LogData keeps it in step as entries
        /// arrive, and ApplyFilter rebuilds it after a filter flag changes.
        /// </summary>
        private ObservableCollection<LogClass> _filteredLoggingData;

        public ObservableCollection<LogClass> filteredLoggingData
        {
            get => _filteredLoggingData;
            set
            {
                if (object.Equals(_filteredLoggingData, value))
                    return;
                _filteredLoggingData = value;
                OnPropertyChanged("filteredLoggingData");
            }
        }

        private LogClass _lastLog;

        public LogClass lastLog
        {
            get => _lastLog;
            set
            {
                if (object.Equals(_lastLog, value))
                    return;
                _lastLog = value;
                OnPropertyChanged("lastLog");
            }
        }

        private bool _FilterInfo;

        public bool FilterInfo
        {
            get => _FilterInfo;
            set
            {
                if (_FilterInfo == value)
                    return;
                _FilterInfo = value;
                OnPropertyChanged("FilterInfo");
            }
        }

        private bool _FilterWarning;

        public bool FilterWarning
        {
            get => _FilterWarning;
            set
            {
                if (_FilterWarning == value)
                    return;
                _FilterWarning = value;
                OnPropertyChanged("FilterWarning");
            }
        }

        private bool _FilterError;

        public bool FilterError
        {
            get => _FilterError;
            set
            {
                if (_FilterError == value)
                    return;
                _FilterError = value;
                OnPropertyChanged("FilterError");
            }
        }

        public enum LogType
        {

            Generic,
            SCC
        }
        private Logger Filelogger;
        private const string LogDir = "IrisLogs";
        private const int MaxListSize = 10000;
        AppSettings appSet = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;

        public LogHandler()
        {
            // The operational log files go in an "Operational" subfolder of
            // Diagnostics.Log.Paths.BASE_DIR.
            var logDir = System.IO.Path.Combine(Diagnostics.Log.Paths.BASE_DIR, "Operational");

            Filelogger =
                new Logger(logDir, Config.appVersion.ToString(), Config.ProductInfo.LicAppTypeInString, 10, 1048576L);
            FilterInfo = true;
            FilterWarning = true;
            FilterError = true;
            loggingData = new ObservableCollection<LogClass>();
            filteredLoggingData = new ObservableCollection<LogClass>();
        }

        public void LogData(string sMessage, Logger.LogState log_State, LogParams logParams = null, bool logToLogViewerOnly = false)
        {
            var _timeNow = DateTime.Now;  //so that log viewer time and filelog time are the same
            if (loggingData != null)
            {
                lastLog = new LogClass() { timeStamp = _timeNow, logState = log_State, message = sMessage, logParams = logParams };
                loggingData.Add(lastLog);
                // Only Info, Warning and Critical are checked here. An entry with any other
                // LogState is still kept in loggingData but never enters the live filtered view.
                if ((FilterInfo && log_State == Logger.LogState.Info) || (FilterWarning && log_State == Logger.LogState.Warning) || (FilterError && log_State == Logger.LogState.Critical))
                {
                    filteredLoggingData.Add(lastLog);
                    // This notification is raised for the whole property on top of the change
                    // notice the collection raises for the Add.
                    OnPropertyChanged("filteredLoggingData");
                }
            }
            // File logging does not depend on loggingData. Entries still reach the file after
            // loggingData has been set to null, unless logToLogViewerOnly is true.
            if (!logToLogViewerOnly && Filelogger != null)
            {
                Filelogger.Log(sMessage, log_State, true, _timeNow, "--");
            }
        }

        public void ApplyFilter()
        {
            int filter = 0;
            // Each enabled state sets the bit at the position of its enum value. For example, a
            // state whose underlying value is 2 adds 2^2 = 4 to the mask.
            if (FilterInfo) filter += (int)Math.Pow(2, (int)Logger.LogState.Info);
            if (FilterWarning) filter += (int)Math.Pow(2, (int)Logger.LogState.Warning);
            if (FilterError) filter += (int)Math.Pow(2, (int)Logger.LogState.Critical);

            // Assigning a new collection goes through the setter, so bindings receive a property
            // change for the replaced instance.
            filteredLoggingData = getFilteredLogs(filter).ToObservableCollection();
        }

        private IEnumerable<LogClass> getFilteredLogs(int iFilter)
        {
            //create a list of logs with the correct filter

            var tLogStates = Enum.GetValues(typeof(Logger.LogState));
            List<Logger.LogState> logStateList = new List<Logger.LogState>();
            if (tLogStates != null)
            {
                foreach (Logger.LogState LogState in tLogStates)
                {
                    // A state is kept when its bit is set in iFilter. With a mask of 5 (bits 0 and
                    // 2), only states with underlying values 0 and 2 pass.
                    if ((iFilter & (int)Math.Pow(2, (int)LogState)) != 0)
                        logStateList.Add(LogState);
                }
            }
            // The Where is deferred and runs over loggingData when enumerated. ApplyFilter and
            // GetLogs both materialize it straight away, so later additions do not change their
            // results.
            return loggingData.Where(x => logStateList.Contains(x.logState));
        }

        /// <summary>
        /// Both collections are replaced rather than emptied, so anything bound to the old
        /// instances must rebind through the property change. lastLog is left as it was.
        /// </summary>
        public void Clear()
        {
            loggingData = new ObservableCollection<LogClass>();
            filteredLoggingData = new ObservableCollection<LogClass>();
            OnPropertyChanged("filteredLoggingData");
        }

        public class IALogResults
        {
            public List<LogClass> loggingData { get; set; }
            public int totalItems { get; set; }
            public bool success { get; set; }
        }
        public IALogResults GetLogs(int iPageNumber, int iNumItemsPerPage, int iFilter, string sSearchLogMessage = null)
        {
            //* you create a list of all logs that match the search and the filter
            //* then you select only the items of the requested page

            var retResults = new IALogResults();

            // Page numbers start at 1. An invalid page or page size returns success false with
            // loggingData left null.
            if (iPageNumber < 1 || iNumItemsPerPage < 1)
            {
                retResults.success = false;
                retResults.totalItems = 0;
                return retResults;
            }
            string sSearchLogMessageToLower = null;
            if (sSearchLogMessage != null) sSearchLogMessageToLower = sSearchLogMessage.ToLower();
            List<LogClass> filteredList = null;
            var tAllLogsWithCorrectFilter = getFilteredLogs(iFilter);
            if (tAllLogsWithCorrectFilter != null)
            {
                // Both sides are lower-cased, so the search is case-insensitive. A null search
                // term matches every entry that passed the state filter.
                filteredList = tAllLogsWithCorrectFilter.Where(x => sSearchLogMessage != null ? x.message.ToLower().Contains(sSearchLogMessageToLower) : true).ToList();
            }
            if (filteredList == null)
            {
                retResults.success = false;
                retResults.totalItems = 0;
            }
            else
            {
                retResults.totalItems = filteredList.Count();//return the total amount of items that are in the filtered list, so that the page number control can be updated.
                // When fewer matches exist than one page holds, the whole list is returned
                // whatever page was asked for. For example, 5 matches with 10 per page returns all
                // 5 even for page 3.
                if (filteredList.Count < iNumItemsPerPage)
                {
                    retResults.loggingData = filteredList;
                    retResults.success = true;
                }
                else
                {
                    // For example, with 25 matches and 10 per page, page 3 starts at 20 and takes
                    // Math.Min(10, 5) = 5 items. Page 4 starts at 30, which is at least 25, so it
                    // returns an empty list with success still true.
                    int iStartItem = (iPageNumber - 1) * iNumItemsPerPage;
                    if (iStartItem >= filteredList.Count)
                        retResults.loggingData = new List<LogClass>();
                    else
                        retResults.loggingData = filteredList.GetRange(iStartItem, Math.Min(iNumItemsPerPage, filteredList.Count - iStartItem));
                    retResults.success = true;
                }
            }


            return retResults;
        }
    }
}
