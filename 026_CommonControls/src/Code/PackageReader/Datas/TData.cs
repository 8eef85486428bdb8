/*
 * Builds a tree of labelled nodes, each holding a header, an optional value, a node type,
 * children, an arbitrary data object and expanded and selected flags. Every property raises a
 * change notification. FromXmlElement converts an XML node and its descendants into such a tree.
 * It turns attributes into leading child nodes and folds an element's lone text child into the
 * element's own value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace CommonControls.Code.PackageReader.Datas
{
    public class TData : System.ComponentModel.INotifyPropertyChanged
    {
        public const string HEADER_FILENAME = "Filename";
        /// <summary>
        /// FromXmlElement only ever assigns RAW_XML; a new node starts as PACKAGE.
        /// </summary>
        public enum NodeType
        {
            PACKAGE,
            CPL,
            VIDEO,
            AUDIO,
            SUBTITLE,
            SEGMENT,
            RAW_XML
        }

        private string _Header;
        public string Header
        {
            get
            {
                return this._Header;
            }
            set
            {
                if (string.Equals(_Header, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _Header = value;
                OnPropertyChanged("Header");
            }
        }
        private TData.NodeType _Type = TData.NodeType.PACKAGE;
        public TData.NodeType Type
        {
            get
            {
                return this._Type;
            }
            set
            {
                if (this._Type == value)
                {
                    return;
                }
                this._Type = value;
                this.OnPropertyChanged("Type");
            }
        }
        private List<TData> _Children;
        public List<TData> Children
        {
            get
            {
                return this._Children;
            }
            set
            {
                if (object.Equals(this._Children, value))
                {
                    return;
                }
                this._Children = value;
                this.OnPropertyChanged("Children");
            }
        }
        private bool _isExpanded = false;
        public bool isExpanded
        {
            get
            {
                return this._isExpanded;
            }
            set
            {
                if (this._isExpanded == value)
                {
                    return;
                }
                this._isExpanded = value;
                this.OnPropertyChanged("isExpanded");
            }
        }

        private bool _isSelected = false;
        public bool isSelected
        {
            get
            {
                return this._isSelected;
            }
            set
            {
                if (this._isSelected == value)
                {
                    return;
                }
                this._isSelected = value;
                this.OnPropertyChanged("isSelected");
            }
        }
        /// <summary>
        /// Holds any object. The setter uses object.Equals, so a type that overrides Equals can
        /// make a different but equal object skip the notification.
        /// </summary>
        private object _data;
        public object data
        {
            get
            {
                return this._data;
            }
            set
            {
                if (object.Equals(_data, value))
                {
                    return;
                }
                _data = value;
                OnPropertyChanged("data");
            }
        }
        private string _Value;
        public string Value
        {
            get
            {
                return this._Value;
            }
            set
            {
                if (string.Equals(_Value, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _Value = value;
                OnPropertyChanged("Value");
            }
        }

        public TData()
        {
            this.Children = new List<TData>();
        }
        public static TData FromXmlElement(XmlNode node)
        {
            string newValue;
            // Child conversion is deferred: the recursion runs when the sequence is first
            // enumerated, by First below or by ToList at the end. Children of types the switch
            // rejects, such as whitespace, come back null and are filtered out.
            IEnumerable<TData> nodes = from n in (from XmlNode n in node.ChildNodes select TData.FromXmlElement(n))
                                       where n != null
                                       select n;
            string value = null;
            switch (node.NodeType)
            {
                case XmlNodeType.Element:
                    {
                        newValue = node.Name.ToString();

                        // An element whose only child is text, CDATA or a comment becomes a leaf:
                        // the child's trimmed text moves into Value and the children are dropped.
                        // Example: <Id> abc </Id> gives Header "Id", Value "abc" and no children.
                        // By contrast, <A>x<B/></A> keeps "x" as a child header beside B.
                        if (node.ChildNodes.Count == 1 && (node.ChildNodes[0].NodeType == XmlNodeType.Text || node.ChildNodes[0].NodeType == XmlNodeType.CDATA || node.ChildNodes[0].NodeType == XmlNodeType.Comment))
                        {
                            value = nodes.First().Header;
                            nodes = Enumerable.Empty<TData>();
                        }
                        break;
                    }
                case XmlNodeType.Text:
                case XmlNodeType.CDATA:
                case XmlNodeType.Comment:
                    {
                        newValue = node.Value.Trim(); break;
                    }
                // Any other node type, a Document node included, yields null, so a whole document
                // is converted by passing its root element.
                default:
                    {
                        return null;
                    }
            }
            // XmlNode.Attributes is null for non-element nodes. For an element, each attribute
            // becomes a RAW_XML child with the attribute name as Header and its value as Value,
            // placed before the element's own children. Example: <Asset
            // type="v"><Id>1</Id></Asset> gets children type=v, then Id=1.
            if (node.Attributes != null)
            {
                nodes = (from XmlNode n in node.Attributes select new TData { Header = n.Name, Value = n.Value, Type = TData.NodeType.RAW_XML }).Concat(nodes);
            }
            // Header is the qualified element name, prefix included, or the trimmed text of a
            // text, CDATA or comment node.
            return new TData { Header = newValue, Type = TData.NodeType.RAW_XML, Value = value, Children = nodes.ToList() };
        }

        /// <summary>
        /// The event's backing field is excluded from serialization, so subscribers are not written
        /// out with the node.
        /// </summary>
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local first means a subscriber removed on another thread
            // between the null check and the call cannot cause a null reference.
            System.ComponentModel.PropertyChangedEventHandler eventHandler = this.PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
