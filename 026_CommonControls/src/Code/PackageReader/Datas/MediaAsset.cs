/*
 * Adds to a file-backed asset the values that Video and Subtitle entries carry: entry point,
 * duration, file id, optional edit rate, segment and sequence indices, and its own time
 * information. Every setter stores only a changed value and then raises a notification named after
 * the property.
 */
namespace CommonControls.Code.PackageReader.Datas
{
    public class MediaAsset : BaseFileAsset
    {
        /// <summary>
        /// EntryPoint and Duration are plain longs starting at 0. No range or unit check is made,
        /// so negative values are stored as given.
        /// </summary>
        private long _EntryPoint = 0;
        public long EntryPoint
        {
            get
            {
                return this._EntryPoint;
            }
            set
            {
                if (this._EntryPoint == value)
                {
                    return;
                }
                this._EntryPoint = value;
                this.OnPropertyChanged("EntryPoint");
            }
        }
        private long _Duration = 0;
        public long Duration
        {
            get
            {
                return this._Duration;
            }
            set
            {
                if (this._Duration == value)
                {
                    return;
                }
                this._Duration = value;
                this.OnPropertyChanged("Duration");
            }
        }
        private string _FileId;
        public string FileId
        {
            get
            {
                return this._FileId;
            }
            set
            {
                if (string.Equals(this._FileId, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this._FileId = value;
                this.OnPropertyChanged("FileId");
            }
        }
        /// <summary>
        /// Null means no edit rate. Nullable.Equals treats two nulls as equal and a null against a
        /// value as different. So null to 24.0 notifies, while 24.0 to 24.0 or null to null does
        /// not.
        /// </summary>
        private double? _EditRate = null;
        public double? EditRate
        {
            get
            {
                return this._EditRate;
            }
            set
            {
                if (System.Nullable.Equals<double>(this._EditRate, value))
                {
                    return;
                }
                this._EditRate = value;
                this.OnPropertyChanged("EditRate");
            }
        }

        /// <summary>
        /// SegmentIndex and SequenceIndex start at 0 and are only stored here. Nothing in this
        /// class checks them against any list.
        /// </summary>
        private int _SegmentIndex = 0;
        public int SegmentIndex
        {
            get
            {
                return this._SegmentIndex;
            }
            set
            {
                if (this._SegmentIndex == value)
                {
                    return;
                }
                this._SegmentIndex = value;
                this.OnPropertyChanged("SegmentIndex");
            }
        }
        private int _SequenceIndex = 0;
        public int SequenceIndex
        {
            get
            {
                return this._SequenceIndex;
            }
            set
            {
                if (this._SequenceIndex == value)
                {
                    return;
                }
                this._SequenceIndex = value;
                this.OnPropertyChanged("SequenceIndex");
            }
        }
        private TimeInformation _TimeInfo;
        public TimeInformation TimeInfo
        {
            get
            {
                return this._TimeInfo;
            }
            set
            {
                if (object.Equals(this._TimeInfo, value))
                {
                    return;
                }
                this._TimeInfo = value;
                this.OnPropertyChanged("TimeInfo");
            }
        }


        /// <summary>
        /// Only TimeInfo is created here. fileInformation comes from the BaseFileAsset constructor,
        /// which runs first.
        /// </summary>
        public MediaAsset()
        {
            this.TimeInfo = new TimeInformation();
        }
    }
}
