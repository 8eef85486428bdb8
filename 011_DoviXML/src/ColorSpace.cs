/*
 * Validates color metadata by matching lists of chromaticities against a fixed table of named
 * color spaces. encodingsMap names the rows of primariesAndWhitePointsList. The master and target
 * display tables give each display index a color model name and brightness limits. The check
 * methods look that name up in encodingsMap and compare the caller's eight values and brightness
 * through Maths.CompareDoubles. checkTargetDisplayChromaticities picks its table by version and
 * calls FindPrimaryAndWhitePoint to name the space the values match. An index missing from a table
 * gets a custom p3d65 entry built from the caller's own brightness.
 */
using System.Collections.Generic;
using System.Linq;

namespace DoviXML
{
    class ColorSpace
    {
        /// <summary>
        /// SUCCESS when the values match, INVALID when a known entry disagrees, and NOT_FOUND when
        /// no usable entry exists for the lookup key.
        /// </summary>
        public enum CheckEncodeResult
        {
            SUCCESS,
            NOT_FOUND,
            INVALID,
        }

        /// <summary>
        /// Each full row holds eight values compared position by position with a caller's list, so
        /// the caller must build its list in the same order. The empty row has length 0 and is
        /// skipped by every Length == 8 check.
        /// </summary>
        private static List<double[]> primariesAndWhitePointsList = new List<double[]>
        {
            new double[]{0.68, 0.32, 0.265, 0.69, 0.150, 0.060, 0.3127, 0.3290},        // P3 D65
            new double[]{0.64, 0.33, 0.300, 0.600, 0.150, 0.060, 0.3127, 0.3290},       // 709
            new double[]{0.708, 0.292, 0.170, 0.797, 0.131, 0.046, 0.3127, 0.3290},     // 2020
            new double[]{0.63, 0.34, 0.310, 0.595, 0.155, 0.070, 0.3127, 0.3290},       // NTSC
            new double[]{0.64, 0.33, 0.290, 0.600, 0.150, 0.060, 0.3127, 0.3290},       // PAL
            new double[]{0.68, 0.32, 0.265, 0.69, 0.150, 0.060, 0.314, 0.351},          // DCI P3
            new double[]{0.7347, 0.2653, 0.000, 1.000, 0.0001, -0.077, 0.32168, 0.33767},  // ACES
            new double[]{0.73, 0.28, 0.140, 0.855, 0.100, -0.050, 0.3127, 0.3290},      // S-Gamut3
            new double[]{0.766, 0.275, 0.225, 0.800, 0.089, -0.087, 0.3127, 0.3290},    // S-Gamut3.cine
            new double[]{0.693, 0.304, 0.208, 0.761, 0.1467, 0.0527, 0.3127, 0.3290},   // Predefined1
            new double[]{0.6867, 0.3085, 0.231, 0.690, 0.1489, 0.0638, 0.3127, 0.3290}, // Predefined2
            new double[]{0.6781, 0.3189, 0.2365, 0.7048, 0.1410, 0.0489, 0.3127, 0.3290}, // Predefined3
            new double[]{}, // Removed
            new double[]{0.7042, 0.294, 0.2271, 0.725, 0.1416, 0.0516, 0.3127, 0.3290}, // Predefined4
            new double[]{0.6745, 0.3102, 0.2212, 0.7109, 0.152, 0.0619, 0.3127, 0.329}, // Predefined5
            new double[]{0.6805, 0.3191, 0.2522, 0.6702, 0.1397, 0.0554, 0.3127, 0.329}, // Predefined6
            new double[]{0.6838, 0.3085, 0.2709, 0.6378, 0.1478, 0.0589, 0.3127, 0.329}, // Predefined7
            new double[]{0.6753, 0.3193, 0.2636, 0.6835, 0.1521, 0.0627, 0.3127, 0.329}, // Predefined8
            new double[]{0.6981, 0.2898, 0.1814, 0.7189, 0.1517, 0.0567, 0.3127, 0.329}, // Predefined9
        };

