/*
 * Bindable fields for one log row, plus optional typed parameters. Every setter returns early when
 * the new value equals the stored one and otherwise raises OnPropertyChanged with the property's
 * name, so bound views refresh only on real changes. LogParams carries a log type that defaults to
 * Generic, and SCCLogParams adds a subtitle row number with the type fixed to SCC.
 */
using System;
using System.Collections.Generic;
using IXVELIO.Object;
using IXVELIO.Util;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Code.MainPlayer.Data
{
    // Class for managing the data rows from the search tool for the log
    public class LogClass : ObjectWithApplyDefaultValue
    {
        private DateTime _timestamp;
        private Logger.LogState _logState;
        private string _message;
        private string _searchtext;
        private long _lastMatchNumber;
        private long _firstMatchNumber;
        private int _matchNumber;
        private LogParams _logparams;
        public DateTime timeStamp
        {
            get { return this._timestamp; }
            set
            {
                // The default DateTime comparer looks only at ticks, so two values with the same
                // ticks but a different Kind count as equal and raise no notification.
                if (EqualityComparer<DateTime>.Default.Equals(this._timestamp, value)) return;
                this._timestamp = value;
                // The string must match the property name exactly; renaming a property without
                // changing its string leaves bindings unnotified.
                this.OnPropertyChanged("timeStamp");
            }
        }
        public Logger.LogState logState
        {
            get { return this._logState; }
            set
            {
                if (this._logState == value) return;
                this._logState = value;
                this.OnPropertyChanged("logState");
            }
        }
        public string message
        {
            get { return this._message; }
            set
            {
                // Ordinal comparison, so a change only in letter case still notifies; searchText
                // behaves the same way.
                if (string.Equals(this._message, value, StringComparison.Ordinal)) return;
                this._message = value;
                this.OnPropertyChanged("message");
            }
        }
        public string searchText
        {
            get { return this._searchtext; }
            set
            {
                if (string.Equals(this._searchtext, value, StringComparison.Ordinal)) return;
                this._searchtext = value;
                this.OnPropertyChanged("searchText");
            }
        }
        public long lastMatchNumber
        {
            get { return this._lastMatchNumber; }
            set
            {
                if (this._lastMatchNumber == value) return;
                this._lastMatchNumber = value;
                this.OnPropertyChanged("lastMatchNumber");
            }
        }
        public long firstMatchNumber
        {
            get { return this._firstMatchNumber; }
            set
            {
                if (this._firstMatchNumber == value) return;
                this._firstMatchNumber = value;
                this.OnPropertyChanged("firstMatchNumber");
            }
        }
        public int matchNumber
        {
            get { return this._matchNumber; }
            set
            {
                if (this._matchNumber == value) return;
                this._matchNumber = value;
                this.OnPropertyChanged("matchNumber");
            }
        }
        public LogParams logParams
        {
            get { return this._logparams; }
            set
            {
                // LogParams does not override Equals, so this is reference equality: assigning a
                // new instance with the same logType still notifies.
                if (object.Equals(this._logparams, value)) return;
                this._logparams = value;
                this.OnPropertyChanged("logParams");
            }
        }
    }

    // Base class for custom parameter logging, for e.g. logging an SCC's line number
    // GENERIC is pretty useless, as it's e.g. to log the track's name, which already happens in the other parameters
    public class LogParams
    {
        public LogParams(LogHandler.LogType logType)
        {
            this.logType = logType;
        }
        /// <summary>
        /// Falls back to Generic so every LogParams has a type.
        /// </summary>
        public LogParams()
        {
            logType = LogHandler.LogType.Generic;
        }
        public LogHandler.LogType logType { get; set; }
    }

    // SCC-Specific Parameters, namely row num. When getting data, SCC will use this parameter to query for another type of data
    public class SCCLogParams : LogParams
    {
        public int SubtitleRowNum { get; set; }
        /// <summary>
        /// Chains to the base constructor so the type is always SCC; SubtitleRowNum stays 0 until
        /// set.
        /// </summary>
        public SCCLogParams() : base(LogHandler.LogType.SCC)
        {

        }
    }
}
