/*
 * Validates a metadata XML file and reports every finding as a string appended to per-category
 * lists in a caller-supplied dictionary keyed by OutputType. ProcessXML loads the file and strips
 * its namespaces, then reads the version. It then runs either the Version205 path or the
 * Version402/500/510 path. Each path descends through Outputs, Video and Track into the global
 * display data, then into every Shot and Frame, and ParseLevelN methods check each Level block.
 * Pass flags, trim tallies, Level5 counts and previous-value trackers are instance fields that
 * build up over a run, so one object serves one file and LevelPassFail summarises them last.
 */
using System.Xml;
using System.Text;
using DoviXML.Resources;
using System.Linq;
using System;
using IXVELIO.Util;
using IXVELIO.XML;
using System.Collections.Generic;



namespace DoviXML
{
    /// <summary>
    /// Holds all state for one validation run. Most parsers return true when they found an error
    /// and report the details through the Add* helpers. GetIntValue, GetDoubleValue and
    /// GetIntAttribute instead return true when the value parsed, so their callers test for false
    /// to detect a problem.
    /// </summary>
    class Validation
    {
        /// <summary>
        /// Application type of a display. In 5.0 and 5.1 it is read from the ApplicationType node
        /// through Enum.TryParse, which matches these member names. NONE is what a target without a
        /// parsed type maps to in ParseLevel2 and ParseLevel8. ALL stands for every type in
        /// availableApplicationTypes when trims are registered and counted.
        /// </summary>
        public enum eApplicationType
        {
            NONE = 0,
            HOME = 1,
            CINEMA = 2,
            MOBILE = 3,
            ALL = 4
        };

        /// <summary>
        /// Set from the constructor. When true, AddColourTagsForGMRaw wraps the PASS and FAIL words
        /// in matching tags; otherwise result words are written plain.
        /// </summary>
        private bool bGMRawResults = false;

        /// <summary>
        /// Optional media properties supplied through AddMXFProperties. When null,
        /// ParseOutputParams skips the aspect ratio comparison and both video parsers skip the
        /// total duration comparison for the last shot.
        /// </summary>
        MXFProperties MXFProperties;
        /// <summary>
        /// Optional composition properties supplied through AddCPLProperties. When set, the end
        /// frame of the last shot is compared through CompareEssenceLength, and a mismatch goes to
        /// the properties-file warnings.
        /// </summary>
        CPLProperties CPLProperties;
        /// <summary>
        /// Metadata version text found by ProcessXML. It stays null until then and is read by
        /// almost every parser to choose version-specific rules, so ProcessXML must run before any
        /// of them. Like the other accumulating fields, it is not cleared between calls.
        /// </summary>
        string sVersion;
        /// <summary>
        /// Major and minor algorithm version parsed in ParseVideo205 from the two-number
        /// AlgorithmVersions text, then looked up in algorithmVersions. For example, "2 4" gives 2
        /// and 4, which is a listed pair.
        /// </summary>
        int iAlgorithmVersions1;
        int iAlgorithmVersions2;
        /// <summary>
        /// Edit rate numerator and denominator from the Version205 Rate n and d nodes.
        /// ParseVideo205 requires both to be above zero before dividing them into dblFrameRate.
        /// </summary>
        int iEditRateN;
        int iEditRateD;
        /// <summary>
        /// Frames per second, numerator over denominator. For example, 24000 over 1001 gives about
        /// 23.976, and the FrameRate info line shows it to three decimals as "23.976"; 25 over 1
        /// shows as "25.000".
        /// </summary>
        double dblFrameRate;
        /// <summary>
        /// Running totals of Level2 and Level8 blocks over every shot and frame, added at the end
        /// of each ParsePlugin402 call. In 5.0 and 5.1 a block for an ALL target adds three, one
        /// per application type. A total of zero at the end of ParseVideo402 gives the NoL2Trims or
        /// NoL8Trims warning.
        /// </summary>
        int iTotalL2Trims;
        int iTotalL8Trims;
        /// <summary>
        /// Canvas and image aspect ratios parsed by ParseOutputParams. Their comparison sets the
        /// letterbox default when a shot has no Level5, and both are compared with the tallied
        /// Level5 pairs after all shots.
        /// </summary>
        double dblCanvasAR;
        double dblImageAR;
        
        /// <summary>
        /// Split characters for every multi-value text node. With RemoveEmptyEntries, "0.68, 0.32"
        /// and "0.68 0.32" both give two tokens, since the comma followed by a space leaves only an
        /// empty piece, which is dropped.
        /// </summary>
        char[] separator = { ',', ' ' };

        List<MasteringDisplay> masteringDisplays = new List<MasteringDisplay>()
        { new MasteringDisplay("7", "4000-nit, P3, D65, ST.2084, Full"),
            new MasteringDisplay("8", "4000-nit, BT.2020, D65, ST.2084, Full"),
            new MasteringDisplay("20", "1000-nit, P3, D65, ST.2084, Full"),
            new MasteringDisplay("21", "1000-nit, BT.2020, D65, ST.2084, Full"),
            new MasteringDisplay("30", "2000-nit, P3, D65, ST.2084, Full"),
            new MasteringDisplay("31", "2000-nit, BT.2020, D65, ST.2084, Full")};

        /// <summary>
        /// Algorithm version pairs that CheckAlgorithmVersion accepts. Each entry holds the major
        /// number, then the minor number, and a pair that is not listed gives an unknown-version
        /// warning in ParseVideo205.
        /// </summary>
        List<int[]> algorithmVersions = new List<int[]>() 
        { new int[]{ 0,0 },
            new int[] { 2,0 },
            new int[] { 2,1 },
            new int[] { 2,2 },
            new int[] { 2,4 },
            new int[] { 2,5 },
            new int[] { 4,0 }};

        /// <summary>
        /// Chroma format names accepted for Version205. Callers match with Contains, so a value
        /// passes when it is a substring of a listed name: "444" passes, and so does "44".
        /// </summary>
        List<string> availableChromaFormats = new List<string>()
        {
            "444", 
            "422",
            "420"
        };

        /// <summary>
        /// Encoding names accepted for Version205 display nodes. The lookup uses Contains, so a
        /// value passes when it appears inside any entry; for example, "gamma" matches
        /// "gamma_bt1886". Both the underscore and the joined spellings are listed.
        /// </summary>
        List<string> availableEncodings205 = new List<string>()
        {
            "linear",
            "pq",
            "gamma_bt1886",
            "gamma1886",
            "gamma_bt709",
            "gamma709",
            "gamma_bt2020",
            "gamma2020",
            "gamma_srgb",
            "gammasrgb",
            "gamma_dci",
            "gammadci",
            "gamma_18",
            "gamma18",
            "gamma_22",
            "gamma22",
            "gamma_24",
            "gamma24",
            "log"
        };

        List<string> availableEncodings402 = new List<string>()
        {
            "linear",
            "pq",
            "gamma_bt1886",
            "gamma1886",
            "gamma_dci",
            "gammadci",
            "gamma_22",
            "gamma22",
            "gamma_24",
            "gamma24",
        };

        /// <summary>
        /// Color space names accepted for Version205 by ParseDisplay and ParseColorEncoding. They
        /// are matched as substrings of an entry, in the same way as the encodings.
        /// </summary>
        List<string> availableColorSpaces205 = new List<string>()
        {
            "rgb",
            "ycbcr_bt601",
            "ycbcr601",
            "ycbcr_bt709",
            "ycbcr709",
            "ycbcr_r709",
            "ycbcr_rec709",
            "ycbcr_bt2020",
            "ycbcr2020",
            "ycbcr_r2020",
            "ycbcr_rec2020",
            "ycbcr_native"
        };

        /// <summary>
        /// Color space names for the Version402, Version500 and Version510 paths of
        /// ParseColorEncoding. This list omits the 601 entries found in the Version205 list.
        /// </summary>
        List<string> availableColorSpaces402 = new List<string>()
        {
            "rgb",
            "ycbcr_bt709",
            "ycbcr709",
            "ycbcr_r709",
            "ycbcr_rec709",
            "ycbcr_bt2020",
            "ycbcr2020",
            "ycbcr_r2020",
            "ycbcr_rec2020",
            "ycbcr_native"
        };

        /// <summary>
        /// Signal range names accepted for Version205, matched as substrings. This list includes
        /// "signal", which the Version402 list lacks.
        /// </summary>
        List<string> availableSignalRanges205 = new List<string>()
        {
            "video",
            "legal",
            "narrow",
            "smpte",
            "computer",
            "full",
            "data",
            "signal"
        };

        /// <summary>
        /// Signal range names for the Version402, Version500 and Version510 paths of
        /// ParseColorEncoding, matched as substrings in the same way.
        /// </summary>
        List<string> availableSignalRanges402 = new List<string>()
        {
            "video",
            "legal",
            "narrow",
            "smpte",
            "computer",
            "full",
            "data",
        };

        /// <summary>
        /// The concrete application types. A display or trim of type ALL is expanded to these three
        /// when trims are registered and counted. In 5.0 and 5.1 a target's ApplicationType other
        /// than ALL must, after trimming, equal one of these names.
        /// </summary>
        List<eApplicationType> availableApplicationTypes = new List<eApplicationType>()
        {
            eApplicationType.HOME,            
            eApplicationType.CINEMA,
            eApplicationType.MOBILE,            
        };

        /// <summary>
        /// Thresholds used by CheckML4 on a shot's Level1 triple, in element order. The first value
        /// may not exceed the first number, and the second and third values may not fall below the
        /// second and third numbers.
        /// </summary>
        double[] dblML4Numbers = { 0.002930403, 0.2, 0.508078 };

        /// <summary>
        /// Per-level pass flags reported by LevelPassFail. They start true and the parsers only
        /// ever set them false, so one failing block anywhere in the file fails that level for the
        /// whole run.
        /// </summary>
        bool L1Valid = true;
        bool L2Valid = true;
        bool L3Valid = true;
        bool L8Valid = true;
        bool L9Valid = true;
        bool L11Valid = true;

        // Stores the number of times a TargetDisplay occurs for L2 and L8
        Dictionary<int, int> L2TrimCount = new Dictionary<int, int>();
        /// <summary>
        /// Keyed by the TID parsed as an integer. ParseLevel2 counts a shot-level block once its
        /// Trim values pass their range checks, and ParseLevel8 counts a shot-level block when its
        /// L8Trim field has six tokens. A TID that does not parse as an integer is never counted.
        /// </summary>
        Dictionary<int, int> L8TrimCount = new Dictionary<int, int>();

        // Stores the count of occurances of different ImageAspectRatio/Level5 combinations accross the video
        Dictionary<Tuple<double, double>, int> perShotLevel5 = new Dictionary<Tuple<double, double>, int>();


        /// <summary>
        /// Pairs a target display whose chromaticity check came back INVALID with the brightness
        /// values read for it. ParseDisplay adds entries, and InvalidateTargetDisplay clears Valid
        /// when a Level2 block names the display's index. Only entries with Valid false produce the
        /// TargetDisplayInvalidChromaticities warning after all shots.
        /// </summary>
        class TargetDisplayValidity
        {
            public TargetDisplay targetDisplay { get; set; }
            public bool Valid { get; set; }    
            public double minBrightness { get; set; }
            public double peakBrightness { get; set; }
            public TargetDisplayValidity()
            {
                // New entries count as valid, so a listed display gets no warning unless some
                // Level2 block uses it.
                Valid = true;
            }
        };

        /// <summary>
        /// Shared list of such displays for the run. ParseVideo402 and ParseVideo205 pass it to
        /// ParseDisplay to be filled and read it back at the end.
        /// </summary>
        List<TargetDisplayValidity> invalidTargetDisplays = new List<TargetDisplayValidity>();

        /// <summary>
        /// Only stores the result-tag choice. Properties are attached afterwards through
        /// AddMXFProperties and AddCPLProperties.
        /// </summary>
        public Validation(bool bGMRawResults)
        {
            this.bGMRawResults = bGMRawResults;
        }

        /// <summary>
        /// Must be called before ProcessXML for the aspect ratio and duration comparisons to run. A
        /// later call replaces the earlier object.
        /// </summary>
        public void AddMXFProperties(MXFProperties mp)
        {
            MXFProperties = mp;
        }

        /// <summary>
        /// Must likewise be called before ProcessXML for the essence length comparison on the last
        /// shot to run.
        /// </summary>
        public void AddCPLProperties(CPLProperties cp)
        {
            CPLProperties = cp;
        }
        /// <summary>
        /// Entry point. sOutput must already hold a list for every OutputType written to, because
        /// the Add* helpers index the dictionary directly. The file is read in full, passed through
        /// StripNamespace and loaded. The version then selects the parser, and LevelPassFail is
        /// written only when a known version was parsed.
        /// </summary>
        public void ProcessXML(string sMetadataXXML, string sPropsXML, Dictionary<OutputType, List<string>> sOutput)
        {
            // A missing file is an error, and nothing else is written, not even the pass/fail
            // summary.
            if (!System.IO.File.Exists(sMetadataXXML))
            {
                AddError(string.Format(Strings.FileNotExist, sMetadataXXML), sOutput);
                return;
            }

            XmlDocument doc = new XmlDocument();
            
            try
            {
                StringBuilder sOuput = new StringBuilder();
                // The whole text is read into memory first so StripNamespace can work on a string.
                // The SelectNodes queries below use unprefixed names, which XPath matches only
                // against elements without a namespace.
                using (System.IO.StreamReader sr = new System.IO.StreamReader(sMetadataXXML))
                {
                    sOuput.Append(sr.ReadToEnd());
                }

                string sXML = XElementExtensions.StripNamespace(sOuput.ToString());
               
                doc.LoadXml(sXML);
            }
            catch (Exception)
            {
                AddInfo(string.Format(Strings.CannotOpenXMLFile, sMetadataXXML), sOutput);
            }

            
            XmlElement root = doc.DocumentElement;

            if (root == null)
            {
                AddError(string.Format(Strings.CouldNotParseXML, sMetadataXXML), sOutput);
                return;
            }

            // A version attribute on the root takes precedence; the child node is consulted only
            // when no attribute exists.
            if (root.HasAttribute("version"))
            {
                sVersion = root.GetAttribute("version");
            }

            if (sVersion == null)
            {
                XmlNodeList xVersionNodeList = root.SelectNodes(XMLConstants.Version); // v5.0, no version attribute, it's a sub node
                if (xVersionNodeList != null && xVersionNodeList.Count > 0)
                {
                    // The version is taken from the first matching node's first child, read as its
                    // text value.
                    sVersion = xVersionNodeList[0].FirstChild.Value;
                }
            }
            
            if(sVersion == null)
            {
                AddError(Strings.NoVersionInFile, sOutput);
                return;
            }

            // Exact string comparison. A version text that matches none of the Common constants
            // falls through to UnrecognisedVersion, and LevelPassFail is skipped for it.
            if (sVersion == Common.Version205)
            {
                AddTrace(string.Format(Strings.MetadataVersion, sVersion), sOutput);
                ProcessXML205(root, sOutput);

                LevelPassFail(sOutput);
                return;
            }
            else if (sVersion == Common.Version402 || sVersion == Common.Version500 || sVersion == Common.Version510)
            {
                AddTrace(string.Format(Strings.MetadataVersion, sVersion), sOutput);
                ProcessXML402(root, sOutput);

                LevelPassFail(sOutput);
                return;
            }

            AddError(string.Format(Strings.UnrecognisedVersion, sMetadataXXML), sOutput);
        }

        /// <summary>
        /// Writes one PASS or FAIL info line per level from the flags gathered during parsing. L1
        /// and L2 are reported for every version; L3, L8 and L9 only for Version402, Version500 and
        /// Version510; L11 only for Version500 and Version510.
        /// </summary>
        private void LevelPassFail(Dictionary<OutputType, List<string>> sOutput)
        {
            if (L1Valid)
            {
                AddInfo(string.Format(Strings.L1Validation, AddColourTagsForGMRaw("PASS")), sOutput);
            }
            else
            {
                AddInfo(string.Format(Strings.L1Validation, AddColourTagsForGMRaw("FAIL")), sOutput);
            }

            if (L2Valid)
            {
                AddInfo(string.Format(Strings.L2Validation, AddColourTagsForGMRaw("PASS")), sOutput);
            }
            else
            {
                AddInfo(string.Format(Strings.L2Validation, AddColourTagsForGMRaw("FAIL")), sOutput);
            }

            if (sVersion == Common.Version402 || sVersion == Common.Version500 || sVersion == Common.Version510)
            {
                if (L3Valid)
                {
                    AddInfo(string.Format(Strings.L3Validation, AddColourTagsForGMRaw("PASS")), sOutput);
                }
                else
                {
                    AddInfo(string.Format(Strings.L3Validation, AddColourTagsForGMRaw("FAIL")), sOutput);
                }

                if (L8Valid)
                {
                    AddInfo(string.Format(Strings.L8Validation, AddColourTagsForGMRaw("PASS")), sOutput);
                }
                else
                {
                    AddInfo(string.Format(Strings.L8Validation, AddColourTagsForGMRaw("FAIL")), sOutput);

                }
                if (L9Valid)
                {
                    AddInfo(string.Format(Strings.L9Validation, AddColourTagsForGMRaw("PASS")), sOutput);
                }
                else
                {
                    AddInfo(string.Format(Strings.L9Validation, AddColourTagsForGMRaw("FAIL")), sOutput);
                }

                if (sVersion == Common.Version500 || sVersion == Common.Version510)
                {
                    if (L11Valid)
                    {
                        AddInfo(string.Format(Strings.L11Validation, AddColourTagsForGMRaw("PASS")), sOutput);
                    }
                    else
                    {
                        AddInfo(string.Format(Strings.L11Validation, AddColourTagsForGMRaw("FAIL")), sOutput);
                    }
                }
            }
        }

        /// <summary>
        /// The Add helpers each append to the list stored under one OutputType. The Dictionary
        /// indexer throws KeyNotFoundException when the caller did not create that key, so every
        /// category must be present before ProcessXML runs.
        /// </summary>
        private void AddTrace(string sError, Dictionary<OutputType, List<string>> sOutput)
        {
            sOutput[OutputType.TRACE].Add(sError);
        }

        private void AddError(string sError, Dictionary<OutputType, List<string>> sOutput)
        {
            sOutput[OutputType.ERROR].Add(sError);
        }

        /// <summary>
        /// Used only by ParsePlugin402, when a DVDynamicData child is not a Level element with a
        /// level attribute.
        /// </summary>
        private void AddErrorWithMetafierSuggestion(string sError, Dictionary<OutputType, List<string>> sOutput)
        {
            sOutput[OutputType.ERRORWITHMETAFIERSUGGESTION].Add(sError);
        }

        private void AddInfo(string sMessage, Dictionary<OutputType, List<string>> sOutput)
        {
            sOutput[OutputType.INFO].Add(sMessage);
        }

        private void AddWarning(string sWarning, Dictionary<OutputType, List<string>> sOutput)
        {
            sOutput[OutputType.WARNING].Add(sWarning);
        }

        /// <summary>
        /// Collects mismatches against the optional MXF and CPL property files: differing aspect
        /// ratios and durations, and an aspect ratio that could not be compared.
        /// </summary>
        private void AddWarningPropertiesFile(string sWarning, Dictionary<OutputType, List<string>> sOutput)
        {
            sOutput[OutputType.WARNINGPROPERTIESFILE].Add(sWarning);
        }

        /// <summary>
        /// Only the exact words PASS and FAIL are tagged, and only in raw mode: "PASS" becomes
        /// "&lt;PASS&gt;PASS&lt;/PASS&gt;". Any other text, or any text when raw mode is off, is
        /// returned unchanged.
        /// </summary>
        private string AddColourTagsForGMRaw(string sText)
        {
            if (bGMRawResults)
            {
                if (sText == "PASS")
                {
                    return "<PASS>" + sText + "</PASS>";
                }
                else if (sText == "FAIL")
                {
                    return "<FAIL>" + sText + "</FAIL>";
                }
            }
            return sText;
        }

        /// <summary>
        /// RevisionHistory is optional. When present, each Revision must have DateTime, Author,
        /// Software and SoftwareVersion children. Every missing child of the first faulty revision
        /// is reported, then the loop stops, so later revisions are not checked. Returns true on
        /// any missing child; ProcessXML205 stops on that, while ProcessXML402 carries on.
        /// </summary>
        private bool ParseRevisionHistory(XmlElement parent, Dictionary<OutputType, List<string>> sOutput)
        {
            XmlNodeList revisionHistory = parent.SelectNodes(XMLConstants.RevisionHistory);
            bool bError = false;
            if (revisionHistory != null && revisionHistory.Count > 0)
            {
                XmlNodeList revisions = revisionHistory[0].SelectNodes(XMLConstants.Revision);
                if (revisions != null && revisions.Count > 0)
                {
                    for (int i = 0; i < revisions.Count && !bError; ++i)
                    {
                        XmlNodeList dateTime = revisions[i].SelectNodes(XMLConstants.DateTime);
                        if (dateTime == null || dateTime.Count == 0)
                        {
                            AddError(string.Format(Strings.UnableToFind, XMLConstants.DateTime, XMLConstants.Revision), sOutput);
                            bError = true;
                        }

                        XmlNodeList author = revisions[i].SelectNodes(XMLConstants.Author);
                        if (author == null || author.Count == 0)
                        {
                            AddError(string.Format(Strings.UnableToFind, XMLConstants.Author, XMLConstants.Revision), sOutput);
                            bError = true;
                        }

                        XmlNodeList software = revisions[i].SelectNodes(XMLConstants.Software);
                        if (software == null || software.Count == 0)
                        {
                            AddError(string.Format(Strings.UnableToFind, XMLConstants.Software, XMLConstants.Revision), sOutput);
                            bError = true;
                        }

                        XmlNodeList softwareVersion = revisions[i].SelectNodes(XMLConstants.SoftwareVersion);
                        if (softwareVersion == null || softwareVersion.Count == 0)
                        {
                            AddError(string.Format(Strings.UnableToFind, XMLConstants.SoftwareVersion, XMLConstants.Revision), sOutput);
                            bError = true;
                        }
                    }
                }
            }
            return bError;
        }

        /// <summary>
        /// Requires a SourceList under the root. The text of each Source's first UniqueID is added
        /// to sourceIDs, which ParseShot205 later searches for each shot's ParentID. A Source
        /// without a UniqueID, or with an empty one, is skipped without a message.
        /// </summary>
        private bool ParseSourceList(XmlElement parent, Dictionary<OutputType, List<string>> sOutput, List<string> sourceIDs)
        {            
            bool bError = false;
            XmlNodeList sourceList = parent.SelectNodes("SourceList");
            if (sourceList != null && sourceList.Count > 0)
            {
                XmlNodeList sources = sourceList[0].SelectNodes("Source");
                if (sources != null && sources.Count > 0)
                {
                    for (int i = 0; i < sources.Count; ++i)
                    {
                        XmlNodeList UniqueID = sources[i].SelectNodes("UniqueID");
                        if (UniqueID != null && UniqueID.Count > 0 && sourceIDs != null)
                        {
                            if (UniqueID[0].HasChildNodes)
                            {
                                sourceIDs.Add(UniqueID[0].FirstChild.Value);
                            }
                        }
                    }
                }
            }
            else
            {
                // A missing SourceList is the only error this method raises. An empty SourceList
                // passes and leaves sourceIDs empty, so any shot that carries a Source ParentID
                // then fails the lookup.
                AddError(string.Format(Strings.UnableToFind, "SourceList", parent.Name), sOutput);
                bError = true;
            }
            return bError;
        }

        /// <summary>
        /// Walks each Output under the first Outputs node. The Level1, Level2 and Level8 setting
        /// lists are created here, so consecutive-value runs are tracked per call, while
        /// prevImageCharacters and the other previous-value fields live on the object. The loop
        /// moves to the next Output only while bError is false after the previous one.
        /// </summary>
        private bool ParseOutputs402(XmlElement parent, Dictionary<OutputType, List<string>> sOutput)
        {
            XmlNodeList outputs = parent.SelectNodes("Outputs");

            List<Level1Settings> l1ImageCharacters = new List<Level1Settings>();
            List<Level2Settings> l2Trims = new List<Level2Settings>();
            List<Level8Settings> l8Settings = new List<Level8Settings>();

            bool bError = false;
            if (outputs != null && outputs.Count > 0)
            {
                XmlNodeList output = outputs[0].SelectNodes("Output");
                if (output != null && output.Count > 0)
                {
                    for (int i = 0; i < output.Count && !bError; ++i)
                    {
                        // Only the presence of CompositionName is checked; its text is not used.
                        XmlNodeList uniqueCompositionName = output[i].SelectNodes("CompositionName");
                        if (uniqueCompositionName == null || uniqueCompositionName.Count == 0)
                        {
                            AddError(string.Format(Strings.UnableToFind, "uniqueCompositionName", XMLConstants.Output), sOutput);
                            bError = true;
                        }

                        bError = ParseOutputParams(output[i] as XmlElement, sOutput);

                        bError = ParseVideo402(output[i] as XmlElement, sOutput, l1ImageCharacters, l2Trims, l8Settings);
                    }
                }
            }
            return bError;
        }

