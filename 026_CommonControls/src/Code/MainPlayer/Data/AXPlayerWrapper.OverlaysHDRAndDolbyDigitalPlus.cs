/*
 * Defines the settings and status objects nested in AXPlayerWrapper: image and text overlay
 * options, HDR PQ colour primaries and luminance levels, and Dolby Digital Plus status and
 * metadata. Every property follows one pattern. The getter returns a private field, and the setter
 * returns early when the new value equals the stored one; otherwise it stores the value and calls
 * OnPropertyChanged, so listeners hear only real changes. DefaultValue and Range attributes are
 * metadata for other code to read, and no setter clamps a value or applies a default. XmlElement
 * names fix the serialized element names, and Description attributes give readable labels. The
 * classes share no state, and no call order is required.
 */
using System;
using System.Collections.Generic;
using IXVELIO.Object;
using System.ComponentModel;
using IXVELIO.Attributes;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerWrapper : ObjectWithApplyDefaultValue, INotifyPropertyChanged
    {
        public partial class CustomImageOverlay : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Tells an image given by its file path apart from one given as its file content;
            /// FilePath is value 0, so a field of this type starts as FilePath.
            /// </summary>
            public enum ImageFileSourceType
            {
                FilePath,
                FileContent
            }

            /// <summary>
            /// Ways the image overlay's size can be fixed: custom values, keeping the aspect ratio
            /// from one side, or the image's actual size. Each Description gives a readable label
            /// for its member.
            /// </summary>
            public enum DimensionMode
            {
                [Description("Custom")]
                Custom,
                [Description("Keep Aspect Ratio By Width")]
                KeepAspectFromWidth,
                [Description("Keep Aspect Ratio By Height")]
                KeepAspectFromHeight,
                [Description("Actual Image Dimension")]
                ActualImageDimension
            }

            /// <summary>
            /// Starts at 0 when an instance is created, because DefaultValue(10) is only metadata.
            /// The field holds 10 only after some code reads the attribute and assigns it, and
            /// until then it sits below the Range minimum of 1.
            /// </summary>
            private int _HeightPercent;
            /// <summary>
            /// Range(1, 100) is checked only by code that validates with data annotations. The
            /// setter accepts any int, so 0, -5 or 250 are stored and notified like any other
            /// value.
            /// </summary>
            [DefaultValue(10)]
            [System.ComponentModel.DataAnnotations.Range(1, 100)]
            public int HeightPercent
            {
                get
                {
                    return _HeightPercent;
                }
                set
                {
                    // The early return makes a repeated assignment silent. For example, setting 10
                    // and then 10 again raises OnPropertyChanged once; the same guard appears in
                    // every setter in this file.
                    if (_HeightPercent == value)
                    {
                        return;
                    }
                    _HeightPercent = value;
                    OnPropertyChanged();
                }
            }

            private int _OpacityPercent;
            /// <summary>
            /// Unlike the size percentages, whose ranges start at 1, opacity allows 0. The field
            /// still starts at 0 rather than the default of 100 until something assigns it.
            /// </summary>
            [DefaultValue(100)]
            [System.ComponentModel.DataAnnotations.Range(0, 100)]
            public int OpacityPercent
            {
                get
                {
                    return _OpacityPercent;
                }
                set
                {
                    if (_OpacityPercent == value)
                    {
                        return;
                    }
                    _OpacityPercent = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Custom is the enum's first member, value 0, so this field already equals its
            /// DefaultValue on construction, unlike the int percentages above.
            /// </summary>
            private DimensionMode _Dimension;
            [DefaultValue(DimensionMode.Custom)]
            public DimensionMode Dimension
            {
                get
                {
                    return _Dimension;
                }
                set
                {
                    if (_Dimension == value)
                    {
                        return;
                    }
                    _Dimension = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Holds everything for one text overlay: an enable flag, the text, position and size as
        /// percentages, font settings, alignment and two colours.
        /// </summary>
        public class CustomTextOverlay : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// The members are upper case and the Descriptions supply title-case labels. LEFT is
            /// value 0, so the backing field starts equal to its DefaultValue.
            /// </summary>
            public enum HorizontalAlignment
            {
                [Description("Left")]
                LEFT,
                [Description("Center")]
                CENTER,
                [Description("Right")]
                RIGHT
            }

            /// <summary>
            /// TOP is value 0, so a new instance's vertical alignment already matches the
            /// DefaultValue of TOP.
            /// </summary>
            public enum VerticalAlignment
            {
                [Description("Top")]
                TOP,
                [Description("Middle")]
                MIDDLE,
                [Description("Bottom")]
                BOTTOM
            }

            /// <summary>
            /// Has no DefaultValue and starts false, so a new text overlay is disabled until
            /// IsEnabled is set.
            /// </summary>
            private bool isEnabled;
            public bool IsEnabled
            {
                get
                {
                    return isEnabled;
                }
                set
                {
                    if (isEnabled == value)
                    {
                        return;
                    }
                    isEnabled = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Starts null; the setter stores null or empty text like any other value.
            /// </summary>
            private string text;
            public string Text
            {
                get
                {
                    return text;
                }
                set
                {
                    // The ordinal comparison is case-sensitive and ignores culture. Changing "Hi"
                    // to "hi" counts as a change and notifies. Assigning null over null returns
                    // early, but null to "" notifies, because the two are not equal.
                    if (string.Equals(text, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    text = value;
                    OnPropertyChanged();
                }
            }

            private int topPercent;

            /// <summary>
            /// The default of 0 matches the field's initial value. Nothing ties position and size
            /// together: TopPercent 95 with HeightPercent 10 adds up to 105, and neither setter
            /// rejects it.
            /// </summary>
            [DefaultValue(0)]
            [System.ComponentModel.DataAnnotations.Range(0, 100)]
            public int TopPercent
            {
                get
                {
                    return topPercent;
                }
                set
                {
                    if (topPercent == value)
                    {
                        return;
                    }
                    topPercent = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Like topPercent, this starts at 0, which equals its DefaultValue. The sum of
            /// LeftPercent and WidthPercent may exceed 100 without any check here.
            /// </summary>
            private int leftPercent;

            [DefaultValue(0)]
            [System.ComponentModel.DataAnnotations.Range(0, 100)]
            public int LeftPercent
            {
                get
                {
                    return leftPercent;
                }
                set
                {
                    if (leftPercent == value)
                    {
                        return;
                    }
                    leftPercent = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Starts at 0 despite DefaultValue(10) and a Range minimum of 1, until a default is
            /// applied or a value is assigned.
            /// </summary>
            private int widthPercent;

            [DefaultValue(10)]
            [System.ComponentModel.DataAnnotations.Range(1, 100)]
            public int WidthPercent
            {
                get
                {
                    return widthPercent;
                }
                set
                {
                    if (widthPercent == value)
                    {
                        return;
                    }
                    widthPercent = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Separate from CustomImageOverlay.HeightPercent; it has the same default and range
            /// but its own field and notification.
            /// </summary>
            private int heightPercent;

            [DefaultValue(10)]
            [System.ComponentModel.DataAnnotations.Range(1, 100)]
            public int HeightPercent
            {
                get
                {
                    return heightPercent;
                }
                set
                {
                    if (heightPercent == value)
                    {
                        return;
                    }
                    heightPercent = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Like the other size percentages, this starts at 0 and is not forced into its 1 to
            /// 100 range by the setter.
            /// </summary>
            private int fontHeightPercent;

            [DefaultValue(10)]
            [System.ComponentModel.DataAnnotations.Range(1, 100)]
            public int FontHeightPercent
            {
                get
                {
                    return fontHeightPercent;
                }
                set
                {
                    if (fontHeightPercent == value)
                    {
                        return;
                    }
                    fontHeightPercent = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Both alignment fields start at their enum's value-0 member, so LEFT and TOP hold
            /// even before any default is applied.
            /// </summary>
            private HorizontalAlignment textHorizontalAlignment;

            [DefaultValue(HorizontalAlignment.LEFT)]
            public HorizontalAlignment TextHorizontalAlignment
            {
                get
                {
                    return textHorizontalAlignment;
                }
                set
                {
                    if (textHorizontalAlignment == value)
                    {
                        return;
                    }
                    textHorizontalAlignment = value;
                    OnPropertyChanged();
                }
            }

            private VerticalAlignment textVerticalAlignment;

            [DefaultValue(VerticalAlignment.TOP)]
            public VerticalAlignment TextVerticalAlignment
            {
                get
                {
                    return textVerticalAlignment;
                }
                set
                {
                    if (textVerticalAlignment == value)
                    {
                        return;
                    }
                    textVerticalAlignment = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Has no DefaultValue; the constructor sets it to white.
            /// </summary>
            private System.Windows.Media.Color textColor;

            public System.Windows.Media.Color TextColor
            {
                get
                {
                    return textColor;
                }
                set
                {
                    // EqualityComparer<Color>.Default uses Color's own equality, so assigning the
                    // same colour again returns early without notifying.
                    if (EqualityComparer<System.Windows.Media.Color>.Default.Equals(textColor, value))
                    {
                        return;
                    }
                    textColor = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Starts null; the "Arial" default exists only as attribute metadata until some code
            /// assigns it. The setter compares ordinally, so "arial" replacing "Arial" counts as a
            /// change.
            /// </summary>
            private string fontFamily;

            [DefaultValue("Arial")]
            public string FontFamily
            {
                get
                {
                    return fontFamily;
                }
                set
                {
                    if (string.Equals(fontFamily, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    fontFamily = value;
                    OnPropertyChanged();
                }
            }

            private int fontWeight;
            /// <summary>
            /// A plain int with no Range, so any weight is accepted. It starts at 0, not the
            /// DefaultValue of 400.
            /// </summary>
            [DefaultValue(400)]
            public int FontWeight
            {
                get
                {
                    return fontWeight;
                }
                set
                {
                    if (fontWeight == value)
                    {
                        return;
                    }
                    fontWeight = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Italic and Underline have no DefaultValue and start false.
            /// </summary>
            private bool italic;
            public bool Italic
            {
                get
                {
                    return italic;
                }
                set
                {
                    if (italic == value)
                    {
                        return;
                    }
                    italic = value;
                    OnPropertyChanged();
                }
            }

            private bool underline;
            public bool Underline
            {
                get
                {
                    return underline;
                }
                set
                {
                    if (underline == value)
                    {
                        return;
                    }
                    underline = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Has no DefaultValue; the constructor gives it a semi-transparent colour.
            /// </summary>
            private System.Windows.Media.Color backgroundColor;
            public System.Windows.Media.Color BackgroundColor
            {
                get
                {
                    return backgroundColor;
                }
                set
                {
                    if (EqualityComparer<System.Windows.Media.Color>.Default.Equals(backgroundColor, value))
                    {
                        return;
                    }
                    backgroundColor = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Assigns both colours through their setters, so each assignment calls
            /// OnPropertyChanged during construction whenever the new colour differs from the
            /// field's default Color.
            /// </summary>
            public CustomTextOverlay()
            {
                // FromArgb takes alpha first. Alpha 178 of 255 makes the background about 70%
                // opaque, with red 219, green 110 and blue 0.
                BackgroundColor = System.Windows.Media.Color.FromArgb((byte)178, (byte)219, (byte)110, (byte)0);
                TextColor = System.Windows.Media.Colors.White;
            }
        }

        /// <summary>
        /// Eight chromaticity coordinates: x and y for red, green and blue, plus the white point,
        /// each with a default and a 0 to 1 range. All fields start at 0.0 until values are
        /// assigned.
        /// </summary>
        public class HDR_PQ_Setting_ColorPrimaries : ObjectWithApplyDefaultValue
        {
            private double redX;

            [DefaultValue(0.68)]
            [System.ComponentModel.DataAnnotations.Range(0, 1)]
            public double Red_X
            {
                get
                {
                    return redX;
                }
                set
                {
                    // Doubles are compared exactly. A value of 0.68 replacing 0.6800000001 counts
                    // as a change and notifies. Because NaN never equals itself, assigning NaN
                    // again notifies every time.
                    if (redX == value)
                    {
                        return;
                    }
                    redX = value;
                    OnPropertyChanged();
                }
            }

            private double redY;

            [DefaultValue(0.32)]
            [System.ComponentModel.DataAnnotations.Range(0, 1)]
            public double Red_Y
            {
                get
                {
                    return redY;
                }
                set
                {
                    if (redY == value)
                    {
                        return;
                    }
                    redY = value;
                    OnPropertyChanged();
                }
            }

            private double greenX;

            [DefaultValue(0.265)]
            [System.ComponentModel.DataAnnotations.Range(0, 1)]
            public double Green_X
            {
                get
                {
                    return greenX;
                }
                set
                {
                    if (greenX == value)
                    {
                        return;
                    }
                    greenX = value;
                    OnPropertyChanged();
                }
            }

            private double greenY;

            [DefaultValue(0.69)]
            [System.ComponentModel.DataAnnotations.Range(0, 1)]
            public double Green_Y
            {
                get
                {
                    return greenY;
                }
                set
                {
                    if (greenY == value)
                    {
                        return;
                    }
                    greenY = value;
                    OnPropertyChanged();
                }
            }

            private double blueX;

            [DefaultValue(0.15)]
            [System.ComponentModel.DataAnnotations.Range(0, 1)]
            public double Blue_X
            {
                get
                {
                    return blueX;
                }
                set
                {
                    if (blueX == value)
                    {
                        return;
                    }
                    blueX = value;
                    OnPropertyChanged();
                }
            }

            private double blueY;

            [DefaultValue(0.06)]
            [System.ComponentModel.DataAnnotations.Range(0, 1)]
            public double Blue_Y
            {
                get
                {
                    return blueY;
                }
                set
                {
                    if (blueY == value)
                    {
                        return;
                    }
                    blueY = value;
                    OnPropertyChanged();
                }
            }

            private double whitePointX;

            /// <summary>
            /// The white point has the same pattern as the three primaries; its defaults of 0.3127
            /// and 0.329 stay metadata until applied.
            /// </summary>
            [DefaultValue(0.3127)]
            [System.ComponentModel.DataAnnotations.Range(0, 1)]
            public double WhitePoint_X
            {
                get
                {
                    return whitePointX;
                }
                set
                {
                    if (whitePointX == value)
                    {
                        return;
                    }
                    whitePointX = value;
                    OnPropertyChanged();
                }
            }

            private double whitePointY;

            [DefaultValue(0.329)]
            [System.ComponentModel.DataAnnotations.Range(0, 1)]
            public double WhitePoint_Y
            {
                get
                {
                    return whitePointY;
                }
                set
                {
                    if (whitePointY == value)
                    {
                        return;
                    }
                    whitePointY = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// HDR PQ levels: maximum and minimum luminance plus maxFALL and maxCLL, each a double
        /// limited by attribute to 0 to 10000.
        /// </summary>
        public class HDR_PQ_Setting : ObjectWithApplyDefaultValue
        {
            private double luminanceMaxValue;
            /// <summary>
            /// DefaultValue(1000) stores a boxed int, not a double, so any code that applies it to
            /// this double property has to convert it. In the Range ErrorMessage, {0} becomes the
            /// member's display name and {1} and {2} become the bounds, for example "Value for
            /// luminanceMax must be between 0 and 10000."
            /// </summary>
            [DefaultValue(1000)]
            [System.ComponentModel.DataAnnotations.Range(0, 10000, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            public double luminanceMax
            {
                get
                {
                    return luminanceMaxValue;
                }
                set
                {
                    if (luminanceMaxValue == value)
                    {
                        return;
                    }
                    luminanceMaxValue = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// The setters are independent, so nothing keeps luminanceMin below luminanceMax. A
            /// minimum of 500 with a maximum of 100 is stored without complaint.
            /// </summary>
            private double luminanceMinValue;
            [System.ComponentModel.DataAnnotations.Range(0, 10000, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            [DefaultValue(0)]
            public double luminanceMin
            {
                get
                {
                    return luminanceMinValue;
                }
                set
                {
                    if (luminanceMinValue == value)
                    {
                        return;
                    }
                    luminanceMinValue = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// This Range has no ErrorMessage, so a validator reports the attribute's standard
            /// message. The DefaultValue of 0 matches the field's initial value.
            /// </summary>
            private double maxFallValue;
            [System.ComponentModel.DataAnnotations.Range(0, 10000)]
            [DefaultValue(0)]
            public double maxFALL
            {
                get
                {
                    return maxFallValue;
                }
                set
                {
                    if (maxFallValue == value)
                    {
                        return;
                    }
                    maxFallValue = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Like maxFALL, this starts at 0 and accepts any double in its setter, including
            /// values above 10000.
            /// </summary>
            private double maxCllValue;
            [System.ComponentModel.DataAnnotations.Range(0, 10000)]
            [DefaultValue(0)]
            public double maxCLL
            {
                get
                {
                    return maxCllValue;
                }
                set
                {
                    if (maxCllValue == value)
                    {
                        return;
                    }
                    maxCllValue = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Four Dolby Digital Plus processing status strings. Each has an underscore XML element
        /// name and a readable Description, and all four start null.
        /// </summary>
        public class DolbyDigitalPlusEvolutionStatus : ObjectWithApplyDefaultValue
        {
            private string evolutionInput;
            /// <summary>
            /// XmlSerializer reads and writes this property as the element Evolution_Input.
            /// Renaming the property leaves the XML unchanged, but changing ElementName stops
            /// existing documents from filling it.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "Evolution_Input")]
            [Description("Evolution Input")]
            public string EvolutionInput
            {
                get
                {
                    return evolutionInput;
                }
                set
                {
                    // Values are compared ordinally, so a status that differs only in letter case
                    // or trailing spaces counts as a change and notifies.
                    if (string.Equals(evolutionInput, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    evolutionInput = value;
                    OnPropertyChanged();
                }
            }

            private string evolutionProcessing;
            [Description("Evolution Processing")]
            [System.Xml.Serialization.XmlElement(ElementName = "Evolution_Processing")]
            public string EvolutionProcessing
            {
                get
                {
                    return evolutionProcessing;
                }
                set
                {
                    if (string.Equals(evolutionProcessing, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    evolutionProcessing = value;
                    OnPropertyChanged();
                }
            }

            private string intelligentDialogueInput;
            [Description("Intelligent Dialogue Input")]
            [System.Xml.Serialization.XmlElement(ElementName = "Intelligent_Dialogue_Input")]
            public string IntelligentDialogueInput
            {
                get
                {
                    return intelligentDialogueInput;
                }
                set
                {
                    if (string.Equals(intelligentDialogueInput, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    intelligentDialogueInput = value;
                    OnPropertyChanged();
                }
            }

            private string intelligentDialogueProcessing;
            [System.Xml.Serialization.XmlElement(ElementName = "Intelligent_Dialogue_Processing")]
            [Description("Intelligent Dialogue Processing")]
            public string IntelligentDialogueProcessing
            {
                get
                {
                    return intelligentDialogueProcessing;
                }
                set
                {
                    if (string.Equals(intelligentDialogueProcessing, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    intelligentDialogueProcessing = value;
                    OnPropertyChanged();
                }
            }
        }

        public partial class DolbyDigitalPlusMetadata : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Starts the decoder metadata fields. Most are strings stored exactly as given, with
            /// no parsing, and the XmlElement on each property fixes its serialized name.
            /// </summary>
            private string decoderVersion;
            [System.Xml.Serialization.XmlElement(ElementName = "Dolby_Digital_Plus_Decoder_Version")]
            [Description("Dolby Digital Plus Decoder Version")]
            public string DolbyDigitalPlusDecoderVersion
            {
                get
                {
                    return decoderVersion;
                }
                set
                {
                    if (string.Equals(decoderVersion, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    decoderVersion = value;
                    OnPropertyChanged();
                }
            }

            private string bitstreamId;
            [Description("Bitstream ID")]
            [System.Xml.Serialization.XmlElement(ElementName = "Bitstream_ID")]
            public string BitstreamID
            {
                get
                {
                    return bitstreamId;
                }
                set
                {
                    if (string.Equals(bitstreamId, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    bitstreamId = value;
                    OnPropertyChanged();
                }
            }

            private string decoderStatus;
            [Description("Decoder Status")]
            [System.Xml.Serialization.XmlElement(ElementName = "Decoder_Status")]
            public string DecoderStatus
            {
                get
                {
                    return decoderStatus;
                }
                set
                {
                    if (string.Equals(decoderStatus, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    decoderStatus = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Nullable, so null can stand for a rate that has not been set. The int? equality is
            /// lifted: null over null returns early, but null to 0 or 0 to null notifies.
            /// </summary>
            private int? sampleRate;
            /// <summary>
            /// The display format shows the value with one decimal place, followed by a second
            /// placeholder just before "Hz". DataRate uses three decimals before "bps" and sets the
            /// final flag differently.
            /// </summary>
            [Description("Sample Rate")]
            [System.Xml.Serialization.XmlElement(ElementName = "Sample_Rate")]
            [DisplayWithFormatInUnits("{0:0.0} {1}Hz", false, false)]
            public int? SampleRate
            {
                get
                {
                    return sampleRate;
                }
                set
                {
                    // The lifted comparison here and in DataRate treats two nulls as equal and a
                    // null against any number as different.
                    if (sampleRate==value)
                    {
                        return;
                    }
                    sampleRate = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// The same nullable pattern as sampleRate; null and 0 are distinct stored states.
            /// </summary>
            private int? dataRate;
            [System.Xml.Serialization.XmlElement(ElementName = "Data_Rate")]
            [Description("Data Rate")]
            [DisplayWithFormatInUnits("{0:0.000} {1}bps", false, true)]
            public int? DataRate
            {
                get { return dataRate; }
                set
                {
                    if (dataRate == value)
                    {
                        return;
                    }
                    dataRate = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Fields from here on omit the private keyword but are private by default in a class.
            /// </summary>
            string codingMode;
            [System.Xml.Serialization.XmlElement(ElementName = "Coding_Mode")]
            [Description("Coding Mode")]
            public string CodingMode
            {
                get { return codingMode; }
                set
                {
                    if (string.Equals(codingMode, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    codingMode = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// The LFE flag is kept as a string rather than a bool, so any text the source supplies
            /// is stored as is.
            /// </summary>
            string lfeOn;
            [Description("LFE on")]
            [System.Xml.Serialization.XmlElement(ElementName = "LFE_On")]
            public string LFEon {
                get { return lfeOn; }
                set
                {
                    if (string.Equals(lfeOn, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    lfeOn = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Kept as a string, so no numeric range applies. "-31" and "-31 " are different values
            /// under the ordinal comparison.
            /// </summary>
            string dialNorm;
            [System.Xml.Serialization.XmlElement(ElementName = "Dial_Norm")]
            [Description("Dialnorm")]
            public string DialNorm {
                get { return dialNorm; }
                set
                {
                    if (string.Equals(dialNorm, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    dialNorm = value;
                    OnPropertyChanged();
                }
            }

            string bitstreamMode;
            [Description("Bitstream Mode")]
            [System.Xml.Serialization.XmlElement(ElementName = "Bitstream_Mode")]
            public string BitstreamMode {
                get { return bitstreamMode; }
                set
                {
                    if (string.Equals(bitstreamMode, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    bitstreamMode = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Room type, surround mode and the mix levels below all follow the same string pattern
            /// with ordinal change checks.
            /// </summary>
            string roomType;
            [System.Xml.Serialization.XmlElement(ElementName = "Room_Type")]
            [Description("Room Type")]
            public string RoomType {
                get { return roomType; }
                set
                {
                    if (string.Equals(roomType, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    roomType = value;
                    OnPropertyChanged();
                }
            }

            string dolbySurroundMode;
            [System.Xml.Serialization.XmlElement(ElementName = "Dolby_Surround_Mode")]
            [Description("Dolby Surround Mode")]
            public string DolbySurroundMode {
                get { return dolbySurroundMode; }
                set
                {
                    if (string.Equals(dolbySurroundMode, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    dolbySurroundMode = value;
                    OnPropertyChanged();
                }
            }

            string lfeMixLevel;
            [Description("LFE Mix Level")]
            [System.Xml.Serialization.XmlElement(ElementName = "LFE_Mix_Level")]
            public string LFEMixLevel {
                get { return lfeMixLevel; }
                set
                {
                    if (string.Equals(lfeMixLevel, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    lfeMixLevel = value;
                    OnPropertyChanged();
                }
            }

            string centerMixLevel;
            [Description("Center Mix Level")]
            [System.Xml.Serialization.XmlElement(ElementName = "Center_Mix_Level")]
            public string CenterMixLevel {
                get { return centerMixLevel; }
                set
                {
                    if (string.Equals(centerMixLevel, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    centerMixLevel = value;
                    OnPropertyChanged();
                }
            }

            string surroundMixLevel;
            [Description("Surround Mix Level")]
            [System.Xml.Serialization.XmlElement(ElementName = "Surround_Mix_Level")]
            public string SurroundMixLevel {
                get { return surroundMixLevel; }
                set
                {
                    if (string.Equals(surroundMixLevel, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    surroundMixLevel = value;
                    OnPropertyChanged();
                }
            }

            string mixLevel;
            [System.Xml.Serialization.XmlElement(ElementName = "Mix_Level")]
            [Description("Mix Level")]
            public string MixLevel {
                get { return mixLevel; }
                set
                {
                    if (string.Equals(mixLevel, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    mixLevel = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// The last property in this class; its XML element is Downmix_Preference.
            /// </summary>
            string downmixPreference;
            [Description("Downmix Preference")]
            [System.Xml.Serialization.XmlElement(ElementName = "Downmix_Preference")]
            public string DownmixPreference {
                get { return downmixPreference; }
                set
                {
                    if (string.Equals(downmixPreference, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    downmixPreference = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Backing strings for further metadata values. They start null, as every string field
            /// here does until assigned.
            /// </summary>
            private string _LoRoCenterMix;
            private string _LoRoSurroundMix;
            private string _LtRtCenterMix;
            private string _LtRtSurroundMix;
            private string _DolbyDigitalSurroundEXMode;
            private string _ADCType;
            private string _AudioProductionInfo;
            private string _OriginalBitstream;
            private string _CopyrightBit;
            private string _ExtraBSI1;
            private string _ExtraBSI2;
        }
    }
}
