using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Xunit;

namespace DoviXML.Tests
{
    /// <summary>
    /// Runs dovixml.exe as its callers do, with mono, and reads what it prints and writes.
    /// </summary>
    public class DoviXMLTests : IDisposable
    {
        private static readonly string BinDir = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string ValidFile = Path.Combine(BinDir, "Data", "valid_402.xml");
        private readonly string tempDir = Path.Combine(Path.GetTempPath(), "dovixml.Tests." + Path.GetRandomFileName());

        public DoviXMLTests()
        {
            Directory.CreateDirectory(tempDir);
        }

        public void Dispose()
        {
            try { Directory.Delete(tempDir, true); } catch (Exception) { }
        }

        private static string RunDoviXML(params string[] args)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(BinDir, "dovixml.exe") + "\" " +
                string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
                WorkingDirectory = BinDir,
            };
            using (Process process = Process.Start(psi))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        // The valid file with one text replaced, written to the temp folder.
        private string WriteVariant(string find, string replace)
        {
            string text = File.ReadAllText(ValidFile);
            Assert.Contains(find, text);
            string path = Path.Combine(tempDir, "variant.xml");
            File.WriteAllText(path, text.Replace(find, replace));
            return path;
        }

        [Fact]
        public void ValidMetadataPassesEveryCheck()
        {
            string output = RunDoviXML("--validateMetadata", ValidFile);

            Assert.Contains("Metadata version: 4.0.2", output);
            Assert.Contains("Mastering monitor validation test: PASS", output);
            Assert.Contains("L9 validation: PASS", output);
            Assert.Contains("Number of shots: 2", output);
            Assert.DoesNotContain("ERROR", output);
            Assert.EndsWith("No issues found", output.TrimEnd());
        }

        [Theory]
        // Level 1 mid below min.
        [InlineData("<ImageCharacter>0 0.3 0.6</ImageCharacter>", "<ImageCharacter>0.5 0.3 0.6</ImageCharacter>",
            "ERROR: Level 1 is not valid: 0.3 is less than 0.5 at shot shot-1 (frames 0-1)", "L1 validation: FAIL")]
        // Colour-encoding primaries that match no colour space PQ allows.
        [InlineData("<Red>0.68 0.32</Red>", "<Red>0.70 0.29</Red>",
            "ERROR: Encoding pq does not match the chromaticities (allowed: p3d65, bt2020)", "Color encoding validation test: FAIL")]
        public void WrongLevelOrPrimariesMakeTheMetadataInvalid(string find, string replace, string error, string result)
        {
            string output = RunDoviXML("--validateMetadata", WriteVariant(find, replace));

            Assert.Contains(error, output);
            Assert.Contains(result, output);
            Assert.EndsWith("ERROR: Invalid metadata", output.TrimEnd());
        }

        [Fact]
        public void TargetIDThatContainsAnotherIsNoDuplicateTarget()
        {
            // A second target, ID 21, trimmed before target 1 in each shot.
            string text = File.ReadAllText(ValidFile)
                .Replace("</TargetDisplay>", "</TargetDisplay>\n<TargetDisplay><ID>21</ID><Name>1000-nit, P3, D65, ST.2084, Full</Name>" +
                    "<Primaries><Red>0.68 0.32</Red><Green>0.265 0.69</Green><Blue>0.15 0.06</Blue></Primaries><WhitePoint>0.3127 0.329</WhitePoint>" +
                    "<PeakBrightness>1000</PeakBrightness><MinimumBrightness>0</MinimumBrightness><EOTF>pq</EOTF><DiagonalSize>42</DiagonalSize></TargetDisplay>")
                .Replace("<Level2 level=\"2\">", "<Level2 level=\"2\"><TID>21</TID><Trim>0 0 0 0 0 0 0 0 0</Trim></Level2>\n<Level2 level=\"2\">");
            string path = Path.Combine(tempDir, "twotargets.xml");
            File.WriteAllText(path, text);

            string output = RunDoviXML("--validateMetadata", path);

            Assert.DoesNotContain("duplicate target display", output);
            Assert.Contains("L2 validation: PASS", output);
        }

        [Fact]
        public void TextThatIsNotXMLCannotBeParsed()
        {
            string path = Path.Combine(tempDir, "notxml.xml");
            File.WriteAllText(path, "this is not XML");

            string output = RunDoviXML("--validateMetadata", path);

            Assert.Contains("Cannot open XML file " + path, output);
            Assert.Contains("ERROR: Could not parse XML file " + path, output);
            Assert.EndsWith("ERROR: Invalid metadata", output.TrimEnd());
        }