        /// <summary>
        /// Keys use the default case-sensitive comparer and share array instances with the list, so
        /// "p3d65" and the fallback custom displays both use row 0. FindPrimaryAndWhitePoint counts
        /// entries while enumerating, so their position matters there.
        /// </summary>
        private static Dictionary<string, double[]> encodingsMap = new Dictionary<string, double[]>()
        {
            { "p3d65", primariesAndWhitePointsList[0] },    // P3 D65
            { "bt709", primariesAndWhitePointsList[1] },    // 709
            { "bt2020", primariesAndWhitePointsList[2] },   // 2020
            { "bt601ntsc", primariesAndWhitePointsList[3] }, // NTSC
            { "bt601pal", primariesAndWhitePointsList[4] }, // PAL
            { "dci", primariesAndWhitePointsList[5] },      // DCI (P3)
            { "aces", primariesAndWhitePointsList[6] },       // ACES
            { "sgamut3", primariesAndWhitePointsList[7] },    // S-Gamut3
            { "sgamut3_cine", primariesAndWhitePointsList[8] }, // S-Gamut3.cine
            { "Predefined1", primariesAndWhitePointsList[9] }, // Predefined1
            { "Predefined2", primariesAndWhitePointsList[10] }, // Predefined2
            { "Predefined3", primariesAndWhitePointsList[11] }, // Predefined3
            { "Removed", primariesAndWhitePointsList[12] }, // Removed
            { "Predefined4", primariesAndWhitePointsList[13] }, // Predefined4
            { "Predefined5", primariesAndWhitePointsList[14] }, // Predefined5
            { "Predefined6", primariesAndWhitePointsList[15] }, // Predefined6
            { "Predefined7", primariesAndWhitePointsList[16] }, // Predefined7
            { "Predefined8", primariesAndWhitePointsList[17] }, // Predefined8
            { "Predefined9", primariesAndWhitePointsList[18] }, // Predefined9
        };

        // mapping from EOTFSignalCharacteristics to allowed color spaces 
        public static Dictionary<string, List<string>> encoding = new Dictionary<string, List<string>>()
        {
            { "pq", new List<string>() { "p3d65", "bt2020" } },
            { "gamma_bt2020", new List<string>() { "bt2020" } },
            { "gamma_bt1886", new List<string>() { "bt709" } },
            { "gamma_bt709", null }
        };

        /// <summary>
        /// Master display entries keyed by index. An index missing here is not rejected;
        /// checkMasteringDisplayChromaticities replaces it with a custom p3d65 entry.
        /// </summary>
        private static List<MasterDisplay> masterDisplayIndexTable = new List<MasterDisplay>()
        {
            new MasterDisplay(7, "p3d65", 0.005, 4000,  Display.SignalRange.computer, Display.ColorSpace.rgb), // P3D65
            new MasterDisplay(8, "bt2020", 0.005, 4000, Display.SignalRange.computer, Display.ColorSpace.rgb), // BT2020
            new MasterDisplay(20, "p3d65", 0.0001, 1000, Display.SignalRange.computer, Display.ColorSpace.rgb), // P3D65
            new MasterDisplay(21, "bt2020", 0.0001, 1000, Display.SignalRange.computer, Display.ColorSpace.rgb), // BT2020
            new MasterDisplay(30, "p3d65", 0.0001, 2000, Display.SignalRange.computer, Display.ColorSpace.rgb), // P3D65
            new MasterDisplay(31, "bt2020", 0.0001, 2000, Display.SignalRange.computer, Display.ColorSpace.rgb), // BT2020
        };

