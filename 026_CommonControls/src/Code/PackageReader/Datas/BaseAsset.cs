/*
 * Base for assets and composition playlists that holds an Id, an annotation and the XML node the
 * item was read from. Each setter raises PropertyChanged only when the new value differs. Id and
 * Annotation compare ordinally, so a change in case alone still notifies, while XmlElement
 * compares with Object.Equals.
 */
using System;
using System.ComponentModel;
using System.Xml;

namespace CommonControls.Code.PackageReader.Datas
{
    /// <summary>
    /// CPL和asset共享的
    /// </summary>
    public class BaseAsset : INotifyPropertyChanged
    {
        #region Properties

        private string _id;
        public string Id
        {
            get { return _id; }
            set
            {
                if (String.Equals(_id, value, StringComparison.Ordinal)) return;
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        private string _annotation;
        /// <summary>
        /// 注释
        /// </summary>
        public string Annotation
        {
            get { return _annotation; }
            set
            {
                if (String.Equals(_annotation, value, StringComparison.Ordinal)) return;
                _annotation = value;
                OnPropertyChanged(nameof(Annotation));
            }
        }

        private XmlNode _xmlElement;
        /// <summary>
        /// 原XML
        /// </summary>
        public XmlNode XmlElement
        {
            get { return _xmlElement; }
            set
            {
                if (Object.Equals(_xmlElement, value)) return;
                _xmlElement = value;
                OnPropertyChanged(nameof(XmlElement));
            }
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Targets the event's backing field so that subscribers are left out when an asset is
        /// serialized.
        /// </summary>
        [field: NonSerializedAttribute()]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot lead to a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
