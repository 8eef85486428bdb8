/*
 * Two bindable time values for video: TimeData holds hours, minutes, seconds and milliseconds, and
 * TimecodeData holds hours, minutes, seconds and frames plus a drop-frame flag. Each setter
 * ignores an unchanged value; otherwise it stores the value and raises PropertyChanged for every
 * computed property built from it, then for itself, so bound views refresh. Static factories build
 * instances from a TimeSpan, a count of seconds or text, and the text parsers return null instead
 * of throwing on bad input. The Range attributes state intended limits, but the setters themselves
 * do not check them.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using IXVELIO.DataTypeHandle;

namespace IXVELIO.Video
{
    public class TimeData : INotifyPropertyChanged
    {
        private int _hours;
        [Range(0, 23, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
        public int hours
        {
            get { return _hours; }
            set
            {
                if (_hours == value)
                    return;
                _hours = value;

                // Raised because both computed properties read hours; without these, bound
                // displays of the string or total would stay stale.
                OnPropertyChanged("getDisplayString");
                OnPropertyChanged("totalInSeconds");
                OnPropertyChanged("hours");
            }
        }


        private int _minutes;
        [Range(0, 59, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
        public int minutes
        {
            get { return _minutes; }
            set
            {
                if (_minutes == value)
                    return;
                _minutes = value;

                OnPropertyChanged("getDisplayString");
                OnPropertyChanged("totalInSeconds");
                OnPropertyChanged("minutes");
            }
        }

        private int _seconds;
        [Range(0, 59, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
        public int seconds
        {
            get { return _seconds; }

            set
            {
                if (_seconds == value)
                    return;
                _seconds = value;

                OnPropertyChanged("getDisplayString");
                OnPropertyChanged("totalInSeconds");
                OnPropertyChanged("seconds");
            }
        }

        private int _fractionalSeconds;
        [Range(0, 999, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
        public int fractionalSeconds
        {
            get { return _fractionalSeconds; }

            set
            {
                if (_fractionalSeconds == value)
                    return;
                _fractionalSeconds = value;

                OnPropertyChanged("getDisplayString");
                OnPropertyChanged("totalInSeconds");
                OnPropertyChanged("fractionalSeconds");
            }
        }

        /// <summary>
        /// For 1 h, 2 min, 3 s and 45 ms this gives "01:02:03.045"; D2 and D3 pad with zeros but
        /// widen rather than truncate larger values.
        /// </summary>
        public string getDisplayString { get { return string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D3}", hours, minutes, seconds, fractionalSeconds); } }

        /// <summary>
        /// Dividing by 1000.0 keeps the milliseconds fractional; 1 h 2 min 3 s 45 ms gives 3600 +
        /// 120 + 3 + 0.045 = 3723.045.
        /// </summary>
        public double totalInSeconds { get { return (hours) * 60 * 60 + (minutes) * 60 + seconds + fractionalSeconds / 1000.0; } }

        public static TimeData ParseFromDouble(double time)
        {
            // Whole days are lost in the conversion below, so 90000 seconds (one day and one hour)
            // comes back as hours = 1.
            return TimeData.ParseFromTimespan(TimeSpan.FromSeconds(time));
        }

        public static TimeData ParseFromTimespan(TimeSpan ts)
        {
            // Only the Hours to Milliseconds components are copied, so ts.Days is discarded.
            return new TimeData(){hours = ts.Hours, minutes = ts.Minutes, seconds = ts.Seconds, fractionalSeconds = ts.Milliseconds };
        }

        //did not guarantee correction of format with ".", ","
        public static TimeData ParseFromString(string timeStr)
        {
            if (timeStr.IsNullOrEmpty(false))
                return null;

            // Twelve is the length of "HH:MM:SS.mmm", so shorter text is rejected before any
            // splitting.
            if (timeStr.Length < 12)
                return null;

            try
            {
                // Commas and dots both become colons, so "01:02:03,045" and "01:02:03.045" each
                // split into "01", "02", "03", "045", giving 45 ms.
                var timeStrArray = timeStr.Replace(",", ".").Replace('.', ':').Split(':');

                // Parts beyond the fourth are ignored.
                if (timeStrArray.Length < 4)
                    return null;

                // Convert.ToInt32 throws on non-numeric parts; the catch below turns that into a
                // null result.
                return new TimeData() { hours = Convert.ToInt32(timeStrArray[0]), minutes = Convert.ToInt32(timeStrArray[1]), seconds = Convert.ToInt32(timeStrArray[2]), fractionalSeconds = Convert.ToInt32(timeStrArray[3]) };
            }
            catch (Exception)
            {
                return null;
            }
        }

        #region INPC
        /// <summary>
        /// Applies to the event's backing delegate field, so subscribers are not carried along when
        /// the object is serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when at least one handler is subscribed.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }

    public class TimecodeData : INotifyPropertyChanged
    {
        private int _hours;
        [Range(0, 23, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
        public int hours
        {
            get { return _hours; }
            set
            {
                if (_hours == value)
                    return;
                _hours = value;

                OnPropertyChanged("getDisplayString");
                OnPropertyChanged("hours");
            }
        }


        private int _minutes;
        [Range(0, 59, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
        public int minutes
        {
            get { return _minutes; }
            set
            {
                if (_minutes == value)
                    return;
                _minutes = value;

                OnPropertyChanged("getDisplayString");
                OnPropertyChanged("minutes");
            }
        }

        private int _seconds;
        [Range(0, 59, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
        public int seconds
        {
            get { return _seconds; }

            set
            {
                if (_seconds == value)
                    return;
                _seconds = value;

                OnPropertyChanged("getDisplayString");
                OnPropertyChanged("seconds");
            }
        }

        /// <summary>
        /// Kept as a double and not used by getDisplayString, so its setter raises only its own
        /// name.
        /// </summary>
        private double _fractionalSeconds;
        [Range(0, 999, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
        public double fractionalSeconds
        {
            get { return _fractionalSeconds; }

            set
            {
                if (_fractionalSeconds == value)
                    return;
                _fractionalSeconds = value;

                OnPropertyChanged("fractionalSeconds");
            }
        }


        private int _frames;
        [Range(0, 29, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
        public int frames
        {
            get { return _frames; }

            set
            {
                if (_frames == value)
                    return;
                _frames = value;

                OnPropertyChanged("getDisplayString");
                OnPropertyChanged("frames");
            }
        }


        private bool _dropFrame;
        public bool dropFrame
        {
            get { return _dropFrame; }

            set
            {
                if (_dropFrame == value)
                    return;
                _dropFrame = value;

                OnPropertyChanged("getDisplayString");
                OnPropertyChanged("dropFrame");
            }
        }

        /// <summary>
        /// With 1, 2, 3, 15 and dropFrame set this gives "01:02:03;15"; the semicolon before the
        /// frames is what ParseFromString looks for at index 8.
        /// </summary>
        public string getDisplayString { get { return string.Format("{0:D2}:{1:D2}:{2:D2}" + (dropFrame ? ";" : ":") + "{3:D2}", hours, minutes, seconds, frames); } }

        public static TimecodeData ParseFromString(string timecodeStr)
        {
            if (timecodeStr.IsNullOrEmpty(false))
                return null;

            // Eleven is the length of "HH:MM:SS:FF".
            if (timecodeStr.Length < 11)
                return null;

            // Read before the semicolons are replaced below, because after that step the
            // drop-frame marker can no longer be seen.
            var dropFrame = timecodeStr[8] == ';';

            try
            {
                var timeStrArray = timecodeStr.Replace(';', ':').Split(':');

                if (timeStrArray.Length < 4)
                    return null;

                return new TimecodeData() { hours = Convert.ToInt32(timeStrArray[0]), minutes = Convert.ToInt32(timeStrArray[1]), seconds = Convert.ToInt32(timeStrArray[2]), frames = Convert.ToInt32(timeStrArray[3]), dropFrame = dropFrame };
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static TimecodeData ParseFromTimespan(TimeSpan ts, double frameRate)
        {
            // At 30 fps, 500 ms gives 15 frames, and 250 ms gives 7.5, which becomes 8.
            var round_frame = (int)Math.Round((ts.Milliseconds / 1000.0 * frameRate), 0, MidpointRounding.AwayFromZero); //Math.Round will round 0.5 to 0 and round 1.5 to 2. Round AwayFromZero are better way
            // Rounding can reach frameRate itself. For example, 990 ms at 30 fps is 29.7, which
            // rounds to 30, so the time moves to the next whole second.
            if (round_frame >= frameRate)
            {
                // The TimeSpan constructor normalises a seconds value of 60 into the next minute,
                // so 00:00:59.990 at 30 fps becomes 00:01:00 with frame 0; the milliseconds are
                // dropped here because the frame is reset.
                ts = new TimeSpan(ts.Days, ts.Hours, ts.Minutes, ts.Seconds + 1);
                round_frame = 0;
            }
            // Days are discarded. dropFrame and fractionalSeconds are left at their defaults, so
            // the result always displays with a colon separator.
            return new TimecodeData() { hours = ts.Hours, minutes = ts.Minutes, seconds = ts.Seconds, frames = round_frame };
        }

        #region INPC
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
