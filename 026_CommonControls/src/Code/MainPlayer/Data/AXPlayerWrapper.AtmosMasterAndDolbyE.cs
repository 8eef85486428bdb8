/*
 * Holds two sets of audio metadata as nested classes inside AXPlayerWrapper:
 * DolbyAtmosMasterMetadata, which carries a list of ChannelInformation entries, and
 * DolbyEMetadata, which carries a list of ProgramData entries. Almost every value is kept as text.
 * Each setter compares the new value with the stored one and calls OnPropertyChanged with the
 * property's own name only when they differ, so listeners are not told about writes that change
 * nothing. Description attributes give display labels, and XmlElement attributes fix the element
 * names an XmlSerializer reads and writes, which do not always match the property names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IXVELIO.Attributes;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.Data;

public partial class AXPlayerWrapper : ObjectWithApplyDefaultValue, INotifyPropertyChanged
{
    public partial class DolbyAtmosMasterMetadata : ObjectWithApplyDefaultValue
    {
        /// <summary>
        /// One channel entry in the Atmos metadata, with three text values and no logic beyond
        /// change notification; instances are held in DolbyAtmosMasterMetadata.Channel_Information.
        /// </summary>
        public class ChannelInformation : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// The three backing fields start as null, so a new entry reports null for each value
            /// until a setter or deserialization fills it in.
            /// </summary>
            private string sourceChannelIndex;
            private string name;
            private string groupName;

            /// <summary>
            /// The channel index is stored as text rather than a number, so values such as "01" and
            /// "1" count as different and no range is checked here.
            /// </summary>
            [Description("Source Channel Index")]
            [XmlElement("Source_Channel_Index")]
            public string Source_Channel_Index
            {
                get
                {
                    return sourceChannelIndex;
                }
                set
                {
                    // The ordinal comparison is case-sensitive and treats null as equal to null.
                    // Setting "ch1" over "CH1" raises a notification, null over null does not, and
                    // null over an empty string does.
                    if (!string.Equals(sourceChannelIndex, value, StringComparison.Ordinal))
                    {
                        sourceChannelIndex = value;
                        OnPropertyChanged("Source_Channel_Index");
                    }
                }
            }

            /// <summary>
            /// Serialized under the element "Name", the same as the property name, and notifies
            /// under "Name".
            /// </summary>
            [Description("Name")]
            [XmlElement("Name")]
            public string Name
            {
                get
                {
                    return name;
                }
                set
                {
                    if (!string.Equals(name, value, StringComparison.Ordinal))
                    {
                        name = value;
                        OnPropertyChanged("Name");
                    }
                }
            }

            /// <summary>
            /// Serialized as "Group_Name"; like the other two values it is free text, and nothing
            /// here ties channels that share a group name together.
            /// </summary>
            [Description("Group Name")]
            [XmlElement("Group_Name")]
            public string Group_Name
            {
                get
                {
                    return groupName;
                }
                set
                {
                    if (!string.Equals(groupName, value, StringComparison.Ordinal))
                    {
                        groupName = value;
                        OnPropertyChanged("Group_Name");
                    }
                }
            }
        }

        /// <summary>
        /// Each Atmos master property below follows the same pattern: a private field named after
        /// the property with a leading underscore, a getter that returns it, and a setter that
        /// assigns and notifies only on an ordinal change.
        /// </summary>
        private string _Bed_Widths;
        [Description("Bed Widths")]
        [XmlElement("Bed_Widths")]
        public string Bed_Widths
        {
            get
            {
                return _Bed_Widths;
            }
            set
            {
                // With an ordinal comparison, writing the same text twice raises one notification
                // at most, which keeps bound views from refreshing on repeated identical loads.
                if (!string.Equals(_Bed_Widths, value, StringComparison.Ordinal))
                {
                    _Bed_Widths = value;
                    OnPropertyChanged("Bed_Widths");
                }
            }
        }

        /// <summary>
        /// Stored as text, not as a bool, so whatever wording the source uses is kept unchanged and
        /// no parsing happens on the way in.
        /// </summary>
        private string _Created_With_Dolby_Tools;
        [Description("Created With Dolby Tools")]
        [XmlElement("Created_With_Dolby_Tools")]
        public string Created_With_Dolby_Tools
        {
            get
            {
                return _Created_With_Dolby_Tools;
            }
            set
            {
                if (!string.Equals(_Created_With_Dolby_Tools, value, StringComparison.Ordinal))
                {
                    _Created_With_Dolby_Tools = value;
                    OnPropertyChanged("Created_With_Dolby_Tools");
                }
            }
        }

        /// <summary>
        /// Tool name and tool version are two separate properties and are never combined here; a
        /// reader that wants both must read each one.
        /// </summary>
        private string _Creation_Tool;
        [Description("Creation Tool")]
        [XmlElement("Creation_Tool")]
        public string Creation_Tool
        {
            get
            {
                return _Creation_Tool;
            }
            set
            {
                if (!string.Equals(_Creation_Tool, value, StringComparison.Ordinal))
                {
                    _Creation_Tool = value;
                    OnPropertyChanged("Creation_Tool");
                }
            }
        }

        /// <summary>
        /// The version is kept as text, so comparing two versions goes by characters and not by
        /// number: "10" and "9" are only equal or unequal, never ordered.
        /// </summary>
        private string _Creation_Tool_Version;
        [Description("Creation Tool Version")]
        [XmlElement("Creation_Tool_Version")]
        public string Creation_Tool_Version
        {
            get
            {
                return _Creation_Tool_Version;
            }
            set
            {
                if (!string.Equals(_Creation_Tool_Version, value, StringComparison.Ordinal))
                {
                    _Creation_Tool_Version = value;
                    OnPropertyChanged("Creation_Tool_Version");
                }
            }
        }

        /// <summary>
        /// Renderer name and renderer version are paired the same way as the creation tool and its
        /// version above.
        /// </summary>
        private string _Monitor_Renderer;
        [Description("Monitor Renderer")]
        [XmlElement("Monitor_Renderer")]
        public string Monitor_Renderer
        {
            get
            {
                return _Monitor_Renderer;
            }
            set
            {
                if (!string.Equals(_Monitor_Renderer, value, StringComparison.Ordinal))
                {
                    _Monitor_Renderer = value;
                    OnPropertyChanged("Monitor_Renderer");
                }
            }
        }

        /// <summary>
        /// The version string is stored exactly as given; no trimming or formatting happens before
        /// the equality check.
        /// </summary>
        private string _Monitor_Renderer_Version;
        [Description("Monitor Renderer Version")]
        [XmlElement("Monitor_Renderer_Version")]
        public string Monitor_Renderer_Version
        {
            get
            {
                return _Monitor_Renderer_Version;
            }
            set
            {
                if (!string.Equals(_Monitor_Renderer_Version, value, StringComparison.Ordinal))
                {
                    _Monitor_Renderer_Version = value;
                    OnPropertyChanged("Monitor_Renderer_Version");
                }
            }
        }

        /// <summary>
        /// Content type is free text; no list of allowed values is enforced by this setter.
        /// </summary>
        private string _Content_Type;
        [Description("Content Type")]
        [XmlElement("Content_Type")]
        public string Content_Type
        {
            get
            {
                return _Content_Type;
            }
            set
            {
                if (!string.Equals(_Content_Type, value, StringComparison.Ordinal))
                {
                    _Content_Type = value;
                    OnPropertyChanged("Content_Type");
                }
            }
        }

        /// <summary>
        /// The property name and the XML element name differ: the property is Video_Frame_Rate, but
        /// it is read and written as "Frame_Rate" and labelled "Frame Rate". Renaming either one
        /// changes the file format or the bindings separately.
        /// </summary>
        private string _Video_Frame_Rate;
        [Description("Frame Rate")]
        [XmlElement("Frame_Rate")]
        public string Video_Frame_Rate
        {
            get
            {
                return _Video_Frame_Rate;
            }
            set
            {
                // The comparison is on text, so "24" and "24.0" count as different rates and raise
                // a notification.
                if (!string.Equals(_Video_Frame_Rate, value, StringComparison.Ordinal))
                {
                    _Video_Frame_Rate = value;
                    // The notification uses the property name, not the XML element name, so
                    // listeners must watch for "Video_Frame_Rate".
                    OnPropertyChanged("Video_Frame_Rate");
                }
            }
        }

        /// <summary>
        /// The sample counts are strings, so arithmetic on them needs parsing by the caller; a
        /// value that does not parse is still stored as is.
        /// </summary>
        private string _Latency_Samples;
        [Description("Latency Samples")]
        [XmlElement("Latency_Samples")]
        public string Latency_Samples
        {
            get
            {
                return _Latency_Samples;
            }
            set
            {
                if (!string.Equals(_Latency_Samples, value, StringComparison.Ordinal))
                {
                    _Latency_Samples = value;
                    OnPropertyChanged("Latency_Samples");
                }
            }
        }

        /// <summary>
        /// Master_Samples and Master_Length are independent text values; setting one does not
        /// update or check the other.
        /// </summary>
        private string _Master_Samples;
        [Description("Master Samples")]
        [XmlElement("Master_Samples")]
        public string Master_Samples
        {
            get
            {
                return _Master_Samples;
            }
            set
            {
                if (!string.Equals(_Master_Samples, value, StringComparison.Ordinal))
                {
                    _Master_Samples = value;
                    OnPropertyChanged("Master_Samples");
                }
            }
        }

        /// <summary>
        /// Master length is stored as given, in whatever unit or format the source provided.
        /// </summary>
        private string _Master_Length;
        [Description("Master Length")]
        [XmlElement("Master_Length")]
        public string Master_Length
        {
            get
            {
                return _Master_Length;
            }
            set
            {
                if (!string.Equals(_Master_Length, value, StringComparison.Ordinal))
                {
                    _Master_Length = value;
                    OnPropertyChanged("Master_Length");
                }
            }
        }

        /// <summary>
        /// Start time is text, so no time or timecode validation happens when it is assigned.
        /// </summary>
        private string _Start_Time;
        [Description("Start Time")]
        [XmlElement("Start_Time")]
        public string Start_Time
        {
            get
            {
                return _Start_Time;
            }
            set
            {
                if (!string.Equals(_Start_Time, value, StringComparison.Ordinal))
                {
                    _Start_Time = value;
                    OnPropertyChanged("Start_Time");
                }
            }
        }

        /// <summary>
        /// Like Video_Frame_Rate, the property name differs from the serialized element: it is read
        /// and written as "First_Frame_Of_Action" but notifies under "First_Action_Time".
        /// </summary>
        private string _First_Action_Time;
        [Description("First Frame of Action")]
        [XmlElement("First_Frame_Of_Action")]
        public string First_Action_Time
        {
            get
            {
                return _First_Action_Time;
            }
            set
            {
                if (!string.Equals(_First_Action_Time, value, StringComparison.Ordinal))
                {
                    _First_Action_Time = value;
                    OnPropertyChanged("First_Action_Time");
                }
            }
        }

        /// <summary>
        /// The flag is a string rather than a bool, so "true", "True" and "1" are all kept as
        /// distinct values and switching between them raises a notification.
        /// </summary>
        private string _Is_Partially_Processed;
        [Description("Is Partially Processed")]
        [XmlElement("Is_Partially_Processed")]
        public string Is_Partially_Processed
        {
            get
            {
                return _Is_Partially_Processed;
            }
            set
            {
                if (!string.Equals(_Is_Partially_Processed, value, StringComparison.Ordinal))
                {
                    _Is_Partially_Processed = value;
                    OnPropertyChanged("Is_Partially_Processed");
                }
            }
        }

        /// <summary>
        /// Stored as text in the same way as Is_Partially_Processed; nothing here turns it into a
        /// boolean.
        /// </summary>
        private string _Is_Position_Smoothed;
        [Description("Is Position Smoothed")]
        [XmlElement("Is_Position_Smoothed")]
        public string Is_Position_Smoothed
        {
            get
            {
                return _Is_Position_Smoothed;
            }
            set
            {
                if (!string.Equals(_Is_Position_Smoothed, value, StringComparison.Ordinal))
                {
                    _Is_Position_Smoothed = value;
                    OnPropertyChanged("Is_Position_Smoothed");
                }
            }
        }

        /// <summary>
        /// This master-level DialNorm is separate from ProgramData.DialNorm in the Dolby E
        /// metadata; the two share a name but live in different classes and are serialized under
        /// different element names.
        /// </summary>
        private string _DialNorm;
        [Description("DialNorm")]
        [XmlElement("DialNorm")]
        public string DialNorm
        {
            get
            {
                return _DialNorm;
            }
            set
            {
                if (!string.Equals(_DialNorm, value, StringComparison.Ordinal))
                {
                    _DialNorm = value;
                    OnPropertyChanged("DialNorm");
                }
            }
        }

        /// <summary>
        /// Room width, length and height are three separate text values; none is checked against
        /// the others or converted to a number.
        /// </summary>
        private string _Room_Width;
        [Description("Room Width")]
        [XmlElement("Room_Width")]
        public string Room_Width
        {
            get
            {
                return _Room_Width;
            }
            set
            {
                if (!string.Equals(_Room_Width, value, StringComparison.Ordinal))
                {
                    _Room_Width = value;
                    OnPropertyChanged("Room_Width");
                }
            }
        }

        /// <summary>
        /// Serialized as "Room_Length"; it follows the same change-only notification as its
        /// neighbours.
        /// </summary>
        private string _Room_Length;
        [Description("Room Length")]
        [XmlElement("Room_Length")]
        public string Room_Length
        {
            get
            {
                return _Room_Length;
            }
            set
            {
                if (!string.Equals(_Room_Length, value, StringComparison.Ordinal))
                {
                    _Room_Length = value;
                    OnPropertyChanged("Room_Length");
                }
            }
        }

        /// <summary>
        /// Serialized as "Room_Height"; an empty string and null are treated as different values.
        /// </summary>
        private string _Room_Height;
        [Description("Room Height")]
        [XmlElement("Room_Height")]
        public string Room_Height
        {
            get
            {
                return _Room_Height;
            }
            set
            {
                if (!string.Equals(_Room_Height, value, StringComparison.Ordinal))
                {
                    _Room_Height = value;
                    OnPropertyChanged("Room_Height");
                }
            }
        }

        /// <summary>
        /// The three monitored spatial processing properties (mode, bed config and element count)
        /// are set independently; changing the mode does not clear or check the other two.
        /// </summary>
        private string _Monitored_Spatial_Processing_Mode;
        [Description("Monitored Spatial Processing Mode")]
        [XmlElement("Monitored_Spatial_Processing_Mode")]
        public string Monitored_Spatial_Processing_Mode
        {
            get
            {
                return _Monitored_Spatial_Processing_Mode;
            }
            set
            {
                if (!string.Equals(_Monitored_Spatial_Processing_Mode, value, StringComparison.Ordinal))
                {
                    _Monitored_Spatial_Processing_Mode = value;
                    OnPropertyChanged("Monitored_Spatial_Processing_Mode");
                }
            }
        }

        private string _Monitored_Spatial_Processing_Bed_Config;
        [Description("Monitored Spatial Processing Bed Config")]
        [XmlElement("Monitored_Spatial_Processing_Bed_Config")]
        public string Monitored_Spatial_Processing_Bed_Config
        {
            get
            {
                return _Monitored_Spatial_Processing_Bed_Config;
            }
            set
            {
                if (!string.Equals(_Monitored_Spatial_Processing_Bed_Config, value, StringComparison.Ordinal))
                {
                    _Monitored_Spatial_Processing_Bed_Config = value;
                    OnPropertyChanged("Monitored_Spatial_Processing_Bed_Config");
                }
            }
        }

        /// <summary>
        /// The element count is kept as text, so a count that is not numeric is accepted and
        /// stored.
        /// </summary>
        private string _Monitored_Spatial_Processing_Element_Count;
        [Description("Monitored Spatial Processing Element Count")]
        [XmlElement("Monitored_Spatial_Processing_Element_Count")]
        public string Monitored_Spatial_Processing_Element_Count
        {
            get
            {
                return _Monitored_Spatial_Processing_Element_Count;
            }
            set
            {
                if (!string.Equals(_Monitored_Spatial_Processing_Element_Count, value, StringComparison.Ordinal))
                {
                    _Monitored_Spatial_Processing_Element_Count = value;
                    OnPropertyChanged("Monitored_Spatial_Processing_Element_Count");
                }
            }
        }

        /// <summary>
        /// The two 5-to-2 settings, downmix type and 90-degree phase shift, are stored separately,
        /// as is the 7-to-5 downmix type below.
        /// </summary>
        private string _Downmix_type_5to2;
        [Description("Downmix type 5 to 2")]
        [XmlElement("Downmix_type_5to2")]
        public string Downmix_type_5to2
        {
            get
            {
                return _Downmix_type_5to2;
            }
            set
            {
                if (!string.Equals(_Downmix_type_5to2, value, StringComparison.Ordinal))
                {
                    _Downmix_type_5to2 = value;
                    OnPropertyChanged("Downmix_type_5to2");
                }
            }
        }

        /// <summary>
        /// The element name "Phase_Shift_90Degrees_5to2" is the same as the property name, so
        /// renaming the property without adding an XmlElement change would not affect serialization
        /// here.
        /// </summary>
        private string _Phase_Shift_90Degrees_5to2;
        [Description("Phase Shift 90 Degrees 5 to 2")]
        [XmlElement("Phase_Shift_90Degrees_5to2")]
        public string Phase_Shift_90Degrees_5to2
        {
            get
            {
                return _Phase_Shift_90Degrees_5to2;
            }
            set
            {
                if (!string.Equals(_Phase_Shift_90Degrees_5to2, value, StringComparison.Ordinal))
                {
                    _Phase_Shift_90Degrees_5to2 = value;
                    OnPropertyChanged("Phase_Shift_90Degrees_5to2");
                }
            }
        }

        /// <summary>
        /// Downmix type 7 to 5 is free text, with the same ordinal change check as the 5-to-2
        /// setting.
        /// </summary>
        private string _Downmix_type_7to5;
        [Description("Downmix type 7 to 5")]
        [XmlElement("Downmix_type_7to5")]
        public string Downmix_type_7to5
        {
            get
            {
                return _Downmix_type_7to5;
            }
            set
            {
                if (!string.Equals(_Downmix_type_7to5, value, StringComparison.Ordinal))
                {
                    _Downmix_type_7to5 = value;
                    OnPropertyChanged("Downmix_type_7to5");
                }
            }
        }

        /// <summary>
        /// Bed distribution and warp mode are the last two scalar Atmos values; both are text with
        /// no validation.
        /// </summary>
        private string _Render_Bed_Distribution;
        [Description("Render Bed Distribution")]
        [XmlElement("Render_Bed_Distribution")]
        public string Render_Bed_Distribution
        {
            get
            {
                return _Render_Bed_Distribution;
            }
            set
            {
                if (!string.Equals(_Render_Bed_Distribution, value, StringComparison.Ordinal))
                {
                    _Render_Bed_Distribution = value;
                    OnPropertyChanged("Render_Bed_Distribution");
                }
            }
        }

        private string _Render_Warp_Mode;
        [Description("Render Warp Mode")]
        [XmlElement("Render_Warp_Mode")]
        public string Render_Warp_Mode
        {
            get
            {
                return _Render_Warp_Mode;
            }
            set
            {
                if (!string.Equals(_Render_Warp_Mode, value, StringComparison.Ordinal))
                {
                    _Render_Warp_Mode = value;
                    OnPropertyChanged("Render_Warp_Mode");
                }
            }
        }

        /// <summary>
        /// Unlike the other Atmos properties, the list has no XmlElement attribute, so an
        /// XmlSerializer uses the property name and its default list handling for it.
        /// </summary>
        private List<ChannelInformation> _Channel_Information;
        [Description("Channel Information")]
        public List<ChannelInformation> Channel_Information
        {
            get
            {
                // The getter returns the stored list itself, and the backing field starts as null,
                // so a caller must check for null before adding entries.
                return _Channel_Information;
            }
            set
            {
                // List<T> does not override Equals, so this is a reference comparison: assigning
                // the same list instance raises nothing, while a new list with identical entries
                // does. Adding, removing or editing entries inside the list raises no notification
                // from this property.
                if (!object.Equals(_Channel_Information, value))
                {
                    _Channel_Information = value;
                    OnPropertyChanged("Channel_Information");
                }
            }
        }
    }

    public partial class DolbyEMetadata : ObjectWithApplyDefaultValue
    {
        /// <summary>
        /// Dolby E backing fields. Everything is text except sampleRate, which is a nullable int,
        /// and programs, which is a list; all of them start as null.
        /// </summary>
        private string dolbyEDecoderVersion;
        private string programConfiguration;
        private string programCoding;
        private string programCount;
        private string totalChannels;
        /// <summary>
        /// Nullable so that a missing sample rate can be told apart from a zero value; null means
        /// no rate is known.
        /// </summary>
        private int? sampleRate;
        private string bitDepth;
        private string frameRate;
        private string originalFrameRate;
        private string startTimecode;
        /// <summary>
        /// Holds the per-program entries; nothing here keeps it in step with ProgramCount.
        /// </summary>
        private List<ProgramData> programs;

        public partial class ProgramData : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Backing fields for ProgramData. Only the first eight are used by the properties
            /// declared in this class.
            /// </summary>
            private string programId;
            private string programName;
            private string dataRate;
            private string codingMode;
            private string lfeOn;
            private string dialNorm;
            private string bitstreamMode;
            private string roomType;
            private string programField09;
            private string programField10;
            private string programField11;
            private string programField12;
            private string programField13;
            private string programField14;
            private string programField15;
            private string programField16;
            private string programField17;
            private string programField18;
            private string programField19;
            private string programField20;
            private string programField21;
            private string programField22;
            private string programField23;
            private string programField24;
            private string programField25;
            private string programField26;
            private string programField27;
            private string programField28;
            private string programField29;
            private string programField30;
            private string programField31;
            private string programField32;

            /// <summary>
            /// Serialized as "Program_ID" but notifies as "ProgramID"; the same split between
            /// underscored element names and plain property names holds for every ProgramData
            /// property.
            /// </summary>
            [Description("Program ID")]
            [XmlElement("Program_ID")]
            public string ProgramID
            {
                get
                {
                    return programId;
                }
                set
                {
                    // An ordinal, case-sensitive comparison: "p1" over "P1" raises a notification,
                    // and so does null over an empty string.
                    if (!string.Equals(programId, value, StringComparison.Ordinal))
                    {
                        programId = value;
                        OnPropertyChanged("ProgramID");
                    }
                }
            }

            [Description("Program Name")]
            [XmlElement("Program_Name")]
            public string ProgramName
            {
                get
                {
                    return programName;
                }
                set
                {
                    if (!string.Equals(programName, value, StringComparison.Ordinal))
                    {
                        programName = value;
                        OnPropertyChanged("ProgramName");
                    }
                }
            }

            /// <summary>
            /// The data rate is stored as text, so no unit or numeric form is enforced.
            /// </summary>
            [Description("Data Rate")]
            [XmlElement("Data_Rate")]
            public string DataRate
            {
                get
                {
                    return dataRate;
                }
                set
                {
                    if (!string.Equals(dataRate, value, StringComparison.Ordinal))
                    {
                        dataRate = value;
                        OnPropertyChanged("DataRate");
                    }
                }
            }

            /// <summary>
            /// The coding mode is stored exactly as received, with no translation into a channel
            /// layout.
            /// </summary>
            [Description("Coding Mode")]
            [XmlElement("Coding_Mode")]
            public string CodingMode
            {
                get
                {
                    return codingMode;
                }
                set
                {
                    if (!string.Equals(codingMode, value, StringComparison.Ordinal))
                    {
                        codingMode = value;
                        OnPropertyChanged("CodingMode");
                    }
                }
            }

            /// <summary>
            /// Stored as a string rather than a bool, so the exact wording of the source value is
            /// kept.
            /// </summary>
            [Description("LFE on")]
            [XmlElement("LFE_On")]
            public string LFEon
            {
                get
                {
                    return lfeOn;
                }
                set
                {
                    if (!string.Equals(lfeOn, value, StringComparison.Ordinal))
                    {
                        lfeOn = value;
                        OnPropertyChanged("LFEon");
                    }
                }
            }

            /// <summary>
            /// Serialized as "Dial_Norm", unlike the Atmos master property, which uses the element
            /// name "DialNorm".
            /// </summary>
            [Description("Dialnorm")]
            [XmlElement("Dial_Norm")]
            public string DialNorm
            {
                get
                {
                    return dialNorm;
                }
                set
                {
                    if (!string.Equals(dialNorm, value, StringComparison.Ordinal))
                    {
                        dialNorm = value;
                        OnPropertyChanged("DialNorm");
                    }
                }
            }

            /// <summary>
            /// The bitstream mode is free text, with the same change-only notification as the other
            /// program fields.
            /// </summary>
            [Description("Bitstream Mode")]
            [XmlElement("Bitstream_Mode")]
            public string BitstreamMode
            {
                get
                {
                    return bitstreamMode;
                }
                set
                {
                    if (!string.Equals(bitstreamMode, value, StringComparison.Ordinal))
                    {
                        bitstreamMode = value;
                        OnPropertyChanged("BitstreamMode");
                    }
                }
            }

            /// <summary>
            /// The room type is the last program property; its setter follows the same ordinal
            /// change check.
            /// </summary>
            [Description("Room Type")]
            [XmlElement("Room_Type")]
            public string RoomType
            {
                get
                {
                    return roomType;
                }
                set
                {
                    if (!string.Equals(roomType, value, StringComparison.Ordinal))
                    {
                        roomType = value;
                        OnPropertyChanged("RoomType");
                    }
                }
            }
        }

        /// <summary>
        /// The Dolby E stream-level properties below describe the whole stream; per-program values
        /// live in ProgramData entries inside Programs.
        /// </summary>
        [Description("Dolby E Decoder Version")]
        [XmlElement("Dolby_E_Decoder_Version")]
        public string DolbyEDecoderVersion
        {
            get
            {
                return dolbyEDecoderVersion;
            }
            set
            {
                if (!string.Equals(dolbyEDecoderVersion, value, StringComparison.Ordinal))
                {
                    dolbyEDecoderVersion = value;
                    OnPropertyChanged("DolbyEDecoderVersion");
                }
            }
        }

        [Description("Program Configuration")]
        [XmlElement("Program_Configuration")]
        public string ProgramConfiguration
        {
            get
            {
                return programConfiguration;
            }
            set
            {
                if (!string.Equals(programConfiguration, value, StringComparison.Ordinal))
                {
                    programConfiguration = value;
                    OnPropertyChanged("ProgramConfiguration");
                }
            }
        }

        [Description("Program Coding")]
        [XmlElement("Program_Coding")]
        public string ProgramCoding
        {
            get
            {
                return programCoding;
            }
            set
            {
                if (!string.Equals(programCoding, value, StringComparison.Ordinal))
                {
                    programCoding = value;
                    OnPropertyChanged("ProgramCoding");
                }
            }
        }

        /// <summary>
        /// The program count is text and is independent of Programs: setting it neither resizes the
        /// list nor checks it against Programs.Count, so the two can disagree.
        /// </summary>
        [Description("Program Count")]
        [XmlElement("Program_Count")]
        public string ProgramCount
        {
            get
            {
                return programCount;
            }
            set
            {
                if (!string.Equals(programCount, value, StringComparison.Ordinal))
                {
                    programCount = value;
                    OnPropertyChanged("ProgramCount");
                }
            }
        }

        /// <summary>
        /// The total channel count is text and is not derived from the programs or checked against
        /// them.
        /// </summary>
        [Description("Total Channels")]
        [XmlElement("Total_Channels")]
        public string TotalChannels
        {
            get
            {
                return totalChannels;
            }
            set
            {
                if (!string.Equals(totalChannels, value, StringComparison.Ordinal))
                {
                    totalChannels = value;
                    OnPropertyChanged("TotalChannels");
                }
            }
        }

        /// <summary>
        /// The display format puts the value with one decimal place and a second placeholder before
        /// "Hz". As an example, 48000 fills the first placeholder as "48000.0" unless the attribute
        /// scales the value and fills the second placeholder with a unit prefix.
        /// </summary>
        [Description("Sample Rate")]
        [DisplayWithFormatInUnitsAttribute("{0:0.0} {1}Hz", false, false)]
        [XmlElement("Sample_Rate")]
        public int? SampleRate
        {
            get
            {
                return sampleRate;
            }
            set
            {
                // Nullable.Equals treats two nulls as equal and a null as different from any
                // number, so changing 48000 to null raises a notification but null to null does
                // not.
                if (!Nullable.Equals(sampleRate, value))
                {
                    sampleRate = value;
                    OnPropertyChanged("SampleRate");
                }
            }
        }

        /// <summary>
        /// The bit depth is text, unlike the sample rate, so it is not formatted with units for
        /// display.
        /// </summary>
        [Description("Bit Depth")]
        [XmlElement("Bit_Depth")]
        public string BitDepth
        {
            get
            {
                return bitDepth;
            }
            set
            {
                if (!string.Equals(bitDepth, value, StringComparison.Ordinal))
                {
                    bitDepth = value;
                    OnPropertyChanged("BitDepth");
                }
            }
        }

        /// <summary>
        /// Serialized as "Frame_Rate", the same element name that
        /// DolbyAtmosMasterMetadata.Video_Frame_Rate uses, though the two belong to different
        /// classes.
        /// </summary>
        [Description("Frame Rate")]
        [XmlElement("Frame_Rate")]
        public string FrameRate
        {
            get
            {
                return frameRate;
            }
            set
            {
                if (!string.Equals(frameRate, value, StringComparison.Ordinal))
                {
                    frameRate = value;
                    OnPropertyChanged("FrameRate");
                }
            }
        }

        /// <summary>
        /// The original frame rate is kept beside FrameRate as a separate text value; nothing
        /// relates or converts one to the other.
        /// </summary>
        [Description("Original Frame Rate")]
        [XmlElement("Original_Frame_Rate")]
        public string OriginalFrameRate
        {
            get
            {
                return originalFrameRate;
            }
            set
            {
                if (!string.Equals(originalFrameRate, value, StringComparison.Ordinal))
                {
                    originalFrameRate = value;
                    OnPropertyChanged("OriginalFrameRate");
                }
            }
        }

        /// <summary>
        /// The start timecode is stored as given, with no parsing or validation of its format.
        /// </summary>
        [Description("Start Timecode")]
        [XmlElement("Start_Timecode")]
        public string StartTimecode
        {
            get
            {
                return startTimecode;
            }
            set
            {
                if (!string.Equals(startTimecode, value, StringComparison.Ordinal))
                {
                    startTimecode = value;
                    OnPropertyChanged("StartTimecode");
                }
            }
        }

        /// <summary>
        /// This property has no Description or XmlElement attribute, so an XmlSerializer writes it
        /// under the property name "Programs" with its default list handling, and display code gets
        /// no label from this class.
        /// </summary>
        public List<ProgramData> Programs
        {
            get
            {
                return programs;
            }
            set
            {
                // This is a reference comparison, as with Channel_Information: only assigning a
                // different list instance notifies, and changes made inside the current list raise
                // nothing here.
                if (!object.Equals(programs, value))
                {
                    programs = value;
                    OnPropertyChanged("Programs");
                }
            }
        }
    }
}
