/*
 * Runs an external thumbnail generator for one asset of a project and collects its single result.
 * IACreateThumbnailprocess must come first: it records the project and asset, serializes the asset
 * to JSON and starts the process through Annotation.CreateThumbnailProcess, which also returns the
 * data exchange file's name. Callers then wait until HasExited is true, or stop a long run with
 * KillProcess, using RunningTime to measure elapsed seconds. ReadDataFromTempFile then reads the
 * temp directory and the first thumbnail's file name and properties from that file and deletes it.
 */
using CommonClass;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace CommonControls.Code.MainPlayer.Data
{
    public class ThumbnailProcess
    {
        public string tempDirectory { get; set; }
        public string ThumbnailFileName { get; set; }
        public string FileProperties { get; set; }

        public Process process { get; set; }
        public DateTime creationTime { get; set; }

        public string DataExchangeFilename { get; set; }
        public object thumbnailHolder { get; set; }

        public int projectID { get; set; }
        public string projectName { get; set; }

        public void KillProcess()
        {
            if (process != null && !process.HasExited)
            {
                process.Kill();
            }
        }

        public AssetPackage assetPackage { get; set; }

        public double RunningTime()
        {
            return (DateTime.Now - creationTime).TotalSeconds;
        }
        /// <summary>
        /// ThumbnailFileName is reset to null, so it stays null unless ReadDataFromTempFile later
        /// finds a result for this run.
        /// </summary>
        public void IACreateThumbnailprocess(int iProjectID, string sProjectName, AssetPackage asset, int iResolution, int iPercentOffset)
        {
            projectID = iProjectID;
            projectName = sProjectName;
            assetPackage = asset;
            creationTime = DateTime.Now;
            ThumbnailFileName = null;


            // A null asset yields null JSON, which is still passed on to the process.
            var sAssetPackageJSON = asset?.Serialize();
            StringBuilder sbProductInfo = new StringBuilder();
            // Doubling each quote lets the product string sit inside the quoted /ProductInfo
            // argument, so a"b is passed as a""b.
            sbProductInfo.Append(AXPlayerController.Instance().GenerateProductString().Replace("\"", "\"\""));
            // The current process ID goes to the generator as /ParentProcessID; /offset forwards
            // the caller's percentage unchanged.
            var sArguments = $"/resolution={iResolution} /offset={iPercentOffset} /ParentProcessID={Process.GetCurrentProcess().Id}" +
                $" /ProductInfo=\"{sbProductInfo.ToString()}\"";
            var (process, sDataExchangeFilename) = Annotation.CreateThumbnailProcess(sAssetPackageJSON, sArguments);
            this.process = process;
            this.DataExchangeFilename = sDataExchangeFilename;
        }

        /// <summary>
        /// Reports true when no process was ever started, so a caller waiting on it does not loop
        /// forever.
        /// </summary>
        public bool HasExited()
        {
            return process == null || process.HasExited;
        }
        
        /// <summary>
        /// DataExchangeFilename must already name an existing file; otherwise StreamReader throws
        /// before anything is read.
        /// </summary>
        public void ReadDataFromTempFile()
        {
            using (StreamReader reader = new StreamReader(DataExchangeFilename))
            {
                var jsonResults = Newtonsoft.Json.Linq.JObject.Parse(reader.ReadToEnd());
                this.tempDirectory = jsonResults["thumbnailLocation"]?.ToString();


                // A missing or non-array thumbnailDetails becomes an empty array, so
                // ThumbnailFileName and FileProperties keep their previous values.
                var jsonThumbnailResults = jsonResults["thumbnailDetails"] as Newtonsoft.Json.Linq.JArray ?? new Newtonsoft.Json.Linq.JArray();
                if (jsonThumbnailResults != null && jsonThumbnailResults.Count > 0)
                {
                    // only go through the first result 
                    this.ThumbnailFileName = jsonThumbnailResults[0]["Filename"]?.ToString();
                    // Only the first entry is read; any further entries the generator wrote are
                    // ignored.
                    this.FileProperties = jsonThumbnailResults[0]["FileProperties"]?.ToString();
                }
            }

            // The exchange file is deleted only after the reader is disposed, and a failed delete
            // is ignored.
            try
            {
                if (File.Exists(DataExchangeFilename))
                {
                    File.Delete(DataExchangeFilename);
                }
            }
            catch { }
        }

        /// <summary>
        /// Parses one output line as a JSON object holding Filename and FileProperties.
        /// ThumbnailFileName is cleared first, so a blank line, invalid JSON or a missing Filename
        /// leaves it null; the exception from calling ToString on a missing value is swallowed.
        /// </summary>
        void Process_OutputDataReceived1(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                // get output
                var output = e.Data.Trim();
                ThumbnailFileName = null;
                try
                {
                    if (output != "")
                    {
                        var jsonResults = Newtonsoft.Json.Linq.JObject.Parse(output);
                        ThumbnailFileName = jsonResults.GetValue("Filename").ToString();
                        FileProperties = jsonResults.GetValue("FileProperties").ToString();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
