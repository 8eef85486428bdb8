/*
 * Holds a document made of file paths, a frame rate, a template string, two note strings and a
 * list of DataEntry items, each item carrying a level, a type, a location, details, an optional
 * frame range and optional timecodes. Every property setter compares the new value with the stored
 * one and raises PropertyChanged only when they differ, so bound views refresh only on real
 * changes. Data owns only the list reference: replacing the list raises "datas", but adding or
 * removing items raises nothing, because List<T> does not report changes.
 */
using IXVELIO.Video;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace CommonControls.Code.QuameRo
{
    public class DataEntry : INotifyPropertyChanged
    {
        public enum Level { AlInfo, AlWarning, AlReject }
        /// <summary>
        /// Defaults to AlInfo, since an unset enum field holds 0 and AlInfo is the first member.
        /// </summary>
        private Level _level;
        public Level level
        {
            get { return _level; }
            set
            {
                if (_level == value) return;

                _level = value;
                OnPropertyChanged("level");
            }
        }

        private string _type;
        public string type
        {
            get { return _type; }
            set
            {
                // The static string.Equals accepts nulls, so null to null is no change, while null
                // to "" counts as a change and raises the event.
                if (string.Equals(_type, value)) return;

                _type = value;
                OnPropertyChanged("type");
            }
        }

        private int _typeId;
        public int typeId
        {
            get { return _typeId; }
            set
            {
                if (_typeId == value) return;

                _typeId = value;
                OnPropertyChanged("typeId");
            }
        }

        private string _location;
        public string location
        {
            get { return _location; }
            set
            {
                if (string.Equals(_location, value)) return;

                _location = value;
                OnPropertyChanged("location");
            }
        }

        private string _details;
        public string details
        {
            get { return _details; }
            set
            {
                if (string.Equals(_details, value)) return;

                _details = value;
                OnPropertyChanged("details");
            }
        }

        private long? _startFrameNo;
        public long? startFrameNo
        {
            get { return _startFrameNo; }
            set
            {
                // Nullable comparison treats two nulls as equal, so clearing an already empty
                // frame number raises nothing; null versus 0 is a change.
                if (_startFrameNo == value) return;

                _startFrameNo = value;
                OnPropertyChanged("startFrameNo");
            }
        }

        private long? _endFrameNo;
        public long? endFrameNo
        {
            get { return _endFrameNo; }
            set
            {
                if (_endFrameNo == value) return;

                _endFrameNo = value;
                OnPropertyChanged("endFrameNo");
            }
        }

        private TimecodeData _startTimecode;
        public TimecodeData startTimecode
        {
            get { return _startTimecode; }
            set
            {
                // object.Equals returns true for the same reference or two nulls and otherwise
                // defers to the stored value's Equals, so a distinct instance that compares equal
                // raises no event.
                if (object.Equals(_startTimecode, value)) return;

                _startTimecode = value;
                OnPropertyChanged("startTimecode");
            }
        }

        private TimecodeData _endTimecode;
        public TimecodeData endTimecode
        {
            get { return _endTimecode; }
            set
            {
                if (object.Equals(_endTimecode, value)) return;

                _endTimecode = value;
                OnPropertyChanged("endTimecode");
            }
        }

        /// <summary>
        /// Only the two frame numbers decide this; timecodes are ignored. For example, startFrameNo
        /// 10 with endFrameNo null gives false, and both null gives true.
        /// </summary>
        public bool isGeneric()
        {
            return this.startFrameNo == null && this.endFrameNo == null;
        }

        public DataEntry()
        {

        }

        /// <summary>
        /// Marking the backing delegate NonSerialized makes serializers that honor the attribute
        /// skip the subscriber list when writing an entry.
        /// </summary>
        [System.NonSerialized]
        private PropertyChangedEventHandler _PropertyChanged = null;
        /// <summary>
        /// The event adds and removes handlers directly on the attributed field above, which
        /// OnPropertyChanged reads.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate into a local first means a handler removed on another thread
            // between the null check and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = _PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class Data : INotifyPropertyChanged
    {
        private string _filepath;
        public string filepath
        {
            get { return _filepath; }
            set
            {
                if (string.Equals(_filepath, value)) return;

                _filepath = value;
                OnPropertyChanged("filepath");
            }
        }

        private string _videoFilepath;
        public string videoFilepath
        {
            get { return _videoFilepath; }
            set
            {
                if (string.Equals(_videoFilepath, value)) return;

                _videoFilepath = value;
                OnPropertyChanged("videoFilepath");
            }
        }

        private double? _frameRate;
        public double? frameRate
        {
            get { return _frameRate; }
            set
            {
                if (_frameRate == value) return;

                _frameRate = value;
                OnPropertyChanged("frameRate");
            }
        }

        private string _template;
        public string template
        {
            get { return _template; }
            set
            {
                if (string.Equals(_template, value)) return;

                _template = value;
                OnPropertyChanged("template");
            }
        }

        private string _systemNotes;
        public string systemNotes
        {
            get { return _systemNotes; }
            set
            {
                if (string.Equals(_systemNotes, value)) return;

                _systemNotes = value;
                OnPropertyChanged("systemNotes");
            }
        }

        private string _userNotes;
        public string userNotes
        {
            get { return _userNotes; }
            set
            {
                if (string.Equals(_userNotes, value)) return;

                _userNotes = value;
                OnPropertyChanged("userNotes");
            }
        }

        private List<DataEntry> _datas;
        public List<DataEntry> datas
        {
            get { return _datas; }
            set
            {
                // Comparison is by reference, so assigning the same list instance again raises
                // nothing even if its contents changed.
                if (_datas == value) return;

                _datas = value;
                OnPropertyChanged("datas");
            }
        }

        public Data()
        {
            // Assigning through the property guarantees datas is non-null after construction; no
            // handler is attached yet, so the raised event reaches nobody.
            this.datas = new List<DataEntry>();
        }

        /// <summary>
        /// Same pattern as DataEntry: serializers honoring the attribute skip subscribers, and the
        /// event below adds handlers to this field.
        /// </summary>
        [System.NonSerialized]
        private PropertyChangedEventHandler _PropertyChanged = null;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy guards against the last handler being removed between the check and
            // the call.
            PropertyChangedEventHandler handler = _PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
