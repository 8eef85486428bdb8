/*
 * Gathers the element and attribute names that the metadata checks match against, as compile-time
 * string constants. A misspelt member name is therefore a build error, while a misspelt value only
 * shows up as a lookup that finds nothing. The PascalCase members name elements and the lowercase
 * ones name attributes; C# names are case-sensitive, so id, level and name sit beside ID, Level
 * and Name without a clash. Being const, each value is copied into every assembly that uses it
 * when that assembly is built, so a changed value reaches a caller only once the caller is
 * rebuilt.
 */
namespace DoviXML
{
    /// <summary>
    /// Element and attribute names of the Dolby Vision metadata XML, as the validator selects them
    /// (the document is read with its namespaces stripped).
    /// </summary>
    internal class XMLConstants
    {
        /// <summary>
        /// Every value here spells its member name exactly, including case, because XML element and
        /// attribute names are case-sensitive; a value that differs only in case would match
        /// nothing.
        /// </summary>
        public const string AlgorithmVersions = "AlgorithmVersions";
        public const string Anchor = "Anchor";
        public const string ApplicationType = "ApplicationType";
        public const string Author = "Author";
        public const string BitDepth = "BitDepth";
        public const string Blue = "Blue";
        public const string CMVersion = "CMVersion";
        public const string CanvasAspectRatio = "CanvasAspectRatio";
        public const string Characteristics = "Characteristics";
        public const string ChromaFormat = "ChromaFormat";
        public const string ColorEncoding = "ColorEncoding";
        public const string ColorSpace = "ColorSpace";
        public const string ContentType = "ContentType";
        public const string DMMode = "DMMode";
        public const string DMVersion = "DMVersion";
        public const string DVDynamicData = "DVDynamicData";
        public const string DVGlobalData = "DVGlobalData";
        /// <summary>
        /// Reached as XMLConstants.DateTime, so it does not clash with System.DateTime in calling
        /// code; inside this class the simple name DateTime refers to this constant.
        /// </summary>
        public const string DateTime = "DateTime";
        public const string DiagonalSize = "DiagonalSize";
        // 2.0.5 metadata block, one per level.
        public const string DolbyEDR = "DolbyEDR";
        public const string Duration = "Duration";
        public const string EOTF = "EOTF";
        public const string EditOffset = "EditOffset";
        public const string EditRate = "EditRate";
        public const string Encoding = "Encoding";
        public const string Frame = "Frame";
        public const string Green = "Green";
        public const string HighlightClipping = "HighlightClipping";
        public const string HueVectorField = "HueVectorField";
        /// <summary>
        /// ID names an element and id an attribute, and both are needed; swapping them points a
        /// lookup at the wrong kind of node.
        /// </summary>
        public const string ID = "ID";
        public const string ImageAspectRatio = "ImageAspectRatio";
        public const string In = "In";
        public const string IntendedWhitePoint = "IntendedWhitePoint";
        public const string L1Offset = "L1Offset";
        public const string L8Trim = "L8Trim";
        // Prefix of the per-level elements under DVDynamicData (Level1, Level2 ...).
        public const string Level = "Level";
        /// <summary>
        /// Level11, Level254 and Level6 are whole element names, not the Level prefix plus a
        /// number, so a lookup through one of them matches only that exact element.
        /// </summary>
        public const string Level11 = "Level11";
        public const string Level254 = "Level254";
        public const string Level6 = "Level6";
        public const string MasteringDisplay = "MasteringDisplay";
        public const string MaxCLL = "MaxCLL";
        public const string MaxFALL = "MaxFALL";
        public const string MidContrastBias = "MidContrastBias";
        public const string MinimumBrightness = "MinimumBrightness";
        public const string Name = "Name";
        public const string NumberVideoTracks = "NumberVideoTracks";
        public const string Output = "Output";
        public const string ParentID = "ParentID";
        public const string PeakBrightness = "PeakBrightness";
        public const string PluginNode = "PluginNode";
        public const string Primaries = "Primaries";
        public const string Rate = "Rate";
        public const string Record = "Record";
        public const string Red = "Red";
        public const string Revision = "Revision";
        public const string RevisionHistory = "RevisionHistory";
        public const string SaturationVectorField = "SaturationVectorField";
        public const string Shot = "Shot";
        public const string SignalRange = "SignalRange";
        public const string Software = "Software";
        public const string SoftwareVersion = "SoftwareVersion";
        public const string Source = "Source";
        public const string SourceColorModel = "SourceColorModel";
        public const string SourceColorPrimary = "SourceColorPrimary";
        public const string TID = "TID";
        public const string TargetDisplay = "TargetDisplay";
        public const string Track = "Track";
        public const string TrackName = "TrackName";
        public const string Trim = "Trim";
        public const string UniqueID = "UniqueID";
        public const string Version = "Version";
        public const string Video = "Video";
        public const string WhitePoint = "WhitePoint";
        // Attribute of a 2.0.5 display, checked against its ID element.
        public const string id = "id";
        // Attribute giving a metadata level's number (DolbyEDR, Level1 ... Level254).
        public const string level = "level";
        // Attribute of a 2.0.5 display, checked against its Name element.
        public const string name = "name";
        // The Level elements under DVDynamicData.
        public const string nodeLevels = "Level";
    }
}
