/*
 * Reads picture-essence properties from a CPL XML document and checks them against expected
 * values. OpenXMLDocument loads the file through the base class and caches the RGBADescriptor
 * node, so it must run first: most getters and comparers read named children of that cached node
 * through the base helpers. GetSampleRate is the exception and queries from the document root on
 * each call. Comparers read a value first and, where the read reports a problem, return false
 * before calling CompareValues. The mastering display getters scale stored integers to
 * chromaticities and use an inverted result, where true means invalid.
 */
using System.Collections.Generic;
using System.Xml;

namespace DoviXML
{
    class CPLProperties : XMLProperties
    {
        /// <summary>
        /// Set by OpenXMLDocument and read by nearly every getter and comparer; null when the
        /// document has no EssenceDescriptorList/EssenceDescriptor/RGBADescriptor path.
        /// </summary>
        System.Xml.XmlNode RGBADescriptorNode;

        // Open an Xml file
        public bool OpenXMLDocument(string sFilename)
        {
            bool bResult = false;

            // A null name returns false without calling the base class and leaves the cached node
            // as it was.
            if (sFilename != null)
            {
                bResult = base.OpenXMLDocument(sFilename);
                // The node is taken only when the base left a document in xml. When xml is null
                // the result is forced to false, and RGBADescriptorNode keeps any value from an
                // earlier open.
                if (xml != null)
                {
                    XmlElement root = xml.DocumentElement;
                    // The path is relative to the root element; SelectSingleNode returns null when
                    // any step is absent.
                    RGBADescriptorNode = root.SelectSingleNode("EssenceDescriptorList/EssenceDescriptor/RGBADescriptor");
                }
                else
                {
                    bResult = false;
                }
            }

            return bResult;
        }

        // 7.4.7
        public List<int> GetSampleRate()
        {
            List<int> rationalValues = null;

            if (xml != null)
            {
                XmlNode node = xml.DocumentElement.SelectSingleNode("EssenceDescriptorList/EssenceDescriptor/RGBADescriptor/SampleRate");
                if (node != null && node.HasChildNodes)
                {
                    // The first child's text is cleaned and split on '/'. A value such as "24/1"
                    // gives two parts. "24" gives one part, and so does a first child that is an
                    // element, whose Value is null so CleanUpString returns an empty string. Both
                    // fall through to null.
                    string[] splitValue = Common.CleanUpString(node.FirstChild.Value).Split('/');
                    if (splitValue.Length == 2)
                    {
                        // CheckIntValues supplies the two integers; as used here, a true result
                        // means the values are invalid.
                        bool bInvalid = CheckIntValues(node as XmlElement, 2, out rationalValues);
                        if (bInvalid)
                        {
                            return null;
                        }

                        int iNumerator = rationalValues[0];
                        int iDenominator = rationalValues[1];
                        // A zero denominator is rejected, so a returned list can be divided by its
                        // second entry; "24/0" returns null.
                        if (iDenominator == 0)
                        {
                            return null;
                        }

                        return rationalValues;
                    }
                }
                return null;
            }

            return null;
        }

        // 7.4.11
        public bool GetEssenceLength(out int iDuration)
        {
            // Each getter and comparer below passes the cached RGBADescriptor node and a child
            // element name to the base helpers, so they see only what OpenXMLDocument cached.
            return GetIntValueFromNode(out iDuration, RGBADescriptorNode, "EssenceLength");
        }

        // 7.4.12
        public bool CompareEssenceLength(int iNumFrames)
        {
            return CompareIntValueWithNode(iNumFrames, RGBADescriptorNode, "EssenceLength");
        }

        public bool GetStoredWidth(out int iWidth)
        {
            return GetIntValueFromNode(out iWidth, RGBADescriptorNode, "StoredWidth");
        }

        public bool GetStoredHeight(out int iHeight)
        {
            return GetIntValueFromNode(out iHeight, RGBADescriptorNode, "StoredHeight");
        }

        public bool CompareStoredWidth(int iWidth)
        {
            return CompareIntValueWithNode(iWidth, RGBADescriptorNode, "StoredWidth");
        }

        public bool CompareStoredHeight(int iHeight)
        {
            return CompareIntValueWithNode(iHeight, RGBADescriptorNode, "StoredHeight");
        }

        public bool GetSampledWidth(out int iWidth)
        {
            return GetIntValueFromNode(out iWidth, RGBADescriptorNode, "SampledWidth");
        }

        public bool GetSampledHeight(out int iHeight)
        {
            return GetIntValueFromNode(out iHeight, RGBADescriptorNode, "SampledHeight");
        }

        public bool CompareSampledWidth(int iWidth)
        {
            return CompareIntValueWithNode(iWidth, RGBADescriptorNode, "SampledWidth");
        }

        public bool CompareSampledHeight(int iHeight)
        {
            return CompareIntValueWithNode(iHeight, RGBADescriptorNode, "SampledHeight");
        }

        public bool GetDisplayWidth(out int iWidth)
        {
            return GetIntValueFromNode(out iWidth, RGBADescriptorNode, "DisplayWidth");
        }

        public bool GetDisplayHeight(out int iHeight)
        {
            return GetIntValueFromNode(out iHeight, RGBADescriptorNode, "DisplayHeight");
        }

        public bool CompareDisplayWidth(int iWidth)
        {
            return CompareIntValueWithNode(iWidth, RGBADescriptorNode, "DisplayWidth");
        }

        public bool CompareDisplayHeight(int iHeight)
        {
            return CompareIntValueWithNode(iHeight, RGBADescriptorNode, "DisplayHeight");
        }


