/*
 * Declares data types nested in AXPlayerWrapper for the player's Dolby E program metadata, AFD and
 * content metadata, file loading results and display settings. ProgramData stores each Dolby E
 * field as plain text and maps it to a fixed XML element name. Most of the classes share one
 * setter pattern: compare the new value with the stored one, return early if they are equal,
 * otherwise store it and raise a change notice carrying the property's name. The remaining types
 * are plain holders (GetAFDResult, CompositionData, AudioWaveformScrollInfo) and enums whose
 * numeric values are either implicit or set explicitly as codes or bit flags.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerWrapper : ObjectWithApplyDefaultValue, INotifyPropertyChanged
    {
        public partial class DolbyEMetadata : ObjectWithApplyDefaultValue
        {
            public partial class ProgramData : ObjectWithApplyDefaultValue
            {
                /// <summary>
                /// Every ProgramData field is held as an unparsed string. Its setter is the
                /// template for the rest: for example, setting "On" when "On" is already stored
                /// returns early and raises nothing, while setting "on" stores the new text and
                /// raises a notice named "DolbySurroundMode".
                /// </summary>
                private string _DolbySurroundMode;
				/// <summary>
				/// XmlSerializer reads and writes this property under the element name
				/// Dolby_Surround_Mode rather than the C# name. Renaming the property leaves the
				/// XML unchanged, but changing ElementName stops existing XML from filling it,
				/// because an element with an unmatched name is skipped.
				/// </summary>
				[XmlElement(ElementName = "Dolby_Surround_Mode")]
				[Description("Dolby Surround Mode")]
                public string DolbySurroundMode
                {
                    get
                    {
                        return _DolbySurroundMode;
                    }
                    set
                    {
                        // Ordinal comparison is case-sensitive and culture-independent. Two nulls
                        // count as equal and raise nothing, but null and an empty string differ,
                        // so changing from one to the other raises a notice.
                        if (string.Equals(_DolbySurroundMode, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        // The value is stored before the notice goes out, so handlers that read
                        // the property back see the new text.
                        _DolbySurroundMode = value;
                        // The name is a literal string and must match the property exactly; unlike
                        // nameof in AFD, it does not follow a rename.
                        OnPropertyChanged("DolbySurroundMode");
                    }
                }

                /// <summary>
                /// Same compare, store, notify pattern, serialized as LFE_Mix_Level.
                /// </summary>
                private string _LFEMixLevel;
				[XmlElement(ElementName = "LFE_Mix_Level")]
				[Description("LFE Mix Level")]
                public string LFEMixLevel
                {
                    get
                    {
                        return _LFEMixLevel;
                    }
                    set
                    {
                        if (string.Equals(_LFEMixLevel, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _LFEMixLevel = value;
                        OnPropertyChanged("LFEMixLevel");
                    }
                }

				private string _CenterMixLevel;
				[XmlElement(ElementName = "Center_Mix_Level")]
				[Description("Center Mix Level")]
				public string CenterMixLevel
                {
                    get
                    {
                        return _CenterMixLevel;
                    }
                    set
                    {
                        if (string.Equals(_CenterMixLevel, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _CenterMixLevel = value;
                        OnPropertyChanged("CenterMixLevel");
                    }
                }

				private string _SurroundMixLevel;
				[XmlElement(ElementName = "Surround_Mix_Level")]
				[Description("Surround Mix Level")]
				public string SurroundMixLevel
                {
                    get
                    {
                        return _SurroundMixLevel;
                    }
                    set
                    {
                        if (string.Equals(_SurroundMixLevel, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _SurroundMixLevel = value;
                        OnPropertyChanged("SurroundMixLevel");
                    }
                }

                /// <summary>
                /// The XML element name is Mix_Level, which is distinct from the Center_ and
                /// Surround_ mix level elements above it.
                /// </summary>
                private string _MixLevel;
				[XmlElement(ElementName = "Mix_Level")]
				[Description("Mix Level")]
                public string MixLevel
                {
                    get
                    {
                        return _MixLevel;
                    }
                    set
                    {
                        if (string.Equals(_MixLevel, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _MixLevel = value;
                        OnPropertyChanged("MixLevel");
                    }
                }

				private string _DownmixPreference;
				[XmlElement(ElementName = "Downmix_Preference")]
				[Description("Downmix Preference")]
				public string DownmixPreference
                {
                    get
                    {
                        return _DownmixPreference;
                    }
                    set
                    {
                        if (string.Equals(_DownmixPreference, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _DownmixPreference = value;
                        OnPropertyChanged("DownmixPreference");
                    }
                }

				/// <summary>
				/// The Lo/Ro and Lt/Rt pairs below each hold one center and one surround value
				/// under separate XML elements, and each raises a notice only for its own name.
				/// </summary>
				private string _LoRoCenterMix;
				[XmlElement(ElementName = "LoRo_Center_Mix")]
				[Description("Lo/Ro Center Mix")]
				public string LoRoCenterMix
                {
                    get
                    {
                        return _LoRoCenterMix;
                    }
                    set
                    {
                        if (string.Equals(_LoRoCenterMix, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _LoRoCenterMix = value;
                        OnPropertyChanged("LoRoCenterMix");
                    }
                }

				private string _LoRoSurroundMix;
				[XmlElement(ElementName = "LoRo_Surround_Mix")]
				[Description("Lo/Ro Surround Mix")]
				public string LoRoSurroundMix
                {
                    get
                    {
                        return _LoRoSurroundMix;
                    }
                    set
                    {
                        if (string.Equals(_LoRoSurroundMix, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _LoRoSurroundMix = value;
                        OnPropertyChanged("LoRoSurroundMix");
                    }
                }

				private string _LtRtCenterMix;
				[XmlElement(ElementName = "LtRt_Center_Mix")]
				[Description("Lt/Rt Center Mix")]
				public string LtRtCenterMix
                {
                    get
                    {
                        return _LtRtCenterMix;
                    }
                    set
                    {
                        if (string.Equals(_LtRtCenterMix, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _LtRtCenterMix = value;
                        OnPropertyChanged("LtRtCenterMix");
                    }
                }

				private string _LtRtSurroundMix;
				[XmlElement(ElementName = "LtRt_Surround_Mix")]
				[Description("Lt/Rt Surround Mix")]
				public string LtRtSurroundMix
                {
                    get
                    {
                        return _LtRtSurroundMix;
                    }
                    set
                    {
                        if (string.Equals(_LtRtSurroundMix, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _LtRtSurroundMix = value;
                        OnPropertyChanged("LtRtSurroundMix");
                    }
                }

				private string _DolbyDigitalSurroundEXMode;
				[XmlElement(ElementName = "Dolby_Digital_Surround_EX_Mode")]
				[Description("Dolby Digital Surround EX Mode")]
				public string DolbyDigitalSurroundEXMode
                {
                    get
                    {
                        return _DolbyDigitalSurroundEXMode;
                    }
                    set
                    {
                        if (string.Equals(_DolbyDigitalSurroundEXMode, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _DolbyDigitalSurroundEXMode = value;
                        OnPropertyChanged("DolbyDigitalSurroundEXMode");
                    }
                }

				private string _HeadphoneMode;
				[XmlElement(ElementName = "Headphone_Mode")]
				[Description("Headphone Mode")]
				public string HeadphoneMode
                {
                    get
                    {
                        return _HeadphoneMode;
                    }
                    set
                    {
                        if (string.Equals(_HeadphoneMode, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _HeadphoneMode = value;
                        OnPropertyChanged("HeadphoneMode");
                    }
                }

				/// <summary>
				/// This setter follows the same ordinal rule, so "A" and "a" count as different
				/// values.
				/// </summary>
				private string _ADCType;
				[XmlElement(ElementName = "ADC_Type")]
				[Description("ADC Type")]
				public string ADCType
                {
                    get
                    {
                        return _ADCType;
                    }
                    set
                    {
                        if (string.Equals(_ADCType, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _ADCType = value;
                        OnPropertyChanged("ADCType");
                    }
                }

				private string _AudioProductionInfo;
				[XmlElement(ElementName = "Audio_Production_Info")]
				[Description("Audio Production Info")]
				public string AudioProductionInfo
                {
                    get
                    {
                        return _AudioProductionInfo;
                    }
                    set
                    {
                        if (string.Equals(_AudioProductionInfo, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _AudioProductionInfo = value;
                        OnPropertyChanged("AudioProductionInfo");
                    }
                }

				private string _OriginalBitstream;
				[XmlElement(ElementName = "Original_Bitstream")]
				[Description("Original Bitstream")]
				public string OriginalBitstream
                {
                    get
                    {
                        return _OriginalBitstream;
                    }
                    set
                    {
                        if (string.Equals(_OriginalBitstream, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _OriginalBitstream = value;
                        OnPropertyChanged("OriginalBitstream");
                    }
                }

				/// <summary>
				/// The flag is kept as text, not as a bool, so any string, including null, is
				/// accepted and stored unchecked.
				/// </summary>
				private string _CopyrightBit;
				[XmlElement(ElementName = "Copyright_Bit")]
				[Description("Copyright Bit")]
				public string CopyrightBit
                {
                    get
                    {
                        return _CopyrightBit;
                    }
                    set
                    {
                        if (string.Equals(_CopyrightBit, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _CopyrightBit = value;
                        OnPropertyChanged("CopyrightBit");
                    }
                }

				private string _RFCompressionProfile;
				[XmlElement(ElementName = "RF_Compression_Profile")]
				[Description("RF Compression Profile")]
				public string RFCompressionProfile
                {
                    get
                    {
                        return _RFCompressionProfile;
                    }
                    set
                    {
                        if (string.Equals(_RFCompressionProfile, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _RFCompressionProfile = value;
                        OnPropertyChanged("RFCompressionProfile");
                    }
                }

				private string _LineModeCompressionProfile;
				[XmlElement(ElementName = "Line_Mode_Compression_Profile")]
				[Description("Line Mode Compression Profile")]
				public string LineModeCompressionProfile
                {
                    get
                    {
                        return _LineModeCompressionProfile;
                    }
                    set
                    {
                        if (string.Equals(_LineModeCompressionProfile, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _LineModeCompressionProfile = value;
                        OnPropertyChanged("LineModeCompressionProfile");
                    }
                }

				private string _DCHighpassFilter;
				[XmlElement(ElementName = "DC_Highpass_Filter")]
				[Description("DC Highpass Filter")]
				public string DCHighpassFilter
                {
                    get
                    {
                        return _DCHighpassFilter;
                    }
                    set
                    {
                        if (string.Equals(_DCHighpassFilter, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _DCHighpassFilter = value;
                        OnPropertyChanged("DCHighpassFilter");
                    }
                }

				private string _BandwidthLowpassFilter;
				[XmlElement(ElementName = "Bandwidth_Lowpass_Filter")]
				[Description("Bandwidth Lowpass Filter")]
				public string BandwidthLowpassFilter
                {
                    get
                    {
                        return _BandwidthLowpassFilter;
                    }
                    set
                    {
                        if (string.Equals(_BandwidthLowpassFilter, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _BandwidthLowpassFilter = value;
                        OnPropertyChanged("BandwidthLowpassFilter");
                    }
                }

				private string _LFELowpassFilter;
				[XmlElement(ElementName = "LFE_Lowpass_Filter")]
				[Description("LFE Lowpass Filter")]
				public string LFELowpassFilter
                {
                    get
                    {
                        return _LFELowpassFilter;
                    }
                    set
                    {
                        if (string.Equals(_LFELowpassFilter, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _LFELowpassFilter = value;
                        OnPropertyChanged("LFELowpassFilter");
                    }
                }

				/// <summary>
				/// The digits in the name carry straight into the element name
				/// Surround_90_Degree_Phase_Shift_Filter.
				/// </summary>
				private string _Surround90DegreePhaseShiftFilter;
				[XmlElement(ElementName = "Surround_90_Degree_Phase_Shift_Filter")]
				[Description("Surround 90 Degree Phase Shift Filter")]
				public string Surround90DegreePhaseShiftFilter
                {
                    get
                    {
                        return _Surround90DegreePhaseShiftFilter;
                    }
                    set
                    {
                        if (string.Equals(_Surround90DegreePhaseShiftFilter, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _Surround90DegreePhaseShiftFilter = value;
                        OnPropertyChanged("Surround90DegreePhaseShiftFilter");
                    }
                }

				/// <summary>
				/// The property name, the notice name and the XML element name are all the same
				/// string, underscores included.
				/// </summary>
				private string _Surround_3dB_Attenuator;
				[XmlElement(ElementName = "Surround_3dB_Attenuator")]
				[Description("Surround 3dB Attenuator")]
				public string Surround_3dB_Attenuator
                {
                    get
                    {
                        return _Surround_3dB_Attenuator;
                    }
                    set
                    {
                        if (string.Equals(_Surround_3dB_Attenuator, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _Surround_3dB_Attenuator = value;
                        OnPropertyChanged("Surround_3dB_Attenuator");
                    }
                }

				/// <summary>
				/// As with the field above, the C# name and the XML element name match exactly, so
				/// a rename must update ElementName and the notice string together.
				/// </summary>
				private string _RF_Overmodulation_Protection;
				[XmlElement(ElementName = "RF_Overmodulation_Protection")]
				[Description("RF Overmodulation Protection")]
				public string RF_Overmodulation_Protection
                {
                    get
                    {
                        return _RF_Overmodulation_Protection;
                    }
                    set
                    {
                        if (string.Equals(_RF_Overmodulation_Protection, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _RF_Overmodulation_Protection = value;
                        OnPropertyChanged("RF_Overmodulation_Protection");
                    }
                }
            }

        }

		/// <summary>
		/// AFD implements change notification itself instead of inheriting it, and holds a change
		/// count and a text description.
		/// </summary>
		public class AFD : INotifyPropertyChanged
		{
			private int _noOfChanges;
			private string _description;

			public int noOfChanges
			{
				get { return _noOfChanges; }
				set
				{
					// Integer equality decides the early return; assigning the current count, for
					// example 3 when 3 is stored, raises no notice.
					if (_noOfChanges == value)
						return;
					_noOfChanges = value;
					// nameof keeps the notice name in step with the property if the property is
					// renamed.
					OnPropertyChanged(nameof(noOfChanges));
				}
			}

			public string description
			{
				get { return _description; }
				set
				{
					// Ordinal comparison, as in ProgramData: null to null is silent, and null to
					// an empty string notifies.
					if (string.Equals(_description, value, StringComparison.Ordinal))
						return;
					_description = value;
					OnPropertyChanged(nameof(description));
				}
			}

			/// <summary>
			/// The field: target puts NonSerialized on the event's hidden backing field, so
			/// formatters that honour the attribute skip the subscriber delegates.
			/// </summary>
			[field: NonSerialized]
			public event PropertyChangedEventHandler PropertyChanged;

			public virtual void OnPropertyChanged(string propertyName)
			{
				// Copying the delegate to a local first means a subscriber removed between the
				// null check and the call cannot turn the call into a null invocation.
				PropertyChangedEventHandler handler = PropertyChanged;
				// The sender is this instance, and the event args carry only the property name.
				if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Plain holder for an AFD query outcome, with auto properties and no change notification.
		/// </summary>
		public class GetAFDResult
		{
			/// <summary>
			/// VALID_AFD is 0 and the other outcomes are negative. Casting an int gives the
			/// matching member, for example (Result)-2 is NO_CHANGE, but a cast of -3 also succeeds
			/// and yields an unnamed value.
			/// </summary>
			public enum Result
			{
				VALID_AFD = 0,

				NO_AFD_PRESENT = -1,

				NO_CHANGE = -2,
			}

			public Result result { get; set; }

			/// <summary>
			/// rawResult is a separate int, and nothing in this class keeps it in step with result.
			/// </summary>
			public int rawResult { get; set; }
			
			/// <summary>
			/// Reference to an AFD instance, with no default set here, so it starts null until
			/// assigned.
			/// </summary>
			public AFD afd { get; set; }
		}

		/// <summary>
		/// Same notification pattern as AFD, holding a program rating and a cgms string.
		/// </summary>
		public class ContentMeta : INotifyPropertyChanged
		{
			private string _programRating;
			private string _cgms;

			public string programRating
			{
				get { return _programRating; }
				set
				{
					// Ordinal comparison, so a change only in letter case still raises a notice.
					if (string.Equals(_programRating, value, StringComparison.Ordinal))
						return;
					_programRating = value;
					OnPropertyChanged(nameof(programRating));
				}
			}
			/// <summary>
			/// Raises its notice through nameof, so the name follows any rename.
			/// </summary>
			public string cgms
			{
				get { return _cgms; }
				set
				{
					if (string.Equals(_cgms, value, StringComparison.Ordinal))
						return;
					_cgms = value;
					OnPropertyChanged(nameof(cgms));
				}
			}

			/// <summary>
			/// Subscribers are kept out of serialization in the same way as in AFD.
			/// </summary>
			[field: NonSerialized]
			public event PropertyChangedEventHandler PropertyChanged;

			public virtual void OnPropertyChanged(string propertyName)
			{
				PropertyChangedEventHandler handler = PropertyChanged;
				if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Private nested class, so only code inside AXPlayerWrapper can create or read it; it has
		/// public mutable fields and no notification.
		/// </summary>
		private class CompositionData
		{
			/// <summary>
			/// The three index fields start at 0 like any int field.
			/// </summary>
			public int fileIndex;

			public int segmentIndex;

			public int sequenceIndex;

			/// <summary>
			/// The four time values are doubles whose units are not stated in this class.
			/// </summary>
			public double startTime;

			public double duration;

			public double seqStartTime;

			public double seqEndTime;

			/// <summary>
			/// Starts at -1 instead of the default 0, so code reading it can tell an unset value
			/// from an index of 0.
			/// </summary>
			public int createSegmentIndex = -1;

			/// <summary>
			/// Defaults to false when an instance is created.
			/// </summary>
			public bool isEmptyData;
		}
		
		/// <summary>
		/// Distinguishes the main player from the two players used for comparing a source with a
		/// result. DoesNotMatter is another version's name for the main player.
		/// </summary>
		public enum AXPlayerInstanceType
		{
			Main,
			CompareSource,
			CompareResult,
			/// <summary>
			/// Giving DoesNotMatter the value of Main makes the two compare equal (both 0). Which
			/// of the two names ToString returns for 0 is not guaranteed, so code should compare
			/// values, not name strings.
			/// </summary>
			DoesNotMatter = Main
		}

		/// <summary>
		/// Carries a load outcome as a numeric code, an optional enum code and a message, and
		/// raises change notices through the inherited OnPropertyChanged.
		/// </summary>
		public class LoadFileResult : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Unknown is 0, the default of the enum, but ErrCode is nullable, so null can stand
            /// apart from an explicit Unknown.
            /// </summary>
            public enum ErrorCode
            {
                Unknown = 0,

                StreamsPlayback_ReadStreamConfigError = 1
            }

            /// <summary>
            /// A uint, so the return code can never be negative, and it starts at 0.
            /// </summary>
            private uint _ReturnCode;

            /// <summary>
            /// Starts as null.
            /// </summary>
            private ErrorCode? _ErrCode;

            private string _ErrMsg;

            public uint ReturnCode
            {
                get
                {
                    return this._ReturnCode;
                }
                set
                {
                    // Equal values return early, so assigning 0 to a fresh instance raises
                    // nothing.
                    if (this._ReturnCode == value)
                    {
                        return;
                    }

                    this._ReturnCode = value;
                    this.OnPropertyChanged("ReturnCode");
                }
            }

            public ErrorCode? ErrCode
            {
                get
                {
                    return this._ErrCode;
                }
                set
                {
                    // Nullable.Equals treats two nulls as equal and null versus a value as
                    // unequal. For example, setting Unknown on a fresh instance changes null to 0
                    // and raises "ErrCode".
                    if (Nullable.Equals(this._ErrCode, value))
                    {
                        return;
                    }

                    this._ErrCode = value;
                    this.OnPropertyChanged("ErrCode");
                }
            }

            public string ErrMsg
            {
                get
                {
                    return this._ErrMsg;
                }
                set
                {
                    // Ordinal text comparison, with the same null and empty-string behaviour as
                    // the other string setters.
                    if (string.Equals(this._ErrMsg, value, StringComparison.Ordinal))
                    {
                        return;
                    }

                    this._ErrMsg = value;
                    this.OnPropertyChanged("ErrMsg");
                }
            }
        }

        /// <summary>
        /// Members have implicit values 0 to 4 in declaration order, so inserting a member in the
        /// middle shifts the numbers of those after it. The Description attribute supplies the
        /// display text.
        /// </summary>
        public enum ColorSpaceAndDepth
        {
            [Description("YCbCr 4:2:2 10-bits")]
            YUV_422_10bit,

            [Description("YCbCr 4:4:4 10-bits (3G)")]
            YUV_444_10bit,

            [Description("YCbCr 4:4:4 12-bits (3G)")]
            YUV_444_12bit,

            [Description("RGB 4:4:4 10-bits (3G)")]
            RGB_444_10bit,

            [Description("RGB 4:4:4 12-bits (3G)")]
            RGB_444_12bit,
        }

		/// <summary>
		/// Implicit values run 0 to 3 in declaration order, with FromMetadata as 0, which is also
		/// the enum's default value.
		/// </summary>
		public enum DefaultColourRangeForGraticulesAndTools
		{
			/// <summary>
			/// Read the legal range flag from the video stream metadata
			/// </summary>
			FromMetadata,

			/// <summary>
			/// Display Waveforms, Vectorscope, Histogram and False Colour as limited range [16-235]
			/// </summary>
			LimitedRange,

			/// <summary>
			/// Display Waveforms, Vectorscope, Histogram and False Colour as full range [0-255]
			/// </summary>
			FullRange,
			
			/// <summary>
			/// Display Waveforms, Vectorscope, Histogram and False Colour as full JPEG range [0-255]
			/// </summary>
			FullJPEGRange,
		}

		/// <summary>
		/// Plain int holder with public fields and no checks or notification, so callers must set
		/// the three values consistently themselves.
		/// </summary>
		public class AudioWaveformScrollInfo
		{
			public int minRange;

			public int maxRange;

			public int pageSize;
		}

		
		/// <summary>
		/// The values are set explicitly (Horz 0, Vert 1) rather than by position.
		/// </summary>
		public enum AudioWaveformScrollInfo_Bar
		{
			Horz = 0,

			Vert = 1
		}

		/// <summary>
		/// Implicit values 0 to 3, with VertZoomIn as 0.
		/// </summary>
		public enum AudioWaveformZoom_Action
		{
			VertZoomIn,

			VertZoomOut,

			HorzZoomIn,

			HorzZoomOut
		}

		/// <summary>
		/// The values are set explicitly and match the number of clicks in each name.
		/// </summary>
		public enum AudioWaveformClicked_Action
		{
			/// <summary>
			/// mouse down of 2 consecutive click but does not up yet
			/// </summary>
			DoubleClick = 2,

			/// <summary>
			/// Declared after DoubleClick but given the lower value, 1.
			/// </summary>
			SingleClick = 1
		}

		/// <summary>
		/// Each member is a distinct bit, so members combine with |. For example,
		/// OrientationHorizontal | ShowPeaks is 3, and (mode &amp; ShowPeaks) != 0 tests one bit.
		/// With no Flags attribute, ToString of 3 prints "3", not the member names.
		/// </summary>
		public enum AudioMeterModeFlags : int
		{
			/// <summary>
			/// 0 has no name, so a mode of 0 means none of the three bits are set.
			/// </summary>
			OrientationHorizontal = 0x1,
			ShowPeaks = 0x2,
			PeaksManualReset = 0x4,
		}

		/// <summary>
		/// A plain two-way choice, not bit flags: 0 selects RMS and 1 selects PEAK.
		/// </summary>
		public enum AudioMeterDBValueMode : int
		{
			RMS = 0,
			PEAK = 1
		}

		/// <summary>
		/// Two independent bits: AUDIO_PHASE | DB_SCALE gives 3, and 0 means neither is set.
		/// </summary>
		public enum AudioPhaseModeFlags : int
		{
			AUDIO_PHASE = 0x1,
			DB_SCALE = 0x2,
		}


		/// <summary>
		/// Implicit values 0 to 4, with Auto as 0 and the default.
		/// </summary>
		public enum AudioPhaseMeterSize
		{
			[Description("Auto")]
			Auto,

			[Description("Small")]
			Small,

			[Description("Medium")]
			Medium,

			[Description("Large")]
			Large,

			/// <summary>
			/// Size200x200 has no Description attribute, unlike the four members before it, so code
			/// that reads the attribute finds none for this member.
			/// </summary>
			Size200x200
		};


		/// <summary>
		/// Backed by uint with values starting at 1, so default(CompressedAudioCodec) is 0, which
		/// matches neither named codec.
		/// </summary>
		public enum CompressedAudioCodec : uint
		{
			DolbyDigital = 1u,

			DolbyDigitalPlus = 2u
		}
	}
}
