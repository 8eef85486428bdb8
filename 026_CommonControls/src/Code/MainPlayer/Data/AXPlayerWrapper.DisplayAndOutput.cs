/*
 * Exposes the video player control's display, output-card, overlay, volume, file-info and HDR
 * stream settings as change-notifying properties on the partial wrapper class. Most properties
 * read straight from _AXPlayer and write back only when the value differs, then raise
 * PropertyChanged for themselves and for any property derived from the same player value. The
 * display mode is one packed word: size in bits 0-7, zoom in bits 8-15, plus a full-screen bit,
 * all read and written through direct3dDisplayMode. Overlay flags form another packed int in which
 * OverlaySetValue keeps the position-display flags mutually exclusive, and every overlay change
 * passes through the direct3dOverlay setter. The volume helpers work together through volumeMute,
 * which remembers the level to restore after a mute.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using IXVELIO.Object;
using IXVELIO.Util;
using AxIrisVideoPlayerLib;
using System.ComponentModel;
using CommonClass.Applications;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Diagnostics;

using IXVELIO.DataTypeHandle;
using Newtonsoft.Json;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using System.Runtime.Remoting.Lifetime;
using System.Globalization;
using System.Collections;
using IXVELIO.ProgramPattern;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerWrapper : ObjectWithApplyDefaultValue, INotifyPropertyChanged
    {
        #region Timecode Tracks

        private TimecodeTracksInfo _currentTimecodeTracksInfo;
        public TimecodeTracksInfo currentTimecodeTracksInfo
        {
            get { return _currentTimecodeTracksInfo; }
            set
            {
                if (Equals(_currentTimecodeTracksInfo, value))
                {
                    return;
                }

                _currentTimecodeTracksInfo = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The setter notifies only when the value differs under Equals, so assigning a fresh
        /// object (for example a new object()) is what raises PropertyChanged for this name, while
        /// reassigning an equal one notifies nobody.
        /// </summary>
        private object _currentTimecodeTracksInfoHasChanged;
        public object currentTimecodeTracksInfoHasChanged
        {
            get { return _currentTimecodeTracksInfoHasChanged; }
            set
            {
                if (Equals(_currentTimecodeTracksInfoHasChanged, value))
                {
                    return;
                }

                _currentTimecodeTracksInfoHasChanged = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Audio Tracks

        private AudioTracksInfo _currentAudioTracksInfo;
        public AudioTracksInfo currentAudioTracksInfo
        {
            get { return _currentAudioTracksInfo; }
            set
            {
                if (Equals(_currentAudioTracksInfo, value))
                {
                    return;
                }

                _currentAudioTracksInfo = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Works the same way as the timecode change field: only a value unequal to the stored one
        /// raises PropertyChanged.
        /// </summary>
        private object _currentAudioTracksInfoHasChanged;
        public object currentAudioTracksInfoHasChanged
        {
            get { return _currentAudioTracksInfoHasChanged; }
            set
            {
                if (Equals(_currentAudioTracksInfoHasChanged, value))
                {
                    return;
                }

                _currentAudioTracksInfoHasChanged = value;
                OnPropertyChanged();
            }
        }

        #endregion



        #region Audio Channels
        private AudioChannelsInfo _currentAudioChannelsInfo;
        public AudioChannelsInfo currentAudioChannelsInfo
        {
            get { return _currentAudioChannelsInfo; }
            set
            {
                if (Equals(_currentAudioChannelsInfo, value))
                {
                    return;
                }

                _currentAudioChannelsInfo = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region HDR Setting
        private AssetMetadata _assetMetadata;
        public AssetMetadata assetMetadata
        {
            get { return this._assetMetadata; }
            set
            {
                if (Equals(this._assetMetadata, value))
                {
                    return;
                }
                this._assetMetadata = value;
                // Also raises PropertyChanged for "dialnorm", so bindings to that name refresh
                // whenever a different metadata object is assigned.
                OnPropertyChanged("dialnorm");
                OnPropertyChanged();
            }
        }
        #endregion

        #region For InterLaced

        public bool isHigherThanHDFiles
        {
            // Either dimension over its limit is enough: 2048x1080 gives false, while 2049x1080 or
            // 1920x1200 gives true.
            get { return FrameWidth > 2048 || FrameHeight > 1080; }
        }

        #endregion

        #region For Q&C Files


        /// <summary>
        /// The packed word lives only in the player and this wrapper keeps no copy, so every read
        /// of displaySize, displaySizeZoom or isFullScreen queries the player again.
        /// </summary>
        public uint direct3dDisplayMode
        {
            get
            {

                return this._AXPlayer.Direct3dDisplayMode;
            }
            set
            {
                if (this.direct3dDisplayMode == value)
                {
                    return;
                }

                this._AXPlayer.Direct3dDisplayMode = value;
                // Every write changes the source of displaySize, displaySizeZoom and isFullScreen,
                // so their notifications are raised here as well as by their own setters.
                OnPropertyChanged(nameof(this.displaySize));
                OnPropertyChanged(nameof(this.displaySizeZoom));
                OnPropertyChanged(nameof(this.isFullScreen));
                OnPropertyChanged();
            }
        }
        public DisplaySize displaySize
        {
            // Reading this property can write to the player: a word of exactly 1 is reset to 0
            // above, which runs the direct3dDisplayMode setter and its notifications.
            get
            {
                // Bit 0-7
                uint mode = direct3dDisplayMode;

                // convert invalid mode back to original
                if (mode == 1) { mode = 0; direct3dDisplayMode = 0; }
                // Keeps the low byte only; for example a word of 0x0203 yields size 0x03, while
                // 0x0200 is left for displaySizeZoom.
                mode = mode & 255;
                return (DisplaySize)mode;

            }
            set
            {
                if (displaySize == value) { return; }

                // FILE_HEADER is written alone, so the whole word becomes that value and every bit
                // from 8 upward, zoom included, is zeroed.
                if (value == DisplaySize.FILE_HEADER)
                {
                    // clear all zoom options
                    direct3dDisplayMode = (uint)value;
                }
                else
                {
                    // Other sizes keep the current zoom, except when leaving FILE_HEADER, where
                    // zoom restarts at P100. The new word is built only from size and zoom.
                    DisplaySizeZoom zoom = displaySizeZoom;
                    if (displaySize == DisplaySize.FILE_HEADER) { zoom = DisplaySizeZoom.P100; };
                    direct3dDisplayMode = (uint)value | (uint)zoom;
                }

                OnPropertyChanged();
            }
        }
        public DisplaySizeZoom displaySizeZoom
        {
            get
            {
                // 65280 is 0xFF00, so zoom stays in bits 8-15 without shifting; a word of 0x0203
                // gives the zoom value 0x0200, and the enum is compared in that shifted form.
                uint aspect = direct3dDisplayMode & 65280u;
                return (DisplaySizeZoom)aspect;
            }

            set
            {
                if (displaySizeZoom == value) { return; }

                // The new zoom is ORed with the current size into a fresh word, so only bits 0-15
                // are carried into the write.
                uint mode = (uint)value;
                DisplaySize size = this.displaySize;
                if (size == DisplaySize.FILE_HEADER) { size = DisplaySize.FILE_HEADER; }

                mode |= (uint)size;
                direct3dDisplayMode = mode;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A width of -1 together with a height of -1 means no scaling (see IsNoScaling), so both
        /// setters also notify IsNoScaling.
        /// </summary>
        public int ScaledWidth
        {
            get { return _AXPlayer.ScaledWidth; }
            set
            {
                if (ScaledWidth == value) { return; }

                _AXPlayer.ScaledWidth = value;

                OnPropertyChanged(nameof(IsNoScaling));
                OnPropertyChanged();
            }
        }


        public int ScaledHeight
        {
            get { return _AXPlayer.ScaledHeight; }
            set
            {
                if (ScaledHeight == value) { return; }

                _AXPlayer.ScaledHeight = value;
                OnPropertyChanged(nameof(IsNoScaling));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The player stores an int: any value above 0 reads as true, and writes send 1 or 0.
        /// </summary>
        public bool ScaledMaintainAspect
        {
            get { return (_AXPlayer.ScaledMaintainAspect > 0); }
            set
            {
                if (ScaledMaintainAspect == value) { return; }

                _AXPlayer.ScaledMaintainAspect = (value == true) ? 1 : 0;

                OnPropertyChanged();
            }
        }


        public double DisplayAspectRatio
        {
            get { return _AXPlayer.DisplayAspect; }
        }

        public int UnScaledWidth
        {
            get { return _AXPlayer.UnScaledWidth; }
        }

        public int UnScaledHeight
        {
            get { return _AXPlayer.UnScaledHeight; }
        }

        public int FrameWidth
        {
            get { return _AXPlayer.FrameWidth; }
        }

        public int FrameHeight
        {
            get { return _AXPlayer.FrameHeight; }
        }


        /// <summary>
        /// Both sides must be -1; a width of -1 with a real height still counts as scaled.
        /// </summary>
        public bool IsNoScaling { get { return ScaledWidth == -1 && ScaledHeight == -1; } }

        public bool isFullScreen
        {
            get { return Bitwise.isBitEnable(fullScreenBit, direct3dDisplayMode); }
            set
            {
                if (isFullScreen == value) { return; }
                // Changes only the full-screen bit and leaves size and zoom as they are; the
                // displaySize and displaySizeZoom setters build their word from size and zoom
                // alone, so this bit survives them only if it lies within bits 0-15.
                direct3dDisplayMode = (value) ? Bitwise.setBitEnable(fullScreenBit, direct3dDisplayMode) : Bitwise.setBitDisable(fullScreenBit, direct3dDisplayMode);
                OnPropertyChanged();
            }
        }


        public string sdiGraphicsAdapter
        {
            get { return this._AXPlayer.SDIActiveGraphicsAdapter; }
        }
        /// <summary>
        /// There is no equality check, so every assignment reaches the player and raises
        /// PropertyChanged. The getter returns the cached _fullScreenAdapter rather than reading
        /// the player, so it reflects only values set through this property.
        /// </summary>
        public int fullScreenAdapter
        {
            get { return this._fullScreenAdapter; }
            set
            {
                this._AXPlayer.FullScreenAdapter = value;
                this._fullScreenAdapter = value;
                base.OnPropertyChanged(); ;
            }
        }

        public int graphicsAdaptersCount
        {
            get { return _AXPlayer.GraphicsAdapters; }
        }

        public ScreenAdapters screenAdapters
        {
            get { return _screenAdapters; }
            set
            {
                if (Equals(_screenAdapters, value))
                {
                    return;
                }

                _screenAdapters = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Re-enumerates with the player's current adapter count. screenAdapters must be assigned
        /// first, or this call throws NullReferenceException.
        /// </summary>
        public void RefreshScreenAdapters()
        {
            screenAdapters.RefreshAdapters(graphicsAdaptersCount);
        }

        #endregion

        #region For SDI Card

        public bool IsSDICardExist
        {
            // Derived from the card type the player reports. It is separate from
            // IsSDIcardAttached, which reads SDIActive.
            get { return sdiCardType != SDICardType.NONE; }
        }

        public SDICardType sdiCardType
        {
            get { return (SDICardType)_AXPlayer.SdiCardType; }
        }

        /// <summary>
        /// The card flags below share one pattern: the player stores ints, any value above 0 reads
        /// as true, and writes send 1 or 0 after an equality check skips unchanged values.
        /// </summary>
        public bool enableBluefish
        {
            get { return (_AXPlayer.EnableBluefish > 0); }
            set
            {
                if (enableBluefish == value)
                {
                    return;
                }

                _AXPlayer.EnableBluefish = (value == true) ? 1 : 0;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Round-trips through an int cast, so the enum's numeric values must match the codes the
        /// player uses.
        /// </summary>
        public DefaultColourRangeForGraticulesAndTools defaultColourRange
        {
            get
            {
                return (DefaultColourRangeForGraticulesAndTools)_AXPlayer.DefaultColorRange;
            }
            set
            {
                if (defaultColourRange == value) { return; }
                _AXPlayer.DefaultColorRange = (int)value;
                OnPropertyChanged();
            }

        }

        public bool IsSDIcardAttached
        {
            get { return _AXPlayer.SDIActive > 0; }
        }

        public int bluefishCardID
        {
            get { return _AXPlayer.BluefishCardID; }
            set
            {
                if (bluefishCardID == value)
                {
                    return;
                }

                _AXPlayer.BluefishCardID = value;
                OnPropertyChanged();
            }
        }

        public int bluefishCardChannel
        {
            get { return _AXPlayer.BluefishCardChannel; }
            set
            {
                if (bluefishCardChannel == value)
                {
                    return;
                }

                _AXPlayer.BluefishCardChannel = value;
                OnPropertyChanged();
            }
        }

        public bool bluefishForceDualCards
        {
            get { return (_AXPlayer.BluefishForceDualCards > 0); }
            set
            {
                if (bluefishForceDualCards == value)
                {
                    return;
                }

                _AXPlayer.BluefishForceDualCards = (value == true) ? 1 : 0;
                OnPropertyChanged();
            }
        }

        public bool bluefishCGIRange
        {
            get { return (_AXPlayer.BluefishCGIRange > 0); }
            set
            {
                if (bluefishCGIRange == value)
                {
                    return;
                }

                _AXPlayer.BluefishCGIRange = (value == true) ? 1 : 0;
                OnPropertyChanged();
            }
        }

        public bool bluefishAllowVANC
        {
            get { return (_AXPlayer.BluefishAllowVANC > 0); }
            set
            {
                if (bluefishAllowVANC == value)
                {
                    return;
                }

                _AXPlayer.BluefishAllowVANC = (value == true) ? 1 : 0;
                OnPropertyChanged();
            }
        }

        public bool SDIDigitalSDVanc
        {
            get { return (_AXPlayer.SDIDigitalSDVanc > 0); }
            set
            {
                if (SDIDigitalSDVanc == value) { return; }
                _AXPlayer.SDIDigitalSDVanc = (value == true) ? 1 : 0;
                OnPropertyChanged();
            }
        }
        public bool bluefishForcePSF
        {
            get { return (_AXPlayer.BluefishForcePSF > 0); }
            set
            {
                if (bluefishForcePSF == value)
                {
                    return;
                }

                _AXPlayer.BluefishForcePSF = (value == true) ? 1 : 0;
                OnPropertyChanged();
            }
        }

        public bool bluefishDualLink
        {
            get { return (_AXPlayer.BluefishDualLink > 0); }
            set
            {
                if (bluefishDualLink == value)
                {
                    return;
                }

                _AXPlayer.BluefishDualLink = (value == true) ? 1 : 0;
                OnPropertyChanged();
            }
        }

        public bool bluefish3GLevelB
        {
            get { return (_AXPlayer.Bluefish3GLevelB > 0); }
            set
            {
                if (bluefish3GLevelB == value)
                {
                    return;
                }

                _AXPlayer.Bluefish3GLevelB = (value == true) ? 1 : 0;
                OnPropertyChanged();
            }
        }

        public bool SdiTsi
        {
            get { return (_AXPlayer.SdiTsi > 0); }
            set
            {
                if (SdiTsi == value) { return; }

                _AXPlayer.SdiTsi = (value == true) ? 1 : 0;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Casts the player int both ways, so this enum's values must match the player's codes.
        /// </summary>
        public ColorSpaceAndDepth bluefishManualColorAndDepth
        {
            get { return (ColorSpaceAndDepth)_AXPlayer.BluefishManualColorAndDepth; }
            set
            {
                if (bluefishManualColorAndDepth == value) { return; }
                _AXPlayer.BluefishManualColorAndDepth = (int)value;
                OnPropertyChanged();
            }
        }

        public bool bluefishAutoColorAndDepth
        {
            get { return (_AXPlayer.BluefishAutoColorAndDepth > 0); }
            set
            {
                if (bluefishAutoColorAndDepth == value) { return; }
                _AXPlayer.BluefishAutoColorAndDepth = (value == true) ? 1 : 0;
                OnPropertyChanged();
            }
        }
        public GenlockSource SDIGenlockSource
        {
            get
            {
                return (GenlockSource)_AXPlayer.SDIGenlockSource;
            }
            set
            {
                if (SDIGenlockSource == value) { return; }
                _AXPlayer.SDIGenlockSource = (int)value;
                OnPropertyChanged();
            }
        }

        public int SDIGenlockVPhase
        {
            get { return _AXPlayer.SDIGenlockVPhase; }
            set
            {
                if (SDIGenlockVPhase == value) { return; }

                _AXPlayer.SDIGenlockVPhase = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// A double compared with ==, so any difference, however small, causes a write and a
        /// notification.
        /// </summary>
        public double SDIGenlockHPhase
        {
            get { return _AXPlayer.SDIGenlockHPhase; }
            set
            {
                if (SDIGenlockHPhase == value) { return; }

                _AXPlayer.SDIGenlockHPhase = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Read-only and not cached; each read queries the player.
        /// </summary>
        public GenlockStatus genlockStatus
        {
            get { return (GenlockStatus)_AXPlayer.GenlockStatus; }
        }



        /// <summary>
        /// Strips the licence-gated bits from the current overlay word and writes it back. The
        /// write happens even when nothing changed, because the direct3dOverlay setter has no
        /// equality check.
        /// </summary>
        private void refreshDirect3dOverlayUnderLicense()
        {
            direct3dOverlay = getDirect3dOverlayUnderLicense(direct3dOverlay);
        }
        public int getDirect3dOverlayUnderLicense(int value)
        {
            // Without the multi-viewer licence feature, the HDR line-range and histogram bits are
            // cleared; all other bits pass through unchanged.
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.MultiViewerLicense) == false)
            {
                value = OverlaySetValue(value, OverlayFlag.HDRLineRange, false);
                value = OverlaySetValue(value, OverlayFlag.HDRHistogram, false);
            }

            return value;
        }
        /// <summary>
        /// Returns its input unchanged, so updateDirect3dOverlayBasedOnProduct just rewrites the
        /// same value and re-raises the overlay notifications.
        /// </summary>
        public int getDirect3dOverlayBasedOnProduct(int value)
        {
            return value;
        }

        public void updateDirect3dOverlayBasedOnProduct()
        {
            direct3dOverlay = getDirect3dOverlayBasedOnProduct(direct3dOverlay);
        }

        /// <summary>
        /// There is no equality check: each assignment reaches the player and notifies every name
        /// derived from the overlay word. The property is virtual, so derived classes can change
        /// this path.
        /// </summary>
        public virtual int direct3dOverlay
        {
            get
            {
                return _AXPlayer.Direct3dOverlay;
            }
            set
            {
                _AXPlayer.Direct3dOverlay = value;
                OnPropertyChanged("overlayFlag");
                OnPropertyChanged("isOverlayPositionEnabled");
                OnPropertyChanged("isOverlaySubtitleEnabled");
                OnPropertyChanged("positionDisplayMode");
                OnPropertyChanged(nameof(showLineRangeMarkers));
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Casts the whole int, so several set bits appear as a combined flags value.
        /// </summary>
        public OverlayFlag overlayFlag { get { return (OverlayFlag)direct3dOverlay; } }

        public bool isOverlayPositionEnabled
        {
            // True when any key of OVERLAY_POSITION_DISPLAY_MAPPING has its bit set in the current
            // overlay word.
            get { return OVERLAY_POSITION_DISPLAY_MAPPING.Any((p) => OverlayIsEnable(p.Key)); }
        }

        public bool isOverlaySubtitleEnabled
        {
            get { return OverlayIsEnable(OverlayFlag.Subtitles); }
            set
            {
                if (isOverlaySubtitleEnabled == value)
                {
                    return;
                }

                OverlaySet(OverlayFlag.Subtitles, value);
                OnPropertyChanged();
            }
        }

        public void OverlaySetDisable(OverlayFlag flag)
        {
            OverlaySet(flag, false);
        }
        /// <summary>
        /// Reads, modifies and writes the overlay word once per call, so each call raises a full
        /// set of overlay notifications.
        /// </summary>
        public void OverlaySet(OverlayFlag flag, bool enable = true)
        {
            direct3dOverlay = OverlaySetValue(direct3dOverlay, flag, enable);
        }

        /// <summary>
        /// Applies every entry to a local copy and writes once, so observers see a single set of
        /// notifications. If one call enables several position flags, the one processed last stays
        /// set, because each clears the others.
        /// </summary>
        public void OverlaySet(Dictionary<OverlayFlag, bool> flags)
        {
            int value = direct3dOverlay;
            foreach (var flag in flags)
            {
                value = OverlaySetValue(value, flag.Key, flag.Value);
            }
            direct3dOverlay = value;
        }


        /// <summary>
        /// Touching any position-display flag first clears all of them, then sets or clears the
        /// requested bit. For example, with position flag A set, enabling B leaves only B, and
        /// disabling A clears every position flag, B included. Other flags change only their own
        /// bit.
        /// </summary>
        public int OverlaySetValue(int currentFlagValue, OverlayFlag flag, bool enable = true)
        {
            int value = currentFlagValue;
            if (OVERLAY_POSITION_DISPLAY_MAPPING.ContainsKey(flag))
            {
                foreach (var p in OVERLAY_POSITION_DISPLAY_MAPPING)
                {
                    value = Bitwise.setBitDisable(p.Key, value);
                }
            }
            if (enable)
            {
                value = Bitwise.setBitEnable(flag, value);
            }
            else
            {
                value = Bitwise.setBitDisable(flag, value);
            }
            return value;
        }

        /// <summary>
        /// Tests a word supplied by the caller, so a value built with OverlaySetValue can be
        /// checked before it is written.
        /// </summary>
        public bool OverlayIsEnable(OverlayFlag flag, int flags)
        {
            return Bitwise.isBitEnable(flags, flag);
        }
        public bool OverlayIsEnable(OverlayFlag flag)
        {
            return OverlayIsEnable(flag, direct3dOverlay);
        }
        /// <summary>
        /// Flips one bit from its current state. For a position flag, turning it on also clears the
        /// other position flags.
        /// </summary>
        public void OverlayToggle(OverlayFlag flag)
        {
            if (OverlayIsEnable(flag) == false)
            {
                OverlaySet(flag);
            }
            else
            {
                OverlaySetDisable(flag);
            }
        }
        public void OverlayPositionToggle()
        {
            if (isOverlayPositionEnabled == false)
            {
                // Enables the flag mapped to the current positionDisplayMode. If no key maps to
                // it, FirstOrDefault yields default(OverlayFlag), and that value is passed on.
                OverlaySet(OVERLAY_POSITION_DISPLAY_MAPPING.FirstOrDefault((p) => p.Value == positionDisplayMode).Key);
            }
            else
            {
                // The first disable already clears every position flag through OverlaySetValue.
                // The remaining iterations rewrite the same word, and each one raises the
                // notifications again.
                foreach (var p in OVERLAY_POSITION_DISPLAY_MAPPING)
                {
                    OverlaySetDisable(p.Key);
                }
            }
        }

        /// <summary>
        /// Same int-backed pattern: above 0 reads as true, and writes send 1 or 0.
        /// </summary>
        public bool SDIOverlayEnabled
        {
            get { return (_AXPlayer.EnableSDIOverlay > 0); }
            set
            {
                if (SDIOverlayEnabled == value)
                {
                    return;
                }

                _AXPlayer.EnableSDIOverlay = (value == true) ? 1 : 0;
                OnPropertyChanged();
            }
        }
        public bool SDI_HDR_Enabled
        {
            get { return (_AXPlayer.EnableSDIHDR > 0); }
            set
            {
                if (SDI_HDR_Enabled == value)
                {
                    return;
                }

                _AXPlayer.EnableSDIHDR = (value == true) ? 1 : 0;
                OnPropertyChanged();
            }
        }


        #endregion

        #region File Info



        public long totalFrames
        {
            get { return _AXPlayer.TotalFrames; }
        }

        public double FrameRate
        {
            get { return _AXPlayer.FrameRate; }
        }

        public double TotalTime
        {
            // Seconds are frames divided by frames per second, so 250 frames at 25.0 gives 10.0.
            // If reading either player property throws, 0.0 is returned.
            get { try { return _AXPlayer.TotalFrames / _AXPlayer.FrameRate; } catch (Exception) { return 0.0; } }
        }


        public bool isDropFrame
        {
            get { return (_AXPlayer.DropFrame > 0); }
        }

        /// <summary>
        /// A separate player flag from DropFrame; the two are read independently and can differ.
        /// </summary>
        public bool isCTCDropFrame
        {
            get { return (_AXPlayer.DropFrameCTC > 0); }
        }


        #endregion

        #region Audio Volume

        public int volume
        {
            // Never reports a level below VOLUME_MIN, so the setter's equality check compares
            // against this clamped reading.
            get { return Math.Max((int)VOLUME_MIN, _AXPlayer.Volume); }
            set
            {
                if (volume == value) { return; }

                int val = value;
                // Any value at or below VOLUME_MIN is sent to the player as -10000. isMute is also
                // notified, because muting is judged from this level.
                if (value <= VOLUME_MIN)
                {
                    val = -10000;
                }

                _AXPlayer.Volume = val;
                OnPropertyChanged(nameof(isMute));
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The level that VolumeMute or VolumeDecrease saved for restoring; null when nothing is
        /// saved.
        /// </summary>
        private double? _volumeMute;
        public double? volumeMute
        {
            get { return this._volumeMute; }
            set
            {
                if (this._volumeMute == value) { return; }
                this._volumeMute = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Muted means the level is at or below VOLUME_MIN; no separate mute flag is kept.
        /// </summary>
        public bool isMute { get { return volume <= VOLUME_MIN; } }

        /// <summary>
        /// Unmutes first, so a muted player resumes from the saved level before stepping up. The
        /// result is capped at 0: with a VOLUME_STEP of, say, 500, a level of -300 becomes 0, not
        /// 200.
        /// </summary>
        public void VolumeIncrease()
        {
            VolumeUnMute();
            double step = volume + VOLUME_STEP;
            if (step >= 0) { step = 0; }
            volume = (int)step;
        }

        /// <summary>
        /// Floors at VOLUME_MIN. Reaching the floor saves VOLUME_MIN into volumeMute, which makes a
        /// later VolumeUnMute return early, so silence reached by stepping down is left only
        /// through VolumeIncrease or by setting volume directly.
        /// </summary>
        public void VolumeDecrease()
        {
            VolumeUnMute();
            double step = volume - VOLUME_STEP;
            if (step < VOLUME_MIN) { step = VOLUME_MIN; }
            this.volume = (int)step;
            if (isMute) { volumeMute = this.volume; }
        }
        /// <summary>
        /// Restores only when muted and a saved level above VOLUME_MIN exists. A null volumeMute
        /// fails the lifted &lt;= comparison and is then skipped by the null check, leaving the
        /// player muted. A successful restore clears the saved level.
        /// </summary>
        public void VolumeUnMute()
        {
            if (isMute == false) { return; }
            if (volumeMute <= VOLUME_MIN) { return; }
            if (volumeMute != null)
            {
                this.volume = (int)volumeMute;
                volumeMute = null;
            }
        }

        /// <summary>
        /// Does nothing when already muted, so the saved level is never overwritten with the muted
        /// one. Otherwise it saves the current level before dropping to VOLUME_MIN.
        /// </summary>
        public void VolumeMute()
        {
            if (isMute) { return; }
            volumeMute = volume;
            volume = (int)VOLUME_MIN;
        }

        public void VolumeMuteToggle()
        {
            if (isMute)
            {
                VolumeUnMute();
            }
            else
            {
                VolumeMute();
            }
        }
        public void SetImageOverlay(CustomImageOverlay overlay)
        {
            // A null overlay changes nothing. A disabled overlay clears the player's bitmap by
            // passing a null path and zero geometry.
            if (overlay is null) { return; }
            if (!overlay.IsEnabled)
            {
                _AXPlayer.SetOverlayBitmap(null, 0, 0, 0, 0, 0);
            }
            else
            {
                var _finalWidthPercent = overlay.WidthPercent;
                var _finalHeightPercent = overlay.HeightPercent;
                // -1 is passed for each side the dimension mode leaves to the image: both sides
                // for actual size, the height when aspect comes from the width, and the width when
                // it comes from the height. Other modes send both percentages as set.
                if (overlay.Dimension == CustomImageOverlay.DimensionMode.ActualImageDimension)
                {
                    _finalWidthPercent = -1;
                    _finalHeightPercent = -1;
                }
                else if (overlay.Dimension == CustomImageOverlay.DimensionMode.KeepAspectFromWidth)
                {
                    _finalHeightPercent = -1;
                }
                else if (overlay.Dimension == CustomImageOverlay.DimensionMode.KeepAspectFromHeight)
                {
                    _finalWidthPercent = -1;
                }

                // Stays null for any source type other than the two handled, and also when the
                // content is empty or the write fails; the player is then called with no image
                // path.
                string _finalFilePath = null;
                if (overlay.FileSourceType == CustomImageOverlay.ImageFileSourceType.FilePath)
                {
                    _finalFilePath = overlay.FilePath;
                }
                else if (overlay.FileSourceType == CustomImageOverlay.ImageFileSourceType.FileContent)
                {
                    try
                    {
                        // Content goes to a single fixed file, overlay.png, under the app temp
                        // directory, and is overwritten on each call. Empty or null content
                        // deletes the previous file instead.
                        var _directoryPath = Path.Combine(Config.Paths.AppTempDirectory, "CustomImageOverlay");
                        Directory.CreateDirectory(_directoryPath);
                        var _tempPath = Path.Combine(_directoryPath, "overlay.png");
                        if (overlay.FileContent == null || overlay.FileContent.Length == 0)
                        {
                            if (File.Exists(_tempPath)) { File.Delete(_tempPath); }
                        }
                        else
                        {
                            File.WriteAllBytes(_tempPath, overlay.FileContent);
                            _finalFilePath = _tempPath;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures are logged, not rethrown, and the player call below still runs
                        // with a null path.
                        Singleton<Log>.Instance.AddErrorAndWriteToFile($"Failed to create temp file for custom image overlay. {ex.Message}");
                    }
                }

                _AXPlayer.SetOverlayBitmap(_finalFilePath, overlay.LeftPercent, overlay.TopPercent, _finalWidthPercent, _finalHeightPercent, overlay.OpacityPercent);
            }
        }


        #endregion

        #region File Properties Info

        /// <summary>
        /// The raw string from the player, unparsed.
        /// </summary>
        public string filePropertyList
        {
            get { return _AXPlayer.FilePropertyList; }
        }

        public bool isInterlaced
        {
            get { return (_AXPlayer.Interlaced > 0); }
        }

        public long videoBitRate
        {
            get { return _AXPlayer.VideoBitRate; }
        }

        public long audioBitRate
        {
            get { return _AXPlayer.AudioBitRate; }
        }

        public string PlayingVideoFile
        {
            get { return _AXPlayer.PlayingVideoFile; }
        }


        #endregion

        #region Streams

        public bool dolbyVisionStreamEnableDecoding
        {
            // Tests for nonzero rather than above 0, so a negative player value counts as enabled,
            // unlike the other int-backed flags here.
            get { return !(_AXPlayer.DolbyVisionStreamEnableDecoding == 0); }
            set
            {
                if (dolbyVisionStreamEnableDecoding == value) { return; }
                _AXPlayer.DolbyVisionStreamEnableDecoding = (value == true) ? 1 : 0;
                OnPropertyChanged();
            }
        }

        public int ResetDolbyVisionParams()
        {
            // Returns the player's int result unchanged.
            return _AXPlayer.ResetDolbyVisionParams();
        }

        public List<double> AddDolbyVisionParams(long frameIndex, long duration, double imageChar0, double imageChar1, double imageChar2, IEnumerable<DolbyVision_TargetDisplay_Frame_Trim> listOfParams)
        {
            // Each target display becomes 19 comma-separated numbers, and the displays are joined
            // with ';'. The numbers use the invariant culture's number format.
            string listOfParamsString = listOfParams.Select((p) => p.MinimumBrightness.ToString(CultureInfo.InvariantCulture) + "," + p.PeakBrightness.ToString(CultureInfo.InvariantCulture) + "," +
            p.RedX.ToString(CultureInfo.InvariantCulture) + "," + p.RedY.ToString(CultureInfo.InvariantCulture) + "," + p.GreenX.ToString(CultureInfo.InvariantCulture) + "," + p.GreenY.ToString(CultureInfo.InvariantCulture) + "," + p.BlueX.ToString(CultureInfo.InvariantCulture) + "," +
            p.BlueY.ToString(CultureInfo.InvariantCulture) + "," + p.WhitePointX.ToString(CultureInfo.InvariantCulture) + "," + p.WhitePointY.ToString(CultureInfo.InvariantCulture) + "," + p.trim0.ToString(CultureInfo.InvariantCulture) + "," + p.trim1.ToString(CultureInfo.InvariantCulture) + "," +
            p.trim2.ToString(CultureInfo.InvariantCulture) + "," + p.trim3.ToString(CultureInfo.InvariantCulture) + "," + p.trim4.ToString(CultureInfo.InvariantCulture) + "," + p.trim5.ToString(CultureInfo.InvariantCulture) + "," + p.trim6.ToString(CultureInfo.InvariantCulture) + "," +
            p.trim7.ToString(CultureInfo.InvariantCulture) + "," + p.trim8.ToString(CultureInfo.InvariantCulture)).sJoin(";");
            // Filled by the player through ref. It must come back non-null, because Split is
            // called on it.
            string trimsFromProcessed = null;
            _AXPlayer.AddDolbyVisionParamsString(frameIndex, duration, imageChar0, imageChar1, imageChar2, listOfParamsString, ref trimsFromProcessed, AUDIO_INPUT_CHANNEL_MAX);
            return trimsFromProcessed.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select((t) => Convert.ToDouble(t, CultureInfo.InvariantCulture)).ToList();
        }


        public string AddDolbyVisionParamsNew(long frameIndex, long duration, string json)
        {
            string trimsFromProcessed = null;
            // Sends the whole JSON lowercased, keys and string values alike, with zero for the
            // three image values, and returns the player's reply unparsed.
            _AXPlayer.AddDolbyVisionParamsString(frameIndex, duration, 0.0, 0.0, 0.0, json.ToLower(), ref trimsFromProcessed, AUDIO_INPUT_CHANNEL_MAX);
            return trimsFromProcessed;
        }
        public int SetDolbyVisionVideoColorEncoding(double minimumBrightness, double peakBrightness, double redX, double redY, double greenX, double greenY, double blueX, double blueY,
            double whitePointX, double whitePointY, double maxFALL, double maxCLL, string encoding, string signalRange)
        {
            // A pure pass-through that returns the player's status int.
            return _AXPlayer.SetDolbyVisionVideoColorEncoding(minimumBrightness, peakBrightness, redX, redY, greenX, greenY, blueX, blueY, whitePointX, whitePointY, maxFALL, maxCLL, encoding, signalRange);
        }

        public int SetDolbyVisionMasteringDisplay(double minimumBrightness, double peakBrightness, double redX, double redY, double greenX, double greenY, double blueX, double blueY,
            double whitePointX, double whitePointY, string encoding, string signalRange, double diagonalSize, string name, string applicationType,int ID)
        {
            // A null applicationType becomes "ALL"; otherwise the value is trimmed. Either way it
            // is then lowercased, so null gives "all" and " Home " gives "home".
            if (applicationType is null) { applicationType = "ALL"; } else { applicationType = applicationType.Trim(); }
            applicationType = applicationType.ToLower();
            // The player call takes name before diagonalSize, the reverse of this method's
            // parameter order; keep that swap when editing either side.
            return _AXPlayer.SetDolbyVisionMasteringDisplay(minimumBrightness, peakBrightness, redX, redY, greenX, greenY, blueX, blueY, whitePointX, whitePointY, encoding, signalRange, name, diagonalSize, applicationType, ID);
        }

        public int SetDolbyVisionTargetDisplay(double minimumBrightness, double peakBrightness, double redX, double redY, double greenX, double greenY, double blueX, double blueY,
            double whitePointX, double whitePointY, string encoding, string signalRange, double diagonalSize, string name, string applicationType, int ID)
        {
            // Same normalisation as for the mastering display: null becomes "all", and anything
            // else is trimmed and lowercased.
            if (applicationType is null) { applicationType = "ALL"; } else { applicationType = applicationType.Trim(); }
            applicationType = applicationType.ToLower();
            // As with the mastering display call, name comes before diagonalSize here, reversing
            // the parameter order.
            return _AXPlayer.SetDolbyVisionTargetDisplay(minimumBrightness, peakBrightness, redX, redY, greenX, greenY, blueX, blueY, whitePointX, whitePointY, encoding, signalRange, name, diagonalSize, applicationType, ID);
        }


        public bool isDolbyVisionStream
        {
            // Any nonzero value from the player, negative included, counts as true.
            get { return _AXPlayer.IsDolbyVisionStream != 0; }
        }

        public int SetDolbyVisionStreamParams(DolbyVisionStreamOutputMode outputMode, bool enableHDMIpassThrough, bool isFullRange, DolbyVisionStreamDisplayManagementVersion displayManagementVersion)
        {
            // Each bool becomes 1 or 0 and each enum its underlying int; the player's int result
            // is returned unchanged.
            return _AXPlayer.SetDolbyVisionStreamParams((int)outputMode, enableHDMIpassThrough ? 1 : 0, isFullRange ? 1 : 0, (int)displayManagementVersion);
        }

        #endregion

    }
}
