/*
 * Defines marker payloads that point at a media asset. Video, audio and subtitle markers each
 * report a fixed MarkerDataType and hold one asset. Each raises PropertyChanged only when a
 * different asset is assigned. The shared AssetMarker base supplies the change event with a
 * lock-free handler list, and every asset setter calls its OnPropertyChanged with the property
 * name.
 */
using static CommonClass.Data.AssetPackage;
using static CommonControls.Controls.MainPlayer.Markers.Markers.Marker;
using System;

namespace CommonControls.Code.MainPlayer.Data.AssetMarkers
{
    /// <summary>
    /// Base for the asset markers. It holds no marker data, only the PropertyChanged plumbing.
    /// OnPropertyChanged is virtual, so a subclass can change how notifications are raised.
    /// </summary>
    public class AssetMarker : System.ComponentModel.INotifyPropertyChanged
    {
        #region Events
        #region .ProperyChanged
        /// <summary>
        /// Backing delegate for PropertyChanged, where null means no subscribers. NonSerialized
        /// keeps subscribers out of any binary serialization of the marker.
        /// </summary>
        [NonSerialized] private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free add: combine the handler with the list last seen, and store the result
            // only if the field still holds that list. CompareExchange returns what it found, so a
            // concurrent change makes the loop retry with the newer list. For example, if another
            // thread adds B while this thread combines A with the old list, the first exchange
            // fails and the retry combines A with the list that already has B.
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
            // Same retry loop as add, but it subtracts the handler. Removing a handler that was
            // never added leaves the list unchanged, and removing the last one sets the field to
            // null.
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
            // The local copy means a concurrent remove that nulls the field between the check and
            // the call cannot cause a null dereference.
            System.ComponentModel.PropertyChangedEventHandler h = this.propertyChanged;
            if (h != null) h(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Unlike the audio and subtitle markers, which accept any Asset, this marker types its asset
    /// as VideoAsset.
    /// </summary>
    public class VideoAssetMarker : AssetMarker, IMarkerData
    {
        #region Properties
        #region .type
        /// <summary>
        /// Constant per class, so consumers can tell marker kinds apart without casting.
        /// </summary>
        public MarkerDataType type
        {
            get
            {
                return MarkerDataType.Video;
            }
        }
        #endregion

        #region .asset
        private VideoAsset m_asset;
        public VideoAsset asset
        {
            get { return m_asset; }
            set
            {
                // object.Equals handles null on either side and otherwise uses the asset's own
                // Equals, so an equal asset raises no event. For example, null then null raises
                // nothing, and null then an asset raises one event.
                if (object.Equals(m_asset, value))
                {
                    return;
                }

                m_asset = value;
                OnPropertyChanged(nameof(asset));
            }
        }
        #endregion
        #endregion

        #region Construtor
        public VideoAssetMarker()
        { }
        #endregion
    }

    public class AudioAssetMarker : AssetMarker, IMarkerData
    {
        #region Properties
        #region .type
        /// <summary>
        /// Always reports Audio, whatever kind of Asset is stored.
        /// </summary>
        public MarkerDataType type
        {
            get
            {
                return MarkerDataType.Audio;
            }
        }
        #endregion

        #region .asset
        private Asset m_asset;
        public Asset asset
        {
            get { return m_asset; }
            set
            {
                if (object.Equals(m_asset, value))
                {
                    return;
                }

                m_asset = value;
                OnPropertyChanged(nameof(asset));
            }
        }
        #endregion
        #endregion

        #region Construtor
        public AudioAssetMarker() 
        { }
        #endregion
    }

    public class SubtitleAssetMarker : AssetMarker, IMarkerData
    {
        #region Properties
        #region .type
        /// <summary>
        /// Always reports Subtitle. The stored asset is a plain Asset, just as in the audio marker.
        /// </summary>
        public MarkerDataType type
        {
            get
            {
                return MarkerDataType.Subtitle;
            }
        }
        #endregion

        #region .asset
        private Asset m_asset;
        public Asset asset
        {
            get { return m_asset; }
            set
            {
                if (object.Equals(m_asset, value))
                {
                    return;
                }

                m_asset = value;
                OnPropertyChanged(nameof(asset));
            }
        }
        #endregion
        #endregion

        #region Construtor
        public SubtitleAssetMarker() 
        { }
        #endregion
    }
}