        /// <summary>
        /// Checks the four required Output children, then parses the aspect ratios into dblCanvasAR
        /// and dblImageAR, which later drive the letterbox default and the Level5 comparisons. The
        /// numeric checks run only when all four nodes exist. The info lines are written only when
        /// both ratios parsed and are not negative. Returns true on any error.
        /// </summary>
        private bool ParseOutputParams(XmlElement parent, Dictionary<OutputType, List<string>> sOutput)
        {
            bool bError = false;
            XmlNodeList uniqueID = parent.SelectNodes("UniqueID");
            if (uniqueID == null || uniqueID.Count == 0)
            {
                AddError(string.Format(Strings.UnableToFind, XMLConstants.UniqueID, XMLConstants.Output), sOutput);
                bError = true;
            }

            XmlNodeList numberVideoTracks = parent.SelectNodes("NumberVideoTracks");
            if (numberVideoTracks == null || numberVideoTracks.Count == 0)
            {
                AddError(string.Format(Strings.UnableToFind, XMLConstants.NumberVideoTracks, XMLConstants.Output), sOutput);
                bError = true;
            }

            XmlNodeList canvasAspectRatio = parent.SelectNodes(XMLConstants.CanvasAspectRatio);
            if (canvasAspectRatio == null || canvasAspectRatio.Count == 0)
            {
                AddError(string.Format(Strings.UnableToFind, XMLConstants.CanvasAspectRatio, XMLConstants.Output), sOutput);
                bError = true;
            }

            XmlNodeList imageAspectRatio = parent.SelectNodes(XMLConstants.ImageAspectRatio);
            if (imageAspectRatio == null || imageAspectRatio.Count == 0)
            {
                AddError(string.Format(Strings.UnableToFind, XMLConstants.ImageAspectRatio, XMLConstants.Output), sOutput);
                bError = true;
            }

            if (!bError)
            {
                // GetDoubleValue returns true when parsing succeeded, so false here is the
                // not-numeric case. The field is written even on failure and then holds zero.
                bool bRet = GetDoubleValue(canvasAspectRatio[0] as XmlElement, out dblCanvasAR);
                if (!bRet)
                {
                    AddError(Strings.CanvasARNotNumeric, sOutput);
                    bError = true;
                }
                else
                {
                    // Zero passes; only values below zero are rejected.
                    if (dblCanvasAR < 0)
                    {
                        AddError(Strings.CanvasARCannotBeNegative, sOutput);
                        bError = true;
                    }
                }

                bRet = GetDoubleValue(imageAspectRatio[0] as XmlElement, out dblImageAR);
                if(!bRet)
                {
                    AddError(Strings.ImageARNotNumeric, sOutput);
                    bError = true;
                }
                else
                {
                    if (dblImageAR < 0)
                    {
                        AddError(Strings.ImageARCannotBeNegative, sOutput);
                        bError = true;
                    }
                    else if (MXFProperties != null)
                    {
                        // Both sides are rounded to two decimals before comparing. So 1.777 from
                        // the property file and 1.78 from the metadata both become 1.78 and match,
                        // while 1.85 against 1.78 gives a warning.
                        if (MXFProperties.GetAspectRatioAsDoubleValue() != null)
                        {
                            if (Math.Round((double)MXFProperties.GetAspectRatioAsDoubleValue(), 2) != Math.Round(dblImageAR, 2))
                            {
                                AddWarningPropertiesFile(Strings.PropertiesAndMetadataAspectRatiosDoNotMatch, sOutput);
                            }
                        }
                        else
                        {
                            // The property file gave no usable ratio, so the warning names that
                            // file instead of comparing values.
                            AddWarningPropertiesFile(string.Format(Strings.CouldNotCompareAspectRatioWithXMLPropertiesFile, MXFProperties.sXMLFile), sOutput);
                        }
                    }
                }

                if (!bError)
                {
                    // The raw text is written rather than the parsed number, so the info line
                    // shows each value as it appears in the file.
                    AddInfo(string.Format(Strings.ImageAspectRato, imageAspectRatio[0].FirstChild.Value), sOutput);
                    AddInfo(string.Format(Strings.CanvasAspectRato, canvasAspectRatio[0].FirstChild.Value), sOutput);
                }
            }
            return bError;
        }

        /// <summary>
        /// Version205 counterpart of ParseOutputs402. Every Output is visited, and ParseVideo205
        /// runs for an Output only when its parameters passed. The returned flag is the result from
        /// the last Output processed.
        /// </summary>
        private bool ParseOutputs205(XmlElement parent, Dictionary<OutputType, List<string>> sOutput, List<string> sourceIDs)
        {
            XmlNodeList outputs = parent.SelectNodes("Outputs");
            bool bError = false;
            if (outputs != null && outputs.Count > 0)
            {
                XmlNodeList output = outputs[0].SelectNodes("Output");
                if (output != null && output.Count > 0)
                {
                    for (int i = 0; i < output.Count; ++i)
                    {
                        bError = ParseOutputParams(output[i] as XmlElement, sOutput);
                        if (!bError)
                        {
                            bError = ParseVideo205(output[i] as XmlElement, sOutput, sourceIDs);
                        }
                    }
                }
            }
            return bError;
        }

        /// <summary>
        /// Parses node text into exactly iNumValues non-negative integers. A missing node or text,
        /// a wrong count, a non-integer or a negative value adds one UnrecgnisedValues error and
        /// returns true. Parsing stops at the first bad token, so values may hold only the tokens
        /// before it. Example: "2, 4" with iNumValues 2 gives [2, 4] and false.
        /// </summary>
        private bool CheckIntValues(XmlElement node, Dictionary<OutputType, List<string>> sOutput, int iNumValues, out List<int> values)
        {
            bool bError = false;
            values = new List<int>();
            if (node != null && node.HasChildNodes)
            {
                string[] valuesStr = Common.CleanUpString(node.FirstChild.Value).Split(separator, StringSplitOptions.RemoveEmptyEntries);
                if (valuesStr != null && valuesStr.Length == iNumValues)
                {
                    for (int i = 0; i < valuesStr.Length && !bError; ++i)
                    {
                        int sValue = 0;

                        bool bRet = int.TryParse(valuesStr[i], out sValue);
                        if (!bRet)
                        {
                            AddError(string.Format(Strings.UnrecgnisedValues, node.Name), sOutput);
                            bError = true;
                        }
                        else
                        {
                            if (sValue < 0)
                            {
                                AddError(string.Format(Strings.UnrecgnisedValues, node.Name), sOutput);
                                bError = true;
                            }
                            else
                            {
                                values.Add(sValue);
                            }
                        }
                    }
                }
                else
                {
                    AddError(string.Format(Strings.UnrecgnisedValues, node.Name), sOutput);
                    bError = true;
                }
            }
            else
            {
                AddError(string.Format(Strings.UnrecgnisedValues, node.Name), sOutput);
                bError = true;
            }
            return bError;
        }

        /// <summary>
        /// Double counterpart of CheckIntValues with the same rules, used for chromaticity pairs.
        /// "0.680 0.320" with iNumValues 2 gives [0.68, 0.32], while "0.68" alone or "-0.1 0.3" is
        /// an error. Without a format provider, double.TryParse uses the current culture's number
        /// format.
        /// </summary>
        private bool CheckDoubleValues(XmlElement node, Dictionary<OutputType, List<string>> sOutput, int iNumValues, out List<double> values)
        {
            bool bError = false;
            values = new List<double>();
            if (node != null && node.HasChildNodes)
            {
                string[] valuesStr = Common.CleanUpString(node.FirstChild.Value).Split(separator, StringSplitOptions.RemoveEmptyEntries);
                if (valuesStr != null && valuesStr.Length == iNumValues)
                {
                    for (int i = 0; i < valuesStr.Length && !bError; ++i)
                    {
                        double sValue = 0;

                        bool bRet = double.TryParse(valuesStr[i], out sValue);
                        if (!bRet)
                        {
                            AddError(string.Format(Strings.UnrecgnisedValues, node.Name), sOutput);
                            bError = true;
                        }
                        else
                        {
                            if (sValue < 0)
                            {
                                AddError(string.Format(Strings.UnrecgnisedValues, node.Name), sOutput);
                                bError = true;
                            }
                            else
                            {
                                values.Add(sValue);
                            }
                        }
                    }
                }
                else
                {
                    AddError(string.Format(Strings.UnrecgnisedValues, node.Name), sOutput);
                    bError = true;
                }
            }
            else
            {
                AddError(string.Format(Strings.UnrecgnisedValues, node.Name), sOutput);
                bError = true;
            }
            return bError;
        }

        /// <summary>
        /// Returns true when the node has text that parses as an int; the local named bError
        /// carries that success result. A null node, a node without children, or non-numeric text
        /// returns false with iValue 0. Only the first child node's value is parsed.
        /// </summary>
        private bool GetIntValue(XmlElement node, out int iValue )
        {
            bool bError = false;
            iValue = 0;
            if (node != null && node.HasChildNodes)
            {
                bool bRet = int.TryParse(node.FirstChild.Value, out iValue);
                if (!bRet)
                {
                    bError = false;
                }
                else
                {
                    bError = true;
                }
            }
            else
            {
                bError = false;
            }
            return bError;
        }

        /// <summary>
        /// Returns true when the pair is not in algorithmVersions. ParseVideo205 treats that as an
        /// error and adds an UnknownAlgoirhtmVersions warning. Example: 2 and 4 match an entry and
        /// return false; 2 and 3 match none and return true. sOutput is not written to.
        /// </summary>
        private bool CheckAlgorithmVersion(int iAlgorithmVersions1, int iAlgorithmVersions2, Dictionary<OutputType, List<string>> sOutput)
        {
            bool bMatches = false;
            foreach(int[] values in algorithmVersions)
            {
                if(values.Length == 2)
                {
                    if(values[0] == iAlgorithmVersions1 && values[1] == iAlgorithmVersions2)
                    {
                        bMatches = true;
                    }
                }
            }

            return !bMatches;
        }

        

        /// <summary>
        /// Returns true when the attribute exists and parses as an int; otherwise false, with
        /// iValue 0. A null node also returns false, which ParsePlugin205 reports as an invalid
        /// level attribute.
        /// </summary>
        private bool GetIntAttribute(XmlElement node, string sAttributeName, out int iValue)
        {
            bool bError = false;
            iValue = 0;
            if (node != null && node.HasAttribute(sAttributeName))
            {
                

                bool bRet = int.TryParse(node.GetAttribute(sAttributeName), out iValue);
                if (!bRet)
                {
                    bError = false;
                }
                else
                {
                    bError = true;
                }
            }
            else
            {
                bError = false;
            }
            return bError;
        }

        /// <summary>
        /// Returns true on a successful parse of the first child's text as a double. It returns
        /// false, with dblValue 0, for a null node, a node without children, or text that does not
        /// parse.
        /// </summary>
        private bool GetDoubleValue(XmlElement node, out double dblValue)
        {
            bool bError = false;
            dblValue = 0;
            if (node != null && node.HasChildNodes)
            {
                bool bRet = double.TryParse(node.FirstChild.Value, out dblValue);
                if (!bRet)
                {
                    bError = false;
                }
                else
                {
                    bError = true;
                }
            }
            else
            {
                bError = false;
            }
            return bError;
        }

