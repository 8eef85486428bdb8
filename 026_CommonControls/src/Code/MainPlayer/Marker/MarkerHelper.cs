/*
 * Turns QuameRo data entries into timeline markers: each non-generic entry gives a marker at its
 * start frame and, when it differs, another at its end frame. Each marker's extData is a
 * QuameRoMarker that links back to the entry and records whether it is the end marker.
 * QuameRoMarker implements the markers' data interface and reports its kind as QuameRo.
 */
using static CommonControls.Controls.MainPlayer.Markers.Markers;
using System;
using System.ComponentModel;

namespace CommonControls.Code.MainPlayer.Marker
{
    public class MarkerHelper
    {
        public static System.Collections.ObjectModel.ObservableCollection<CommonControls.Controls.MainPlayer.Markers.Markers.Marker> QuameRoToMarkers(CommonControls.Code.QuameRo.Data data)
        {
            // Null input gives null, not an empty collection.
            if (data == null) return null;
            var markers = new System.Collections.ObjectModel.ObservableCollection<CommonControls.Controls.MainPlayer.Markers.Markers.Marker>();
            foreach (var d in data.datas)
            {
                // Entries reporting isGeneric produce no markers.
                if (!d.isGeneric())
                {
                    if (d.startFrameNo != null)
                    {
                        var m = new CommonControls.Controls.MainPlayer.Markers.Markers.Marker();
                        var vm = new Marker.QuameRoMarker();
                        vm.entry = d;
                        m.extData = vm;
                        m.value = d.startFrameNo.Value;
                        markers.Add(m);
                    }
                    // Equal start and end give one marker; an entry with an end frame but no start
                    // frame still gets its end marker, since null and a value compare as
                    // different.
                    if (d.endFrameNo != null && d.endFrameNo != d.startFrameNo)
                    {
                        var m = new CommonControls.Controls.MainPlayer.Markers.Markers.Marker();
                        var vm = new Marker.QuameRoMarker();
                        vm.isEnd = true;
                        vm.entry = d;
                        m.extData = vm;
                        m.value = d.endFrameNo.Value;
                        markers.Add(m);
                    }
                }
            }

            return markers;
        }
    }
    public class QuameRoMarker : CommonControls.Controls.MainPlayer.Markers.Markers.Marker.IMarkerData, INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;
        public CommonControls.Controls.MainPlayer.Markers.Markers.Marker.MarkerDataType type { get { return CommonControls.Controls.MainPlayer.Markers.Markers.Marker.MarkerDataType.QuameRo; } }
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private CommonControls.Code.QuameRo.DataEntry _entry;
        public CommonControls.Code.QuameRo.DataEntry entry
        {
            get { return this._entry; }
            set
            {
                if (object.Equals(this._entry, value))
                {
                    return;
                }

                this._entry = value;
                this.OnPropertyChanged("entry");
            }
        }
        /// <summary>
        /// False marks a start marker; MarkerHelper sets it true only for end markers.
        /// </summary>
        private bool _isEnd = false;
        public bool isEnd
        {
            get { return this._isEnd; }
            set
            {
                if (this._isEnd == value)
                {
                    return;
                }

                this._isEnd = value;
                this.OnPropertyChanged("isEnd");
            }
        }
    }
}
