using CommonClass;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.IO;

namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// Tracks one external process that makes preview images for the annotations of one asset, and
    /// removes the files it made.
    /// </summary>
    public class AnnotationsThumbnailProcess
    {
        /// <summary>
        /// The finalizer runs CleanUp, so the image files and temp folders are deleted once this
        /// object is collected; callers must copy any image they keep before then.
        /// </summary>
        ~AnnotationsThumbnailProcess()
        {
            CleanUp();
        }

        /// <summary>
        /// instead of sending the whole list of annotations to the thumbnail generator process
        /// just send the frame number instead to reduce the amount of data sent to and from command line
        /// </summary>
        public List<Annotation> annotations { get; set; }

        /// <summary>
        /// returned by the thumbnail generator process
        /// </summary>
        public Dictionary<string, int> dictThumbnailFileNamesToFrameNumbers { get; set; }
        public List<string> thumbnailTempDirectories { get; set; }
        public List<int> invalidThumbnailFrameNumbers { get; set; }

        /// <summary>
        /// a process which generates the thumbnails for the annotations of a given asset
        /// </summary>
        public Process process { get; set; }
        public DateTime creationTime { get; set; }

        /// <summary>
        /// data shared by the thumbnail generator process and this object
        /// using a file to give the process the arguments necessary to run as it is too long and will crash if run as an input parameter
        /// </summary>
        public string DataExchangeFilename { get; set; }
        /// <summary>
        /// this is an object which is thread safe so that multiple threads can read and lock it
        /// to ensure that only a single thread is using it for a certain process/job
        /// </summary>
        public object thumbnailHolder { get; set; }

        /// <summary>
        /// cleans up any thumbnail images which may have been generated
        /// </summary>
        public void CleanUp()
        {
            // With no result map nothing is deleted, so the temp folders are kept as well; the
            // folders are removed only after a run that returned images.
            if(dictThumbnailFileNamesToFrameNumbers == null)
            {
                return ;
            }
            //get rid of the thumbnail files which are no longer used
            foreach(var kvp in dictThumbnailFileNamesToFrameNumbers)
            {
                try
                {
                    if (File.Exists(kvp.Key))
                    {
                        File.Delete(kvp.Key);
                    }
                }
                catch { }
            }
            if(thumbnailTempDirectories != null && thumbnailTempDirectories.Count > 0)
            {
                foreach (string sTempDirectory in thumbnailTempDirectories)
                {
                    try
                    {
                        if (Directory.Exists(sTempDirectory))
                        {
                            // Deletes the folder recursively, so the whole folder and everything
                            // in it is removed.
                            Directory.Delete(sTempDirectory, true);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

        } 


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
        /// Only the asset and the frame numbers go to the process, in that order; results come back
        /// keyed by frame number, not annotation.
        /// </summary>
        public void CreateThumbnailprocess(List<Annotation> annotations, AssetPackage asset, int iResolution)
        {
            this.annotations = annotations;
            this.assetPackage = asset;
            this.creationTime = DateTime.Now;
            // Results from an earlier run are cleared so they cannot mix with this one.
            dictThumbnailFileNamesToFrameNumbers = null;
            invalidThumbnailFrameNumbers = null;
            thumbnailTempDirectories = null;
            var sData = JsonConvert.SerializeObject(
                new List<object>()
                {
                    asset,
                    new { frameNumbers = annotations.Select(a => a.frameNumber).ToList() }
                }, Formatting.Indented);
            StringBuilder sbProductInfo = new StringBuilder();
            sbProductInfo.Append(AXPlayerController.Instance().GenerateProductString().Replace("\"", "\"\""));
            var sArguments = $"/resolution={iResolution} /ParentProcessID={Process.GetCurrentProcess().Id}" +
                $" /ProductInfo=\"{sbProductInfo.ToString()}\"";
            var (process, sDataExchangeFilename) = Annotation.CreateThumbnailProcess(sData, sArguments);
            this.process = process;
            this.DataExchangeFilename = sDataExchangeFilename;
        }

        public bool HasExited()
        {
            return process == null || process.HasExited;
        }

        /// <summary>
        /// Each read adds its temp folder to the list, so several runs on one object are all
        /// cleaned up later; a missing location adds a null entry.
        /// </summary>
        public void ReadDataFromTempFile()
        {
            using (StreamReader reader = new StreamReader(DataExchangeFilename))
            {
                var jsonResults = Newtonsoft.Json.Linq.JObject.Parse(reader.ReadToEnd());
                var sTempDirectory = jsonResults["thumbnailLocation"]?.ToString();
                if (thumbnailTempDirectories == null)
                {
                    thumbnailTempDirectories = new List<string>() { sTempDirectory };
                }
                else
                {
                    thumbnailTempDirectories.Add(sTempDirectory);
                }

                var jsonThumbnailResults = jsonResults["thumbnailDetails"] as Newtonsoft.Json.Linq.JArray ?? new Newtonsoft.Json.Linq.JArray();
                if (jsonThumbnailResults != null && jsonThumbnailResults.Count > 0)
                {
                    // convert the results to a dictionary mapping the created thumbnail file name to the frame number
                    // only take valid frame numbers with a file name
                    // frame numbers without a file name are taken as invalid thumbnails
                    dictThumbnailFileNamesToFrameNumbers = jsonThumbnailResults
                        .Where(item => item["FrameNumber"] != null && item["Filename"] != null &&
                        item["Filename"].Type != Newtonsoft.Json.Linq.JTokenType.Null &&
                        !string.IsNullOrWhiteSpace(item["Filename"].ToString()))
                        .GroupBy(item => item["Filename"].ToString()).ToDictionary(
                            group => group.Key,
                            group => group.First()["FrameNumber"].Value<int>()
                        );
                    // Frames that came back with no usable file name are collected once each, so
                    // callers can mark those annotations as having no image.
                    invalidThumbnailFrameNumbers = jsonThumbnailResults
                        .Where(item => item["FrameNumber"] != null && (
                        item["Filename"] == null || item["Filename"].Type == Newtonsoft.Json.Linq.JTokenType.Null ||
                        string.IsNullOrWhiteSpace(item["Filename"].ToString())))
                        .Select(item => item["FrameNumber"].Value<int>()).Distinct().ToList();
                }
            }

            try
            {
                if (File.Exists(DataExchangeFilename))
                {
                    File.Delete(DataExchangeFilename);
                }
            }
            catch
            {
            }
        }
    }
}