        /// <summary>
        /// Used for every version other than 5.0.0 and 5.1.0.
        /// </summary>
        private static List<TargetDisplay> targetDisplayIndexTable = new List<TargetDisplay>()
        {
            new TargetDisplay(1, "bt709", 0.005, 100, 1, "gamma_bt1886", Display.SignalRange.computer, Display.ColorSpace.rgb),   // BT709
            new TargetDisplay(27, "p3d65", 0, 600, 0, "pq", Display.SignalRange.computer, Display.ColorSpace.rgb),   // P3D65
            new TargetDisplay(28, "bt2020", 0, 600, 2, "pq", Display.SignalRange.computer, Display.ColorSpace.rgb),  // BT2020
            new TargetDisplay(37, "p3d65", 0, 2000, 0, "pq", Display.SignalRange.computer, Display.ColorSpace.rgb),   // P3D65
            new TargetDisplay(38, "bt2020", 0, 2000, 2, "pq", Display.SignalRange.computer, Display.ColorSpace.rgb),  // BT2020
            new TargetDisplay(48, "p3d65", 0, 1000, 0, "pq", Display.SignalRange.computer, Display.ColorSpace.rgb),   // P3D65
            new TargetDisplay(49, "bt2020", 0, 1000, 2, "pq", Display.SignalRange.computer, Display.ColorSpace.rgb),  // BT2020
        };

        /// <summary>
        /// Used for 5.0.0 and 5.1.0. It adds indexes 39 to 43, which are accepted only for the
        /// cinema application type. Entries are shared objects, so setting isCustom on one changes
        /// it for every later lookup.
        /// </summary>
        private static List<TargetDisplay> targetDisplayIndexTable500 = new List<TargetDisplay>()
        {
            new TargetDisplay(1, "bt709", 0.005, 100, 1, "gamma_bt1886", Display.SignalRange.computer, Display.ColorSpace.rgb),   // BT709
            new TargetDisplay(27, "p3d65", 0, 600, 0, "pq", Display.SignalRange.computer, Display.ColorSpace.rgb),   // P3D65
            new TargetDisplay(28, "bt2020", 0, 600, 2, "pq", Display.SignalRange.computer, Display.ColorSpace.rgb),  // BT2020
            new TargetDisplay(37, "p3d65", 0, 2000, 0, "pq", Display.SignalRange.computer, Display.ColorSpace.rgb),   // P3D65
            new TargetDisplay(38, "bt2020", 0, 2000, 2, "pq", Display.SignalRange.computer, Display.ColorSpace.rgb),  // BT2020
            new TargetDisplay(39, "p3d65", -1, 2600, 2, "pq", Display.SignalRange.computer, Display.ColorSpace.rgb),  // P3D65
            new TargetDisplay(40, "p3d65", -1, 2900, 0, "pq", Display.SignalRange.computer, Display.ColorSpace.rgb),  // P3D65
            new TargetDisplay(41, "p3d65", -1, -1, 0, "pq", Display.SignalRange.computer, Display.ColorSpace.rgb),     // P3D65
            new TargetDisplay(42, "p3d65", 0.0001, 108, 0, "pq", Display.SignalRange.computer, Display.ColorSpace.rgb), // P3D65
            new TargetDisplay(43, "Predefined1", 0, 108, 0, "pq", Display.SignalRange.computer, Display.ColorSpace.rgb),  // Predefined1
            new TargetDisplay(48, "p3d65", 0, 1000, 0, "pq", Display.SignalRange.computer, Display.ColorSpace.rgb),   // P3D65
            new TargetDisplay(49, "bt2020", 0, 1000, 2, "pq", Display.SignalRange.computer, Display.ColorSpace.rgb),  // BT2020
        };

