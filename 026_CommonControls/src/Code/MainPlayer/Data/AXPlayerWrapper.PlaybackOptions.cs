/*
 * Maps playback, overlay, HDR, XYZ colour, decoder, full-screen and compressed-audio settings onto
 * the ActiveX player held in _AXPlayer. Most properties pass straight through: the getter reads
 * the player's live value, turning an int into a bool (nonzero is true) or into an enum. The
 * setter compares against that live value, writes the converted value and raises PropertyChanged,
 * so nothing is notified when the value does not change. The only value held here is
 * _positionDisplayMode, which is resolved lazily from the overlay flags. The remaining methods
 * push grouped values in a single player call, or fetch XML metadata for a track and deserialize
 * its "Root" element, returning null when the output is empty or cannot be parsed.
 */
#nullable enable
using System.Collections.Generic;
using System.Windows.Media;
using System.Xml.Linq;

namespace CommonControls.Code.MainPlayer.Data
{
    using System;
    using System.IO.MemoryMappedFiles;
    using System.Linq;
    using System.Windows;
    using AxIrisVideoPlayerLib;
    using CommonClass.Applications;
    using IXVELIO.DataTypeHandle;
    using IXVELIO.Object;
    using IXVELIO.ProgramPattern;
    using IXVELIO.Util;
    using IXVELIO.Video;

    public partial class AXPlayerWrapper : ObjectWithApplyDefaultValue, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Pushes one text overlay to the player in a single call. A null overlay returns at once
        /// and leaves the current overlay as it is. A disabled overlay clears it by passing null
        /// text, zero geometry and zero colours.
        /// </summary>
        public void SetTextOverlay(CustomTextOverlay overlay)
        {
            if (overlay is null)
            {
                return;
            }

            if (!overlay.IsEnabled)
            {
                // Null text with all-zero sizes and colours is the form used here to remove the
                // overlay.
                _AXPlayer.SetOverlayText(null, 0, 0, 0, 0, 0, 0, null, 0, 0, 0, 0, 0);
                return;
            }

            // The player takes colours as packed ARGB unsigned integers, so both WPF colours are
            // converted before the call.
            uint textColor = overlay.TextColor.ToARGBUint();
            uint backgroundColor = overlay.BackgroundColor.ToARGBUint();
            // textFlags collects one horizontal flag and one vertical flag, which are passed
            // together as the alignment mask.
            int textFlags = 0;

            // LEFT, and any value not listed below, leaves hAlign at DT_TOP.
            var hAlign = TextOverlayAlignment.DT_TOP;
            if (overlay.TextHorizontalAlignment == CustomTextOverlay.HorizontalAlignment.LEFT)
                hAlign = TextOverlayAlignment.DT_TOP;
            else if (overlay.TextHorizontalAlignment == CustomTextOverlay.HorizontalAlignment.CENTER)
                hAlign = TextOverlayAlignment.DT_CENTER;
            else if (overlay.TextHorizontalAlignment == CustomTextOverlay.HorizontalAlignment.RIGHT)
                hAlign = TextOverlayAlignment.DT_RIGHT;
            // Adds the chosen horizontal flag to textFlags through Bitwise.setBitEnable.
            textFlags = Bitwise.setBitEnable(hAlign, textFlags);

            // TOP, and any value not listed below, leaves vAlign at DT_TOP.
            var vAlign = TextOverlayAlignment.DT_TOP;
            if (overlay.TextVerticalAlignment == CustomTextOverlay.VerticalAlignment.TOP)
                vAlign = TextOverlayAlignment.DT_TOP;
            else if (overlay.TextVerticalAlignment == CustomTextOverlay.VerticalAlignment.MIDDLE)
                vAlign = TextOverlayAlignment.DT_VCENTER;
            else if (overlay.TextVerticalAlignment == CustomTextOverlay.VerticalAlignment.BOTTOM)
                vAlign = TextOverlayAlignment.DT_BOTTOM;
            // After this step textFlags holds both alignments, for example DT_CENTER plus
            // DT_BOTTOM for centred text at the bottom.
            textFlags = Bitwise.setBitEnable(vAlign, textFlags);


            // Position, size and font height go in as percentages of the video. Italic and
            // underline are sent as 1 or 0, because the player takes integer switches.
            _AXPlayer.SetOverlayText(overlay.Text, overlay.LeftPercent, overlay.TopPercent, overlay.WidthPercent, overlay.HeightPercent, textFlags,
                textColor, overlay.FontFamily, overlay.FontHeightPercent, overlay.FontWeight, overlay.Italic ? 1 : 0, overlay.Underline ? 1 : 0, backgroundColor);
        }

