/*
 * Extends the player controller with the user actions behind its menus and dialogs: scope display
 * settings, audio mixer edits, frame grabs, opening assets, recent files and network streams,
 * closing files, and signing out. Most setters update a live field on the controller first and
 * then copy the same value into the application settings and save them, but only when the instance
 * is the main one, so secondary instances change their display without touching saved settings.
 * The open paths converge on an asset package that is either handed to Load or returned to the
 * caller. Closing and logout write log entries before the player is unloaded, and logout blocks in
 * modal waits until the annotation layer clears its busy flags.
 */
using CommonClass;
using CommonClass.Data;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using CommonControls.Code.MainPlayer.DolbyVision;
using CommonControls.Controls.MainPlayer.Dialog;
using IrisDB;
using Microsoft.Win32;
using Dorvorio.SubtitleEdit.Core;
using Dorvorio.SubtitleEdit.Logic;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.Util;
using IXVELIO.WPF.Windows;
using IXVELIO.WPF.Windows.RWindow;
using SubtitleConverter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.AvalonDock;
using Xceed.Wpf.AvalonDock.Layout;
using Xceed.Wpf.AvalonDock.Layout.Serialization;
using CommonControls.Code.MainPlayer.Diagnostics;
using CommonControls.Controls.MainPlayer.Options;
using CommonControls.Code.MainPlayer.AudioMixerManager;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using Newtonsoft.Json;
using Config = CommonControls.Code.MainPlayer.ApplicationSettings.Config;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerController : AXPlayerWrapper
    {
        public void SetVectorscopeGraticulePercent(ApplicationSettings.AppSettings.Vectorscope.GraticulePercentType graticule_percent)
        {
            // The enum is stored in the live field as its integer value, while the saved settings
            // keep the enum itself.
            this.vectorscopeGraticulePercent = (int)graticule_percent;

            // The same guard appears in each scope setter: a non-main instance keeps the change
            // for its own display only, and nothing is written to disk.
            if (!this.notForMainInstance)
            {
                this.appSet.vectorscope.graticulePercent = graticule_percent;
                this.appSet.Save();
            }
        }

        /// <summary>
        /// Set color range for Spectrascope
        /// </summary>
        public void SetSpectrascopeColorRange(SpectrascopeColorRange in_color_range)
        {
            this.spectrascopeColorRange = in_color_range;
            if (!this.notForMainInstance)
            {
                appSet.spectrascope.colorRange = in_color_range;
                this.appSet.Save();
            }
        }

        /// <summary>
        /// Set display mode for Spectrascope
        /// </summary>
        /// <param name="in_value">
        /// Valid values is :
        /// SpectrascopeMode.YUV,SpectrascopeMode.YC_VECTOR,SpectrascopeMode.BOTH,
        /// SpectrascopeMode.YUV_MARKER,SpectrascopeMode.YC_VECTOR_MARKER
        /// </param>
        public void SetSpectrascopeMode(SpectrascopeMode in_value)
        {
            // The saved value is the flag set left after toggling, not in_value itself, so
            // persisting must come after ToggleSpectrascopeMode has run.
            this.ToggleSpectrascopeMode(in_value);
            if (!this.notForMainInstance)
            {
                appSet.spectrascope.modeFlags = spectrascopeModeFlags;
                this.appSet.Save();
            }
        }

        /// <summary>
        /// Set display rgbMatrix for Spectrascope
        /// </summary>
        /// <param name="in_value">
        /// Valid values is :
        /// SpectrascopeRGBMatrix.NOT_DEFINED, SpectrascopeRGBMatrix.SRGB_BT709, SpectrascopeRGBMatrix.BT2020_NCL, SpectrascopeRGBMatrix.BT2020_CL, SpectrascopeRGBMatrix.BT2100
        /// </param>
        public void SetSpectrascopeRGBMatrix(SpectrascopeRGBMatrix in_value)
        {
            this.spectrascopeRgbMatrixIndex = in_value;
            if (!this.notForMainInstance)
            {
                appSet.spectrascope.RgbMatrixIndex = spectrascopeRgbMatrixIndex;
                this.appSet.Save();
            }
        }

        /// <summary>
        /// Set display graticule for Spectrascope
        /// </summary>
        /// <param name="in_value">
        /// Valid values is :
        /// SpectrascopeGraticule.GRATICULE_OFF, SpectrascopeGraticule.GRATICULE_100, SpectrascopeGraticule.GRATICULE_75
        /// </param>
        public void SetSpectrascopeGraticule(SpectrascopeGraticule in_value)
        {
            // As with the mode, the graticule change goes through a toggle, and the resulting flag
            // set is what gets saved.
            this.ToggleSpectrascopeGraticule(in_value);
            if (!this.notForMainInstance)
            {
                appSet.spectrascope.graticuleFlags = spectrascopeGraticuleFlags;
                this.appSet.Save();
            }
        }

        /// <summary>
        /// Set color range for Waveform
        /// </summary>
        public void SetWaveformColorRange(WaveformColorRange in_color_range)
        {
            this.waveformColorRange = in_color_range;
            if (!this.notForMainInstance)
            {
                appSet.waveforms.colorRange = in_color_range;
                this.appSet.Save();
            }
        }

        /// <summary>
        /// Set display mode for Waveform
        /// </summary>
        public void SetWaveformMode(WaveformMode in_mode)
        {
            this.waveformMode = in_mode;
            if (!this.notForMainInstance)
            {
                appSet.waveforms.mode = in_mode;
                this.appSet.Save();
            }
        }

        /// <summary>
        /// Toggle show graticules for Waveform
        /// </summary>
        public void ToggleWaveformShowGraticules()
        {
            // The new state comes from the live field, so a non-main instance toggles even though
            // its saved setting never changes.
            var toggle = this.waveformShowGraticles;
            toggle = !toggle;
            this.waveformShowGraticles = toggle;
            if (!this.notForMainInstance)
            {
                appSet.waveforms.showGraticules = toggle;
                this.appSet.Save();
            }
        }

        /// <summary>
        /// Toggle EOTF mode graph Combined for Waveform
        /// </summary>
        public void ToggleWaveformEOTFModeGraphCombined()
        {
            // Unlike the graticule toggle, the new state is read from the saved settings, flipped,
            // and applied together with the saved graph type before the settings are updated.
            var toggle = this.appSet.waveforms.eotfModeGraphCombined;
            toggle = !toggle;
            this.SetWaveformEOTFMode(this.appSet.waveforms.eotfModeGraphType, toggle);
            if (!this.notForMainInstance)
            {
                appSet.waveforms.eotfModeGraphCombined = toggle;
                this.appSet.Save();
            }
        }

        /// <summary>
        /// Set EOTF mode graph type for Waveform
        /// </summary>
        public void SetWaveformEOTFModeGraphType(WaveformEOTFModeGraphType in_type)
        {
            // The combined flag is taken from the saved settings, so changing the graph type keeps
            // whichever combined state was last stored.
            var toggle = this.appSet.waveforms.eotfModeGraphCombined;
            this.SetWaveformEOTFMode(in_type, toggle);
            if (!this.notForMainInstance)
            {
                appSet.waveforms.eotfModeGraphType = in_type;
                this.appSet.Save();
            }
        }
        public void AddAudioMixerMixing()
        {
            // Mixer edits that go through the manager are ignored on non-main instances.
            if (notForMainInstance) {
                return;
            }
            Singleton<AudioMixerManager.AudioMixerManager>.Instance.OpenAddNewMixingDialog();
        }
        public void ToggleAudioMixerMixingActive(MixingTrack mixingTrack)
        {
            if (notForMainInstance) {
                return;
            }
            var audioMixerManager = Singleton<AudioMixerManager.AudioMixerManager>.Instance;
            // A null track is dropped silently instead of being passed to the manager.
            if (mixingTrack == null) {
                return;
            }
            audioMixerManager.ToggleMixingActive(mixingTrack);
        }
        public void ToggleAudioMixerAllInputChannelsMute(MixingTrack mixingTrack)
        {
            if (notForMainInstance) {
                return;
            }
            Singleton<AudioMixerManager.AudioMixerManager>.Instance.ToggleAllInputChannelsMute(mixingTrack);
        }
        public void ResetAudioMixerAllInputChannels(MixingTrack mixingTrack)
        {
            if (notForMainInstance) {
                return;
            }
            Singleton<AudioMixerManager.AudioMixerManager>.Instance.ResetAllInputChannels(mixingTrack);
        }
        public void ResetAudioMixerMasterLevel(MixingTrack mixing)
        {
            if (mixing == null)
            {
                return;
            }
            // 1.0 is the reset value for the master level; the track itself is changed directly,
            // without going through the manager.
            mixing.MasterLevel = 1.0;
        }
        public void ResetAudioMixerInputChannelLevel(MixingInputChannel inputChannel)
        {
            if (inputChannel == null)
            {
                return;
            }
            // Input channel levels reset to the same 1.0 as the master level.
            inputChannel.Level = 1.0;
        }

        public void ResetAudioMixerPanning(MixingInputChannel inputChannel)
        {
            // Unlike the other mixer actions, this one has no main-instance or null check before
            // calling the manager.
            Singleton<AudioMixerManager.AudioMixerManager>.Instance.ResetPanning(inputChannel);
        }

        public void ToggleAudioMixerSoloInputChannel(MixingTrack mixing, MixingInputChannel inputChannel, bool multipleSolo = false)
        {
            if (inputChannel == null)
            {
                return;
            }
            // Clicking a channel that is already soloed only clears its own solo and leaves the
            // other channels as they are.
            if (inputChannel.IsSolo)
            {
                inputChannel.IsSolo = false;
                return;
            }

            // Exclusive solo: with channels A soloed and B clicked, A is cleared and B set; with
            // multipleSolo true, A stays soloed and B joins it.
            if (!multipleSolo)
            {
                mixing.InputChannels.ForEach(ic => ic.IsSolo = false);
            }
            inputChannel.IsSolo = true;
        }

        /// <summary>
        /// Grab current frame
        /// </summary>
        /// <param name="mode">Grab mode</param>
        public void ScreenGrab(eScreenGrabMode mode)
        {
            string tmpFile = null;
            try {
                // GetScreenBitmap writes the frame to a temporary bitmap file, which is read into
                // the clipboard and then deleted in the finally block, even when reading fails.
                tmpFile = GetScreenBitmap(mode);
                System.Windows.Forms.Clipboard.SetImage(ImageHelper.ReadBMPFileIntoBitmap(tmpFile));
            } catch (Exception) {
            } finally {
                if (tmpFile != null) {
                    try {
                        // A failed delete is swallowed so that the grab never throws to the
                        // caller.
                        File.Delete(tmpFile);
                    } catch (Exception) {
                    }
                }
            }
        }
        /// <summary>
        /// Returns the grabbed frame as PNG bytes, or null when grabbing or converting fails, since
        /// every exception is swallowed.
        /// </summary>
        public byte[] GetScreenBitmapIntoByteArray(eScreenGrabMode mode)
        {
            string tmpFile = null;
            byte[] bytes = null;
            try {
                tmpFile = GetScreenBitmap(mode);
                bytes = ImageHelper.ConvertBmpToPngByteArray(tmpFile);
            } catch (Exception) {
            } finally {
                if (tmpFile != null) {
                    try {
                        File.Delete(tmpFile);
                    } catch (Exception) {
                    }
                }
            }
            return bytes;
        }

        /// <summary>
        /// Grab exact size current frame
        /// </summary>
        public void screenGrabExactSize()
        {
            // Runs on the UI dispatcher because the clipboard must be set from the application's
            // UI thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try {
                    string tmpFile = GetScreenBitmap(eScreenGrabMode.DISPLAY_SIZE);
                    System.Windows.Forms.Clipboard.SetImage(ImageHelper.ReadBMPFileIntoBitmap(tmpFile));
                    File.Delete(tmpFile);
                } catch (Exception) {
                }
            }));
        }

        /// <summary>
        /// Grab full size current frame
        /// </summary>
        public void screenGrabFullSize()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try {
                    // The full-size grab goes through the annotations component instead of the
                    // temporary-file path used by the other grabs.
                    annotations.CaptureAnnotationScreen(eScreenGrabMode.ACTUAL_SIZE);
                } catch(Exception) {
                }
            }));
        }

        public void BrowseImageSequenceFolder()
        {
            BrowseAsset(isImageSequence: true);
        }

        /// <summary>
        /// Opens the asset dialog pre-filled from an existing package; returns true once Load has
        /// been called, without checking the load result.
        /// </summary>
        public bool BrowseAsset(AssetPackage assetPackage, bool openDirectlyIfIsNotPackage = false)
        {
            var openAssetDialog = new CommonControls.Controls.MainPlayer.Dialog.OpenAsset.OpenAsset
            {
                Owner = mainWindowAsOwner
            };
            var openAssetControl = openAssetDialog.getOpenAssetControl();

            // With quitDialogIfNotPackage set, the dialog may close on its own when the input is
            // not a package, so the result is checked rather than assumed.
            bool? diagResult = openAssetControl.OpenDialogFromAssetPackage(assetPackage, saveState: true, quitDialogIfNotPackage: openDirectlyIfIsNotPackage);
            if (diagResult == true) {
                AssetPackage newAssetPackage = openAssetDialog.openAsset.GetAssetPackage();
                if (newAssetPackage == null) {
                    return false;
                }
                Load(newAssetPackage);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when a package was chosen and Load reports Success; a cancelled dialog
        /// or a failed load both give false.
        /// </summary>
        public bool BrowseAsset(bool isImageSequence = false, string filepath = null, bool openDirectlyIfIsNotPackage = false, Action<CommonControls.Controls.MainPlayer.OpenAsset.OpenAsset> overrideOpenAssetControlCallback = null)
        {
            AssetPackage openAssetPackage = this.GetAssetPackageByOpenAssetControl(isImageSequence, filepath, saveState: true, openDirectlyIfIsNotPackage: openDirectlyIfIsNotPackage, overrideOpenAssetControlCallback: overrideOpenAssetControlCallback);
            if (openAssetPackage == null)
            {
                return false;
            }
            var loadFileResult = this.Load(openAssetPackage);
            return loadFileResult?.Success == true;
        }

        #region OpenNetworkStream
        //
        // 摘要:
        //     Open Network Stream dialog request last open url
        private string _lastOpenUrl;
        /// <summary>
        /// Raises the property change only when the text really differs, compared ordinally, so
        /// assigning the same URL again fires nothing.
        /// </summary>
        public string lastOpenUrl
        {
            get { return this._lastOpenUrl; }
            set
            {
                if (string.Equals(this._lastOpenUrl, value,
                    StringComparison.Ordinal)) {
                    return;
                }
                this._lastOpenUrl = value;
                OnPropertyChanged(nameof(lastOpenUrl));
            }
        }

        /// <summary>
        /// Returns the package built from the dialog on OK, or null on cancel.
        /// </summary>
        public AssetPackage GetAssetPackageByOpenNetworkStreamControl(AssetPackage editAssetPackage = null)
        {
            AssetPackage assetPackage = null;
            if (editAssetPackage != null) {
                // The dialog is given the result of Clone() rather than editAssetPackage itself,
                // so what it edits is not the caller's object.
                assetPackage = editAssetPackage.Clone();
            }
            var openNetworkStream = new CommonControls.Controls.MainPlayer.OpenNetworkStream.OpenNetworkStream(assetPackage);
            var owner = this.mainWindowAsOwner;
            // The wrapper window is given a fixed starting and minimum size with manual sizing, so
            // the dialog does not resize itself to its content.
            var diag = RWindow.WindowWrapperForDialog(openNetworkStream, owner);
            diag.Width = 600;
            diag.MinWidth = 500;
            diag.Height = 200;
            diag.MinHeight = 200;
            diag.SizeToContent = SizeToContent.Manual;
            diag.Title = resources.Strings.OpenNetworkStream;

            diag.ShowDialog();
            var result = diag.DialogResult;
            if (result == true) {
                // user pressed ok button
                var output = openNetworkStream.assetPackage;
                // openFilePath is set to the stream URL so that later code reading the package
                // path sees the URL.
                output.openFilePath = output.networkStream.Url;
                // Save last open url
                StateSettingsManager.Instance.data.dialogPaths.networkStreamUrl = output.networkStream.Url;
                return output;
            } else {
                // user pressed cancel button
                return null;
            }
        }

        public void OpenNetworkStream()
        {
            AssetPackage assetPackage = this.GetAssetPackageByOpenNetworkStreamControl();
            if (assetPackage != null) {
                // user pressed ok button
                Load(assetPackage);
            }
        }

        /// <summary>
        /// Builds a stream package without any dialog; the same string serves as both the stream
        /// URL and the open path.
        /// </summary>
        public void OpenNetworkStreamFromPath(string path)
        {
            var assetPackage = new AssetPackage
            {
                networkStream = new AssetPackage.NetworkStream { Url = path },
                openFilePath = path
            };
            Load(assetPackage);
        }
        #endregion

        /// <summary>
        /// Lets the user edit a package in the asset dialog; a null package starts a new one, and
        /// either way the image-sequence flag comes from the argument.
        /// </summary>
        public AssetPackage EditAssetPackageByOpenAssetControl(AssetPackage assetPackage, bool isImageSequence = false, bool getAssetPackageOnly = false, bool forProjectUse = false)
        {
            AssetPackage editAssetPackage = null;
            if (assetPackage != null) {
                // The dialog works on the result of Clone(), so the caller's package is not passed
                // to it; on cancel the method returns null.
                editAssetPackage = assetPackage.Clone();
                editAssetPackage.isImageSequence = isImageSequence;
            } else {
                editAssetPackage = new AssetPackage { isImageSequence = isImageSequence };
            }
            var openAssetDialog = new CommonControls.Controls.MainPlayer.Dialog.OpenAsset.OpenAsset
            {
                Owner = mainWindowAsOwner
            };
            CommonControls.Controls.MainPlayer.OpenAsset.OpenAsset openAssetControl = openAssetDialog.getOpenAssetControl();
            openAssetControl.getAssetPackageOnly = getAssetPackageOnly;
            openAssetControl.forProjectUse = forProjectUse;
            bool? diagResult = openAssetControl.OpenDialog(editAssetPackage);
            if (diagResult == true) {
                // User pressed ok button
                AssetPackage newAssetPackage = openAssetDialog.openAsset.GetAssetPackage();

                // If this code run means that the user intended to open something so return new AssetPackage.
                return newAssetPackage;
            } else {
                // User pressed cancel button
                return null;
            }
        }

        public AssetPackage EditAssetPackageByOpenAssetControlForProject(AssetPackage assetPackage, bool isImageSequence = false)
        {
            // The two positional true values are getAssetPackageOnly and forProjectUse.
            return EditAssetPackageByOpenAssetControl(assetPackage, isImageSequence, true, true);
        }

        public AssetPackage GetAssetPackageByOpenAssetControl(bool isImageSequence = false, string filepath = null, bool saveState = true, bool openDirectlyIfIsNotPackage = false, Action<CommonControls.Controls.MainPlayer.OpenAsset.OpenAsset> overrideOpenAssetControlCallback = null, bool getAssetPackageOnly = false, bool forProjectUse = false)
        {
            var openAssetDialog = new CommonControls.Controls.MainPlayer.Dialog.OpenAsset.OpenAsset
            {
                Owner = mainWindowAsOwner
            };
            CommonControls.Controls.MainPlayer.OpenAsset.OpenAsset openAssetControl = openAssetDialog.getOpenAssetControl();
            openAssetControl.getAssetPackageOnly = getAssetPackageOnly;
            openAssetControl.forProjectUse = forProjectUse;
            if (overrideOpenAssetControlCallback != null) {
                // The callback runs before the image-sequence flag is set below, so any change it
                // makes to assetPackage.isImageSequence is overwritten.
                overrideOpenAssetControlCallback(openAssetControl);
            }
            if (!string.IsNullOrEmpty(filepath)) {
                // A directory path forces isImageSequence to true even when the caller passed
                // false; a file path or no path keeps the caller's value.
                if (Directory.Exists(filepath)) {
                    // The filepath could possible be the image sequence path.
                    isImageSequence = true;
                }
            }
            openAssetControl.assetPackage.isImageSequence = isImageSequence;
            // filepath may be null, which leaves the choice of input to the user in the dialog.
            bool? diagResult = openAssetControl.OpenDialog(filepath, saveState, openDirectlyIfIsNotPackage);
            if (diagResult == true) {
                // User pressed ok button
                AssetPackage newAssetPackage = openAssetDialog.openAsset.GetAssetPackage();

                // If this code run means that the user intended to open something so return new AssetPackage.
                return newAssetPackage;
            } else {
                // User pressed cancel button
                return null;
            }
        }

        public AssetPackage GetAssetPackageByOpenAssetControlForProject(bool isImageSequence = false, string filepath = null, bool saveState = true, bool openDirectlyIfIsNotPackage = false, Action<CommonControls.Controls.MainPlayer.OpenAsset.OpenAsset> overrideOpenAssetControlCallback = null)
        {
            // Same dialog flow as the general method, but always with getAssetPackageOnly and
            // forProjectUse set to true.
            return GetAssetPackageByOpenAssetControl(isImageSequence, filepath, saveState, openDirectlyIfIsNotPackage, overrideOpenAssetControlCallback, getAssetPackageOnly: true, forProjectUse: true);
        }

        /// <summary>
        /// Accepts asset map (.xml), video file, or folder contains asset map.
        /// </summary>
        /// <param name="filepath"></param>
        public bool OpenAsset(string filepath)
        {
            // A folder that holds an asset map is swapped for that map file; a folder without one
            // is kept and then treated as an image sequence by GetAssetPackageByOpenAssetControl.
            if (Directory.Exists(filepath)) {
                // It could possible be a folder that contains asset map or other standard dcp structures
                // but user mistakenly enabling editing of path to open.
                string foundAssetFile = PackageReader.AReader.GetPossibleAssetMapPathFromFolder(filepath);
                if (!string.IsNullOrEmpty(foundAssetFile)) {
                    // Once replaced by the map file path, Directory.Exists is false in the later
                    // check, so the open stays a package rather than an image sequence.
                    filepath = foundAssetFile;
                }
            }

            // Opens directly when the path is not a package and allows QC-report-only input only
            // while a project is open.
            return BrowseAsset(isImageSequence: false, filepath, openDirectlyIfIsNotPackage: true, overrideOpenAssetControlCallback: (openAsset) =>
            {
                openAsset.allowQCReportOnlyWhenProjectOpened = true;
            });
        }

        /// <summary>
        /// Is the path pointing to a local file?
        /// </summary>
        public static bool IsRealFilePath(string filepath)
        {
            // Returns true only when the string parses as an absolute URI whose scheme is file, so
            // a local path such as a drive path gives true and an http address gives false.
            bool isNetworkStream = false;
            if (Uri.TryCreate(filepath, UriKind.Absolute, out var result) && result.IsFile) {
                // Filepath points to a file
                isNetworkStream = true;
            }
            return isNetworkStream;
        }
        public static bool IsPossibleNetworkStreamPath(string path)
        {
            // Returns the regex match result as is; no other check is made on the path.
            if (PossibleNetworkStreamPathRegex.Match(path).Success) {
                return true; 
            }
            return false;
        }

        /// <summary>
        /// Accepts filepaths that pointing to a physical file or a possible network stream path.
        /// </summary>
        public void OpenRecentFile(string filepath)
        {

            // An empty path joins the local-file branch, where File.Exists fails, so it ends in
            // the remove prompt instead of being opened as a stream.
            if (IsRealFilePath(filepath) || string.IsNullOrEmpty(filepath)) {
                // Filepath points to a file or empty

                if (!File.Exists(filepath)) {
                    // File not exists
                    if (this.isGUIMode() && MessageBox.Show(resources.Strings.RecentFiles_NotExistRemovePromptNotice_MessageBoxContent, resources.Strings.RecentFiles_NotExistRemovePromptNotice_MessageBoxTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes) {
                        // The entry is removed only in GUI mode and only when the user answers
                        // Yes; in every missing-file case nothing is opened.
                        StateSettingsManager.Instance.data.history.recentOpenFiles.Remove(filepath);
                        // The recent-files menus show a copy, taken again on this notice.
                        StateSettingsManager.Instance.data.history.OnPropertyChanged("recentOpenFiles");
                    }
                    return;
                }
                // OpenAsset also handles folder paths, so a recent entry pointing at a folder with
                // an asset map still opens.
                OpenAsset(filepath);

            } else {
                // Filepath is a possible network stream path
                OpenNetworkStreamFromPath(filepath);
            }
        }

        public void CloseFile()
        {
            if (this.subtitles != null)
            {
                // Language detection is stopped first, before the close event gets a chance to
                // cancel the close.
                this.subtitles.StopLangDetection();
            }

            var closeFileEvent = this.OnBeforeCloseFileEvent();
            // A handler that sets Cancel stops the close, leaving the file loaded and nothing
            // logged.
            if (closeFileEvent?.Cancel == true)
            {
                return;
            }

            // A close entry is logged only when a user is signed in and an asset is loaded.
            if (this.annotations.loggedInUser != null && this.currentAssetPackage != null)
            {
                string message = "";
                if (this.currentAssetPackage.isImageSequence)
                {
                    string dirOrPlayListPath = "";
                    // With no image sequences the directory part of the message stays empty rather
                    // than failing.
                    if (!this.currentAssetPackage.imageSequences.IsNullOrEmpty())
                    {
                        dirOrPlayListPath = this.currentAssetPackage.imageSequences[0].dirPath;
                    }

                    message = string.Format(resources.Strings.LogUserCloseImageSequence, this.annotations.loggedInUser.userName, dirOrPlayListPath);
                }
                else if (this.currentAssetPackage.isNetworkStream)
                {
                    string url = this.currentAssetPackage.networkStream?.Url;

                    message = string.Format(resources.Strings.LogUserCloseNetworkStream, this.annotations.loggedInUser.userName, url);
                }
                else
                {
                    // For ordinary files the first video path is logged; with no videos the path
                    // is null.
                    string filepath = this.currentAssetPackage.videos.FirstOrDefault()?.path;
                    message = string.Format(resources.Strings.LogUserCloseFile, this.annotations.loggedInUser.userName, filepath);
                }
                api.Log.Log(cPostGresDatabase.LogLevel.INFO, message, this.currentAssetPackage);
            }

            // Files are unloaded before Reset so that the subtitle state is cleared after playback
            // has released them.
            this.UnloadFiles();

            this.Reset();
        }

        /// <summary>
        /// Reset everything back to default
        /// </summary>
        private void Reset()
        {
            // Listeners are told about the track list before subtitles are cleared, and about the
            // subtitles afterwards, so both change notifications are raised.
            this.ChangedSubtitleTrackDetailsList();
            if (this.subtitles != null)
            {
                // A new empty list replaces the subtitles rather than clearing the old one, and
                // temporary subtitle files are removed afterwards.
                this.subtitles.m_subtitlesList = new List<Dorvorio.SubtitleEdit.Logic.Subtitle>();
                this.subtitles.RemoveTempFiles();
            }
            this.ChangedSubtitles();
        }

        #region Browse Test Pattern (MXF file)
        /// <summary>
        /// Open MXF format test pattern
        /// </summary>
        public void BrowseTestPattern()
        {
            var saveStateSettings = StateSettingsManager.Instance.data;

            var diag = new OpenFileDialog
            {
                Filter = "Test Pattern files|*.mxf;*.emxf|MXF files (*.mxf)|*.mxf|Encrypted MXF files (*.emxf)|*.emxf"
            };
            // The dialog starts in the configured default test pattern folder when it exists;
            // otherwise it opens wherever the system chooses.
            var lastTestPatternPath = Config.Paths.TestPatternDefault;
            if (Directory.Exists(lastTestPatternPath)) {
                diag.InitialDirectory = lastTestPatternPath;
            }
            if (diag.ShowDialogWithoutException() == true) {
                var filepath = diag.FileName;
                this.Load(this.CreateAssetPackageForSingleFile(filepath, isTestPattern: true));
                // The chosen file's folder is saved in the dialog state after Load has been
                // called.
                saveStateSettings.dialogPaths.testPattern = Path.GetDirectoryName(filepath);
            }
        }
        #endregion

        #region Browse Dolby Vision Metadata XML file
        public void BrowseDolbyVisionMetadataFile()
        {
            // Open Dolby Vision XML file
            if (!Singleton<CommonClass.Applications.FeaturesMgr>.Instance.IsEnable(
                CommonClass.Applications.FeaturesMgr.Feature.DolbyVision)) 
            {
                return;
            }

            // The manager's own dialog instance is reused, so its filter and last folder come from
            // the manager.
            var diag = this.dolbyVisionMgr.openFileDialog;
            if (diag.ShowDialogWithoutException() == true) {
                DolbyVisionManager.OpenXMLFileResult openDvXmlResult = this.dolbyVisionMgr.OpenXMLFile(diag.FileName);
                // Errors are shown only in GUI mode; NOT_HANDLED means the file was not
                // recognised, while any other non-HANDLED status adds the manager's error
                // messages.
                if (openDvXmlResult.Status != DolbyVisionManager.OpenXMLFileResult.ReturnStatus.HANDLED
                    && this.isGUIMode()) {
                    string msg = "";
                    if (openDvXmlResult.Status == DolbyVisionManager.OpenXMLFileResult.ReturnStatus.NOT_HANDLED) {
                        msg = "Please select a valid Dolby Vision metadata file.";
                    } else {
                        msg = "Failed to open the Dolby Vision metadata file.";
                        msg += Environment.NewLine + openDvXmlResult.ErrMsgs.sJoin(Environment.NewLine);
                    }
                    MessageBox.Show(this.mainWindowAsOwner, msg, "Failed to open Dolby Vision metadata file", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        #endregion

        #region Browse QC Text File

        /// <summary>
        /// Open QC text file only file contains QC results
        /// </summary>
        public void BrowseQCReportFile()
        {
            // The positional arguments are isImageSequence false, no path, and no direct open; the
            // callback limits the dialog to QC report input.
            BrowseAsset(false, null, false, (CommonControls.Controls.MainPlayer.OpenAsset.OpenAsset openAsset) =>
            {
                openAsset.allowQCReportOnly = true;
            });

        }
        #endregion

        public void WaitForProjectClosed()
        {
            // Waits only when both a workspace and a project are open; otherwise it returns at
            // once.
            if (this.annotations.currentWorkspace != null && this.annotations.currentProject != null)
            {
                // The flag is set before the modal opens; the wait below ends only when
                // ClosingProject turns false, which the loop itself never does.
                this.annotations.ClosingProject = true;
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    CommonControls.Controls.MainPlayer.Dialog.LoadingAsset.LoadingAsset.DoWorkWithModal(this.mainWindow, this.axHostElement, loadingDialog =>
                    {
                        // Do preload task here
                    }, loadingDialog =>
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            loadingDialog.DisplayText("Closing project. Please wait...");
                        }));

                        isBusy = true;
                        try
                        {
                            while (this.annotations.ClosingProject)
                            {
                                // DoEvents keeps the UI dispatcher pumping while the loop waits
                                // for the flag to change.
                                Application.Current.DoEvents();

                            }
                        }
                        finally
                        {
                            isBusy = false;
                        }
                    });
                }));
            }
        }

        public void WaitForLogout()
        {
            // LoggingOut is set before the modal opens, so the wait loop starts with it true.
            this.annotations.LoggingOut = true;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                CommonControls.Controls.MainPlayer.Dialog.LoadingAsset.LoadingAsset.DoWorkWithModal(this.mainWindow, this.axHostElement, loadingDialog =>
                {
                    // Do preload task here
                }, loadingDialog =>
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        loadingDialog.DisplayText(resources.Strings.SigningOutPleaseWait);
                    }));
                    isBusy = true;
                    try
                    {
                        // Polls every millisecond until LoggingOut turns false; isBusy stays true
                        // throughout and is cleared in finally even if the wait throws.
                        while (this.annotations.LoggingOut)
                        {
                            Thread.Sleep(1);
                        }
                    }
                    finally
                    {
                        isBusy = false;
                    }
                });
            }));

        }
        public void LogData(string sMessage, cPostGresDatabase.LogLevel logLevel, IrisUser user, AssetPackage assetPackage, bool bIncludeUserAsJSON = false, bool bIncludeAssetPackageAsJSON = false)
        {
            // Nothing is logged without a user; the user and package JSON are added only when
            // their flags ask for them.
            if (user != null)
            {
                string sUserJSON = bIncludeUserAsJSON ? JsonConvert.SerializeObject(user) : null;
                string sAssetPackageJSON = bIncludeAssetPackageAsJSON && assetPackage != null ? assetPackage.Serialize() : null;
                try
                {
                    // One specific license app type is logged under a fixed string, and all others
                    // use the config's string form of the type.
                    string appType = (Config.ProductInfo.LicAppType == CommonClass.Applications.Products.ProductInfo.LicenseAppType.IrisQCPro) ? "IRIS_QC_PRO" : Config.ProductInfo.LicAppTypeInString;

                    // Database failures are swallowed, so logging never interrupts the caller.
                    Database.cPostGresDatabase.Instance().LogUser(user.userName, logLevel, sMessage, Config.LicenseConfig.AppVersion.ToString(), appType, sUserJSON, sAssetPackageJSON);
                }
                catch (Exception)
                {
                }
            }
        }
        public void LogData(string sMessage, cPostGresDatabase.LogLevel logLevel, string userEmail)
        {
            // Same as the other overload but keyed by an email string, with no JSON attachments.
            if (userEmail != null)
        {
                try 
                {
                    string appType = (Config.ProductInfo.LicAppType == CommonClass.Applications.Products.ProductInfo.LicenseAppType.IrisQCPro) ? "IRIS_QC_PRO" : Config.ProductInfo.LicAppTypeInString;

                    Database.cPostGresDatabase.Instance().LogUser(userEmail, logLevel, sMessage, Config.LicenseConfig.AppVersion.ToString(), appType, null, null);
                }
                catch (Exception)
                {
                }
            }
        }

        public void Logout()
        {
            if (annotations.SignOutInitiated)
            {
                //if already logging out, then do nothing
                return;
            }
            // The flag is set before the user check, so once set, later calls return at once even
            // when nobody was signed in.
            annotations.SignOutInitiated = true;

            if (annotations.loggedInUser == null)
            {
                return;
            }

            bool bUseADCredentials = annotations.loggedInUser.ActiveDirectoryLogin;

            string message = string.Format(resources.Strings.LogUserLoggedOut, this.annotations.loggedInUser.userName);
            // The sign-out is written both to the database log and to the local access log before
            // any waiting starts.
            api.Log.Log(cPostGresDatabase.LogLevel.INFO, message);
            Singleton<Diagnostics.Log>.Instance.AddAccessToFile(message);

            // The project must finish closing before the logout wait begins.
            WaitForProjectClosed();

            if (annotations.AutoLoggedInUser != null)
            {
                //if it was an autologin, then set flag to ignore autologins from now onwards
                annotations.AutoLoggedInEnabled = true;
            }

            WaitForLogout();
        }

        #region OpenOptionsDialog

        public void OpenOptionsDialog(CommonControls.Controls.MainPlayer.Options.Options.Page? initPage = null)
        {
            // Shown modally and owned by the main window; initPage chooses the page to open on, or
            // none when null.
            System.Windows.Window window = new CommonControls.Controls.MainPlayer.Dialog.Options.Options(initPage)
            {
                Owner = this.mainWindowAsOwner
            };
            window.ShowDialog();
        }
        #endregion
        #region Position Search dlg

        private RWindow positionSearchDialog
        {
            get
            {
                // The dialog is built once on first use and then kept; the Closing handler hides
                // it so the same instance is reused.
                if (this._positionSearchDialog == null)
                {
                    var positionSearchControl = new CommonControls.Controls.MainPlayer.PositionSearch.PositionSearch(this);
                    var diag = RWindow.WindowWrapper(positionSearchControl,
                        this.mainWindowAsOwner);
                    diag.Title = resources.Strings.PositionSearchDialogTitle;
                    diag.Width = 390;
                    diag.Height = 260;
                    diag.SizeToContent = SizeToContent.Manual;
                    diag.ResizeMode = ResizeMode.NoResize;
                    diag.CanMaximize = false;
                    diag.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    // Will never close, just hide it
                    diag.Closing += (sender, e) =>
                    {
                        diag.Hide();
                        e.Cancel = true;
                    };
                    this._positionSearchDialog = diag;
                }
                return this._positionSearchDialog;
            }
        }
        public void OpenPositionSearchDialog()
        {
            // Show, not ShowDialog, so the search window stays modeless beside the player.
            this.positionSearchDialog.Show();
        }


        #endregion
        #region OpenLinkDialog
        /// <summary>
        /// Called from Plugin (REST API)
        /// </summary>
        public void OpenLinkDialog()
        {
            // isBusy is cleared once the dialog has loaded, not when it closes.
            isBusy = true;
            var dialog = new CommonControls.Controls.MainPlayer.Dialog.Annotations.OpenLinkDialog
            {
                Owner = mainWindowAsOwner
            };
            dialog.Loaded += (s, e) =>
            {
                isBusy = false;
            };
            dialog.ShowDialog();
        }
        #endregion

    }
}
