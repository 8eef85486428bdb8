// Stand-in for mxfsplit.exe, the outside MXF splitter that dovixml.exe (011) runs beside itself
// to pull the Dolby Vision metadata out of an MXF file. It is not served by any registry, so this
// plain console program does the one job dovixml asks of it: "mxfsplit [options] <file.mxf>",
// run in the output directory, walks the file's KLV packets (16-byte SMPTE key, BER length,
// value) and writes every packet whose value is an XML document (the DolbyVisionGlobalData of
// the generic stream and the DolbyVisionFrameData of each frame) into that directory, one file
// per packet key, the documents of one key back to back in file order. Packets that are not XML
// (partition packs, fill, picture or sound essence) are skipped. Options (-1, -q ...) are
// accepted; -q keeps it quiet. Exit code 0 when XML was written, 1 when none was found, 2 when
// the file cannot be read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace MXFSplit
{
    class Program
    {
        static int Main(string[] args)
        {
            bool bQuiet = false;
            string sInput = null;

            foreach (string sArg in args)
            {
                if (sArg.StartsWith("-"))
                {
                    if (sArg == "-q")
                    {
                        bQuiet = true;
                    }
                }
                else
                {
                    sInput = sArg;
                }
            }

            if (sInput == null)
            {
                Console.Error.WriteLine("usage: mxfsplit [-1] [-q] <file.mxf>");
                return 2;
            }

            // The caller may give the Windows long-path form of the name.
            if (sInput.StartsWith(@"\\?\UNC\"))
            {
                sInput = @"\\" + sInput.Substring(8);
            }
            else if (sInput.StartsWith(@"\\?\"))
            {
                sInput = sInput.Substring(4);
            }

            byte[] data;
            try
            {
                data = File.ReadAllBytes(sInput);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 2;
            }

            Dictionary<string, StringBuilder> streams = new Dictionary<string, StringBuilder>();
            List<string> order = new List<string>();

            long lPos = 0;
            while (lPos + 17 <= data.Length)
            {
                // Every MXF key starts with the SMPTE label prefix 06 0E 2B 34.
                if (data[lPos] != 0x06 || data[lPos + 1] != 0x0E || data[lPos + 2] != 0x2B || data[lPos + 3] != 0x34)
                {
                    // Run-in or damaged data: move on until the next key.
                    lPos++;
                    continue;
                }

                string sKey = BitConverter.ToString(data, (int)lPos, 16).Replace("-", "").ToLowerInvariant();
                long lLenPos = lPos + 16;
                long lLength = data[lLenPos];
                int iLenBytes = 1;
                if ((lLength & 0x80) != 0)
                {
                    // Long-form BER: the low bits give how many length bytes follow.
                    int iCount = (int)(lLength & 0x7F);
                    if (iCount > 8 || lLenPos + 1 + iCount > data.Length)
                    {
                        break;
                    }
                    lLength = 0;
                    for (int i = 0; i < iCount; i++)
                    {
                        lLength = (lLength << 8) | data[lLenPos + 1 + i];
                    }
                    iLenBytes = 1 + iCount;
                }

                long lValuePos = lLenPos + iLenBytes;
                if (lLength < 0 || lValuePos + lLength > data.Length)
                {
                    break;
                }

                string sXML = GetXMLDocument(data, (int)lValuePos, (int)lLength);
                if (sXML != null)
                {
                    if (!streams.ContainsKey(sKey))
                    {
                        streams[sKey] = new StringBuilder();
                        order.Add(sKey);
                    }
                    streams[sKey].Append(sXML);
                    if (!sXML.EndsWith("\n"))
                    {
                        streams[sKey].Append("\n");
                    }
                }

                lPos = lValuePos + lLength;
            }

            foreach (string sKey in order)
            {
                string sFile = Path.Combine(Directory.GetCurrentDirectory(), "Stream_" + sKey + ".xml");
                File.WriteAllText(sFile, streams[sKey].ToString(), new UTF8Encoding(false));
                if (!bQuiet)
                {
                    Console.WriteLine(sFile);
                }
            }

            if (order.Count == 0)
            {
                if (!bQuiet)
                {
                    Console.Error.WriteLine("no XML found in " + sInput);
                }
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// The value as text when it is an XML document (a byte-order mark and leading white space
        /// allowed, trailing zero padding dropped), otherwise null.
        /// </summary>
        static string GetXMLDocument(byte[] data, int iStart, int iLength)
        {
            int iEnd = iStart + iLength;
            while (iEnd > iStart && data[iEnd - 1] == 0)
            {
                iEnd--;
            }

            int i = iStart;
            if (iEnd - i >= 3 && data[i] == 0xEF && data[i + 1] == 0xBB && data[i + 2] == 0xBF)
            {
                i += 3;
            }
            while (i < iEnd && (data[i] == ' ' || data[i] == '\t' || data[i] == '\r' || data[i] == '\n'))
            {
                i++;
            }

            byte[] marker = Encoding.ASCII.GetBytes("<?xml ");
            if (iEnd - i < marker.Length)
            {
                return null;
            }
            for (int j = 0; j < marker.Length; j++)
            {
                if (data[i + j] != marker[j])
                {
                    return null;
                }
            }

            return Encoding.UTF8.GetString(data, i, iEnd - i);
        }
    }
}