        /// <summary>
        /// Unlike the other properties, this one keeps its value in a nullable field rather than
        /// reading it from the player.
        /// </summary>
        public PositionDisplayMode positionDisplayMode
        {
            get
            {
                // Lazy resolution takes the first entry in OVERLAY_POSITION_DISPLAY_MAPPING whose
                // overlay flag OverlayIsEnable reports as on.
                if (!_positionDisplayMode.HasValue)
                {
                    var firstEnabledFlag = OVERLAY_POSITION_DISPLAY_MAPPING.FirstOrDefault(p => OverlayIsEnable(p.Key));
                    // When no flag is enabled, FirstOrDefault returns the default pair, and this
                    // check rejects it. The field then stays unresolved, so the next read tries
                    // the lookup again.
                    if (!firstEnabledFlag.Equals(default(KeyValuePair<OverlayFlag, PositionDisplayMode>)))
                    {
                        _positionDisplayMode = firstEnabledFlag.Value;
                    }
                }
                // Once resolved, the mode is returned from the cache until the setter assigns a
                // new one. While unresolved, the enum's default value is returned.
                return _positionDisplayMode.GetValueOrDefault();
            }
            set
            {
                // There is no equality check here, so every assignment raises PropertyChanged,
                // even when the value is unchanged.
                _positionDisplayMode = value;
                OnPropertyChanged(nameof(positionDisplayMode));

                // The overlay is touched only while the position overlay is on. The flag whose
                // mapped mode equals the new value is found and switched on with OverlaySet.
                if (isOverlayPositionEnabled)
                {
                    var enableFlag = OVERLAY_POSITION_DISPLAY_MAPPING.FirstOrDefault(p => p.Value == value);
                    OverlaySet(enableFlag.Key, true);
                }

            }
        }

        /// <summary>
        /// The player stores the loop mode as an int, and this property casts it to and from
        /// LoopMode.
        /// </summary>
        public LoopMode loopMode
        {
            get { return (LoopMode)_AXPlayer.LoopMode; }
            set
            {
                if (loopMode == value) { return; }
                _AXPlayer.LoopMode = (int)value;
                OnPropertyChanged(nameof(loopMode));
            }
        }
        /// <summary>
        /// Like the other bool properties here, the player stores this as an int. Any nonzero value
        /// reads as true, and a write sends 1 or 0.
        /// </summary>
        public bool showBadFrames
        {
            get { return _AXPlayer.ShowBadFrames != 0; }
            set
            {
                if (showBadFrames == value) { return; }
                _AXPlayer.ShowBadFrames = value ? 1 : 0;
                OnPropertyChanged(nameof(showBadFrames));
            }
        }
        public bool enableDirect3d
        {
            get { return _AXPlayer.EnableDirect3d != 0; }
            set
            {
                if (enableDirect3d == value) { return; }
                _AXPlayer.EnableDirect3d = value ? 1 : 0;
                OnPropertyChanged(nameof(enableDirect3d));
            }
        }
        public bool swapInterlace
        {
            get { return _AXPlayer.SwapInterlace != 0; }
            set
            {
                if (swapInterlace == value) { return; }
                _AXPlayer.SwapInterlace = value ? 1 : 0;
                OnPropertyChanged(nameof(swapInterlace));
            }
        }
        public bool reverseField
        {
            get { return _AXPlayer.ReverseField != 0; }
            set
            {
                if (reverseField == value) { return; }
                _AXPlayer.ReverseField = value ? 1 : 0;
                OnPropertyChanged(nameof(reverseField));
            }
        }
        public bool forceInterlace
        {
            get { return _AXPlayer.ForceInterlace != 0; }
            set
            {
                if (forceInterlace == value) { return; }
                _AXPlayer.ForceInterlace = value ? 1 : 0;
                OnPropertyChanged(nameof(forceInterlace));
            }
        }
        public bool enableShuttleAudio
        {
            get { return _AXPlayer.EnableShuttleAudio != 0; }
            set
            {
                if (enableShuttleAudio == value) { return; }
                _AXPlayer.EnableShuttleAudio = value ? 1 : 0;
                OnPropertyChanged(nameof(enableShuttleAudio));
            }
        }
        /// <summary>
        /// SetAudioStartOffset fills this with a frame count. A value set directly is written to
        /// the player unchanged.
        /// </summary>
        public long audioStartOffset
        {
            get { return _AXPlayer.AudioStartOffset; }
            set
            {
                if (audioStartOffset == value) { return; }
                _AXPlayer.AudioStartOffset = value;
                OnPropertyChanged(nameof(audioStartOffset));
            }
        }
        /// <summary>
        /// Converts an asset's audio delay into the player's start offset. A null delay resets the
        /// offset to 0. A frame delay is copied as it is. A time delay is converted to frames at
        /// the current FrameRate. Any other delay type leaves the offset unchanged. All writes go
        /// through audioStartOffset, so PropertyChanged fires only on a real change.
        /// </summary>
        public void SetAudioStartOffset(AssetPackage.AudioDelay? audioDelay)
        {
            if (audioDelay is null)
            {
                audioStartOffset = 0;
                return;
            }

            if (audioDelay.delayType == AssetPackage.AudioDelay.DelayType.Frame)
            {
                audioStartOffset = audioDelay.frames;
            }
            else if (audioDelay.delayType == AssetPackage.AudioDelay.DelayType.Time)
            {
                // Dividing by 1000.0 keeps the fraction of a second. For example, 500 ms at 24 fps
                // gives 0.5 * 24 = 12.0, which GetNearestFrameNo turns into frame 12.
                var nearestFrameNo = VideoHelper.GetNearestFrameNo(audioDelay.milliSeconds / 1000.0 * this.FrameRate);
                audioStartOffset = nearestFrameNo;
            }
        }