        /// <summary>
        /// Validates one MasteringDisplay or TargetDisplay element, branching on parent.Name and
        /// sVersion. It gathers eight chromaticity numbers and reads brightness, then checks
        /// version-specific fields and asks ColorSpace whether the values match a known display.
        /// bNeedL10 is set for targets that come back NOT_FOUND or INVALID, and INVALID known
        /// targets go into invalidTargetDisplays. When master is given, it receives the ID,
        /// chromaticities, peak brightness and, for 5.0 and 5.1, the application type. Returns true
        /// on any error.
        /// </summary>
        private bool ParseDisplay(XmlElement parent, Dictionary<OutputType, List<string>> sOutput, out bool bNeedL10, List<TargetDisplayValidity> invalidTargetDisplays, MasteringDisplay master = null)
        {
            List<double> chromaticities = new List<double>(); // used to get primaries and white point values
            bNeedL10 = false;

            bool bError = false;
            string id = null;
            string name = null;
            double peakBrightness = 0;
            string attributeID = null;
            string attributeName = null;
            int iBitDepth = 0;
            double minBrightness = 0;
            string whitePoint = null;
            string sSignalRange = null;
            string sColorSpace = null;

            // Version205 displays may also carry id and name attributes. When present, they must
            // equal the ID and Name child text, compared as exact strings.
            if (sVersion == Common.Version205)
            {
                if (parent.HasAttribute(XMLConstants.id))
                {
                    attributeID = parent.GetAttribute(XMLConstants.id);
                }
                if (parent.HasAttribute(XMLConstants.name))
                {
                    attributeName = parent.GetAttribute(XMLConstants.name);
                }
            }
            // ID and Name are required for every version. Their text is read from the first child,
            // and id is later parsed as an int to look up the display.
            XmlNodeList xIDNodeList = parent.SelectNodes(XMLConstants.ID);
            if (xIDNodeList == null || xIDNodeList.Count == 0)
            {
                AddError(string.Format(Strings.UnableToFind, XMLConstants.ID, parent.Name), sOutput);
                bError = true;
            }
            else
            {
                id = xIDNodeList[0].FirstChild.Value;
            }

            XmlNodeList xNameNodeList = parent.SelectNodes(XMLConstants.Name);
            if (xNameNodeList == null || xNameNodeList.Count == 0)
            {
                AddError(string.Format(Strings.UnableToFind, XMLConstants.Name, parent.Name), sOutput);
                bError = true;
            }
            else
            {
                name = xNameNodeList[0].FirstChild.Value;
            }

            if (sVersion == Common.Version205)
            {
                if (attributeID != null && attributeID != id)
                {
                    AddError(string.Format(Strings.DisplayIDNotMatching, parent.Name), sOutput);
                    bError = true;
                }
                if (attributeName != null && attributeName != name)
                {
                    AddError(string.Format(Strings.DisplayNameNotMatching, parent.Name), sOutput);
                    bError = true;
                }
            }

            // Primaries must hold Red, Green and Blue pairs. Each is checked only if the previous
            // one passed, so the first bad colour is the only one reported. Values are appended in
            // order: indexes 0-1 are red, 2-3 green, 4-5 blue and 6-7 the white point.
            XmlNodeList xPrimariesNodeList = parent.SelectNodes(XMLConstants.Primaries);
            if (xPrimariesNodeList != null && xPrimariesNodeList.Count > 0)
            {

                XmlNodeList xRedList = xPrimariesNodeList[0].SelectNodes(XMLConstants.Red);
                if (xRedList == null || xRedList.Count == 0)
                {
                    AddError(Strings.InvalidChromacity, sOutput);
                    bError = true;
                }
                else
                {
                    List<double> values = null;
                    bError = CheckDoubleValues(xRedList[0] as XmlElement, sOutput, 2, out values);
                    if (!bError)
                    {
                        chromaticities.AddRange(values);
                    }
                }
                if (!bError)
                {
                    XmlNodeList xGreenList = xPrimariesNodeList[0].SelectNodes(XMLConstants.Green);
                    if (xGreenList == null || xGreenList.Count == 0)
                    {
                        AddError(Strings.InvalidChromacity, sOutput);
                        bError = true;
                    }
                    else
                    {
                        List<double> values = null;
                        bError = CheckDoubleValues(xGreenList[0] as XmlElement, sOutput, 2, out values);
                        if (!bError)
                        {
                            chromaticities.AddRange(values);
                        }
                    }
                }
                if (!bError)
                {
                    XmlNodeList xBlueList = xPrimariesNodeList[0].SelectNodes(XMLConstants.Blue);
                    if (xBlueList == null || xBlueList.Count == 0)
                    {
                        AddError(Strings.InvalidChromacity, sOutput);
                        bError = true;
                    }
                    else
                    {
                        List<double> values = null;
                        bError = CheckDoubleValues(xBlueList[0] as XmlElement, sOutput, 2, out values);
                        if (!bError)
                        {
                            chromaticities.AddRange(values);
                        }
                    }
                }
            }
            else
            {
                AddError(Strings.InvalidChromacity, sOutput);
                bError = true;
            }

            XmlNodeList xWhitePoint = parent.SelectNodes(XMLConstants.WhitePoint);
            if (xWhitePoint == null || xWhitePoint.Count == 0)
            {
                AddError(Strings.InvalidChromacity, sOutput);
                bError = true;
            }
            else
            {
                List<double> values = null;
                bError = CheckDoubleValues(xWhitePoint[0] as XmlElement, sOutput, 2, out values);
                if (!bError)
                {
                    chromaticities.AddRange(values);
                }
            }

            
            // MinimumBrightness is optional and stays 0 when absent. A MasteringDisplay minimum of
            // exactly 0 is an error, while a TargetDisplay may have 0. It must be read before
            // PeakBrightness, which is compared against it.
            XmlNodeList xMinimumBrightness = parent.SelectNodes(XMLConstants.MinimumBrightness);
            if (xMinimumBrightness != null && xMinimumBrightness.Count > 0)
            {
                bool bRet = GetDoubleValue(xMinimumBrightness[0] as XmlElement, out minBrightness);
                if (!bRet)
                {
                    AddError(string.Format(Strings.UnableToFind, XMLConstants.MinimumBrightness, parent.Name), sOutput);
                    bError = true;
                }
                else
                {
                    if (parent.Name == XMLConstants.MasteringDisplay && minBrightness == 0)
                    {
                        AddError(string.Format(Strings.MasterDisplayMinBrightnessCannotBeZero, id), sOutput);
                        bError = true;
                    }
                    if (minBrightness < 0)
                    {                        
                        AddError(string.Format(Strings.CannotBeNegative, XMLConstants.MinimumBrightness, 
                            parent.Name + (attributeName != null? " '" +  attributeName + "'":"")), sOutput);
                        bError = true;
                    }
                }
            }

            // PeakBrightness is optional and stays 0 when absent. The comparison uses the minimum
            // read above, so a peak of 100 with a minimum of 0.005 passes, while a peak of 0.001
            // with that minimum fails.
            XmlNodeList xPeakBrightness = parent.SelectNodes(XMLConstants.PeakBrightness);
            if (xPeakBrightness != null && xPeakBrightness.Count > 0)
            {
                bool bRet = GetDoubleValue(xPeakBrightness[0] as XmlElement, out peakBrightness);
                if (!bRet)
                {
                    AddError(string.Format(Strings.UnableToFind, XMLConstants.PeakBrightness,
                         parent.Name), sOutput);
                    bError = true;
                }
                else
                {
                    if (peakBrightness < 0)
                    {
                        AddError(string.Format(Strings.CannotBeNegative, XMLConstants.PeakBrightness, parent.Name), sOutput);
                        AddError(Strings.ValueCannotBeNegative, sOutput);
                        bError = true;
                    }
                    else if (peakBrightness < minBrightness)
                    {
                        AddError(Strings.PeakBrightnessCannotBeLessThanMinBrightness, sOutput);
                        bError = true;
                    }
                }
            }

            // In the Version402 family, a TargetDisplay must have EOTF, whose value is not
            // checked. A MasteringDisplay gets fixed values instead: bit depth 16, color space rgb
            // and signal range computer, which feed the ColorSpace check and the messages below.
            if (sVersion == Common.Version402 || sVersion == Common.Version500 || sVersion == Common.Version510)
            {
                if (parent.Name == XMLConstants.TargetDisplay)
                {
                    XmlNodeList xEOTF = parent.SelectNodes(XMLConstants.EOTF);
                    if (xEOTF == null || xEOTF.Count == 0)
                    {
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.EOTF, parent.Name), sOutput);
                        bError = true;
                    }
                }
                else if (parent.Name == XMLConstants.MasteringDisplay)
                {
                    iBitDepth = 16;
                    sColorSpace = "rgb";
                    sSignalRange = "computer";
                }
            }
            else if (sVersion == Common.Version205)
            {
                // Version205 displays must carry Encoding. ColorSpace, SignalRange, BitDepth and
                // ChromaFormat are optional but validated when present. The list lookups use
                // Contains, so a value passes when it is a substring of any listed name.
                XmlNodeList xEncoding = parent.SelectNodes(XMLConstants.Encoding);
                if (xEncoding != null && xEncoding.Count > 0)
                {
                    string sEncoding = xEncoding[0].FirstChild.Value;
                    if (availableEncodings205.Where(x => x.Contains(sEncoding)).FirstOrDefault() == null)
                    {
                        AddError(string.Format(Strings.UnknownEncoding, sEncoding), sOutput);
                        bError = true;
                    }
                }
                else
                {
                    AddError(string.Format(Strings.UnableToFind, XMLConstants.Encoding, parent.Name), sOutput);
                    bError = true;
                }

                XmlNodeList xColorSpace = parent.SelectNodes(XMLConstants.ColorSpace);
                if (xColorSpace != null && xColorSpace.Count > 0)
                {
                    sColorSpace = xColorSpace[0].FirstChild.Value;
                    if (availableColorSpaces205.Where(x => x.Contains(sColorSpace)).FirstOrDefault() == null)
                    {
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.ColorSpace, parent.Name), sOutput);
                        bError = true;
                    }
                }

                XmlNodeList xSignalRange = parent.SelectNodes(XMLConstants.SignalRange);
                if (xSignalRange != null && xSignalRange.Count > 0)
                {
                    sSignalRange = xSignalRange[0].FirstChild.Value;
                    if (availableSignalRanges205.Where(x => x.Contains(sSignalRange)).FirstOrDefault() == null)
                    {
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.SignalRange, parent.Name), sOutput);
                        bError = true;
                    }
                }

                // GetIntValue returns true on success. A present BitDepth must parse and be above
                // zero, so "10" passes while "0" and "ten" fail.
                XmlNodeList xBitDepth = parent.SelectNodes(XMLConstants.BitDepth);
                if (xBitDepth != null && xBitDepth.Count > 0)
                {
                    bool bRet = GetIntValue(xBitDepth[0] as XmlElement, out iBitDepth);
                    if (!bRet)
                    {
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.BitDepth, parent.Name), sOutput);
                        bError = true;
                    }
                    else
                    {
                        if (iBitDepth <= 0)
                        {
                            AddError(Strings.UnknowBitDepth, sOutput);
                            bError = true;
                        }
                    }
                }

                XmlNodeList xChromaFormat = parent.SelectNodes(XMLConstants.ChromaFormat);
                if (xChromaFormat != null && xChromaFormat.Count > 0)
                {
                    string sChromaFormat = xChromaFormat[0].FirstChild.Value;
                    if (availableChromaFormats.Where(x => x.Contains(sChromaFormat)).FirstOrDefault() == null)
                    {
                        AddError(Strings.UnknownChromaFormat, sOutput);
                        bError = true;
                    }
                }
            }

            // sApplicationType stays null for versions before 5.0, and the messages below print a
            // null type as ALL.
            string sApplicationType = null;
            if (sVersion == Common.Version500 || sVersion == Common.Version510)
            {
                // ApplicationType is required in 5.0 and 5.1. A missing node is reported as an
                // error and leaves sApplicationType null.
                XmlNode xAppType = parent.SelectSingleNode(XMLConstants.ApplicationType);
                if (xAppType == null)
                {
                    AddError(string.Format(Strings.UnableToFind, XMLConstants.ApplicationType, parent.Name), sOutput);
                    bError = true;
                }
                else
                {
                    sApplicationType = xAppType.FirstChild.Value;
                }
            }

            // DiagonalSize is optional for every version. When present it must be a whole number
            // above zero, so 0 is rejected along with negative sizes.
            XmlNodeList xDiagonalSize = parent.SelectNodes(XMLConstants.DiagonalSize);
            int iDiagonalSize = 0;
            if (xDiagonalSize != null && xDiagonalSize.Count > 0)
            {
                bool bRet = GetIntValue(xDiagonalSize[0] as XmlElement, out iDiagonalSize);
                if (!bRet)
                {
                    AddError(string.Format(Strings.UnableToFind, XMLConstants.DiagonalSize, parent.Name), sOutput);
                    bError = true;
                }
                else
                {
                    if(iDiagonalSize <= 0)
                    {
                        AddError(Strings.DiagonalSizeCannotBeNegative, sOutput);
                        bError = true;
                    }
                }
            }
            // Application type rules for 5.0 and 5.1. A MasteringDisplay must say exactly ALL. A
            // TargetDisplay must say ALL or, after trimming spaces, HOME, CINEMA or MOBILE. The
            // ALL comparison is not trimmed, so " ALL" with a leading space is rejected for both
            // kinds of display.
            if (sVersion == Common.Version500 || sVersion == Common.Version510)
            {
                if (sApplicationType != null && sApplicationType != "ALL")
                {
                    if (parent.Name == XMLConstants.MasteringDisplay)
                    {
                        AddError(Strings.MasteringDisplayAppTypeCanOnlyBeAll, sOutput);
                        bError = true;
                    }
                    else if(!availableApplicationTypes.Any(x => x.ToString() == sApplicationType.Trim()))
                    {
                        AddError(string.Format(Strings.InvalidApplicationType, sApplicationType), sOutput);
                        bError = true;
                    }
                }
                // The parsed type is stored on master even after an error above, as long as
                // Enum.TryParse accepts the text. That call is case-sensitive here and also
                // accepts numeric text such as "2", which maps to CINEMA. For a TargetDisplay,
                // master is the object its caller turns into a TargetDisplayInfo.
                if (master != null && Enum.TryParse(sApplicationType, out eApplicationType chosen))
                {
                    master.applicationType = chosen;
                }
            }

            // Mastering display check. FindPrimaryAndWhitePoint returns true when the xy values
            // are outside its limits, which only warns, and it fills whitePoint for the info line.
            // The display ID must parse as an int for the ColorSpace comparison; otherwise
            // InvalidMasterID is an error.
            if (parent.Name == XMLConstants.MasteringDisplay)
            {
                whitePoint = null;
                bool xyOutsideLimits = ColorSpace.FindPrimaryAndWhitePoint(chromaticities, ref whitePoint);
                if (xyOutsideLimits)
                {
                    AddWarning(string.Format(Strings.MasterDisplayInvalidChromaticities, id), sOutput);
                }
                MasterDisplay outputMasterDisplay = null;

                int iDisplayID = 0;
                if (int.TryParse(id, out iDisplayID))
                {
                    ColorSpace.CheckEncodeResult encodeCheckResult = ColorSpace.checkMasteringDisplayChromaticities(iDisplayID, chromaticities,
                        minBrightness, peakBrightness, sColorSpace, sSignalRange, ref outputMasterDisplay);
                    // NOT_FOUND is an error only for Version205; the other versions accept a
                    // display that matches no known entry.
                    if (encodeCheckResult == ColorSpace.CheckEncodeResult.NOT_FOUND)
                    {
                        if (sVersion == Common.Version205)
                        {
                            AddError(Strings.CustomMasteringDisplayNotAllowedWithThisVersion, sOutput);
                            bError = true;
                        }
                    }
                    else if (encodeCheckResult == ColorSpace.CheckEncodeResult.INVALID)
                    {                        
                        // For INVALID, two texts are built: the values as read from the file, and
                        // the values ColorSpace returned. The second uses the full custom layout
                        // when the returned display is custom, and a short form with its colour
                        // model otherwise. They are joined into one warning, which is suppressed
                        // when the xy values were already flagged as out of limits.
                        string metadataText = null;
                        string modifiedText = null;

                        // version 5.0 description for INVALID
                        metadataText = string.Format(Strings.MasteringDisplayModifiedFrom, 
                            outputMasterDisplay.maximum, // metadata display brightness
                            outputMasterDisplay.colorModelShortened, // metadata color model
                            id, // metadata ID
                            iBitDepth, // metadata bit depth
                            iDiagonalSize, // metadata diagonal size
                            sApplicationType == null? "ALL" : sApplicationType,
                            "pq", // metadata encoding                            
                            minBrightness, // metadata minBrightness
                            peakBrightness, // metadata peak brightness
                            sColorSpace, // metadata color space
                            sSignalRange, // metadata signal range
                            chromaticities[0],
                            chromaticities[1],
                            chromaticities[2],
                            chromaticities[3],
                            chromaticities[4],
                            chromaticities[5],
                            chromaticities[6],
                            chromaticities[7]);

                        if (outputMasterDisplay.isCustom)
                        {
                            modifiedText = string.Format(Strings.MasteringDisplayModifiedTo, 
                                name, // metadata name
                                id,// metadata ID
                                iBitDepth,// metadata bit depth
                                iDiagonalSize, // metadata diagonal size
                                sApplicationType == null? "ALL" : sApplicationType,
                                "pq", // metadata encoding       
                                minBrightness,// metadata minBrightness
                                peakBrightness, // metadata peak brightness
                                sColorSpace,// metadata color space
                                sSignalRange,// metadata signal range
                                chromaticities[0],
                                chromaticities[1],
                                chromaticities[2],
                                chromaticities[3],
                                chromaticities[4],
                                chromaticities[5],
                                chromaticities[6],
                                chromaticities[7]);
                                
                        }
                        else
                        {
                            modifiedText = string.Format(Strings.MasteringDisplayModifiedTo1, 
                                name, // metadata Name
                                id, // metadata ID
                                iBitDepth,// metadata bit depth
                                iDiagonalSize, // metadata diagonal size
                                sApplicationType == null? "ALL" : sApplicationType,
                                "pq", // metadata encoding
                                minBrightness,// metadata minBrightness
                                peakBrightness,// metadata peak brightness
                                sColorSpace,// metadata color space
                                sSignalRange,// metadata signal range
                                outputMasterDisplay.colorModel);
                        }

                        // For Version205, a custom result is an error rather than a warning.
                        if(outputMasterDisplay != null && outputMasterDisplay.isCustom && sVersion == Common.Version205)
                        {                            
                            AddError(Strings.CustomMDNotAllowed, sOutput);
                            bError = true;
                        }
                        else
                        {                           
                            if(!xyOutsideLimits && metadataText != null && modifiedText != null)
                            {
                                AddWarning(string.Format(Strings.MasteringDisplayModified, id) + metadataText + modifiedText, sOutput);
                            }
                        }
                    }
                }
                else
                {
                    AddError(string.Format(Strings.InvalidMasterID, id), sOutput);
                    bError = true;
                }
            }

            // Target display check. Out-of-limit xy values only warn. The ID must parse as an int,
            // and the ColorSpace check also receives the version and the application type.
            if (parent.Name == XMLConstants.TargetDisplay)
            {
                whitePoint = null;
                if (ColorSpace.FindPrimaryAndWhitePoint(chromaticities, ref whitePoint))
                {
                    AddWarning(string.Format(Strings.TargetDisplayAndWhitePointNotMatch1, id), sOutput);
                }
                int iDisplayID = 0;
                if (int.TryParse(id, out iDisplayID))
                {
                    TargetDisplay outTargetDisplay = null;
                    ColorSpace.CheckEncodeResult encodeCheckResult = ColorSpace.checkTargetDisplayChromaticities(iDisplayID, chromaticities,
                        minBrightness, peakBrightness, sColorSpace, sSignalRange, sVersion, sApplicationType, ref outTargetDisplay);
                    // For Version205 a custom target is an error, and in that case neither
                    // bNeedL10 nor invalidTargetDisplays is touched.
                    if (sVersion == Common.Version205 && outTargetDisplay.isCustom)
                    {
                        bError = true;
                        AddError(string.Format(Strings.TargetDisplayNotValid, id), sOutput);
                    }
                    else
                    {

                        if (encodeCheckResult == ColorSpace.CheckEncodeResult.NOT_FOUND || encodeCheckResult == ColorSpace.CheckEncodeResult.INVALID)
                        {
                            // in these 2 cases, a Level10 Block for custom display is required
                            bNeedL10 = true;
                        }
                        // Only known, non-custom targets whose values are INVALID are remembered.
                        // They are warned about at the end only if some Level2 block references
                        // their index.
                        if (encodeCheckResult == ColorSpace.CheckEncodeResult.INVALID)
                        {
                            if (outTargetDisplay != null && !outTargetDisplay.isCustom)
                            {
                                invalidTargetDisplays.Add(new TargetDisplayValidity() { targetDisplay = outTargetDisplay, minBrightness = minBrightness, peakBrightness = peakBrightness });
                            }
                        }
                    }

                    // Version205 also rejects IDs from 100 to 255 inclusive: 99 and 256 pass this
                    // check, while 100 and 255 fail it. The check is skipped when an earlier error
                    // was found.
                    if (!bError && sVersion == Common.Version205 && iDisplayID >= 100 && iDisplayID <= 255)
                    {
                        AddError(string.Format(Strings.CustomTargetDisplayNotAllowedWithThisVersion1, id), sOutput);
                        bError = true;
                    }
                }
                else
                {
                    AddError(string.Format(Strings.InvalidTargetID, id), sOutput);
                    bError = true;
                }
            }

            // Summary info line for the mastering display. The 5.0 and 5.1 form adds the
            // application type, which may be null.
            if (parent.Name == XMLConstants.MasteringDisplay)
            {
                if (sVersion == Common.Version500 || sVersion == Common.Version510)
                {
                    AddInfo(string.Format(Strings.MasteringDisplayv5, name, id, iBitDepth, iDiagonalSize, minBrightness, peakBrightness, sColorSpace, sSignalRange, whitePoint, sApplicationType), sOutput);
                }
                else
                {
                    AddInfo(string.Format(Strings.MasteringDisplay, name, id, iBitDepth, iDiagonalSize, minBrightness, peakBrightness, sColorSpace, sSignalRange, whitePoint), sOutput);
                }
            }

            // Copied back even when errors were found. The caller keys targetIDPeakLuminance by
            // displayID, and ParseLevel9 compares its primaries with these chromaticities.
            if (master != null)
            {
                master.displayID = id;
                master.chromaticities = chromaticities;
                master.peakBrightness = peakBrightness;
            }       
            
            return bError;
        }

        /// <summary>
        /// Previous values passed to UpdateCountIfSettingsSame along with each new value, so every
        /// settings entry can tell whether the new value continues a run. Because they are instance
        /// fields, the comparison carries across shots, frames and Outputs within one run.
        /// </summary>
        double[] prevImageCharacters = null;
        double[] prevTrims = null;
        Level8Settings prevl8Settings = null;

        /// <summary>
        /// Frame range written by the video parsers: the first shot's recordIn and the last shot's
        /// end frame. ParseShot205 and ParseShot402 declare locals with the same names for frame
        /// offsets, and those locals hide these fields inside those methods.
        /// </summary>
        int iFirstFrame;
        int iLastFrame;

        /// <summary>
        /// Set once any frame's EditOffset reaches or passes its shot's duration, and never
        /// cleared. It drives the PerFrameDataOutOfRange PASS/FAIL line and decides whether a
        /// shot's out-of-range message starts with the heading.
        /// </summary>
        bool bPerFrameDataOutOfRange = false;

        /// <summary>
        /// Set by ParsePlugin402 when any Level2 or Level8 TID list in the call contains the exact
        /// text "1". ParseShot402 clears them at the start of each shot, so they cover the shot and
        /// all its frames.
        /// </summary>
        bool bL2Contains100nit709 = false;
        bool bL8Contains100nit709 = false;

        /// <summary>
        /// Every existing entry is offered the new triple, and the OR keeps the result true if any
        /// entry matched; the loop does not stop after a match. A new entry is added only when none
        /// matched. prevImageCharacters is updated after the loop so the next call compares against
        /// this one.
        /// </summary>
        private void Updatel1ImageCharacters(double[] imageCharacters, List<Level1Settings> l1ImageCharacters)
        {
            bool bIncremented = false;
            foreach (var t in l1ImageCharacters)
            {
                bIncremented |= t.UpdateCountIfSettingsSame(imageCharacters, prevImageCharacters);
            }
            prevImageCharacters = imageCharacters;

            if (!bIncremented)
            {
                Level1Settings tempSetting = new Level1Settings();
                tempSetting.SetImageCharacters(imageCharacters);
                l1ImageCharacters.Add(tempSetting);
            }

        }
        /// <summary>
        /// Largest run of identical consecutive Level values allowed before the end-of-video
        /// warnings; a run of 16 warns. ParseLevel11 also uses it as the maximum for ContentType
        /// and IntendedWhitePoint, so 15 passes and 16 fails.
        /// </summary>
        const int identicalLValuesLimit = 15;

        /// <summary>
        /// Same pattern as Updatel1ImageCharacters for nine-value Level2 trims, with prevTrims as
        /// the previous value.
        /// </summary>
        private void Updatel2Trims(double[] trims, List<Level2Settings> l2Trims)
        {
            bool bIncremented = false;
            foreach (var t in l2Trims)
            {
                bIncremented |= t.UpdateCountIfSettingsSame(trims, prevTrims);
            }
            prevTrims = trims;

            if(!bIncremented)
            {
                Level2Settings tempSetting = new Level2Settings();
                tempSetting.SetTrims(trims);
                l2Trims.Add(tempSetting);
            }
        }

        /// <summary>
        /// Same pattern for Level8 settings objects. When no existing entry matched, the new
        /// settings are passed to a fresh entry's SetLevel8.
        /// </summary>
        private void Updatel8Settings(Level8Settings newl8Settings, List<Level8Settings> l8Settings)
        {
            bool bSettingsIncremented = false;
            foreach (var l8Setting in l8Settings)
            {
                bSettingsIncremented |= l8Setting.UpdateCountIfSettingsSame(newl8Settings, prevl8Settings);
            }
            prevl8Settings = newl8Settings;

            if (!bSettingsIncremented)
            {
                Level8Settings tempSetting = new Level8Settings();
                tempSetting.SetLevel8(newl8Settings);
                l8Settings.Add(tempSetting);
            }
        }

        /// <summary>
        /// Checks one Level1 block. ImageCharacter must hold three numbers: the first at least 0,
        /// the third at most 1 and the middle between them. The range checks are chained, so only
        /// the first broken rule is reported. Shot-level blocks in the Version402 family must also
        /// pass CheckML4, and only valid shot-level triples update the run tracking. Any error
        /// clears L1Valid.
        /// </summary>
        private bool ParseLevel1(XmlElement parent, Dictionary<OutputType, List<string>> sOutput, List<Level1Settings> l1ImageCharacters, double[] imageCharacters, Shot shot, bool bIsShot)
        {
            bool bError = false;

            string shotIDMessage = null;
            if(shot != null)
            {
                // With no shot the message stays null, and string concatenation then adds nothing
                // to the error texts. The last frame is recordIn plus duration minus one, so
                // recordIn 100 and duration 24 give frames 100 to 123.
                shotIDMessage = string.Format(Strings.AtShotUniqueID, shot.uniqueID, shot.recordIn, shot.recordIn + shot.recordDuration - 1);
            }

            XmlNodeList xImageCharacterList = parent.SelectNodes("ImageCharacter");
            if (xImageCharacterList != null && xImageCharacterList.Count > 0)
            {
                string[] value = Common.CleanUpString(xImageCharacterList[0].FirstChild.Value).Split(separator, StringSplitOptions.RemoveEmptyEntries);
                if (value != null && value.Length == 3)
                {
                    // Values are written straight into the caller's imageCharacters array, so
                    // after a parse failure it can hold only some of the new values.
                    for (int i = 0; i < 3 && !bError; ++i)
                    {
                        double dbl = 0;
                        if (!double.TryParse(value[i], out dbl))
                        {
                            AddError(Strings.Level1IsNotValid + Strings.InvalidCharacters + shotIDMessage, sOutput);
                            bError = true;
                        }
                        else
                        {
                            imageCharacters[i] = dbl;
                        }
                    }
                    if (!bError)
                    {
                        if (imageCharacters[0] < 0)
                        {
                            bError = true;
                            AddError(Strings.Level1IsNotValid + string.Format(Strings.NumberLessThanZero, imageCharacters[0]) + shotIDMessage, sOutput);
                        }
                        else if (imageCharacters[2] > 1)
                        {
                            bError = true;
                            AddError(Strings.Level1IsNotValid + string.Format(Strings.NumberGreaterThanOne, imageCharacters[2]) + shotIDMessage, sOutput);
                        }
                        else if (imageCharacters[1] < imageCharacters[0])
                        {
                            bError = true;
                            AddError(Strings.Level1IsNotValid + string.Format(Strings.NumberLessThanOther, imageCharacters[1], imageCharacters[0]) + shotIDMessage, sOutput);
                        }
                        else if (imageCharacters[1] > imageCharacters[2])
                        {
                            bError = true;
                            AddError(Strings.Level1IsNotValid + string.Format(Strings.NumberGreaterThanOther, imageCharacters[1], imageCharacters[2]) + shotIDMessage, sOutput);
                        }

                        if (bIsShot)
                        {
                            if (sVersion == Common.Version402 || sVersion == Common.Version500 || sVersion == Common.Version510)
                            {
                                // Example: "0.01 0.3 0.8" passes the range checks but fails
                                // CheckML4, because 0.01 exceeds the first threshold. "0.001 0.3
                                // 0.8" passes both.
                                if (!CheckML4(imageCharacters))
                                {
                                    bError = true;
                                    AddError(string.Format(Strings.L1NotML4Compliant, shot.uniqueID, shot.recordIn, shot.recordIn + shot.recordDuration - 1), sOutput);
                                }
                            }
                        }
                    }
                    if (!bError & bIsShot)
                    {
                        Updatel1ImageCharacters(imageCharacters, l1ImageCharacters);
                    }
                }
                else
                {
                    AddError(Strings.Level1IsNotValid + shotIDMessage, sOutput);
                    bError = true;
                }
            }
            else
            {
                AddError(string.Format(Strings.UnableToFind, "ImageCharacter", "DolbyEDR") + shotIDMessage, sOutput);
                bError = true;
            }

            if (bError)
            {
                L1Valid = false;
            }
            return bError;
        }

        /// <summary>
        /// Returns false for a triple that is not three values long or that breaks any threshold in
        /// dblML4Numbers. Values exactly on a threshold pass.
        /// </summary>
        private bool CheckML4(double[] imageCharacters)
        {
            if (imageCharacters.Length != 3)
            {
                return false;
            }

            if (imageCharacters[0] > dblML4Numbers[0] || imageCharacters[1] < dblML4Numbers[1] || imageCharacters[2] < dblML4Numbers[2])
            {
                return false;
            }

            return true;
        }


        

        /// <summary>
        /// Checks one Level2 block. The TID must name a display in
        /// availableTargetIdsAndPeakLuminance, whose peak is scaled into a bucket key. Within one
        /// plugin call a TID may not repeat, and targets of the same application type may not have
        /// keys within the window below. The TID is then registered, and Trim must hold nine values
        /// from -1 to 1. appType reports the target's type, and bPositiveLift a lift on a
        /// letterboxed shot.
        /// </summary>
        private bool ParseLevel2(XmlElement parent, Dictionary<OutputType, List<string>> sOutput, List<Level2Settings> l2Trims, 
            Dictionary<eApplicationType, Dictionary<double, List<string>>> l2targetIDsByMaxPQ10Bit, 
            Dictionary<string, TargetDisplayInfo> availableTargetIdsAndPeakLuminance, bool bLetterBox,
            out eApplicationType appType, out bool bPositiveLift, Shot shot, bool bIsShot)
        {
            bool bError = false;
            appType = eApplicationType.NONE;            
            bPositiveLift = false;

            string shotIDMessage = null;
            if (shot != null)
            {
                shotIDMessage = string.Format(Strings.AtShotUniqueID, shot.uniqueID, shot.recordIn, shot.recordIn + shot.recordDuration - 1);
            }

            XmlNodeList xTIDList = parent.SelectNodes(XMLConstants.TID);
            if (xTIDList != null && xTIDList.Count > 0)
            {
                string sTid = xTIDList[0].FirstChild.Value;
                if (availableTargetIdsAndPeakLuminance.ContainsKey(sTid))
                {
                    // Bucket key: the peak times 1023, rounded to an int. A peak of 100 gives
                    // 102300, and a peak of 1000 gives 1023000.
                    int iCurrentTargetDisplayPQ10 = (int)Math.Round(availableTargetIdsAndPeakLuminance[sTid].peakBrightness * 1023.0);
                    // True when the target peak compares equal to 100 through Maths.CompareDoubles
                    // with 3. It tightens the lift threshold below.
                    bool bCurrentTargetDisplay100Nit = Maths.CompareDoubles(availableTargetIdsAndPeakLuminance[sTid].peakBrightness, 100, 3);
                    
                    appType = availableTargetIdsAndPeakLuminance[sTid].applicationType != null? availableTargetIdsAndPeakLuminance[sTid].applicationType.Value : eApplicationType.NONE;
                    eApplicationType appCopy = appType;
                    // MOBILE targets share the HOME bucket for the duplicate and spacing checks,
                    // so a MOBILE and a HOME target with close peaks collide. appType itself keeps
                    // MOBILE.
                    if (appCopy == eApplicationType.MOBILE)
                    {
                        appCopy = eApplicationType.HOME;
                    }
                    List<eApplicationType> appsToCheck = null;
                    // ALL is registered under HOME, CINEMA and MOBILE below. The check that
                    // follows only runs when appCopy is in appsToCheck, which is never the case
                    // for ALL, so an ALL target is not itself checked against earlier entries. A
                    // later HOME target is checked against an earlier ALL target, because the ALL
                    // target sits in the HOME bucket.
                    if (appCopy == eApplicationType.ALL)
                    {
                        appsToCheck = availableApplicationTypes;
                    }
                    else if (appCopy != eApplicationType.NONE)
                    {
                        appsToCheck = new List<eApplicationType>() { appCopy };
                    }
                    else
                    {
                        appsToCheck = new List<eApplicationType>() { eApplicationType.NONE };
                    }

                    if (appsToCheck.Any(x => x == appCopy))
                    {
                        if (l2targetIDsByMaxPQ10Bit.ContainsKey(appCopy))
                        {
                            Dictionary<double, List<string>> listTargetIdsForL2AppType = l2targetIDsByMaxPQ10Bit[appCopy];
                            if (listTargetIdsForL2AppType != null)
                            {
                                foreach (KeyValuePair<double, List<string>> entry in listTargetIdsForL2AppType)
                                {
                                    if (entry.Value != null)
                                    {
                                        // TIDs are compared as whole strings, so "1" and "10"
                                        // are distinct targets.
                                        if (entry.Value.Where(x => x == sTid).FirstOrDefault() != null)
                                        {
                                            AddError(string.Format(Strings.Level2NotValidDuplicateTargetDisplay, sTid, shot.uniqueID, shot.recordIn, shot.recordIn + shot.recordDuration - 1), sOutput);
                                            bError = true;
                                            L2Valid = false;
                                        }
                                    }
                                }
                                if (!bError)
                                {
                                    // SMPTE PQ10 approx 11.47 units apart: need to allow more room for APIVersion 5 as Lmax is more specific each 10 bit count  ~0.19 apart
                                    foreach (KeyValuePair<double, List<string>> entry in listTargetIdsForL2AppType)
                                    {
                                        // Spacing window on the bucket keys: the new key may be up
                                        // to 2047 above or up to 1023 below an existing key.
                                        // Example: against an existing 102300, a new peak of 101
                                        // gives 103323, a difference of 1023, which is inside the
                                        // window and is an error. A peak of 103 gives 105369,
                                        // which is outside.
                                        if ((iCurrentTargetDisplayPQ10 - entry.Key) < 2048 && (iCurrentTargetDisplayPQ10 - entry.Key) > -1024)
                                        {
                                            if (listTargetIdsForL2AppType.ContainsKey(entry.Key))
                                            {
                                                AddError(string.Format(Strings.Level2NotValidMultipleTargetsWithSimilarPeakBrightness, listTargetIdsForL2AppType[entry.Key][(0)], sTid,
                                                    availableTargetIdsAndPeakLuminance[listTargetIdsForL2AppType[entry.Key][(0)]].peakBrightness,
                                                    shot.uniqueID, shot.recordIn, shot.recordIn + shot.recordDuration - 1), sOutput);
                                                bError = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Registration happens after the checks, so the current TID is never compared
                    // with itself. Each application type's dictionary is keyed by bucket, and
                    // several TIDs can share one bucket's list.
                    foreach (var appCopyCurrent in appsToCheck)
                    {
                        if (!l2targetIDsByMaxPQ10Bit.ContainsKey(appCopyCurrent))
                        {
                            l2targetIDsByMaxPQ10Bit[appCopyCurrent] = new Dictionary<double, List<string>>();
                        }
                        if (!l2targetIDsByMaxPQ10Bit[appCopyCurrent].ContainsKey(iCurrentTargetDisplayPQ10))
                        {
                            l2targetIDsByMaxPQ10Bit[appCopyCurrent][iCurrentTargetDisplayPQ10] = new List<string>();
                        }
                        l2targetIDsByMaxPQ10Bit[appCopyCurrent][iCurrentTargetDisplayPQ10].Add(sTid);
                    }
                    

                    // Clears the flag before the Trim checks, so the returned value and the
                    // L2Valid update at the end follow the Trim parsing. The duplicate check above
                    // clears L2Valid itself.
                    bError = false;
                    XmlNodeList xTrimList = parent.SelectNodes(XMLConstants.Trim);
                    if (xTrimList != null && xTrimList.Count > 0)
                    {
                        // Trim must hold exactly nine tokens; eight or ten gives one error for the
                        // block.
                        string[] value = Common.CleanUpString(xTrimList[0].FirstChild.Value).Split(separator, StringSplitOptions.RemoveEmptyEntries);
                        if (value != null && value.Length == 9)
                        {
                            double[] trims = new double[9];
                            // Unlike the other level parsers, this loop does not stop at the first
                            // bad token, so each unparsable value adds its own error.
                            for (int i = 0; i < value.Length; ++i)
                            {
                                double dbl = 0;
                                if (!double.TryParse(value[i], out dbl))
                                {
                                    AddError(string.Format(Strings.Level2IsNotValid, shot.uniqueID, shot.recordIn, shot.recordIn + shot.recordDuration - 1), sOutput);
                                    bError = true;
                                }
                                else
                                {
                                    trims[i] = dbl;
                                }
                            }
                            if (!bError)
                            {
                                if (trims[0] < -1 || trims[0] > 1 ||
                                    trims[1] < -1 || trims[1] > 1 ||
                                    trims[2] < -1 || trims[2] > 1 ||
                                    trims[3] < -1 || trims[3] > 1 ||
                                    trims[4] < -1 || trims[4] > 1 ||
                                    trims[5] < -1 || trims[5] > 1 ||
                                    trims[6] < -1 || trims[6] > 1 ||
                                    trims[7] < -1 || trims[7] > 1 ||
                                    trims[8] < -1 || trims[8] > 1)
                                {
                                    AddError(string.Format(Strings.Level2IsNotValid, shot.uniqueID, shot.recordIn, shot.recordIn + shot.recordDuration - 1), sOutput);
                                    bError = true;
                                }
                            }
                            if (!bError)
                            {
                                // Lift threshold on trims[3]: 0.025 normally, or 0.025 times
                                // 0.025, which is 0.000625, when the target peak equals 100. A
                                // letterboxed shot with trims[3] of 0.01 therefore counts as a
                                // lift for a 100 target but not for a 1000 target.
                                double dMaxNormalisedShift = 0.025;
                                if (bCurrentTargetDisplay100Nit)
                                {
                                    dMaxNormalisedShift *= 0.025;
                                }

                                if (bLetterBox && trims[3] > dMaxNormalisedShift)
                                {
                                    bPositiveLift = true;
                                }

                                // Only shot-level blocks feed the consecutive-run tracking and
                                // L2TrimCount; frame-level blocks are validated but not counted.
                                if (bIsShot)
                                {
                                    Updatel2Trims(trims, l2Trims);

                                    int tempId = 0;

                                    if (int.TryParse(sTid, out tempId))
                                    {
                                        if (L2TrimCount.ContainsKey(tempId))
                                        {
                                            L2TrimCount[tempId]++;
                                        }
                                        else
                                        {
                                            L2TrimCount[tempId] = 1;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            AddError(string.Format(Strings.Level2IsNotValid, shot.uniqueID, shot.recordIn, shot.recordIn + shot.recordDuration - 1), sOutput);
                            bError = true;
                        }
                    }
                }
                else
                {
                    AddError(string.Format(Strings.UndefinedL2TargetDisplay + shotIDMessage, sTid), sOutput);
                    bError = true;
                }
            }
            else
            {
                AddError(string.Format(Strings.UnableToFind + shotIDMessage, XMLConstants.TID, XMLConstants.DolbyEDR), sOutput);
                bError = true;
            }
            if (bError)
            {
                L2Valid = false;
            }
            return bError;
        }

        /// <summary>
        /// L1Offset is optional, and a block without it passes. When present, it needs exactly
        /// three numbers, each from -1 to 1, and any failure clears L3Valid.
        /// </summary>
        private bool ParseLevel3(XmlElement parent, Dictionary<OutputType, List<string>> sOutput, Shot shot)
        {
            bool bError = false;

            string shotIDMessage = null;
            if (shot != null)
            {
                shotIDMessage = string.Format(Strings.AtShotUniqueID, shot.uniqueID, shot.recordIn, shot.recordIn + shot.recordDuration - 1);
            }

            XmlNodeList xL1OffsetList = parent.SelectNodes(XMLConstants.L1Offset);
            if (xL1OffsetList != null && xL1OffsetList.Count > 0)
            {
                string[] value = Common.CleanUpString(xL1OffsetList[0].FirstChild.Value).Split(separator, StringSplitOptions.RemoveEmptyEntries);
                if (value != null && value.Length == 3)
                {
                    double[] trims = new double[3];
                    for (int i = 0; i < value.Length && !bError; ++i)
                    {
                        double dbl = 0;
                        if (!double.TryParse(value[i], out dbl))
                        {
                            AddError(Strings.Level3IsNotValid + shotIDMessage, sOutput);
                            bError = true;
                        }
                        else
                        {
                            trims[i] = dbl;
                        }
                    }
                    if (!bError)
                    {
                        if (trims[0] < -1 || trims[0] > 1 ||
                        trims[1] < -1 || trims[1] > 1 ||
                        trims[2] < -1 || trims[2] > 1)
                        {
                            AddError(Strings.Level3IsNotValid + shotIDMessage, sOutput);
                            bError = true;
                        }
                    }
                }
                else
                {
                    AddError(Strings.Level3IsNotValid + shotIDMessage, sOutput);
                    bError = true;
                }
            }
            if (bError)
            {
                L3Valid = false;
            }
            return bError;
        }

        /// <summary>
        /// Anchor is optional. When present, it needs two numbers from 0 to 1 inclusive. Errors
        /// here change no pass flag, and ParsePlugin402 calls this only for Frame elements.
        /// </summary>
        private bool ParseLevel4(XmlElement parent, Dictionary<OutputType, List<string>> sOutput)
        {
            bool bError = false;

            XmlNodeList xAnchorNodeList = parent.SelectNodes(XMLConstants.Anchor);
            if (xAnchorNodeList != null && xAnchorNodeList.Count > 0)
            {
                string[] value = Common.CleanUpString(xAnchorNodeList[0].FirstChild.Value).Split(separator, StringSplitOptions.RemoveEmptyEntries);
                if (value != null && value.Length == 2)
                {
                    double[] trims = new double[2];
                    for (int i = 0; i < value.Length && !bError; ++i)
                    {
                        double dbl = 0;
                        if (!double.TryParse(value[i], out dbl))
                        {
                            AddError(Strings.Level4IsNotValid, sOutput);
                            bError = true;
                        }
                        else
                        {
                            trims[i] = dbl;
                        }
                    }
                    if (!bError)
                    {
                        if (trims[0] < 0 || trims[0] > 1 ||
                        trims[1] < 0 || trims[1] > 1)
                        {
                            AddError(Strings.Level4IsNotValid, sOutput);
                            bError = true;
                        }
                    }
                }
                else
                {
                    AddError(Strings.Level4IsNotValid, sOutput);
                    bError = true;
                }
            }
            return bError;
        }

        // takes a nullable bool as letterbox is decided at video level and Level5s are at each shot
        // returns and populates letterbox null if something wrong with the Level5s
        private bool ParseLevel5(XmlElement parent, Dictionary<OutputType, List<string>> sOutput, ref bool? bLetterbox, string sAppendMessage = null)
        {
            // AspectRatios is required and must hold two non-negative numbers. sAppendMessage,
            // when given, is added to each error.
            bool bError = false;

            XmlNodeList xImageCharacterList = parent.SelectNodes("AspectRatios");
            if (xImageCharacterList != null && xImageCharacterList.Count > 0)
            {
                string[] value = Common.CleanUpString(xImageCharacterList[0].FirstChild.Value).Split(separator, StringSplitOptions.RemoveEmptyEntries);
                if (value != null && value.Length == 2)
                {
                    double[] aspectRatio = new double[2];
                    for (int i = 0; i < value.Length && !bError; ++i)
                    {
                        double dbl = 0;
                        if (!double.TryParse(value[i], out dbl))
                        {
                            AddError(Strings.Level5IsNotValid + sAppendMessage, sOutput);
                            bError = true;
                        }
                        else
                        {
                            aspectRatio[i] = dbl;
                        }
                    }

                    //process regardless of result of check bError, just to populate trend data for Level 5 aspects
                    // only for first Level 5, does not really matter at this stage
                    if (!bLetterbox.HasValue)
                    {
                        // Letterbox means the two ratios differ according to Maths.CompareDoubles
                        // with 3: "1.78 2.39" sets true and "1.78 1.78" sets false. Only the first
                        // Level5 seen sets it, because later calls find a value already present.
                        bLetterbox = !Maths.CompareDoubles(aspectRatio[0], aspectRatio[1], 3);
                    }

                    if (!bError)
                    {
                        if (aspectRatio[0] < 0 || aspectRatio[1] < 0)
                        {
                            AddError(Strings.Level5IsNotValid + sAppendMessage, sOutput);
                            bError = true;
                        }                      

                        // Pairs are counted by exact double equality. "1.78 2.39" in four shots
                        // gives one key with count 4, and "1.78 2.390" parses to the same doubles
                        // and joins it. A negative pair is reported but still counted.
                        Tuple<double, double> existingKey = this.perShotLevel5.Keys.FirstOrDefault(x => x.Item1 == aspectRatio[0] && x.Item2 == aspectRatio[1]); 
                        if (existingKey != null)
                        {
                            perShotLevel5[existingKey] += 1;
                        }
                        else
                        {
                            this.perShotLevel5[new Tuple<double, double>(aspectRatio[0], aspectRatio[1])] = 1;
                        }
                    }
                }
                else
                {
                    AddError(Strings.Level5IsNotValid + sAppendMessage, sOutput);
                    bError = true;
                }
            }
            else
            {
                AddError(string.Format(Strings.UnableToFind, "ImageCharacter", "DolbyEDR") + sAppendMessage, sOutput);
                bError = true;
            }
            return bError;
        }

        /// <summary>
        /// Checks one Level8 block. An unknown TID is an error. Otherwise a duplicate TID is an
        /// error, a close peak in the same bucket only adds a message, and the TID is registered as
        /// in ParseLevel2. L8Trim, SaturationVectorField and HueVectorField each need six values
        /// from -1 to 1 and fill slopes, offsets and powers in that order. If any of the three
        /// nodes is missing, that part is skipped without a message.
        /// </summary>
        private bool ParseLevel8(XmlElement parent, Dictionary<OutputType, List<string>> sOutput,
            List<Level8Settings> l8SettingsList,
            Dictionary<eApplicationType, Dictionary<double, List<string>>> l8targetIDsByMaxPQ10Bit,
            Dictionary<string, TargetDisplayInfo> availableTargetIdsAndPeakLuminance, bool bLetterBox,
            out eApplicationType appType, out bool bPositiveLift, Shot shot, bool bIsShot)
        {
            bool bError = false;
            appType = eApplicationType.NONE;
            bPositiveLift = false;
            string shotIDMessage = null;
            string shotIDMessage2 = null;
            if (shot != null)
            {
                shotIDMessage2 = string.Format(Strings.AtShotUniqueID, shot.uniqueID, shot.recordIn, shot.recordIn + shot.recordDuration - 1);
                // The message adds the frame number, recordIn plus shot.offset, which ParseShot402
                // sets before each frame call. recordIn 100 with offset 5 names frame 105.
                shotIDMessage = shotIDMessage2 + string.Format(Strings.AndFrame, shot.recordIn + shot.offset);
            }

            XmlNodeList xTIDList = parent.SelectNodes(XMLConstants.TID);
            double[] slopes = new double[6];
            double[] offsets = new double[6];
            double[] powers = new double[6];
            if (xTIDList != null && xTIDList.Count > 0)
            {
                string sTid = xTIDList[0].FirstChild.Value;
                if (!availableTargetIdsAndPeakLuminance.ContainsKey(sTid))
                {
                    AddError(string.Format(Strings.Level8UndefinedTargetDisplayWithID, sTid) + shotIDMessage, sOutput);
                    bError = true;
                }
                if (!bError)
                {
                    int iCurrentTargetDisplayPQ10 = (int)Math.Round(availableTargetIdsAndPeakLuminance[sTid].peakBrightness * 1023.0);
                    appType = availableTargetIdsAndPeakLuminance[sTid].applicationType != null ? availableTargetIdsAndPeakLuminance[sTid].applicationType.Value : eApplicationType.NONE;                    

                    eApplicationType appCopy = appType;
                    if (appCopy == eApplicationType.MOBILE)
                    {
                        appCopy = eApplicationType.HOME;
                    }
                    // Unlike ParseLevel2, this returns appType already folded, so a MOBILE target
                    // reports HOME to the caller's per-type count.
                    appType = appCopy;
                    List<eApplicationType> appsToCheck = null;
                    if (appCopy == eApplicationType.ALL)
                    {
                        appsToCheck = availableApplicationTypes;
                    }
                    else if (appCopy != eApplicationType.NONE)
                    {
                        appsToCheck = new List<eApplicationType>() { appCopy };
                    }
                    else
                    {
                        appsToCheck = new List<eApplicationType>() { eApplicationType.NONE };
                    }

                    if (appsToCheck.Any(x => x == appCopy))
                    {
                        if (l8targetIDsByMaxPQ10Bit.ContainsKey(appCopy))
                        {
                            Dictionary<double, List<string>> listTargetIdsForL8AppType = l8targetIDsByMaxPQ10Bit[appCopy];
                            if (listTargetIdsForL8AppType != null)
                            {
                                foreach (KeyValuePair<double, List<string>> entry in listTargetIdsForL8AppType)
                                {
                                    if (entry.Value != null)
                                    {
                                        if (entry.Value.Where(x => x == sTid).FirstOrDefault() != null)
                                        {
                                            AddError(string.Format(Strings.Level8NotValidDuplicateTargetDisplay, sTid) + shotIDMessage, sOutput);
                                            bError = true;
                                        }                                        
                                    }
                                }
                                if (!bError)
                                {
                                    // SMPTE PQ10 approx 11.47 units apart: need to allow more room for APIVersion 5 as Lmax is more specific each 10 bit count,  ~0.19 apart
                                    foreach (KeyValuePair<double, List<string>> entry in listTargetIdsForL8AppType)
                                    {
                                        if ((iCurrentTargetDisplayPQ10 - entry.Key) < 2048 && (iCurrentTargetDisplayPQ10 - entry.Key) > -1024)
                                        {
                                            if (listTargetIdsForL8AppType.ContainsKey(entry.Key))
                                            {
                                                // This close-peak message does not set bError, so
                                                // the block can still pass and L8Valid is not
                                                // changed by it.
                                                AddError(string.Format(Strings.Level8NotValidMultipleTargetsWithSimilarPeakBrightness, listTargetIdsForL8AppType[entry.Key][(0)], sTid,
                                                    availableTargetIdsAndPeakLuminance[listTargetIdsForL8AppType[entry.Key][(0)]].peakBrightness) + shotIDMessage2, sOutput);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    foreach (var appCopyCurrent in appsToCheck)
                    {
                        if (!l8targetIDsByMaxPQ10Bit.ContainsKey(appCopyCurrent))
                        {
                            l8targetIDsByMaxPQ10Bit[appCopyCurrent] = new Dictionary<double, List<string>>();
                        }
                        if (!l8targetIDsByMaxPQ10Bit[appCopyCurrent].ContainsKey(iCurrentTargetDisplayPQ10))
                        {
                            l8targetIDsByMaxPQ10Bit[appCopyCurrent][iCurrentTargetDisplayPQ10] = new List<string>();
                        }
                        l8targetIDsByMaxPQ10Bit[appCopyCurrent][iCurrentTargetDisplayPQ10].Add(sTid);
                    }



                    XmlNodeList xL8TrimList = parent.SelectNodes(XMLConstants.L8Trim);
                    XmlNodeList xSaturationVectorField = parent.SelectNodes(XMLConstants.SaturationVectorField);
                    XmlNodeList xHueVectorField = parent.SelectNodes(XMLConstants.HueVectorField);
                    if (xL8TrimList != null && xL8TrimList.Count > 0 && xSaturationVectorField != null && xSaturationVectorField.Count > 0
                        && xHueVectorField != null && xHueVectorField.Count > 0)
                    {
                        List<XmlNodeList> xmlList = new List<XmlNodeList>();
                        xmlList.Add(xL8TrimList);
                        xmlList.Add(xSaturationVectorField);
                        xmlList.Add(xHueVectorField);
                        // The node lists are compared by reference to choose the target array, so
                        // each of the three fields writes into its own array.
                        foreach (var vectorFields in xmlList)
                        {
                            string[] value = Common.CleanUpString(vectorFields[0].FirstChild.Value).Split(separator, StringSplitOptions.RemoveEmptyEntries);
                            if (value != null && value.Length == 6)
                            {
                                double[] data;
                                if (vectorFields == xL8TrimList)
                                {
                                    data = slopes;
                                }
                                else if (vectorFields == xSaturationVectorField)
                                {
                                    data = offsets;
                                }
                                else
                                {
                                    data = powers;
                                }

                                for (int i = 0; i < value.Length && !bError; ++i)
                                {
                                    double dbl = 0;
                                    if (!double.TryParse(value[i], out dbl))
                                    {
                                        AddError(Strings.Level8IsNotValid + shotIDMessage2, sOutput);
                                        bError = true;
                                    }
                                    else
                                    {
                                        data[i] = dbl;
                                    }
                                }
                                if (!bError)
                                {
                                    if (data[0] < -1 || data[0] > 1 ||
                                        data[1] < -1 || data[1] > 1 ||
                                        data[2] < -1 || data[2] > 1 ||
                                        data[3] < -1 || data[3] > 1 ||
                                        data[4] < -1 || data[4] > 1 ||
                                        data[5] < -1 || data[5] > 1)
                                    {
                                        AddError(Strings.Level8IsNotValid + shotIDMessage2, sOutput);
                                        bError = true;
                                    }
                                }

                                // The lift test uses the first value of each field in turn. A
                                // first value above 0.025 in any of the three fields on a
                                // letterboxed shot sets bPositiveLift, and here there is no
                                // reduced threshold for a 100 target.
                                double dMaxNormalisedShift = 0.025;
                                if (bLetterBox && data[0] > dMaxNormalisedShift)
                                {
                                    bPositiveLift = true;
                                }

                                // Counting runs only on the L8Trim pass, once per shot-level
                                // block, and does not depend on the range checks above.
                                if (vectorFields == xL8TrimList & bIsShot)
                                {
                                    int tempId = 0;

                                    if (int.TryParse(sTid, out tempId))
                                    {
                                        if (L8TrimCount.ContainsKey(tempId))
                                        {
                                            L8TrimCount[tempId]++;
                                        }
                                        else
                                        {
                                            L8TrimCount[tempId] = 1;
                                        }
                                    }
                                }


                            }
                            else
                            {
                                AddError(Strings.Level8IsNotValid + shotIDMessage2, sOutput);
                                bError = true;
                            }
                        }
                    }
                }
            }
            else
            {
                AddError(string.Format(Strings.UnableToFind, XMLConstants.TID, XMLConstants.DolbyEDR) + shotIDMessage, sOutput);
                bError = true;
            }

            // MidContrastBias and HighlightClipping are required and must lie from -1 to 1. When
            // everything passes, the settings feed the run tracking; unlike Level1 and Level2,
            // this also happens for frame-level blocks.
            if (!bError)
            {
                XmlNodeList xMidContrastBias = parent.SelectNodes(XMLConstants.MidContrastBias);
                double midContrastBias = 0;
                if (xMidContrastBias != null && xMidContrastBias.Count > 0)
                {
                    bool bRet = double.TryParse(xMidContrastBias[0].FirstChild.Value, out midContrastBias);
                    if (!bRet)
                    {
                        AddError(Strings.MidContrastBiasNotNumeric + shotIDMessage, sOutput);
                        bError = true;
                    }
                }
                else
                {
                    AddError(string.Format(Strings.UnableToFind, XMLConstants.MidContrastBias, parent.Name) + shotIDMessage, sOutput);
                    bError = true;
                }

                double highlightClipping = 0;
                XmlNodeList xHighlightClipping = parent.SelectNodes(XMLConstants.HighlightClipping);
                if (xHighlightClipping != null && xHighlightClipping.Count > 0)
                {
                    bool bRet = double.TryParse(xHighlightClipping[0].FirstChild.Value, out highlightClipping);
                    if (!bRet)
                    {
                        AddError(Strings.HighlightClippingNotNumeric + shotIDMessage, sOutput);
                        bError = true;
                    }
                }
                else
                {
                    AddError(string.Format(Strings.UnableToFind, XMLConstants.HighlightClipping, parent.Name) + shotIDMessage, sOutput);
                    bError = true;
                }

                if (!bError)
                {
                    if (midContrastBias < -1 || midContrastBias > 1 || highlightClipping < -1 || highlightClipping > 1)
                    {
                        AddError(Strings.Level8IsNotValid + shotIDMessage, sOutput);
                        bError = true;
                    }
                }

                if (!bError)
                {
                    Level8Settings tempSettings = new Level8Settings();
                    tempSettings.SetLevel8(slopes, midContrastBias, highlightClipping, offsets, powers);

                    Updatel8Settings(tempSettings, l8SettingsList);
                }
            }

            if (bError)
            {
                L8Valid = false;
            }
            return bError;
        }

        /// <summary>
        /// Checks a shot's Level9 block. SourceColorModel must be an int, and SourceColorPrimary
        /// must appear exactly once with model 255. Its eight values from -1 to 1 are then compared
        /// one by one with the mastering display's chromaticities, which produces only warnings.
        /// shot must not be null, because its fields build the message.
        /// </summary>
        private bool ParseLevel9(XmlElement parent, Dictionary<OutputType, List<string>> sOutput, MasteringDisplay master, Shot shot)
        {
            bool bError = false;

            int iSourceColorModel = 0;

            // The range runs from recordIn to recordIn plus duration minus one; recordIn 100 and
            // duration 24 give "100-123".
            string sShotinfo = " " + string.Format(Strings.AtShot, shot.uniqueID, 
                shot.recordIn.ToString() + "-" + (shot.recordIn - 1 + shot.recordDuration).ToString());

            XmlNodeList xSourceColorModel = parent.SelectNodes(XMLConstants.SourceColorModel);
            if (xSourceColorModel != null && xSourceColorModel.Count > 0)
            {
                bool bRet = GetIntValue(xSourceColorModel[0] as XmlElement, out iSourceColorModel);
                if (!bRet)
                {
                    AddError(string.Format(Strings.UnableToFind, XMLConstants.SourceColorModel, parent.Name) + sShotinfo, sOutput);
                    bError = true;
                }
            }
            else
            {
                AddError(string.Format(Strings.UnableToFind, XMLConstants.SourceColorModel, parent.Name) + sShotinfo, sOutput);
                bError = true;
            }

            if (!bError)
            {
                XmlNodeList xSourceColorPrimary = parent.SelectNodes(XMLConstants.SourceColorPrimary);
                if (xSourceColorPrimary != null && xSourceColorPrimary.Count > 0)
                {
                    // A model other than 255, or more than one SourceColorPrimary node, is an
                    // error, and the values are then not read.
                    if (iSourceColorModel != 255 || xSourceColorPrimary.Count != 1)
                    {
                        AddError(Strings.Level8IsNotValid + sShotinfo, sOutput);
                        bError = true;
                    }
                }
                else
                {
                    AddError(string.Format(Strings.UnableToFind, XMLConstants.SourceColorPrimary, parent.Name) + sShotinfo, sOutput);
                    bError = true;
                }

                if (!bError)
                {                    
                    // The primaries text needs exactly eight tokens; any other count is reported
                    // with the UnableToFind message.
                    string[] primaries = Common.CleanUpString(xSourceColorPrimary[0].FirstChild.Value).Split(separator, StringSplitOptions.RemoveEmptyEntries);
                    if (primaries != null && primaries.Length == 8)
                    {
                        double[] values = new double[8];
                        for (int index = 0; index < primaries.Length && !bError; ++index)
                        {
                            
                            double dbl = 0;
                            if (!double.TryParse(primaries[index], out dbl))
                            {
                                AddError(Strings.ColourPrimariesNotNumeric + sShotinfo, sOutput);
                                bError = true;
                            }
                            else
                            {
                                values[index] = dbl;
                            }
                        }

                        if (!bError)
                        {
                            if (values[0] < -1 || values[0] > 1 ||
                                values[1] < -1 || values[1] > 1 ||
                                values[2] < -1 || values[2] > 1 ||
                                values[3] < -1 || values[3] > 1 ||
                                values[4] < -1 || values[4] > 1 ||
                                values[5] < -1 || values[5] > 1 ||
                                values[6] < -1 || values[6] > 1 ||
                                values[7] < -1 || values[7] > 1)
                            {
                                AddError(Strings.Level9InvalidSourceColorPrimary + sShotinfo, sOutput);
                                bError = true;
                            }
                        }

                        if (!bError)
                        {
                            // A count mismatch is warned about separately. Indexes past the end of
                            // master.chromaticities count as a difference below.
                            if (master.chromaticities == null || values.Length != master.chromaticities.Count)
                            {
                                AddWarning(Strings.Level9NotMatchMasteringDisplay + sShotinfo, sOutput);
                            }
                            bool bLevel9EqualsMasteringDisplay = false;
                            // Values are compared with exact double equality, so 0.68 and 0.680
                            // match, while 0.68 and 0.6801 give a warning.
                            for (int i = 0; i < values.Length && !bError; ++i)
                            {                                
                                if (master.chromaticities == null || i >= master.chromaticities.Count || values[i] != master.chromaticities[i])
                                {
                                    bLevel9EqualsMasteringDisplay = true;
                                }
                            }

                            if (bLevel9EqualsMasteringDisplay)
                            {
                                AddWarning(Strings.Level9NotMatchMasteringDisplay + sShotinfo, sOutput);
                            }
                        }
                    }
                    else
                    {
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.SourceColorPrimary, parent.Name) + sShotinfo, sOutput);
                        bError = true;
                    }
                }
            }

            if (bError)
            {
                L9Valid = false;
            }
            return bError;
        }

        /// <summary>
        /// Level11 needs ContentType and IntendedWhitePoint, each parsing as an int no greater than
        /// identicalLValuesLimit: 15 passes, 16 fails, and negative numbers are not rejected. Any
        /// error clears L11Valid. shotIDMessage is appended only to the IntendedWhitePoint range
        /// error.
        /// </summary>
        private bool ParseLevel11(XmlElement parent, Dictionary<OutputType, List<string>> sOutput, string shotIDMessage = null)
        {
            bool bError = false;

            // SelectSingleNode returns the first match or null, so only the first ContentType and
            // the first IntendedWhitePoint are checked.
            XmlNode xContentType = parent.SelectSingleNode(XMLConstants.ContentType);
            XmlNode xIntendedWhitePoint = parent.SelectSingleNode(XMLConstants.IntendedWhitePoint);

            if (xContentType == null)
            {
                bError = true;
                AddError(string.Format(Strings.UnableToFind, XMLConstants.ContentType, parent.Name), sOutput);
            }
            else
            {
                int iContentType = 0;
                if (GetIntValue(xContentType as XmlElement, out iContentType))
                {
                    if (iContentType > identicalLValuesLimit)
                    {
                        bError = true;
                        AddError(string.Format(Strings.Level11InvalidContentType, iContentType), sOutput);
                    }
                }
                else
                {
                    bError = true;
                    AddError(Strings.InvalidContentType, sOutput);
                }
            }
            if (xIntendedWhitePoint == null)
            {
                bError = true;
                AddError(string.Format(Strings.UnableToFind, XMLConstants.IntendedWhitePoint, parent.Name), sOutput);
            }
            else
            {
                int iIntendedWhitePoint = 0;
                if (GetIntValue(xIntendedWhitePoint as XmlElement, out iIntendedWhitePoint))
                {
                    if (iIntendedWhitePoint > identicalLValuesLimit)
                    {
                        bError = true;
                        AddError(string.Format(Strings.Level11InvalidIntendedWhitePoint + shotIDMessage, iIntendedWhitePoint), sOutput);
                    }
                }
                else
                {
                    bError = true;
                    AddError(Strings.InvalidIntendedWhitePoint, sOutput);
                }
            }

            if (bError)
            {
                L11Valid = false;
            }
            return bError;
        }

        /// <summary>
        /// Level254 needs DMMode and DMVersion as ints, whose values are not checked, and CMVersion
        /// as two non-negative ints. Known CMVersion pairs return early with no warning, and other
        /// pairs reach the warnings below.
        /// </summary>
        private bool ParseLevel254(XmlElement parent, Dictionary<OutputType, List<string>> sOutput)
        {
            bool bError = false;

            XmlNode xDMMode = parent.SelectSingleNode(XMLConstants.DMMode);
            XmlNode xDMVersion = parent.SelectSingleNode(XMLConstants.DMVersion);
            if (xDMMode == null)
            {
                bError = true;
                AddError(string.Format(Strings.UnableToFind, XMLConstants.DMMode, parent.Name), sOutput);
            }
            else
            {
                int iDMMode = 0;
                if (!GetIntValue(xDMMode as XmlElement, out iDMMode))
                {
                    bError = true;
                    AddError(Strings.InvalidDMMode, sOutput);
                }
            }
            if (xDMVersion == null)
            {
                bError = true;
                AddError(string.Format(Strings.UnableToFind, XMLConstants.DMVersion, parent.Name), sOutput);
            }
            else
            {
                int iDMVersion = 0;
                if (!GetIntValue(xDMVersion as XmlElement, out iDMVersion))
                {
                    bError = true;
                    AddError(Strings.InvalidDMVersion, sOutput);
                }
            }

            XmlNode xCMVersion = parent.SelectSingleNode(XMLConstants.CMVersion);
            if (xCMVersion == null)
            {
                bError = true;
                AddError(string.Format(Strings.UnableToFind, XMLConstants.CMVersion, XMLConstants.Level254), sOutput);
            }
            else
            {
                List<int> cmVersion = null;
                bError = CheckIntValues(xCMVersion as XmlElement, sOutput, 2, out cmVersion);
                if (!bError)
                {
                    if (cmVersion != null && cmVersion.Count == 2)
                    {
                        AddTrace(string.Format(Strings.CMVersion, cmVersion[0], cmVersion[1]), sOutput);
                        // These pairs return at once without a warning: 0 0, 2 0, 2 1, 2 2, 2 4
                        // and 4 1. The pairs 4 0 and 4 2 add a specific warning and then return at
                        // the minor check below. Major 0, 2 or 4 with some other minor number
                        // below 10, such as 2 3, also returns there without any warning.
                        if (cmVersion[0] == 0)
                        {
                            if (cmVersion[1] == 0)
                            {
                                return bError;
                            }
                        }
                        else if (cmVersion[0] == 2)
                        {
                            if (cmVersion[1] == 0 || cmVersion[1] == 1 || cmVersion[1] == 2 || cmVersion[1] == 4)
                            {
                                return bError;
                            }
                        }
                        else if (cmVersion[0] == 4)
                        {
                            if (cmVersion[1] == 0)
                            {
                                AddWarning(Strings.UpdateCM29Metadata, sOutput);
                            }
                            else if (cmVersion[1] == 1)
                            {
                                return bError;
                            }
                            else if (cmVersion[1] == 2)
                            {
                                AddWarning(Strings.ContainsManualEditedL2, sOutput);
                            }
                        }
                        else
                        {
                            AddWarning(string.Format(Strings.UnknownCMVersion, cmVersion[0], cmVersion[1]), sOutput);
                        }

                        // A major number other than 0, 2 or 4 has already been warned about; with
                        // a minor below 10 it returns here. Minor numbers of 10 and up do not
                        // return. 4 11 and 4 12 add a specific warning, and every pair reaching
                        // the end, including those two and 4 10, also gets the UnknownCMVersion
                        // warning. An unknown major with a minor of 10 or more therefore gets that
                        // warning twice.
                        if (cmVersion[1] < 10)
                        {
                            return bError;
                        }
                        if (cmVersion[1] > 10 && cmVersion[1] < 20)
                        {
                            if (cmVersion[0] == 4 && cmVersion[1] == 11)
                            {
                                AddWarning(Strings.MetadataConvertedFrom29To4, sOutput);
                            }
                            if (cmVersion[0] == 4 && cmVersion[1] == 12)
                            {
                                AddWarning(Strings.CM29InterpretedAs4, sOutput);
                            }
                        }
                    }
                    AddWarning(string.Format(Strings.UnknownCMVersion, cmVersion[0], cmVersion[1]), sOutput);
                }
            }
            return bError;
        }

        /// <summary>
        /// Validates the plugin data of one Shot or Frame for the Version402 family. Level11, if
        /// present, is parsed first, and its error joins the result. The DVDynamicData children are
        /// walked twice: once for shot-level Level5 to decide letterbox, then for every level.
        /// Counts are then checked: exactly one Level1, at most eight Level2 and five Level8 (per
        /// application type in 5.0 and 5.1), and at most one each of Level3, Level4 under a Frame
        /// and Level5. A Shot needs exactly one Level9.
        /// </summary>
        private bool ParsePlugin402(XmlElement parent, Dictionary<OutputType, List<string>> sOutput, 
            Dictionary<string, TargetDisplayInfo> availableTargetIdsAndPeakLuminance, MasteringDisplay master, out double[] imageCharacters,
            List<Level1Settings> l1ImageCharacters, List<Level2Settings> l2Trims, List<Level8Settings> l8SettingsList,
            Shot shot, List<TargetDisplayValidity> invalidTargetDisplays, ref bool bShotDoesNotContainTargetTrim)
        {
            imageCharacters = new double[3];

            bool bError = false;
            bool bLevel11Error = false;

            string shotIDMessage = string.Format(Strings.AtShotID, shot.uniqueID);

            XmlNodeList xPluginNodeList = parent.SelectNodes(XMLConstants.PluginNode);
            if (xPluginNodeList != null && xPluginNodeList.Count > 0)
            {
                // A Level11 parse error is added to the result, but does not stop the
                // DVDynamicData checks below.
                XmlNodeList xLevel11List = xPluginNodeList[0].SelectNodes(XMLConstants.Level11);
                if (xLevel11List != null && xLevel11List.Count > 0)
                {
                    bLevel11Error = ParseLevel11(xLevel11List[0] as XmlElement, sOutput, shotIDMessage);
                }

                // DVDynamicData is required even when Level11 was present. Without it, nothing
                // else in the plugin is checked.
                XmlNodeList xDynamicDataList = xPluginNodeList[0].SelectNodes(XMLConstants.DVDynamicData);
                if (xDynamicDataList == null || xDynamicDataList.Count == 0)
                {
                    AddError(string.Format(Strings.UnableToFind, XMLConstants.DVDynamicData, XMLConstants.PluginNode), sOutput);
                    bError = true;
                }

                if (!bError)
                {
                    // All child nodes are walked, not only elements, and an empty DVDynamicData is
                    // an error.
                    XmlNodeList xNodeLevels = xDynamicDataList[0].ChildNodes;
                    if (xNodeLevels == null || xNodeLevels.Count == 0)
                    {
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.nodeLevels, XMLConstants.DVDynamicData), sOutput);
                        bError = true;
                    }

                    if (!bError)
                    {
                        // The bucket maps for Level2 and Level8 are made per call, so the
                        // duplicate and spacing rules apply within one Shot or one Frame, not
                        // across them.
                        Dictionary<eApplicationType, Dictionary<double, List<string>>> l2targetIDsByMaxPQ10Bit = new Dictionary<eApplicationType, Dictionary<double, List<string>>>();
                        Dictionary<eApplicationType, Dictionary<double, List<string>>> l8targetIDsByMaxPQ10Bit = new Dictionary<eApplicationType, Dictionary<double, List<string>>>();
                        int iLevel2Count = 0;
                        int iLevel4Count = 0;
                        int iLevel5Count = 0;
                        int iLevel8Count = 0;
                        int iLevel1Count = 0;
                        int iLevel3Count = 0;
                        int iLevel9Count = 0;
                        Dictionary<eApplicationType, int> eDynamicLevel2AppTypeCount = null;
                        Dictionary<eApplicationType, int> eDynamicLevel8AppTypeCount = null;
                        bool? bLetterbox = null;

                        bool bLiftOnL2 = false;
                        bool bLiftOnL8 = false;

                        eApplicationType appType;
                        // for checking all nodes and setting up letterbox false
                        for (int i = 0; i < xNodeLevels.Count; ++i)
                        {
                            // Children that are not Level elements with a level attribute are
                            // ignored in this pass and reported in the next one.
                            XmlElement node = xNodeLevels[i] as XmlElement;
                            if (node != null && node.Name.StartsWith(XMLConstants.Level) && node.HasAttribute(XMLConstants.level))
                            {
                                int iLevel = 0;
                                bool bRet = GetIntAttribute(node, XMLConstants.level, out iLevel);
                                if (bRet)
                                {
                                    // Level5 is read only here and only under a Shot. In the
                                    // second pass it matches no branch and is skipped.
                                    if (iLevel == 5 && parent.Name == XMLConstants.Shot) // Level 5 only at shot
                                    {
                                        iLevel5Count++;
                                        bError = ParseLevel5(node, sOutput, ref bLetterbox);
                                    }
                                }
                                else
                                {
                                    AddError(string.Format(Strings.UnrecgnisedValues, node.Name), sOutput);
                                    bError = true;
                                }
                            }
                        }

                        // With no Level5, the shot counts as letterboxed when the canvas and image
                        // ratios differ, for example canvas 1.78 and image 2.39.
                        if (!bLetterbox.HasValue)
                        {
                            // if no Level5s in shot
                            bLetterbox = !Maths.CompareDoubles(this.dblCanvasAR, this.dblImageAR, 3);
                        }

                        // output errors and validate everything
                        for (int i = 0; i < xNodeLevels.Count; ++i)
                        {
                            XmlElement node = xNodeLevels[i] as XmlElement;
                            if (node != null && node.Name.StartsWith(XMLConstants.Level) && node.HasAttribute(XMLConstants.level))
                            {
                                int iLevel = 0;
                                bool bRet = GetIntAttribute(node, XMLConstants.level, out iLevel);
                                if (bRet)
                                {
                                    // Level1 counts as shot level, for tracking, only when parent
                                    // is a Shot; frame Level1 blocks are validated but not
                                    // tracked.
                                    if (iLevel == 1)
                                    {
                                        // Level 1 validation
                                        iLevel1Count++;
                                        bError = ParseLevel1(node, sOutput, l1ImageCharacters, imageCharacters, shot, (parent.Name == XMLConstants.Shot));
                                    }
                                    else if (iLevel == 2)
                                    {
                                        // Level 2 validation
                                        XmlNodeList xTIDList = node.SelectNodes(XMLConstants.TID);
                                        // A Level2 TID that parses as an int marks the matching
                                        // INVALID target display, before and regardless of the
                                        // block's own validity.
                                        if (xTIDList != null && xTIDList.Count > 0)
                                        {
                                            string sI = xTIDList[0].FirstChild.Value;
                                            int tempID = 0;
                                            if (int.TryParse(sI, out tempID))
                                            {
                                                this.InvalidateTargetDisplay(invalidTargetDisplays, tempID);
                                            }
                                        }
                                        bError = ParseLevel2(node, sOutput, l2Trims, l2targetIDsByMaxPQ10Bit, 
                                            availableTargetIdsAndPeakLuminance, (bool)bLetterbox, out appType, out bLiftOnL2, shot, (parent.Name == XMLConstants.Shot));
                                        // The same Shot object is passed for the shot and for each
                                        // of its frames, so l2Count and l8Count add up over all of
                                        // them and feed the target-trim test below.
                                        shot.l2Count++;
                                        if (l2targetIDsByMaxPQ10Bit != null)
                                        {
                                            foreach (var appTypeCurrent in l2targetIDsByMaxPQ10Bit)
                                            {                                                                                                
                                                if (appTypeCurrent.Value != null)
                                                {
                                                    foreach (var tIdList in appTypeCurrent.Value)
                                                    {
                                                        // List.Contains here is exact string equality,
                                                        // as are the duplicate tests in ParseLevel2. These
                                                        // flags are reset only per shot in ParseShot402, so
                                                        // they stay set across the shot's frames.
                                                        if (tIdList.Value != null && tIdList.Value.Contains("1"))
                                                        {
                                                            bL2Contains100nit709 = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // 5.0 and 5.1 count per application type, and an ALL
                                        // target counts once for each of HOME, CINEMA and MOBILE.
                                        // A HOME target plus an ALL target gives HOME 2, CINEMA 1
                                        // and MOBILE 1. Other versions keep one total.
                                        if(sVersion == Common.Version500 || sVersion == Common.Version510)
                                        {
                                            List<eApplicationType> appsToCheck;
                                            if(appType == eApplicationType.ALL)
                                            {
                                                appsToCheck = availableApplicationTypes;
                                            }
                                            else
                                            {
                                                appsToCheck = new List<eApplicationType>() { appType };
                                            }
                                            foreach(var appCopy in appsToCheck)
                                            {

                                                if (eDynamicLevel2AppTypeCount == null)
                                                    eDynamicLevel2AppTypeCount = new Dictionary<eApplicationType, int>();
                                                if (!eDynamicLevel2AppTypeCount.ContainsKey(appCopy))
                                                {
                                                    eDynamicLevel2AppTypeCount[appCopy] = 0;
                                                }
                                                eDynamicLevel2AppTypeCount[appCopy]++;
                                            }
                                        }
                                        else
                                        {
                                            iLevel2Count++;
                                        }                                        
                                    }
                                    else if (iLevel == 3)
                                    {
                                        // Level 3 validation
                                        iLevel3Count++;
                                        bError = ParseLevel3(node, sOutput, shot);
                                    }
                                    else if (iLevel == 4 && parent.Name == XMLConstants.Frame) // only allow level 4 under anchors
                                    {
                                        iLevel4Count++;
                                        bError = ParseLevel4(node, sOutput);
                                    }
                                    else if (iLevel == 8)
                                    {
                                        // appType comes back folded, so MOBILE Level8 blocks are
                                        // counted under HOME.
                                        bError = ParseLevel8(node, sOutput, l8SettingsList, l8targetIDsByMaxPQ10Bit,
                                            availableTargetIdsAndPeakLuminance, (bool)bLetterbox, out appType, out bLiftOnL8, shot, (parent.Name == XMLConstants.Shot));
                                        shot.l8Count++;
                                        if (l8targetIDsByMaxPQ10Bit != null)
                                        {
                                            foreach (var appTypeCurrent in l8targetIDsByMaxPQ10Bit)
                                            {
                                                if (appTypeCurrent.Value != null)
                                                {
                                                    foreach (var tIdList in appTypeCurrent.Value)
                                                    {
                                                        if (tIdList.Value != null && tIdList.Value.Contains("1"))
                                                        {
                                                            bL8Contains100nit709 = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        if (sVersion == Common.Version500 || sVersion == Common.Version510)
                                        {
                                            List<eApplicationType> appsToCheck;
                                            if (appType == eApplicationType.ALL)
                                            {
                                                appsToCheck = availableApplicationTypes;
                                            }
                                            else
                                            {
                                                appsToCheck = new List<eApplicationType>() { appType };
                                            }

                                            foreach (var appCopy in appsToCheck)
                                            {
                                                if (eDynamicLevel8AppTypeCount == null)
                                                    eDynamicLevel8AppTypeCount = new Dictionary<eApplicationType, int>();
                                                if (!eDynamicLevel8AppTypeCount.ContainsKey(appCopy))
                                                {
                                                    eDynamicLevel8AppTypeCount[appCopy] = 0;
                                                }
                                                eDynamicLevel8AppTypeCount[appCopy]++;
                                            }
                                        }
                                        else
                                        {
                                            iLevel8Count++;
                                        }
                                    }
                                    else if (iLevel == 9 && parent.Name == XMLConstants.Shot) // only allow level 9 under shot
                                    {
                                        // Level9 is accepted only under a Shot. Under a Frame it
                                        // matches no branch and is ignored, as are level numbers
                                        // that no branch handles.
                                        iLevel9Count++;
                                        bError = ParseLevel9(node, sOutput, master, shot);
                                    }
                                }
                                else
                                {
                                    AddError(string.Format(Strings.UnrecgnisedValues, node.Name), sOutput);
                                    bError = true;
                                }
                            }
                            else
                            {
                                // Any child of DVDynamicData that is not a Level element with a
                                // level attribute, including whitespace-free text or comment
                                // nodes, fails the node. Children that are not XmlElement nodes
                                // take this branch too.
                                bError = true;
                                AddErrorWithMetafierSuggestion(Strings.CannotParseLevel, sOutput);
                            }
                        }


                        // The lift flags hold only the result of the last Level2 and Level8 block
                        // parsed, because each call overwrites them through out.
                        if (bLiftOnL2)
                        {
                            string sFrameMessage = null;
                            if (shot != null)
                            {
                                sFrameMessage = string.Format(Strings.AtShotUniqueID, shot.uniqueID, shot.recordIn, shot.recordIn + shot.recordDuration - 1);
                            }
                            AddWarning(Strings.PositiveL2Lift + sFrameMessage, sOutput);
                        }
                        if (bLiftOnL8)
                        {
                            string sFrameMessage = null;
                            if (bLiftOnL8)
                            {
                                sFrameMessage = string.Format(Strings.AtShotUniqueID, shot.uniqueID, shot.recordIn, shot.recordIn + shot.recordDuration - 1);
                                AddWarning(Strings.PositiveL8Lift + sFrameMessage, sOutput);
                            }
                        }
                        // A call where Level2 or Level8 blocks exist but no TID "1" has yet been
                        // seen in the shot sets the ref flag. Once set, it stays set for the shot,
                        // later frames cannot clear it, and ParseShot402 turns it into a warning.
                        if ((shot.l8Count > 0 && !bL8Contains100nit709) || 
                            (shot.l2Count > 0 && !bL2Contains100nit709))
                        {
                            bShotDoesNotContainTargetTrim = true;
                        }

                        // Exactly one Level1 is required in every call, so each Frame as well as
                        // the Shot needs its own.
                        if (iLevel1Count != 1)
                        {
                            AddError(string.Format(Strings.WrongNumberOfLevel1Count, shot.uniqueID), sOutput);
                            bError = true;
                            L1Valid = false;
                        }

                        if (sVersion == Common.Version500 || sVersion == Common.Version510)
                        {
                            int iTotalCount = 0;
                            if (eDynamicLevel2AppTypeCount != null)
                            {
                                foreach (var item in eDynamicLevel2AppTypeCount)
                                {
                                    int iValue = item.Value;
                                    eApplicationType eKey = item.Key;
                                    iTotalCount = iTotalCount + iValue;
                                    // More than eight Level2 blocks for one type is an error. The
                                    // message lists the first TID of each bucket registered for
                                    // that type.
                                    if (iValue > 8)
                                    {
                                        StringBuilder ids = new StringBuilder();
                                        if (l2targetIDsByMaxPQ10Bit.ContainsKey(eKey))
                                        {
                                            foreach (KeyValuePair<double, List<string>> entry in l2targetIDsByMaxPQ10Bit[eKey])
                                            {
                                                if (ids.Length > 0)
                                                {
                                                    ids.Append(", ");
                                                }
                                                ids.Append(entry.Value[0]);
                                            }
                                        }
                                        AddError(string.Format(Strings.InvalidLevel2Version5, iValue, shot.uniqueID, eKey.ToString(), ids.ToString()), sOutput);
                                        bError = true;
                                        L2Valid = false;
                                    }
                                }
                                // In 5.0 and 5.1, iLevel2Count now holds the summed per-type
                                // counts, and that sum is what is added to iTotalL2Trims.
                                iLevel2Count = iLevel2Count + iTotalCount;
                            }
                        }
                        else
                        {
                            if (iLevel2Count > 8)
                            {
                                AddError(string.Format(Strings.TooManyLevel2, shot.uniqueID), sOutput);
                                bError = true;
                                L2Valid = false;
                            }
                        }

                        if (iLevel3Count > 1)
                        {
                            AddError(string.Format(Strings.TooManyLevel3, shot.uniqueID), sOutput);
                            bError = true;

                            L3Valid = false;
                        }
                        // A Shot or Frame with no Level2 resets every stored L2 setting's
                        // consecutiveCount to 1.
                        if (iLevel2Count == 0)
                        {
                            foreach (var l2Setting in l2Trims)
                            {
                                l2Setting.consecutiveCount = 1;
                            }
                        }
                        if (iLevel4Count > 1 && parent.Name == XMLConstants.Frame)
                        {
                            AddError(string.Format(Strings.TooManyLevel4, shot.uniqueID), sOutput);
                            bError = true;
                        }
                        if (iLevel5Count > 1 && parent.Name == XMLConstants.Shot)
                        {
                            AddError(string.Format(Strings.TooManyLevel5, shot.uniqueID), sOutput);
                            bError = true;
                        }

                        if (sVersion == Common.Version500 || sVersion == Common.Version510)
                        {
                            int iTotalCount = 0;
                            if (eDynamicLevel8AppTypeCount != null)
                            {
                                foreach (var item in eDynamicLevel8AppTypeCount)
                                {
                                    int iValue = item.Value;
                                    eApplicationType eKey = item.Key;
                                    iTotalCount = iTotalCount + iValue;
                                    // More than five Level8 blocks for one type is an error, with
                                    // the same listing of bucket TIDs.
                                    if (iValue > 5)
                                    {
                                        StringBuilder ids = new StringBuilder();
                                        if (l8targetIDsByMaxPQ10Bit.ContainsKey(eKey))
                                        {
                                            foreach (KeyValuePair<double, List<string>> entry in l8targetIDsByMaxPQ10Bit[eKey])
                                            {
                                                if (ids.Length > 0)
                                                {
                                                    ids.Append(", ");
                                                }
                                                ids.Append(entry.Value[0]);
                                            }
                                        }
                                        AddError(string.Format(Strings.InvalidLevel8Version5, iValue, shot.uniqueID, eKey.ToString(), ids.ToString()), sOutput);
                                        bError = true;
                                        L8Valid = false;
                                    }
                                }
                                iLevel8Count = iLevel8Count + iTotalCount;
                            }
                        }
                        else
                        {
                            if (iLevel8Count > 5)
                            {
                                AddError(string.Format(Strings.TooManyLevel8, shot.uniqueID), sOutput);
                                bError = true;
                                L8Valid = false;
                            }
                        }

                        // Exactly one Level9 is required per Shot; Frames are exempt.
                        if (iLevel9Count != 1 && parent.Name == XMLConstants.Shot)
                        {
                            AddError(string.Format(Strings.WrongNumberOfLevel9Count, shot.uniqueID), sOutput);
                            bError = true;
                        }
                        // The totals are added even when the counts above failed their limits.
                        this.iTotalL2Trims = this.iTotalL2Trims + iLevel2Count;
                        this.iTotalL8Trims = this.iTotalL8Trims + iLevel8Count;
                    }
                }
            }
            // Level11 errors count toward the result even though the level checks above do not
            // include them.
            return bError || bLevel11Error;
        }

        /// <summary>
        /// Version205 counterpart, reading the level elements under the plugin node. Level5 is read
        /// in a first pass only when bIncludeLevel5 is true, which ParseShot205 passes for the shot
        /// and not for frames. Level1 and Level2 are then validated: exactly one Level1 and at most
        /// eight Level2. iLevel2Count reports the Level2 blocks in this call, and bTid1 whether any
        /// of them has the TID text exactly "1".
        /// </summary>
        private bool ParsePlugin205(XmlElement parent, Dictionary<OutputType, List<string>> sOutput, 
            Dictionary<string, TargetDisplayInfo> targetIDPeakLuminance, Shot shot, bool bIncludeLevel5,
            out double[] imageCharacters, List<Level1Settings> l1ImageCharacters, List<Level2Settings> l2Trims,
            List<TargetDisplayValidity> invalidTargetDisplays, out int iLevel2Count, out bool bTid1)
        {
            imageCharacters = new double[3];

            iLevel2Count = 0;
            bTid1 = false;

            bool bError = false;
            XmlNodeList xPluginNodeList = parent.SelectNodes(XMLConstants.PluginNode);

            string shotIDMessage = string.Format(Strings.AtShotID, shot.uniqueID);

            if (xPluginNodeList != null && xPluginNodeList.Count > 0)
            {
                XmlNodeList xLevelList = xPluginNodeList[0].SelectNodes(XMLConstants.DolbyEDR);
                
                int iLevel1Count = 0;
                int iLevel5Count = 0;
                if (xLevelList != null && xLevelList.Count > 0)
                {
                    eApplicationType appType;
                    bool? bLetterbox = null;
                    bool bLiftOnL2 = false;

                    
                    // Bucket map for this call only, so duplicate TIDs are checked within the shot
                    // or within one frame.
                    Dictionary<eApplicationType, Dictionary<double, List<string>>> l2targetIDsByMaxPQ10Bit = new Dictionary<eApplicationType, Dictionary<double, List<string>>>();
                    if (bIncludeLevel5)
                    {
                        for (int i = 0; i < xLevelList.Count; ++i)
                        {
                            XmlElement node = xLevelList[i] as XmlElement;
                            int iLevel = 0;
                            bool bRet = GetIntAttribute(node, XMLConstants.level, out iLevel);
                            if (bRet)
                            {
                                if (iLevel == 5)
                                {
                                    iLevel5Count++;
                                    bError = ParseLevel5(node, sOutput, ref bLetterbox, shotIDMessage);
                                }
                            }
                            else
                            {
                                AddError(string.Format(Strings.InvalidLevelAttribute, shot.uniqueID), sOutput);
                                bError = true;
                            }
                        }
                    }

                    // Frames skip Level5, so they always take this default from the canvas and
                    // image ratios.
                    if (!bLetterbox.HasValue)
                    {
                        // if no Level5s in shot
                        bLetterbox = !Maths.CompareDoubles(this.dblCanvasAR, this.dblImageAR, 3);
                    }

                    for (int i = 0; i < xLevelList.Count; ++i)
                    {
                        XmlElement node = xLevelList[i] as XmlElement;
                        int iLevel = 0;
                        bool bRet = GetIntAttribute(node, XMLConstants.level, out iLevel);
                        if (bRet)
                        {
                            if (iLevel == 1)
                            {
                                iLevel1Count++;
                                bError = ParseLevel1(node, sOutput, l1ImageCharacters, imageCharacters, shot, parent.Name == XMLConstants.Shot);
                            }
                            else if (iLevel == 2)
                            {
                                // Counted before validation, so invalid blocks still count toward
                                // the limit of eight.
                                iLevel2Count++;

                                XmlNodeList tidList = node.SelectNodes(XMLConstants.TID);
                                if (tidList != null && tidList.Count > 0)
                                {
                                    // Only the exact text "1" sets bTid1. "01" parses to the same
                                    // int for the invalid-display marking but does not set it.
                                    string sID = tidList[0].FirstChild.Value;
                                    if (sID == "1")
                                    {
                                        bTid1 = true;
                                    }


                                    int tidValue = 0;
                                    if (int.TryParse(sID, out tidValue))
                                    {
                                        this.InvalidateTargetDisplay(invalidTargetDisplays, tidValue);
                                    }
                                }

                                bError = ParseLevel2(node, sOutput, l2Trims, l2targetIDsByMaxPQ10Bit, targetIDPeakLuminance, (bool)bLetterbox, out appType, out bLiftOnL2, shot, parent.Name == XMLConstants.Shot);
                            }
                        }
                        else
                        {
                            AddError(string.Format(Strings.InvalidLevelAttribute, shot.uniqueID), sOutput);
                            bError = true;
                        }
                    }

                    if (bLiftOnL2)
                    {
                        string sFrameMessage = null;
                        if (shot != null)
                        {
                            sFrameMessage = string.Format(Strings.AtShotUniqueID, shot.uniqueID, shot.recordIn, shot.recordIn + shot.recordDuration - 1);
                        }
                        AddWarning(Strings.PositiveL2Lift + sFrameMessage, sOutput);
                    }
                }


                if (iLevel1Count != 1)
                {
                    AddError(string.Format(Strings.WrongNumberOfLevel1Count, shot.uniqueID), sOutput);
                    bError = true;
                }

                if (iLevel2Count > 8)
                {
                    AddError(string.Format(Strings.TooManyLevel2, shot.uniqueID), sOutput);
                    bError = true;

                    L2Valid = false;
                }
                // With no Level2 in this call, consecutive runs restart at 1 for every stored trim
                // setting.
                if (iLevel2Count == 0)
                {
                    foreach (var l2Setting in l2Trims)
                    {
                        l2Setting.consecutiveCount = 1;
                    }
                }

                if (bIncludeLevel5)
                {
                    if (iLevel5Count > 1)
                    {
                        AddError(string.Format(Strings.TooManyLevel5, shot.uniqueID), sOutput);
                        bError = true;
                    }
                }
            }
            return bError;
        }

        /// <summary>
        /// Marks the first listed display whose index equals iID; a TID with no listed display
        /// changes nothing.
        /// </summary>
        private void InvalidateTargetDisplay(List<TargetDisplayValidity> invalidTargetDisplays, int iID)
        {
            TargetDisplayValidity targetDisplayValidity = invalidTargetDisplays.FirstOrDefault(x => x.targetDisplay.index == iID);
            if (targetDisplayValidity != null)
            {
                targetDisplayValidity.Valid = false;
            }
        }

        /// <summary>
        /// Validates one Version205 shot: its UniqueID, a Source ParentID known from SourceList,
        /// Record In and Duration, and continuity with prevShot. It then checks its own plugin data
        /// and each Frame's. The returned Shot carries the error, overlap, gap and negative flags
        /// that ParseVideo205 counts. iTotalLevel2Count gains every Level2 block of the shot and
        /// its frames.
        /// </summary>
        private Shot ParseShot205(XmlElement parent, Dictionary<OutputType, List<string>> sOutput, Shot prevShot, List<string> sourceIDs, 
            Dictionary<string, TargetDisplayInfo> targetIDPeakLuminance,
            List<Level1Settings> l1ImageCharacters, List<Level2Settings> l2Trims, List<TargetDisplayValidity> invalidTargetDisplays,
            ref int iTotalLevel2Count)
        {
            Shot shot = new Shot();
            bool bError = false;
            bool bShotDoesntContainTargetTrim = false;

            XmlNodeList uniqueID = parent.SelectNodes(XMLConstants.UniqueID);
            // UniqueID is required; without it, the Source and Record checks are skipped.
            if (uniqueID != null && uniqueID.Count > 0)
            {
                shot.uniqueID = uniqueID[0].FirstChild.Value;
            }
            else
            {
                AddError(string.Format(Strings.UnableToFind, XMLConstants.UniqueID, parent.Name), sOutput);
                bError = true;
            }

            if (!bError)
            {
                XmlNodeList xSourceList = parent.SelectNodes(XMLConstants.Source);
                if (xSourceList != null && xSourceList.Count > 0)
                {
                    // The ParentID passes when it is a substring of any collected source ID, so a
                    // shorter ID contained in a longer one also passes.
                    XmlNodeList xParenIdList = xSourceList[0].SelectNodes(XMLConstants.ParentID);

                    string sParentID = xParenIdList[0].FirstChild.Value;
                    if (sourceIDs.Where(x => x.Contains(sParentID)).FirstOrDefault() == null)
                    {
                        AddError(string.Format(Strings.UnknownSourceParentID, sParentID), sOutput);
                        bError = true;
                    }
                }
            }
            if (!bError)
            {
                // Record is optional here, and a shot without one leaves In and Duration unset by
                // this method; ParseShot402 reports a missing Record as an error.
                XmlNodeList recordList = parent.SelectNodes(XMLConstants.Record);
                if (recordList != null && recordList.Count > 0)
                {
                    XmlNodeList recordInList = recordList[0].SelectNodes(XMLConstants.In);
                    if (recordInList == null || recordInList.Count == 0)
                    {
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.In, XMLConstants.Record), sOutput);
                        bError = true;
                    }

                    XmlNodeList recordDurationList = recordList[0].SelectNodes(XMLConstants.Duration);
                    if (recordDurationList == null || recordDurationList.Count == 0)
                    {
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.Duration, XMLConstants.Record), sOutput);
                        bError = true;
                    }

                    if (!bError)
                    {
                        int iRecordIn = 0;
                        int iRecordDuration = 0;
                        if (GetIntValue(recordInList[0] as XmlElement, out iRecordIn) && GetIntValue(recordDurationList[0] as XmlElement, out iRecordDuration))
                        {
                            shot.recordIn = iRecordIn;
                            shot.recordDuration = iRecordDuration;
                        }
                        else
                        {
                            AddError(Strings.RecordInDurationNotNumeric, sOutput);
                            bError = true;
                        }
                        if (prevShot != null)
                        {
                            // The next shot must start exactly where the previous one ends. With a
                            // previous In of 0 and Duration of 24, the next In must be 24; 20 is
                            // an overlap and 30 a gap, and each is an error.
                            int iTheoreticalMinimumOfNextShot = prevShot.recordIn + prevShot.recordDuration;
                            if (iTheoreticalMinimumOfNextShot > iRecordIn)
                            {
                                AddError(string.Format(Strings.OverlappingShots, prevShot.uniqueID, shot.uniqueID,
                                    prevShot.recordIn,
                                    prevShot.recordIn + prevShot.recordDuration - 1,
                                    shot.recordIn, shot.recordIn + shot.recordDuration - 1)
                                    , sOutput);
                                bError = true;

                                shot.overlap = true;
                            }
                            if (iTheoreticalMinimumOfNextShot < iRecordIn)
                            {
                                AddError(string.Format(Strings.GapBetweenShots, prevShot.uniqueID, shot.uniqueID,
                                    prevShot.recordIn,
                                    prevShot.recordIn + prevShot.recordDuration - 1,
                                    shot.recordIn, shot.recordIn + shot.recordDuration - 1)
                                    , sOutput);

                                bError = true;
                                shot.gap = true;
                            }
                        }

                        // A negative duration is an error, while zero is only a warning.
                        if (shot.recordDuration < 0)
                        {
                            AddError(string.Format(Strings.DurationNotGreaterThanZero, shot.uniqueID,
                                shot.recordIn, shot.recordIn + shot.recordDuration - 1), sOutput);
                            bError = true;

                            shot.negative = true;
                        }
                        else if (shot.recordDuration == 0)
                        {
                            AddWarning(string.Format(Strings.ShotWithZeroDuration, shot.uniqueID, shot.recordIn), sOutput);
                            shot.zeroDuration = true;
                        }
                    }
                    else
                    {
                        AddError(Strings.UnableToFindRecordInDuration, sOutput);
                        bError = true;
                    }
                }
            }

            int iL2Count = 0;
            bool bTid1 = false;
            // Shot-level plugin data, with Level5 included.
            bError = ParsePlugin205(parent, sOutput, targetIDPeakLuminance, shot, true,
                out double[] imageCharacters, l1ImageCharacters, l2Trims, invalidTargetDisplays, out iL2Count, out bTid1);
            if (bTid1)
            {
                bShotDoesntContainTargetTrim = true;
            }
            iTotalLevel2Count = iTotalLevel2Count + iL2Count;

            int iFirstFrame = -1;
            int iLastFrame = -1;
            XmlNodeList xFrameList = parent.SelectNodes(XMLConstants.Frame);
            if (xFrameList != null && xFrameList.Count > 0)
            {
                string sFrameMessage = null;
                for (int iFrame = 0; iFrame < xFrameList.Count; ++iFrame)
                {
                    XmlNodeList xEditOffsetList = xFrameList[iFrame].SelectNodes(XMLConstants.EditOffset);
                    int iEditOffset = 0;
                    // A frame's EditOffset is relative to the shot and must be below its duration.
                    // With Duration 24, offsets 0 to 23 pass and 24 is out of range.
                    if (GetIntValue(xEditOffsetList[0] as XmlElement, out iEditOffset))
                    {
                        if (iEditOffset > iLastFrame)
                        {
                            iLastFrame = iEditOffset;
                        }
                        if (iEditOffset < iFirstFrame || iFirstFrame == -1)
                        {
                            iFirstFrame = iEditOffset;
                        }
                        if (iEditOffset >= shot.recordDuration)
                        {
                            // The heading goes before only the first out-of-range offset of the
                            // whole run, because the flag is an instance field. Later messages are
                            // appended on new lines, and each shot's text is written once after
                            // its loop.
                            if (!bPerFrameDataOutOfRange)
                            {
                                sFrameMessage = Strings.PerFrameDataOutOfRange;
                            }

                            bPerFrameDataOutOfRange = true;
                            sFrameMessage = sFrameMessage + "\r\n" +
                                string.Format(Strings.UniqueIDFrameOffsetOutOfRange, shot.uniqueID, iEditOffset,
                                    shot.recordIn, shot.recordIn + shot.recordDuration - 1);
                            bError = true;
                        }
                    }
                    else
                    {
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.EditOffset, XMLConstants.Frame), sOutput);
                        bError = true;
                    }

                    // Frame plugin data, without Level5. iL2Count is overwritten by each call, so
                    // after the loop it holds the last frame's count.
                    bError = ParsePlugin205(xFrameList[iFrame] as XmlElement, sOutput, targetIDPeakLuminance, shot, false, 
                        out double[] dblImageCharacters, l1ImageCharacters, l2Trims, invalidTargetDisplays, out iL2Count, out bTid1);
                    if (bTid1)
                    {
                        bShotDoesntContainTargetTrim = true;
                    }
                    iTotalLevel2Count = iTotalLevel2Count + iL2Count;
                }

                if (sFrameMessage != null)
                {
                    AddError(sFrameMessage, sOutput);
                }
            }

            // The flag named bShotDoesntContainTargetTrim is set here when a Level2 TID of "1" was
            // seen. The warning fires when none was seen and the last plugin call had Level2
            // blocks.
            if (!bShotDoesntContainTargetTrim && iL2Count > 0)
            {
                AddWarning(string.Format(Strings.ShotDoesNotContainTagrgetTrim, shot.uniqueID, shot.recordIn, shot.recordIn + shot.recordDuration - 1), sOutput);
            }

            shot.error = bError;
            return shot;
        }

        /// <summary>
        /// Validates one shot for the Version402 family. UniqueID and Record are checked, then
        /// continuity against prevShot, then the plugin data for the shot and each Frame through
        /// ParsePlugin402, with shot.offset set per frame. The returned Shot carries the flags that
        /// ParseVideo402 counts.
        /// </summary>
        private Shot ParseShot402(XmlElement parent, Dictionary<OutputType, List<string>> sOutput, Shot prevShot,
            Dictionary<string, TargetDisplayInfo> targetIDPeakLuminance, MasteringDisplay master, List<TargetDisplayValidity> invalidTargetDisplays,
            List<Level1Settings> l1ImageCharacters, List<Level2Settings> l2Trims, List<Level8Settings> l8SettingsList)
        {
            Shot shot = new Shot();
            bool bError = false;
            bool bShotDoesntContainTargetTrim = false;
            // Reset per shot so the target-trim test covers only this shot and its frames.
            bL2Contains100nit709 = false;
            bL8Contains100nit709 = false;

            XmlNodeList uniqueID = parent.SelectNodes(XMLConstants.UniqueID);
            if (uniqueID != null && uniqueID.Count > 0)
            {
                shot.uniqueID = uniqueID[0].FirstChild.Value;
            }
            else
            {
                AddError(string.Format(Strings.UnableToFind, XMLConstants.UniqueID, parent.Name), sOutput);
                bError = true;
            }

            XmlNodeList xRecordList = parent.SelectNodes(XMLConstants.Record);
            if (xRecordList != null && xRecordList.Count > 0)
            {
                XmlNodeList recordInList = xRecordList[0].SelectNodes(XMLConstants.In);
                if (recordInList == null || recordInList.Count == 0)
                {
                    AddError(string.Format(Strings.UnableToFind, XMLConstants.In, XMLConstants.Record), sOutput);
                    bError = true;
                }

                XmlNodeList recordDurationList = xRecordList[0].SelectNodes(XMLConstants.Duration);
                if (recordDurationList == null || recordDurationList.Count == 0)
                {
                    AddError(string.Format(Strings.UnableToFind, XMLConstants.Duration, XMLConstants.Record), sOutput);
                    bError = true;
                }


                if (!bError)
                {
                    int iRecordIn = 0;
                    int iRecordDuration = 0;
                    if (GetIntValue(recordInList[0] as XmlElement, out iRecordIn) && GetIntValue(recordDurationList[0] as XmlElement, out iRecordDuration))
                    {
                        shot.recordIn = iRecordIn;
                        shot.recordDuration = iRecordDuration;
                    }
                    else
                    {
                        AddError(Strings.RecordInDurationNotNumeric, sOutput);
                        bError = true;
                    }
                    if (prevShot != null)
                    {
                        int iTheoreticalMinimumOfNextShot = prevShot.recordIn + prevShot.recordDuration;
                        if (iTheoreticalMinimumOfNextShot > iRecordIn)
                        {
                            AddError(string.Format(Strings.OverlappingShots, prevShot.uniqueID, shot.uniqueID,
                                prevShot.recordIn,
                                prevShot.recordIn + prevShot.recordDuration - 1,
                                shot.recordIn, shot.recordIn + shot.recordDuration - 1)
                                , sOutput);
                            bError = true;

                            shot.overlap = true;
                        }
                        if (iTheoreticalMinimumOfNextShot < iRecordIn)
                        {
                            AddError(string.Format(Strings.GapBetweenShots, prevShot.uniqueID, shot.uniqueID,
                                prevShot.recordIn,
                                prevShot.recordIn + prevShot.recordDuration - 1,
                                shot.recordIn, shot.recordIn + shot.recordDuration - 1)
                                , sOutput);

                            bError = true;
                            shot.gap = true;
                        }
                    }

                    if (shot.recordDuration < 0)
                    {
                        AddError(string.Format(Strings.DurationNotGreaterThanZero, shot.uniqueID,
                            shot.recordIn, shot.recordIn + shot.recordDuration - 1), sOutput);
                        bError = true;

                        shot.negative = true;
                    }
                    else if (shot.recordDuration == 0)
                    {
                        AddWarning(string.Format(Strings.ShotWithZeroDuration, shot.uniqueID, shot.recordIn), sOutput);
                        shot.zeroDuration = true;
                    }
                }
                else
                {
                    AddError(Strings.UnableToFindRecordInDuration, sOutput);
                    bError = true;
                }
            }
            else
            {
                AddError(string.Format(Strings.UnableToFind, XMLConstants.Record, parent.Name), sOutput);
                bError = true;
            }

            bError = ParsePlugin402(parent, sOutput, targetIDPeakLuminance, master,
                out double[] imageCharacters, l1ImageCharacters, l2Trims, l8SettingsList, shot,
                invalidTargetDisplays, ref bShotDoesntContainTargetTrim);

            XmlNodeList xFrameList = parent.SelectNodes(XMLConstants.Frame);

            int iFirstFrame = -1;
            int iLastFrame = -1;
            if (xFrameList != null && xFrameList.Count > 0)
            {
                string sFrameMessage = null;
                // The frame loop runs only while bError is false. A failing shot-level plugin
                // therefore skips all frames, and a failing frame skips the rest.
                for (int i = 0; i < xFrameList.Count && !bError; ++i)
                {
                    XmlNodeList xEditOffsetList = xFrameList[i].SelectNodes(XMLConstants.EditOffset);
                    int iEditOffset = 0;
                    if (GetIntValue(xEditOffsetList[0] as XmlElement, out iEditOffset))
                    {
                        if (iEditOffset > iLastFrame)
                        {
                            iLastFrame = iEditOffset;
                        }
                        if (iEditOffset < iFirstFrame || iFirstFrame == -1)
                        {
                            iFirstFrame = iEditOffset;
                        }
                        if (iEditOffset >= shot.recordDuration)
                        {
                            if (!bPerFrameDataOutOfRange)
                            {
                                sFrameMessage = Strings.PerFrameDataOutOfRange;
                            }

                            bPerFrameDataOutOfRange = true;

                            sFrameMessage = sFrameMessage + "\r\n" + 
                                string.Format(Strings.UniqueIDFrameOffsetOutOfRange, shot.uniqueID, iEditOffset,
                                    shot.recordIn, shot.recordIn + shot.recordDuration - 1);
                            bError = true;
                        }
                    }
                    else
                    {
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.EditOffset, XMLConstants.Frame), sOutput);
                        bError = true;
                    }
                    // Set even when EditOffset did not parse, in which case it is 0; ParseLevel8
                    // uses it to name the frame.
                    shot.offset = iEditOffset;
                    bError = ParsePlugin402(xFrameList[i] as XmlElement, sOutput, targetIDPeakLuminance, master,
                        out double[] dblImageCharacters, l1ImageCharacters, l2Trims, l8SettingsList, shot,
                        invalidTargetDisplays, ref bShotDoesntContainTargetTrim);
                }
                if (sFrameMessage != null)
                {
                    AddError(sFrameMessage, sOutput);
                }
            }
            if (bShotDoesntContainTargetTrim)
            { 
                // The target-trim warning is written whenever the shot or its frames carry L2 or
                // L8 blocks without a trim for target 1, with or without Frame elements.
                AddWarning(string.Format(Strings.ShotDoesNotContainTagrgetTrim, shot.uniqueID, shot.recordIn, shot.recordIn + shot.recordDuration - 1), sOutput);
            }

            shot.error = bError;
            return shot;
        }

        /// <summary>
        /// Video parsing for the Version402 family: Track fields and EditRate, ColorEncoding and
        /// Level6, then the plugin's DVGlobalData displays, track-level Level11 and Level254, then
        /// every Shot. Afterwards it writes the consecutive-value warnings, Level5 letterbox
        /// findings and invalid target display warnings. Missing-trim warnings, PASS/FAIL lines,
        /// the shot count, the frame range and per-TID trim counts follow.
        /// </summary>
        private bool ParseVideo402(XmlElement parent, Dictionary<OutputType, List<string>> sOutput, List<Level1Settings> l1ImageCharacters,
            List<Level2Settings> l2Trims, List<Level8Settings> l8SettingsList)
        {
            XmlNodeList xVideoNodeList = parent.SelectNodes("Video");
            bool bError = false;
            if (xVideoNodeList != null && xVideoNodeList.Count > 0)
            {
                XmlNodeList xTrackNodeList = xVideoNodeList[0].SelectNodes("Track");
                if (xTrackNodeList != null && xTrackNodeList.Count > 0)
                {
                    // TrackName and UniqueID only need to exist, and UniqueID is checked only when
                    // TrackName was found.
                    XmlNodeList xTrackNameNodeList = xTrackNodeList[0].SelectNodes("TrackName");
                    if (xTrackNameNodeList == null || xTrackNameNodeList.Count == 0)
                    {
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.TrackName, XMLConstants.Track), sOutput);
                        bError = true;
                    }

                    if (!bError)
                    {
                        XmlNodeList xUniqueIDNodeList = xTrackNodeList[0].SelectNodes("UniqueID");
                        if (xUniqueIDNodeList == null || xUniqueIDNodeList.Count == 0)
                        {
                            AddError(string.Format(Strings.UnableToFind, XMLConstants.UniqueID, XMLConstants.Track), sOutput);
                            bError = true;
                        }
                    }

                    XmlNodeList xEditRate = xTrackNodeList[0].SelectNodes("EditRate");
                    if (xEditRate == null || xEditRate.Count == 0)
                    {
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.EditRate, XMLConstants.Track), sOutput);
                        bError = true;
                    }
                    else
                    {
                        // EditRate holds two numbers, both above zero: "24000 1001" gives 23.976
                        // and "25 1" gives 25.
                        string[] values = Common.CleanUpString(xEditRate[0].FirstChild.Value).Split(separator, StringSplitOptions.RemoveEmptyEntries);
                        if (values != null && values.Length == 2)
                        {
                            double[] data = new double[2];
                            for (int i = 0; i < values.Length && !bError; ++i)
                            {
                                double dbl = 0;
                                if (!double.TryParse(values[i], out dbl))
                                {
                                    AddError(Strings.EditRateNotNumeric, sOutput);
                                    bError = true;
                                }
                                else
                                {
                                    data[i] = dbl;
                                }
                            }
                            if (!bError)
                            {
                                if (data[0] <= 0 || data[1] <= 0)
                                {
                                    AddError(Strings.EditRateCannotBeNegative, sOutput);
                                    bError = true;
                                }
                            }
                            if (!bError)
                            {
                                dblFrameRate = data[0] / data[1];
                                AddInfo(string.Format(Strings.FrameRate, dblFrameRate.ToString("#.000")), sOutput);
                            }
                        }
                        else
                        {
                            AddError(string.Format(Strings.UnableToFind, XMLConstants.EditRate, XMLConstants.Track), sOutput);
                            bError = true;
                        }
                    }
                    // ColorEncoding and Level6 always run here, whatever the checks above found.
                    bError = ParseColorEncoding(xTrackNodeList[0] as XmlElement, sOutput);

                    bError = ParseLevel6(xTrackNodeList[0] as XmlElement, sOutput);

                    Dictionary<string, TargetDisplayInfo> targetIDPeakLuminance = new Dictionary<string, TargetDisplayInfo>();
                    // ParseDisplay fills master from the MasteringDisplay, and every shot later
                    // receives it for the Level9 comparison. It stays empty when there is no
                    // MasteringDisplay.
                    MasteringDisplay master = new MasteringDisplay();
                    XmlNodeList xPluginNode = xTrackNodeList[0].SelectNodes(XMLConstants.PluginNode);
                    // A missing plugin node or DVGlobalData ends track parsing at once, so no
                    // shots are checked and no summary lines are written.
                    if (xPluginNode == null || xPluginNode.Count == 0)
                    {
                        bError = true;
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.PluginNode, XMLConstants.Track), sOutput);
                        return bError;
                    }
                    
                    // The method returns above when no PluginNode exists, and below when no
                    // DVGlobalData exists, so the [0] index is always present here.
                    XmlNodeList xDVGlobalData = xPluginNode[0].SelectNodes(XMLConstants.DVGlobalData);
                    if(xDVGlobalData == null || xDVGlobalData.Count == 0)
                    {
                        bError = true;
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.DVGlobalData, XMLConstants.PluginNode), sOutput);
                        return bError;
                    }

                    // The MasteringDisplay result gets its own PASS/FAIL line. A missing
                    // MasteringDisplay is an error with no such line.
                    XmlNodeList xMasteringDisplay = xDVGlobalData[0].SelectNodes(XMLConstants.MasteringDisplay);
                    if (xMasteringDisplay != null && xMasteringDisplay.Count > 0)
                    {
                        bool bNeedL10 = false;
                        bError = ParseDisplay(xMasteringDisplay[0] as XmlElement, sOutput, out bNeedL10, invalidTargetDisplays, master);
                        if (!bError)
                        {
                            AddInfo(string.Format(Strings.MasteringMonitorValidationTest, AddColourTagsForGMRaw("PASS")), sOutput);
                        }
                        else
                        {
                            AddInfo(string.Format(Strings.MasteringMonitorValidationTest, AddColourTagsForGMRaw("FAIL")), sOutput);
                        }
                    }
                    else
                    {
                        bError = true;
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.MasteringDisplay, XMLConstants.DVGlobalData), sOutput);
                    }

                    
                    // Each TargetDisplay is parsed into its own object and entered into
                    // targetIDPeakLuminance by ID, so a repeated ID keeps the last one. Each
                    // target that needs L10 counts toward a limit of four, so five such targets is
                    // an error.
                    XmlNodeList xTargetDisplay = xDVGlobalData[0].SelectNodes(XMLConstants.TargetDisplay);
                    int iCount = 0;
                    bool bIsTargetBadChromaticities = false;
                    if (xTargetDisplay != null && xTargetDisplay.Count > 0)
                    {                        
                        for (int i = 0; i < xTargetDisplay.Count; ++i)
                        {
                            MasteringDisplay tDisplay = new MasteringDisplay();
                            XmlElement node = xTargetDisplay[i] as XmlElement;
                            bool bNeedL10 = false;
                            bError = ParseDisplay(node, sOutput, out bNeedL10, invalidTargetDisplays, tDisplay);
                            if (bError)
                            {
                                bIsTargetBadChromaticities = true;
                            }
                            if (bNeedL10)
                            {
                                iCount++;
                            }
                            TargetDisplayInfo tInfo = new TargetDisplayInfo
                            {
                                applicationType = tDisplay.applicationType,
                                peakBrightness = tDisplay.peakBrightness
                            };
                            targetIDPeakLuminance[tDisplay.displayID] = tInfo;
                        }
                        if (iCount > 4)
                        {
                            bIsTargetBadChromaticities = true;
                            AddError(string.Format(Strings.InvalidL10Data, iCount.ToString()), sOutput);
                            bError = true;
                        }
                    }
                    // One PASS/FAIL line covers all target displays together; with no targets it
                    // is PASS.
                    if (!bIsTargetBadChromaticities)
                    {
                        AddInfo(string.Format(Strings.TargetMonitorValidationTest, AddColourTagsForGMRaw("PASS")), sOutput);
                    }
                    else
                    {
                        AddInfo(string.Format(Strings.TargetMonitorValidationTest, AddColourTagsForGMRaw("FAIL")), sOutput);
                    }

                    // A track-level Level11 under the plugin node is read only for Version500 and
                    // Version510.
                    if (sVersion == Common.Version500 || sVersion == Common.Version510)
                    {
                        XmlNodeList xLevel11 = xPluginNode[0].SelectNodes(XMLConstants.Level11);
                        if (xLevel11 != null && xLevel11.Count != 0)
                        {
                            bError = ParseLevel11(xLevel11[0] as XmlElement, sOutput);
                        }
                    }

                    // Level254 is optional; when present, ParseLevel254 checks its fields and
                    // CMVersion.
                    XmlNodeList xLevel254 = xPluginNode[0].SelectNodes(XMLConstants.Level254);
                    if (xLevel254 != null && xLevel254.Count != 0)
                    {
                        bError = ParseLevel254(xLevel254[0] as XmlElement, sOutput);
                    }

                    XmlNodeList xShot = xTrackNodeList[0].SelectNodes(XMLConstants.Shot);
                    int iOverlapCount = 0;
                    int iGapsCount = 0;
                    int iNegativeShotCount = 0;
                    if (xShot != null && xShot.Count > 0)
                    {
                        Shot prevShot = null;
                        for (int i = 0; i < xShot.Count; ++i)
                        {
                            XmlElement node = xShot[i] as XmlElement;
                            // Every shot gets the same target map, master, invalid display list
                            // and settings lists, so runs and validity tracking continue across
                            // shots.
                            Shot shot = ParseShot402(node, sOutput, prevShot, targetIDPeakLuminance, master, invalidTargetDisplays, l1ImageCharacters, l2Trims, l8SettingsList);

                            // The frame range uses the first shot's In and the last shot's end. A
                            // first In of 0 and a last shot with In 1000 and Duration 200 give 0
                            // to 1199.
                            if (i == 0)
                            {
                                iFirstFrame = shot.recordIn;
                            }
                            iLastFrame = shot.recordIn + shot.recordDuration - 1;
                            bError = shot.error;
                            prevShot = shot;
                            if (shot.overlap)
                            {
                                iOverlapCount++;
                            }
                            if (shot.gap)
                            {
                                iGapsCount++;
                            }
                            if (shot.negative)
                            {
                                iNegativeShotCount++;
                            }

                            // The last shot's end, In plus Duration, is the total length compared
                            // with the property files: In 1000 and Duration 200 give 1200.
                            if (i == xShot.Count - 1)
                            {
                                if (this.MXFProperties != null && !this.MXFProperties.
                                        CompareDuration(shot.recordIn + shot.recordDuration))
                                {
                                    AddWarningPropertiesFile(Strings.DurationDoesNotMatch, sOutput);
                                }
                                if (this.CPLProperties != null && !this.CPLProperties.
                                        CompareEssenceLength(shot.recordIn + shot.recordDuration))                                
                                {
                                    AddWarningPropertiesFile(Strings.DurationDoesNotMatchCPL, sOutput);
                                }
                            }                               
                        }

                        // Runs longer than identicalLValuesLimit give warnings. Level1 and Level8
                        // use consecutiveCount, while Level2 uses maxConsecutiveCount.
                        for (int l1Index = 0; l1Index < l1ImageCharacters.Count; ++l1Index)
                        {
                            Level1Settings l1Setting = l1ImageCharacters[l1Index];
                            if (l1Setting.consecutiveCount > identicalLValuesLimit)
                            {
                                AddWarning(string.Format(Strings.Exceeded15IdenticalL1Values, l1Setting.consecutiveCount), sOutput);
                            }
                        }

                        for (int l2Index = 0; l2Index < l2Trims.Count; ++l2Index)
                        {
                            Level2Settings l2Setting = l2Trims[l2Index];
                            if (l2Setting.maxConsecutiveCount > identicalLValuesLimit)
                            {
                                    AddWarning(string.Format(Strings.Exceeded15IdenticalL2Values, l2Setting.maxConsecutiveCount)  , sOutput);
                            }
                        }

                        for (int l8Settings = 0; l8Settings < l8SettingsList.Count; ++l8Settings)
                        {
                            Level8Settings l8Setting = l8SettingsList[l8Settings];
                            if (l8Setting.consecutiveCount > identicalLValuesLimit)
                            {
                                AddWarning(string.Format(Strings.Exceeded15IdenticalL8Values, l8Setting.consecutiveCount), sOutput);
                            }
                        }
                    }
                    else
                    {
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.Shot, XMLConstants.Track), sOutput);
                    }

                    // These PASS/FAIL lines come from the per-shot flags, and each flagged shot
                    // counts once, however large its mismatch.
                    if (iOverlapCount > 0)
                    {
                        AddInfo(string.Format(Strings.OverlappingShotsValidationTest, AddColourTagsForGMRaw("FAIL")), sOutput);
                    }
                    else
                    {
                        AddInfo(string.Format(Strings.OverlappingShotsValidationTest, AddColourTagsForGMRaw("PASS")), sOutput);
                    }
                    if (iGapsCount > 0)
                    {
                        AddInfo(string.Format(Strings.GapBetweenShotsValidationTest, AddColourTagsForGMRaw("FAIL")), sOutput);
                    }
                    else
                    {
                        AddInfo(string.Format(Strings.GapBetweenShotsValidationTest, AddColourTagsForGMRaw("PASS")), sOutput);
                    }
                    if (iNegativeShotCount > 0)
                    {
                        AddInfo(string.Format(Strings.NegativeShotsDurationValidationTest, AddColourTagsForGMRaw("FAIL")), sOutput);
                    }
                    else
                    {
                        AddInfo(string.Format(Strings.NegativeShotsDurationValidationTest, AddColourTagsForGMRaw("PASS")), sOutput);
                    }

                    // A Level5 pair found in more than half the shots gives a letterbox warning: 6
                    // of 10 shots warns, 5 of 10 does not. Which warning depends on whether the
                    // pair's second value equals the image ratio. Every pair whose first value
                    // differs from the canvas ratio is an error, whatever its count.
                    if (xShot.Count > 0)
                    {
                        // only if 50% or more of shots then aspect ratio is more than canvas ratio should it be considered letterbox
                        foreach (var key in this.perShotLevel5)
                        {
                            if ((double)key.Value / (double)xShot.Count > 0.5)
                            {
                                if (Maths.CompareDoubles(key.Key.Item2, this.dblImageAR, 3))
                                {
                                    AddWarning(Strings.L5AspectRatioSame, sOutput);
                                }
                                else
                                {
                                    AddWarning(Strings.L5AspectRatioMoreThan, sOutput);
                                }
                            }
                            if (!Maths.CompareDoubles(key.Key.Item1, this.dblCanvasAR, 3))
                            {
                                AddError(string.Format(Strings.L5AspectRatioDifferent, key.Key.Item1, this.dblCanvasAR), sOutput);
                            }
                        }
                    }
                    // Only INVALID displays used by some Level2 block are warned about.
                    if (this.invalidTargetDisplays != null)
                    {
                        foreach(TargetDisplayValidity value in this.invalidTargetDisplays)
                        {
                            if(!value.Valid)
                            {
                                AddWarning(string.Format(Strings.TargetDisplayInvalidChromaticities, value.targetDisplay.index, 
                                    value.targetDisplay.minimum, value.targetDisplay.maximum, value.minBrightness, value.peakBrightness), sOutput);
                            }
                        }
                    }
                    // The totals cover the whole run; in 5.0 and 5.1 an ALL block adds three.
                    if(iTotalL2Trims == 0)
                    {
                        AddWarning(Strings.NoL2Trims, sOutput);
                    }
                    if(iTotalL8Trims == 0)
                    {
                        AddWarning(Strings.NoL8Trims, sOutput);
                    }

                    int ishotCount = 0;
                    if (xShot != null)
                    {
                        ishotCount = xShot.Count;
                    }
                    if(bPerFrameDataOutOfRange)
                    {
                        AddInfo(string.Format(Strings.PerFrameDataOutOfRangeValidationTest, AddColourTagsForGMRaw("FAIL")), sOutput);
                    }
                    else
                    {
                        AddInfo(string.Format(Strings.PerFrameDataOutOfRangeValidationTest, AddColourTagsForGMRaw("PASS")), sOutput);
                    }
                    AddInfo(string.Format(Strings.NumberShot, ishotCount.ToString()), sOutput);
                    AddInfo(string.Format(Strings.FrameRange, iFirstFrame, iLastFrame), sOutput);
                    StringBuilder sbTIDCount = new StringBuilder(Strings.L2TrimCount);

                    // Counts are written sorted by TID as "(TID, count)" pairs, for example "(1,
                    // 120) (2, 118) ". The line is skipped when no trim was counted.
                    foreach (var pair in L2TrimCount.OrderBy(pair => pair.Key).ToDictionary(pair => pair.Key, pair => pair.Value))
                    {
                        sbTIDCount.Append("(" + pair.Key + ", " + pair.Value + ") ");
                    }
                    if(L2TrimCount.Count > 0)
                    {
                        AddInfo(sbTIDCount.ToString(), sOutput);
                    }


                    StringBuilder sbTIDCountL8 = new StringBuilder(Strings.L8TrimCount);
                    foreach (var pair in L8TrimCount.OrderBy(pair => pair.Key).ToDictionary(pair => pair.Key, pair => pair.Value))
                    {
                        sbTIDCountL8.Append("(" + pair.Key + ", " + pair.Value + ") ");
                    }
                    if (L8TrimCount.Count > 0)
                    {
                        AddInfo(sbTIDCountL8.ToString(), sOutput);
                    }
                }
                else
                {
                    AddError(string.Format(Strings.UnableToFind, XMLConstants.Track, XMLConstants.Video), sOutput);
                    bError = true;
                }
            }
            else
            {
                AddError(string.Format(Strings.UnableToFind, XMLConstants.Video, XMLConstants.Output), sOutput);
                bError = true;
            }
            return bError;
        }

        /// <summary>
        /// Checks the track's ColorEncoding. Red, green, blue and white point pairs are read in a
        /// chain that stops at the first failure. FindPrimaryAndWhitePoint then decides bError for
        /// the chromaticities and fills whitePoint. Brightness, Encoding, ColorSpace and
        /// SignalRange follow, plus BitDepth and ChromaFormat for Version205, and an info line with
        /// PASS or FAIL closes the check.
        /// </summary>
        private bool ParseColorEncoding(XmlElement parent, Dictionary<OutputType, List<string>> sOutput)
        {
            bool bError = false;            
            List<double> chromaticities = new List<double>(); // used to get primaries and white point values

            // ColorEncoding is required on the track, and everything below reads its first
            // occurrence.
            XmlNodeList xColorEncodingList = parent.SelectNodes(XMLConstants.ColorEncoding);
            if (xColorEncodingList != null && xColorEncodingList.Count > 0)
            {
                XmlNodeList xPrimaries = xColorEncodingList[0].SelectNodes(XMLConstants.Primaries);
                double dblMinimumBrightness = 0;
                double dblMaximumBrightness = 0;

                if (xPrimaries != null && xPrimaries.Count > 0)
                {
                    XmlNodeList xRedList = xPrimaries[0].SelectNodes(XMLConstants.Red);
                    if (xRedList == null || xRedList.Count == 0)
                    {
                        AddError(Strings.InvalidChromacity, sOutput);
                        bError = true;
                    }
                    else
                    {
                        List<double> values = null;
                        bError = CheckDoubleValues(xRedList[0] as XmlElement, sOutput, 2, out values);
                        if (!bError)
                        {
                            chromaticities.AddRange(values);
                        }
                    }
                    if (!bError)
                    {
                        XmlNodeList xGreenList = xPrimaries[0].SelectNodes(XMLConstants.Green);
                        if (xGreenList == null || xGreenList.Count == 0)
                        {
                            AddError(Strings.InvalidChromacity, sOutput);
                            bError = true;
                        }
                        else
                        {
                            List<double> values = null;
                            bError = CheckDoubleValues(xGreenList[0] as XmlElement, sOutput, 2, out values);
                            if (!bError)
                            {
                                chromaticities.AddRange(values);
                            }
                        }
                    }
                    if (!bError)
                    {
                        XmlNodeList xBlueList = xPrimaries[0].SelectNodes(XMLConstants.Blue);
                        if (xBlueList == null || xBlueList.Count == 0)
                        {
                            AddError(Strings.InvalidChromacity, sOutput);
                            bError = true;
                        }
                        else
                        {
                            List<double> values = null;
                            bError = CheckDoubleValues(xBlueList[0] as XmlElement, sOutput, 2, out values);
                            if (!bError)
                            {
                                chromaticities.AddRange(values);
                            }
                        }
                    }
                }
                else
                {
                    AddError(Strings.InvalidChromacity, sOutput);
                    bError = true;
                }

                if (!bError)
                {
                    XmlNodeList xWhitePoint = xColorEncodingList[0].SelectNodes(XMLConstants.WhitePoint);
                    if (xWhitePoint == null || xWhitePoint.Count == 0)
                    {
                        AddError(Strings.InvalidChromacity, sOutput);
                        bError = true;
                    }
                    else
                    {
                        List<double> values = null;
                        bError = CheckDoubleValues(xWhitePoint[0] as XmlElement, sOutput, 2, out values);
                        if (!bError)
                        {
                            chromaticities.AddRange(values);
                        }
                    }
                }
                string whitePoint = null;
                if (!bError)
                {
                    // Here a true result from FindPrimaryAndWhitePoint, the out-of-limits case,
                    // fails the encoding, whereas ParseDisplay only warns on it.
                    bError = ColorSpace.FindPrimaryAndWhitePoint(chromaticities, ref whitePoint);
                }

                // MinimumBrightness is optional. PeakBrightness is examined only when a
                // MinimumBrightness node exists and no error has been found so far, so a peak
                // without a minimum is not checked.
                XmlNodeList xMinimumBrightness = xColorEncodingList[0].SelectNodes(XMLConstants.MinimumBrightness);
                if (xMinimumBrightness != null && xMinimumBrightness.Count > 0)
                {

                    bool bRet = GetDoubleValue(xMinimumBrightness[0] as XmlElement, out dblMinimumBrightness);
                    if (!bRet)
                    {
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.MinimumBrightness, XMLConstants.ColorEncoding), sOutput);
                        bError = true;
                    }
                    else
                    {
                        if (dblMinimumBrightness < 0)
                        {
                            AddError(string.Format(Strings.CannotBeNegative, XMLConstants.MinimumBrightness, XMLConstants.ColorEncoding), sOutput);
                            bError = true;
                        }
                    }
                    if (!bError)
                    {
                        XmlNodeList xPeakBrightness = xColorEncodingList[0].SelectNodes(XMLConstants.PeakBrightness);
                        if (xPeakBrightness != null && xPeakBrightness.Count > 0)
                        {
                            bRet = GetDoubleValue(xPeakBrightness[0] as XmlElement, out dblMaximumBrightness);
                            if (!bRet)
                            {
                                AddError(string.Format(Strings.UnableToFind, XMLConstants.PeakBrightness,
                                         XMLConstants.ColorEncoding), sOutput);
                                bError = true;
                            }
                            else
                            {
                                if (dblMaximumBrightness < 0)
                                {
                                    AddError(string.Format(Strings.CannotBeNegative, XMLConstants.PeakBrightness, XMLConstants.ColorEncoding), sOutput);
                                    bError = true;
                                }
                                else if (dblMaximumBrightness < dblMinimumBrightness)
                                {
                                    AddError(string.Format(Strings.PeakBrightnessCannotBeLessThanMinBrightness, XMLConstants.PeakBrightness), sOutput);
                                    bError = true;
                                }
                            }
                        }
                    }
                }

                string sEncoding = null;
                
                // Encoding is optional. ColorSpace.checkChromaticities compares it with the
                // gathered chromaticities: NOT_FOUND means an unknown encoding, and INVALID lists
                // the encoding's options from ColorSpace.encoding, joined by commas.
                XmlNodeList xEncoding = xColorEncodingList[0].SelectNodes(XMLConstants.Encoding);
                if (xEncoding != null && xEncoding.Count > 0)
                {
                    sEncoding = xEncoding[0].FirstChild.Value;
                    ColorSpace.CheckEncodeResult encodeCheckResult = ColorSpace.checkChromaticities(sEncoding, chromaticities);
                    if (encodeCheckResult == ColorSpace.CheckEncodeResult.NOT_FOUND)
                    {
                        AddError(string.Format(Strings.InvalidEncodingForColorEncoding, sEncoding), sOutput);
                        bError = true;
                    }
                    else if (encodeCheckResult == ColorSpace.CheckEncodeResult.INVALID)
                    {
                        string sEncodingOption = null;
                        List<string> list = ColorSpace.encoding[sEncoding];
                        if (list != null)
                        {
                            foreach (string encodingVal in list)
                            {
                                if (sEncodingOption != null)
                                {
                                    sEncodingOption += ", ";
                                }
                                sEncodingOption += encodingVal;
                            }
                        }
                        AddError(string.Format(Strings.EncodingNotMatchChromaticies, sEncoding, sEncodingOption), sOutput);
                        bError = true;
                    }
                }

                string sColorSpace = null;
                XmlNodeList xColorSpace = xColorEncodingList[0].SelectNodes(XMLConstants.ColorSpace);
                if (xColorSpace != null && xColorSpace.Count > 0)
                {
                    sColorSpace = xColorSpace[0].FirstChild.Value;
                    string sColorSpaceValue = null; 
                    // The list depends on the version and is matched by substring, as elsewhere;
                    // the Version205 list also accepts the 601 names.
                    if(sVersion == Common.Version205)
                    {
                        sColorSpaceValue = availableColorSpaces205.Where(x => x.Contains(sColorSpace)).FirstOrDefault();
                    }
                    else if (sVersion == Common.Version402 || sVersion == Common.Version500 || sVersion == Common.Version510)
                    {
                        sColorSpaceValue = availableColorSpaces402.Where(x => x.Contains(sColorSpace)).FirstOrDefault();
                    }
                    if(sColorSpaceValue == null)
                    {
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.ColorSpace, XMLConstants.ColorEncoding), sOutput);
                        bError = true;
                    }
                }

                string sSignalRange = null;
                XmlNodeList xSignalRange = xColorEncodingList[0].SelectNodes(XMLConstants.SignalRange);
                if (xSignalRange != null && xSignalRange.Count > 0)
                {
                    sSignalRange = xSignalRange[0].FirstChild.Value;

                    string sSignalRangeValue = null;
                    if (sVersion == Common.Version205)
                    {
                        sSignalRangeValue = availableSignalRanges205.Where(x => x.Contains(sSignalRange)).FirstOrDefault();
                    }
                    else if (sVersion == Common.Version402 || sVersion == Common.Version500 || sVersion == Common.Version510)
                    {
                        sSignalRangeValue = availableSignalRanges402.Where(x => x.Contains(sSignalRange)).FirstOrDefault();
                    }
                    if (sSignalRangeValue == null)
                    {
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.SignalRange, XMLConstants.ColorEncoding), sOutput);
                        bError = true;
                    }
                }

                // Version205 adds optional BitDepth checks, requiring a value above zero, and
                // ChromaFormat checks, and writes the ColorEncoding info line. The other versions
                // write ColorEncoding402, which shows the encoding instead.
                if (sVersion == Common.Version205)
                {
                    XmlNodeList xBitDepth = xColorEncodingList[0].SelectNodes(XMLConstants.BitDepth);
                    int iBitDepth = 0;

                    if (xBitDepth != null && xBitDepth.Count > 0)
                    {
                        bool bRet = GetIntValue(xBitDepth[0] as XmlElement, out iBitDepth);
                        if (!bRet)
                        {
                            AddError(string.Format(Strings.UnableToFind, XMLConstants.BitDepth, XMLConstants.ColorEncoding), sOutput);
                            bError = true;
                        }
                        else
                        {
                            if (iBitDepth <= 0)
                            {
                                AddError(Strings.UnknowBitDepth, sOutput);
                                bError = true;
                            }
                        }
                    }

                    XmlNodeList xChromaFormat = xColorEncodingList[0].SelectNodes(XMLConstants.ChromaFormat);
                    string sChromaFormat = null;

                    if (xChromaFormat != null && xChromaFormat.Count > 0)
                    {
                        sChromaFormat = xChromaFormat[0].FirstChild.Value;
                        if (availableChromaFormats.Where(x => x.Contains(sChromaFormat)).FirstOrDefault() == null)
                        {
                            AddError(Strings.UnknownChromaFormat, sOutput);
                            bError = true;
                        }
                    }

                    AddInfo(string.Format(Strings.ColorEncoding,
                        iBitDepth, sChromaFormat, dblMinimumBrightness, dblMaximumBrightness, sColorSpace, sSignalRange, whitePoint), sOutput);

                    if (!bError)
                    {
                        AddInfo(string.Format(Strings.ColorEncodingValidationResult, AddColourTagsForGMRaw("PASS")), sOutput);
                    }
                    else
                    {
                        AddInfo(string.Format(Strings.ColorEncodingValidationResult, AddColourTagsForGMRaw("FAIL")), sOutput);
                    }
                }
                else
                {
                    AddInfo(string.Format(Strings.ColorEncoding402, sEncoding, dblMinimumBrightness, dblMaximumBrightness, sColorSpace, sSignalRange, whitePoint), sOutput);

                    if (!bError)
                    {
                        AddInfo(string.Format(Strings.ColorEncodingValidationTest, AddColourTagsForGMRaw("PASS")), sOutput);
                    }
                    else
                    {
                        AddInfo(string.Format(Strings.ColorEncodingValidationTest, AddColourTagsForGMRaw("FAIL")), sOutput);
                    }
                }
            }
            else
            {
                AddError(string.Format(Strings.UnableToFind, XMLConstants.ColorEncoding, XMLConstants.Track), sOutput);
                bError = true;
            }
            return bError;
        }

        /// <summary>
        /// Level6 is optional, and so are MaxFALL and MaxCLL; each must be numeric and not
        /// negative. The info line is written whenever Level6 exists, with 0 for a missing or
        /// failed value: MaxFALL 400 and MaxCLL 1000 give "Level6 (MaxFALL - MaxCLL): 400 - 1000".
        /// </summary>
        private bool ParseLevel6(XmlElement parent, Dictionary<OutputType, List<string>> sOutput)
        {
            bool bError = false;
            XmlNodeList xLevel6NodeList = parent.SelectNodes(XMLConstants.Level6);
            if (xLevel6NodeList != null && xLevel6NodeList.Count > 0)
            {
                double dblMaxFall = 0;
                double dblMaxCLL = 0;
                XmlNodeList xMaxFallNodeList = xLevel6NodeList[0].SelectNodes(XMLConstants.MaxFALL);
                if (xMaxFallNodeList != null && xMaxFallNodeList.Count > 0)
                {
                    bool bRet = GetDoubleValue(xMaxFallNodeList[0] as XmlElement, out dblMaxFall);
                    if (!bRet)
                    {
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.MaxFALL, XMLConstants.Level6), sOutput);
                        bError = true;
                    }
                    else
                    {
                        if (dblMaxFall < 0)
                        {
                            AddError(Strings.MaxFallCannotBeNegative, sOutput);
                            bError = true;
                        }
                    }
                }

                XmlNodeList xMaxCLLNodeList = xLevel6NodeList[0].SelectNodes(XMLConstants.MaxCLL);
                if (xMaxCLLNodeList != null && xMaxCLLNodeList.Count > 0)
                {
                    bool bRet = GetDoubleValue(xMaxCLLNodeList[0] as XmlElement, out dblMaxCLL);
                    if (!bRet)
                    {
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.MaxCLL, XMLConstants.Level6), sOutput);
                        bError = true;
                    }
                    else
                    {
                        if (dblMaxCLL < 0)
                        {
                            AddError(Strings.MaxCLICannotBeNegative, sOutput);
                            bError = true;
                        }
                    }
                }

                AddInfo("Level6 (MaxFALL - MaxCLL): " + dblMaxFall + " - " + dblMaxCLL, sOutput);
            }
            return bError;
        }


        /// <summary>
        /// Video parsing for Version205. Track UniqueID, Rate, ColorEncoding and Level6 run in a
        /// chain that stops at the first failure. Then come the plugin's algorithm versions and
        /// display characteristics, then every Shot. The same end-of-video reports as ParseVideo402
        /// follow, without the Level8 ones.
        /// </summary>
        private bool ParseVideo205(XmlElement parent, Dictionary<OutputType, List<string>> sOutput, List<string> sourceIDs)
        {
            XmlNodeList xVideoNodeList = parent.SelectNodes("Video");
            List<Level1Settings> l1ImageCharacters = new List<Level1Settings>();
            List<Level2Settings> l2Trims = new List<Level2Settings>();
            Dictionary<string, TargetDisplayInfo> targetIDPeakLuminance = new Dictionary<string, TargetDisplayInfo>();
            bool bError = false;

            if (xVideoNodeList != null && xVideoNodeList.Count > 0)
            {
                XmlNodeList xTrackNodeList = xVideoNodeList[0].SelectNodes("Track");
                if (xTrackNodeList != null && xTrackNodeList.Count > 0)
                {
                    XmlNodeList xUniqueIDNodeList = xTrackNodeList[0].SelectNodes("UniqueID");
                    if (xUniqueIDNodeList == null || xUniqueIDNodeList.Count == 0)
                    {
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.UniqueID, XMLConstants.Track), sOutput);
                        bError = true;
                    }

                    if (!bError)
                    {
                        // Rate needs n and d children, integers above zero: n 24000 and d 1001
                        // give 23.976.
                        XmlNodeList xRate = xTrackNodeList[0].SelectNodes("Rate");
                        if (xRate != null && xRate.Count > 0)
                        {
                            XmlNodeList xRateN = xRate[0].SelectNodes("n");
                            if (xRateN == null || xRateN.Count == 0)
                            {
                                AddError(string.Format(Strings.UnableToFind, "n", XMLConstants.Rate), sOutput);
                                bError = true;
                            }

                            XmlNodeList xRateR = xRate[0].SelectNodes("d");
                            if (xRateR == null || xRateR.Count == 0)
                            {
                                AddError(string.Format(Strings.UnableToFind, "d", XMLConstants.Rate), sOutput);
                                bError = true;
                            }

                            if (!bError)
                            {
                                bool bRet = GetIntValue(xRateN[0] as XmlElement, out iEditRateN) &&
                                    GetIntValue(xRateR[0] as XmlElement, out iEditRateD);
                                if (!bRet)
                                {
                                    AddError(Strings.EditRateNotNumeric, sOutput);
                                    bError = true;
                                }
                                else
                                {
                                    if (iEditRateN <= 0 || iEditRateD <= 0)
                                    {
                                        AddError(Strings.EditRateCannotBeNegative, sOutput);
                                        bError = true;
                                    }
                                }

                                if (!bError)
                                {
                                    dblFrameRate = (double)iEditRateN / (double)iEditRateD;
                                    AddInfo(string.Format(Strings.FrameRate, dblFrameRate.ToString("#.000")), sOutput);
                                }
                            }
                        }
                        else
                        {
                            AddError(string.Format(Strings.CannotFindNode, XMLConstants.Rate), sOutput);
                            bError = true;
                        }
                    }

                    if (!bError)
                    {
                        bError = ParseColorEncoding(xTrackNodeList[0] as XmlElement, sOutput);
                    }

                    if (!bError)
                    {
                        bError = ParseLevel6(xTrackNodeList[0] as XmlElement, sOutput);
                    }

                    XmlNodeList xPluginNode = xTrackNodeList[0].SelectNodes(XMLConstants.PluginNode);
                    if (xPluginNode != null && xPluginNode.Count > 0)
                    {
                        XmlNodeList xDolbyEDR = xPluginNode[0].SelectNodes(XMLConstants.DolbyEDR);
                        if (xDolbyEDR != null && xDolbyEDR.Count > 0)
                        {
                            // AlgorithmVersions is optional. When present it must be two
                            // non-negative ints, and a pair missing from algorithmVersions sets
                            // the error flag and adds a warning.
                            XmlNodeList xAlgorithmVersion = xDolbyEDR[0].SelectNodes(XMLConstants.AlgorithmVersions);
                            if (xAlgorithmVersion != null && xAlgorithmVersion.Count > 0)
                            {
                                string sAlgorithmVersions = Common.CleanUpString(xAlgorithmVersion[0].FirstChild.Value);
                                if (sAlgorithmVersions != null)
                                {
                                    string[] values = sAlgorithmVersions.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                                    if (values != null && values.Length == 2)
                                    {
                                        if (!int.TryParse(values[0], out iAlgorithmVersions1))
                                        {
                                            AddError(Strings.AlgorithmVersionsInvalid, sOutput);
                                            bError = true;
                                        }
                                        else
                                        {
                                            if (iAlgorithmVersions1 < 0)
                                            {
                                                AddError(Strings.AlgorithmVersionsCannotBeNegative, sOutput);
                                                bError = true;
                                            }
                                        }

                                        if (!int.TryParse(values[1], out iAlgorithmVersions2))
                                        {
                                            AddError(Strings.AlgorithmVersionsInvalid, sOutput);
                                            bError = true;
                                        }
                                        else
                                        {
                                            if (iAlgorithmVersions2 < 0)
                                            {
                                                AddError(Strings.AlgorithmVersionsCannotBeNegative, sOutput);
                                                bError = true;
                                            }
                                        }
                                        if (!bError)
                                        {
                                            AddTrace(string.Format(Strings.AlgorithmVeresion, sAlgorithmVersions), sOutput);
                                            bError = CheckAlgorithmVersion(iAlgorithmVersions1, iAlgorithmVersions2, sOutput);
                                            if (bError)
                                            {
                                                AddWarning(string.Format(Strings.UnknownAlgoirhtmVersions, sAlgorithmVersions), sOutput);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        AddError(Strings.AlgorithmVersionsInvalid, sOutput);
                                        bError = true;
                                    }
                                }
                                else
                                {
                                    AddError(Strings.AlgorithmVersionsInvalid, sOutput);
                                    bError = true;
                                }
                            }

                            // MasteringDisplay is parsed here without a master object, so nothing
                            // from it is kept for later. Target displays update
                            // targetIDPeakLuminance in place, adding an entry the first time an ID
                            // is seen.
                            XmlNodeList xCharacteristics = xDolbyEDR[0].SelectNodes(XMLConstants.Characteristics);
                            if (xCharacteristics != null && xCharacteristics.Count > 0)
                            {
                                XmlNodeList xMasteringDisplay = xCharacteristics[0].SelectNodes(XMLConstants.MasteringDisplay);
                                if (xMasteringDisplay != null && xMasteringDisplay.Count > 0)
                                {
                                    bool bNeedL10 = false;
                                    bError = ParseDisplay(xMasteringDisplay[0] as XmlElement, sOutput, out bNeedL10, invalidTargetDisplays);
                                    if (!bError)
                                    {
                                        AddInfo(string.Format(Strings.MasteringMonitorValidationTest, AddColourTagsForGMRaw("PASS")), sOutput);
                                    }
                                    else
                                    {
                                        AddInfo(string.Format(Strings.MasteringMonitorValidationTest, AddColourTagsForGMRaw("FAIL")), sOutput);
                                        
                                    }
                                }

                                // The target PASS/FAIL line is written even with no TargetDisplay
                                // elements, and then shows PASS.
                                XmlNodeList xTargetDisplay = xCharacteristics[0].SelectNodes(XMLConstants.TargetDisplay);
                                bool bIsTargetBadChromaticities = false;
                                if (xTargetDisplay != null && xTargetDisplay.Count > 0)
                                {                                    
                                    for (int i = 0; i < xTargetDisplay.Count; ++i)
                                    {
                                        MasteringDisplay tDisplay = new MasteringDisplay();
                                        XmlElement node = xTargetDisplay[i] as XmlElement;
                                        bool bNeedL10 = false;
                                        bError = ParseDisplay(node, sOutput, out bNeedL10, invalidTargetDisplays, tDisplay);
                                        if (bError)
                                        {
                                            bIsTargetBadChromaticities = true;
                                        }
                                        if (!targetIDPeakLuminance.ContainsKey(tDisplay.displayID))
                                        {
                                            targetIDPeakLuminance[tDisplay.displayID] = new TargetDisplayInfo();
                                        }
                                        targetIDPeakLuminance[tDisplay.displayID].peakBrightness = tDisplay.peakBrightness;
                                        targetIDPeakLuminance[tDisplay.displayID].applicationType = tDisplay.applicationType;
                                    }
                                }
                                if (!bIsTargetBadChromaticities)
                                {
                                    AddInfo(string.Format(Strings.TargetMonitorValidationTest, AddColourTagsForGMRaw("PASS")), sOutput);
                                }
                                else
                                {
                                    AddInfo(string.Format(Strings.TargetMonitorValidationTest, AddColourTagsForGMRaw("FAIL")), sOutput);
                                }
                            }
                        }
                    }

                    XmlNodeList xShot = xTrackNodeList[0].SelectNodes("Shot");
                    int totalLevel2Count = 0;
                    int iOverlapCount = 0;
                    int iGapsCount = 0;
                    int iNegativeShotCount = 0;
                    if (xShot != null && xShot.Count > 0)
                    {
                        Shot prevShot = null;
                        for (int xShotIndex = 0; xShotIndex < xShot.Count; ++xShotIndex)
                        {
                            XmlElement node = xShot[xShotIndex] as XmlElement;
                            // totalLevel2Count is passed by reference and gathers the Level2
                            // blocks from all shots and frames for the NoL2TrimsFound warning.
                            Shot shot = ParseShot205(node, sOutput, prevShot, sourceIDs, targetIDPeakLuminance, l1ImageCharacters, l2Trims, invalidTargetDisplays, ref totalLevel2Count);

                            if (xShotIndex == 0)
                            {
                                iFirstFrame = shot.recordIn;
                            }
                            iLastFrame = shot.recordIn + shot.recordDuration - 1;
                            bError = shot.error;
                            prevShot = shot;
                            if (shot.overlap)
                            {
                                iOverlapCount++;
                            }
                            if (shot.gap)
                            {
                                iGapsCount++;
                            }
                            if (shot.negative)
                            {
                                iNegativeShotCount++;
                            }
                            if (xShotIndex == xShot.Count - 1)
                            {
                                if (this.MXFProperties != null && !this.MXFProperties.
                                        CompareDuration(shot.recordIn + shot.recordDuration))
                                {
                                    AddWarningPropertiesFile(Strings.DurationDoesNotMatch, sOutput);
                                }
                                if (this.CPLProperties != null && !this.CPLProperties.
                                        CompareEssenceLength(shot.recordIn + shot.recordDuration))
                                {
                                    AddWarningPropertiesFile(Strings.DurationDoesNotMatchCPL, sOutput);
                                }
                            }

                        }
                        for (int l1Index = 0; l1Index < l1ImageCharacters.Count; ++l1Index)
                        {
                            Level1Settings l1Setting = l1ImageCharacters[l1Index];
                            if (l1Setting.consecutiveCount > identicalLValuesLimit)
                            {
                                AddWarning(string.Format(Strings.Exceeded15IdenticalL1Values, l1Setting.consecutiveCount), sOutput);
                            }
                        }

                        for (int l2Index = 0; l2Index < l2Trims.Count; ++l2Index)
                        {
                            Level2Settings l2Setting = l2Trims[l2Index];
                            if (l2Setting.maxConsecutiveCount > identicalLValuesLimit)
                            {
                                AddWarning(string.Format(Strings.Exceeded15IdenticalL2Values, l2Setting.maxConsecutiveCount), sOutput);
                            }
                        }
                    }
                    else
                    {
                        bError = true;
                        AddError(string.Format(Strings.UnableToFind, XMLConstants.Shot, XMLConstants.Track), sOutput);
                    }

                    // Same Level5 tally handling as ParseVideo402: a pair in more than half the
                    // shots gives a warning, and a first value unlike the canvas ratio is an
                    // error.
                    if (xShot.Count > 0)
                    {
                        // only if 50% or more of shots then aspect ratio is more than canvas ratio should it be considered letterbox
                        foreach (var key in this.perShotLevel5)
                        {
                            if ((double)key.Value / (double)xShot.Count > 0.5)
                            {
                                if (Maths.CompareDoubles(key.Key.Item2, this.dblImageAR, 3))
                                {
                                    AddWarning(Strings.L5AspectRatioSame, sOutput);
                                }
                                else
                                {
                                    AddWarning(Strings.L5AspectRatioMoreThan, sOutput);
                                }
                            }
                            if (!Maths.CompareDoubles(key.Key.Item1, this.dblCanvasAR, 3))
                            {
                                AddError(string.Format(Strings.L5AspectRatioDifferent, key.Key.Item1, this.dblCanvasAR), sOutput);
                            }
                        }
                    }
                                        
                    if (this.invalidTargetDisplays != null)
                    {
                        foreach (TargetDisplayValidity value in this.invalidTargetDisplays)
                        {
                            if (!value.Valid)
                            {
                                AddWarning(string.Format(Strings.TargetDisplayInvalidChromaticities, value.targetDisplay.index,
                                    value.targetDisplay.minimum, value.targetDisplay.maximum, value.minBrightness, value.peakBrightness), sOutput);
                            }
                        }
                    }
                    if (totalLevel2Count == 0)
                    {
                        AddWarning(Strings.NoL2TrimsFound, sOutput);
                    }
                    if (iOverlapCount > 0)
                    {
                        AddInfo(string.Format(Strings.OverlappingShotsValidationTest, AddColourTagsForGMRaw("FAIL")), sOutput);
                    }
                    else
                    {
                        AddInfo(string.Format(Strings.OverlappingShotsValidationTest, AddColourTagsForGMRaw("PASS")), sOutput);
                    }

                    if (iGapsCount > 0)
                    {
                        AddInfo(string.Format(Strings.GapBetweenShotsValidationTest, AddColourTagsForGMRaw("FAIL")), sOutput);
                    }
                    else
                    {
                        AddInfo(string.Format(Strings.GapBetweenShotsValidationTest, AddColourTagsForGMRaw("PASS")), sOutput);
                    }
                    if (iNegativeShotCount > 0)
                    {
                        AddInfo(string.Format(Strings.NegativeShotsDurationValidationTest, AddColourTagsForGMRaw("FAIL")), sOutput);
                    }
                    else
                    {
                        AddInfo(string.Format(Strings.NegativeShotsDurationValidationTest, AddColourTagsForGMRaw("PASS")), sOutput);
                    }
                    if (bPerFrameDataOutOfRange)
                    {
                        AddInfo(string.Format(Strings.PerFrameDataOutOfRangeValidationTest, AddColourTagsForGMRaw("FAIL")), sOutput);
                    }
                    else
                    {
                        AddInfo(string.Format(Strings.PerFrameDataOutOfRangeValidationTest, AddColourTagsForGMRaw("PASS")), sOutput);
                    }

                    AddInfo(string.Format(Strings.TotalNumberOfShots, xShot.Count.ToString()), sOutput);
                    AddInfo(string.Format(Strings.FrameRange, iFirstFrame, iLastFrame), sOutput);
                    StringBuilder sbTIDCount = new StringBuilder(Strings.L2TrimCount);
                    foreach (var pair in L2TrimCount.OrderBy(pair => pair.Key).ToDictionary(pair => pair.Key, pair => pair.Value))
                    {
                        sbTIDCount.Append("(" + pair.Key + ", " + pair.Value + ") ");
                    }
                    if (L2TrimCount.Count > 0)
                    {
                        AddInfo(sbTIDCount.ToString(), sOutput);
                    }
                }
            }
            return bError;
        }

        /// <summary>
        /// Root of the Version402 family. The revision history is checked, then every Output is
        /// parsed, whatever the revision check found.
        /// </summary>
        private void ProcessXML402(XmlElement root, Dictionary<OutputType, List<string>> sOutput)
        {
            if (root.HasChildNodes)
            {
                ParseRevisionHistory(root, sOutput);
                ParseOutputs402(root, sOutput);
            }
        }

        /// <summary>
        /// Root of Version205. Revision history, SourceList and Outputs run in order, each only
        /// when the previous stage reported no error, because the outputs need the collected source
        /// IDs.
        /// </summary>
        private void ProcessXML205(XmlElement root, Dictionary<OutputType, List<string>> sOutput)
        {
            if (root.HasChildNodes)
            {
                List<string> sourceIDs = new List<string>();
                bool bError = ParseRevisionHistory(root, sOutput);
                if (!bError)
                {
                    bError = ParseSourceList(root, sOutput, sourceIDs);
                }
                if (!bError)
                {
                    bError = ParseOutputs205(root, sOutput, sourceIDs);
                }
            }
        }

    }
}
