/*
 * Builds an AS-02 asset package from an MXF file by running external tools and reading their
 * output. MediaInfo's XML report decides whether the file qualifies, which requires a General
 * track profile of OP-1b. The same report supplies the video, audio and subtitle source names,
 * each resolved against the MXF file's own folder. When MediaInfo yields no usable subtitle names,
 * MXFdump's text output is searched instead. Any exception along the way yields null rather than a
 * partial package.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;
using static CommonClass.Data.AssetPackage;
using CommonControls.Code.MainPlayer;
using ApplicationSettings = CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Util;
using IXVELIO.XML;
namespace CommonControls.Code.AS02
{
    public class AS02Parser
    {
        public const string SUPPORTED_EXTENSION = ".mxf";
        /// <summary>
        /// Only the extension is checked, case-insensitively, so "clip.MXF" passes; the content is
        /// checked later in Load.
        /// </summary>
        public static bool IsPossibleParsableFormat(string filepath) =>
            System.IO.Path.GetExtension(filepath).Equals(SUPPORTED_EXTENSION, StringComparison.OrdinalIgnoreCase);

        public static AssetPackage Load(string filepath)
        {
            if (!IsPossibleParsableFormat(filepath))
                return null;
            try
            {
                // The path is quoted and prefixed for long file names before it goes to MediaInfo,
                // and empty output is treated as not parsable.
                var result = ProcessHelper.RunProcess(ApplicationSettings.Config.Paths.MediaInfo, $"--Output=XML \"{FileUtil.PrependStringForLongFilenames(filepath)}\"");
                if (result.output.IsNullOrEmpty())
                    return null;
                var mediaInfoDoc = XDocument.Parse(result.output);
                // Namespaces are stripped so that the unqualified XPath expressions below can
                // match MediaInfo's elements.
                mediaInfoDoc.StripNamespace();
                var mediaInfo = mediaInfoDoc.XPathSelectElement("/MediaInfo/media");
                if (mediaInfo == null)
                    return null;
                var general = mediaInfo.XPathSelectElement("track[@type=\"General\"]/Format_Profile");
                if (general == null)
                    return null;
                // The profile is trimmed and lower-cased, so " OP-1b " matches; any other profile
                // rejects the file.
                if (general.Value.Trim().ToLower() != "op-1b")
                    return null;
                var dir = System.IO.Path.GetDirectoryName(filepath);
                var assetPackage = new AssetPackage
                {
                    type = AssetPackage.Type.AS_02,
                    isOpenedFromPackage = true,
                    enableEmbeddedSubtitle = true,
                };
                // Each video track's extra Source value is a name joined to the MXF file's folder
                // with "/" and then passed through FixSlashesFoWindowPath.
                var videos = mediaInfo.XPathSelectElements("track[@type=\"Video\"]/extra/Source").Select(n => n.Value.Trim());
                var videos_lower = videos.Select(n => n.ToLower());
                assetPackage.videos = videos.Select(n => new VideoAsset { path = StringExtensions.FixSlashesFoWindowPath(dir + "/" + n) }).ToObservableCollection();
                // All audio track sources go into one shared audio channel.
                var audioChannel = new AssetPackage.AudioChannel();
                assetPackage.audioChannels.Add(audioChannel);
                audioChannel.audios = mediaInfo.XPathSelectElements("track[@type=\"Audio\"]/extra/Source").Select(n => new Asset { path = StringExtensions.FixSlashesFoWindowPath(dir + "/" + n.Value) }).ToObservableCollection();
                // Text track sources are trimmed and de-duplicated; Distinct is case-sensitive,
                // while the video exclusion below is not.
                var subtitleAssets = mediaInfo.XPathSelectElements("track[@type=\"Text\"]/extra/Source").Select(n => n.Value.Trim()).Distinct();
                // remove video assets from subtitle by checking filenames case-insensitive
                subtitleAssets = subtitleAssets.Where(s => !videos_lower.Contains(s.ToLower()));
                // Takes the fallback route when no Text source remains after removing names that
                // match a video file.
                if (subtitleAssets.Count() <= 0)
                {
                    result = ProcessHelper.RunProcess(ApplicationSettings.Config.Paths.MXFdumpExe, $"\"{FileUtil.PrependStringForLongFilenames(filepath)}\"");
                    if (!result.output.IsNullOrEmpty(true))
                    {
                        // Singleline lets the lazy gap span lines. For example, "to
                        // ANCDataDescriptor ...\n  URLString = sub.xml\n" captures "sub.xml",
                        // ending at the first whitespace after the name.
                        var regexForGettingAXSList = new Regex(@"to ANCDataDescriptor(?:.+?)[\n\s]{0,}URLString = (.+?)[\n\s]{1,}", RegexOptions.Singleline);
                        var filenamesInAxscontainerList = regexForGettingAXSList.Matches(result.output)
                                                                    .OfType<Match>()
                                                                    .Select(n => n.Groups[1].Value.Trim()).Distinct();
                        filenamesInAxscontainerList = filenamesInAxscontainerList.Where(s => !videos_lower.Contains(s.ToLower()));
                        // Subtitles found this way are flagged for a deep scan. If MXFdump gave no
                        // output, subtitles keeps whatever AssetPackage set up at construction.
                        assetPackage.subtitles = filenamesInAxscontainerList.Select(n => new AssetPackage.SubtitleAsset { path = StringExtensions.FixSlashesFoWindowPath(dir + "/" + n), forceSubtitleDeepScan = true }).ToObservableCollection();
                    }
                }
                else
                    assetPackage.subtitles = subtitleAssets.Select(n => new AssetPackage.SubtitleAsset { path = StringExtensions.FixSlashesFoWindowPath(dir + "/" + n) }).ToObservableCollection();

                // Subtitle pre-processing is switched on only when at least one subtitle was found
                // by either route.
                if (assetPackage.subtitles.Count > 0)
                    assetPackage.enableSubtitlePreProcessing = true;
                return assetPackage;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