        public static CheckEncodeResult checkMasteringDisplayChromaticities(int iIndex,
            List<double> chromaticities,
            double dblMinBrightness,
            double dblPeakBrightness,
            string sColorSpace,
            string sSignalRange,
            ref MasterDisplay md)
        {
            // Find returns the first entry with the index, or null.
            md = masterDisplayIndexTable.Find(x => x.index == iIndex);

            if (md == null)
            {
                // Lookup tables for metadata not defined in DoVi spec
                Display.SignalRange sigRange;
                // Enum.TryParse is case-sensitive. Null text, or text naming no member, falls back
                // to computer here and to rgb below.
                if (!System.Enum.TryParse(sSignalRange, out sigRange))
                {
                    sigRange = Display.SignalRange.computer;
                }
                Display.ColorSpace colorSpace;
                if (!System.Enum.TryParse(sColorSpace, out colorSpace))
                {
                    colorSpace = Display.ColorSpace.rgb;
                }
                
                // The custom entry stores the caller's brightness, so the brightness comparisons
                // below compare those values with themselves and the chromaticities decide. For
                // example, index 99 with BT.2020 values is compared against the p3d65 row.
                md = new MasterDisplay(iIndex, "p3d65", dblMinBrightness, dblPeakBrightness, sigRange, colorSpace);
                md.isCustom = true;
            }

            // Check ColorModel
            if (md != null)
            {
                // A model name missing from encodingsMap, or one mapped to the empty row, ends in
                // NOT_FOUND.
                if (encodingsMap.ContainsKey(md.colorModel))
                {
                    double[] values = encodingsMap[md.colorModel];
                    if (values.Length == 8)
                    {

                        // chromaticities needs at least eight entries or the indexer throws. All
                        // eight, plus minimum and maximum brightness, must match, using the same
                        // precision argument for each. For example, index 20 needs the p3d65 row,
                        // 0.0001 and 1000.
                        if (IXVELIO.Util.Maths.CompareDoubles(values[0], chromaticities[0], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(values[1], chromaticities[1], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(values[2], chromaticities[2], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(values[3], chromaticities[3], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(values[4], chromaticities[4], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(values[5], chromaticities[5], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(values[6], chromaticities[6], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(values[7], chromaticities[7], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(md.minimum, dblMinBrightness, Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(md.maximum, dblPeakBrightness, Constants.CHROMATICITY_AFTER_DECIMAL_POINT))
                        {
                            return CheckEncodeResult.SUCCESS;
                        }
                        else
                        {
                            return CheckEncodeResult.INVALID;
                        }
                    }
                }
                return CheckEncodeResult.NOT_FOUND;
            }

            return CheckEncodeResult.NOT_FOUND;
        }

        public static CheckEncodeResult checkTargetDisplayChromaticities(int iTargetID,
            List<double> chromaticities,
            double dblMinBrightness,
            double dblPeakBrightness,
            string sColorSpace,
            string sSignalRange,
            string sVersion,
            string sApplicationType,
            ref TargetDisplay td)
        {
            // Check CM version v5.0.0 / v5.1.0
            if (sVersion == Common.Version510 || sVersion == Common.Version500)
            {
                // Custom TargetDisplay
                if (iTargetID > 38 && iTargetID < 44)
                {
                    // For 5.x, indexes 39 to 43 take their own path. Only the cinema type is
                    // allowed, compared as the enum member's name text. Success then comes from
                    // presence in the table alone, with no chromaticity or brightness check. On
                    // the early INVALID return, td keeps whatever value the caller passed in.
                    if (sApplicationType != Validation.eApplicationType.CINEMA.ToString())
                    {
                        return CheckEncodeResult.INVALID;
                    }

                    td = targetDisplayIndexTable500.Find(x => x.index == iTargetID);
                    if (td == null)
                    {
                        return CheckEncodeResult.INVALID;
                    }
                    else
                    {
                        return CheckEncodeResult.SUCCESS;
                    }
                }

                // Any other 5.x index uses the 500 table. An index not in it leaves td null and
                // falls through to the custom entry below.
                td = targetDisplayIndexTable500.Find(x => x.index == iTargetID);
                if (td != null)
                {
                    if (td.colorModel.StartsWith("Predefined"))
                    {
                        // The flag is set on the shared table entry itself.
                        td.isCustom = true;
                    }

                    // Look for matching colorspace
                    string sColorModel = null;

                    // sColorModel stays null when no row matches. When several rows match it holds
                    // the last one enumerated. Either way, a name other than td.colorModel returns
                    // INVALID.
                    FindPrimaryAndWhitePoint(chromaticities, ref sColorModel);
                    // Check for valid colorModel
                    if (sColorModel != td.colorModel)
                    {
                        return CheckEncodeResult.INVALID;
                    }
                }
            }
            else
            {
                // Older versions use the smaller table, which has no cinema-only indexes.
                td = targetDisplayIndexTable.Find(x => x.index == iTargetID);
            }

            if (td == null)
            {
                // Lookup tables for metadata not defined in DoVi spec
                Display.SignalRange sigRange;
                if (!System.Enum.TryParse(sSignalRange, out sigRange))
                {
                    sigRange = Display.SignalRange.computer;
                }
                Display.ColorSpace colorSpace;
                if (!System.Enum.TryParse(sColorSpace, out colorSpace))
                {
                    colorSpace = Display.ColorSpace.rgb;
                }

                // For unknown indexes, this builds a p3d65, pq display that carries the caller's
                // own brightness.
                td = new TargetDisplay(iTargetID, "p3d65", dblMinBrightness, dblPeakBrightness, 0, "pq", sigRange, colorSpace);
                td.isCustom = true;
            }

            // Check ColorModel
            if (td != null)
            {
                if (encodingsMap.ContainsKey(td.colorModel))
                {
                    double[] values = encodingsMap[td.colorModel];
                    if (values.Length == 8)
                    {

                        // A table minimum or maximum of -1 accepts any caller value; otherwise the
                        // caller's brightness must match the entry. For example, index 48 needs a
                        // peak of 1000 and a minimum of 0.
                        if (IXVELIO.Util.Maths.CompareDoubles(values[0], chromaticities[0], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(values[1], chromaticities[1], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(values[2], chromaticities[2], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(values[3], chromaticities[3], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(values[4], chromaticities[4], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(values[5], chromaticities[5], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(values[6], chromaticities[6], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(values[7], chromaticities[7], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            (IXVELIO.Util.Maths.CompareDoubles(dblPeakBrightness, td.maximum, Constants.CHROMATICITY_AFTER_DECIMAL_POINT)
                            || IXVELIO.Util.Maths.CompareDoubles(td.maximum, -1, Constants.CHROMATICITY_AFTER_DECIMAL_POINT)) && // -1 = undefined
                            (IXVELIO.Util.Maths.CompareDoubles(dblMinBrightness, td.minimum, Constants.CHROMATICITY_AFTER_DECIMAL_POINT)
                            || IXVELIO.Util.Maths.CompareDoubles(td.minimum, -1, Constants.CHROMATICITY_AFTER_DECIMAL_POINT))) // -1 = undefined
                        {
                            // Index 1 also requires both brightness values to equal its entry,
                            // 0.005 and 100, with no -1 allowance.
                            if (iTargetID == 1) // SDR only
                            {
                                if (IXVELIO.Util.Maths.CompareDoubles(td.minimum, dblMinBrightness, Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                                    IXVELIO.Util.Maths.CompareDoubles(td.maximum, dblPeakBrightness, Constants.CHROMATICITY_AFTER_DECIMAL_POINT))
                                {
                                    return CheckEncodeResult.SUCCESS;
                                }
                                else
                                {
                                    return CheckEncodeResult.INVALID;
                                }
                            }
                            else
                            {
                                return CheckEncodeResult.SUCCESS;
                            }
                        }
                        else
                        {
                            return CheckEncodeResult.INVALID;
                        }
                    }
                }
                // A model missing from encodingsMap, or one on the empty row, gives NOT_FOUND.
                return CheckEncodeResult.NOT_FOUND;
            }

            return CheckEncodeResult.NOT_FOUND;
        }

        public static CheckEncodeResult checkChromaticities(string sEncoding, List<double> chromaticities)
        {
            // An unknown encoding name, a null list or a count other than eight gives NOT_FOUND. A
            // null sEncoding makes ContainsKey throw.
            if (encoding.ContainsKey(sEncoding) && chromaticities != null && chromaticities.Count == 8)
            {
                List<string> encodingList = encoding[sEncoding];
                // A null allowed list, as for gamma_bt709, accepts any eight values.
                if (encodingList == null)
                {
                    return CheckEncodeResult.SUCCESS;
                }
                else
                {
                    // Allowed spaces are tried in list order and the first full match wins. For
                    // pq, BT.2020 values fail p3d65 and then match bt2020.
                    for (int i = 0; i < encodingList.Count; i++)
                    {
                        if (encodingsMap.ContainsKey(encodingList[i]))
                        {
                            double[] values = encodingsMap[encodingList[i]];
                            if (values.Length == 8)
                            {
                                if (IXVELIO.Util.Maths.CompareDoubles(values[0], chromaticities[0], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                                    IXVELIO.Util.Maths.CompareDoubles(values[1], chromaticities[1], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                                    IXVELIO.Util.Maths.CompareDoubles(values[2], chromaticities[2], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                                    IXVELIO.Util.Maths.CompareDoubles(values[3], chromaticities[3], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                                    IXVELIO.Util.Maths.CompareDoubles(values[4], chromaticities[4], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                                    IXVELIO.Util.Maths.CompareDoubles(values[5], chromaticities[5], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                                    IXVELIO.Util.Maths.CompareDoubles(values[6], chromaticities[6], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                                    IXVELIO.Util.Maths.CompareDoubles(values[7], chromaticities[7], Constants.CHROMATICITY_AFTER_DECIMAL_POINT))
                                {
                                    return CheckEncodeResult.SUCCESS;
                                }
                            }
                        }
                    }

                    // Eight values that match none of the allowed spaces.
                    return CheckEncodeResult.INVALID;
                }
            }    
            return CheckEncodeResult.NOT_FOUND;
        }

        public static bool FindPrimaryAndWhitePoint(List<double> chromaticities,
            ref string sName
            )
        {
            // The result is inverted: true means nothing matched, or the match counts as custom;
            // false means a standard match. sName gets the last matching key and is left unchanged
            // when nothing matches or the list is not eight long.
            bool bFound = false;

            if (chromaticities != null && chromaticities.Count == 8)
            {
                int i = 0, index = -1;
                // i counts every entry, including the empty row, so index is the match's position
                // in enumeration. The loop does not break, so a later match overwrites an earlier
                // one.
                foreach (KeyValuePair<string, double[]> elem in encodingsMap)
                {
                    double[] values = elem.Value;
                    if (values.Length == 8)
                    {
                        if (IXVELIO.Util.Maths.CompareDoubles(values[0], chromaticities[0], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(values[1], chromaticities[1], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(values[2], chromaticities[2], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(values[3], chromaticities[3], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(values[4], chromaticities[4], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(values[5], chromaticities[5], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(values[6], chromaticities[6], Constants.CHROMATICITY_AFTER_DECIMAL_POINT) &&
                            IXVELIO.Util.Maths.CompareDoubles(values[7], chromaticities[7], Constants.CHROMATICITY_AFTER_DECIMAL_POINT))
                        {
                            bFound = true;
                            index = i;
                            sName = elem.Key;
                        }
                    }
                    i++;
                }

                // A match at position 9 or later returns true even though sName has been set. With
                // enumeration in insertion order, that covers the Predefined rows; for example,
                // Predefined1 values give true with sName "Predefined1".
                if (index > 8)
                {
                    // Custom Metadata

                    return true;
                }
            }

            if (bFound == false)
            {
                return true;
            }
            return false;
        }
    }
}
