/*
 * Turns the process command line into a CommandLineArgs object for the player. Arguments without a
 * leading slash are taken as a media file path. Slash arguments are split once at '=' into a
 * case-insensitive key and a value, and each key writes to fields on the result or its asset
 * package. A /protocol link is rewritten into slash arguments and parsed by the same routine
 * recursively, and that inner result replaces everything else. After the loop the opened file and
 * video list are settled, switches that were not given are filled from stored settings, and the
 * delete-after-import flag is spread over the collected import reports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using static CommonControls.Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.DataTypeHandle;
using System.Collections.ObjectModel;
using System.Web;
using System.Collections.Specialized;

using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.ImageSequence;
using static CommonClass.Data.AssetPackage;
using Newtonsoft.Json;
using CommonControls.Code.MainPlayer.IrisCloud;
using WampSharp.V2.Rpc;

namespace CommonControls.Code.MainPlayer.Applications
{
    /// <summary>
    /// Static helper that keeps no state; every result travels in the returned CommandLineArgs.
    /// </summary>
    public class CommandLineArgumentsHelper
    {
        /// <summary>
        /// Element 0 of the process arguments is the program path, which the parser skips.
        /// </summary>
        public static CommandLineArgs ParseCommandLineArgs()
        {
            string[] args = Environment.GetCommandLineArgs();
            return InternalParseArgs(args);
        }

        /// <summary>
        /// Index 0 is never read as an argument because the loop starts at 1, so
        /// ParseFromProtocolLink pads its list with an empty string at the front. For scalar fields
        /// a later argument overwrites an earlier one; for list fields each argument appends.
        /// </summary>
        private static CommandLineArgs InternalParseArgs(string[] args)
        {
            var result = new CommandLineArgs();

            int c = args.Count();
            // With no real arguments the fresh result is returned as is, and
            // ApplyStateSettingsWhenNeeded is not called.
            if (c <= 1) return result;

            // These flags record whether the user gave each switch explicitly;
            // ApplyStateSettingsWhenNeeded only fills in values for switches still marked as
            // absent.
            result.enableEmbeddedAudioParamExist = false;
            result.enableEmbeddedSubtitleParamExist = false;
            result.enableSubtitlePreProcessingParamExist = false;
            result.enableSubtitlePreProcessingForVideoSourceFileExist = false;
            result.enableSubtitlesDeepScanParamExist = false;

            // Kept local and applied after the loop, so /deleteimportreport affects every import
            // report wherever it appears on the command line.
            bool deleteImportReport = false;

            for (int i = 1; i < c; i++)
            {
                // Trimming first means surrounding spaces cannot hide the leading slash.
                string txtTrim = args[i].Trim();
                // An argument without a leading slash is a media path resolved against the current
                // directory. If several are given the last valid one wins, and a path that
                // GetFullPath rejects is skipped without error.
                if (!txtTrim.StartsWith("/")) //video  file
                {
                    try
                    {
                        result.filepath = Path.GetFullPath(txtTrim);
                    }
                    catch { }

                    continue;
                }

                // All leading slashes are removed, so //play is read the same as /play.
                txtTrim = txtTrim.TrimStart(new char[] { '/' });
                // The split makes at most two parts, so a value may contain '=': /video=a=b.mp4
                // gives the key video and the value a=b.mp4. Empty parts are dropped, so /play=
                // yields one element and counts as a switch with no value.
                var subText = txtTrim.Split(new char[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
                // Keys are lowercased, so /Play and /PLAY match; values keep their case.
                string key = subText[0].Trim().ToLower();

                // These bare switches are matched before the value check, so any value given with
                // them is ignored: /demo=0 still sets forceDemo.
                if (key == "demo")
                    result.forceDemo = true;
                else if (key == "play")
                    result.forcePlay = true;
                else if (key == "deleteimportreport") //auto delete import report file 
                    deleteImportReport = true;
                else if (key == "closefile")
                    result.closeFile = true;
                else if (key == "quitafterstarted")
                    result.QuitAfterStarted = true;
                else if (key == "iriscloud")
                {
                    string jsonTxt = null;
                    if (subText.Length >= 2)
                        jsonTxt = subText[1].Trim();

                    // The iriscloud key is handled even without a value. A missing, blank or
                    // unparsable JSON text leaves a default IrisCloudConfig, so the config is
                    // non-null whenever the key appears.
                    if (jsonTxt.IsNullOrEmpty(true))
                    {
                        // empty IRIS Cloud Link - do nothing
                        result.irisCloudConfig = new IrisCloudConfig();
                        continue;
                    }

                    try
                    {
                        result.irisCloudConfig = JsonConvert.DeserializeObject<IrisCloudConfig>(jsonTxt);
                    }
                    catch (Exception)
                    {
                        result.irisCloudConfig = new IrisCloudConfig();
                        continue;
                    }

                    continue;
                }
                else if (subText.Length == 2)
                {
                    // Every key below needs a value. A key written without '=', or with an empty
                    // value, falls through and is ignored.
                    string value = subText[1].Trim();

                    if (key == "i")
                        result.sdiCardNo = value.ToInt32();

                    else if (key == "c")
                        result.sdiChannel = value.ToInt32();

                    else if (key == "p")
                        result.COMPort = value.ToInt32();

                    else if (key == "startframe")
                    {
                        // startframe, starttc, startctc and starttime all write into one lazily
                        // created StartPosition, so several of them can be combined in one call.
                        if (result.assetPackage.startPosition == null)
                            result.assetPackage.startPosition = new AssetPackage.StartPosition();
                        result.assetPackage.startPosition.frame = value.ToInt64();
                    }
                    else if (key == "starttc")
                    {
                        if (result.assetPackage.startPosition == null)
                            result.assetPackage.startPosition = new AssetPackage.StartPosition();
                        result.assetPackage.startPosition.timecode = value;
                    }
                    else if (key == "startctc")
                    {
                        if (result.assetPackage.startPosition == null)
                            result.assetPackage.startPosition = new AssetPackage.StartPosition();
                        result.assetPackage.startPosition.controlTimecode = value;
                    }
                    else if (key == "starttime")
                    {
                        if (result.assetPackage.startPosition == null)
                            result.assetPackage.startPosition = new AssetPackage.StartPosition();
                        result.assetPackage.startPosition.time = value;
                    }
                    else if (key == "markinframe")
                        result.assetPackage.markIn = value.ToInt64();

                    else if (key == "markoutframe")
                        result.assetPackage.markOut = value.ToInt64();
                    else if (key == "markintc")
                    {
                        // Mark-in and mark-out frame numbers go to plain fields. The timecode,
                        // control-timecode and time forms each fill a lazily created
                        // MarkInOutPosition, with one object for mark-in and one for mark-out.
                        if (result.assetPackage.markInPosition == null)
                            result.assetPackage.markInPosition = new AssetPackage.MarkInOutPosition();
                        result.assetPackage.markInPosition.timecode = value;
                    }
                    else if (key == "markinctc")
                    {
                        if (result.assetPackage.markInPosition == null)
                            result.assetPackage.markInPosition = new AssetPackage.MarkInOutPosition();
                        result.assetPackage.markInPosition.controlTimecode = value;
                    }
                    else if (key == "markintime")
                    {
                        if (result.assetPackage.markInPosition == null)
                            result.assetPackage.markInPosition = new AssetPackage.MarkInOutPosition();
                        result.assetPackage.markInPosition.time = value;
                    }
                    else if (key == "markouttc")
                    {
                        if (result.assetPackage.markOutPosition == null)
                            result.assetPackage.markOutPosition = new AssetPackage.MarkInOutPosition();
                        result.assetPackage.markOutPosition.timecode = value;
                    }
                    else if (key == "markoutctc")
                    {
                        if (result.assetPackage.markOutPosition == null)
                            result.assetPackage.markOutPosition = new AssetPackage.MarkInOutPosition();
                        result.assetPackage.markOutPosition.controlTimecode = value;
                    }
                    else if (key == "markouttime")
                    {
                        if (result.assetPackage.markOutPosition == null)
                            result.assetPackage.markOutPosition = new AssetPackage.MarkInOutPosition();
                        result.assetPackage.markOutPosition.time = value;
                    }

                    else if (key == "imagesequencefolder")
                    {
                        try
                        {
                            // The folder is scanned by the image-sequence parser. Only a non-empty
                            // result switches the package into image-sequence mode, and an
                            // exception while resolving or scanning leaves the package unchanged.
                            string imageSeqFolder = Path.GetFullPath(value);
                            ObservableCollection<AssetPackage.ImageSequenceAsset> imageSequences =
                                Parser.GetImageSequenceAssetsByParseImageSequenceFolder(imageSeqFolder);

                            if (!imageSequences.IsNullOrEmpty())
                            {
                                result.assetPackage.imageSequences = imageSequences;
                                result.assetPackage.isImageSequence = true;
                            }
                        }
                        catch { }
                    }

                    else if (key == "video")
                    {
                        try
                        {
                            // Each /video argument appends one entry. These entries are cleared
                            // later if a bare file path or an image sequence is also given.
                            result.assetPackage.videos.Add(new VideoAsset()
                            {
                                path = Path.GetFullPath(value)
                            });
                        }
                        catch { }
                    }
                    else if (key == "audio")
                    {
                        try
                        {
                            string audioFile = Path.GetFullPath(value);
                            var firstAudioChannel = new AssetPackage.AudioChannel();
                            // All /audio files go into the first audio channel. That channel is
                            // created only when the package has none, so several /audio arguments
                            // stack in the same channel.
                            if (result.assetPackage.audioChannels.Count <= 0)
                                result.assetPackage.audioChannels.Add(firstAudioChannel);

                            result.assetPackage.audioChannels.
                                First().audios.Add(new Asset()
                                {
                                    path = audioFile
                                });
                        }
                        catch { }
                    }
                    else if (key == "subtitle")
                    {
                        try
                        {
                            // Each /subtitle argument appends one subtitle asset.
                            result.assetPackage.subtitles.Add(new AssetPackage.SubtitleAsset()
                            {
                                path = Path.GetFullPath(value)
                            });
                        }
                        catch { }
                    }
                    else if (key == "enableembeddedaudio")
                    {
                        // Only the exact text 1 enables the option and any other value disables
                        // it. The switch is still marked as given either way, so stored settings
                        // do not override it.
                        result.assetPackage.enableEmbeddedAudio = value == "1";
                        result.enableEmbeddedAudioParamExist = true;
                    }
                    else if (key == "enableembeddedsubtitle")
                    {
                        // The embedded-subtitle, subtitle pre-processing and deep-scan switches
                        // follow the same rule: only 1 enables, and each switch marks its own
                        // flag.
                        result.assetPackage.enableEmbeddedSubtitle = value == "1";
                        result.enableEmbeddedSubtitleParamExist = true;
                    }
                    else if (key == "enablesubtitlepreprocessing")
                    {
                        result.assetPackage.enableSubtitlePreProcessing = value == "1";
                        result.enableSubtitlePreProcessingParamExist = true;
                    }
                    else if (key == "enablesubtitledeepscan")
                    {
                        result.assetPackage.enableSubtitlesDeepScan = value == "1";
                        result.enableSubtitlesDeepScanParamExist = true;
                    }

                    else if (key == "volume")
                    {
                        // The value is a fraction scaled to percent, and the int cast drops any
                        // remaining fraction: 0.5 gives 50 and 1.25 gives 125. Text that does not
                        // parse leaves the volume unchanged.
                        double? volumeValue = value.ToDouble();
                        if (volumeValue.HasValue)
                        {
                            result.assetPackage.volume = (int)(volumeValue * 100);
                        }
                    }

                    else if (key == "addtoplaylist")
                        result.addToPlaylist = value == "1";

                    else if (key == "protocol")
                    {
                        // A link containing the cmdlink marker is expanded and parsed on its own.
                        // That result is returned at once, discarding everything parsed from the
                        // other arguments of this call.
                        var r = ParseFromProtocolLink(value);
                        if (r != null)
                            return r;

                        // Otherwise the value is tried as annotation project parameters; when the
                        // parse returns null nothing is recorded.
                        var p = CommandLineArgs.AnnotationProjectParams.Parse(value);
                        if (p != null)
                        {
                            result.annotationParams = p;
                        }

                        continue;
                    }

                    else if (key == "importquameroer" ||
                             key == "importvc")
                    {
                        try
                        {
                            // The file is recorded even when it does not exist, with
                            // FileDoesNotExist set, and any import request marks the result as
                            // needing sign-in. The five import key pairs in this chain behave
                            // identically and differ only in their names.
                            string path = Path.GetFullPath(value);
                            var tmp = new QuameRoerFile()
                            {
                                File = path,
                                FileDoesNotExist = !File.Exists(path)
                            };
                            result.QCReportFiles.Add(tmp);
                            result.RequireSignIn = true;
                        }
                        catch { }
                    }

                    else if (key == "importvenerareport" ||
                             key == "importvr")
                    {
                        try
                        {
                            string path = Path.GetFullPath(value);
                            var tmp = new QuameRoerFile()
                            {
                                File = path,
                                FileDoesNotExist = !File.Exists(path)
                            };
                            result.QCReportFiles.Add(tmp);
                            result.RequireSignIn = true;
                        }
                        catch { }
                    }

                    else if (key == "importbatonreport" ||
                             key == "importbr")
                    {
                        try
                        {
                            string path = Path.GetFullPath(value);
                            var tmp = new QuameRoerFile()
                            {
                                File = path,
                                FileDoesNotExist = !File.Exists(path)
                            };
                            result.QCReportFiles.Add(tmp);
                            result.RequireSignIn = true;
                        }
                        catch { }
                    }

                    else if (key == "importaurorareport" ||
                             key == "importau")
                    {
                        try
                        {
                            string path = Path.GetFullPath(value);
                            var tmp = new QuameRoerFile()
                            {
                                File = path,
                                FileDoesNotExist = !File.Exists(path)
                            };
                            result.QCReportFiles.Add(tmp);
                            result.RequireSignIn = true;
                        }
                        catch { }
                    }

                    else if (key == "importqscanreport" ||
                             key == "importqs")
                    {
                        try
                        {
                            string path = Path.GetFullPath(value);
                            var tmp = new QuameRoerFile()
                            {
                                File = path,
                                FileDoesNotExist = !File.Exists(path)
                            };
                            result.QCReportFiles.Add(tmp);
                            result.RequireSignIn = true;
                        }
                        catch { }
                    }

                    else if (key == "repeatmode")
                    {
                        // Mode names compare case-insensitively; an unknown name leaves
                        // playlistMode at its current value.
                        if (string.Compare(value, "repeat_current", true) == 0)
                        {
                            result.playlistMode = PlaylistMode.REPEAT_ONE;
                        }
                        else if (string.Compare(value, "repeat_all", true) == 0)
                        {
                            result.playlistMode = PlaylistMode.REPEAT_ALL;
                        }
                        else if (string.Compare(value, "repeat_off", true) == 0)
                        {
                            result.playlistMode = PlaylistMode.REPEAT_OFF;
                        }

                    }

                    else if (key == "audiorouting")
                    {
                        // Routes are added to any mapping object already built by earlier
                        // /audiorouting, /mute or /unmute arguments.
                        var mappings = result.audioRoutingMappings;
                        if (mappings == null)
                            mappings = new CommandLineArgs.AudioRoutingMappings();

                        //------------format---------------//
                        // 1,2;1,4;3,5...
                        // mean: input 1 -> output 2, input 1 -> output 4, input 3 -> output 5
                        //----------------------------------//
                        var parsedRoutes = new List<CommandLineArgs.AudioRoutingMappings.Route>();
                        // Example 1,2;1,4;3,5: every pair passes the range checks and becomes
                        // zero-based, giving output 1 with input 0, output 3 with input 0, and
                        // output 4 with input 2.
                        foreach (string r in value.Split(new char[] { ';' }))
                        {
                            string[] pair = r.Split(new char[] { ',' });

                            // An entry that is not exactly two comma-separated parts is skipped
                            // without error.
                            if (pair.Count() != 2)
                                continue;

                            // The pair -1,-1 sets clearMappingFirst instead of adding a route.
                            if (pair[0] == "-1" && pair[1] == "-1")
                            {
                                mappings.clearMappingFirst = true;
                                continue;
                            }

                            // A failed parse or an out-of-range number skips only this pair; the
                            // other pairs in the same value still apply.
                            int input = -1;
                            if (!int.TryParse(pair[0], out input))
                                continue;

                            // Inputs are accepted from 1 to 1024 and outputs from 1 to 16. Both
                            // are one-based on the command line and stored zero-based.
                            if (input < 1 || input > 1024)
                                continue;
                            input--; //input starting from 1

                            int output = -1;
                            if (!int.TryParse(pair[1], out output))
                                continue;

                            if (output < 1 || output > 16)
                                continue;

                            output--; //output starting from 1

                            // Within one argument, routes are grouped per output, and an input
                            // listed twice for the same output is stored once.
                            var route = parsedRoutes.FirstOrDefault(rc => rc.outputChannelNo == output);
                            if (route == null)
                            {
                                route = new CommandLineArgs.AudioRoutingMappings.Route() { outputChannelNo = output };
                                parsedRoutes.Add(route);
                            }

                            if (!route.inputChannelNo.Contains(input))
                                route.inputChannelNo.Add(input);

                        }

                        // Routes from a second /audiorouting argument are appended rather than
                        // merged, so the same output can then appear in two Route entries.
                        if (mappings.routes == null)
                            mappings.routes = parsedRoutes;
                        else
                            mappings.routes.AddRange(parsedRoutes);

                        result.audioRoutingMappings = mappings;
                    }

                    else if (key == "mute")
                    {
                        // Mute and unmute both reuse the existing mapping's channel lists, so
                        // repeated arguments accumulate. A mapping object is created only when
                        // ParseMuteChannels finds something usable.
                        CommandLineArgs.AudioRoutingMappings.MuteChannels currentMute = null;

                        var mapping = result.audioRoutingMappings;
                        if (mapping != null)
                        {
                            currentMute = mapping.muteChannels;
                        }

                        // Null here means the value held no valid channel, and the mapping stays
                        // as it was.
                        currentMute = ParseMuteChannels(value, currentMute);
                        if (currentMute != null)
                        {
                            if (mapping == null)
                                mapping = new CommandLineArgs.AudioRoutingMappings();
                            mapping.muteChannels = currentMute;

                            result.audioRoutingMappings = mapping;
                        }
                    }

                    else if (key == "unmute")
                    {
                        CommandLineArgs.AudioRoutingMappings.MuteChannels currentUnmute = null;

                        var mapping = result.audioRoutingMappings;
                        if (mapping != null)
                        {
                            currentUnmute = mapping.unmuteChannels;
                        }

                        currentUnmute = ParseMuteChannels(value, currentUnmute);
                        if (currentUnmute != null)
                        {
                            if (mapping == null)
                                mapping = new CommandLineArgs.AudioRoutingMappings();
                            mapping.unmuteChannels = currentUnmute;

                            result.audioRoutingMappings = mapping;
                        }
                    }

                    else if (key == "irisqcjob")
                    {
                        try
                        {
                            // A value that the job deserializer cannot read leaves irisQCJob
                            // unset.
                            result.irisQCJob = IrisQCManagerWebAPI.Data.AssignedJob.Deserialize(value);
                        }
                        catch (Exception)
                        {
                            // we ignore it silently here and hope it having no sideeffect in other features
                        }
                    }


                    else if (key == "instancesynchostportno")
                    {
                        int number = -1;
                        // Negative or non-numeric port numbers are ignored; zero is accepted. The
                        // connect port below follows the same rule.
                        if (int.TryParse(value, out number) && number >= 0)
                        {
                            result.instanceSyncHostPortNo = number;
                        }
                    }

                    else if (key == "instancesyncconnectportno")
                    {
                        int number = -1;

                        if (int.TryParse(value, out number) && number >= 0)
                        {
                            result.instanceSyncConnectPortNo = number;
                        }
                    }

                    else if (key == "dockinglayout")
                    {
                        // Text values such as the docking layout, group name and login are stored
                        // trimmed, with no further checks.
                        result.loadDockingLayoutName = value.Trim();
                    }

                    else if (key == "groupid")
                    {
                        int val = -1;
                        // groupid and assetpackageid keep their previous value when the text is
                        // not an integer; the latter is stored in projectID.
                        if (int.TryParse(value, out val))
                            result.groupID = val;
                    }

                    else if (key == "groupname")
                    {
                        result.groupName = value.Trim();
                    }

                    else if (key == "assetpackageid")
                    {
                        int val = -1;
                        if (int.TryParse(value, out val))
                            result.projectID = val;
                    }

                    else if (key == "login")
                    {
                        result.userLoginEmail = value.Trim();
                    }

                    else if (key == "password")
                    {
                        result.userLoginPassword = value.Trim();
                    }
                }
            }

            // A bare file path takes priority over /video arguments: it replaces the whole video
            // list and becomes the opened path. Otherwise the first /video entry, if any, is
            // opened.
            if (!result.filepath.IsNullOrEmpty())
            {
                result.assetPackage.openFilePath = result.filepath;
                result.assetPackage.videos.Clear();
                result.assetPackage.videos.Add(new VideoAsset()
                {
                    path = result.filepath
                });
            }
            else
            {
                var video = result.assetPackage.videos.FirstOrDefault();
                if (video != null)
                    result.assetPackage.openFilePath = video.path;
            }

            // An image sequence takes priority over both, so the video list is emptied while
            // openFilePath keeps whatever was set above.
            if (result.assetPackage.isImageSequence)
                result.assetPackage.videos.Clear();

            // This runs after the loop, so only switches never seen on the command line take their
            // values from stored settings.
            ApplyStateSettingsWhenNeeded(result);

            //adjust some flags if needed
            if (deleteImportReport)
            {
                // The flag reaches every QC report file collected above. The quameroReports and
                // obreroReports lists are not filled in this method and are marked only if they
                // already hold entries.
                if (!result.QCReportFiles.IsNullOrEmpty())
                    result.QCReportFiles.ForEach(r => r.DeleteAfterImport = true);

                if (!result.quameroReports.IsNullOrEmpty())
                    result.quameroReports.ForEach(r => r.deleteAfterImport = true);

                if (!result.obreroReports.IsNullOrEmpty())
                    result.obreroReports.ForEach(r => r.deleteAfterImport = true);
            }

            return result;
        }
       

        /// <summary>
        /// Parses a comma list of one-based channels from 1 to 16 and adds them zero-based to
        /// muteChannels, creating it when null. Example: 1,3,20 adds 0 and 2 and skips 20. In 1,-1
        /// the -1 stops the loop and sets applyAll, and nothing from that value is added. Returns
        /// null when no valid channel and no -1 appear, as with 0,abc.
        /// </summary>
        private static CommandLineArgs.AudioRoutingMappings.MuteChannels ParseMuteChannels(string value, CommandLineArgs.AudioRoutingMappings.MuteChannels muteChannels)
        {
            //------------format---------------//
            // 1,2,3... : mean: mute channel 1, 2, 3...
            // -1: mean mute all channel
            //----------------------------------//
            bool applyAllChannel = false;
            var channels = new List<int>();

            foreach (var item in value.Split(new char[] { ',' }))
            {
                int n = -1;
                // Non-numeric items are skipped.
                if (!int.TryParse(item, out n)) continue;

                if (n == -1) // Apply all (mute/unmute)
                {
                    applyAllChannel = true;
                    break;
                }

                if (n < 1 || n > 16)
                    continue; //1 -> 16

                n--;
                channels.Add(n);
            }

            if (!applyAllChannel && channels.IsNullOrEmpty())
                return null;

            if (muteChannels == null)
                muteChannels = new CommandLineArgs.AudioRoutingMappings.MuteChannels();

            // applyAll is overwritten on every call, so a later list without -1 turns it off again
            // while channels added earlier stay in the list.
            muteChannels.applyAll = applyAllChannel;
            if (applyAllChannel)
                return muteChannels;
            else
            {
                muteChannels.channels.AddRange(channels);
                return muteChannels;
            }
        }

        private static CommandLineArgs ParseFromProtocolLink(string link)
        {
            try
            {
                string delimiter = "://cmdlink/";
                // The marker position is taken before the ampersand rewriting below and is used
                // only to decide whether the link qualifies.
                int idx = link.IndexOf(delimiter);

                // Doubled ampersands, raw or encoded, become one encoded ampersand, so a&&b
                // decodes to the literal a&b inside one value instead of splitting it into two
                // parameters.
                link = link.Replace("%26%26", "%26");
                link = link.Replace("&&", "%26");

                //IrisPlayer://cmdlink/?/i=6&c=1&demo=false

                if (idx < 0)
                    return null;

                NameValueCollection queryParams = HttpUtility.ParseQueryString(link.Substring(link.IndexOf(delimiter) + delimiter.Length));

                List<string> parsedValue = new List<string>();
                // The empty first element takes the place of the program path, because
                // InternalParseArgs skips index 0.
                parsedValue.Add("");

                foreach(var key in queryParams)
                {
                    string value = queryParams[(string)key].Trim();

                    // Each pair becomes /key=value, or just /key when the value is empty, so the
                    // example above parses as /i=6 and /c=1.
                    string argTxt = "/" + key;
                    if (!value.IsNullOrEmpty())
                        argTxt += "=" + value;

                    parsedValue.Add(argTxt);
                }

                return InternalParseArgs(parsedValue.ToArray());

            } catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Fills each switch that the command line did not set. Embedded audio and subtitle choices
        /// come from the browse-asset section of the stored state settings; subtitle pre-processing
        /// and deep scan come from the subtitle section of the app settings.
        /// </summary>
        public static void ApplyStateSettingsWhenNeeded(CommandLineArgs clArgs)
        {
            var stateSettings = StateSettingsManager.Instance.data;

            var setting = AppSettingsManager.Instance.data;

            if (!clArgs.enableEmbeddedAudioParamExist)
            {
                clArgs.assetPackage.enableEmbeddedAudio = stateSettings.browseAssets.enableEmbeddedAudio;
            }

            if (!clArgs.enableEmbeddedSubtitleParamExist)
            {
                clArgs.assetPackage.enableEmbeddedSubtitle = stateSettings.browseAssets.enableEmbeddedSubtitle;
            }

            if (!clArgs.enableSubtitlePreProcessingParamExist)
            {
                clArgs.assetPackage.enableSubtitlePreProcessing = setting.subtitle.enableSubtitlePreProcessing;
            }

            // No key in InternalParseArgs sets this flag, so after that parse this value always
            // comes from the app settings.
            if (!clArgs.enableSubtitlePreProcessingForVideoSourceFileExist)
            {

                clArgs.assetPackage.enableSubtitlePreProcessingForVideoSourceFile = setting.subtitle.enableSubtitlePreProcessingForVideoSourceFile;
            }

            if (!clArgs.enableSubtitlesDeepScanParamExist)
            {
                clArgs.assetPackage.enableSubtitlesDeepScan = setting.subtitle.deepScan;
            }
        }
    }
}
