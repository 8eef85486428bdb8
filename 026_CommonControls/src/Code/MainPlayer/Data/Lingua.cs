/*
 * Starts the Python interpreter found in the Python folder under linguaRootDir on main.py, passing
 * an input file, an output file and a rounded threshold, then reads back what the script writes.
 * The root directory must be set through the constructor or SetLinguaRootDir before
 * TextLanguageDetection, which starts the process and returns without waiting. Waiting on process
 * is the caller's job: GetResults only checks that outputFile exists, so it returns whatever the
 * file holds at that moment, or null.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace CommonControls.Code.MainPlayer.Data
{
    public class Lingua
    {
        private const string m_sPythonFileToRun = "main.py";
        private const string m_sRelativePathPythonExecutable = "Python";
        private const string m_sResultSubFolder = "result";

        public Process process { get; set; }
        public string linguaRootDir { get; set; }
        public int subtitleID { get; set; }
        public string outputFile { get; set; }
        public string rawResults { get; set; }

        public Lingua()
        {
            process = null;
        }
        public Lingua(string sLinguaRootDir)
        {
            linguaRootDir = sLinguaRootDir;
        }

        public void SetLinguaRootDir(string sLinguaRootDir)
        {
            linguaRootDir = sLinguaRootDir;
        }

        /// <summary>
        /// Starts with no shell and no console window and without capturing output; the caller gets
        /// the running Process.
        /// </summary>
        private static Process RunProcess(string sExecutableFileName, string sWorkingDir, string sParameters)
        {
            Process process = new Process()
            {
                StartInfo = { WorkingDirectory = sWorkingDir, Arguments = sParameters, FileName = sExecutableFileName, CreateNoWindow = true, UseShellExecute = false, RedirectStandardOutput = false }
            };
            process.Start();

            return process;
        }

        public void TextLanguageDetection(int iSubtitleID, string InputFile, string sOutputFile, double dblThreshold)
        {
            string sThreshold;
            // The threshold is sent with at most three decimals in invariant format: 0.12345
            // becomes "0.123" even under a culture that writes a decimal comma.
            double dblRoundedValue = Math.Round(dblThreshold, 3);
            sThreshold = dblRoundedValue.ToString(CultureInfo.InvariantCulture);

            if (linguaRootDir == null)
                throw new Exception("Lingua root directory has not been set");

            subtitleID = iSubtitleID;
            outputFile = sOutputFile;

            string sExecutableFileName = Path.Combine(linguaRootDir, m_sRelativePathPythonExecutable, "python.exe");

            string sParameters = "\"" + Path.Combine(linguaRootDir, m_sPythonFileToRun) + "\"";

            sParameters += " -i \"" + InputFile + "\" -o \"" + sOutputFile + "\" -c " + sThreshold;

            process = RunProcess(sExecutableFileName, linguaRootDir, sParameters);
        }

        public string GetResults()
        {
            if (File.Exists(outputFile))
            {
                rawResults = File.ReadAllText(outputFile);
                return rawResults;
            }
            else
                return null;
        }
    }
}
