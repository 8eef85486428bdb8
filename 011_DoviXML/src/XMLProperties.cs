using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Collections.Generic;
using IXVELIO.XML;

namespace DoviXML
{
    /// <summary>
    /// The check methods return true when there is a problem, but the Compare methods return true
    /// when the values match.
    /// </summary>
    class XMLProperties
    {
        public string sXMLFile { get; set; }
        protected XmlDocument xml { get; set; }

        // Open the XML Document
        public bool OpenXMLDocument(string sFilename)
        {
            bool bReturn = false;

            if (sFilename != null)
            {
                // Store the filename in case there is an error to report later
                sXMLFile = sFilename;
                xml = new XmlDocument();

                // Load a reader for the XML
                try
                {
                    StringBuilder Xml = new StringBuilder();
                    using (StreamReader sr = new StreamReader(sXMLFile))
                        Xml.Append(sr.ReadToEnd());
                    // Namespaces are stripped before parsing so callers can select nodes by plain
                    // names without a namespace manager.
                    var strippedXml = Xml.ToString().StripNamespace();

                    // Load the XML from the StringBuilder
                    xml.LoadXml(strippedXml);

                    bReturn = true;
                }
                catch (Exception)
                {
                    // Any read or parse failure is reported only as false. xml still holds the
                    // new, empty document and sXMLFile keeps the failed name.
                    bReturn = false;
                }
            }

            return bReturn;
        }

        /// <summary>
        /// Check the value for a node
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        protected bool CheckIntValues(XmlNodeList nodes, out List<int> values)
        {
            int iValue = 0;
            values = new List<int>();
            bool bProblem = false;

            // Stops at the first bad node, so values holds only the nodes before it. An empty node
            // list returns false with an empty list.
            for (int i = 0; i < nodes.Count && bProblem == false; i++)
            {
                bProblem = this.CheckIntValue(nodes[i] as XmlElement, out iValue);

                if (!bProblem)
                    values.Add(iValue);
            }

            return bProblem;
        }

        /// <summary>
        /// Check the value of a node
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        protected bool CheckIntValues(XmlElement node, int iNumValues, out List<int> values)
        {
            bool bProblem = false;
            values = new List<int>();

            if (node != null && node.HasChildNodes)
            {
                // Only the first child's text is read, so text after a comment or nested element
                // in the same node is ignored. Each part must be a non-negative int.
                string[] items = Common.CleanUpString(node.FirstChild.Value).Split('/');
                // The part count must equal iNumValues exactly; "1/2/3" fails when two parts are
                // expected.
                if (items != null && items.Length == iNumValues)
                {
                    for (int itemNum = 0; itemNum < items.Length && bProblem == false; itemNum++)
                    {
                        int iValue = 0;
                        if (!int.TryParse(items[itemNum], out iValue))
                            bProblem = true;
                        else if (iValue < 0)
                            bProblem = true;
                        else
                            values.Add(iValue);
                    }
                }
                else
                    bProblem = true;
            }
            else
                bProblem = true;

            return bProblem;
        }
        /// <summary>
        /// Check the value of a node
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        protected bool CheckIntValue(XmlElement node, out int iValue)
        {
            bool bProblem = false;
            iValue = 0;

            if (node != null && node.HasChildNodes)
            {
                // Negative numbers count as invalid, so only values from 0 to int.MaxValue pass. A
                // node with no child text is also a problem.
                if (!int.TryParse(Common.CleanUpString(node.FirstChild.Value), out iValue))
                    bProblem = true;
                else if (iValue < 0)
                    bProblem = true;
            }
            else
                bProblem = true;

            return bProblem;
        }

        /// <summary>
        /// Get an int value from a node
        /// </summary>
        /// <param name="iValue">Return value - int</param>
        /// <param name="baseNode">Base node</param>
        /// <param name="sNodeTrail">Node to look for</param>
        /// <returns>True if the node value is missing or invalid</returns>
        public bool GetIntValueFromNode(out int iValue, XmlNode baseNode, string sNodeTrail)
        {
            iValue = 0;
            if (baseNode != null)
            {
                XmlNode node = baseNode.SelectSingleNode(sNodeTrail);
                return CheckIntValue(node as XmlElement, out iValue);
            }
            // A null base node returns false, which callers read as "no problem", and iValue stays
            // 0; it is not reported as missing.
            return false;
        }

        /// <summary>
        /// Gets a bunch of int values
        /// </summary>
        /// <param name="values"></param>
        /// <param name="baseNode"></param>
        /// <param name="sNodeTrail"></param>
        /// <returns></returns>
        public bool GetIntValuesFromNode(out List<int> values, XmlNode baseNode, string sNodeTrail)
        {
            values = new List<int>();

            if (baseNode != null)
            {
                XmlNodeList nodes = baseNode.SelectNodes(sNodeTrail);
                return CheckIntValues(nodes, out values);
            }
            // As in GetIntValueFromNode, a null base node counts as no problem and yields an empty
            // list.
            return false;
        }

        /// <summary>
        /// Compare an int value with the contents of a node
        /// </summary>
        /// <param name="iValue">Value to compare</param>
        /// <param name="baseNode">Parent node</param>
        /// <param name="sNodeTrail">Node to look at</param>
        /// <returns>True or False - matches or not</returns>
        public bool CompareIntValueWithNode(int iValue, XmlNode baseNode, string sNodeTrail)
        {
            // Matches only when the node text equals the value's decimal string exactly, so
            // surrounding whitespace or a leading zero ("07") makes this return false even though
            // the number is the same.
            if (baseNode != null && baseNode.SelectSingleNode(sNodeTrail + "[text()='" + iValue.ToString() + "']") != null) return true;
            return false;
        }

        /// <summary>
        /// Compare two items
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="values1"></param>
        /// <param name="values2"></param>
        /// <returns></returns>
        protected bool CompareValues<T>(List<T> values1, List<T> values2)
        {
            if (values2 != null && values1 != null)
            {
                if (values2.Count == values1.Count)
                {
                    bool bProblem = false;
                    for (int i = 0; i < values1.Count && bProblem == false; i++)
                    {
                        // Compares element by element in order using Equals, so the same values in
                        // a different order do not match. Two empty lists match; a null list never
                        // matches.
                        if (!values2[i].Equals(values1[i]))
                            bProblem = true;
                    }
                    return !bProblem;
                }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Gets an XML format value as a list of integers
        /// </summary>
        /// <param name="baseNode">The parent node</param>
        /// <param name="sNodeTrail">The node to get the value from</param>
        /// <returns>List of integers</returns>
        protected List<int> GetIntValuesFromNode(XmlNode baseNode, string sNodeTrail)
        {
            if (baseNode != null)
            {
                XmlNode node = baseNode.SelectSingleNode(sNodeTrail);
                if (node != null && node.HasChildNodes)
                {
                    // The split is checked here as well as inside CheckIntValues so that a value
                    // without exactly one '/' returns null before any parsing is done.
                    if (Common.CleanUpString(node.FirstChild.Value).Split('/').Length == 2)
                    {
                        List<int> items = null;
                        // CheckIntValues returns true on a problem, so this branch runs only when
                        // both parts parsed as non-negative ints. A zero second part is rejected,
                        // so "16/0" gives null while "16/9" gives [16, 9].
                        if (!this.CheckIntValues(node as XmlElement, 2, out items))
                        {
                            if (items[1] != 0)
                                return items;
                            else
                                return null;
                        }
                        return null;
                    }
                    else
                        return null;
                }
                else
                    return null;
            }
            else
                return null;
        }
    }
}
