/*
 * Holds one shot from a Dolby Vision metadata XML: its record range, image character values, trim
 * values per target display, per-frame data and a plugin element kept as a raw XElement. Shot and
 * its nested RecordData, TrimData and FrameData each raise PropertyChanged from their own setters,
 * which return early when the value is unchanged. Events of nested objects are not forwarded to
 * the Shot that holds them, so a binding to Shot.Record sees a new RecordData but not an edit of
 * its In. DolbyVisionData reads the first shot's Record.In as its first-shot frame offset.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;

namespace CommonControls.Code.MainPlayer.DolbyVision.Data
{
    /// <summary>
    /// dolby_vision xml file content
    /// </summary>
    public class Shot : INotifyPropertyChanged
    {
        public class RecordData : INotifyPropertyChanged
        {
            long _in;
            long _dur;

            /// <summary>
            /// In of the first shot of the first entry is what DolbyVisionData.FirstShotFrameOffset
            /// reports and may copy into AdjustedFrameOffset; setting the same number raises no
            /// event.
            /// </summary>
            public long In { get => _in; set { if (_in == value) return; _in = value; OnPropertyChanged(nameof(In)); } }
            public long Duration { get => _dur; set { if (_dur == value) return; _dur = value; OnPropertyChanged(nameof(Duration)); } }
            #region INotifyPropertyChanged
            /// <summary>
            /// The field: target puts the attribute on the event's backing delegate field, keeping
            /// subscribers out of binary serialization.
            /// </summary>
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                // Copying the handler to a local first means a subscriber removed on another
                // thread between the null check and the call cannot cause a null reference.
                var h = PropertyChanged;
                if (h != null)
                    h(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion INotifyPropertyChanged
        }
        #region Record
        public RecordData Record
        {
            get => recordData; set
            {
                // RecordData does not override Equals, so only assigning a different instance
                // notifies; changing In on the current record raises nothing here.
                if (Equals(recordData, value)) return;
                recordData = value;
                OnPropertyChanged(nameof(Record));
            }
        }
        RecordData recordData;
        #endregion Record


        #region PluginNode
        public XElement PluginNode
        {
            get => pluginNode; set
            {
                // XElement comparison is by reference, so an edited element must be a new instance
                // for this setter to notify.
                if (Equals(pluginNode, value)) return;
                pluginNode = value;
                OnPropertyChanged(nameof(PluginNode));
            }
        }
        XElement pluginNode;
        #endregion PluginNode


        #region ImageCharacter
        public List<double> ImageCharacter
        {
            get => imageCharacter; set
            {
                // List comparison is by reference: adding or changing items inside the list raises
                // nothing; assign a new list to notify.
                if (Equals(imageCharacter, value)) return;
                imageCharacter = value;
                OnPropertyChanged(nameof(ImageCharacter));
            }
        }
        List<double> imageCharacter;
        #endregion ImageCharacter


        #region TrimDatas
        /// <summary>
        /// One set of trim values tied to a target display ID; its Trim list follows the same
        /// reference rule as the other lists.
        /// </summary>
        public class TrimData : INotifyPropertyChanged
        {
            int _target_display_id;
            List<double> _trim;
            public int TargetDisplayID { get => _target_display_id; set { if (_target_display_id == value) return; _target_display_id = value; OnPropertyChanged(nameof(TargetDisplayID)); } }
            public List<double> Trim { get => _trim; set { if (Equals(_trim, value)) return; _trim = value; OnPropertyChanged(nameof(Trim)); } }
            #region INotifyPropertyChanged
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                var h = PropertyChanged;
                if (h != null)
                    h(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion INotifyPropertyChanged
        }

        public List<TrimData> TrimDatas
        {
            get => trimDatas; set
            {
                if (Equals(trimDatas, value)) return;
                trimDatas = value;
                OnPropertyChanged(nameof(TrimDatas));
            }
        }
        List<TrimData> trimDatas;
        #endregion TrimDatas


        /// <summary>
        /// Per-frame counterpart of the shot-level fields, with its own image character, trim and
        /// plugin values plus EditOffset, a long compared by value.
        /// </summary>
        public class FrameData : INotifyPropertyChanged
        {
            long editOffset;
            List<double> imageCharacter;
            List<TrimData> trimDatas;
            XElement pluginNode;

            public long EditOffset { get => editOffset; set { if (editOffset == value) return; editOffset = value; OnPropertyChanged(nameof(EditOffset)); } }

            public List<double> ImageCharacter { get => imageCharacter; set { if (Equals(imageCharacter, value)) return; imageCharacter = value; OnPropertyChanged(nameof(ImageCharacter)); } }

            public List<TrimData> TrimDatas { get => trimDatas; set { if (Equals(trimDatas, value)) return; trimDatas = value; OnPropertyChanged(nameof(TrimDatas)); } }
            public XElement PluginNode { get => pluginNode; set { if (Equals(pluginNode, value)) return; pluginNode = value; OnPropertyChanged(nameof(PluginNode)); } }
            #region INotifyPropertyChanged
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                var h = PropertyChanged;
                if (h != null)
                    h(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion INotifyPropertyChanged
        }

        #region Frames
        /// <summary>
        /// Null until assigned; nothing in this class creates the lists, so readers of Frames,
        /// TrimDatas or ImageCharacter must allow for null.
        /// </summary>
        public List<FrameData> Frames
        {
            get => frames; set
            {
                if (Equals(frames, value)) return;
                frames = value;
                OnPropertyChanged(nameof(Frames));
            }
        }
        List<FrameData> frames;
        #endregion Frames

        #region INotifyPropertyChanged
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public and virtual, so callers can raise a change by property name and a subclass can
        /// add work to every change.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var h = PropertyChanged;
            if (h != null)
                h(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion INotifyPropertyChanged
    }
}
