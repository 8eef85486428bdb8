/*
 * Wraps one IMF marker resource entry as marker data of kind IMF, and notifies listeners when a
 * different entry is assigned. It implements PropertyChanged itself rather than inheriting it from
 * AssetMarker, using the same lock-free handler list and null-safe raise.
 */
using CommonControls.Code.IMF.Datas;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using static CommonControls.Controls.MainPlayer.Markers.Markers.Marker;
using System;
using System.Windows;

namespace CommonControls.Code.MainPlayer.Data.IMFMarkers
{
    public class IMFMarker : IMarkerData, System.ComponentModel.INotifyPropertyChanged
    {
        #region Properties

        #region .type
        public MarkerDataType type
        {
            get
            {
                return MarkerDataType.IMF;
            }
        }
        #endregion

        #region .marker
        /// <summary>
        /// Holds the wrapped entry. It is null until something assigns it, because the constructor
        /// sets nothing.
        /// </summary>
        private IMF.Datas.MarkerResource.MarkerData markerData;
        public IMF.Datas.MarkerResource.MarkerData marker
        {
            get { return markerData; }
            set
            {
                // object.Equals tolerates null on either side, so re-assigning an equal entry, or
                // null over null, raises no event.
                if (object.Equals(markerData, value))
                {
                    return;
                }

                markerData = value;
                OnPropertyChanged(nameof(marker));
            }
        }
        #endregion

        #endregion

        #region Constructor
        public IMFMarker()
        {

        }
        #endregion

        #region Events

        #region .PropertyChanged
        /// <summary>
        /// Null means no subscribers. NonSerialized keeps handlers out of binary serialization.
        /// </summary>
        [NonSerialized] private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            // If another thread changes the list between the read and the exchange,
            // CompareExchange returns the newer list and the loop combines again with it. Handlers
            // are therefore never lost under concurrent subscription.
            add
            {
                System.ComponentModel.PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler comparand;
                do
                {
                    comparand = propertyChangedEventHandler;
                    propertyChangedEventHandler = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, comparand + value, comparand);
                }
                while (propertyChangedEventHandler != comparand);
            }
            // Subtracting a handler that is not in the list leaves the list unchanged. Removing
            // the last handler stores null.
            remove
            {
                System.ComponentModel.PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler comparand;
                do
                {
                    comparand = propertyChangedEventHandler;
                    propertyChangedEventHandler = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, comparand - value, comparand);
                }
                while (propertyChangedEventHandler != comparand);
            }
        }
        public virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps a concurrent unsubscribe from nulling the delegate between the
            // null check and the call.
            System.ComponentModel.PropertyChangedEventHandler h = this.propertyChanged;
            if (h != null) h(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #endregion
    }

}