        public bool GetActiveWidth(out int iWidth)
        {
            return GetIntValueFromNode(out iWidth, RGBADescriptorNode, "ActiveWidth");
        }

        public bool GetActiveHeight(out int iHeight)
        {
            return GetIntValueFromNode(out iHeight, RGBADescriptorNode, "ActiveHeight");
        }

        public bool CompareActiveWidth(int iWidth)
        {
            return CompareIntValueWithNode(iWidth, RGBADescriptorNode, "ActiveWidth");
        }

        public bool CompareActiveHeight(int iHeight)
        {
            return CompareIntValueWithNode(iHeight, RGBADescriptorNode, "ActiveHeight");
        }

        public bool CompareImageAspectRatio(List<int> valuesToCompare)
        {
            List<int> values = GetImageAspectRatio();

            // The list is handed to CompareValues as read, with no separate check that an aspect
            // ratio was found.
            return (CompareValues(values, valuesToCompare));
        }

        public List<int> GetImageAspectRatio()
        {
            return GetIntValuesFromNode(RGBADescriptorNode, "ImageAspectRatio");
        }
        
        public bool GetVideoLineMap(out List<int> lineMapValues)
        {
            // The path gathers every Int32 child of VideoLineMap in document order.
            bool bResult = GetIntValuesFromNode(out lineMapValues, RGBADescriptorNode, "VideoLineMap/Int32");
            return bResult;
        }

        public bool CompareVideoLineMap(List<int> valuesToCompare)
        {
            List<int> lineMapValues;
            bool bResult = GetVideoLineMap(out lineMapValues);

            // Here a true read result means success, the opposite of the mastering display getters
            // below, where true means invalid.
            if (!bResult)
            {
                return false;
            }
            return (CompareValues(lineMapValues, valuesToCompare));
        }

        /// <summary>
        /// Reads the ColorPrimary X/Y pairs into one flat list in document order. Each stored
        /// integer is scaled by 2/100000, so 34000 becomes 0.68. The return value is true when a
        /// value is invalid. Reading stops at the first bad X or Y, and later primaries are not
        /// read, so the invalid flag is kept.
        /// </summary>
        public bool GetMasteringDisplay(out List<double> chromaticties)
        {
            chromaticties = new List<double>();
            XmlNode root = xml.DocumentElement;
            // If the document had no RGBADescriptor, the cached node is null and the value is
            // reported as invalid.
            XmlNodeList node = RGBADescriptorNode == null ? null : RGBADescriptorNode.SelectNodes("ColorPrimary");
            int iColorPrimary = 0;
            bool bInvalid = false;

            if (node == null)
            {
                bInvalid = true;
            }
            else
            {
                // With no ColorPrimary elements the loop never runs, so the result is valid with
                // an empty list. When a Y fails, its X has already been added and the list ends
                // with an odd count.
                for (int i = 0; i < node.Count && !bInvalid; i++)
                {
                    XmlNode childNodeX = node[i].SelectSingleNode("X");
                    bInvalid = CheckIntValue(childNodeX as XmlElement, out iColorPrimary);
                    // CHROMATICITY_AFTER_DECIMAL_POINT = 5
                    if (!bInvalid)
                    {
                        chromaticties.Add((iColorPrimary * 2.0) / 100000);
                        XmlNode childNodeY = node[i].SelectSingleNode("Y");
                        bInvalid = CheckIntValue(childNodeY as XmlElement, out iColorPrimary);
                        if (!bInvalid)
                        {
                            chromaticties.Add((iColorPrimary * 2.0) / 100000);
                        }
                    }
                }
            }
            return bInvalid;
        }

        public bool CompareMasteringDisplay(List<double> valuesToCompare)
        {
            List<double> md = null;
            bool bResult = GetMasteringDisplay(out md);

            // A true result from the getter means invalid, so the comparison fails before
            // CompareValues runs.
            if (bResult)
            {
                return false;
            }
            return (CompareValues(md, valuesToCompare));
        }

        public bool GetMasteringDisplayWhitePoint(out List<double> chromaticties)
        {
            chromaticties = new List<double>();
            XmlNode root = xml.DocumentElement;
            // The white point is a single element with X and Y children, scaled like the
            // primaries: 15635 and 16450 become 0.3127 and 0.329.
            XmlNode node = RGBADescriptorNode == null ? null : RGBADescriptorNode.SelectSingleNode("MasteringDisplayWhitePointChromaticity");
            int iChromaticity = 0;
            bool bInvalid = false;

            if (node == null)
            {
                bInvalid = true;
            }
            else
            {
                XmlNode childNode = node.SelectSingleNode("X");
                bInvalid = CheckIntValue(childNode as XmlElement, out iChromaticity);
                if (!bInvalid)
                {
                    chromaticties.Add((iChromaticity * 2.0) / 100000);
                    XmlNode childNodeY = node.SelectSingleNode("Y");
                    bInvalid = CheckIntValue(childNodeY as XmlElement, out iChromaticity);
                    if (!bInvalid)
                    {
                        chromaticties.Add((iChromaticity * 2.0) / 100000);
                    }
                }
            }
            return bInvalid;
        }

        public bool CompareMasteringDisplayWhitePoint(List<double> valuesToCompare)
        {
            List<double> md = null;
            bool bResult = GetMasteringDisplayWhitePoint(out md);

            if (bResult)
            {
                // As in CompareMasteringDisplay, a missing or invalid white point fails the
                // comparison.
                return false;
            }
            return (CompareValues(md, valuesToCompare));
        }
        
    }
}
