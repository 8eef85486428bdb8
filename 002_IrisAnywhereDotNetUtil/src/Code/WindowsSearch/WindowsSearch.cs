using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace IrisAnywhereDotNetUtil.Code.WindowsSearch
{
    /// <summary>
    /// File-name search in a folder and the symbolic links a folder holds, for the web server.
    /// </summary>
    public static class WindowsSearch
    {
        public class SearchParams
        {
            public String targetDir { get; set; }
            public String searchPattern { get; set; }
            public bool recursive { get; set; }
            public int maxResults { get; set; }
        }

        public class SearchResult
        {
            public String targetDir { get; set; }
            public String searchPattern { get; set; }
            public List<String> files { get; set; } = new List<String>();
            public List<String> dirs { get; set; } = new List<String>();
            public bool maxResultsReached { get; set; }
        }

        public class SymbolicLink
        {
            public String path { get; set; }
            public bool isDirectory { get; set; }
        }

        public class SymbolicLinksResult
        {
            public String targetDir { get; set; }
            public List<SymbolicLink> links { get; set; } = new List<SymbolicLink>();
        }

        /// <summary>The request as JSON of <see cref="SearchParams"/>.</summary>
        public static SearchResult Search(String searchParamsJson)
        {
            return Search(JsonConvert.DeserializeObject<SearchParams>(searchParamsJson));
        }

        /// <summary>
        /// Entries under targetDir whose name holds searchPattern, or matches it where it has the
        /// wildcards * or ?; at most maxResults of them (no limit when 0 or less).
        /// </summary>
        public static SearchResult Search(SearchParams p)
        {
            if (p == null || String.IsNullOrWhiteSpace(p.targetDir) || String.IsNullOrWhiteSpace(p.searchPattern))
            {
                return null;
            }

            // Names are matched without regard to case, as Windows does, on any file system.
            var wildcard = p.searchPattern.IndexOfAny(new[] { '*', '?' }) >= 0 ? p.searchPattern : "*" + p.searchPattern + "*";
            var match = new Regex("^" + Regex.Escape(wildcard).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
            var option = p.recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            var r = new SearchResult { targetDir = p.targetDir, searchPattern = p.searchPattern };
            foreach (var entry in Directory.EnumerateFileSystemEntries(p.targetDir, "*", option).Where(e => match.IsMatch(Path.GetFileName(e))))
            {
                if (p.maxResults > 0 && r.files.Count + r.dirs.Count >= p.maxResults)
                {
                    r.maxResultsReached = true;
                    break;
                }
                (Directory.Exists(entry) ? r.dirs : r.files).Add(entry);
            }
            return r;
        }

        /// <summary>The entries of a folder (not its subfolders) that are symbolic links or junctions.</summary>
        public static SymbolicLinksResult FindSymbolicLinksInDirectory(String dir)
        {
            if (String.IsNullOrWhiteSpace(dir))
            {
                return null;
            }

            var r = new SymbolicLinksResult { targetDir = dir };
            foreach (var entry in new DirectoryInfo(dir).EnumerateFileSystemInfos())
            {
                if ((entry.Attributes & FileAttributes.ReparsePoint) != 0)
                {
                    r.links.Add(new SymbolicLink { path = entry.FullName, isDirectory = entry is DirectoryInfo });
                }
            }
            return r;
        }
    }
}
