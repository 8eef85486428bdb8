/*
 * Command-line entry point. It parses JobId, TempDir and Debug, runs one upgrade and prints the
 * result object as JSON to standard output. Any exception is swallowed, and with Debug set it
 * waits for a key before exiting.
 */
using System;

using CommandLine;

namespace IrisAdminUpgradeHelper
{
	class Program
	{
		class Options
		{
			[Option("JobId")]
			public string JobId { get; set; }
			[Option("TempDir")]
			public string TempDir { get; set; }
			[Option("Debug")]
			public bool Debug { get; set; }
		}

		static void Main(string[] args)
		{
			Options opt = null;
			Parser.Default.ParseArguments<Options>(args).WithParsed(o => {
				opt = o;
			});

			// opt stays null when parsing fails, and the program then exits without running
			// anything.
			if(opt == null)
			{
				return;
			}

            try
            {
				IrisAdminUpgradeHelper.Code.AdminUpgrade.AdminUpgradeManager manager = new Code.AdminUpgrade.AdminUpgradeManager();
				var res = manager.Upgrade(opt.JobId, opt.TempDir);

				Console.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(res));
            }
            catch(Exception)
            {
            }

			if (opt.Debug)
			{
				Console.WriteLine("Press any key to continue...");
				Console.ReadKey(true);
			}
        }
	}
}
