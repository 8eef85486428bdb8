/*
 * Command-line entry point that reads two optional string arguments, passes each through
 * Base64Helper, and hands the result to a Windows search or a symbolic-link lookup. Each non-null
 * result is printed as one line of JSON. Both options can be given together; the search runs
 * first, then the link lookup.
 */
using System;
using System.Runtime;
using CommandLine;
using IXVELIO.DataTypeHandle;
using IXVELIO.Util;
using IrisAnywhereDotNetUtil.Code.WindowsSearch;
using Newtonsoft.Json;

namespace IrisAnywhereDotNetUtil
{
    internal class Program
    {
        private class Options
        {
            [Option("WindowsSearch")]
            public String WindowsSearch {get;set;}
            [Option("GetSymbolicLinks")]
            public String GetSymbolicLinks {get;set;}
        }

        private static void TestSearch()
        {
            var opt = new Code.WindowsSearch.WindowsSearch.SearchParams()
            {
                targetDir = @"G:\v\New Folder",
                searchPattern = "2brok",
                recursive = true,
                maxResults = 1000,
            };
            Code.WindowsSearch.WindowsSearch.Search(opt);
        }

        static void Main(string[] args)
        {
            Options opt = null;
            // WithParsed runs only when parsing succeeds, so opt stays null on bad arguments and
            // Main returns with no output.
            Parser.Default.ParseArguments<Options>(args)
            .WithParsed(o =>
            {
                opt = o;
            });

            if (opt == null)
            {
                return;
            }

            // Set before any serialization so every JsonConvert.SerializeObject call below writes
            // DateTime values converted to UTC.
            JsonConvert.DefaultSettings =()=>
            {
                return new JsonSerializerSettings
                {
                    DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                };
            };


            if (!opt.WindowsSearch.IsNullOrEmpty(true))
            {
                // An exception here produces no output for this option, and the GetSymbolicLinks
                // option below still runs.
                try
                {
                    var x = Base64Helper.GetBase64DecodeStringIfAvailable(opt.WindowsSearch);
                    var r = Code.WindowsSearch.WindowsSearch.Search(x);
                    // A null result prints nothing, so empty output can mean either no result or a
                    // caught exception.
                    if (r != null)
                    {
                        Console.WriteLine(JsonConvert.SerializeObject(r));
                    }
                }
                catch (Exception)
                {
                }
            }

            if (!opt.GetSymbolicLinks.IsNullOrEmpty(true))
            {
                try
                {
                    // Same decode, null check and print path as the search above, applied to the
                    // GetSymbolicLinks value.
                    var x = Base64Helper.GetBase64DecodeStringIfAvailable(opt.GetSymbolicLinks);
                    var r = Code.WindowsSearch.WindowsSearch.FindSymbolicLinksInDirectory(x);
                    if (r != null)
                    {
                        Console.WriteLine(JsonConvert.SerializeObject(r));
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
