using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace DoviXML
{
    /// <summary>
    /// Class that encapulstaes the MXF properties of interest for the QC'ing of the mxf file
    /// </summary>
    class MXFProperties : XMLProperties
    {
        /// <summary>
        /// Both nodes stay null until OpenXMLDocument succeeds, or if the path is absent. Every
        /// getter below reads from them.
        /// </summary>
        private XmlNode RGBAEssenceDescriptorNode;
        private XmlNode trackNode;

        /// <summary>
        /// Opens the XML document, sets value for the xml member and children nodes
        /// </summary>
        public new bool OpenXMLDocument(string sFilename)
        {
            bool retVal = false;

            // A null filename returns false without touching the base document or the cached
            // nodes.
            if (sFilename != null)
            {
                retVal = base.OpenXMLDocument(sFilename);
                // The nodes are looked up only when a document was loaded. If xml is null, false
                // is returned whatever the base call reported.
                if (xml != null)
                {
                    XmlElement root = xml.DocumentElement;
                    // The paths are relative to the document element, so this root must hold
                    // Preface as a direct child. The first match wins if several source packages
                    // or tracks exist.
                    RGBAEssenceDescriptorNode = root.SelectSingleNode("Preface/ContentStorage/Packages/SourcePackage/RGBAEssenceDescriptor");
                    // Only the first Track is used, so edit rate and duration come from that track
                    // alone.
                    trackNode = root.SelectSingleNode("Preface/ContentStorage/Packages/SourcePackage/Tracks/Track");
                }
                else
                {
                    retVal = false;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Provides the values for the Aspect Ratio from the XML document, expected as "16/9"
        /// </summary>
        public List<int> GetAspectRatio()
        {
            // Returns one integer per part, so "16/9" gives [16, 9]; null when the value cannot be
            // read.
            return GetIntValuesFromNode(RGBAEssenceDescriptorNode, "AspectRatio");
        }

        /// <summary>
        /// Compares the values passed in to the values in the XML document, used for any string or int
        /// </summary>
        public bool CompareAspectRatio(List<int> valuesToCompare)
        {
            List<int> aspectRatio = GetAspectRatio();
            return CompareValues(aspectRatio, valuesToCompare);
        }

        /// <summary>
        /// Provides the values for the Aspect Ratio from the XML document as a double, expected as 1.77778 from 16/9
        /// </summary>
        public double? GetAspectRatioAsDoubleValue()
        {
            List<int> aspectRatio = GetAspectRatio();
            if (aspectRatio != null)
            {
                // [16, 9] gives 1.77778. This expects at least two entries, and a zero second
                // entry gives infinity instead of an error.
                return (double)aspectRatio[0] / (double)aspectRatio[1];
            }
            return null;
        }

        /// <summary>
        /// Provides the values for the StoredWidth from the XML document
        /// </summary>
        public bool GetStoredWidth(out int iWidth)
        {
            // The bool reports whether a value was read; iWidth is meaningful only when it is
            // true.
            return GetIntValueFromNode(out iWidth, RGBAEssenceDescriptorNode, "StoredWidth");
        }

        /// <summary>
        /// Compares the values passed in to the values in the XML document, used for any string or int
        /// </summary>
        public bool CompareStoredWidth(int iWidth)
        {
            return CompareIntValueWithNode(iWidth, RGBAEssenceDescriptorNode, "StoredWidth");
        }

        /// <summary>
        /// Provides the values for the StoredHeight from the XML document
        /// </summary>
        public bool GetStoredHeight(out int iHeight)
        {
            return GetIntValueFromNode(out iHeight, RGBAEssenceDescriptorNode, "StoredHeight");
        }

        /// <summary>
        /// Compares the values passed in to the values in the XML document, used for any string or int
        /// </summary>
        public bool CompareStoredHeight(int iHeight)
        {
            return CompareIntValueWithNode(iHeight, RGBAEssenceDescriptorNode, "StoredHeight");
        }

        /// <summary>
        /// Provides the values for the SampledWidth from the XML document
        /// </summary>
        public bool GetSampledWidth(out int iWidth)
        {
            return GetIntValueFromNode(out iWidth, RGBAEssenceDescriptorNode, "SampledWidth");
        }

        /// <summary>
        /// Compares the values passed in to the values in the XML document, used for any string or int
        /// </summary>
        public bool CompareSampledWidth(int iWidth)
        {
            return CompareIntValueWithNode(iWidth, RGBAEssenceDescriptorNode, "SampledWidth");
        }

        /// <summary>
        /// Provides the values for the SampledHeight from the XML document
        /// </summary>
        public bool GetSampledHeight(out int iHeight)
        {
            return GetIntValueFromNode(out iHeight, RGBAEssenceDescriptorNode, "SampledHeight");
        }

        /// <summary>
        /// Compares the values passed in to the values in the XML document, used for any string or int
        /// </summary>
        public bool CompareSampledHeight(int iHeight)
        {
            return CompareIntValueWithNode(iHeight, RGBAEssenceDescriptorNode, "SampledHeight");
        }

        /// <summary>
        /// Provides the values for the EditRate from the XML document
        /// </summary>
        public List<int> GetEditRate()
        {
            // Read from the track, not the descriptor; a rate of "24/1" comes back as two
            // integers.
            return GetIntValuesFromNode(trackNode, "EditRate");
        }

        /// <summary>
        /// Compares the values passed in to the values in the XML document, used for any string or int
        /// </summary>
        public bool CompareEditRate(List<int> valuesToCompare)
        {
            // Despite the variable name, this holds the edit rate.
            List<int> aspectRatio = GetEditRate();
            return CompareValues(aspectRatio, valuesToCompare);
        }

        /// <summary>
        /// Provides the values for the Duration from the XML document
        /// </summary>
        public bool GetDuration(out int iDuration)
        {
            // The path is nested under the track node, so the duration is that track's sequence
            // duration, in edit units as stored.
            return GetIntValueFromNode(out iDuration, trackNode, "Sequence/Duration");
        }

        /// <summary>
        /// Compares the values passed in to the values in the XML document, used for any string or int
        /// </summary>
        public bool CompareDuration(int iDuration)
        {
            return CompareIntValueWithNode(iDuration, trackNode, "Sequence/Duration");
        }
    }
}