        public bool useCTCStartAsTCR
        {
            get { return _AXPlayer.CTCStartAsTCR != 0; }
            set
            {
                if (useCTCStartAsTCR == value) { return; }
                _AXPlayer.CTCStartAsTCR = value ? 1 : 0;
                OnPropertyChanged(nameof(useCTCStartAsTCR));
            }
        }
        /// <summary>
        /// The early return compares against the requested value, not the value that is finally
        /// written.
        /// </summary>
        public InterlaceJogMode interlaceJogMode
        {
            get { return (InterlaceJogMode)_AXPlayer.JogMode; }
            set
            {
                if (interlaceJogMode == value) { return; }
                var v = value;
                // When the v_fields_mixed_video feature is enabled, every requested mode is
                // replaced by MixedFields. For example, asking for a different mode while the
                // player is already in MixedFields writes MixedFields again and still raises
                // PropertyChanged.
                var rs = Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.v_fields_mixed_video);
                if (rs)
                {
                    v = InterlaceJogMode.MixedFields;
                }
                _AXPlayer.JogMode = (int)v;
                OnPropertyChanged(nameof(interlaceJogMode));
            }
        }
        /// <summary>
        /// Steps to the mode returned by Next() and goes through the setter. When the mixed-fields
        /// feature is on, the result is therefore still MixedFields.
        /// </summary>
        public virtual void ToggleInterlaceJogMode()
        {
            interlaceJogMode = interlaceJogMode.Next();
        }
        public ScalingMethod scalingMethod
        {
            get { return (ScalingMethod)_AXPlayer.ScalingMethod; }
            set
            {
                if (scalingMethod == value) { return; }
                // The player's scaling method is unsigned, so the enum is cast to uint rather than
                // int.
                _AXPlayer.ScalingMethod = (uint)value;
                OnPropertyChanged(nameof(scalingMethod));
            }
        }
        /// <summary>
        /// The player stores the HDR mode as an int, and this property casts it to and from
        /// HDRMode.
        /// </summary>
        public HDRMode hdrMode
        {
            get { return (HDRMode)_AXPlayer.HDRMode; }
            set
            {
                if (hdrMode == value) { return; }
                _AXPlayer.HDRMode = (int)value;
                OnPropertyChanged(nameof(hdrMode));
            }
        }
        public double hdrDisplayGamma
        {
            get { return _AXPlayer.HDRDisplayGamma; }
            set
            {
                if (hdrDisplayGamma == value) { return; }
                _AXPlayer.HDRDisplayGamma = value;
                OnPropertyChanged(nameof(hdrDisplayGamma));
            }
        }
        public bool hdrTestSplitScreen
        {
            get { return _AXPlayer.HDRSplitScreen != 0; }
            set
            {
                if (hdrTestSplitScreen == value) { return; }
                _AXPlayer.HDRSplitScreen = value ? 1 : 0;
                OnPropertyChanged(nameof(hdrTestSplitScreen));
            }
        }
        public bool hdrEnableVividMode
        {
            get { return _AXPlayer.HDRVivid != 0; }
            set
            {
                if (hdrEnableVividMode == value) { return; }
                _AXPlayer.HDRVivid = value ? 1 : 0;
                OnPropertyChanged(nameof(hdrEnableVividMode));
            }
        }

        /// <summary>
        /// The caption brightness is kept as two separate player values, this PQ one and the HLG
        /// one below, and each is written on its own.
        /// </summary>
        public int hdrCaptionsBrightnessLevelPQ
        {
            get { return _AXPlayer.CaptionBrightnessPQ; }
            set
            {
                if (hdrCaptionsBrightnessLevelPQ == value) { return; }
                _AXPlayer.CaptionBrightnessPQ = value;
                OnPropertyChanged(nameof(hdrCaptionsBrightnessLevelPQ));
            }
        }

        public int hdrCaptionsBrightnessLevelHLG
        {
            get { return _AXPlayer.CaptionBrightnessHLG; }
            set
            {
                if (hdrCaptionsBrightnessLevelHLG == value) { return; }
                _AXPlayer.CaptionBrightnessHLG = value;
                OnPropertyChanged(nameof(hdrCaptionsBrightnessLevelHLG));
            }
        }

        public bool hdrOverlayFilterLineRange
        {
            get { return _AXPlayer.FilterLineRangeGraph != 0; }
            set
            {
                if (hdrOverlayFilterLineRange == value) { return; }
                _AXPlayer.FilterLineRangeGraph = value ? 1 : 0;
                OnPropertyChanged(nameof(hdrOverlayFilterLineRange));
            }
        }

        /// <summary>
        /// The player stores this colour as a packed ARGB uint. Each read converts it back to a
        /// Color, so the equality check compares the round-tripped colour with the new one.
        /// </summary>
        public Color hdrOverlayColor
        {
            get { return _AXPlayer.HDROverlayColor.ARGBToColor(); }
            set
            {
                if (hdrOverlayColor == value) { return; }
                _AXPlayer.HDROverlayColor = value.ToARGBUint();
                OnPropertyChanged(nameof(hdrOverlayColor));
            }
        }

        /// <summary>
        /// Stored and compared in the same way as hdrOverlayColor, as a separate packed ARGB value.
        /// </summary>
        public Color hdrOverlayWarningColor
        {
            get { return _AXPlayer.HDROverlayWarningColor.ARGBToColor(); }
            set
            {
                if (hdrOverlayWarningColor == value) { return; }
                _AXPlayer.HDROverlayWarningColor = value.ToARGBUint();
                OnPropertyChanged(nameof(hdrOverlayWarningColor));
            }
        }

        /// <summary>
        /// This is an int percentage passed straight to the player. No range is enforced here.
        /// </summary>
        public int hdrSplitScreenPercent
        {
            get { return _AXPlayer.HDRSplitScreenPercent; }
            set
            {
                if (hdrSplitScreenPercent == value) { return; }
                _AXPlayer.HDRSplitScreenPercent = value;
                OnPropertyChanged(nameof(hdrSplitScreenPercent));
            }
        }
        /// <summary>
        /// The skip test is an exact double comparison, so a value that differs only by rounding is
        /// still written and notified.
        /// </summary>
        public double MaxFALL
        {
            get { return _AXPlayer.MaxFALL; }
            set
            {
                if (MaxFALL == value) { return; }
                _AXPlayer.MaxFALL = value;
                OnPropertyChanged(nameof(MaxFALL));
            }
        }
        public double MaxCLL
        {
            get { return _AXPlayer.MaxCLL; }
            set
            {
                if (MaxCLL == value) { return; }
                _AXPlayer.MaxCLL = value;
                OnPropertyChanged(nameof(MaxCLL));
            }
        }

        /// <summary>
        /// Passes the XML string to the player without parsing or checking it.
        /// </summary>
        public void SetHDREncodingParams(string xml)
        {
            _AXPlayer.SetHDREncodingParams(xml);
        }

        /// <summary>
        /// Sends MaxFALL, MaxCLL and the maximum and minimum luminance in one call, in that order.
        /// The MaxFALL and MaxCLL properties read from the player, but no PropertyChanged is raised
        /// for them here.
        /// </summary>
        public void SetHDROptionsForPQSetting(HDR_PQ_Setting pqSetting)
        {
            _AXPlayer.SetHDROptionMaxMins(pqSetting.maxFALL, pqSetting.maxCLL, pqSetting.luminanceMax, pqSetting.luminanceMin);
        }

        /// <summary>
        /// Custom uses the primaries the caller supplies; if none are supplied, the method returns
        /// without changing anything. Any other type takes its preset from
        /// HDR_PQ_Setting_ColorPrimariesDict and ignores any setting that was passed in.
        /// </summary>
        public void SetHDROptionsForPQColorPrimaries(HDR_PQ_Setting_ColorPrimaryType type,
                                                     HDR_PQ_Setting_ColorPrimaries? pqColorPrimariesSetting = null)
        {
            if (type == HDR_PQ_Setting_ColorPrimaryType.Custom)
            {
                if (pqColorPrimariesSetting is null)
                {
                    return;
                }
            }
            else
            {
                pqColorPrimariesSetting = HDR_PQ_Setting_ColorPrimariesDict[type];
            }

            var setting = pqColorPrimariesSetting;
            // The coordinates go to the player as x/y pairs, in this order: red, green, blue, then
            // white point.
            _AXPlayer.SetHDROptionColorPrimaries(setting.Red_X, setting.Red_Y,
                                                 setting.Green_X, setting.Green_Y,
                                                 setting.Blue_X, setting.Blue_Y,
                                                 setting.WhitePoint_X, setting.WhitePoint_Y);
        }

        /// <summary>
        /// This switch and the frame-sequence switch below are separate player values and are
        /// toggled independently.
        /// </summary>
        public bool enableXYZtoRGB
        {
            get { return _AXPlayer.EnableXYZtoRGB != 0; }
            set
            {
                if (enableXYZtoRGB == value) { return; }
                _AXPlayer.EnableXYZtoRGB = value ? 1 : 0;
                OnPropertyChanged(nameof(enableXYZtoRGB));
            }
        }
        public bool enableFrameSequenceXYZtoRGB
        {
            get { return _AXPlayer.EnableFrameSequenceXYZtoRGB != 0; }
            set
            {
                if (enableFrameSequenceXYZtoRGB == value) { return; }
                _AXPlayer.EnableFrameSequenceXYZtoRGB = value ? 1 : 0;
                OnPropertyChanged(nameof(enableFrameSequenceXYZtoRGB));
            }
        }
        /// <summary>
        /// This and rgbGamma are plain doubles written straight to the player. As with the other
        /// doubles, an exact comparison decides whether to notify.
        /// </summary>
        public double xyzGamma
        {
            get { return _AXPlayer.XyzGamma; }
            set
            {
                if (xyzGamma == value) { return; }
                _AXPlayer.XyzGamma = value;
                OnPropertyChanged(nameof(xyzGamma));
            }
        }
        public double rgbGamma
        {
            get { return _AXPlayer.RgbGamma; }
            set
            {
                if (rgbGamma == value) { return; }
                _AXPlayer.RgbGamma = value;
                OnPropertyChanged(nameof(rgbGamma));
            }
        }
        /// <summary>
        /// The player stores the stereoscopic display mode as an int, and this property casts it to
        /// and from StereoscopicDisplayMode.
        /// </summary>
        public StereoscopicDisplayMode stereoscopicDisplayMode
        {
            get { return (StereoscopicDisplayMode)_AXPlayer.StereoscopicDisplayMode; }
            set
            {
                if (stereoscopicDisplayMode == value) { return; }
                _AXPlayer.StereoscopicDisplayMode = (int)value;
                OnPropertyChanged(nameof(stereoscopicDisplayMode));
            }
        }

        /// <summary>
        /// The red, green and blue black offsets are three independent int values. Each is written
        /// on its own, and no range is enforced here.
        /// </summary>
        public int xyzRedBlackOffset
        {
            get { return _AXPlayer.XyzRedBlackOffset; }
            set
            {
                if (xyzRedBlackOffset == value) { return; }
                _AXPlayer.XyzRedBlackOffset = value;
                OnPropertyChanged(nameof(xyzRedBlackOffset));
            }
        }

        public int xyzGreenBlackOffset
        {
            get { return _AXPlayer.XyzGreenBlackOffset; }
            set
            {
                if (xyzGreenBlackOffset == value) { return; }
                _AXPlayer.XyzGreenBlackOffset = value;
                OnPropertyChanged(nameof(xyzGreenBlackOffset));
            }
        }
        public int xyzBlueBlackOffset
        {
            get { return _AXPlayer.XyzBlueBlackOffset; }
            set
            {
                if (xyzBlueBlackOffset == value) { return; }
                _AXPlayer.XyzBlueBlackOffset = value;
                OnPropertyChanged(nameof(xyzBlueBlackOffset));
            }
        }
        /// <summary>
        /// The red, green and blue gains are independent integer percentages, with no limits
        /// applied here.
        /// </summary>
        public int xyzRedGainPercent
        {
            get { return _AXPlayer.XyzRedGainPercent; }
            set
            {
                if (xyzRedGainPercent == value) { return; }
                _AXPlayer.XyzRedGainPercent = value;
                OnPropertyChanged(nameof(xyzRedGainPercent));
            }
        }
        public int xyzGreenGainPercent
        {
            get { return _AXPlayer.XyzGreenGainPercent; }
            set
            {
                if (xyzGreenGainPercent == value) { return; }
                _AXPlayer.XyzGreenGainPercent = value;
                OnPropertyChanged(nameof(xyzGreenGainPercent));
            }
        }
        public int xyzBlueGainPercent
        {
            get { return _AXPlayer.XyzBlueGainPercent; }
            set
            {
                if (xyzBlueGainPercent == value) { return; }
                _AXPlayer.XyzBlueGainPercent = value;
                OnPropertyChanged(nameof(xyzBlueGainPercent));
            }
        }
        /// <summary>
        /// The buffer count and the buffer time in seconds are separate player values, and setting
        /// one does not change the other.
        /// </summary>
        public int playBuffers
        {
            get { return _AXPlayer.PlayBuffers; }
            set
            {
                if (playBuffers == value) { return; }
                _AXPlayer.PlayBuffers = value;
                OnPropertyChanged(nameof(playBuffers));
            }
        }
        public double playBuffersTimeSeconds
        {
            get { return _AXPlayer.PlayBuffersTimeSeconds; }
            set
            {
                if (playBuffersTimeSeconds == value) { return; }
                _AXPlayer.PlayBuffersTimeSeconds = value;
                OnPropertyChanged(nameof(playBuffersTimeSeconds));
            }
        }

        /// <summary>
        /// Kept as an int rather than a bool. The player's raw value is passed through as it is.
        /// </summary>
        public int playAfterBufferFull
        {
            get { return _AXPlayer.PlayAfterBufferFull; }
            set
            {
                if (playAfterBufferFull == value) { return; }
                _AXPlayer.PlayAfterBufferFull = value;
                OnPropertyChanged(nameof(playAfterBufferFull));
            }
        }
        /// <summary>
        /// Like the codec-specific thread counts further down, this is written to the player with
        /// no limit applied here.
        /// </summary>
        public int decoderThreads
        {
            get { return _AXPlayer.DecoderThreads; }
            set
            {
                if (decoderThreads == value) { return; }
                _AXPlayer.DecoderThreads = value;
                OnPropertyChanged(nameof(decoderThreads));
            }
        }
        public int jogSensitivity
        {
            get { return _AXPlayer.JogSensitivity; }
            set
            {
                if (jogSensitivity == value) { return; }
                _AXPlayer.JogSensitivity = value;
                OnPropertyChanged(nameof(jogSensitivity));
            }
        }
        public int preCacheBufferSize
        {
            get { return _AXPlayer.PreCacheBufferSize; }
            set
            {
                if (preCacheBufferSize == value) { return; }
                _AXPlayer.PreCacheBufferSize = value;
                OnPropertyChanged(nameof(preCacheBufferSize));
            }
        }
        /// <summary>
        /// Sets a fixed number of strip passes. The automatic minimum, maximum and threshold values
        /// follow as separate properties.
        /// </summary>
        public int j2kDecoderStripPasses
        {
            get { return _AXPlayer.J2kDecoderStripPasses; }
            set
            {
                if (j2kDecoderStripPasses == value) { return; }
                _AXPlayer.J2kDecoderStripPasses = value;
                OnPropertyChanged(nameof(j2kDecoderStripPasses));
            }
        }
        /// <summary>
        /// Each maximum and minimum is written on its own. Nothing here keeps a minimum at or below
        /// its maximum.
        /// </summary>
        public int j2kAutoStripPassesMax
        {
            get { return _AXPlayer.J2kAutoStripPassesMax; }
            set
            {
                if (j2kAutoStripPassesMax == value) { return; }
                _AXPlayer.J2kAutoStripPassesMax = value;
                OnPropertyChanged(nameof(j2kAutoStripPassesMax));
            }
        }
        public int j2kAutoStripPassesMin
        {
            get { return _AXPlayer.J2kAutoStripPassesMin; }
            set
            {
                if (j2kAutoStripPassesMin == value) { return; }
                _AXPlayer.J2kAutoStripPassesMin = value;
                OnPropertyChanged(nameof(j2kAutoStripPassesMin));
            }
        }
        public int j2kAutoThresholdMax
        {
            get { return _AXPlayer.J2kAutoThresholdMax; }
            set
            {
                if (j2kAutoThresholdMax == value) { return; }
                _AXPlayer.J2kAutoThresholdMax = value;
                OnPropertyChanged(nameof(j2kAutoThresholdMax));
            }
        }
        public int j2kAutoThresholdMin
        {
            get { return _AXPlayer.J2kAutoThresholdMin; }
            set
            {
                if (j2kAutoThresholdMin == value) { return; }
                _AXPlayer.J2kAutoThresholdMin = value;
                OnPropertyChanged(nameof(j2kAutoThresholdMin));
            }
        }
        /// <summary>
        /// Each codec has its own thread count: ProRes, HEVC, frame sequence and JPEG 2000. Each
        /// one passes straight to the player.
        /// </summary>
        public int proResThreads
        {
            get { return _AXPlayer.ProResThreads; }
            set
            {
                if (proResThreads == value) { return; }
                _AXPlayer.ProResThreads = value;
                OnPropertyChanged(nameof(proResThreads));
            }
        }
        public int hevcThreads
        {
            get { return _AXPlayer.HevcThreads; }
            set
            {
                if (hevcThreads == value) { return; }
                _AXPlayer.HevcThreads = value;
                OnPropertyChanged(nameof(hevcThreads));
            }
        }
        public int frameSequenceThreads
        {
            get { return _AXPlayer.FrameSequenceThreads; }
            set
            {
                if (frameSequenceThreads == value) { return; }
                _AXPlayer.FrameSequenceThreads = value;
                OnPropertyChanged(nameof(frameSequenceThreads));
            }
        }
        /// <summary>
        /// The short name j2kThreads maps to the player's JPEG2000Threads property.
        /// </summary>
        public int j2kThreads
        {
            get { return _AXPlayer.JPEG2000Threads; }
            set
            {
                if (j2kThreads == value) { return; }
                _AXPlayer.JPEG2000Threads = value;
                OnPropertyChanged(nameof(j2kThreads));
            }
        }
        /// <summary>
        /// Like the other full-screen options, this only stores the switch on the player.
        /// </summary>
        public bool fullScreenUseAdapterDefaults
        {
            get { return _AXPlayer.FullScreenUseAdapterDefaults != 0; }
            set
            {
                if (fullScreenUseAdapterDefaults == value) { return; }
                _AXPlayer.FullScreenUseAdapterDefaults = value ? 1 : 0;
                OnPropertyChanged(nameof(fullScreenUseAdapterDefaults));
            }
        }
        /// <summary>
        /// The forced SD width and height are independent ints. Setting one does not adjust the
        /// other.
        /// </summary>
        public int fullScreenForceSDWidth
        {
            get { return _AXPlayer.FullScreenForceSDWidth; }
            set
            {
                if (fullScreenForceSDWidth == value) { return; }
                _AXPlayer.FullScreenForceSDWidth = value;
                OnPropertyChanged(nameof(fullScreenForceSDWidth));
            }
        }
        public int fullScreenForceSDHeight
        {
            get { return _AXPlayer.FullScreenForceSDHeight; }
            set
            {
                if (fullScreenForceSDHeight == value) { return; }
                _AXPlayer.FullScreenForceSDHeight = value;
                OnPropertyChanged(nameof(fullScreenForceSDHeight));
            }
        }
        public int fullScreenLowFrequencyLimit
        {
            get { return _AXPlayer.FullScreenLowFrequencyLimit; }
            set
            {
                if (fullScreenLowFrequencyLimit == value) { return; }
                _AXPlayer.FullScreenLowFrequencyLimit = value;
                OnPropertyChanged(nameof(fullScreenLowFrequencyLimit));
            }
        }
        public bool fullScreenForceProgressive
        {
            get { return _AXPlayer.FullScreenForceProgressive != 0; }
            set
            {
                if (fullScreenForceProgressive == value) { return; }
                _AXPlayer.FullScreenForceProgressive = value ? 1 : 0;
                OnPropertyChanged(nameof(fullScreenForceProgressive));
            }
        }

        /// <summary>
        /// The player stores this as an int, with 1 or 0 written for true or false.
        /// </summary>
        public bool lockVideoToDesktop
        {
            get { return _AXPlayer.LockVideoToDesktop != 0; }
            set
            {
                if (lockVideoToDesktop == value) { return; }
                _AXPlayer.LockVideoToDesktop = value ? 1 : 0;
                OnPropertyChanged(nameof(lockVideoToDesktop));
            }
        }

        /// <summary>
        /// This bool switches compressed audio on or off. The codec selection is kept separately in
        /// compressedAudioFlags.
        /// </summary>
        public bool enableCompressedAudio
        {
            get { return _AXPlayer.EnableCompressedAudio != 0; }
            set
            {
                if (enableCompressedAudio == value) { return; }
                _AXPlayer.EnableCompressedAudio = value ? 1 : 0;
                OnPropertyChanged(nameof(enableCompressedAudio));
            }
        }

        /// <summary>
        /// The player holds these flags as a uint, so the enum is cast to uint on write and cast
        /// back on read.
        /// </summary>
        public CompressedAudioCodec compressedAudioFlags
        {
            get { return (CompressedAudioCodec)_AXPlayer.CompressedAudioFlags; }
            set
            {
                if (compressedAudioFlags == value) { return; }
                _AXPlayer.CompressedAudioFlags = (uint)value;
                OnPropertyChanged(nameof(compressedAudioFlags));
            }
        }

        /// <summary>
        /// The player stores the dynamic range compression mode as an int, and this property casts
        /// it to and from the enum.
        /// </summary>
        public DolbyDigitalPlusDynamicRangeCompression dolbyDigitalPlusDynamicRangeCompression
        {
            get { return (DolbyDigitalPlusDynamicRangeCompression)_AXPlayer.DDPDrcMode; }
            set
            {
                if (dolbyDigitalPlusDynamicRangeCompression == value) { return; }
                _AXPlayer.DDPDrcMode = (int)value;
                OnPropertyChanged(nameof(dolbyDigitalPlusDynamicRangeCompression));
            }
        }

        /// <summary>
        /// Fetches a track's status as XML through a ref string, with 4096 passed as the buffer
        /// size. Empty output returns null. Any exception while parsing or deserializing also
        /// returns null, so a caller cannot tell missing data from bad data.
        /// </summary>
        public DolbyDigitalPlusEvolutionStatus? GetDDPEvolutionStatus(int trackID)
        {
            string? xmlStr = null;
            _AXPlayer.GetDDPEvolutionStatus(trackID, ref xmlStr, 4096);
            if (xmlStr.IsNullOrEmpty(true)) { return null; }

            try
            {
                var xd = XDocument.Parse(xmlStr);
                // Element("Root") returns the document's root only when that element is named
                // Root, and null otherwise.
                return AssetMetadataManager.DeserializeXElementToObject<DolbyDigitalPlusEvolutionStatus>(xd.Element("Root"));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Follows the same fetch, parse and deserialize steps as GetDDPEvolutionStatus, with the
        /// same 4096 size and the same null results.
        /// </summary>
        public DolbyDigitalPlusMetadata? GetDDPMetadata(int trackID)
        {
            string? xmlStr = null;
            _AXPlayer.GetDDPMetadata(trackID, ref xmlStr, 4096);
            if (xmlStr.IsNullOrEmpty(true)) { return null; }

            try
            {
                var xd = XDocument.Parse(xmlStr);
                return AssetMetadataManager.DeserializeXElementToObject<DolbyDigitalPlusMetadata>(xd.Element("Root"));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Follows the same pattern for Atmos metadata, with a 4096 size.
        /// </summary>
        public DolbyAtmosMetadata? GetDolbyAtmosMetadata(int trackID)
        {
            string? xmlStr = null;
            _AXPlayer.GetAtmosMetadata(trackID, ref xmlStr, 4096);
            if (xmlStr.IsNullOrEmpty(true)) { return null; }

            try
            {
                var xd = XDocument.Parse(xmlStr);
                return AssetMetadataManager.DeserializeXElementToObject<DolbyAtmosMetadata>(xd.Element("Root"));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the same pattern, but passes 1048576 as the size, a much larger limit than the 4096
        /// used by the smaller metadata calls.
        /// </summary>
        public DolbyAtmosMasterMetadata? GetDolbyAtmosMasterMetadata(int trackID)
        {
            string? xmlStr = null;
            _AXPlayer.GetAtmosMasterMetadata(trackID, ref xmlStr, 1048576);
            if (xmlStr.IsNullOrEmpty(true)) { return null; }

            try
            {
                var xd = XDocument.Parse(xmlStr);
                return AssetMetadataManager.DeserializeXElementToObject<DolbyAtmosMasterMetadata>(xd.Element("Root"));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Dolby E metadata is fetched with the same 1048576 size and deserialized from the same
        /// "Root" element.
        /// </summary>
        public DolbyEMetadata? GetDolbyEMetadata(int trackID)
        {
            string? xmlStr = null;
            _AXPlayer.GetDolbyEMetadata(trackID, ref xmlStr, 1048576);
            if (xmlStr.IsNullOrEmpty(true)) { return null; }

            try
            {
                var xd = XDocument.Parse(xmlStr);
                return AssetMetadataManager.DeserializeXElementToObject<DolbyEMetadata>(xd.Element("Root"));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The player stores the frame sequence rate mode as an int, and this property casts it to
        /// and from FrameRateMode.
        /// </summary>
        public FrameRateMode frameSequenceRateMode
        {
            get { return (FrameRateMode)_AXPlayer.FrameSequenceRateMode; }
            set
            {
                if (frameSequenceRateMode == value) { return; }
                _AXPlayer.FrameSequenceRateMode = (int)value;
                OnPropertyChanged(nameof(frameSequenceRateMode));
            }
        }

        /// <summary>
        /// The player stores the drop-frame switch as an int. Any nonzero value reads as true.
        /// </summary>
        public bool frameSequenceRateDropFrame
        {
            get { return _AXPlayer.FrameSequenceRateDropFrame != 0; }
            set
            {
                if (frameSequenceRateDropFrame == value) { return; }
                _AXPlayer.FrameSequenceRateDropFrame = value ? 1 : 0;
                OnPropertyChanged(nameof(frameSequenceRateDropFrame));
            }
        }

        /// <summary>
        /// The skip test is an exact double comparison on the default rate.
        /// </summary>
        public double frameSequenceRateDefault
        {
            get { return _AXPlayer.FrameSequenceRateDefault; }
            set
            {
                if (frameSequenceRateDefault == value) { return; }
                _AXPlayer.FrameSequenceRateDefault = value;
                OnPropertyChanged(nameof(frameSequenceRateDefault));
            }
        }
    }
}
