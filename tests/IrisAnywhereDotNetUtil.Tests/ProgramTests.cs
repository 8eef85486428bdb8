/*
 * Runs the utility's command line under Mono and checks its JSON output. A WindowsSearch request,
 * given as plain or Base64 JSON, returns matching file names and recurses into subfolders only
 * when asked. GetSymbolicLinks lists the links in a folder. Each command prints at most one JSON
 * line, and a failing one prints none.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using IrisAnywhereDotNetUtil.Code.WindowsSearch;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IrisAnywhereDotNetUtil.Tests
{
    public class ProgramTests
    {
        static string[] Run(params string[] args)
        {
            var exe = new Uri(typeof(WindowsSearch).Assembly.CodeBase).LocalPath;
            // Each argument is wrapped in quotes with inner quotes escaped, so a JSON request
            // reaches the program as a single argument.
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a.Replace("\"", "\\\"") + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (var p = Process.Start(psi))
            {
                // Output is read to the end before waiting, so a full pipe cannot block the child.
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                // Mono prints a note on IXVELIO's WPF theme attribute first; the results are the JSON lines.
                return output.Split('\n').Where(l => l.StartsWith("{")).ToArray();
            }
        }

        /// <summary>
        /// Two names contain the pattern in different case, one at the top and one in sub, while
        /// other.txt matches nothing.
        /// </summary>
        static string MakeFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "Reel_2Brok.mov"), "");
            File.WriteAllText(Path.Combine(dir, "sub", "2brok_clip.mxf"), "");
            File.WriteAllText(Path.Combine(dir, "other.txt"), "");
            return dir;
        }

        [Fact]
        public void SearchFindsNamesInTheFolderAndBelowOnlyWhenRecursive()
        {
            var dir = MakeFolder();
            // RECURSIVE is a placeholder, replaced with true or false before each run.
            var json = "{\"targetDir\":\"" + dir + "\",\"searchPattern\":\"2brok\",\"recursive\":RECURSIVE,\"maxResults\":100}";

            // Without recursion only the file directly in dir is found, not the one in sub, and
            // its full path is returned.
            var flat = JObject.Parse(Run("--WindowsSearch", json.Replace("RECURSIVE", "false")).Single());
            Assert.Equal(new[] { Path.Combine(dir, "Reel_2Brok.mov") }, flat["files"].ToObject<string[]>());

            // Given Base64-encoded, as the web server may send it.
            var encoded = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(json.Replace("RECURSIVE", "true")));
            var deep = JObject.Parse(Run("--WindowsSearch", encoded).Single());
            // Recursion finds both 2Brok and 2brok, so matching ignores case.
            Assert.Equal(2, deep["files"].Count());

            var none = JObject.Parse(Run("--WindowsSearch", json.Replace("2brok", "nomatch").Replace("RECURSIVE", "true")).Single());
            Assert.Empty(none["files"]);

            // An empty value or a failing request prints nothing.
            Assert.Empty(Run("--WindowsSearch", " "));
            // A folder that does not exist yields no line at all, rather than an empty list.
            Assert.Empty(Run("--WindowsSearch", "{\"targetDir\":\"/no/such/dir\",\"searchPattern\":\"x\"}"));
        }

        [Fact]
        public void SymbolicLinksOfAFolderAreListedBesideASearch()
        {
            var dir = MakeFolder();
            // Makes link, a symbolic link to the sub folder, beside the real files.
            Process.Start("ln", "-s \"" + Path.Combine(dir, "sub") + "\" \"" + Path.Combine(dir, "link") + "\"").WaitForExit();

            var lines = Run("--WindowsSearch", "{\"targetDir\":\"" + dir + "\",\"searchPattern\":\"other\"}", "--GetSymbolicLinks", dir);

            // One line per command, in the order given: the search result first, then the link
            // list.
            Assert.Equal(2, lines.Length);
            var link = JObject.Parse(lines[1])["links"].Single();
            Assert.Equal(Path.Combine(dir, "link"), (string)link["path"]);
            Assert.True((bool)link["isDirectory"]);
        }
    }
}
