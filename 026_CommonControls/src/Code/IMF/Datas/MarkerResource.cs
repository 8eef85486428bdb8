/*
 * Models a marker track asset: a SourceEncoding pointing at an essence descriptor plus a list of
 * MarkerData, each with a label, an annotation and an optional offset. MarkerData turns its label
 * into readable text through the static LabelDict table, so the description is computed and never
 * stored. Every setter raises change notification only when the value actually changes. LabelDict
 * and LabelDescription are marked JsonIgnore, so JSON output carries only the stored marker
 * values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;


namespace CommonControls.Code.IMF.Datas
{
    /// <summary>
    /// http://imfstudy.com/catalinaxml/DCP_Catalog_Description_v1.1.pdf
    ///
    /// MarkerData 他有一組精準的 Lable 定義
    /// </summary>
    public class MarkerResource:PackageReader.Datas.MediaAsset, Datas.IMediaAsset
    {
        /// <summary>
        /// Ordinal string comparison decides what counts as a change.
        /// </summary>
        private string _SourceEncoding;
        /// <summary>
        /// MarkerResource 指向的 Essence Descriptor Id
        /// 在 Track 上是 Source Asset Id
        /// </summary>
        public string SourceEncoding
        {
            get => _SourceEncoding;
            set
            {
                if (string.Equals(_SourceEncoding, value))
                    return;

                _SourceEncoding = value;
                OnPropertyChanged(nameof(SourceEncoding));
            }
        }

        private List<MarkerData> _markers;

        /// <summary>
        /// 列出每一個 Marker 的細節
        /// </summary>
        public List<MarkerData> Markers
        {
            get => _markers;
            set
            {
                // Reference comparison: replacing the list notifies, but adding to or removing
                // from the existing list raises nothing here.
                if (Equals(_markers, value))
                    return;
                _markers = value;
                OnPropertyChanged(nameof(Markers));
            }
        }

        public MarkerResource()
        {
            // Starts empty so that callers can add markers without a null check.
            Markers = new List<MarkerData>();
        }

        /// <summary>
        /// Implements INotifyPropertyChanged with its own event and raiser. Its LabelDict is static
        /// and public, so all instances share one table and any edit to it affects every marker.
        /// Keys are four-letter codes matched by the dictionary's default case-sensitive comparer.
        /// Most codes come in First and Last pairs, and several descriptions contain CR LF line
        /// breaks that appear in displayed text.
        /// </summary>
        public class MarkerData:INotifyPropertyChanged
        {
            /// <summary>
            /// 此 Dictionary 紀錄 按照 http://imfstudy.com/catalinaxml/DCP_Catalog_Description_v1.1.pdf 中定義的 Label 與 對應描述
            /// </summary>
            [JsonIgnore]
            public static Dictionary<string, string> LabelDict = new Dictionary<string, string>()
            {
                {"FFBT",  "First Frame of Bars and Tone"},
                {"FFCB",  "First Frame of Commercial Blacks"},
                {"FFCL",  "First Frame of Company/Production Logo"},
                {"FFDL",  "First Frame of Distribution Logo"},
                {"FFEC",  "First Frame of End Credits. First displayable frame of content that contains any intensity of the End Credits (a non zero alpha value), which appear at the end of a feature."},
                {"FFHS",  "First Frame of Head Slate"},
                {"FFMC",  "First displayable frame of content that contains any intensity of moving,\r\nrolling or scrolling credits (a non-zero alpha value), which appear at the end\r\nof the feature."},
                {"FFOB",  "First Frame of Ratings Band. First displayable frame of content of the Rating\r\nBand, which is usually a slate at the beginning of a feature."},
                {"FFOC",  "First Frame of Composition. The first frame of a composition that is intended\r\nfor display."},
                {"FFOI",  "First Frame of Intermission"},
                {"FFSP",  "First Frame of Digital Sync Pop"},
                {"FFTC",  "First Frame of Title Credits. First displayable frame of content that contains\r\nany intensity of the Title Credits (a non zero alpha value), which appear at the\r\nbeginning of a feature."},
                {"FFTS",  "First Frame of Tail Slate"},
                {"FTXC",  "First Frame of Textless Title Credits"},
                {"FTXE",  "First Frame of Textless End Credits"},
                {"FTXM",  "First Frame of Textless Material Segment"},
                {"LFBT",  "Last Frame of Bars and Tone"},
                {"LFCB",  "Last Frame of Commercial Blacks"},
                {"LFCL",  "Last Frame of Company/Production Logo"},
                {"LFDL",  "Last Frame of Distribution Logo"},
                {"LFEC",  "Last Frame of End Credits. Last displayable frame of content that contains\r\nany intensity of the End Credits (a non zero alpha value), which appear at the\r\nend of a feature."},
                {"LFHS",  "Last Frame of Head Slate"},
                {"LFMC",  "Last displayable frame of content that contains any intensity of moving, rolling\r\nor scrolling credits (a non-zero alpha value), which appear at the end of the\r\nfeature."},
                {"LFOB",  "Last Frame of Ratings Band. Last displayable frame of content of the Rating\r\nBand, which is usually a slate at the beginning of a feature."},
                {"LFOC",  "Last Frame of Composition. The last frame of a composition that is intended\r\nfor display."},
                {"LFOI",  "Last Frame of Intermission"},
                {"LFSP",  "Last Frame of Digital Sync Pop"},
                {"LFTC",  "Last Frame of Title Credits. Last displayable frame of content that contains\r\nany intensity of the Title Credits (a non zero alpha value), which appear at the\r\nbeginning of a feature."},
                {"LFTS",  "Last Frame of Tail Slate"},
                {"LTXC",  "Last frame of Textless Title Credits"},
                {"LTXE",  "Last Frame of Textless End Credits"},
                {"LTXM",  "Last frame of Textless Material Segment"},
                {"FPCI",  "Fixed Point Candidate Insertion. Indicates possible point in the timeline\r\nwhere it would be allowable to insert content downstrean. This is for material\r\nthat may not have commercial blacks, but could indicate a candidate point\r\nwhere a commercial could be inserted."},
                {"FFCO",  "First Frame of Commercial Overlay. First frame of a potential group of one or\r\nmore commercial overlays."},
                {"LFCO",  "Last Frame of Commercial Overlay. Last frame of a potential group of one or\r\nmore commercial overlays."},

            };

            /// <summary>
            /// Free text with no lookup; unlike Label, changing it notifies no dependent property.
            /// </summary>
            private string _annotation;
            public string Annotation
            {
                get => _annotation;
                set
                {
                    if (string.Equals(_annotation, value))
                        return;
                    _annotation = value;
                    OnPropertyChanged(nameof(Annotation));
                }
            }

            private string _label;
            /// <summary>
            /// Marker，應符合 http://imfstudy.com/catalinaxml/DCP_Catalog_Description_v1.1.pdf
            /// </summary>
            public string Label
            {
                get => _label;
                set
                {
                    if (string.Equals(_label, value))
                        return;
                    _label = value;
                    // LabelDescription is derived from Label, so it is announced too; without
                    // this, views bound to the description would keep the old text.
                    OnPropertyChanged(nameof(LabelDescription));
                    OnPropertyChanged(nameof(Label));
                }
            }

            /// <summary>
            /// 用於試圖類別使用
            /// </summary>
            [JsonIgnore]
            public string LabelDescription
            {
                get
                {
                    // Returns null for a null label or one not in the table. Example: "FFOC" gives
                    // the First Frame of Composition text, while "ffoc" gives null because the
                    // match is case-sensitive.
                    if (Label != null && LabelDict.ContainsKey(Label))
                        return LabelDict[Label];
                    return null;
                }
            }

            /// <summary>
            /// Nullable, and null compared with null counts as unchanged, so no notification is
            /// raised.
            /// </summary>
            private long? _offset;
            public long? Offset
            {
                get => _offset;
                set
                {
                    if (_offset == value)
                        return;
                    _offset = value;
                    OnPropertyChanged(nameof(Offset));
                }
            }

            #region PropertyChanged

            /// <summary>
            /// NonSerialized on the event's backing field keeps subscribers out of binary
            /// serialization.
            /// </summary>
            [field: NonSerialized()]
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                // Copying the delegate to a local first prevents a null call if the last
                // subscriber detaches between the check and the call.
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion
        }
    }
}
