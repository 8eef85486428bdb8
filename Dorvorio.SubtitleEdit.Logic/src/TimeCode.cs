using System;

namespace Dorvorio.SubtitleEdit.Logic
{
    /// <summary>
    /// A point in time held in milliseconds. ToString gives the SubRip form "hh:mm:ss,mmm"
    /// (callers swap the comma for a point where their format wants one), with a leading '-'
    /// for a time before zero.
    /// </summary>
    public class TimeCode
    {
        public double TotalMilliseconds { get; set; }

        public TimeCode(double totalMilliseconds)
        {
            TotalMilliseconds = totalMilliseconds;
        }

        public TimeCode(int hours, int minutes, int seconds, int milliseconds)
        {
            TotalMilliseconds = ((hours * 60.0 + minutes) * 60.0 + seconds) * 1000.0 + milliseconds;
        }

        public TimeCode(TimeSpan timeSpan) : this(timeSpan.TotalMilliseconds)
        {
        }

        private TimeSpan Parts
        {
            get { return TimeSpan.FromMilliseconds(Math.Round(Math.Abs(TotalMilliseconds))); }
        }

        public int Hours
        {
            get { return (int)Math.Floor(Parts.TotalHours); }
        }

        public int Minutes
        {
            get { return Parts.Minutes; }
        }

        public int Seconds
        {
            get { return Parts.Seconds; }
        }

        public int Milliseconds
        {
            get { return Parts.Milliseconds; }
        }

        /// <summary>Moves the time on by the given milliseconds (back for a negative value).</summary>
        public void AddTime(double milliseconds)
        {
            TotalMilliseconds += milliseconds;
        }

        public override string ToString()
        {
            string sign = TotalMilliseconds < 0 && Math.Round(TotalMilliseconds) != 0 ? "-" : "";
            return string.Format("{0}{1:00}:{2:00}:{3:00},{4:000}", sign, Hours, Minutes, Seconds, Milliseconds);
        }
    }
}