        [Fact]
        public void RawResultsWrapTheLabelsInTags()
        {
            string path = WriteVariant("<ImageCharacter>0 0.3 0.6</ImageCharacter>", "<ImageCharacter>0.5 0.3 0.6</ImageCharacter>");

            string output = RunDoviXML("--validateMetadata", path, "--GMRawResults", "1");

            Assert.Contains("L1 validation: <FAIL>FAIL</FAIL>", output);
            Assert.Contains("L2 validation: <PASS>PASS</PASS>", output);
            Assert.Contains("<ERROR>ERROR</ERROR>: Level 1 is not valid", output);
        }

        [Theory]
        [InlineData("")]
        [InlineData("--file x.mxf")]
        public void NoOrIncompleteArgumentsPrintTheUsage(string args)
        {
            string output = RunDoviXML(args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));

            Assert.Contains("--validateMetadata    Specifies XML metadata file to validate", output);
            Assert.Contains("--outMD", output);
        }

        // --- extraction from MXF ---

        private const string Ns = "http://www.dolby.com/schemas/dvmd/4_0_2";

        private const string Displays =
            "<MasteringDisplay><ID>7</ID><Name>4000-nit, P3, D65, ST.2084, Full</Name><Primaries><Red>0.68 0.32</Red><Green>0.265 0.69</Green><Blue>0.15 0.06</Blue></Primaries>" +
            "<WhitePoint>0.3127 0.329</WhitePoint><PeakBrightness>4000</PeakBrightness><MinimumBrightness>0.005</MinimumBrightness></MasteringDisplay>" +
            "<TargetDisplay><ID>1</ID><Name>100-nit, BT.709, BT.1886, Full</Name><Primaries><Red>0.64 0.33</Red><Green>0.3 0.6</Green><Blue>0.15 0.06</Blue></Primaries>" +
            "<WhitePoint>0.3127 0.329</WhitePoint><PeakBrightness>100</PeakBrightness><MinimumBrightness>0.005</MinimumBrightness><EOTF>gamma_bt1886</EOTF></TargetDisplay>";

        private const string GlobalData =
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<DolbyVisionGlobalData xmlns=\"" + Ns + "\"><Version>4.0.2</Version>" +
            "<RevisionHistory><Revision><DateTime>2026-01-05T10:00:00Z</DateTime><Author>Test</Author><Software>Test</Software><SoftwareVersion>1.0</SoftwareVersion></Revision></RevisionHistory>" +
            "<CompositionName>Test composition</CompositionName><TrackName>Main</TrackName><CanvasAspectRatio>1.77778</CanvasAspectRatio><ImageAspectRatio>1.77778</ImageAspectRatio><EditRate>24 1</EditRate>" +
            "<ColorEncoding><Primaries><Red>0.68 0.32</Red><Green>0.265 0.69</Green><Blue>0.15 0.06</Blue></Primaries><WhitePoint>0.3127 0.329</WhitePoint>" +
            "<PeakBrightness>10000</PeakBrightness><MinimumBrightness>0</MinimumBrightness><Encoding>pq</Encoding><ColorSpace>rgb</ColorSpace><SignalRange>computer</SignalRange></ColorEncoding>" +
            "<Level6 level=\"6\"><MaxFALL>400</MaxFALL><MaxCLL>1000</MaxCLL></Level6>" +
            "<PluginNode><DVGlobalData><Characteristics level=\"0\">" + Displays + "</Characteristics></DVGlobalData>" +
            "<Level254 level=\"254\"><DMMode>0</DMMode><DMVersion>2</DMVersion><CMVersion>4 1</CMVersion></Level254></PluginNode></DolbyVisionGlobalData>";

        // One frame's document; the first frame of a shot also carries the shot's metadata.
        private static string FrameData(int frame, int recordIn, int duration)
        {
            string shot = frame != recordIn ? "" :
                "<PluginNode><DVDynamicData><Level1 level=\"1\"><ImageCharacter>0 0.3 0.6</ImageCharacter></Level1>" +
                "<Level2 level=\"2\"><TID>1</TID><Trim>0 0 0 0 0 0 0 0 0</Trim></Level2>" +
                "<Level9 level=\"9\"><SourceColorModel>255</SourceColorModel><SourceColorPrimary>0.68 0.32 0.265 0.69 0.15 0.06 0.3127 0.329</SourceColorPrimary></Level9></DVDynamicData></PluginNode>";
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<DolbyVisionFrameData xmlns=\"" + Ns + "\"><FrameNumber>" + frame + "</FrameNumber>" +
                "<Record><In>" + recordIn + "</In><Duration>" + duration + "</Duration></Record>" + shot +
                "<FrameData><Level1 level=\"1\"><ImageCharacter>0 0.3" + frame + " 0.6</ImageCharacter></Level1></FrameData></DolbyVisionFrameData>";
        }

        private static void WriteKLV(Stream stream, byte[] key, byte[] value)
        {
            stream.Write(key, 0, key.Length);
            // BER long form, three length bytes.
            stream.Write(new byte[] { 0x83, (byte)(value.Length >> 16), (byte)(value.Length >> 8), (byte)value.Length }, 0, 4);
            stream.Write(value, 0, value.Length);
        }

        // An MXF of KLV packets: a header partition pack, the global data in a generic stream
        // and, per frame, a picture element and an ISXD element holding the frame's document.
        private string WriteMXF(bool withMetadata)
        {
            byte[] partition = { 0x06, 0x0E, 0x2B, 0x34, 0x02, 0x05, 0x01, 0x01, 0x0D, 0x01, 0x02, 0x01, 0x01, 0x02, 0x04, 0x00 };
            byte[] genericStream = { 0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x0C, 0x0D, 0x01, 0x05, 0x09, 0x01, 0x00, 0x00, 0x00 };
            byte[] isxd = { 0x06, 0x0E, 0x2B, 0x34, 0x01, 0x02, 0x01, 0x01, 0x0D, 0x01, 0x03, 0x01, 0x17, 0x01, 0x0B, 0x01 };
            byte[] picture = { 0x06, 0x0E, 0x2B, 0x34, 0x01, 0x02, 0x01, 0x01, 0x0D, 0x01, 0x03, 0x01, 0x15, 0x01, 0x08, 0x01 };

            string path = Path.Combine(tempDir, "in.mxf");
            using (FileStream stream = File.Create(path))
            {
                WriteKLV(stream, partition, new byte[88]);
                if (withMetadata)
                {
                    WriteKLV(stream, genericStream, Encoding.UTF8.GetBytes(GlobalData));
                }
                foreach (int[] shot in new[] { new[] { 0, 2 }, new[] { 2, 3 } })
                {
                    for (int frame = shot[0]; frame < shot[0] + shot[1]; frame++)
                    {
                        WriteKLV(stream, picture, new byte[64]);
                        if (withMetadata)
                        {
                            WriteKLV(stream, isxd, Encoding.UTF8.GetBytes(FrameData(frame, shot[0], shot[1])));
                        }
                    }
                }
            }
            return path;
        }

        [Fact]
        public void ExtractionAssemblesTheMetadataOfAnMXF()
        {
            string outFile = Path.Combine(tempDir, "out.xml");
            string workDir = Path.Combine(tempDir, "work");

            string output = RunDoviXML("--file", WriteMXF(true), "--outMD", outFile, "--TempDir", workDir);

            Assert.DoesNotContain("Cannot find", output);
            var doc = new XmlDocument();
            doc.Load(outFile);
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("d", Ns);
            Assert.Equal("DolbyLabsMDF", doc.DocumentElement.LocalName);
            Assert.Equal(Ns, doc.DocumentElement.NamespaceURI);
            // The input revision plus the one this run adds.
            Assert.Equal(2, doc.SelectNodes("/d:DolbyLabsMDF/d:RevisionHistory/d:Revision", ns).Count);
            XmlNodeList shots = doc.SelectNodes("//d:Track/d:Shot", ns);
            Assert.Equal(2, shots.Count);
            Assert.Equal(new[] { "0", "1", "2" },
                shots[1].SelectNodes("d:Frame/d:EditOffset", ns).Cast<XmlNode>().Select(n => n.InnerText).ToArray());
            Assert.Equal("7", doc.SelectSingleNode("//d:Track/d:PluginNode/d:DVGlobalData/d:MasteringDisplay/d:ID", ns).InnerText);

            // The assembled file passes the validator.
            Assert.EndsWith("No issues found", RunDoviXML("--validateMetadata", outFile).TrimEnd());
        }

        [Fact]
        public void AnMXFWithoutMetadataGivesNoFile()
        {
            string outFile = Path.Combine(tempDir, "out.xml");

            string output = RunDoviXML("--file", WriteMXF(false), "--outMD", outFile);

            Assert.Contains("Unable to extract the Dolby Vision metadata XML", output);
            Assert.False(File.Exists(outFile));
        }
    }
}
