/*
 * Exposes the player control's subtitle, audio meter, phase meter, line range marker, waveform,
 * vectorscope and spectrascope settings as bindable properties by reading and writing the ActiveX
 * control held in _AXPlayer. Most setters first read the current value back from the control
 * through their own getter, return early when it already matches, write the new value, then raise
 * PropertyChanged. Nothing is cached in the wrapper, so the control is the only store of these
 * settings. Booleans travel as 1 or 0 integers and enums as their integer values. Several settings
 * share one packed flag word per scope, which is edited by reading the word, setting or clearing
 * bits through Bitwise, and writing the whole word back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using AxIrisVideoPlayerLib;
using IXVELIO.Object;
using IXVELIO.DataTypeHandle;
using IXVELIO.Util;
using CommonControls.Code.MainPlayer.Data;
using System.Windows.Controls;
using CommonControls.Code.MainPlayer.Applications;
using CommonClass.Applications;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerWrapper : ObjectWithApplyDefaultValue, System.ComponentModel.INotifyPropertyChanged
    {
        #region "##################### ACTIVEX #####################"

        /// <summary>
        /// The control stores the color as a packed RGB uint. The setter converts with ToRGBUint
        /// and the getter converts back with RGBToColor, so the equality check compares against the
        /// value read back from the control, not against the last Color assigned.
        /// </summary>
        public Color windowBackgroundColor
        {
            set
            {
                if (EqualityComparer<Color>.Default.Equals(windowBackgroundColor, value))
                    return;
                _AXPlayer.WindowBackgroundColor = value.ToRGBUint();
                OnPropertyChanged(nameof(windowBackgroundColor));
            }

            get => _AXPlayer.WindowBackgroundColor.RGBToColor();
        }

        /// <summary>
        /// Forwards the three paths to the control and returns its integer result unchanged. No
        /// PropertyChanged is raised here.
        /// </summary>
        public int PreProcessSubtitles(string sFilename, string sOutputFolder, string sCacheFolder)
        {
            return _AXPlayer.PreProcessSubtitles(sFilename, sOutputFolder, sCacheFolder);
        }

        /// <summary>
        /// Any nonzero value from the control reads as true, while the setter only ever writes 1 or
        /// 0.
        /// </summary>
        public bool subtitlesShowBackground
        {
            set
            {
                if (subtitlesShowBackground == value)
                    return;
                _AXPlayer.SubtitlesShowBackground = value ? 1 : 0;
                OnPropertyChanged(nameof(subtitlesShowBackground));
            }

            get => _AXPlayer.SubtitlesShowBackground != 0;
        }

        public int subtitlesBackgroundTransparency
        {
            set
            {
                if (subtitlesBackgroundTransparency == value)
                    return;
                _AXPlayer.SubtitlesBackgroundTransparency = value;
                OnPropertyChanged(nameof(subtitlesBackgroundTransparency));
            }
            get => _AXPlayer.SubtitlesBackgroundTransparency;
        }

        public int subtitlesDefaultFontSize
        {
            set
            {
                if (subtitlesDefaultFontSize == value)
                    return;
                _AXPlayer.SubtitlesDefaultFontSize = value;
                OnPropertyChanged(nameof(subtitlesDefaultFontSize));
            }

            get => _AXPlayer.SubtitlesDefaultFontSize;
        }

        public long subtitlesStartOffset
        {
            set
            {
                if (subtitlesStartOffset == value)
                    return;
                _AXPlayer.SubtitlesStartOffset = value;
                OnPropertyChanged(nameof(subtitlesStartOffset));
            }

            get => _AXPlayer.SubtitlesStartOffset;
        }

        /// <summary>
        /// The getter always reads the control, but the setter writes to it only when filesLoaded
        /// is true. Before that, assigning a new value still raises PropertyChanged while the
        /// getter keeps returning the control's current format.
        /// </summary>
        public int LiveSubtitlesFormat
        {
            set
            {
                if (LiveSubtitlesFormat == value)
                    return;

                if (filesLoaded)
                    _AXPlayer.LiveSubtitlesFormat = value;
                OnPropertyChanged(nameof(LiveSubtitlesFormat));
            }

            get => _AXPlayer.LiveSubtitlesFormat;
        }

        /// <summary>
        /// This setter has no equality check, so every assignment raises PropertyChanged even when
        /// the track is unchanged. The value reaches the control only once filesLoaded is true.
        /// </summary>
        public int SubtitleTrack
        {
            set
            {
                if (filesLoaded)
                    _AXPlayer.SubtitlesTrack = value;
                OnPropertyChanged(nameof(SubtitleTrack));
            }

            get => _AXPlayer.SubtitlesTrack;
        }

        /// <summary>
        /// The change check runs first, then the page number is written only when filesLoaded is
        /// true, as with LiveSubtitlesFormat. The notification is raised either way.
        /// </summary>
        public int TeletextPageNumber
        {
            set
            {
                if (TeletextPageNumber == value)
                    return;
                if (filesLoaded)
                    _AXPlayer.TeletextPageNumber = value;
                OnPropertyChanged(nameof(TeletextPageNumber));
            }

            get => _AXPlayer.TeletextPageNumber;
        }

        /// <summary>
        /// Writes straight to the control with no change check and raises no PropertyChanged, so
        /// bindings on this property do not refresh from this setter.
        /// </summary>
        public bool subtitlesUseCTC
        {
            set
            {
                _AXPlayer.SubtitlesUseCTC = value ? 1 : 0;
            }
            get => _AXPlayer.SubtitlesUseCTC != 0;
        }

        /// <summary>
        /// Like subtitlesUseCTC, this writes 1 or 0 with no change check and no notification.
        /// </summary>
        public bool subtitlesIgnorePosition
        {
            set
            {
                _AXPlayer.SubtitlesIgnorePosition = value ? 1 : 0;
            }
            get => _AXPlayer.SubtitlesIgnorePosition != 0;
        }

        /// <summary>
        /// The enum is sent and read back as its integer value, so AudioMeterDBValueMode members
        /// map one-to-one onto the integers the control holds.
        /// </summary>
        public AudioMeterDBValueMode audioMeterMode
        {
            set
            {
                if (audioMeterMode == value)
                    return;
                _AXPlayer.AudioMeterMode = (int)value;
                OnPropertyChanged(nameof(audioMeterMode));
            }

            get => (AudioMeterDBValueMode)_AXPlayer.AudioMeterMode;
        }

        /// <summary>
        /// The yellow and red thresholds are independent properties. Nothing here checks their
        /// order or whether they fall inside the meter range set by audioMeterRangeMin and
        /// audioMeterRangeMax.
        /// </summary>
        public int audioMeterYellowLevel
        {
            set
            {
                if (audioMeterYellowLevel == value)
                    return;
                _AXPlayer.AudioMeterYellowLevel = value;
                OnPropertyChanged(nameof(audioMeterYellowLevel));
            }

            get => _AXPlayer.AudioMeterYellowLevel;
        }

        public int audioMeterRedLevel
        {
            set
            {
                if (audioMeterRedLevel == value)
                    return;
                _AXPlayer.AudioMeterRedLevel = value;
                OnPropertyChanged(nameof(audioMeterRedLevel));
            }

            get => _AXPlayer.AudioMeterRedLevel;
        }

        /// <summary>
        /// Besides its own notification, the setter raises PropertyChanged for
        /// audioMeterCurrentChannelsCount so that bindings on that property re-read it after the
        /// meter source switches.
        /// </summary>
        public bool audioMeterSourceFromInput
        {
            set
            {
                if (audioMeterSourceFromInput == value)
                    return;
                _AXPlayer.AudioMeterFromInput = value ? 1 : 0;
                OnPropertyChanged(nameof(audioMeterCurrentChannelsCount));
                OnPropertyChanged(nameof(audioMeterSourceFromInput));
            }

            get => _AXPlayer.AudioMeterFromInput != 0;
        }

        /// <summary>
        /// Orientation is one bit of the shared AudioMeterModeFlags word. The setter reads the
        /// whole word, sets OrientationHorizontal for Horizontal or clears it otherwise, and writes
        /// the word back so the ShowPeaks and PeaksManualReset bits in the same word are preserved.
        /// Any Orientation other than Horizontal is stored as a cleared bit and reads back as
        /// Vertical.
        /// </summary>
        public Orientation audioMeterOrientation
        {
            set
            {
                if (audioMeterOrientation == value)
                    return;
                // The uint word is widened to long for the Bitwise helpers and narrowed back to
                // uint before it is written.
                long flags = _AXPlayer.AudioMeterModeFlags;
                if (value == Orientation.Horizontal)
                    flags = Bitwise.setBitEnable(AudioMeterModeFlags.OrientationHorizontal, flags);
                else
                    flags = Bitwise.setBitDisable(AudioMeterModeFlags.OrientationHorizontal, flags);
                _AXPlayer.AudioMeterModeFlags = (uint)flags;
                OnPropertyChanged(nameof(audioMeterOrientation));
            }

            get => Bitwise.isBitEnable((long)_AXPlayer.AudioMeterModeFlags, AudioMeterModeFlags.OrientationHorizontal) ? Orientation.Horizontal : Orientation.Vertical;
        }

        /// <summary>
        /// Uses the same read-modify-write on AudioMeterModeFlags as the orientation setter,
        /// touching only the ShowPeaks bit.
        /// </summary>
        public bool audioMeterShowPeaks
        {
            set
            {
                if (audioMeterShowPeaks == value)
                    return;
                long flags = _AXPlayer.AudioMeterModeFlags;
                if (value)
                    flags = Bitwise.setBitEnable(AudioMeterModeFlags.ShowPeaks, flags);
                else
                    flags = Bitwise.setBitDisable(AudioMeterModeFlags.ShowPeaks, flags);
                _AXPlayer.AudioMeterModeFlags = (uint)flags;
                OnPropertyChanged(nameof(audioMeterShowPeaks));
            }

            get => Bitwise.isBitEnable((long)_AXPlayer.AudioMeterModeFlags, AudioMeterModeFlags.ShowPeaks);
        }

        /// <summary>
        /// Sets or clears the PeaksManualReset bit in the same word. The orientation and peak
        /// display bits are written back as they were read.
        /// </summary>
        public bool audioMeterEnableManualPeakHold
        {
            set
            {
                if (audioMeterEnableManualPeakHold == value)
                    return;
                long flags = _AXPlayer.AudioMeterModeFlags;
                if (value)
                    flags = Bitwise.setBitEnable(AudioMeterModeFlags.PeaksManualReset, flags);
                else
                    flags = Bitwise.setBitDisable(AudioMeterModeFlags.PeaksManualReset, flags);
                _AXPlayer.AudioMeterModeFlags = (uint)flags;
                OnPropertyChanged(nameof(audioMeterEnableManualPeakHold));
            }

            get => Bitwise.isBitEnable((long)_AXPlayer.AudioMeterModeFlags, AudioMeterModeFlags.PeaksManualReset);
        }

        /// <summary>
        /// Returns the control's integer result as is. The argument passed to ResetAudioMeterPeaks
        /// is fixed, so callers cannot choose which peaks are reset.
        /// </summary>
        public int audioMeterResetAllPeakValue()
        {
            return _AXPlayer.ResetAudioMeterPeaks(1ul);
        }
        /// <summary>
        /// Passes the starting channel and the number of displayed channels straight to the control
        /// and returns its result. No property change is raised.
        /// </summary>
        public int SetAudioMeterDisplayCount(int StartChannelNo, int NoOfDisplayChannels)
        {
            return _AXPlayer.SetAudioMeterDisplayCount(StartChannelNo, NoOfDisplayChannels);
        }

        /// <summary>
        /// Min, max and step are set one at a time with no cross-check. A caller changing the whole
        /// range therefore goes through intermediate states, and nothing here enforces that min
        /// stays below max.
        /// </summary>
        public int audioMeterRangeMin
        {
            set
            {
                if (audioMeterRangeMin == value)
                    return;
                _AXPlayer.AudioMeterRangeMin = value;
                OnPropertyChanged(nameof(audioMeterRangeMin));
            }

            get => _AXPlayer.AudioMeterRangeMin;
        }

        public int audioMeterRangeMax
        {
            set
            {
                if (audioMeterRangeMax == value)
                    return;
                _AXPlayer.AudioMeterRangeMax = value;
                OnPropertyChanged(nameof(audioMeterRangeMax));
            }

            get => _AXPlayer.AudioMeterRangeMax;
        }

        public int audioMeterRangeStep
        {
            set
            {
                if (audioMeterRangeStep == value)
                    return;
                _AXPlayer.AudioMeterRangeStep = value;
                OnPropertyChanged(nameof(audioMeterRangeStep));
            }

            get => _AXPlayer.AudioMeterRangeStep;
        }

        public AudioPhaseMeterSize audioPhaseMeterSize
        {
            set
            {
                if (audioPhaseMeterSize == value)
                    return;
                _AXPlayer.AudioPhaseSize = value == AudioPhaseMeterSize.Size200x200 ? 0 : 0;
                OnPropertyChanged(nameof(audioPhaseMeterSize));
            }

            // The getter casts whatever integer the control holds to AudioPhaseMeterSize, so the
            // change check compares against the control's actual size rather than the last value
            // assigned.
            get => (AudioPhaseMeterSize)_AXPlayer.AudioPhaseSize;
        }

        /// <summary>
        /// This selects the phase meter's source through its own control property, separate from
        /// audioMeterSourceFromInput, so the two meters are switched independently.
        /// </summary>
        public bool audioPhaseMeterSourceFromInput
        {
            set
            {
                if (audioPhaseMeterSourceFromInput == value)
                    return;
                _AXPlayer.AudioPhaseMeterFromInput = value ? 1 : 0;
                OnPropertyChanged(nameof(audioPhaseMeterSourceFromInput));
            }

            get => _AXPlayer.AudioPhaseMeterFromInput != 0;
        }

        /// <summary>
        /// DB_SCALE is one bit of AudioPhaseModeFlags. The word is read, that bit is set or
        /// cleared, and the whole word is written back so its other bits are kept.
        /// </summary>
        public bool audioPhaseMeterShowLogScale
        {
            set
            {
                if (audioPhaseMeterShowLogScale == value)
                    return;
                long flags = _AXPlayer.AudioPhaseModeFlags;
                if (value)
                    flags = Bitwise.setBitEnable(AudioPhaseModeFlags.DB_SCALE, flags);
                else
                    flags = Bitwise.setBitDisable(AudioPhaseModeFlags.DB_SCALE, flags);
                _AXPlayer.AudioPhaseModeFlags = (uint)flags;
                OnPropertyChanged(nameof(audioPhaseMeterShowLogScale));
            }

            get => Bitwise.isBitEnable((long)_AXPlayer.AudioPhaseModeFlags, AudioPhaseModeFlags.DB_SCALE);
        }

        /// <summary>
        /// Visibility is kept as an overlay flag through OverlaySet and OverlayIsEnable rather than
        /// through a control property of its own. There is no change check, so every assignment
        /// raises PropertyChanged.
        /// </summary>
        public bool showLineRangeMarkers
        {
            set
            {
                OverlaySet(OverlayFlag.LineRangeMarkers, value);
                OnPropertyChanged(nameof(showLineRangeMarkers));
            }

            get => OverlayIsEnable(OverlayFlag.LineRangeMarkers);
        }

        /// <summary>
        /// The marker mode, start and end are three separate control properties. Setting the mode
        /// leaves start and end untouched, and nothing here checks that start is not after end.
        /// </summary>
        public LineRangeMode lineRangeMarkerMode
        {
            set
            {
                if (lineRangeMarkerMode == value)
                    return;
                _AXPlayer.LineRangeMarkerMode = (int)value;
                OnPropertyChanged(nameof(lineRangeMarkerMode));
            }

            get => (LineRangeMode)_AXPlayer.LineRangeMarkerMode;
        }

        public int lineRangeStartMarker
        {
            set
            {
                if (lineRangeStartMarker == value)
                    return;
                _AXPlayer.LineRangeStartMarker = value;
                OnPropertyChanged(nameof(lineRangeStartMarker));
            }

            get => _AXPlayer.LineRangeStartMarker;
        }

        public int lineRangeEndMarker
        {
            set
            {
                if (lineRangeEndMarker == value)
                    return;
                _AXPlayer.LineRangeEndMarker = value;
                OnPropertyChanged(nameof(lineRangeEndMarker));
            }

            get => _AXPlayer.LineRangeEndMarker;
        }

        public WaveformSize waveformSize
        {
            set
            {
                if (waveformSize == value)
                    return;
                _AXPlayer.WaveformSize = value == WaveformSize.Size200x200 ? 0 : 0;
                OnPropertyChanged(nameof(waveformSize));
            }

            // The getter reports whatever size integer the control holds, cast to WaveformSize,
            // and the setter's change check compares against that.
            get => (WaveformSize)_AXPlayer.WaveformSize;
        }

        /// <summary>
        /// The written word is rebuilt from the enum's integer value plus the current graticule bit
        /// only. For example, with graticules shown, the new word is the mode value with
        /// ShowGraticlesBit set. Any other bits previously in WaveformModeFlags, such as those
        /// written by waveformColorRange, are not copied across.
        /// </summary>
        public WaveformMode waveformMode
        {
            set
            {
                if (waveformMode == value)
                    return;
                // Read before the word is replaced so that the graticule setting carries over into
                // the new mode.
                var show = waveformShowGraticles;
                long flags = (int)value;
                if (show)
                    flags = Bitwise.setBitEnable(ShowGraticlesBit, flags);
                else
                    flags = Bitwise.setBitDisable(ShowGraticlesBit, flags);
                _AXPlayer.WaveformModeFlags = (uint)flags;
                OnPropertyChanged(nameof(waveformMode));
            }

            // Clears ShowGraticlesBit and casts every remaining bit of the word to WaveformMode.
            get => (WaveformMode)(int)Bitwise.setBitDisable(ShowGraticlesBit, (long)_AXPlayer.WaveformModeFlags);
        }

        /// <summary>
        /// Edits only ShowGraticlesBit in WaveformModeFlags and writes the rest of the word back as
        /// read.
        /// </summary>
        public bool waveformShowGraticles
        {
            set
            {
                if (waveformShowGraticles == value)
                    return;
                long flags = _AXPlayer.WaveformModeFlags;
                if (value)
                    flags = Bitwise.setBitEnable(ShowGraticlesBit, flags);
                else
                    flags = Bitwise.setBitDisable(ShowGraticlesBit, flags);
                _AXPlayer.WaveformModeFlags = (uint)flags;
                OnPropertyChanged(nameof(waveformShowGraticles));
            }

            get => Bitwise.isBitEnable((long)ShowGraticlesBit, _AXPlayer.WaveformModeFlags);
        }

        /// <summary>
        /// The color range is stored as one-hot bits in WaveformModeFlags, with each enum member
        /// except Auto owning a bit. The chosen member's bit is set and every other non-Auto bit is
        /// cleared, so choosing Auto clears them all. For example, if two ranges were somehow both
        /// set, choosing either leaves only its own bit on. Choosing Auto leaves none on, which the
        /// getter reads back as Auto.
        /// </summary>
        public WaveformColorRange waveformColorRange
        {
            set
            {
                if (waveformColorRange == value)
                    return;
                uint flags = _AXPlayer.WaveformModeFlags;
                foreach (WaveformColorRange rng in Enum.GetValues(typeof(WaveformColorRange)).OfType<WaveformColorRange>())
                {
                    if (rng != WaveformColorRange.Auto)
                    {
                        if (rng == value)
                            flags = (uint)Bitwise.setBitEnable(rng, (long)flags);
                        else
                            flags = (uint)Bitwise.setBitDisable(rng, (long)flags);
                    }
                }
                _AXPlayer.WaveformModeFlags = flags;
                OnPropertyChanged(nameof(waveformColorRange));
            }

            get
            {
                // The graticule bit is masked out first so it cannot be mistaken for a color range
                // bit.
                var mode = Bitwise.setBitDisable(ShowGraticlesBit, (long)_AXPlayer.WaveformModeFlags);
                var color = WaveformColorRange.Auto;
                // Enum.GetValues returns members in ascending order of value, so the lowest-valued
                // set range bit wins. Auto is returned when no non-Auto bit is set.
                foreach (WaveformColorRange rng in Enum.GetValues(typeof(WaveformColorRange)).OfType<WaveformColorRange>())
                {
                    if (rng != WaveformColorRange.Auto)
                    {
                        if (Bitwise.isBitEnable(mode, rng))
                        {
                            color = rng;
                            break;
                        }
                    }
                }
                return color;
            }
        }

        /// <summary>
        /// The EOTF mode is a whole uint value on its own control property, not a bit of
        /// WaveformModeFlags, so setting it leaves the mode, graticule and color range bits alone.
        /// </summary>
        public WaveformEOTFMode waveformEOTFMode
        {
            set
            {
                if (waveformEOTFMode == value)
                    return;
                _AXPlayer.WaveformEOTFMode = (uint)value;
                OnPropertyChanged(nameof(waveformEOTFMode));
            }

            get
            {
                return (WaveformEOTFMode)_AXPlayer.WaveformEOTFMode;
            }
        }

        /// <summary>
        /// Maps a graph type and the combined or separate choice onto a WaveformEOTFMode. Without
        /// the HDR license, every call stores SDR_Percent whatever the arguments. With it, each PQ
        /// and HLG graph type picks its Combine variant when combined is true and its Separate
        /// variant otherwise. SDR_Percent maps to Auto, SDR_MilliVolts and SDR_IRE map to their
        /// namesakes ignoring combined, and any other value keeps SDR_Percent. For example,
        /// HLG_PercentRGB with combined false yields HLG_Separate_Percent_RGB.
        /// </summary>
        public void SetWaveformEOTFMode(WaveformEOTFModeGraphType graphType, bool combined)
        {
            WaveformEOTFMode DisplayType = WaveformEOTFMode.SDR_Percent;
            if (LicenseMgr.Instance().HasFlag(LicenseFlag.HDR))
            {
                if (graphType == WaveformEOTFModeGraphType.PQ_LightLevel)
                    DisplayType = combined ? WaveformEOTFMode.PQ_Combine_Light_Level : WaveformEOTFMode.PQ_Separate_Light_Level;
                else if (graphType == WaveformEOTFModeGraphType.PQ_PercentRGB)
                    DisplayType = combined ? WaveformEOTFMode.PQ_Combine_Percent_RGB : WaveformEOTFMode.PQ_Separate_Percent_RGB;
                else if (graphType == WaveformEOTFModeGraphType.PQ_PercentLightLevel)
                    DisplayType = combined ? WaveformEOTFMode.PQ_Combine_Percent_Light_Level : WaveformEOTFMode.PQ_Separate_Percent_Light_Level;
                else if (graphType == WaveformEOTFModeGraphType.HLG_LightLevel)
                    DisplayType = combined ? WaveformEOTFMode.HLG_Combine_Light_Level : WaveformEOTFMode.HLG_Separate_Light_Level;
                else if (graphType == WaveformEOTFModeGraphType.HLG_PercentRGB)
                    DisplayType = combined ? WaveformEOTFMode.HLG_Combine_Percent_RGB : WaveformEOTFMode.HLG_Separate_Percent_RGB;
                else if (graphType == WaveformEOTFModeGraphType.HLG_PercentLightLevel)
                    DisplayType = combined ? WaveformEOTFMode.HLG_Combine_Percent_Light_Level : WaveformEOTFMode.HLG_Separate_Percent_Light_Level;
                else if (graphType == WaveformEOTFModeGraphType.SDR_Percent)
                    DisplayType = WaveformEOTFMode.Auto;
                else if (graphType == WaveformEOTFModeGraphType.SDR_MilliVolts)
                    DisplayType = WaveformEOTFMode.SDR_MilliVolts;
                else if (graphType == WaveformEOTFModeGraphType.SDR_IRE)
                    DisplayType = WaveformEOTFMode.SDR_IRE;
            }
            // Assigned through the property so the change check applies and PropertyChanged is
            // raised only when the mode actually differs from the control's.
            waveformEOTFMode = DisplayType;
        }

        /// <summary>
        /// Showing errors and the two thresholds below are independent, so thresholds can be
        /// changed while errors are hidden.
        /// </summary>
        public bool waveformShowErrors
        {
            set
            {
                if (waveformShowErrors == value)
                    return;
                _AXPlayer.WaveformShowErrors = value ? 1 : 0;
                OnPropertyChanged(nameof(waveformShowErrors));
            }

            get => _AXPlayer.WaveformShowErrors != 0;
        }

        /// <summary>
        /// The thresholds are doubles compared with exact equality, so any value that differs from
        /// the control's stored double, even by rounding, counts as a change and is written.
        /// </summary>
        public double waveformErrorBlackThresholdPercent
        {
            set
            {
                if (waveformErrorBlackThresholdPercent == value)
                    return;
                _AXPlayer.WaveformErrorBlackThresholdPercent = value;
                OnPropertyChanged(nameof(waveformErrorBlackThresholdPercent));
            }

            get => _AXPlayer.WaveformErrorBlackThresholdPercent;
        }

        public double waveformErrorWhiteThresholdPercent
        {
            set
            {
                if (waveformErrorWhiteThresholdPercent == value)
                    return;
                _AXPlayer.WaveformErrorWhiteThresholdPercent = value;
                OnPropertyChanged(nameof(waveformErrorWhiteThresholdPercent));
            }

            get => _AXPlayer.WaveformErrorWhiteThresholdPercent;
        }

        /// <summary>
        /// The waveform keeps its own line range, separate from lineRangeMarkerMode and the
        /// vectorscope's range. Its start and end are not cross-checked either.
        /// </summary>
        public LineRangeMode waveformLineRangeMode
        {
            set
            {
                if (waveformLineRangeMode == value)
                    return;
                _AXPlayer.WaveformLineRangeMode = (int)value;
                OnPropertyChanged(nameof(waveformLineRangeMode));
            }

            get => (LineRangeMode)_AXPlayer.WaveformLineRangeMode;
        }

        public int waveformLineRangeStart
        {
            set
            {
                if (waveformLineRangeStart == value)
                    return;
                _AXPlayer.WaveformLineRangeStart = value;
                OnPropertyChanged(nameof(waveformLineRangeStart));
            }

            get => _AXPlayer.WaveformLineRangeStart;
        }

        public int waveformLineRangeEnd
        {
            set
            {
                if (waveformLineRangeEnd == value)
                    return;
                _AXPlayer.WaveformLineRangeEnd = value;
                OnPropertyChanged(nameof(waveformLineRangeEnd));
            }

            get => _AXPlayer.WaveformLineRangeEnd;
        }

        public VectorscopeSize vectorscopeSize
        {
            set
            {
                if (vectorscopeSize == value)
                    return;
                _AXPlayer.VectorscopeSize = value == VectorscopeSize.Size200x200 ? 0 : 0;
                OnPropertyChanged(nameof(vectorscopeSize));
            }

            // As with the waveform size, the getter reports the control's stored integer cast to
            // VectorscopeSize.
            get => (VectorscopeSize)_AXPlayer.VectorscopeSize;
        }

        /// <summary>
        /// Matrix and color range share VectorscopeModeFlags, each as a one-hot group. The setter
        /// sets the chosen matrix member's bit and clears the bits of the other non-Auto
        /// VectorscopeColorMatrix members, touching no other bits, and Auto clears every matrix
        /// bit.
        /// </summary>
        public VectorscopeColorMatrix vectorscopeColorMatrix
        {
            set
            {
                if (vectorscopeColorMatrix == value)
                    return;
                uint flags = _AXPlayer.VectorscopeModeFlags;
                foreach (VectorscopeColorMatrix mat in Enum.GetValues(typeof(VectorscopeColorMatrix)).OfType<VectorscopeColorMatrix>())
                {
                    if (mat != VectorscopeColorMatrix.Auto)
                    {
                        if (mat == value)
                            flags = (uint)Bitwise.setBitEnable(mat, (long)flags);
                        else
                            flags = (uint)Bitwise.setBitDisable(mat, (long)flags);
                    }
                }
                _AXPlayer.VectorscopeModeFlags = flags;
                OnPropertyChanged(nameof(vectorscopeColorMatrix));
            }

            get
            {
                // No bit is masked out here, unlike the waveform getter. The lowest-valued set
                // matrix bit is returned, or Auto when none is set.
                var flags = _AXPlayer.VectorscopeModeFlags;
                var color = VectorscopeColorMatrix.Auto;
                foreach (VectorscopeColorMatrix mat in Enum.GetValues(typeof(VectorscopeColorMatrix)).OfType<VectorscopeColorMatrix>())
                {
                    if (mat != VectorscopeColorMatrix.Auto)
                    {
                        if (Bitwise.isBitEnable((long)flags, mat))
                        {
                            color = mat;
                            break;
                        }
                    }
                }
                return color;
            }
        }

        /// <summary>
        /// Uses the same one-hot scheme as the matrix, applied to the VectorscopeColorRange members
        /// in the same flag word.
        /// </summary>
        public VectorscopeColorRange vectorscopeColorRange
        {
            set
            {
                if (vectorscopeColorRange == value)
                    return;
                uint flags = _AXPlayer.VectorscopeModeFlags;
                foreach (VectorscopeColorRange rng in Enum.GetValues(typeof(VectorscopeColorRange)).OfType<VectorscopeColorRange>())
                {
                    if (rng != VectorscopeColorRange.Auto)
                    {
                        if (rng == value)
                            flags = (uint)Bitwise.setBitEnable(rng, (long)flags);
                        else
                            flags = (uint)Bitwise.setBitDisable(rng, (long)flags);
                    }
                }
                _AXPlayer.VectorscopeModeFlags = flags;
                OnPropertyChanged(nameof(vectorscopeColorRange));
            }

            get
            {
                // Returns the lowest-valued set range bit in Enum.GetValues order, or Auto when
                // none of the non-Auto bits is on.
                var flags = _AXPlayer.VectorscopeModeFlags;
                var range = VectorscopeColorRange.Auto;
                foreach (VectorscopeColorRange rng in Enum.GetValues(typeof(VectorscopeColorRange)).OfType<VectorscopeColorRange>())
                {
                    if (rng != VectorscopeColorRange.Auto)
                    {
                        if (Bitwise.isBitEnable((long)flags, rng))
                        {
                            range = rng;
                            break;
                        }
                    }
                }
                return range;
            }
        }

        /// <summary>
        /// The graticule percent is a plain integer passed through; no range is enforced here.
        /// </summary>
        public int vectorscopeGraticulePercent
        {
            set
            {
                if (vectorscopeGraticulePercent == value)
                    return;
                _AXPlayer.VectorscopeGraticulePercent = value;
                OnPropertyChanged(nameof(vectorscopeGraticulePercent));
            }

            get => _AXPlayer.VectorscopeGraticulePercent;
        }

        public bool vectorscopeShowErrors
        {
            set
            {
                if (vectorscopeShowErrors == value)
                    return;
                _AXPlayer.VectorscopeShowErrors = value ? 1 : 0;
                OnPropertyChanged(nameof(vectorscopeShowErrors));
            }

            get => _AXPlayer.VectorscopeShowErrors != 0;
        }

        public double vectorscopeErrorThresholdPercent
        {
            set
            {
                if (vectorscopeErrorThresholdPercent == value)
                    return;
                _AXPlayer.VectorscopeErrorThresholdPercent = value;
                OnPropertyChanged(nameof(vectorscopeErrorThresholdPercent));
            }

            get => _AXPlayer.VectorscopeErrorThresholdPercent;
        }

        /// <summary>
        /// The vectorscope's line range mode, start and end are separate from the waveform's and
        /// the marker overlay's. Start and end are not cross-checked.
        /// </summary>
        public LineRangeMode vectorscopeLineRangeMode
        {
            set
            {
                if (vectorscopeLineRangeMode == value)
                    return;
                _AXPlayer.VectorscopeLineRangeMode = (int)value;
                OnPropertyChanged(nameof(vectorscopeLineRangeMode));
            }

            get => (LineRangeMode)_AXPlayer.VectorscopeLineRangeMode;
        }

        public int vectorscopeLineRangeStart
        {
            set
            {
                if (vectorscopeLineRangeStart == value)
                    return;
                _AXPlayer.VectorscopeLineRangeStart = value;
                OnPropertyChanged(nameof(vectorscopeLineRangeStart));
            }

            get => _AXPlayer.VectorscopeLineRangeStart;
        }

        public int vectorscopeLineRangeEnd
        {
            set
            {
                if (vectorscopeLineRangeEnd == value)
                    return;
                _AXPlayer.VectorscopeLineRangeEnd = value;
                OnPropertyChanged(nameof(vectorscopeLineRangeEnd));
            }

            get => _AXPlayer.VectorscopeLineRangeEnd;
        }

        /// <summary>
        /// The size enum is written and read back as its integer value.
        /// </summary>
        public SpectrascopeSize spectrascopeSize
        {
            set
            {
                if (spectrascopeSize == value)
                    return;
                _AXPlayer.SpectrascopeSize = (int)value;
                OnPropertyChanged(nameof(spectrascopeSize));
            }

            get => (SpectrascopeSize)_AXPlayer.SpectrascopeSize;
        }

        /// <summary>
        /// Also raises PropertyChanged for spectrascopeGraticule, because that read-only view is
        /// computed from this same word and has no setter of its own to notify.
        /// </summary>
        public uint spectrascopeGraticuleFlags
        {
            set
            {
                if (spectrascopeGraticuleFlags == value)
                    return;
                _AXPlayer.SpectrascopeGraticuleFlags = value;
                OnPropertyChanged(nameof(spectrascopeGraticule));
                OnPropertyChanged(nameof(spectrascopeGraticuleFlags));
            }

            get => _AXPlayer.SpectrascopeGraticuleFlags;
        }

        /// <summary>
        /// A cast of the whole flag word, so several graticule bits can be on at once.
        /// </summary>
        public SpectrascopeGraticule spectrascopeGraticule => (SpectrascopeGraticule)spectrascopeGraticuleFlags;

        /// <summary>
        /// Performs a read-modify-write through spectrascopeGraticuleFlags, so that setter's change
        /// check applies. Enabling a bit that is already set writes nothing and raises no
        /// notification.
        /// </summary>
        public void SetSpectrascopeGraticule(SpectrascopeGraticule flag, bool enable = true)
        {
            if (enable)
                spectrascopeGraticuleFlags = (uint)Bitwise.setBitEnable(flag, (long)spectrascopeGraticuleFlags);
            else
                spectrascopeGraticuleFlags = (uint)Bitwise.setBitDisable(flag, (long)spectrascopeGraticuleFlags);
        }

        /// <summary>
        /// Tests one bit of the current word read from the control.
        /// </summary>
        public bool IsSpectrascopeGraticuleFlagEnable(SpectrascopeGraticule flag)
        {
            return Bitwise.isBitEnable((long)spectrascopeGraticuleFlags, flag);
        }

        /// <summary>
        /// Flips one graticule bit by testing it and calling SetSpectrascopeGraticule with the
        /// opposite state. The other bits are written back as read.
        /// </summary>
        public void ToggleSpectrascopeGraticule(SpectrascopeGraticule flag)
        {
            if (IsSpectrascopeGraticuleFlagEnable(flag))
                SetSpectrascopeGraticule(flag, false);
            else
                SetSpectrascopeGraticule(flag, true);
        }

        /// <summary>
        /// The control holds this as an integer index, so the enum is passed and read back by its
        /// integer value.
        /// </summary>
        public SpectrascopeRGBMatrix spectrascopeRgbMatrixIndex
        {
            set
            {
                if (spectrascopeRgbMatrixIndex == value)
                    return;
                _AXPlayer.SpectrascopeRgbMatrixIndex = (int)value;
                OnPropertyChanged(nameof(spectrascopeRgbMatrixIndex));
            }

            get => (SpectrascopeRGBMatrix)_AXPlayer.SpectrascopeRgbMatrixIndex;
        }

        /// <summary>
        /// Uses one-hot bits like the vectorscope groups, but in SpectrascopeModeFlags. Choosing
        /// Auto clears every non-Auto range bit.
        /// </summary>
        public SpectrascopeColorRange spectrascopeColorRange
        {
            set
            {
                if (spectrascopeColorRange == value)
                    return;
                uint flags = _AXPlayer.SpectrascopeModeFlags;
                foreach (SpectrascopeColorRange rng in Enum.GetValues(typeof(SpectrascopeColorRange)).OfType<SpectrascopeColorRange>())
                {
                    if (rng != SpectrascopeColorRange.Auto)
                    {
                        if (rng == value)
                            flags = (uint)Bitwise.setBitEnable(rng, (long)flags);
                        else
                            flags = (uint)Bitwise.setBitDisable(rng, (long)flags);
                    }
                }
                _AXPlayer.SpectrascopeModeFlags = flags;
                OnPropertyChanged(nameof(spectrascopeColorRange));
            }

            get
            {
                // Returns the lowest-valued set range bit, or Auto when none is set.
                var flags = _AXPlayer.SpectrascopeModeFlags;
                var range = SpectrascopeColorRange.Auto;
                foreach (SpectrascopeColorRange rng in Enum.GetValues(typeof(SpectrascopeColorRange)).OfType<SpectrascopeColorRange>())
                {
                    if (rng != SpectrascopeColorRange.Auto)
                    {
                        if (Bitwise.isBitEnable((long)flags, rng))
                        {
                            range = rng;
                            break;
                        }
                    }
                }
                return range;
            }
        }

        #endregion "##################### ACTIVEX #####################"
    }
}
