/*
 * Holds the optional start and end of an asset segment, both as time spans and as frame counts,
 * and raises PropertyChanged whenever one of the four values actually changes. The two forms are
 * separate fields. Nothing here converts between them or keeps them consistent, so whoever sets
 * one pair must also set the other if both are needed.
 */
using System;
using System.ComponentModel;

namespace CommonControls.Code.PackageReader.Datas
{
    public class TimeInformation : INotifyPropertyChanged
    {
        #region Properties

        private TimeSpan? _startTime;
        /// <summary>
        /// 此asset节段起始时间，以时间来表示
        /// </summary>
        public TimeSpan? StartTime
        {
            get { return _startTime; }
            set
            {
                // Nullable.Equals treats two nulls as equal and a null against a value as
                // different. Clearing an already empty StartTime raises nothing, while going from
                // null to 00:00:05 raises StartTime.
                if (Nullable.Equals(_startTime, value)) return;
                _startTime = value;
                OnPropertyChanged(nameof(StartTime));
            }
        }

        private TimeSpan? _endTime;
        /// <summary>
        /// 此asset节段起终时间，以时间来表示
        /// </summary>
        public TimeSpan? EndTime
        {
            get { return _endTime; }
            set
            {
                if (Nullable.Equals(_endTime, value)) return;
                _endTime = value;
                OnPropertyChanged(nameof(EndTime));
            }
        }

        private long? _startFrame;
        /// <summary>
        /// 此asset节段起始时间，以帧为单位
        /// </summary>
        public long? StartFrame
        {
            get { return _startFrame; }
            set
            {
                if (Nullable.Equals(_startFrame, value)) return;
                _startFrame = value;
                OnPropertyChanged(nameof(StartFrame));
            }
        }

        private long? _endFrame;
        /// <summary>
        /// 此asset节段终时间，以帧为单位
        /// </summary>
        public long? EndFrame
        {
            get { return _endFrame; }
            set
            {
                if (Nullable.Equals(_endFrame, value)) return;
                _endFrame = value;
                OnPropertyChanged(nameof(EndFrame));
            }
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Keeps subscribers out of serialization of the timing object.
        /// </summary>
        [field: NonSerializedAttribute()]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
