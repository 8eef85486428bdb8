/*
 * Decodes extended data service packets, which arrive two bytes at a time, into readable text
 * collected in XDSText. ProcessXDS is called once for each byte pair. When iXDSByteNumber is 0, it
 * matches the pair against the byte-pair table to pick a packet type and starts a fresh XDSText.
 * Each later call routes the pair to a type-specific helper that turns bit fields into labels,
 * numbers or characters, passing the counter minus 2 so that offset 0 means the first data pair.
 * The counter grows by 2 after every call, even when decoding throws, and only the constructor or
 * a caller writing iXDSByteNumber sets it back to 0. The weather bulletin helper also keeps
 * partial codes in fields between calls.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;

namespace Captions_Decoder
{
    /// <summary>
    /// Holds per-packet state in its fields, so one instance decodes one stream of packets in
    /// order. Feeding two interleaved streams through one instance would mix their counters, types
    /// and text.
    /// </summary>
    public class XDSHandlerClass
    {
        #region Member Variables
        /// <summary>
        /// Partial three-letter category code for a weather bulletin. It is started at bulletin
        /// offset 0 and completed at offset 2, and it is kept as a field because its letters arrive
        /// over two separate calls.
        /// </summary>
        StringBuilder sWeatherCategory = null;
        /// <summary>
        /// Three-digit state code for a weather bulletin. The first digit comes from byte2 at
        /// offset 2 and the last two from offset 4, after which it is looked up in dictStateFIPS.
        /// </summary>
        StringBuilder sFIPS = null;
        /// <summary>
        /// County code for a weather bulletin: two characters from offset 6 and one from offset 8.
        /// It is printed as gathered, with no table lookup.
        /// </summary>
        StringBuilder sCountyCode = null;
        /// <summary>
        /// Bulletin duration: the character of byte2 at offset 8 followed by a colon, then the
        /// character of byte1 at offset 10, when it is printed.
        /// </summary>
        StringBuilder sWeatherBulletinDuration = null;

        #endregion

        #region Properties

        /// <summary>
        /// Receives the decoded text of the current packet. ProcessXDS replaces it with a new
        /// builder on each header pair, so a reference taken earlier keeps the previous packet's
        /// text. The channel-map helpers write into it directly, so it must exist before they run.
        /// </summary>
        public StringBuilder XDSText { get; set; }
        /// <summary>
        /// Byte offset within the current packet: 0 for the header pair, then 2, 4, 6 and so on.
        /// ProcessXDS itself only ever adds 2, so a caller sets it back to 0 to make the next pair
        /// be treated as a new header.
        /// </summary>
        public int iXDSByteNumber { get; set; }


        /// <summary>
        /// One member per recognised packet type plus UNKNOWN, which ProcessXDS uses when no header
        /// pair matches. Matching goes through the byte pairs in dictXDSTypes, not through these
        /// numeric values.
        /// </summary>
        private enum XDS_TYPE {
            XDSCurrentStartTime = 0,
            XDSFutureStartTime = 1,
            XDSCurrentProgramLength = 2,
            XDSFutureProgramLength = 3,
            XDSCurrentProgramName = 4,
            XDSFutureProgramName = 5,
            XDSCurrentProgramType = 6,
            XDSFutureProgramType = 7,
            XDSCurrentProgramRating = 8,
            XDSFutureProgramRating = 9,
            XDSCurrentAudioStreams = 10,
            XDSFutureAudioStreams = 11,
            XDSCurrentCaptionStreams = 12,
            XDSFutureCaptionStreams = 13,
            XDSCurrentCopyGenerationManagementSystem = 14,
            XDSFutureCopyGenerationManagementSystem = 15,
            XDSCurrentProgramAspectRatio = 16,
            XDSFutureProgramAspectRatio = 17,
            XDSCurrentCompositePacket1 = 18,
            XDSFutureCompositePacket1 = 19,
            XDSCurrentCompositePacket2 = 20,
            XDSFutureCompositePacket2 = 21,
            XDSNetworkName = 22,
            XDSCallLetters = 23,
            XDSTapeDelay = 24,
            XDSTransmissionSignalIdentifier = 25,
            XDSTimeOfDay = 26,
            XDSImpulseCaptureID = 27,
            XDSSupplementalDataLocation = 28,
            XDSLocalTimeZone = 29,
            XDSOutOfBandChannel = 30,
            XDSChannelMapPointer = 31,
            XDSChannelMapHeader = 32,
            XDSChannelMapPacket = 33,
            XDSNationalWeatherServiceBulletin = 34,
            XDSNationalWeatherServiceMessage = 35,
            UNKNOWN = 36
        }

        
        /// <summary>
        /// Header byte pairs compared with the first pair of a packet: the first element against
        /// byte1, the second against byte2. Current and future variants of a type differ only in
        /// the first element, 0x01 versus 0x03, with the same second element.
        /// </summary>
        private byte[] bXDSCurrentStartTime = { 0x01, 0x01 };
        private byte[] bXDSFutureStartTime = { 0x03, 0x01 };
        private byte[] bXDSCurrentProgramLength = { 0x01, 0x02 };
        private byte[] bXDSFutureProgramLength = { 0x03, 0x02 };
        private byte[] bXDSCurrentProgramName = { 0x01, 0x03 };
        private byte[] bXDSFutureProgramName = { 0x03, 0x03 };
        private byte[] bXDSCurrentProgramType = { 0x01, 0x04 };
        private byte[] bXDSFutureProgramType = { 0x03, 0x04 };
        private byte[] bXDSCurrentProgramRating = { 0x01, 0x05 };
        private byte[] bXDSFutureProgramRating = { 0x03, 0x05 };
        private byte[] bXDSCurrentAudioStreams = { 0x01, 0x06 };
        private byte[] bXDSFutureAudioStreams = { 0x03, 0x06 };
        private byte[] bXDSCurrentCaptionStreams = { 0x01, 0x07 };
        private byte[] bXDSFutureCaptionStreams = { 0x03, 0x07 };
        private byte[] bXDSCurrentCopyGenerationManagementSystem = { 0x01, 0x08 };
        private byte[] bXDSFutureCopyGenerationManagementSystem = { 0x03, 0x08 };
        private byte[] bXDSCurrentProgramAspectRatio = { 0x01, 0x09 };
        private byte[] bXDSFutureProgramAspectRatio = { 0x03, 0x09 };
        private byte[] bXDSCurrentCompositePacket1 = { 0x01, 0x0c };
        private byte[] bXDSFutureCompositePacket1 = { 0x03, 0x0c };
        private byte[] bXDSCurrentCompositePacket2 = { 0x01, 0x0d };
        private byte[] bXDSFutureCompositePacket2 = { 0x03, 0x0d };
        private byte[] bXDSNetworkName = { 0x05, 0x01 };
        private byte[] bXDSCallLetters = { 0x05, 0x02 };
        private byte[] bXDSTapeDelay = { 0x05, 0x03 };
        private byte[] bXDSTransmissionSignalIdentifier = { 0x05, 0x04 };
        private byte[] bXDSTimeOfDay = { 0x07, 0x01 };
        private byte[] bXDSImpulseCaptureID = { 0x07, 0x02 };
        private byte[] bXDSSupplementalDataLocation = { 0x07, 0x03 };
        private byte[] bXDSLocalTimeZone = { 0x07, 0x04 };
        private byte[] bXDSOutOfBandChannel = { 0x07, 0x40 };
        private byte[] bXDSChannelMapPointer = { 0x07, 0x41 };
        private byte[] bXDSChannelMapHeader = { 0x07, 0x42 };
        private byte[] bXDSChannelMapPacket = { 0x07, 0x43 };
        private byte[] bXDSNationalWeatherServiceBulletin = { 0x09, 0x01 };
        private byte[] bXDSNationalWeatherServiceMessage = { 0x09, 0x02 };

        /// <summary>
        /// Maps each type to its header pair. ProcessXDS scans it by position and stops at the
        /// first match, so if two types shared a pair the earlier entry would win.
        /// </summary>
        Dictionary<XDS_TYPE, byte[]> dictXDSTypes = new Dictionary<XDS_TYPE, byte[]>();
        /// <summary>
        /// Keys run from 0x20 through 0x7F with no gaps. GetProgramType drops any byte outside them
        /// without adding output.
        /// </summary>
        Dictionary<int,String> dictProgramTypes = new Dictionary<int, string>();
        /// <summary>
        /// Keys are three-character codes compared, case-sensitively, with the characters gathered
        /// in sWeatherCategory. A code that is not listed prints UNKNOWN.
        /// </summary>
        Dictionary<String, String> dictWeatherCategoryCodes = new Dictionary<string,string>();
        /// <summary>
        /// Keys are three-character strings with leading zeros because the lookup key is built from
        /// three received characters. For example, the characters 0, 4 and 8 give Texas; codes
        /// missing here print UNKNOWN.
        /// </summary>
        Dictionary<String, String> dictStateFIPS = new Dictionary<string, string>();
        #endregion

        /// <summary>
        /// Sets the position to the start of a packet and fills the lookup tables. Only the types
        /// given an entry in dictXDSTypes here can be recognised by ProcessXDS; every byte-pair
        /// field is put into the table.
        /// </summary>
        public XDSHandlerClass()
        {

            // A new instance treats its first pair as a header.
            iXDSByteNumber = 0;

            dictXDSTypes[XDS_TYPE.XDSCurrentStartTime] = bXDSCurrentStartTime;
            dictXDSTypes[XDS_TYPE.XDSFutureStartTime] = bXDSFutureStartTime;
            dictXDSTypes[XDS_TYPE.XDSCurrentProgramLength] = bXDSCurrentProgramLength;
            dictXDSTypes[XDS_TYPE.XDSFutureProgramLength] = bXDSFutureProgramLength;
            dictXDSTypes[XDS_TYPE.XDSCurrentProgramName] = bXDSCurrentProgramName;
            dictXDSTypes[XDS_TYPE.XDSFutureProgramName] = bXDSFutureProgramName;
            dictXDSTypes[XDS_TYPE.XDSCurrentProgramType] = bXDSCurrentProgramType;
            dictXDSTypes[XDS_TYPE.XDSFutureProgramType] = bXDSFutureProgramType;
            dictXDSTypes[XDS_TYPE.XDSCurrentProgramRating] = bXDSCurrentProgramRating;
            dictXDSTypes[XDS_TYPE.XDSFutureProgramRating] = bXDSFutureProgramRating;
            dictXDSTypes[XDS_TYPE.XDSCurrentCopyGenerationManagementSystem] = bXDSCurrentCopyGenerationManagementSystem;
            dictXDSTypes[XDS_TYPE.XDSFutureCopyGenerationManagementSystem] = bXDSFutureCopyGenerationManagementSystem;
            dictXDSTypes[XDS_TYPE.XDSCurrentAudioStreams] = bXDSCurrentAudioStreams;
            dictXDSTypes[XDS_TYPE.XDSFutureAudioStreams] = bXDSFutureAudioStreams;
            dictXDSTypes[XDS_TYPE.XDSCurrentCaptionStreams] = bXDSCurrentCaptionStreams;
            dictXDSTypes[XDS_TYPE.XDSFutureCaptionStreams] = bXDSFutureCaptionStreams;
            dictXDSTypes[XDS_TYPE.XDSCurrentProgramAspectRatio] = bXDSCurrentProgramAspectRatio;
            dictXDSTypes[XDS_TYPE.XDSFutureProgramAspectRatio] = bXDSFutureProgramAspectRatio;
            dictXDSTypes[XDS_TYPE.XDSCurrentCompositePacket1] = bXDSCurrentCompositePacket1;
            dictXDSTypes[XDS_TYPE.XDSFutureCompositePacket1] = bXDSFutureCompositePacket1;
            dictXDSTypes[XDS_TYPE.XDSCurrentCompositePacket2] = bXDSCurrentCompositePacket2;
            dictXDSTypes[XDS_TYPE.XDSFutureCompositePacket2] = bXDSFutureCompositePacket2;
            dictXDSTypes[XDS_TYPE.XDSNetworkName] = bXDSNetworkName;
            dictXDSTypes[XDS_TYPE.XDSCallLetters] = bXDSCallLetters;
            dictXDSTypes[XDS_TYPE.XDSTapeDelay] = bXDSTapeDelay;
            dictXDSTypes[XDS_TYPE.XDSTransmissionSignalIdentifier] = bXDSTransmissionSignalIdentifier;
            dictXDSTypes[XDS_TYPE.XDSTimeOfDay] = bXDSTimeOfDay;
            dictXDSTypes[XDS_TYPE.XDSImpulseCaptureID] = bXDSImpulseCaptureID;
            dictXDSTypes[XDS_TYPE.XDSSupplementalDataLocation] = bXDSSupplementalDataLocation;
            dictXDSTypes[XDS_TYPE.XDSLocalTimeZone] = bXDSLocalTimeZone;
            dictXDSTypes[XDS_TYPE.XDSOutOfBandChannel] = bXDSOutOfBandChannel;
            dictXDSTypes[XDS_TYPE.XDSChannelMapPointer] = bXDSChannelMapPointer;
            dictXDSTypes[XDS_TYPE.XDSChannelMapHeader] = bXDSChannelMapHeader;
            dictXDSTypes[XDS_TYPE.XDSChannelMapPacket] = bXDSChannelMapPacket;
            dictXDSTypes[XDS_TYPE.XDSNationalWeatherServiceBulletin] = bXDSNationalWeatherServiceBulletin;
            dictXDSTypes[XDS_TYPE.XDSNationalWeatherServiceMessage] = bXDSNationalWeatherServiceMessage;

            dictProgramTypes[0x20] = "Education";
            dictProgramTypes[0x21] = "Entertainment";
            dictProgramTypes[0x22] = "Movie";
            dictProgramTypes[0x23] = "News";
            dictProgramTypes[0x24] = "Religious";
            dictProgramTypes[0x25] = "Sports";
            dictProgramTypes[0x26] = "Other";
            dictProgramTypes[0x27] = "Action";
            dictProgramTypes[0x28] = "Advertisement";
            dictProgramTypes[0x29] = "Animated";
            dictProgramTypes[0x2A] = "Anthology";
            dictProgramTypes[0x2B] = "Automobile";
            dictProgramTypes[0x2C] = "Awards";
            dictProgramTypes[0x2D] = "Baseball";
            dictProgramTypes[0x2E] = "Basketball";
            dictProgramTypes[0x2F] = "Bulletin";
            dictProgramTypes[0x30] = "Business";
            dictProgramTypes[0x31] = "Classical";
            dictProgramTypes[0x32] = "College";
            dictProgramTypes[0x33] = "Combat";
            dictProgramTypes[0x34] = "Comedy";
            dictProgramTypes[0x35] = "Commentary";
            dictProgramTypes[0x36] = "Concert";
            dictProgramTypes[0x37] = "Consumer";
            dictProgramTypes[0x38] = "Contemporary";
            dictProgramTypes[0x39] = "Crime";
            dictProgramTypes[0x3A] = "Dance";
            dictProgramTypes[0x3B] = "Documentary";
            dictProgramTypes[0x3C] = "Drama";
            dictProgramTypes[0x3D] = "Elementary";
            dictProgramTypes[0x3E] = "Erotica";
            dictProgramTypes[0x3F] = "Exercise";
            dictProgramTypes[0x40] = "Fantasy";
            dictProgramTypes[0x41] = "Farm";
            dictProgramTypes[0x42] = "Fashion";
            dictProgramTypes[0x43] = "Fiction";
            dictProgramTypes[0x44] = "Food";
            dictProgramTypes[0x45] = "Football";
            dictProgramTypes[0x46] = "Foreign";
            dictProgramTypes[0x47] = "Fund Raiser";
            dictProgramTypes[0x48] = "Game/Quiz";
            dictProgramTypes[0x49] = "Garden";
            dictProgramTypes[0x4A] = "Golf";
            dictProgramTypes[0x4B] = "Government";
            dictProgramTypes[0x4C] = "Health";
            dictProgramTypes[0x4D] = "High School";
            dictProgramTypes[0x4E] = "History";
            dictProgramTypes[0x4F] = "Hobby";
            dictProgramTypes[0x50] = "Hockey";
            dictProgramTypes[0x51] = "Home";
            dictProgramTypes[0x52] = "Horror";
            dictProgramTypes[0x53] = "Information";
            dictProgramTypes[0x54] = "Instruction";
            dictProgramTypes[0x55] = "International";
            dictProgramTypes[0x56] = "Interview";
            dictProgramTypes[0x57] = "Language";
            dictProgramTypes[0x58] = "Legal";
            dictProgramTypes[0x59] = "Live";
            dictProgramTypes[0x5A] = "Local";
            dictProgramTypes[0x5B] = "Math";
            dictProgramTypes[0x5C] = "Medical";
            dictProgramTypes[0x5D] = "Meeting";
            dictProgramTypes[0x5E] = "Military";
            dictProgramTypes[0x5F] = "Miniseries";
            dictProgramTypes[0x60] = "Music";
            dictProgramTypes[0x61] = "Mystery";
            dictProgramTypes[0x62] = "National";
            dictProgramTypes[0x63] = "Nature";
            dictProgramTypes[0x64] = "Police";
            dictProgramTypes[0x65] = "Politics";
            dictProgramTypes[0x66] = "Premier";
            dictProgramTypes[0x67] = "Prerecorded";
            dictProgramTypes[0x68] = "Product";
            dictProgramTypes[0x69] = "Professional";
            dictProgramTypes[0x6A] = "Public";
            dictProgramTypes[0x6B] = "Racing";
            dictProgramTypes[0x6C] = "Reading";
            dictProgramTypes[0x6D] = "Repair";
            dictProgramTypes[0x6E] = "Repeat";
            dictProgramTypes[0x6F] = "Review";
            dictProgramTypes[0x70] = "Romance";
            dictProgramTypes[0x71] = "Science";
            dictProgramTypes[0x72] = "Series";
            dictProgramTypes[0x73] = "Service";
            dictProgramTypes[0x74] = "Shopping";
            dictProgramTypes[0x75] = "Soap Opera";
            dictProgramTypes[0x76] = "Special";
            dictProgramTypes[0x77] = "Suspense";
            dictProgramTypes[0x78] = "Talk";
            dictProgramTypes[0x79] = "Technical";
            dictProgramTypes[0x7A] = "Tennis";
            dictProgramTypes[0x7B] = "Travel";
            dictProgramTypes[0x7C] = "Variety";
            dictProgramTypes[0x7D] = "Video";
            dictProgramTypes[0x7E] = "Weather";
            dictProgramTypes[0x7F] = "Western";

            dictWeatherCategoryCodes["TOA"] = "Tornado Watch";
            dictWeatherCategoryCodes["TOR"] = "Tornado Warning";
            dictWeatherCategoryCodes["SVA"] = "Severe Thunderstorm Watch";
            dictWeatherCategoryCodes["SVR"] = "Severe Thunderstorm Warning";
            dictWeatherCategoryCodes["SVS"] = "Severe Weather Statement";
            dictWeatherCategoryCodes["SPS"] = "Special Weather Statement";
            dictWeatherCategoryCodes["FFA"] = "Flash Flood Watch";
            dictWeatherCategoryCodes["FFW"] = "Flash Flood Warning";
            dictWeatherCategoryCodes["FFS"] = "Flash Flood Statement";
            dictWeatherCategoryCodes["FLA"] = "Flood Watch";
            dictWeatherCategoryCodes["FLW"] = "Flood Warning";
            dictWeatherCategoryCodes["FLS"] = "Flood Statement";
            dictWeatherCategoryCodes["WSA"] = "Winter Storm Watch";
            dictWeatherCategoryCodes["WSW"] = "Winter Storm Warning";
            dictWeatherCategoryCodes["BZW"] = "Blizzard Warning";
            dictWeatherCategoryCodes["HWA"] = "High Wind Watch";
            dictWeatherCategoryCodes["HWW"] = "High Wind Warning";
            dictWeatherCategoryCodes["HUA"] = "Hurricane Watch";
            dictWeatherCategoryCodes["HUW"] = "Hurricane Warning";
            dictWeatherCategoryCodes["HLS"] = "Hurricane Statement";
            dictWeatherCategoryCodes["LFP"] = "Service Area Forecast";
            dictWeatherCategoryCodes["BRT"] = "Composite Broadcast Statement";
            dictWeatherCategoryCodes["CEM"] = "Civil Emergency Message";
            dictWeatherCategoryCodes["DMO"] = "Practice/Demo Warning";
            dictWeatherCategoryCodes["ADR"] = "Administrative Message";

            dictStateFIPS["001"] = "Alabama";
            dictStateFIPS["002"] = "Alaska";
            dictStateFIPS["004"] = "Arizona";
            dictStateFIPS["005"] = "Arkansas";
            dictStateFIPS["006"] = "California";
            dictStateFIPS["008"] = "Colorado";
            dictStateFIPS["009"] = "Connecticut";
            dictStateFIPS["010"] = "Delaware";
            dictStateFIPS["011"] = "District of Columbia";
            dictStateFIPS["012"] = "Florida";
            dictStateFIPS["013"] = "Georgia";
            dictStateFIPS["015"] = "Hawaii";
            dictStateFIPS["016"] = "Idaho";
            dictStateFIPS["017"] = "Illinois";
            dictStateFIPS["018"] = "Indiana";
            dictStateFIPS["019"] = "Iowa";
            dictStateFIPS["020"] = "Kansas";
            dictStateFIPS["021"] = "Kentucky";
            dictStateFIPS["022"] = "Louisiana";
            dictStateFIPS["023"] = "Maine";
            dictStateFIPS["024"] = "Maryland";
            dictStateFIPS["025"] = "Massachusetts";
            dictStateFIPS["026"] = "Michigan";
            dictStateFIPS["027"] = "Minnesota";
            dictStateFIPS["028"] = "Mississippi";
            dictStateFIPS["029"] = "Missouri";
            dictStateFIPS["030"] = "Montana";
            dictStateFIPS["031"] = "Nebraska";
            dictStateFIPS["032"] = "Nevada";
            dictStateFIPS["033"] = "New Hampshire";
            dictStateFIPS["034"] = "New Jersey";
            dictStateFIPS["035"] = "New Mexico";
            dictStateFIPS["036"] = "New York";
            dictStateFIPS["037"] = "North Carolina";
            dictStateFIPS["038"] = "North Dakota";
            dictStateFIPS["039"] = "Ohio";
            dictStateFIPS["040"] = "Oklahoma";
            dictStateFIPS["041"] = "Oregon";
            dictStateFIPS["042"] = "Pennsylvania";
            dictStateFIPS["044"] = "Rhode Island";
            dictStateFIPS["045"] = "South Carolina";
            dictStateFIPS["046"] = "South Dakota";
            dictStateFIPS["047"] = "Tennessee";
            dictStateFIPS["048"] = "Texas";
            dictStateFIPS["049"] = "Utah";
            dictStateFIPS["050"] = "Vermont";
            dictStateFIPS["051"] = "Virginia";
            dictStateFIPS["053"] = "Washington";
            dictStateFIPS["054"] = "West Virginia";
            dictStateFIPS["055"] = "Wisconsin";
            dictStateFIPS["056"] = "Wyoming";
            dictStateFIPS["060"] = "American Samoa";
            dictStateFIPS["066"] = "Guam";
            dictStateFIPS["069"] = "Northern Mariana Islands";
            dictStateFIPS["072"] = "Puerto Rico";
        }

        /// <summary>
        /// Turns two received bytes into up to two characters. Each byte is first passed through
        /// CaptionsDecoders.EnsureBasicNorthAmericanCharSet and is appended only when the result is
        /// nonzero, so a zero result adds nothing. The bulletin helper passes 0x00 for the byte it
        /// does not want read as a character here.
        /// </summary>
        private StringBuilder AddCharacters(byte byte1, byte byte2) {

            StringBuilder returnString = new StringBuilder();

            byte1 = CaptionsDecoders.EnsureBasicNorthAmericanCharSet(byte1);
            if (byte1 > 0x00)
            {
                returnString.Append(Convert.ToChar(byte1));
            }

            byte2 = CaptionsDecoders.EnsureBasicNorthAmericanCharSet(byte2);
            if (byte2 > 0x00)
            {
                returnString.Append(Convert.ToChar(byte2));
            }

            return returnString;
        }

        /// <summary>
        /// Reads bits 0, 1 and 2 of byte1 as one 3-bit code, with bit 2 as the most significant,
        /// and maps each of the eight codes to a label, so the result is never empty. Example: 0x03
        /// sets bits 0 and 1, which gives PG-13; 0x05 gives NC-17; codes 0 and 6 both give N/A.
        /// </summary>
        private StringBuilder GetMPAProgramRating(byte byte1) {

            StringBuilder returnString = new StringBuilder();

            bool bG     = Helper.IsBitSet(byte1,0);
            bool bPG    = Helper.IsBitSet(byte1,1);
            bool bR     = Helper.IsBitSet(byte1,2);

            if (!bR && !bPG && !bG)
            {
                returnString.Append("N/A");
            }
            else if (!bR && !bPG && bG)
            {
                returnString.Append("G");
            }
            else if (!bR && bPG && !bG)
            {
                returnString.Append("PG");
            }
            else if (!bR && bPG && bG)
            {
                returnString.Append("PG-13");
            }
            else if (bR && !bPG && !bG)
            {
                returnString.Append("R");
            }
            else if (bR && !bPG && bG)
            {
                returnString.Append("NC-17");
            }
            else if (bR && bPG && !bG)
            {
                returnString.Append("N/A");
            }
            else if (bR && bPG && bG)
            {
                returnString.Append("Not Rated");
            }

            return returnString;
        }

        /// <summary>
        /// Chooses a table by flag bits in byte1. With bit 3 clear, it uses the same MPA table as
        /// GetMPAProgramRating on bits 0 to 2. With bit 3 set and bit 4 clear, it uses a TV table
        /// on bits 0 to 2 of byte2. With bits 3 and 4 set, bit 5 picks one of two further tables,
        /// but only while bit 3 of byte2 is clear. When no branch matches, the returned builder is
        /// empty.
        /// </summary>
        private StringBuilder GetProgramRating(byte byte1, byte byte2)
        {

            StringBuilder returnString = new StringBuilder();

            bool bG = Helper.IsBitSet(byte1, 0);
            bool bPG = Helper.IsBitSet(byte1, 1);
            bool bR = Helper.IsBitSet(byte1, 2);
            bool bNoMPARating = Helper.IsBitSet(byte1, 3);
            bool bCantiCanadien = Helper.IsBitSet(byte1, 4);
            bool bToutesExemptes = Helper.IsBitSet(byte1, 5);

            // Bits 0, 1 and 2 of byte2 form the 3-bit code read by every non-MPA table below, with
            // bit 2 most significant. The label comes from the combined code, not from these flag
            // names: code 1 (bit 0 only) gives TV-Y, and code 4 (bit 2 only) gives TV-PG.
            bool bTV14 = Helper.IsBitSet(byte2, 0);
            bool bTVPGOrEquivalent = Helper.IsBitSet(byte2, 1);
            bool bTVMAOrEquivalent = Helper.IsBitSet(byte2, 2);
            // Bits 3, 4 and 5 of byte2 add the letters L, S and V to TV-PG, TV-14 and TV-MA. Bit 5
            // alone also adds -FV to TV-Y7.
            bool bOptionalLetters_FantasyOrSexualDialogue = Helper.IsBitSet(byte2, 3);
            bool bOptionalLetters_GraphicViolence = Helper.IsBitSet(byte2, 4);
            bool bOptionalLetters_Language = Helper.IsBitSet(byte2, 5);
            
            // MPA branch; it gives the same eight labels as GetMPAProgramRating for the same bits.
            if (!bNoMPARating)
            {
                if (!bR && !bPG && !bG)
                {
                    returnString.Append("N/A");
                }
                else if (!bR && !bPG && bG)
                {
                    returnString.Append("G");
                }
                else if (!bR && bPG && !bG)
                {
                    returnString.Append("PG");
                }
                else if (!bR && bPG && bG)
                {
                    returnString.Append("PG-13");
                }
                else if (bR && !bPG && !bG)
                {
                    returnString.Append("R");
                }
                else if (bR && !bPG && bG)
                {
                    returnString.Append("NC-17");
                }
                else if (bR && bPG && !bG)
                {
                    returnString.Append("N/A");
                }
                else if (bR && bPG && bG)
                {
                    returnString.Append("Not Rated");
                }
            }
            else if (bNoMPARating && !bCantiCanadien)
            {
                if (!bTV14 && !bTVPGOrEquivalent && !bTVMAOrEquivalent)
                {
                    returnString.Append("No rating");
                }
                else if (!bTVMAOrEquivalent && !bTVPGOrEquivalent && bTV14)
                {
                    returnString.Append("TV-Y");
                }
                else if (!bTVMAOrEquivalent && bTVPGOrEquivalent && !bTV14)
                {
                    // Example: byte2 0x22 is code 2 with bit 5 set, producing TV-Y7-FV.
                    string sTVY7 = "TV-Y7";
                    if (bOptionalLetters_Language)
                    {
                        sTVY7 += "-FV";
                    }

                    returnString.Append(sTVY7);
                }
                else if (!bTVMAOrEquivalent && bTVPGOrEquivalent && bTV14)
                {
                    returnString.Append("TV-G");
                }
                else if (bTVMAOrEquivalent && !bTVPGOrEquivalent && !bTV14)
                {
                    // Letters follow a single hyphen in the order D, L, S, V, where D comes from
                    // bit 5 of byte1. Example: byte1 0x28 and byte2 0x2C give code 4 with D, L and
                    // V, producing TV-PG-DLV.
                    String sTVPG = "TV-PG";
                    bool bAddedLetters = false;
                    if (bToutesExemptes)
                    {
                        sTVPG += "-D";
                        bAddedLetters = true;
                    }
                    if (bOptionalLetters_FantasyOrSexualDialogue)
                    {
                        if (!bAddedLetters)
                            sTVPG += "-";
                        sTVPG += "L";
                        bAddedLetters = true;
                    }
                    if (bOptionalLetters_GraphicViolence)
                    {
                        if (!bAddedLetters)
                            sTVPG += "-";
                        sTVPG += "S";
                        bAddedLetters = true;
                    }
                    if (bOptionalLetters_Language)
                    {
                        if (!bAddedLetters)
                            sTVPG += "-";
                        sTVPG += "V";
                        bAddedLetters = true;
                    }

                    returnString.Append(sTVPG);
                }
                else if (bTVMAOrEquivalent && !bTVPGOrEquivalent && bTV14)
                {
                    // Same letter rule as TV-PG, applied to code 5 (bits 0 and 2).
                    String sTV14 = "TV-14";
                    bool bAddedLetters = false;
                    if (bToutesExemptes)
                    {
                        sTV14 += "-D";
                        bAddedLetters = true;
                    }
                    if (bOptionalLetters_FantasyOrSexualDialogue)
                    {
                        if (!bAddedLetters)
                            sTV14 += "-";
                        sTV14 += "L";
                        bAddedLetters = true;
                    }
                    if (bOptionalLetters_GraphicViolence)
                    {
                        if (!bAddedLetters)
                            sTV14 += "-";
                        sTV14 += "S";
                        bAddedLetters = true;
                    }
                    if (bOptionalLetters_Language)
                    {
                        if (!bAddedLetters)
                            sTV14 += "-";
                        sTV14 += "V";
                        bAddedLetters = true;
                    }
                    returnString.Append(sTV14);
                }
                else if (bTVMAOrEquivalent && bTVPGOrEquivalent && !bTV14)
                {
                    // TV-MA takes no D, and its letters go in parentheses after a space. Example:
                    // byte2 0x36 is code 6 with bits 4 and 5 set, producing TV-MA (SV); with no
                    // letter bits the result is plain TV-MA.
                    String sTVMA = "TV-MA";
                    bool bAddedLetters = false;
                    if (bOptionalLetters_FantasyOrSexualDialogue)
                    {
                        sTVMA += " (L";
                        bAddedLetters = true;
                    }
                    if (bOptionalLetters_GraphicViolence)
                    {
                        if (!bAddedLetters)
                            sTVMA += " (";
                        sTVMA += "S";
                        bAddedLetters = true;
                    }
                    if (bOptionalLetters_Language)
                    {
                        if (!bAddedLetters)
                            sTVMA += " (";
                        sTVMA += "V";
                        bAddedLetters = true;
                    }
                    if (bAddedLetters)
                    {
                        sTVMA += ")";
                    }
                    returnString.Append(sTVMA);
                }
                else if (bTVMAOrEquivalent && bTVPGOrEquivalent && bTV14)
                {
                    returnString.Append("No rating");
                }

            }
            else if (bNoMPARating && bCantiCanadien && !bToutesExemptes && !bOptionalLetters_FantasyOrSexualDialogue)
            {
                if (!bTV14 && !bTVPGOrEquivalent && !bTVMAOrEquivalent)
                {
                    returnString.Append("Exempt");
                }
                else if (!bTVMAOrEquivalent && !bTVPGOrEquivalent && bTV14)
                {
                    returnString.Append("C");
                }
                else if (!bTVMAOrEquivalent && bTVPGOrEquivalent && !bTV14)
                {
                    returnString.Append("C8");
                }
                else if (!bTVMAOrEquivalent && bTVPGOrEquivalent && bTV14)
                {
                    returnString.Append("G");
                }
                else if (bTVMAOrEquivalent && !bTVPGOrEquivalent && !bTV14)
                {
                    returnString.Append("PG");
                }
                else if (bTVMAOrEquivalent && !bTVPGOrEquivalent && bTV14)
                {
                    returnString.Append("14+");
                }
                else if (bTVMAOrEquivalent && bTVPGOrEquivalent && !bTV14)
                {
                    returnString.Append("18+");
                }
            }
            else if (bNoMPARating && bCantiCanadien && bToutesExemptes && !bOptionalLetters_FantasyOrSexualDialogue)
            {
                if (!bTV14 && !bTVPGOrEquivalent && !bTVMAOrEquivalent)
                {
                    returnString.Append("Exemptées");
                }
                else if (!bTVMAOrEquivalent && !bTVPGOrEquivalent && bTV14)
                {
                    returnString.Append("G");
                }
                else if (!bTVMAOrEquivalent && bTVPGOrEquivalent && !bTV14)
                {
                    returnString.Append("8+");
                }
                else if (!bTVMAOrEquivalent && bTVPGOrEquivalent && bTV14)
                {
                    returnString.Append("13+");
                }
                else if (bTVMAOrEquivalent && !bTVPGOrEquivalent && !bTV14)
                {
                    returnString.Append("16+");
                }
                else if (bTVMAOrEquivalent && !bTVPGOrEquivalent && bTV14)
                {
                    returnString.Append("18+");
                }
            }

            return returnString;
        }

        /// <summary>
        /// Formats one data pair of a start time, selected by offset. Offset 0 prints the low 5
        /// bits of byte2, a colon and the low 6 bits of byte1, without zero padding. Offset 2
        /// prints a space, the low 5 bits of byte1, a colon and a month name from the low 4 bits of
        /// byte2. Other offsets give an empty result. Example: offset 0 with byte1 0x45 and byte2
        /// 0x4E gives 14:5.
        /// </summary>
        private StringBuilder GetStartTime(byte byte1, byte byte2, int iXDSByteNumber)
        {
            StringBuilder returnString = new StringBuilder();

            if (iXDSByteNumber == 0x00)
            {
                returnString.Append((byte2 & 0x1F).ToString());
                returnString.Append(":");
                returnString.Append((byte1 & 0x3F).ToString());
            }
            else if (iXDSByteNumber == 0x02)
            {
                returnString.Append(" ");
                returnString.Append((byte1 & 0x1F).ToString());
                returnString.Append(":");
                // GetMonthName uses the current culture, so the text follows the machine's
                // language. It throws ArgumentOutOfRangeException for values outside 1 to 13, such
                // as a zero nibble; ProcessXDS swallows that exception, and this pair then adds
                // nothing.
                returnString.Append(CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(byte2 & 0x0F));
            }

            return returnString;
        }

        /// <summary>
        /// Formats the length packet by offset. Offset 0 prints Length with the low 6 bits of byte2
        /// and byte1 joined by a colon, and offset 2 prints the same layout as elapsed time. Offset
        /// 4 prints a dot and the low 6 bits of byte1. Example: offset 0 with byte1 0x5E and byte2
        /// 0x41 gives Length 1:30; any other offset returns empty.
        /// </summary>
        private StringBuilder GetProgramLength(byte byte1, byte byte2, int iXDSByteNumber)
        {
            StringBuilder returnString = new StringBuilder();

            if (iXDSByteNumber == 0x00)
            {
                returnString.Append("Length ");
                returnString.Append((byte2 & 0x3F).ToString());
                returnString.Append(":");
                returnString.Append((byte1 & 0x3F).ToString());
            }
            else if (iXDSByteNumber == 0x02)
            {
                returnString.Append(" Elapsed Time ");
                returnString.Append((byte2 & 0x3F).ToString());
                returnString.Append(":");
                returnString.Append((byte1 & 0x3F).ToString());
            }
            else if (iXDSByteNumber == 0x04)
            {
                returnString.Append(".");
                returnString.Append((byte1 & 0x3F).ToString());
            }

            return returnString;
        }

        /// <summary>
        /// Looks up each byte in dictProgramTypes and skips codes not found. The comma before
        /// byte1's label is left out only at offset 0, so the first label of a packet has no
        /// leading separator; byte2's label always gets one. bExcludeByte2 keeps byte2 out of the
        /// lookup so that the caller can decode it another way. Example: offset 0 with 0x23 and
        /// 0x25 gives News, Sports.
        /// </summary>
        private StringBuilder GetProgramType(byte byte1, byte byte2, int iXDSByteNumber, bool bExcludeByte2 = false)
        {
            StringBuilder returnString = new StringBuilder();

            if (dictProgramTypes.ContainsKey(byte1))
            {
                if (iXDSByteNumber > 0)
                {
                    returnString.Append(", ");
                }
                returnString.Append(dictProgramTypes[byte1]);
            }
            if (!bExcludeByte2 && dictProgramTypes.ContainsKey(byte2))
            {
                returnString.Append(", ");
                returnString.Append(dictProgramTypes[byte2]);
            }

            return returnString;
        }

        /// <summary>
        /// Builds a 3-bit code from bits 5, 4 and 3, in that order of weight. Example: 0x18 sets
        /// bits 3 and 4, which gives French. All eight combinations have a branch, so the final
        /// null is not reached.
        /// </summary>
        private String GetAudioStreamLanguage(byte byte1)
        {
            bool b1 = Helper.IsBitSet(byte1, 3);
            bool b2 = Helper.IsBitSet(byte1, 4);
            bool b3 = Helper.IsBitSet(byte1, 5);

            if (!b3 && !b2 && !b1)
            {
                return "Unknown";
            }
            else if (!b3 && !b2 && b1)
            {
                return "English";
            }
            else if (!b3 && b2 && !b1)
            {
                return "Spanish";
            }
            else if (!b3 && b2 && b1)
            {
                return "French";
            }
            else if (b3 && !b2 && !b1)
            {
                return "German";
            }
            else if (b3 && !b2 && b1)
            {
                return "Italian";
            }
            else if (b3 && b2 && !b1)
            {
                return "Other";
            }
            else if (b3 && b2 && b1)
            {
                return "None";
            }

            return null;
        }

        /// <summary>
        /// Reads bits 0 to 2 as a 3-bit code, with bit 2 most significant. Codes 2, 3 and 4 have
        /// different labels for the main and the second stream, chosen by bMainAudio, and all eight
        /// codes return a label. Example: 0x0B is code 3, which gives True Stereo for the main
        /// stream, and its bit 3 gives English in GetAudioStreamLanguage.
        /// </summary>
        private String GetAudioStreamType(byte byte1, bool bMainAudio)
        {
            bool b1 = Helper.IsBitSet(byte1, 0);
            bool b2 = Helper.IsBitSet(byte1, 1);
            bool b3 = Helper.IsBitSet(byte1, 2);

            if (!b3 && !b2 && !b1)
            {
                return "Unknown";
            }
            else if (!b3 && !b2 && b1)
            {
                return "Mono";
            }
            else if (!b3 && b2 && !b1)
            {
                return (bMainAudio ? "Simulated Stereo" : "Video Descriptions");
            }
            else if (!b3 && b2 && b1)
            {
                return (bMainAudio ? "True Stereo" : "Non-program Audio");
            }
            else if (b3 && !b2 && !b1)
            {
                return (bMainAudio ? "Stereo Surround" : "Special Effects");
            }
            else if (b3 && !b2 && b1)
            {
                return ("Data Service");
            }
            else if (b3 && b2 && !b1)
            {
                return "Other";
            }
            else if (b3 && b2 && b1)
            {
                return "None";
            }

            return null;
        }

        /// <summary>
        /// Decodes both audio streams from one pair: byte1 is the main stream and byte2 the second.
        /// Each byte carries its type in bits 0 to 2 and its language in bits 3 to 5, so the same
        /// byte is read by both helpers.
        /// </summary>
        private StringBuilder GetAudioStream(byte byte1, byte byte2)
        {
            StringBuilder returnString = new StringBuilder();

            returnString.Append("Main Audio : Type = ");
            returnString.Append(GetAudioStreamType(byte1, true));
            returnString.Append(" Language = ");
            returnString.Append(GetAudioStreamLanguage(byte1));


            returnString.Append(" Second Audio : Type = ");
            returnString.Append(GetAudioStreamType(byte2, false));
            returnString.Append(" Language = ");
            returnString.Append(GetAudioStreamLanguage(byte2));

            return returnString;
        }

        /// <summary>
        /// Bit 2 picks field two over field one, bit 1 picks channel C2 over C1, and bit 0 picks
        /// text over captioning; all eight combinations are covered. Example: 0x05 gives field two,
        /// channel C1, text.
        /// </summary>
        private String GetCaptionService(byte byte1)
        {
            bool b1 = Helper.IsBitSet(byte1, 0);
            bool b2 = Helper.IsBitSet(byte1, 1);
            bool b3 = Helper.IsBitSet(byte1, 2);

            if (!b3 && !b2 && !b1)
            {
                return "field one, channel C1, captioning";
            }
            else if (!b3 && !b2 && b1)
            {
                return "field one, channel C1, text";
            }
            else if (!b3 && b2 && !b1)
            {
                return "field one, channel C2, captioning";
            }
            else if (!b3 && b2 && b1)
            {
                return "field one, channel C2, text";
            }
            else if (b3 && !b2 && !b1)
            {
                return "field two, channel C1, captioning";
            }
            else if (b3 && !b2 && b1)
            {
                return "field two, channel C1, text";
            }
            else if (b3 && b2 && !b1)
            {
                return "field two, channel C2, captioning";
            }
            else if (b3 && b2 && b1)
            {
                return "field two, channel C2, text";
            }

            return null;

        }

        /// <summary>
        /// Describes two caption services per pair, one per byte, each with its service from bits 0
        /// to 2 and its language from bits 3 to 5. The number shown is bServiceNumber for byte1 and
        /// one more for byte2. ProcessXDS passes the pair offset, so the first pair is labelled 0
        /// and 1 and the second 2 and 3.
        /// </summary>
        private StringBuilder GetCaptionStream(byte byte1, byte byte2, int bServiceNumber)
        {
            StringBuilder returnString = new StringBuilder();

            returnString.Append("Caption Service " + bServiceNumber.ToString() + " = ");
            returnString.Append(GetCaptionService(byte1));
            returnString.Append(" Language = ");
            returnString.Append(GetAudioStreamLanguage(byte1));

            returnString.Append(" Caption Service " + (bServiceNumber+1).ToString() + " = ");
            returnString.Append(GetCaptionService(byte2));
            returnString.Append(" Language = ");
            returnString.Append(GetAudioStreamLanguage(byte2));

            return returnString;
        }

        /// <summary>
        /// Bits 4 and 3 form the copy code, with bit 4 most significant: 0 Unrestricted, 1 Not
        /// Used, 2 Copy Once, 3 No copy. Only the No copy case reads bits 2 and 1 for the detail in
        /// parentheses. Example: 0x1A sets bits 4, 3 and 1, giving No copy (PSP On;SBO); every code
        /// has a branch.
        /// </summary>
        private String GetCopyGenerationManagementSystem(byte byte1)
        {
            bool b2 = Helper.IsBitSet(byte1, 1);
            bool b3 = Helper.IsBitSet(byte1, 2);
            bool b4 = Helper.IsBitSet(byte1, 3);
            bool b5 = Helper.IsBitSet(byte1, 4);


            if (!b5 && !b4)
            {
                return "Unrestricted";
            }
            else if (!b5 && b4)
            {
                return "Not Used";
            }
            else if (b5 && !b4)
            {
                return "Copy Once";
            }
            else if (b5 && b4)
            {
                string sAdditionalPermission = null;
                if (!b3 && !b2)
                {
                    sAdditionalPermission = "No APS";
                }
                else if (!b3 && b2)
                {
                    sAdditionalPermission = "PSP On;SBO";
                }
                else if (b3 && !b2)
                {
                    sAdditionalPermission = "PSP On;2SBO";
                }
                else if (b3 && b2)
                {
                    sAdditionalPermission = "PSP On;4SBO";
                }
                return "No copy ("+sAdditionalPermission+")";
            }

            return null;

        }

        /// <summary>
        /// At offset 0, the low 6 bits of byte1 move a start line down from 22 and those of byte2
        /// move an end line up from 262. The ratio is 320 divided by the lines between them,
        /// rounded to 4 places. Example: both bytes zero give 320 / 240 = 1.3333, and the span
        /// cannot fall below 240 - 63 - 63 = 114, so the division never hits zero. At offset 2, bit
        /// 0 of byte1 adds the anamorphic note; other cases return null, which StringBuilder.Append
        /// treats as adding nothing.
        /// </summary>
        private String GetAspectRatio(byte byte1, byte byte2, int iXDSByteNumber)
        {
            if (iXDSByteNumber == 0x00)
            {
                int iStartPixel = (byte1 & 0x3F) + 22;
                int iEndPixel = 262 - (byte2 & 0x3F);

                // The number is formatted with the current culture, so the decimal separator may
                // be a comma.
                return Math.Round(320.00 / (iEndPixel - iStartPixel), 4).ToString();
            }
            else if (iXDSByteNumber == 0x02)
            {
                bool bAnaMorphic = Helper.IsBitSet(byte1, 0);
                if (bAnaMorphic)
                {
                    return " (Anamorphic)";
                }
            }

            return null;
        }

        /// <summary>
        /// Adds up to two characters per pair. From offset 4 on, each pair is preceded by the
        /// native channel label. byte1 is appended as received when its mapped value is nonzero.
        /// byte2 is appended as received unless it is zero or a space, 0x20, so a pair of C and a
        /// space shows only C.
        /// </summary>
        private StringBuilder GetCallLetters(byte byte1, byte byte2, int iXDSByteNumber)
        {
            StringBuilder returnString = new StringBuilder();

            if (iXDSByteNumber > 3)
            {
                returnString.Append(" Native Channel Number :");
            }

            if (CaptionsDecoders.EnsureBasicNorthAmericanCharSet(byte1) > 0x00)
            {
                returnString.Append(Convert.ToChar(byte1));
            }

            CaptionsDecoders.EnsureBasicNorthAmericanCharSet(byte2);
            if (byte2 > 0x00 && byte2 != 0x20)
            {
                returnString.Append(Convert.ToChar(byte2));
            }

            return returnString;
        }

        /// <summary>
        /// Prints the low 5 bits of byte2, a colon and the low 6 bits of byte1, unpadded. For
        /// example, byte1 0x4F and byte2 0x41 give 1:15.
        /// </summary>
        private StringBuilder GetTapeDelay(byte byte1, byte byte2)
        {
            StringBuilder returnString = new StringBuilder();

            returnString.Append((byte2 & 0x1F).ToString());
            returnString.Append(":");
            returnString.Append((byte1 & 0x3F).ToString());

            return returnString;
        }

        /// <summary>
        /// Offsets 0 and 2 use the same layout as GetStartTime. Offset 4 adds a weekday and a year.
        /// For the weekday, the low 3 bits of byte1 are cast to DayOfWeek and reduced by one, so 1
        /// gives Sunday and 7 gives Saturday, while 0 gives -1 printed as a number. For the year,
        /// the low 6 bits of byte2 are added to 1990, so 30 gives 2020. Offsets 6 and later return
        /// empty.
        /// </summary>
        private StringBuilder GetTimeOfDay(byte byte1, byte byte2, int iXDSByteNumber)
        {
            StringBuilder returnString = new StringBuilder();

            if (iXDSByteNumber == 0x00)
            {
                returnString.Append((byte2 & 0x1F).ToString());
                returnString.Append(":");
                returnString.Append((byte1 & 0x3F).ToString());
            }
            else if (iXDSByteNumber == 0x02)
            {
                returnString.Append(" ");
                returnString.Append((byte1 & 0x1F).ToString());
                returnString.Append(":");
                returnString.Append(CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(byte2 & 0x0F));
            }
            else if (iXDSByteNumber == 0x04)
            {
                returnString.Append(" ");
                returnString.Append(((DayOfWeek)(byte1 & 0x7) - 0x01).ToString());
                returnString.Append(":");
                returnString.Append(((byte2 & 0x3F) + 1990).ToString());
            }

            return returnString;
        }

        /// <summary>
        /// Prints the low 5 bits of byte1 as a number followed by a note chosen by bit 5; byte2 is
        /// not read. Example: 0x25 gives 5 (Daylight Savings Time Observed).
        /// </summary>
        private StringBuilder GetLocalTimeZone(byte byte1)
        {
            StringBuilder returnString = new StringBuilder();

            bool bDaylightSavings = Helper.IsBitSet(byte1, 5);

            returnString.Append((byte1 & 0x1F).ToString());
            if (bDaylightSavings)
            {
                returnString.Append(" (Daylight Savings Time Observed)");
            }
            else
            {
                returnString.Append(" (Standard Time Observed)");
            }

            return returnString;
        }

        /// <summary>
        /// Writes straight into XDSText instead of into the returned builder, which stays empty, so
        /// the caller's append of the result adds nothing. XDSText must already exist, which
        /// ProcessXDS ensures at the header pair.
        /// </summary>
        private StringBuilder GetChannelMapHeader(byte byte1, byte byte2, int iXDSByteNumber)
        {
            StringBuilder returnString = new StringBuilder();

            if (iXDSByteNumber == 0x00)
            {
                // First byte: aaaaa a=Number of standard channels low 6 bits
                // Second byte: bbbb a=Number of standard channels high 4 bits
                int iLow6Bits = byte1 & 0x3F;
                // Example: byte1 0x45 and byte2 0x41 give (1 << 6) | 5 = 69 channels; the value
                // ranges from 0 to 1023.
                int iHigh4Bits = (byte2 & 0x0F) << 6 | (iLow6Bits);

                XDSText.Append("Number of Channels: " + iHigh4Bits.ToString());
            }
            else if (iXDSByteNumber == 0x02)
            {
                // First byte: aaaaa a=Channel Map version number
                int iControl = byte1 & 0x3F;

                XDSText.Append(" Version: " + iControl.ToString());
            }

            return returnString;
        }

        private StringBuilder GetUserChannelNumber(byte byte1, byte byte2)
        {
            StringBuilder returnString = new StringBuilder();

            // First byte: aaaaa a=User assigned channel number low 6 bits
            // Second byte: g b bbbb g=Definitive User channel number
            //                           b=User assigned channel number high 4 bits (ignore if'g' is '0'

            int iLow6Bits = byte1 & 0x3F;
            // Same 10-bit join as the header count, so 0 to 1023. Like the header helper, it
            // writes into XDSText and returns an empty builder.
            int iHigh4Bits = (byte2 & 0x0F) << 6 | (iLow6Bits);

            XDSText.Append(" User Channel Number: " + iHigh4Bits.ToString());

            // Bit 5 of byte2 lies above the 4 bits used for the number, so it changes only the
            // note, not the count.
            bool bgBit = Helper.IsBitSet(byte2, 5);
            if (bgBit)
            {
                XDSText.Append(" (remapped)");
            }

            return returnString;
        }

        private StringBuilder GetTuneChannelNumber(byte byte1, byte byte2)
        {
            StringBuilder returnString = new StringBuilder();

            // First byte: a a aaaa a=Definitive tune default channel number
            // Second byte: b b bbbb b=Definitive tune default channel number
            int iLow6Bits = byte1 & 0x3F;
            // Only the low 4 bits of byte2 are used, so the result is 10 bits, 0 to 1023. For
            // example, 0x41 and 0x43 give (3 << 6) | 1 = 193.
            int iHigh6Bits = (byte2 & 0x0F) << 6 | (iLow6Bits);

            XDSText.Append(" Tuned Channel Number: " + iHigh6Bits.ToString());

            return returnString;
        }

        /// <summary>
        /// Decodes a bulletin spread over six data pairs, keeping partial codes in the s-fields
        /// between calls. The category is at offsets 0 and 2, the state at 2 and 4, the county at 6
        /// and 8, and the duration at 8 and 10. Each value is printed after the pair that completes
        /// it. Example: category characters T and O followed by R give Tornado Warning. If offset 2
        /// arrives on an instance that never saw offset 0, the null category builder throws, and
        /// ProcessXDS swallows the exception.
        /// </summary>
        private StringBuilder GetNationalWeatherServiceBulletin(byte byte1, byte byte2, int iXDSByteNumber)
        {
            StringBuilder returnString = new StringBuilder();

            if (iXDSByteNumber == 0x00)
            {
                sWeatherCategory = new StringBuilder();
                returnString.Append("Weather category: ");
                sWeatherCategory.Append(AddCharacters(byte1, byte2));
            }
            else if (iXDSByteNumber == 0x02)
            {
                // Only byte1 supplies the third letter here; byte2 of this pair starts the state
                // code below.
                sWeatherCategory.Append(AddCharacters(byte1, 0x00));
                // The lookup is exact and case-sensitive, so lowercase letters or a dropped
                // character print UNKNOWN.
                if (dictWeatherCategoryCodes.ContainsKey(sWeatherCategory.ToString()))
                {
                    returnString.Append(dictWeatherCategoryCodes[sWeatherCategory.ToString()]);
                }
                else
                {
                    returnString.Append("UNKNOWN");
                }

                returnString.Append(" State: ");
                // The state builder is restarted here rather than at offset 4 because its first
                // digit is in this pair's byte2.
                sFIPS = new StringBuilder();
                sFIPS.Append(AddCharacters(byte2, 0x00));
            }
            else if (iXDSByteNumber == 0x04)
            {
                sFIPS.Append(AddCharacters(byte1, byte2));
                // A code missing a digit, such as 48 after a zero byte was dropped, does not match
                // the three-character keys and prints UNKNOWN.
                if (dictStateFIPS.ContainsKey(sFIPS.ToString()))
                {
                    returnString.Append(dictStateFIPS[sFIPS.ToString()]);
                }
                else
                {
                    returnString.Append("UNKNOWN");
                }
            }
            else if (iXDSByteNumber == 0x06)
            {
                sCountyCode = new StringBuilder();
                returnString.Append(" County code: ");
                sCountyCode.Append(AddCharacters(byte1, byte2));
            }
            else if (iXDSByteNumber == 0x08)
            {
                sCountyCode.Append(AddCharacters(byte1, 0x00));
                returnString.Append(sCountyCode);
                returnString.Append(" Bulletin Duration: ");

                sWeatherBulletinDuration = new StringBuilder();
                // The duration takes byte2 here and byte1 of the next pair, with a colon between
                // them.
                sWeatherBulletinDuration.Append(AddCharacters(0x00, byte2));
                sWeatherBulletinDuration.Append(":");
            }
            else if (iXDSByteNumber == 0x0A)
            {
                sWeatherBulletinDuration.Append(AddCharacters(byte1, 0x00));
                returnString.Append(sWeatherBulletinDuration);
            }

            return returnString;
        }


        #region Private Member Variables

        /// <summary>
        /// Type chosen at the last header pair. It carries over to every later call until the next
        /// header, so all data pairs of a packet take the same case below.
        /// </summary>
        XDS_TYPE                        currentXDSType = XDS_TYPE.UNKNOWN;

        #endregion
        
        /// <summary>
        /// Decodes one byte pair of the current packet, appends its text to XDSText, then advances
        /// iXDSByteNumber by 2. At offset 0 it identifies the packet type; at later offsets it
        /// hands the pair, usually with the offset minus 2, to the helper for that type. Any
        /// exception is caught and dropped, and the finally block still advances the counter, so
        /// one bad pair loses only its own text.
        /// </summary>
        public void ProcessXDS(byte byte1, byte byte2)
        {
            try
            {
                // The header pair starts a new packet: earlier text stays in the old builder, and
                // the type falls back to UNKNOWN until a table entry matches.
                if (iXDSByteNumber == 0x00)
                {
                    XDSText = new StringBuilder();
                    currentXDSType = XDS_TYPE.UNKNOWN;
                    // The loop stops as soon as a match sets the type, and ElementAt walks the
                    // dictionary from its start on each step. An unmatched header leaves UNKNOWN,
                    // so every following pair is ignored until the counter is set back to 0.
                    for (int i = 0; i < dictXDSTypes.Count && currentXDSType == XDS_TYPE.UNKNOWN; i++)
                    {
                        KeyValuePair<XDS_TYPE, byte[]>  kvpairCurrent = dictXDSTypes.ElementAt(i);
                        XDS_TYPE                        xdsCurrent = kvpairCurrent.Key;
                        byte[]                          bCurrentTypeBytes = kvpairCurrent.Value;

                        if (byte1 == bCurrentTypeBytes[0] && byte2 == bCurrentTypeBytes[1])
                        {
                            currentXDSType = xdsCurrent;
                        }
                    }
                }

                // Each case writes a label at offset 0 and decodes data from offset 2 on. Offsets
                // stay even because the counter starts at 0 and steps by 2, unless a caller writes
                // an odd value.
                switch (currentXDSType)
                {
                    case XDS_TYPE.XDSCurrentStartTime:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Current Program Start Time:");
                            }
                            else if (iXDSByteNumber == 0x02 || iXDSByteNumber == 0x04)
                            {
                                // Pairs 2 and 4 become helper offsets 0 and 2: first the two time
                                // numbers, then a number and a month name.
                                XDSText.Append(GetStartTime(byte1, byte2, iXDSByteNumber - 0x02));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSFutureStartTime:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Future Program Start Time:");
                            }
                            else if (iXDSByteNumber == 0x02 || iXDSByteNumber == 0x04)
                            {
                                XDSText.Append(GetStartTime(byte1, byte2, iXDSByteNumber - 0x02));
                            }
                            break;
                        }
                        
                    case XDS_TYPE.XDSCurrentProgramLength:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Current Program Length:");
                            }
                            else if (iXDSByteNumber == 0x02 || iXDSByteNumber == 0x04 || iXDSByteNumber == 0x06)
                            {
                                // Pairs 2, 4 and 6 map to length, elapsed time and the trailing
                                // byte1 value.
                                XDSText.Append(GetProgramLength(byte1, byte2, iXDSByteNumber - 0x02));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSFutureProgramLength:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Future Program Length:");
                            }
                            else if (iXDSByteNumber == 0x02 || iXDSByteNumber == 0x04 || iXDSByteNumber == 0x06)
                            {
                                XDSText.Append(GetProgramLength(byte1, byte2, iXDSByteNumber - 0x02));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSCurrentProgramName:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Current Program Name:");
                            }
                            else if (iXDSByteNumber > 0x01)
                            {
                                // Every data pair adds its characters, so the name grows with the
                                // packet and has no fixed length.
                                XDSText.Append(AddCharacters(byte1, byte2));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSFutureProgramName:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Future Program Name:");
                            }
                            else if (iXDSByteNumber > 0x01)
                            {
                                XDSText.Append(AddCharacters(byte1, byte2));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSCurrentProgramType:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Current Program Type:");
                            }
                            else if (iXDSByteNumber > 0x01)
                            {
                                // Passing the offset lets only the first label of the packet go
                                // without a leading comma.
                                XDSText.Append(GetProgramType(byte1, byte2, iXDSByteNumber-0x02));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSFutureProgramType:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Future Program Type:");
                            }
                            else if (iXDSByteNumber > 0x01)
                            {
                                XDSText.Append(GetProgramType(byte1, byte2, iXDSByteNumber - 0x02));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSCurrentProgramRating:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Current Program Rating:");
                            }
                            else if (iXDSByteNumber == 0x02)
                            {
                                // The whole rating is in pair 2; later pairs add nothing.
                                XDSText.Append(GetProgramRating(byte1, byte2));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSFutureProgramRating:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Future Program Rating:");
                            }
                            else if (iXDSByteNumber == 0x02)
                            {
                                XDSText.Append(GetProgramRating(byte1, byte2));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSCurrentAudioStreams:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Current Audio Stream:");
                            }
                            else if (iXDSByteNumber == 0x02)
                            {
                                // Pair 2 holds both the main and the second stream.
                                XDSText.Append(GetAudioStream(byte1, byte2));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSFutureAudioStreams:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Future Audio Stream:");
                            }
                            else if (iXDSByteNumber == 0x02)
                            {
                                XDSText.Append(GetAudioStream(byte1, byte2));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSCurrentCaptionStreams:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Current Caption Stream:");
                            }
                            else if (iXDSByteNumber > 0x01)
                            {
                                // The pair offset becomes the service number, so pair 2 names
                                // services 0 and 1 and pair 4 names 2 and 3.
                                XDSText.Append(GetCaptionStream(byte1, byte2, iXDSByteNumber - 0x02));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSFutureCaptionStreams:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Future Caption Stream:");
                            }
                            else if (iXDSByteNumber > 0x01)
                            {
                                XDSText.Append(GetCaptionStream(byte1, byte2, iXDSByteNumber - 0x02));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSCurrentCopyGenerationManagementSystem:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Current CGMS:");
                            }
                            else if (iXDSByteNumber == 0x02)
                            {
                                // Only byte1 carries the copy bits; byte2 of this pair is not
                                // read.
                                XDSText.Append(GetCopyGenerationManagementSystem(byte1));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSFutureCopyGenerationManagementSystem:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Future CGMS:");
                            }
                            else if (iXDSByteNumber == 0x02)
                            {
                                XDSText.Append(GetCopyGenerationManagementSystem(byte1));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSCurrentProgramAspectRatio:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Current Program Aspect Ratio:");
                            }
                            else if (iXDSByteNumber > 0x01)
                            {
                                // Pair 2 gives the ratio and pair 4 the anamorphic note; later
                                // pairs return null and add nothing.
                                XDSText.Append(GetAspectRatio(byte1, byte2, iXDSByteNumber - 0x02));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSFutureProgramAspectRatio:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Future Program Aspect Ratio:");
                            }
                            else if (iXDSByteNumber > 0x01)
                            {
                                XDSText.Append(GetAspectRatio(byte1, byte2, iXDSByteNumber - 0x02));
                            }
                            break;
                        }
                    // Packs several packets into one: pairs 2 to 6 hold program types, pairs 8 and
                    // 10 the length, and pair 12 onward the name. Labels are written at the start
                    // of each section, not only at offset 0.
                    case XDS_TYPE.XDSCurrentCompositePacket1:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Current Program Type:");
                            }
                            else if (iXDSByteNumber > 0x01 && iXDSByteNumber < 0x08)
                            {
                                // At pair 6, byte2 is held back from the type lookup and decoded
                                // as an MPA rating instead, appended right after the types with no
                                // separator.
                                XDSText.Append(GetProgramType(byte1, byte2, iXDSByteNumber-0x02,iXDSByteNumber == 0x06));
                                if (iXDSByteNumber == 0x06)
                                {
                                    XDSText.Append(GetMPAProgramRating(byte2));
                                }
                            }
                            else if (iXDSByteNumber > 0x07 && iXDSByteNumber < 0x0C)
                            {
                                if (iXDSByteNumber == 0x08)
                                {
                                    XDSText.Append("Current Program Length:");
                                }
                                // Pairs 8 and 10 become length offsets 0 and 2, which give the
                                // length and then the elapsed time.
                                XDSText.Append(GetProgramLength(byte1, byte2, iXDSByteNumber - 0x08));
                            }
                            else if (iXDSByteNumber > 0x0B)
                            {
                                if (iXDSByteNumber == 0x0C)
                                {
                                    XDSText.Append("Current Program Name:");
                                }
                                XDSText.Append(AddCharacters(byte1, byte2));
                            }
                            break;
                        }
                    // Same layout as the current composite packet above, with future labels.
                    case XDS_TYPE.XDSFutureCompositePacket1:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Future Program Type:");
                            }
                            else if (iXDSByteNumber > 0x01 && iXDSByteNumber < 0x08)
                            {
                                XDSText.Append(GetProgramType(byte1, byte2, iXDSByteNumber - 0x02,iXDSByteNumber == 0x06));
                                if (iXDSByteNumber == 0x06)
                                {
                                    XDSText.Append(GetMPAProgramRating(byte2));
                                }
                            }
                            else if (iXDSByteNumber > 0x07 && iXDSByteNumber < 0x0C)
                            {
                                if (iXDSByteNumber == 0x08)
                                {
                                    XDSText.Append("Future Program Length:");
                                }
                                XDSText.Append(GetProgramLength(byte1, byte2, iXDSByteNumber - 0x08));
                            }
                            else if (iXDSByteNumber > 0x0B)
                            {
                                if (iXDSByteNumber == 0x0C)
                                {
                                    XDSText.Append("Future Program Name:");
                                }
                                XDSText.Append(AddCharacters(byte1, byte2));
                            }
                            break;
                        }
                    // Layout by pair: 2 and 4 start time, 6 audio streams, 8 and 10 caption
                    // services 0 to 3, 12 to 16 call letters, and 18 onward network name.
                    case XDS_TYPE.XDSCurrentCompositePacket2:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Current Program Start Time:");
                            }
                            else if (iXDSByteNumber == 0x02 || iXDSByteNumber == 0x04)
                            {
                                XDSText.Append(GetStartTime(byte1, byte2, iXDSByteNumber - 0x02));
                            }
                            else if (iXDSByteNumber == 0x04 || iXDSByteNumber == 0x06)
                            {
                                // Pair 4 is already taken by the start-time branch above, so only
                                // pair 6 reaches here.
                                XDSText.Append ("Current Audio Stream:");
                                XDSText.Append(GetAudioStream(byte1, byte2));
                            }
                            else if (iXDSByteNumber == 0x08 || iXDSByteNumber == 0x0A)
                            {
                                if (iXDSByteNumber == 0x08)
                                {
                                    XDSText.Append("Current Caption Stream:");
                                }
                                // Pairs 8 and 10 become service numbers 0 and 2, so the four
                                // services are labelled 0 to 3.
                                XDSText.Append(GetCaptionStream(byte1, byte2, iXDSByteNumber - 0x08));
                            }
                            else if (iXDSByteNumber > 0x0B && iXDSByteNumber < 0x12)
                            {
                                if (iXDSByteNumber == 0x0C)
                                {
                                    XDSText.Append("Network Call Letters (Station ID):");
                                }
                                // Call-letter offsets run 0, 2 and 4; at offset 4 the pair is
                                // labelled as the native channel number.
                                XDSText.Append(GetCallLetters(byte1, byte2, iXDSByteNumber - 0x0C));
                            }
                            else if (iXDSByteNumber > 0x11)
                            {
                                if (iXDSByteNumber == 0x12)
                                {
                                    XDSText.Append("Network Name:");
                                }
                                XDSText.Append(AddCharacters(byte1, byte2));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSNetworkName:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Network Name:");
                            }
                            else if (iXDSByteNumber > 0x01)
                            {
                                XDSText.Append(AddCharacters(byte1, byte2));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSCallLetters:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Network Call Letters (Station ID):");
                            }
                            else if (iXDSByteNumber > 0x01)
                            {
                                // From pair 6 on, at offset 4 and above, GetCallLetters labels the
                                // characters as the native channel number.
                                XDSText.Append(GetCallLetters(byte1, byte2, iXDSByteNumber - 0x02));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSTapeDelay:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Channel Tape Delay:");
                            }
                            else if (iXDSByteNumber == 0x02)
                            {
                                XDSText.Append(GetTapeDelay(byte1, byte2));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSTransmissionSignalIdentifier:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Transmission Signal Identifier:");
                            }
                            else
                            {
                                // Each data pair adds two lowercase hex digits from the low
                                // nibbles; for example, 0x4A and 0x43 give a3.
                                XDSText.Append((byte1 & 0x0F).ToString("x"));
                                XDSText.Append((byte2 & 0x0F).ToString("x"));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSTimeOfDay:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Time of day:");
                            }
                            else if (iXDSByteNumber > 0x01)
                            {
                                XDSText.Append(GetTimeOfDay(byte1, byte2, iXDSByteNumber - 0x02));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSImpulseCaptureID:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Impulse capture ID:");
                            }
                            else if (iXDSByteNumber == 0x02 || iXDSByteNumber == 0x04)
                            {
                                // Reuses the start-time layout for pairs 2 and 4 and the length
                                // layout for pair 6.
                                XDSText.Append(GetStartTime(byte1, byte2, iXDSByteNumber - 0x02));
                            }
                            else if (iXDSByteNumber == 0x06)
                            {
                                XDSText.Append(GetProgramLength(byte1, byte2, 0x00));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSLocalTimeZone:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Local Time Zone:");
                            }
                            else 
                            {
                                // Every data pair is decoded as a time zone, so a packet with more
                                // pairs prints the zone text again.
                                XDSText.Append(GetLocalTimeZone(byte1));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSOutOfBandChannel:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Out of Band Channel Number:");
                            }
                            else
                            {
                                // Joins 6 bits from byte2 above 6 from byte1 into a 12-bit number
                                // from 0 to 4095. For example, 0x41 and 0x42 give (2 << 6) | 1 =
                                // 129; each data pair prints its own number.
                                int iLow6Bits   = (byte1 & 0x3F);
                                int iHigh6Bits  = ((byte2 & 0x3F) << 6 | (iLow6Bits));

                                XDSText.Append(iHigh6Bits.ToString());
                            }                              
                            break;
                        }
                    case XDS_TYPE.XDSChannelMapPointer:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Channel Map Pointer:");
                            }
                            else
                            {
                                int iLow6Bits   = (byte1 & 0x3F);
                                // Unlike the out-of-band number, only 4 bits of byte2 are used
                                // here, so the pointer is 10 bits, 0 to 1023.
                                int iHigh6Bits  = ((byte2 & 0x0F) << 6 | (iLow6Bits));

                                XDSText.Append(iHigh6Bits.ToString());
                            }
                            break;
                        }
                    case XDS_TYPE.XDSChannelMapHeader:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append ("Channel Map Header:");
                            }
                            else if (iXDSByteNumber == 0x02 || iXDSByteNumber == 0x04)
                            {
                                // GetChannelMapHeader writes into XDSText itself; this append adds
                                // only its empty result.
                                XDSText.Append(GetChannelMapHeader(byte1, byte2, iXDSByteNumber-0x02));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSChannelMapPacket:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("Channel Map Packet:");
                            }
                            else if (iXDSByteNumber == 0x02)
                            {
                                // Pairs 2 and 4 carry the user and tune channel numbers, which the
                                // helpers also write into XDSText directly; pair 6 onward gives
                                // the channel ID characters.
                                XDSText.Append(GetUserChannelNumber(byte1,byte2));
                            }
                            else if (iXDSByteNumber == 0x04)
                            {
                                XDSText.Append(GetTuneChannelNumber(byte1, byte2));
                            }
                            else if (iXDSByteNumber > 0x05)
                            {
                                if (iXDSByteNumber == 0x06)
                                {
                                    XDSText.Append (" Channel ID:");
                                }
                                XDSText.Append(AddCharacters(byte1, byte2));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSNationalWeatherServiceBulletin:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("National Weather Service Bulletin:");
                            }
                            else
                            {
                                // With even counters, pairs 2 to 12 become bulletin offsets 0 to
                                // 10; later pairs reach the helper but match no branch.
                                XDSText.Append(GetNationalWeatherServiceBulletin(byte1, byte2, iXDSByteNumber-2));
                            }
                            break;
                        }
                    case XDS_TYPE.XDSNationalWeatherServiceMessage:
                        {
                            if (iXDSByteNumber == 0x00)
                            {
                                XDSText.Append("National Weather Service Message:");
                            }
                            else if (iXDSByteNumber > 0x01)
                            {
                                XDSText.Append(AddCharacters(byte1, byte2));
                            }
                            break;
                        }
                    // An unrecognised header adds nothing here, and the finally block still moves
                    // the counter on.
                    case XDS_TYPE.UNKNOWN:
                        break;
                }
            }
			catch (Exception)
			{
			}
			finally
			{
                // Runs after both a normal return and a swallowed exception, so the offset always
                // tracks the pairs received; it is never set back to 0 here.
                iXDSByteNumber = iXDSByteNumber + 2;
            }
        }
    }
}
