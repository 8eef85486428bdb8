using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace CaptionsDecoder.Tests
{
    /// <summary>
    /// CaptionsDecoder.exe as 006 starts it: input, debug, output folder, frame rate, msec flag,
    /// drop frame, second flag, mode (1 TS, 2 MPEG-2 ES, 3 GXF).
    /// </summary>
    public class CaptionsDecoderExeTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "CaptionsDecoderTests", Guid.NewGuid().ToString("N"));

        public CaptionsDecoderExeTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch { }
        }

        private string Run(string name, byte[] content, int mode)
        {
            string input = Path.Combine(dir, name);
            File.WriteAllBytes(input, content);
            string output = Path.Combine(dir, "out");
            string exe = Path.Combine(Path.GetDirectoryName(typeof(CaptionsDecoderExeTests).Assembly.Location), "CaptionsDecoder.exe");
            var psi = new ProcessStartInfo("mono", $"\"{exe}\" \"{input}\" 0 \"{output}\" 29.97 0 0 0 {mode}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // The decoder builds its file names with '\'; Mono maps them to '/' with MONO_IOMAP.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(psi))
            {
                process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit(60000);
                Assert.True(process.ExitCode == 0, error);
            }
            return output;
        }

        private static void AssertHello(string output)
        {
            string[] lines = File.ReadAllLines(Path.Combine(output, "608CC0Field1.ast"));
            int text = Array.IndexOf(lines, "Text=HELLO");
            Assert.True(text > 0, string.Join("\n", lines));
            Assert.Contains("DisplayFormat=Pop On", lines);
            Assert.Matches(@"^\[00:00:00\.\d{3}-00:00:01\.\d{3}\]$", lines.Take(text).Last(l => l.StartsWith("[")));
        }

        [Fact]
        public void TransportStreamCaptionsGoToTheField1Channel1File()
        {
            string output = Run("cc.ts", Streams.TransportStream(Streams.HelloPairs(), true), 1);
            AssertHello(output);
            Assert.True(File.Exists(Path.Combine(output, "7080.ast")));
        }

        [Fact]
        public void ElementaryStreamCaptionsAreDecoded()
        {
            AssertHello(Run("cc.m2v", Streams.ElementaryStream(Streams.HelloPairs()), 2));
        }

        [Fact]
        public void CaptionsInTheLastGroupOfPicturesAreDecoded()
        {
            var pairs = Streams.HelloPairs().Take(9).Concat(Streams.HelloPairs().Skip(36).Take(6)).ToList();
            string output = Run("onegop.m2v", Streams.ElementaryStreamOneGroup(pairs), 2);
            Assert.Contains("Text=HELLO", File.ReadAllLines(Path.Combine(output, "608CC0Field1.ast")));
        }

        [Fact]
        public void Scte20CaptionsAreDecoded()
        {
            string output = Run("scte20.m2v", Streams.Scte20ElementaryStream(Streams.HelloPairs()), 2);
            Assert.Contains("Text=HELLO", File.ReadAllLines(Path.Combine(output, "608CCSD20.ast")));
        }

        [Fact]
        public void GxfAncillaryCdpsAreDecoded()
        {
            AssertHello(Run("cc.gxf", Streams.Gxf(Streams.HelloPairs()), 3));
        }

        [Fact]
        public void StreamWithoutCaptionsWritesEmptyFiles()
        {
            string output = Run("nocc.ts", Streams.TransportStream(Streams.HelloPairs(), false), 1);
            var files = Directory.GetFiles(output, "*.ast");
            Assert.Contains(files, f => Path.GetFileName(f) == "608CC0Field1.ast");
            Assert.DoesNotContain(files.SelectMany(File.ReadAllLines), l => l.StartsWith("Text="));
        }
    }

    /// <summary>XDS packets as the 608 decoder hands them over, one byte pair at a time.</summary>
    public class XDSHandlerTests
    {
        [Fact]
        public void AudioStreamsPacketGivesTheLanguages()
        {
            var xds = new Captions_Decoder.XDSHandlerClass();
            xds.ProcessXDS(0x01, 0x06);
            xds.ProcessXDS(0x21, 0x13);

            Assert.Contains("Main Audio : Type = Mono Language = German", xds.XDSText.ToString());
            Assert.Contains("Second Audio : Type = Non-program Audio Language = Spanish", xds.XDSText.ToString());
        }
    }
}
