/*
 * Holds Dolby audio metadata as three nested data classes of AXPlayerWrapper: one for Dolby
 * Digital Plus, one for Dolby Atmos and one for a Dolby Atmos master. Each value is a property
 * whose setter first compares the incoming value with the stored one. Only when the two differ
 * does it write the backing field and then call OnPropertyChanged with that property's own name,
 * so listeners hear about real changes only. XmlElement attributes fix the element names that
 * XmlSerializer reads and writes, and Description attributes carry a readable label for each
 * value. Apart from SampleRate and DataRate, which are nullable integers, every property here is a
 * string kept exactly as given.
 */
namespace CommonControls.Code.MainPlayer.Data
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Xml.Serialization;

	using IXVELIO.Attributes;
	using IXVELIO.Object;

	public partial class AXPlayerWrapper
		: ObjectWithApplyDefaultValue, INotifyPropertyChanged
	{
		/// <summary>
		/// Metadata about dolby digital plus.
		/// </summary>
		public partial class DolbyDigitalPlusMetadata
			: ObjectWithApplyDefaultValue
		{
			/// <summary>
			/// Gets or sets the Lo/Ro Center Mix
			/// </summary>
			[XmlElement(ElementName = "LoRo_Center_Mix")]
			[Description("Lo/Ro Center Mix")]
			public string LoRoCenterMix
			{
				// Returns the stored text unchanged. No parsing, trimming or validation happens on
				// read, so callers get exactly what the setter last accepted.
				get
				{
					return _LoRoCenterMix;
				}

				set
				{
					// Ordinal comparison is exact and case-sensitive. A stored "On" and an
					// incoming "on" count as different and trigger a notification, while two nulls
					// count as equal and return early.
					if (string.Equals(_LoRoCenterMix, value, StringComparison.Ordinal))
					{
						return;
					}

					// The field is written before the notification so that any handler reading
					// LoRoCenterMix inside its callback already sees the new value. Swapping these
					// two lines would hand listeners the stale text.
					_LoRoCenterMix = value;
					OnPropertyChanged(nameof(LoRoCenterMix));
				}
			}

			/// <summary>
			/// Gets or sets the Lo/Ro Surround Mix
			/// </summary>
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
					// A null stored value and an incoming empty string are not equal under this
					// comparison. Going from null to "" therefore still raises a notification,
					// even though both may look blank on screen.
					if (string.Equals(_LoRoSurroundMix, value, StringComparison.Ordinal))
					{
						return;
					}

					_LoRoSurroundMix = value;
					OnPropertyChanged(nameof(LoRoSurroundMix));
				}
			}

			/// <summary>
			/// Gets or sets the Lt/Rt Center Mix
			/// </summary>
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
					// Assigning the same string twice notifies only once. The first call stores it
					// and notifies, and the second sees an ordinal match and returns here.
					if (string.Equals(_LtRtCenterMix, value, StringComparison.Ordinal))
					{
						return;
					}

					_LtRtCenterMix = value;
					OnPropertyChanged(nameof(LtRtCenterMix));
				}
			}

			/// <summary>
			/// Gets or sets the Lt/Rt Surround Mix
			/// </summary>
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
					// Trailing spaces matter in this check: "x" and "x " differ, so
					// whitespace-only edits are treated as real changes.
					if (string.Equals(_LtRtSurroundMix, value, StringComparison.Ordinal))
					{
						return;
					}

					_LtRtSurroundMix = value;
					OnPropertyChanged(nameof(LtRtSurroundMix));
				}
			}

			/// <summary>
			/// Gets or sets the Dolby Digital Surround EX Mode
			/// </summary>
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
					// The early return is what stops redundant PropertyChanged events when a whole
					// metadata set is reapplied with mostly unchanged values.
					if (string.Equals(_DolbyDigitalSurroundEXMode, value, StringComparison.Ordinal))
					{
						return;
					}

					_DolbyDigitalSurroundEXMode = value;
					OnPropertyChanged(nameof(DolbyDigitalSurroundEXMode));
				}
			}

			/// <summary>
			/// Gets or sets the ADC Type
			/// </summary>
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
					// No normalisation runs before the comparison, so the value is stored and
					// compared exactly as it arrives.
					if (string.Equals(_ADCType, value, StringComparison.Ordinal))
					{
						return;
					}

					_ADCType = value;
					OnPropertyChanged(nameof(ADCType));
				}
			}

			/// <summary>
			/// Gets or sets the Audio Production Info
			/// </summary>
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
					// Any string is accepted, including null. The class itself places no limit on
					// length or content.
					if (string.Equals(_AudioProductionInfo, value, StringComparison.Ordinal))
					{
						return;
					}

					_AudioProductionInfo = value;
					OnPropertyChanged(nameof(AudioProductionInfo));
				}
			}

			/// <summary>
			/// Gets or sets the Original Bitstream
			/// </summary>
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
					// Like every setter in this file, this guard only compares values. It does not
					// lock, so concurrent writers could interleave between the check and the
					// assignment.
					if (string.Equals(_OriginalBitstream, value, StringComparison.Ordinal))
					{
						return;
					}

					_OriginalBitstream = value;
					OnPropertyChanged(nameof(OriginalBitstream));
				}
			}

			/// <summary>
			/// Gets or sets the Copyright Bit
			/// </summary>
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
					OnPropertyChanged(nameof(CopyrightBit));
				}
			}

			/// <summary>
			/// Gets or sets the Extra BSI #1
			/// </summary>
			[XmlElement(ElementName = "Extra_BSI_1")]
			[Description("Extra BSI #1")]
			public string ExtraBSI1
			{
				get
				{
					return _ExtraBSI1;
				}

				set
				{
					// ExtraBSI1 and ExtraBSI2 are independent values. Changing one compares and
					// notifies only for that property.
					if (string.Equals(_ExtraBSI1, value, StringComparison.Ordinal))
					{
						return;
					}

					_ExtraBSI1 = value;
					OnPropertyChanged(nameof(ExtraBSI1));
				}
			}

			/// <summary>
			/// Gets or sets the Extra BSI #2
			/// </summary>
			[XmlElement(ElementName = "Extra_BSI_2")]
			[Description("Extra BSI #2")]
			public string ExtraBSI2
			{
				get
				{
					return _ExtraBSI2;
				}

				set
				{
					if (string.Equals(_ExtraBSI2, value, StringComparison.Ordinal))
					{
						return;
					}

					// The assignment comes first, then one notification naming ExtraBSI2. Nothing
					// else on the object is touched.
					_ExtraBSI2 = value;
					OnPropertyChanged(nameof(ExtraBSI2));
				}
			}
		}

		/// <summary>
		/// Contains metadata about Dolby Atmos.
		/// </summary>
		[Serializable]
		public class DolbyAtmosMetadata
			: ObjectWithApplyDefaultValue
		{
			/// <summary>
			/// These backing fields have no initializers, so each defaults to null. The properties
			/// below read and write them one-to-one.
			/// </summary>
			private string _DolbyAtmosDecoderVersion;
			private string _JOCData;
			private string _DynamicObjects;
			/// <summary>
			/// SampleRate and DataRate are int? rather than string. Null here means no value at
			/// all, and their setters use object.Equals instead of an ordinal string comparison.
			/// </summary>
			private int? _SampleRate;
			private int? _DataRate;
			private string _CodingMode;
			private string _LFEon;
			private string _DialNorm;
			private string _BitstreamMode;
			private string _EMDFMetadataPresent;
			private string _EMDFMetadataStatus;
			private string _IntelligentLoudnessStatus;
			private string _DialogueCorrected;
			private string _LoudnessRegulationType;
			private string _LoudnessCorrectionType;
			private string _ComplexityIndex;
			private string _LFEMixLevel;
			private string _CenterMixLevel;
			private string _SurroundMixLevel;
			private string _MixLevel;
			private string _DownmixPreference;
			private string _LoRoCenterMix;
			private string _LoRoSurroundMix;
			private string _LtRtCenterMix;
			private string _LtRtSurroundMix;
			private string _ADCType;
			private string _AudioProductionInfo;
			private string _OriginalBitstream;
			private string _CopyrightBit;

			/// <summary>
			/// Gets or sets the Dolby Atmos Decoder Version
			/// </summary>
			[XmlElement(ElementName = "Dolby_Atmos_Decoder_Version")]
			[Description("Dolby Atmos Decoder Version")]
			public string DolbyAtmosDecoderVersion
			{
				get
				{
					return _DolbyAtmosDecoderVersion;
				}

				set
				{
					// The decoder version is compared as plain text, so "1.0" and "1.00" are
					// different values and switching between them notifies.
					if (string.Equals(_DolbyAtmosDecoderVersion, value, StringComparison.Ordinal))
					{
						return;
					}

					_DolbyAtmosDecoderVersion = value;
					OnPropertyChanged(nameof(DolbyAtmosDecoderVersion));
				}
			}

			/// <summary>
			/// Gets or sets the JOC Data
			/// </summary>
			[XmlElement(ElementName = "JOC_Data")]
			[Description("JOC Data")]
			public string JOCData
			{
				get
				{
					return _JOCData;
				}

				set
				{
					// Same guard as the other string properties. Only a value that differs
					// ordinally from _JOCData reaches the assignment.
					if (string.Equals(_JOCData, value, StringComparison.Ordinal))
					{
						return;
					}

					_JOCData = value;
					OnPropertyChanged(nameof(JOCData));
				}
			}

			/// <summary>
			/// Gets or sets the Dynamic Objects
			/// </summary>
			[XmlElement(ElementName = "Dynamic_Objects")]
			[Description("Dynamic Objects")]
			public string DynamicObjects
			{
				get
				{
					return _DynamicObjects;
				}

				set
				{
					// Dynamic Objects is kept as text even if it holds a number. Changing "16" to
					// "016" counts as a change because no numeric comparison is made.
					if (string.Equals(_DynamicObjects, value, StringComparison.Ordinal))
					{
						return;
					}

					_DynamicObjects = value;
					OnPropertyChanged(nameof(DynamicObjects));
				}
			}

			/// <summary>
			/// Gets or sets the Sample Rate
			/// </summary>
			[XmlElement(ElementName = "Sample_Rate")]
			[Description("Sample Rate")]
			[DisplayWithFormatInUnits("{0:0.0} {1}Hz", false, false)]
			public int? SampleRate
			{
				// Returns the raw integer. The format string in the attribute above names Hz as
				// the unit, but this property does no conversion or rounding itself.
				get
				{
					return _SampleRate;
				}

				set
				{
					// object.Equals covers the nullable cases. Null against null returns true and
					// skips the notification, and null against 48000 returns false. 48000 against
					// 48000 compares the boxed integers by value and returns true.
					if (Equals(_SampleRate, value))
					{
						return;
					}

					_SampleRate = value;
					// Listeners get the name SampleRate after the field already holds the new
					// number or null.
					OnPropertyChanged(nameof(SampleRate));
				}
			}

			/// <summary>
			/// Gets or sets the Data Rate
			/// </summary>
			[XmlElement(ElementName = "Data_Rate")]
			[Description("Data Rate")]
			[DisplayWithFormatInUnits("{0:0.000} {1}bps", false, true)]
			public int? DataRate
			{
				// The value is stored as a whole number. The "0.000" pattern in the attribute's
				// format string concerns only how it may be shown, not what is stored.
				get
				{
					return _DataRate;
				}

				set
				{
					// Replacing 640000 with 640000 raises nothing here. Clearing to null from any
					// number does raise a notification, since null and a boxed value are never
					// equal.
					if (Equals(_DataRate, value))
					{
						return;
					}

					_DataRate = value;
					OnPropertyChanged(nameof(DataRate));
				}
			}

			/// <summary>
			/// Gets or sets the Coding Mode
			/// </summary>
			[XmlElement(ElementName = "Coding_Mode")]
			[Description("Coding Mode")]
			public string CodingMode
			{
				get
				{
					return _CodingMode;
				}

				set
				{
					// Coding mode is free text. The setter accepts any string and rejects nothing.
					if (string.Equals(_CodingMode, value, StringComparison.Ordinal))
					{
						return;
					}

					_CodingMode = value;
					OnPropertyChanged(nameof(CodingMode));
				}
			}

			/// <summary>
			/// Gets or sets the LFE on
			/// </summary>
			[XmlElement(ElementName = "LFE_On")]
			[Description("LFE on")]
			public string LFEon
			{
				get
				{
					return _LFEon;
				}

				set
				{
					// LFEon holds text rather than a bool, so "Yes", "yes" and "1" are all
					// distinct stored values.
					if (string.Equals(_LFEon, value, StringComparison.Ordinal))
					{
						return;
					}

					_LFEon = value;
					OnPropertyChanged(nameof(LFEon));
				}
			}

			/// <summary>
			/// Gets or sets the Dialnorm
			/// </summary>
			[XmlElement(ElementName = "Dial_Norm")]
			[Description("Dialnorm")]
			public string DialNorm
			{
				get
				{
					return _DialNorm;
				}

				set
				{
					// Dialnorm is stored as a string, so no numeric range is enforced. "-31" and
					// "-31 dB" are simply different strings.
					if (string.Equals(_DialNorm, value, StringComparison.Ordinal))
					{
						return;
					}

					_DialNorm = value;
					OnPropertyChanged(nameof(DialNorm));
				}
			}

			/// <summary>
			/// Gets or sets the Bitstream Mode
			/// </summary>
			[XmlElement(ElementName = "Bitstream_Mode")]
			[Description("Bitstream Mode")]
			public string BitstreamMode
			{
				get
				{
					return _BitstreamMode;
				}

				set
				{
					// Bitstream Mode follows the same compare, assign, notify order as the other
					// properties.
					if (string.Equals(_BitstreamMode, value, StringComparison.Ordinal))
					{
						return;
					}

					_BitstreamMode = value;
					OnPropertyChanged(nameof(BitstreamMode));
				}
			}

			/// <summary>
			/// Gets or sets the EMDF Metadata Present
			/// </summary>
			[XmlElement(ElementName = "EMDF_Metadata_Present")]
			[Description("EMDF Metadata Present")]
			public string EMDFMetadataPresent
			{
				get
				{
					return _EMDFMetadataPresent;
				}

				set
				{
					// EMDF Metadata Present and EMDF Metadata Status are separate properties.
					// Setting one never changes or notifies the other.
					if (string.Equals(_EMDFMetadataPresent, value, StringComparison.Ordinal))
					{
						return;
					}

					_EMDFMetadataPresent = value;
					OnPropertyChanged(nameof(EMDFMetadataPresent));
				}
			}

			/// <summary>
			/// Gets or sets the EMDF Metadata Status
			/// </summary>
			[XmlElement(ElementName = "EMDF_Metadata_Status")]
			[Description("EMDF Metadata Status")]
			public string EMDFMetadataStatus
			{
				get
				{
					return _EMDFMetadataStatus;
				}

				set
				{
					if (string.Equals(_EMDFMetadataStatus, value, StringComparison.Ordinal))
					{
						return;
					}

					_EMDFMetadataStatus = value;
					OnPropertyChanged(nameof(EMDFMetadataStatus));
				}
			}

			/// <summary>
			/// Gets or sets the Intelligent Loudness Status
			/// </summary>
			[XmlElement(ElementName = "Intelligent_Loudness_Status")]
			[Description("Intelligent Loudness Status")]
			public string IntelligentLoudnessStatus
			{
				get
				{
					return _IntelligentLoudnessStatus;
				}

				set
				{
					// As elsewhere, the comparison runs before any write, so a rejected identical
					// value leaves both the field and the listeners untouched.
					if (string.Equals(_IntelligentLoudnessStatus, value, StringComparison.Ordinal))
					{
						return;
					}

					_IntelligentLoudnessStatus = value;
					OnPropertyChanged(nameof(IntelligentLoudnessStatus));
				}
			}

			/// <summary>
			/// Gets or sets the Dialogue Corrected
			/// </summary>
			[XmlElement(ElementName = "Dialogue_Corrected")]
			[Description("Dialogue Corrected")]
			public string DialogueCorrected
			{
				get
				{
					return _DialogueCorrected;
				}

				set
				{
					// Dialogue Corrected is compared ordinally, which means "Yes" and "YES" count
					// as different values.
					if (string.Equals(_DialogueCorrected, value, StringComparison.Ordinal))
					{
						return;
					}

					_DialogueCorrected = value;
					OnPropertyChanged(nameof(DialogueCorrected));
				}
			}

			/// <summary>
			/// Gets or sets the Loudness Regulation Type
			/// </summary>
			[XmlElement(ElementName = "Loudness_Regulation_Type")]
			[Description("Loudness Regulation Type")]
			public string LoudnessRegulationType
			{
				get
				{
					return _LoudnessRegulationType;
				}

				set
				{
					// The loudness regulation and correction types are independent strings with no
					// cross-check between them.
					if (string.Equals(_LoudnessRegulationType, value, StringComparison.Ordinal))
					{
						return;
					}

					_LoudnessRegulationType = value;
					OnPropertyChanged(nameof(LoudnessRegulationType));
				}
			}

			/// <summary>
			/// Gets or sets the Loudness Correction Type
			/// </summary>
			[XmlElement(ElementName = "Loudness_Correction_Type")]
			[Description("Loudness Correction Type")]
			public string LoudnessCorrectionType
			{
				get
				{
					return _LoudnessCorrectionType;
				}

				set
				{
					if (string.Equals(_LoudnessCorrectionType, value, StringComparison.Ordinal))
					{
						return;
					}

					_LoudnessCorrectionType = value;
					OnPropertyChanged(nameof(LoudnessCorrectionType));
				}
			}

			/// <summary>
			/// Gets or sets the Complexity Index
			/// </summary>
			[XmlElement(ElementName = "Complexity_Index")]
			[Description("Complexity Index")]
			public string ComplexityIndex
			{
				get
				{
					return _ComplexityIndex;
				}

				set
				{
					// The complexity index stays a string, so "10" and "10.0" are treated as two
					// different values.
					if (string.Equals(_ComplexityIndex, value, StringComparison.Ordinal))
					{
						return;
					}

					_ComplexityIndex = value;
					OnPropertyChanged(nameof(ComplexityIndex));
				}
			}

			/// <summary>
			/// Gets or sets the LFE Mix Level
			/// </summary>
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
					// The LFE, center, surround and general mix levels are stored separately.
					// Changing one notifies only under its own name.
					if (string.Equals(_LFEMixLevel, value, StringComparison.Ordinal))
					{
						return;
					}

					_LFEMixLevel = value;
					OnPropertyChanged(nameof(LFEMixLevel));
				}
			}

			/// <summary>
			/// Gets or sets the Center Mix Level
			/// </summary>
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
					OnPropertyChanged(nameof(CenterMixLevel));
				}
			}

			/// <summary>
			/// Gets or sets the Surround Mix Level
			/// </summary>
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
					OnPropertyChanged(nameof(SurroundMixLevel));
				}
			}

			/// <summary>
			/// Gets or sets the Mix Level
			/// </summary>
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
					// MixLevel is independent of LFEMixLevel, CenterMixLevel and SurroundMixLevel.
					// Setting it does not derive or update any of them.
					if (string.Equals(_MixLevel, value, StringComparison.Ordinal))
					{
						return;
					}

					_MixLevel = value;
					OnPropertyChanged(nameof(MixLevel));
				}
			}

			/// <summary>
			/// Gets or sets the Downmix Preference
			/// </summary>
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
					// The downmix preference is kept verbatim and compared exactly, like the mix
					// levels.
					if (string.Equals(_DownmixPreference, value, StringComparison.Ordinal))
					{
						return;
					}

					_DownmixPreference = value;
					OnPropertyChanged(nameof(DownmixPreference));
				}
			}

			/// <summary>
			/// Gets or sets the Lo/Ro Center Mix
			/// </summary>
			[XmlElement(ElementName = "LoRo_Center_Mix")]
			[Description("Lo/Ro Center Mix")]
			public string LoRoCenterMix
			{
				// These Lo/Ro and Lt/Rt properties reuse the element names of the Dolby Digital
				// Plus class. XmlSerializer resolves element names per type, so the two classes do
				// not clash, and editing one class leaves the other unchanged.
				get
				{
					return _LoRoCenterMix;
				}

				set
				{
					// An identical Lo/Ro center mix value returns here without raising
					// PropertyChanged.
					if (string.Equals(_LoRoCenterMix, value, StringComparison.Ordinal))
					{
						return;
					}

					_LoRoCenterMix = value;
					OnPropertyChanged(nameof(LoRoCenterMix));
				}
			}

			/// <summary>
			/// Gets or sets the Lo/Ro Surround Mix
			/// </summary>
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
					OnPropertyChanged(nameof(LoRoSurroundMix));
				}
			}

			/// <summary>
			/// Gets or sets the Lt/Rt Center Mix
			/// </summary>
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
					// The Lt/Rt center mix is a separate value from the Lo/Ro center mix, with its
					// own field and notification.
					if (string.Equals(_LtRtCenterMix, value, StringComparison.Ordinal))
					{
						return;
					}

					_LtRtCenterMix = value;
					OnPropertyChanged(nameof(LtRtCenterMix));
				}
			}

			/// <summary>
			/// Gets or sets the Lt/Rt Surround Mix
			/// </summary>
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
					OnPropertyChanged(nameof(LtRtSurroundMix));
				}
			}

			/// <summary>
			/// Gets or sets the ADC Type
			/// </summary>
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
					OnPropertyChanged(nameof(ADCType));
				}
			}

			/// <summary>
			/// Gets or sets the Audio Production Info
			/// </summary>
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
					OnPropertyChanged(nameof(AudioProductionInfo));
				}
			}

			/// <summary>
			/// Gets or sets the Original Bitstream
			/// </summary>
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
					// Ordinal equality is the only check. Null, empty and any other text are all
					// accepted as new values.
					if (string.Equals(_OriginalBitstream, value, StringComparison.Ordinal))
					{
						return;
					}

					_OriginalBitstream = value;
					OnPropertyChanged(nameof(OriginalBitstream));
				}
			}

			/// <summary>
			/// Gets or sets the Copyright Bit
			/// </summary>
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
					OnPropertyChanged(nameof(CopyrightBit));
				}
			}
		}

		/// <summary>
		/// Contains metadata about Dolby Atmos Master.
		/// </summary>
		[Serializable]
		public partial class DolbyAtmosMasterMetadata
			: ObjectWithApplyDefaultValue
		{
			/// <summary>
			/// These backing fields have no initializers, so each defaults to null. The property
			/// names below keep the underscores of these fields and of their XML element names.
			/// </summary>
			private string _Master_Type;
			private string _Master_Type_Version;
			private string _Audio_Sample_Rate;
			private string _Audio_Sample_Format;
			private string _Channel_Count;
			private string _Object_Count;
			private string _Bed_Count;
			private string _Field08;
			private string _Field09;
			private string _Field10;
			private string _Field11;
			private string _Field12;
			private string _Field13;
			private string _Field14;
			private string _Field15;
			private string _Field16;
			private string _Field17;
			private string _Field18;
			private string _Field19;
			private string _Field20;
			private string _Field21;
			private string _Field22;
			private string _Field23;
			private string _Field24;
			private string _Field25;
			private string _Field26;
			private string _Field27;
			private string _Field28;
			private string _Field29;
			private string _Field30;
			private string _Field31;
			private string _Field32;
			private string _Field33;
			private string _Field34;
			private List<ChannelInformation> _Channels;

			/// <summary>
			/// Gets or sets the Master Type
			/// </summary>
			[XmlElement(ElementName = "Master_Type")]
			[Description("Master Type")]
			public string Master_Type
			{
				// Returns the stored master type text as-is.
				get
				{
					return _Master_Type;
				}

				set
				{
					// Same ordinal guard as the other classes. An unchanged value, including null
					// replacing null, returns without notifying.
					if (string.Equals(_Master_Type, value, StringComparison.Ordinal))
					{
						return;
					}

					_Master_Type = value;
					// nameof(Master_Type) yields "Master_Type" with its underscore, so listeners
					// receive exactly this name.
					OnPropertyChanged(nameof(Master_Type));
				}
			}

			/// <summary>
			/// Gets or sets the Master Type Version
			/// </summary>
			[XmlElement(ElementName = "Master_Type_Version")]
			[Description("Master Type Version")]
			public string Master_Type_Version
			{
				get
				{
					return _Master_Type_Version;
				}

				set
				{
					// A version string is compared as text, so "2" and "2.0" count as different
					// and switching between them notifies.
					if (string.Equals(_Master_Type_Version, value, StringComparison.Ordinal))
					{
						return;
					}

					_Master_Type_Version = value;
					OnPropertyChanged(nameof(Master_Type_Version));
				}
			}

			/// <summary>
			/// Gets or sets the Audio Sample Rate
			/// </summary>
			[XmlElement(ElementName = "Audio_Sample_Rate")]
			[Description("Audio Sample Rate")]
			public string Audio_Sample_Rate
			{
				get
				{
					return _Audio_Sample_Rate;
				}

				set
				{
					// Unlike DolbyAtmosMetadata.SampleRate, this rate is a string. It is compared
					// ordinally, and any text such as "48000" or "48 kHz" is stored as given.
					if (string.Equals(_Audio_Sample_Rate, value, StringComparison.Ordinal))
					{
						return;
					}

					_Audio_Sample_Rate = value;
					OnPropertyChanged(nameof(Audio_Sample_Rate));
				}
			}

			/// <summary>
			/// Gets or sets the Audio Sample Format
			/// </summary>
			[XmlElement(ElementName = "Audio_Sample_Format")]
			[Description("Audio Sample Format")]
			public string Audio_Sample_Format
			{
				get
				{
					return _Audio_Sample_Format;
				}

				set
				{
					// The sample format is free text, with no set of allowed values checked here.
					if (string.Equals(_Audio_Sample_Format, value, StringComparison.Ordinal))
					{
						return;
					}

					_Audio_Sample_Format = value;
					OnPropertyChanged(nameof(Audio_Sample_Format));
				}
			}

			/// <summary>
			/// Gets or sets the Channel Count
			/// </summary>
			[XmlElement(ElementName = "Channel_Count")]
			[Description("Channel Count")]
			public string Channel_Count
			{
				get
				{
					return _Channel_Count;
				}

				set
				{
					// Counts are stored as strings, so "12" and "012" are distinct values, and
					// changing one to the other raises a notification. No numeric check is made.
					if (string.Equals(_Channel_Count, value, StringComparison.Ordinal))
					{
						return;
					}

					_Channel_Count = value;
					OnPropertyChanged(nameof(Channel_Count));
				}
			}

			/// <summary>
			/// Gets or sets the Object Count
			/// </summary>
			[XmlElement(ElementName = "Object_Count")]
			[Description("Object Count")]
			public string Object_Count
			{
				get
				{
					return _Object_Count;
				}

				set
				{
					// The object count is not checked against Channel_Count or Bed_Count. Each
					// count is set and notified independently.
					if (string.Equals(_Object_Count, value, StringComparison.Ordinal))
					{
						return;
					}

					_Object_Count = value;
					OnPropertyChanged(nameof(Object_Count));
				}
			}

			/// <summary>
			/// Gets or sets the Bed Count
			/// </summary>
			[XmlElement(ElementName = "Bed_Count")]
			[Description("Bed Count")]
			public string Bed_Count
			{
				get
				{
					return _Bed_Count;
				}

				set
				{
					if (string.Equals(_Bed_Count, value, StringComparison.Ordinal))
					{
						return;
					}

					_Bed_Count = value;
					// Notifies under the name Bed_Count after the new value is stored, matching
					// the order used by every setter in this file.
					OnPropertyChanged(nameof(Bed_Count));
				}
			}
		}
	}

	}
