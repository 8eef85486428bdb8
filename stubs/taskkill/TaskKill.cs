// Stand-in for taskkill.exe, the Windows program that 029 IrisWebServerService runs as
// "taskkill /F /T /PID <id>" to end a child process (php-cgi, nginx) together with its own
// children. Windows has it in System32; here it is not there, so this console program does that
// one job: it ends the process of each /PID and, with /T, every descendant of it, found through
// the parent ids in /proc and collected before anything is killed (an orphan is handed to init and
// can no longer be traced). /F ends them at once (Process.Kill: SIGKILL); the callers always ask
// for it, and without /F nothing is done. Exit code 0 when all were ended, 128 when a /PID names
// no process (as taskkill does), 1 for a bad command line.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace TaskKill
{
    class Program
    {
        static int Main(string[] args)
        {
            bool force = false, tree = false;
            var pids = new List<int>();
            for (int i = 0; i < args.Length; i++)
            {
                var arg = args[i].ToUpperInvariant();
                int pid;
                if (arg == "/F")
                {
                    force = true;
                }
                else if (arg == "/T")
                {
                    tree = true;
                }
                else if (arg == "/PID" && i + 1 < args.Length && int.TryParse(args[i + 1], out pid))
                {
                    pids.Add(pid);
                    i++;
                }
                else
                {
                    Console.Error.WriteLine("ERROR: Invalid argument/option - '" + args[i] + "'.");
                    return 1;
                }
            }
            if (pids.Count == 0 || !force)
            {
                Console.Error.WriteLine("ERROR: only \"taskkill /F [/T] /PID <id>\" is done here.");
                return 1;
            }

            int exitCode = 0;
            var parents = tree ? ReadParentIds() : new Dictionary<int, int>();
            foreach (var pid in pids)
            {
                var victims = new List<int> { pid };
                for (int n = 0; n < victims.Count; n++)
                {
                    victims.AddRange(parents.Where(p => p.Value == victims[n] && !victims.Contains(p.Key)).Select(p => p.Key));
                }

                if (!Kill(pid))
                {
                    Console.Error.WriteLine("ERROR: The process \"" + pid + "\" not found.");
                    exitCode = 128;
                    continue;
                }
                Console.WriteLine("SUCCESS: The process with PID " + pid + " has been terminated.");
                foreach (var child in victims.Skip(1))
                {
                    if (Kill(child))
                    {
                        Console.WriteLine("SUCCESS: The process with PID " + child + " (child process of PID " + parents[child] + ") has been terminated.");
                    }
                }
            }
            return exitCode;
        }

        static bool Kill(int pid)
        {
            try
            {
                using (var p = Process.GetProcessById(pid))
                {
                    p.Kill();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Process id to parent id, from /proc/[pid]/stat (the field after the name).</summary>
        static Dictionary<int, int> ReadParentIds()
        {
            var parents = new Dictionary<int, int>();
            foreach (var dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(dir), out pid))
                {
                    continue;
                }
                try
                {
                    var stat = File.ReadAllText(Path.Combine(dir, "stat"));
                    // "pid (name) state ppid ...": the name may hold spaces and parentheses.
                    var fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
                    parents[pid] = int.Parse(fields[1]);
                }
                catch (Exception)
                {
                    // The process ended while the list was read.
                }
            }
            return parents;
        }
    }
}
