/*
 * Builds the player's subtitle track list and runs background language detection for sidecar
 * subtitles. Tracks reported by the player controller go into subtitleTrackDetailsList with the
 * live or embedded ones first and the sidecar ones after them, so a sidecar's index in
 * m_subtitlesList is its list index minus NumLiveEmbeddedTracks. Initialise counts the tracks and
 * picks a live subtitle format, and AddSubtitlesTracks then fills the list, removes preprocessed
 * tx3g entries from m_subtitlesList and starts detection. Detection runs on a BackgroundWorker
 * kept in listBackgroundWorkerLangDetect so StopLangDetection can cancel it. The worker writes
 * text files to a temporary directory, waits on Lingua processes, reads back JSON results and
 * stores them in langDetectResultsHistory and on the matching track.
 */
using Xceed.Wpf.AvalonDock.Layout.Serialization;
using SubtitleConverter;
using CaptionsDecoderLibrary;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.SubtitleFormats;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using IXVELIO.Object;
using System.Windows;
using IXVELIO.Util;
using System.Collections.ObjectModel;
using static CommonControls.Code.MainPlayer.ApplicationSettings.MainDockingManager.AppDockPanel;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using Xceed.Wpf.AvalonDock.Layout;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using CommonControls.Code.MainPlayer.Diagnostics;
using System.Windows.Threading;
using CommonControls.Code.MainPlayer.Database;
using Microsoft.Web.WebView2.Core;
using TwoFactorAuthNet;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.InteropServices.ComTypes;
using OxyPlot.Axes;
using System.Web;
using Newtonsoft.Json;
using System.DirectoryServices;
using System.Web.UI.WebControls;
using System.Reflection.Emit;
using Microsoft.SqlServer.Server;
using CommonControls.Code.MainPlayer.LanguageDetection;
using System.Windows.Controls.Primitives;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class Subtitles : ObjectWithNotifyChanges
    {
        /// <summary>
        /// Enumerates every track the controller reports, counts them all into
        /// NumLiveEmbeddedTracks, gathers teletext page numbers, and uses the type of the first
        /// track to pick the live subtitle format shown.
        /// </summary>
        public void Initialise()
        {
            // Each page keeps the controller index of the track it came from, so pages from
            // several teletext tracks can share one list.
            List<TeletextPageNumber> liveTeletextPagenNumbers = new List<TeletextPageNumber>();
            subtitleNumber = 0;

            ClearSubtitleWindows();

            // Reset because the loop below counts every reported track again, whatever its type.
            NumLiveEmbeddedTracks = 0;
            int iRet = 0;
            int iType = 0;
            string sName = "";
            int track = 0;
            // -1 means no track has been seen yet; it stays -1 only when the controller reports no
            // tracks at all.
            int iFirstLiveSubtitleType = -1;
            do
            {
                // The controller returns -1 once the index runs past the last track, which ends
                // the do-while; until then it fills iType and sName for this index.
                iRet = axPlayerController.GetSubtitleTrackInfo(track, ref iType, ref sName, 200);
                if (iRet != -1)
                {
                    // Only the first track's type is kept, and it alone decides which live format
                    // is selected below.
                    if (iFirstLiveSubtitleType == -1) { 
                        iFirstLiveSubtitleType = iType;
                    }
                    // Types 6 and 7 are the ones mapped to the TELETEXT format further down, so
                    // only their names are parsed for page numbers.
                    if (iType == 6 || iType == 7)
                    {
                        // The name is expected as "label|pages", with the pages comma-separated in
                        // hex. For example, "Teletext|888,801" yields pages 0x888 = 2184 and 0x801
                        // = 2049.
                        if (m_subtitlesList != null && !string.IsNullOrEmpty(sName))
                        {
                            string[] asFriendlyNames = sName.Split('|');
                            if (asFriendlyNames != null && asFriendlyNames.Length > 1)
                            {
                                string[] asTeletextPageNumber = asFriendlyNames[1].Split(',');
                                if (asTeletextPageNumber != null)
                                {
                                    foreach (string number in asTeletextPageNumber)
                                    {
                                        // NumberStyles.HexNumber allows white space before and
                                        // after each field, so "888, 801" also parses. A field
                                        // that is not hex makes int.Parse throw, and nothing in
                                        // this method catches that.
                                        int iHexPageNumber = int.Parse(number, System.Globalization.NumberStyles.HexNumber);
                                        liveTeletextPagenNumbers.Add(new TeletextPageNumber { PageNumber = iHexPageNumber, isKnown = false, trackIndex = track });
                                    }
                                }
                            }
                        }
                    }
                    // Every reported track counts here, so later code treats the first
                    // NumLiveEmbeddedTracks entries of subtitleTrackDetailsList as live tracks.
                    NumLiveEmbeddedTracks++;
                    track++;
                }
            } while (iRet != -1);

            // Zero means the very first GetSubtitleTrackInfo call returned -1.
            if (track == 0)
            {
                //No Live Subtitles so hide the live CC Viewer
                SelectLiveSubtitleFormat(-1, false);
                // -1 marks that no live track exists; PopulateSubtitleViewers checks it before
                // falling back to the first track.
                CurrentLiveSubtitleTrackType = -1;
            }
            else
            {
                //Show Live Subtitles
                SetTeletextPageNumbers(liveTeletextPagenNumbers);
                // The type test matches the one used for page parsing above, so the pages gathered
                // there belong to the format chosen here.
                if (iFirstLiveSubtitleType == 6 || iFirstLiveSubtitleType == 7)
                {
                    SelectLiveSubtitleFormat((int)AXPlayerController.enumSubtitlesFormat.TELETEXT, false);

                    if (liveTeletextPagenNumbers != null && liveTeletextPagenNumbers.Count > 0)
                    {
                        // The page from the first teletext track found becomes the default.
                        SelectTeletextPage(liveTeletextPagenNumbers[0].PageNumber);//Choose first found teletext page number as default
                    }
                }
                else if (iFirstLiveSubtitleType == 8)
                {
                    // Type 8 selects the on-screen display format; any other type falls through to
                    // closed captions.
                    SelectLiveSubtitleFormat((int)AXPlayerController.enumSubtitlesFormat.ON_SCREEN_DISPLAY, false);
                }
                else
                {
                    SelectLiveSubtitleFormat((int)AXPlayerController.enumSubtitlesFormat.CLOSED_CAPTIONS, false);
                }

                // Stored so later code knows which live format is active.
                CurrentLiveSubtitleTrackType = iFirstLiveSubtitleType;
            }
        }

        /// <summary>
        /// Sidecar viewer i shows track i + NumLiveEmbeddedTracks. Each track in range is first
        /// marked hidden, then re-shown and marked visible again only when its docking panel is
        /// currently visible, so afterwards IsVisible matches the panels' state.
        /// </summary>
        public void RefreshSubtitleViewers()
        {
            if (subtitleTrackDetailsList != null && subtitleTrackDetailsList.Count > 0)
            {
                if (m_subtitlesList != null)
                {
                    //deactivate the subtitle viewers
                    for (int i = 0; i < m_subtitlesList.Count; i++)
                    {
                        // Skips sidecars that have no matching track entry, so indexing stays
                        // inside the list.
                        if (i + NumLiveEmbeddedTracks < subtitleTrackDetailsList.Count)
                        {
                            subtitleTrackDetailsList[i + NumLiveEmbeddedTracks].IsVisible = false;
                            // Viewer panels are looked up by the content ID "SubtitleViewer" plus
                            // the sidecar index, e.g. "SubtitleViewer0".
                            MainDockingManager.AppDockPanel panel = dockingManager.GetPanelByContentID(("SubtitleViewer" + i.ToString()));
                            if (panel != null)
                            {
                                if (panel.actualLayoutAnchorable.IsVisible == true)
                                {
                                    ShowSubtitleViewerWindow(i + NumLiveEmbeddedTracks, false);
                                    subtitleTrackDetailsList[i + NumLiveEmbeddedTracks].IsVisible = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects the track behind each visible sidecar viewer, then selects the first default
        /// sidecar. When no default is in range and a live track exists, it selects the first entry
        /// of the list instead.
        /// </summary>
        public void PopulateSubtitleViewers()
        {
            if (subtitleTrackDetailsList != null && subtitleTrackDetailsList.Count > 0)
            {
                //activate the subtitle viewers
                int iVisibleSubs = 0;
                // The panel ID uses the same "SubtitleViewer" + index naming as
                // RefreshSubtitleViewers.
                for (int i = 0; i < m_subtitlesList.Count; i++)
                {
                    MainDockingManager.AppDockPanel panel = dockingManager.GetPanelByContentID(("SubtitleViewer" + i.ToString()));
                    if (panel != null)
                    {
                        if (panel.actualLayoutAnchorable.IsVisible == true)
                        {
                            iVisibleSubs++;
                            //Ensure that on GUI thread otherwise may get exception which can cause a crash
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // The lambda runs synchronously through Invoke, so i is still the
                                // value for this pass. The index is range-checked here, as in
                                // the default-track loop.
                                if (i + NumLiveEmbeddedTracks < subtitleTrackDetailsList.Count)
                                {
                                    SubtitleTrackDetails sub = subtitleTrackDetailsList[i + NumLiveEmbeddedTracks];
                                    SelectSubtitleTrack(sub);
                                }
                            });
                        }
                    }
                }

                // Set only when a default sidecar with an in-range track was selected.
                bool foundDefault = false;
                if (m_subtitlesList != null)
                {
                    for (int i = 0; i < m_subtitlesList.Count; i++)
                    {
                        // The first sidecar flagged isDefault whose offset index is in range wins,
                        // and the break stops the search there.
                        if (m_subtitlesList[i].isDefault)
                        {
                            if (i + NumLiveEmbeddedTracks < subtitleTrackDetailsList.Count)
                            {
                                SelectSubtitleTrack(subtitleTrackDetailsList[i + NumLiveEmbeddedTracks]);
                                foundDefault = true;
                                break;
                            }
                        }
                    }
                }


                // The fallback needs CurrentLiveSubtitleTrackType above -1, which Initialise or
                // AddSubtitlesTracks set only when at least one track exists.
                if (foundDefault == false)
                {
                    if (CurrentLiveSubtitleTrackType > -1)
                    {
                        // Entry 0 is the first track the controller reported, which is a live
                        // track whenever NumLiveEmbeddedTracks is above zero.
                        SelectSubtitleTrack(subtitleTrackDetailsList[0]);
                        axPlayerController.ChangedSubtitleTrackDetailsList();
                    }
                }
            }
        }

        /// <summary>
        /// Splits a "subtype|name" track name. The part after the bar is trimmed to start at "cc",
        /// else "service", else "xds" (case-insensitive, in that order), or kept whole. The part
        /// before the bar goes to containsSubtype. For example, "WebVTT|English CC1" gives
        /// TrackName "CC1" and containsSubtype "WebVTT". A name without a bar is left as it is.
        /// </summary>
        void SetTrackName(SubtitleTrackDetails subtitleTrackDetails)
        {
            string[] asFriendlyNames = subtitleTrackDetails.TrackName.Split('|');
            if (asFriendlyNames.Length > 1)
            {
                // The position is found in a lower-cased copy and used on the original string,
                // which works because lowering these characters keeps the length.
                int iCCLoc = asFriendlyNames[1].ToLower().IndexOf("cc");
                if (iCCLoc > -1)
                {
                    subtitleTrackDetails.TrackName = asFriendlyNames[1].Substring(iCCLoc);
                }
                else
                {
                    int iServiceLoc = asFriendlyNames[1].ToLower().IndexOf("service");
                    if (iServiceLoc > -1)
                    {
                        subtitleTrackDetails.TrackName = asFriendlyNames[1].Substring(iServiceLoc);
                    }
                    else
                    {
                        int iXDSLoc = asFriendlyNames[1].ToLower().IndexOf("xds");
                        if (iXDSLoc > -1)
                        {
                            subtitleTrackDetails.TrackName = asFriendlyNames[1].Substring(iXDSLoc);
                        }
                        else
                        {
                            subtitleTrackDetails.TrackName = asFriendlyNames[1];
                        }
                    }
                }

                // GetTrackInfo and GetSubtitleMetadata parse containsSubtype instead of TrackName
                // once it is set.
                subtitleTrackDetails.containsSubtype = asFriendlyNames[0];
            }
        }

        /// <summary>
        /// Parse Track info and extract the Filename (Location), Track name and Language
        /// The info is retrieved from AXPlayerController.GetSubtitleTrackInfo
        /// </summary>
        /// <param name="track"></param>
        /// <param name="sFilename"></param>
        /// <param name="sTrackName"></param>
        /// <param name="sLanguage"></param>
        void GetTrackInfo(SubtitleTrackDetails track, out string sFilename, out string sTrackName, out string sLanguage)
        {
            // containsSubtype holds the part before the bar after SetTrackName has split the name,
            // so the location and language are parsed from it when it is set.
            string sSource;
            if (track.containsSubtype != null)
            {
               sSource = track.containsSubtype;
            }
            else
            {
               sSource = track.TrackName;
            }

            //Get Track File Location + name
            int locStart = sSource.LastIndexOf('[');
            int locEnd = sSource.LastIndexOf(']');

            sFilename = null;//Subtitle does not have location
            sTrackName = sSource;

            // Positions are required to be above zero, so a bracket or language key at the very
            // start is not parsed. For example, with "Sub (Language : fr) [x.srt]" the filename is
            // "x.srt", the name "Sub" and the language "fr".
            if (locStart > 0 && locEnd > 0 && locEnd > locStart)
            {
                //Track Name
                sFilename = sSource.Substring(locStart + 1, locEnd - locStart - 1);
                // Cutting one character before the '[' drops the space that separates it from the
                // name.
                sTrackName = sTrackName.Substring(0, locStart - 1);
            }

            //Track Language
            string sLanguageKey = "(Language : ";
            int iLangLoc = sTrackName.IndexOf(sLanguageKey);
            sLanguage = m_sUnknown;
            if (iLangLoc > 0)
            {
                // The slices are taken from sSource, not sTrackName. This gives the same result
                // because sTrackName is always a prefix of sSource, so the key sits at the same
                // position in both.
                sTrackName = sSource.Substring(0, iLangLoc - 1);
                sLanguage = sSource.Substring(iLangLoc);
                // The key is 12 characters long, so "(Language : fr) [x.srt]" becomes "fr)
                // [x.srt]", and the cut at the first ')' leaves "fr".
                sLanguage = sLanguage.Substring(sLanguageKey.Length);
                int iLangEndLoc = sLanguage.IndexOf(')');

                if (iLangEndLoc > -1)
                {
                    sLanguage = sLanguage.Substring(0, iLangEndLoc);
                }
                else
                {
                    // When there is no closing bracket the language is reported as unknown, and
                    // DetectSubtitleLanguage then queues the track for detection.
                    sLanguage = m_sUnknown;
                }
            }
        }

        /// <summary>
        /// Starts one cancellable worker for the given sidecar IDs. It does nothing when the worker
        /// list or the temporary location is null.
        /// </summary>
        void CreateLangDetect(List<int> subtitleIDsForLangDetect, string sTempLocation)
        {
            if (listBackgroundWorkerLangDetect != null && sTempLocation != null)
            {
                BackgroundWorker backgroundWorkerLangDetect = new BackgroundWorker();
                // The worker is added to the list before it starts so that StopLangDetection can
                // cancel it. RunWorkerCompleted removes it again.
                listBackgroundWorkerLangDetect.Add(backgroundWorkerLangDetect);
                backgroundWorkerLangDetect.WorkerSupportsCancellation = true; //Allow cancellation
                backgroundWorkerLangDetect.DoWork += new DoWorkEventHandler(backgroundWorkerLangDetect_DoWork);


                // The order of these three entries must match what
                // backgroundWorkerLangDetect_DoWork reads, and that method ignores the argument
                // unless it has exactly three entries.
                List<object> parameters = new List<object>();
                parameters.Add(subtitleIDsForLangDetect);
                parameters.Add(sTempLocation);
                // The worker gets the same list instance, not a copy, so entries removed from
                // m_subtitlesList later can shift what an ID refers to.
                parameters.Add(m_subtitlesList);

                backgroundWorkerLangDetect.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerLangDetect_RunWorkerCompleted);

                backgroundWorkerLangDetect.RunWorkerAsync(parameters); // Start BackgroundWorker
            }
        }

        /// <summary>
        /// Writes "&lt;ID&gt;.txt" in the temporary directory, which is the name LangDetect passes
        /// to Lingua. Each paragraph gives one line, or one line per styled entry when it has
        /// properties, and each line is passed through strings.StripTagsCharArray first.
        /// </summary>
        private void WriteSubtitleToTextFile(string sTempDir, int ID, Subtitle subtitle)
        {
            if (subtitle != null && sTempDir != null && subtitle.Paragraphs != null)
            {
                // StreamWriter created from a path replaces any existing file rather than
                // appending to it.
                using (StreamWriter file = new StreamWriter(Path.Combine(sTempDir, ID.ToString() + ".txt")))
                {
                    foreach (Paragraph paragraph in subtitle.Paragraphs)
                    {
                        if (paragraph.properties == null)
                        {

                            file.WriteLine(strings.StripTagsCharArray(paragraph.Text));
                        }
                        else
                        {
                            foreach (PositionAndStyle smi in paragraph.properties)
                            {
                                file.WriteLine(strings.StripTagsCharArray(smi.Text));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each ID is used as an index into subtitles. IDs at or beyond the list's Count are
        /// skipped, so no file is written for them.
        /// </summary>
        private void ConvertSubtitlesToTextFiles(string sTempDir, List<int> subtitleIDs, List<Subtitle> subtitles)
        {
            if (subtitleIDs != null && subtitles != null && sTempDir != null)
            {
                foreach (int ID in subtitleIDs)
                {
                    if (ID < subtitles.Count)
                    {
                        WriteSubtitleToTextFile(sTempDir, ID, subtitles[ID]);
                    }
                }
            }
        }

        /// <summary>
        /// Creates one Lingua per ID, reading "&lt;ID&gt;.txt" and writing "&lt;ID&gt;.json". It
        /// returns null when the ID list is null or the detection API is not reported as installed.
        /// </summary>
        List<Lingua> LangDetect(string sTempDir, List<int> subtitleIDs)
        {
            if (subtitleIDs != null)
            {
                List<Lingua> runningProcesses = new List<Lingua>();

                LanguageDetectionManager.LanguageDetectionAPIInstalledState languageDetectionAPIInstalledState = LanguageDetectionManager.GetTextLanguageDetectionAPIInstalledState(Log.Instance);
                if (languageDetectionAPIInstalledState?.State == LanguageDetectionManager.LanguageDetectionAPIInstalledState.StateCode.Installed)
                {
                    string sLanguagePath = languageDetectionAPIInstalledState.InstallPath;
                    foreach (int subtitleID in subtitleIDs)
                    {
                        string sSubtitleFilename = Path.Combine(sTempDir, subtitleID.ToString() + ".txt");
                        string sOutputFilename = Path.Combine(sTempDir, subtitleID.ToString() + ".json");

                        Lingua linguaProcess = new Lingua(sLanguagePath);
                        runningProcesses.Add(linguaProcess);
                        // The setting is a percentage, so 75 becomes a threshold of 0.75. It is
                        // read again for each ID.
                        double dConfidenceThreshold = AppSettingsManager.Instance.data.textLanguageDetection.confidenceThresholdInPercent / 100.0;
                        linguaProcess.TextLanguageDetection(subtitleID, sSubtitleFilename, sOutputFilename, dConfidenceThreshold);
                    }

                    return runningProcesses;
                }
            }
            return null;
        }

        /// <summary>
        /// StopLangDetection clears the history, so every sidecar whose language is still unknown
        /// is queued again.
        /// </summary>
        public void RestartLangDetection()
        {
            StopLangDetection();
            DetectSubtitleLanguage();
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending, which backgroundWorkerLangDetect_DoWork
        /// polls. Workers stay in the list until their RunWorkerCompleted handler removes them.
        /// </summary>
        public void StopLangDetection()
        {
            if (listBackgroundWorkerLangDetect != null)
            {
                foreach (BackgroundWorker backgroundWorkerLangDetect in listBackgroundWorkerLangDetect)
                {
                    backgroundWorkerLangDetect.CancelAsync();
                }
            }

            // Results from a worker that finishes after this point can still be added to the
            // cleared history.
            ResetSubtitleLangDetection();
        }

        //On background thread
        private void backgroundWorkerLangDetect_DoWork(object sender, DoWorkEventArgs e)
        {
            //Handle of the background thread managing the task
            BackgroundWorker backgroundWorkerLangDetect = sender as BackgroundWorker;

            List<object> parameters = e.Argument as List<object>;
            // The result stays an empty string on every path; callers learn of results through
            // events and the track list instead.
            e.Result = "";
            if (parameters != null && parameters.Count == 3)
            {
                List<int> subtitleIDs = parameters[0] as List<int>;
                string sTempLocation = parameters[1] as string;
                List<Subtitle> subtitles = parameters[2] as List<Subtitle>;
                string sTempDir = null;
                try
                {
                    if (subtitleIDs != null && sTempLocation != null && subtitles != null)
                    {
                        // Tries up to 100 random names under the temporary location. If all of
                        // them exist, no directory is created and the last name is used as it is.
                        bool bExists = true;
                        for (int iCount = 0; bExists == true && iCount < 100; iCount++)
                        {
                            sTempDir = Path.Combine(sTempLocation,Path.GetRandomFileName());
                            bExists = Directory.Exists(sTempDir);
                        }
                        if (bExists == false)
                        {
                            // CreateDirectory also creates the temporary location itself if it is
                            // missing. CleanUpDirs relies on this when it removes that location
                            // again.
                            Directory.CreateDirectory(sTempDir);//Temp location to store unique files for this thread alone
                        }
                        // Checked before any files are written, so a worker cancelled early does
                        // no work beyond creating the directory.
                        if (backgroundWorkerLangDetect.CancellationPending == false)
                        {
                            // Every text file is written before LangDetect makes its detection
                            // calls, and all those calls are made before this loop waits on any
                            // process.
                            ConvertSubtitlesToTextFiles(sTempDir, subtitleIDs, subtitles);
                            List<Lingua> runningProcesses = LangDetect(sTempDir, subtitleIDs);
                            // When LangDetect returns null because the API is not installed, this
                            // foreach throws, and the outer catch removes the temporary directory.
                            foreach (Lingua runningProcess in runningProcesses)
                            {
                                if (runningProcess != null)
                                {
                                    try
                                    {
                                        // Polls every 5 ms. On cancellation it kills the process,
                                        // which ends the loop once HasExited turns true.
                                        while (runningProcess.process.HasExited == false)
                                        {
                                            Thread.Sleep(5);
                                            if (backgroundWorkerLangDetect.CancellationPending == true)
                                            {
                                                // Exceptions here, such as Kill on a process that
                                                // has just exited, are swallowed so the remaining
                                                // processes are still waited on.
                                                runningProcess.process.Kill();
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {

                                    }
                                }
                            }

                            // Checked again after waiting, so runs that were killed on
                            // cancellation are never read or reported.
                            if (backgroundWorkerLangDetect.CancellationPending == false)
                            {
                                // Only results whose JSON file existed and could be read are
                                // returned, and each of them has success set.
                                List<TextLangDetectionResult> results = GetTextLangDetectResults(sTempDir, subtitleIDs);
                                foreach (TextLangDetectionResult result in results)
                                {
                                    // DetectSubtitleLanguage skips any sidecar whose ID has an
                                    // entry in this history, so each stored result stops that
                                    // track from being detected again.
                                    if(langDetectResultsHistory.Find(x => x == result) == null) {
                                        langDetectResultsHistory.Add(result);
                                    }
                                }

                                //Raise event to update any interested parties i.e. subtitle lang plugin
                                OnSubtitleLangsDetected(new SubtitleLangsDetectedEventArgs { results = results });

                                foreach (TextLangDetectionResult result in results)
                                {
                                    if (result != null && result.success == true)
                                    {
                                        // Results carry the sidecar index, and live tracks sit
                                        // first in subtitleTrackDetailsList, so the index is
                                        // offset by NumLiveEmbeddedTracks. The list is written
                                        // on the UI thread.
                                        Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            int index = result.trackNumber + NumLiveEmbeddedTracks;
                                            // Cancellation is checked again on the UI thread, so a
                                            // result that arrives after StopLangDetection is not
                                            // written to the track.
                                            if (backgroundWorkerLangDetect.CancellationPending == false && index < subtitleTrackDetailsList.Count)
                                            {
                                                subtitleTrackDetailsList[index].DetectedLanguage = result.rawJsonResult;
                                            }
                                        });
                                    }
                                }
                            }
                        }
                        // Runs after success and after cancellation, so every exit path through
                        // the try removes the directory.
                        CleanUpDirs(sTempDir);

                    }
                }
                catch (Exception)
                {
                    CleanUpDirs(sTempDir);
                }
            }
        }

        /// <summary>
        /// Reads "&lt;ID&gt;.json" for each ID and uses the raw text as the result, with
        /// trackNumber set to the sidecar index. A missing file gives no entry, and a result whose
        /// file could not be read records the error but is not added to the list.
        /// </summary>
        List<TextLangDetectionResult> GetTextLangDetectResults(string sTempDir, List<int> subtitleIDs)
        {
            List<TextLangDetectionResult> results = new List<TextLangDetectionResult>();
            foreach (int subtitleID in subtitleIDs)
            {
                string sOutputFilename = Path.Combine(sTempDir, subtitleID.ToString() + ".json");
                TextLangDetectionResult result = new TextLangDetectionResult {
                    trackNumber = subtitleID
                };
                try
                {
                    if (File.Exists(sOutputFilename))
                    {
                        string sJsonData = System.IO.File.ReadAllText(sOutputFilename);

                        result.rawJsonResult = sJsonData;

                        result.success = true;
                        results.Add(result);
                    }
                }
                catch (Exception err)
                {
                    result.errorMessaqe = err.Message;
                    result.success = false;
                }
            }

            return results;
        }

        /// <summary>
        /// Deletes the worker's directory and its contents. When the parent directory has no
        /// subdirectories left, the parent is deleted too, along with any files directly inside it.
        /// All errors are swallowed.
        /// </summary>
        void CleanUpDirs(string sDir)
        {
            if (sDir != null)
            {
                try
                {
                    //Remove this temporary internal subdirectory
                    Directory.Delete(sDir, true);

                    // The parent is the shared temporary location, so the last worker to finish
                    // removes it, and the next worker's CreateDirectory creates it again.
                    string sParentDir = Directory.GetParent(sDir).FullName;
                    //Check the Has no other subdirs and remove this it the case
                    if (Directory.GetDirectories(sParentDir).Length == 0)
                    {
                        Directory.Delete(sParentDir, true);
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Removes the finished worker from the list, whether it completed or was cancelled, so
        /// StopLangDetection only cancels workers that are still running.
        /// </summary>
        private void backgroundWorkerLangDetect_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // Find compares references, so only this exact worker is removed.
            BackgroundWorker workerToRemove = listBackgroundWorkerLangDetect.Find(x => x == worker);

            if (workerToRemove != null)
            {
                listBackgroundWorkerLangDetect.Remove(workerToRemove);
            }
        }

        public void ResetSubtitleLangDetection()
        {
            if (langDetectResultsHistory != null)
            {
                langDetectResultsHistory.Clear();
            }
        }

        /// <summary>
        /// Queues sidecar tracks whose parsed language is m_sUnknown, that have no stored result
        /// yet and that have a non-null entry in m_subtitlesList. Nothing runs unless detection is
        /// enabled on the controller and the API reports Installed.
        /// </summary>
        public void DetectSubtitleLanguage()
        {
            if (axPlayerController.enableTextLanguageDetect)
            {
                LanguageDetectionManager.LanguageDetectionAPIInstalledState languageDetectionAPIInstalledState = LanguageDetectionManager.GetTextLanguageDetectionAPIInstalledState(Log.Instance);
                if (languageDetectionAPIInstalledState?.State == LanguageDetectionManager.LanguageDetectionAPIInstalledState.StateCode.Installed)
                {
                    if (subtitleTrackDetailsList != null && m_subtitlesList != null)
                    {
                        List<int> subtitleIDsForLangDetect = new List<int>();
                        for (int i = NumLiveEmbeddedTracks; i < subtitleTrackDetailsList.Count; i++)//Ignore Live Tracks
                        {
                            //If not already checked
                            if (langDetectResultsHistory != null)
                            {
                                // Sidecar ID is the list index minus the live count. For example,
                                // with 2 live tracks and 5 entries, indices 2 to 4 give IDs 0 to
                                // 2.
                                int iSubtitleID = i - NumLiveEmbeddedTracks;
                                TextLangDetectionResult result = langDetectResultsHistory.Find(x => x.trackNumber == iSubtitleID);
                                if (result == null)
                                {
                                    SubtitleTrackDetails track = subtitleTrackDetailsList[i];

                                    GetTrackInfo(track, out string subFileName, out string subTrackName, out string subLanguage);
                                    if (subLanguage == m_sUnknown)//only detect unknown languages
                                    {
                                        if (iSubtitleID < m_subtitlesList.Count)
                                        {
                                            if (m_subtitlesList[iSubtitleID] != null)
                                            {
                                                subtitleIDsForLangDetect.Add(iSubtitleID);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (subtitleIDsForLangDetect.Count > 0)
                        {
                            //Indicate to any plugins that detection of sub languages has started
                            OnStartSubtitleLangsDetection(new StartSubtitleLangsDetectionEventArgs { trackNumbers = subtitleIDsForLangDetect });
                            // The start event is raised before the worker is created, so it fires
                            // even when CreateLangDetect then does nothing because m_sTempLocation
                            // is null.
                            CreateLangDetect(subtitleIDsForLangDetect, m_sTempLocation);

                        }
                    }
                }
            }
        }

        public string GetTextLangDetectionRawResultFromTrack(int iTrackNumber)
        {
            //Track Number doesn't count the live tracks, which come first in subtitleTrackDetailsList, so it has to be offset to calculate the actual index
            int index = NumLiveEmbeddedTracks + iTrackNumber;
            // For example, with 2 live tracks, sidecar track 1 reads index 3. An index out of
            // range in either direction returns null.
            if(index>-1 && index < subtitleTrackDetailsList.Count)
            {
                return subtitleTrackDetailsList[index].DetectedLanguage;
            }
            return null;
        }

        /// <summary>
        /// Builds one metadata entry per sidecar track, in list order, from the parsed type,
        /// language and path. The method returns null only when subtitleTrackDetailsList is null.
        /// </summary>
        public List<AssetMetadata.ExternalSubtitle> GetSubtitleMetadata()
        {
            if (subtitleTrackDetailsList != null)
            {
                List<AssetMetadata.ExternalSubtitle> metadata = new List<AssetMetadata.ExternalSubtitle>();
                //Iterate over the non-live subtitle tracks
                for (int i= NumLiveEmbeddedTracks; i < subtitleTrackDetailsList.Count; i++)
                {
                    SubtitleTrackDetails track = subtitleTrackDetailsList[i];

                    //extract the track name, filename (Location), language and track name
                    GetTrackInfo(track, out string subFileName, out string subTrackName, out string subLanguage);

                    AssetMetadata.ExternalSubtitle subtitleMetadata = new AssetMetadata.ExternalSubtitle();

                    subtitleMetadata.type = subTrackName;
                    if (!string.IsNullOrEmpty(track.containsSubtype))
                    {
                        // For a subtype track, TrackName holds the part after the bar, so a source
                        // of "Subs" with TrackName "CC1" gives the type "Subs CC1" and the subtype
                        // "CC1".
                        subtitleMetadata.type = subtitleMetadata.type + " " + track.TrackName;
                        subtitleMetadata.subType = track.TrackName;
                    }
                    subtitleMetadata.language = subLanguage;
                    
                    // FindIndex returns the first entry that is the same reference as track, which
                    // is i, so index is the sidecar position in m_subtitlesList.
                    int index = subtitleTrackDetailsList.FindIndex(a => a == track) - NumLiveEmbeddedTracks;

                    if (index > -1)
                    {
                        subtitleMetadata.filename = track.fullPath;

                        if (track.containsSubtype == null)
                        {
                            // A failure here, such as an index beyond m_subtitlesList or metadata
                            // that is not valid JSON, leaves relative_index and
                            // userDefinedMetadata at their defaults.
                            try {
                                Subtitle subtitle = m_subtitlesList[index];

                                subtitleMetadata.relative_index = subtitle.TrackNumber;

                                if (track.UserDefinedMetadata != null) {
                                    // The JSON string was stored on the track from the subtitle's
                                    // userDefinedMetaData in AddSubtitlesTracks.
                                    subtitleMetadata.userDefinedMetadata = Newtonsoft.Json.JsonConvert.DeserializeObject<AssetPackage.UserDefinedMetadata>(track.UserDefinedMetadata);
                                }

                            } catch (Exception) {
                            }

                        }
                        else
                        {
                            Subtitle sub = m_subtitlesList[index];
                            if (sub != null && axPlayerController.currentAssetPackage != null) {

                                AssetPackage.FileSequencesProperties.FileSequenceProperties.GetSubtitleTrackParam param = new AssetPackage.FileSequencesProperties.FileSequenceProperties.GetSubtitleTrackParam();
                                param.trackID = sub.trackIndex;
                                // Subtype tracks get their metadata from the asset package, looked
                                // up by the subtitle's file sequence identifier and track index.
                                var track2 = axPlayerController.currentAssetPackage.getSubtitleTrackFromFileSequencesProperties(sub.fileSequenceIdentifier, param);
                                subtitleMetadata.userDefinedMetadata = track2?.userDefinedMetadata;
                                subtitleMetadata.relative_index = sub.TrackNumber;
                            }
                        }
                    }

                    metadata.Add(subtitleMetadata);
                }
                return metadata;
            }
            return null;
        }


        //Get the basic list of subtitle tracks i.e. how many are there and what are their track names - The enabled flag is set during Hook_SelectionChanged callback
        public void AddSubtitlesTracks()
        {
            // NumLiveEmbeddedTracks is not reset here; each preprocessed tx3g track adds one to
            // the count already held.
            subtitleTrackDetailsList.Clear();
            int iRet = 0;
            int iType = 0;
            string sName = "";
            int track = 0;

            List<System.Windows.Controls.MenuItem> miPopList = new List<System.Windows.Controls.MenuItem>();//drop down menu items
            
            List<int> indexOfEmbeddedLiveTracksRemovedFromSubListIndicies = new List<int>();
            
            // subListIndex advances once per type-0 track, including tx3g tracks, which are
            // removed from m_subtitlesList only after the loop.
            int subListIndex = 0;//used to index m_subtitlesList - just has to be incremented by 1 for each htt and srt supplied as a sidecar track
                                 //more complex tracks in which the end user chooses a subtype (webvtt, internal srt, tti etc.)will require the containsSubtypes list to be enumerated
            do
            {
                // Same enumeration as in Initialise: the controller returns -1 past the last
                // track.
                iRet = axPlayerController.GetSubtitleTrackInfo(track, ref iType, ref sName, 200);
                if (iRet != -1)
                {
                    SubtitleTrackDetails subTrackDetails = new SubtitleTrackDetails();
                    //MPEG2 TS tx3g pre-processed track will have the type ANSI (0) returned but contain subtitles. This is intentional for the teletext format subtitle viewer to not display it.
                    if(sName.ToLower().Contains("tx3g") && iType == 0 && track < m_subtitlesList.Count && string.IsNullOrEmpty(m_subtitlesList[track].fileSequenceIdentifier))
                    {
                        subTrackDetails.PreprocessedFromEmbeddedTrack = true;
                        subTrackDetails.TrackType = (int)E_TRACKTYPES.TX3G;
                        indexOfEmbeddedLiveTracksRemovedFromSubListIndicies.Add(track);
                        NumLiveEmbeddedTracks++;
                    }
                    else
                    {
                        subTrackDetails.TrackType = iType;
                    }
                    
                    Subtitle sub = null;
                    // Only type-0 tracks are paired with an m_subtitlesList entry.
                    if(iType == 0 && subListIndex<m_subtitlesList.Count) {
                        sub = m_subtitlesList[subListIndex];
                    }
                    
                    if ((iType == 6 || iType == 7) && !string.IsNullOrEmpty(sName))//live tele subtitle
                    {
                        string[] asFriendlyNames = sName.Split('|');
                        if (asFriendlyNames != null && asFriendlyNames.Length>1)
                        {
                            // A teletext name "A|B" becomes "A (B)", e.g. "Teletext|888" becomes
                            // "Teletext (888)".
                            sName = asFriendlyNames[0] + " (" + asFriendlyNames[1] + ")";
                        }
                        subTrackDetails.TrackName = sName;
                    }
                    else if(sName == "Unknown") {
                        if(sub != null) {
                            // The rebuilt name uses the " (Language : x) " form that GetTrackInfo
                            // parses for the language.
                            subTrackDetails.TrackName = sub.FriendlyName2 + " (Language : " + sub.Language + ") " + GetSubtitleSrcFile(sub);
                        } else {
                            subTrackDetails.TrackName = sName;
                        }
                    }
                    else
                    {
                        subTrackDetails.TrackName = sName;
                    }
                    if(sub!=null) {
                        subTrackDetails.fullPath = sub.FileName2;
                    }

                    // With the no-language marker removed, GetTrackInfo finds no language key and
                    // reports m_sUnknown, so such tracks are queued for detection.
                    string sNoLanguage = "(Language : " + m_sNoLanguage + ")";
                    if (subTrackDetails.TrackName != null && subTrackDetails.TrackName.Contains(sNoLanguage))
                    {
                        subTrackDetails.TrackName = subTrackDetails.TrackName.Replace(sNoLanguage, "");
                    }

                    // TrackNumber keeps the controller's index, which can differ from the sidecar
                    // index.
                    subTrackDetails.TrackNumber = track;
                    if (iType == 0)
                    {
                        SetTrackName(subTrackDetails);//sets containsSubtypes
                    }

                    subtitleTrackDetailsList.Add(subTrackDetails);
                    if(iType==0)
                    {
                        subListIndex++;
                    }
                    track++;
                }
            } while (iRet != -1);

            //Remove the embedded tracks here we don't need to re-inspect them in openHubGUIControl
            for (int i = indexOfEmbeddedLiveTracksRemovedFromSubListIndicies.Count-1; i>=0; i--)
            {
                m_subtitlesList.RemoveAt(indexOfEmbeddedLiveTracksRemovedFromSubListIndicies[i]);
            }

            // Lists each subtype name found on type-0 tracks once, in the order first seen.
            preProcessedSubtitleTrackDetailsList = new ObservableCollection<PreProcessedTracks>(subtitleTrackDetailsList.Where(x => x.TrackType == 0 && x.containsSubtype != null).Select(x =>x.containsSubtype).Distinct().Select(x =>new PreProcessedTracks { TrackName = x }));

            axPlayerController.ChangedSubtitleTrackDetailsList();

            OnPropertyChanged("subtitleTrackDetailsList");
            OnPropertyChanged("preProcessedSubtitleTrackDetailsList");

            // Detection starts only after the list is built, because it parses names from the
            // sidecar entries.
            DetectSubtitleLanguage();

            //Update Live Captions viewer
            UpdateLiveCaptionsViewers(axPlayerController.LiveSubtitlesFormat, axPlayerController.SubtitleTrack);

            AssetPackage assetPackage = axPlayerController.currentAssetPackage;

            if (subtitleTrackDetailsList.Count > 0)
            {
                for (int i = 0; i < NumLiveEmbeddedTracks; i++)
                {
                    SubtitleTrackDetails liveTrackDetails = subtitleTrackDetailsList[i];

                    AssetPackage.FileSequencesProperties.FileSequenceProperties.GetSubtitleTrackParam param = new AssetPackage.FileSequencesProperties.FileSequenceProperties.GetSubtitleTrackParam();
                    // The live track at position i asks for the subtype whose enum value is i.
                    param.trackSubType = (AssetPackage.FileSequencesProperties.FileSequenceProperties.GetSubtitleTrackParam.TrackSubType)i;
                    // With no asset package loaded, no live track metadata is found.
                    AssetPackage.SubtitleLogicalTrackBase liveTrack = assetPackage?.getSubtitleTrackFileSequencePropertiesByCaptionTrackNo(axPlayerController, i, param);

                    if (liveTrack != null && liveTrack.userDefinedMetadata != null)
                    {
                        // Stored as a JSON string, the same form that GetSubtitleMetadata
                        // deserializes for sidecars.
                        liveTrackDetails.UserDefinedMetadata = Newtonsoft.Json.JsonConvert.SerializeObject(liveTrack.userDefinedMetadata);
                    }
                }

                if (subtitleTrackDetailsList.Count > NumLiveEmbeddedTracks)
                {

                    int subListIdx = 0;
                    for (int i = NumLiveEmbeddedTracks; i < subtitleTrackDetailsList.Count; i++)
                    {
                        SubtitleTrackDetails subTrackDetails = subtitleTrackDetailsList[i];
                        // Sidecars take their metadata from m_subtitlesList in order, after the
                        // tx3g removals, so that list must hold at least one entry per sidecar
                        // track.
                        subTrackDetails.UserDefinedMetadata = m_subtitlesList[subListIdx++].userDefinedMetaData;

                        if (axPlayerController.subtitleViewerManager.SubtitleViewersEnabled)
                        {
                            subTrackDetails.IsVisible = true;
                            ShowSubtitleViewerWindow(i, false);
                        }
                    }
                }

                // The first track's type becomes the current live type, and track 0 is checked.
                CurrentLiveSubtitleTrackType = subtitleTrackDetailsList[0].TrackType;
                CheckSubtitleTrack(0);

                if (CurrentLiveSubtitleTrackType == (int)AXPlayerController.enumSubtitlesFormat.CLOSED_CAPTIONS)
                {
                    // When the first track is closed captions, live captions are switched off and
                    // the change is raised on the controller.
                    axPlayerController.LiveSubtitlesFormat = -1; //Disable Live Captions

                    axPlayerController.OnPropertyChanged("LiveSubtitlesFormat");
                }
            }
        }

        /// <summary>
        /// Sets the titles of ten live caption viewers for the given track. When the format or
        /// track is -1, or the track is out of range, every viewer title is reset instead.
        /// </summary>
        public void UpdateLiveCaptionsViewers(int iLiveSubtitleFormat, int iSubtitleTrack)
        {
            if(iLiveSubtitleFormat != -1 && iSubtitleTrack != -1 && iSubtitleTrack < subtitleTrackDetailsList.Count)
            {
                SubtitleTrackDetails sub = subtitleTrackDetailsList[iSubtitleTrack];
                // Viewers 0 to 3 take the language of a "cc" entry and viewers 4 to 9 the language
                // of a "service" entry. Matching entries must have the selected track's name
                // before their bar.
                for (int k = 0; k < 10; k++)
                {
                    string sLanguage = m_sUnknown;
                    for (int i = 0; i < m_subtitlesList.Count; i++)
                    {

                        string[] asFriendlyNames = m_subtitlesList[i].FriendlyName2.Split('|');
                        if (asFriendlyNames.Length > 1 && asFriendlyNames[0] == sub.TrackName)
                        {
                            if (asFriendlyNames[1].ToLower().IndexOf("cc") > -1)
                            {
                                if (k >= 0 && k <= 3) //cc1-cc4
                                {
                                    // The loop does not break, so the last matching entry in
                                    // m_subtitlesList sets the language.
                                    sLanguage = m_subtitlesList[i].Language;
                                }
                            }
                            else if (asFriendlyNames[1].ToLower().IndexOf("service") > -1)
                            {
                                if (k >= 4 && k <= 9) //service1 - 6
                                {
                                    sLanguage = m_subtitlesList[i].Language;
                                }
                            }
                            else if (asFriendlyNames[1].ToLower().IndexOf("xds") > -1)
                            {
                                if (k == 10) //CC1XDS
                                {
                                    sLanguage = m_subtitlesList[i].Language;
                                }
                            }
                        }
                    }

                    string sTitle = null;
                    // The caption kind comes from the E_CCTYPES name for k with underscores shown
                    // as spaces, followed by the chosen language.
                    sTitle = "Live Captions/Subtitles Viewer - Track " + sub.TrackName + " - " + ((E_CCTYPES)k).ToString().Replace('_',' ') + " (Language : " + sLanguage + ") ";

                    PanelID? iLiveCaptionsViewerID = GetLiveCCCaptionsViewer(k);
                    if (iLiveCaptionsViewerID != null)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Titles are changed on the UI thread and only in GUI mode.
                            if (AXPlayerController.Instance(null).isGUIMode())
                            {
                                dockingManager.SetPanelTitle(iLiveCaptionsViewerID.Value, sTitle);
                            }
                        });
                    }
                }
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    for (int k = 0; k < 10; k++)
                    {
                        PanelID? iLiveCaptionsViewerID = GetLiveCCCaptionsViewer(k);
                        // A viewer ID that is not found is skipped, as in the first branch.
                        if (iLiveCaptionsViewerID != null)
                        {
                            dockingManager.ResetPanelTitle(iLiveCaptionsViewerID.Value);
                        }
                    }
                });
            }
        }

    }
}
