/*
 * SRTFiles groups subtitle file names under a subtitle name, and
 * ConvertedSubtitlesLanguageTaskSettings attaches one such group to the subtitle language settings
 * it extends. AddFile creates the dictionary and each list on first use, and GetFiles flattens
 * them back into a single list.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using static Captions_Decoder.ScenaristClosedCaption;
using System.Collections.Generic;
using Xceed.Wpf.AvalonDock;

namespace CommonControls.Code.QCEye.Templates
{
    public class ConvertedSubtitlesLanguageTaskSettings : SubtitlesLanguageTaskSettings
    {
        public SRTFiles ConvertedSRTFiles{ get; set; }

    }

    public class SRTFiles
    {
        public string path { get; set; }
        public Dictionary<string, List<string>> dictSRTFiles{ get; set; }

        /// <summary>
        /// Duplicate file names are kept; an existing key whose list is null gets a fresh list
        /// before the append.
        /// </summary>
        public void AddFile(string sSubtitleName, string sFilename)
        {
            if (dictSRTFiles == null)
            {
                dictSRTFiles = new Dictionary<string, List<string>>();
            }
            if (dictSRTFiles.ContainsKey(sSubtitleName))
            {
                if (dictSRTFiles[sSubtitleName]==null)
                {
                    dictSRTFiles[sSubtitleName] = new List<string>();
                }
            }
            else
            {
                dictSRTFiles[sSubtitleName] = new List<string>();
            }

            dictSRTFiles[sSubtitleName].Add(sFilename);
        }

        /// <summary>
        /// Order follows dictionary enumeration, then insertion order within each subtitle name.
        /// </summary>
        public List<string> GetFiles()
        {
            List<string> lstFiles = new List<string>();
            foreach (var item in dictSRTFiles)
            {               

                foreach (var filePath in item.Value) {

                    lstFiles.Add(filePath);
                }
            }
            return lstFiles;
        }
    }
}
