using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// Members Load (AXPlayerController.Load.cs) uses: the subtitle tracks of the loaded
    /// package, cleared or decoded, and the clock the subtitles follow.
    /// </summary>
    public partial class Subtitles
    {
        /// <summary>
        /// The player position the subtitles follow: its frame rate, and a seek to a time in
        /// seconds.
        /// </summary>
        public class SubtitleClock
        {
            public Action<double> SeekTo { get; set; }
            public double FPS { get; set; }
        }

        // False from the start of a load until the tracks are decoded or cleared.
        public bool Initialized { get; set; }

        public SubtitleClock subtitleClock { get; private set; }

        public List<Track> tracks
        {
            get { return m_tracks ?? new List<Track>(); }
        }

        /// <summary>
        /// Drops the tracks and the subtitles decoded from them.
        /// </summary>
        public void ClearSubtitleTracks()
        {
            m_tracks = new List<Track>();
            m_subtitlesList = new List<Dorvorio.SubtitleEdit.Logic.Subtitle>();
            subtitleNames = new List<string>();
        }

        /// <summary>
        /// Brings the subtitle viewers and live tracks in line with the current subtitle list.
        /// </summary>
        public void Reconcile()
        {
            RunOnUIThread(Initialise);
            Initialized = true;
        }

        /// <summary>
        /// Decodes the given tracks at the clock's frame rate, as a file load does, then shows
        /// them: embedded subtitles first, offsets and metadata from the loaded package.
        /// </summary>
        public void InitializeSubtitleTracks(SubtitleClock clock, List<Track> subtitleTracks)
        {
            subtitleClock = clock;
            m_tracks = subtitleTracks;
            m_dblVideoFrameRate = clock.FPS;

            var assetPackage = axPlayerController.currentAssetPackage;
            var videoFile = assetPackage != null && !assetPackage.isImageSequence ? assetPackage.videos.FirstOrDefault()?.path ?? "" : "";
            axPlayerController.unresolvedSubtitleFiles = new AXPlayerController.UnresolvedSubtitleFiles();
            ProcessSubtitles(videoFile,
                s => RunOnUIThread(() =>
                {
                    if (axPlayerController.mainLoadingAsset != null)
                    {
                        axPlayerController.mainLoadingAsset.displayText = s;
                    }
                }),
                axPlayerController.unresolvedSubtitleFiles);
            m_subtitlesList = m_subtitlesList.OrderByDescending(o => o.IsEmbedded).ToList();
            if (assetPackage != null)
            {
                SetSubtitleOffsetsFromAssetPackage(assetPackage);
                SetSubtitleUserDefinedMetadata(assetPackage);
            }
            Reconcile();
        }

        static void RunOnUIThread(Action action)
        {
            if (Application.Current == null || Application.Current.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(action);
            }
        }
    }
}
