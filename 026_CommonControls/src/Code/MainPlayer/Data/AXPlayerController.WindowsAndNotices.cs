/*
 * Gathers main-window chores of the player controller: building the window title from the current
 * asset package and login state, closing stray windows, toggling docked messaging and curio
 * panels, showing license and activation dialogs, and a few playback and settings helpers.
 * GetAssetPackageFilePath picks a path by source kind, and GetAssetPackageDisplayName shortens it
 * for the title. The license notices share one pattern: check a persisted "show again" flag, build
 * a CustomMessageBox, and clear the flag when the user picks the don't-show button. Several
 * methods return early when notForMainInstance is set, and the dialogs are gated on isGUIMode().
 */
using CommonClass;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Applications;
using static CommonControls.Code.MainPlayer.Applications.Initialization;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using CommonControls.Controls.CustomMessageBox;
using static CommonControls.Controls.MainPlayer.Markers.Markers;
using CommonControls.Controls.MainPlayer.OnlineActivation;
using CommonControls.resources;
using Microsoft.Win32;
using Newtonsoft.Json;
using NLog;
using IXVELIO.DataTypeHandle;
using IXVELIO.IO;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF;
using IXVELIO.WPF.Windows.RWindow;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Xceed.Wpf.AvalonDock.Controls;
using static CommonControls.Code.MainPlayer.ApplicationSettings.MainDockingManager.AppDockPanel;
using Config = CommonControls.Code.MainPlayer.ApplicationSettings.Config;

namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// 此类用于管理_AXPlayer类
    /// 若_AXPlayer类需要访问_AXPlayer类的方法或属性时，则应先实现为外部方法，然后由_AXPlayer类调用，最后由本类调用
    /// 若本类需要访问_AXPlayer类的方法或属性，则应先实现为外部方法，然后由本类调用
    /// </summary>
    public partial class AXPlayerController : AXPlayerWrapper
    {
        public void ReplaceMarkers(ObservableCollection<CommonControls.Controls.MainPlayer.Markers.Markers.Marker> new_markers, Type replaceMarkerType)
        {
            // A null collection is created first, so the remove and add steps below always have
            // something to work on.
            if (markers == null)
                markers = new ObservableCollection<CommonControls.Controls.MainPlayer.Markers.Markers.Marker>();

            // Matching uses the exact runtime type of extData, so markers whose extData is a
            // subclass of replaceMarkerType are kept, and markers with null extData are never
            // removed.
            markers.RemoveAll((m) => m.extData != null && m.extData.GetType() == replaceMarkerType);
            markers.AddRange(new_markers);

            // Assigns a new collection instance holding the same items; code that kept the old
            // reference still holds the old collection, not this one.
            markers = new ObservableCollection<CommonControls.Controls.MainPlayer.Markers.Markers.Marker>(markers);
        }

        public static string GetAssetPackageDisplayName(AssetPackage assetPackage)
        {
            if (assetPackage == null)
                return null;

            // The display name is derived from the same path used elsewhere, so both methods agree
            // on which asset they describe.
            var path = GetAssetPackageFilePath(assetPackage);
            if (path.IsNullOrEmpty(true))
                return null;

            // A network stream shows its full URL, because a URL has no local folder to shorten
            // to.
            if (assetPackage?.isNetworkStream == true)
                return path;

            // A local path, either a video file or an image sequence directory, is passed through
            // DirectoryHelper.GetFolderName for display.
            return DirectoryHelper.GetFolderName(path);
        }
        public static string GetAssetPackageFilePath(AssetPackage assetPackage)
        {
            if (assetPackage == null)
                return null;

            string path = null;
            // The source is chosen in order: network stream URL, then the first image sequence's
            // directory, then the first video's path. Only the first entry of each list is
            // considered.
            if (assetPackage.isNetworkStream)
            {
                var networkURL = assetPackage.networkStream?.Url;
                if (!networkURL.IsNullOrEmpty())
                    path = networkURL;
            }
            else if (assetPackage.isImageSequence)
            {
                var asset = assetPackage.imageSequences?.FirstOrDefault();
                if (asset != null)
                    path = asset.dirPath;
            }
            else
            {
                var asset = assetPackage.videos?.FirstOrDefault();
                if (asset != null)
                    path = asset.path;
            }

            // Fallback when the chosen source gave nothing. For example, an image-sequence package
            // with an empty imageSequences list leaves path null, so openFilePath is returned
            // instead.
            if (path.IsNullOrEmpty())
            {
                var iris2path = assetPackage.openFilePath;
                if (iris2path != null)
                    path = iris2path;
            }

            return path;
        }

        public void UpdateMainWindowTitle()
        {
            // Only the main instance owns the window title; secondary instances leave it
            // untouched.
            if (notForMainInstance) return;
            if (mainWindow == null) return;

            var apm = AnnotationProjectManager.Instance;

            var workspace = apm.workspaceManager.currentWorkspace;

            string title = "";
            string filename = "";
            string formatString = "";

            if (currentAssetPackage != null)
            {
                filename = GetAssetPackageDisplayName(currentAssetPackage);
            }

            // Two layouts are used. When not logged in or no workspace is open, only the product
            // and file name appear. Otherwise the project name and a source kind are added.
            if (!apm.IsLogin || workspace == null)
            {
                formatString = (!filename.IsNullOrEmpty() ? Strings.MainWindow_Title_NotLogin_FileLoaded_StringFormat : Strings.MainWindow_Title_NotLogin_FileNotLoaded_StringFormat);
                title = formatString.FormatWith(new
                {
                    Config.ProductName,
                    filename
                });
            }
            else
            {
                formatString = Strings.MainWindow_Title_HasLogin_StringFormat;

                var project = (workspace == null) ? Strings.MainWindow_Title_ProjectNotCreated : workspace.Name;
                // Without a loaded file, a placeholder label stands in, so the title never shows
                // an empty file slot.
                var filelabel = (filename.IsNullOrEmpty()) ? Strings.MainWindow_Title_FileNotLoaded : filename;

                // The values are passed to FormatWith as an anonymous object, so the format string
                // has to use these member names: ProductName, project, sourceType and filelabel.
                title = formatString.FormatWith(new
                {
                    Config.ProductName,
                    project,
                    sourceType = currentAssetPackage?.isNetworkStream == true ? "Network Stream" : "File",
                    filelabel
                });
            }

            /// Application.Curent.Dispatcher 通常是主窗口 Dispatcher. 在 MainWindow.xaml.cs 写成 mainWindow.Dispatcher 更严谨一些（更严谨地处理了多窗口情形）
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The title is fully built before dispatch. Only this assignment is queued to the
                // UI thread, so the method can be called off the UI thread without touching the
                // window directly.
                mainWindow.Title = title;
            }));
        }

        public void CloseAllWindowsExceptMainAndToolWindows()
        {
            if (notForMainInstance) return;

            var app = Application.Current;
            var im = InstanceManager.Instance;

            // Skips the main windows, the hidden parent window and the docking framework's
            // floating, overlay and navigator windows, so docked tool layouts survive. Everything
            // else is closed if it is visible.
            foreach (var window in app.Windows)
            {
                if (window == app.MainWindow) continue;
                if (window == mainWindow) continue;
                if (window == im.hiddenParentWindow) continue;

                if (window is LayoutAnchorableFloatingWindowControl
                    || window is LayoutDocumentFloatingWindowControl
                    || window is LayoutFloatingWindowControl
                    || window is OverlayWindow
                    || window is NavigatorWindow
                    || window is TaskbarWinHiddenWindow
                    )
                {
                    continue;
                }

                // Windows that are already hidden are left open. This pass only closes what the
                // user can currently see.
                if (!(window is Window win)) continue;
                if (!win.IsVisible) continue;

                win.Close();
            }
        }

        public void OpenOnlineActivationDialog()
        {
            var o = new OnlineActivation();
            var wr = RWindow.WindowWrapperForDialog(o, mainWindowAsOwner);
            // The dialog opens at exactly its minimum size of 540 by 300. With manual sizing it
            // keeps that size rather than growing to fit its content.
            wr.MinWidth = 540;
            wr.MinHeight = 300;
            wr.Width = wr.MinWidth;
            wr.Height = wr.MinHeight;
            wr.SizeToContent = SizeToContent.Manual;

            wr.Title = Strings.OnlineActivation_WindowTitle;

            // Modal: this call blocks until the activation dialog is closed.
            wr.ShowDialog();
        }

        public void ShowLicenseExpireOrAboutToExpireNotice_ForServerLicense() =>
            ShowLicenseExpireOrAboutToExpireNotice(forServerLicense: true);
        public void ShowLicenseExpireOrAboutToExpireNotice(bool forServerLicense = false)
        {
            var apm = AnnotationProjectManager.Instance;

            // The server variant needs the per-user settings store, because that store holds its
            // "show again" flag.
            if (forServerLicense && apm.usersSettingsManager.CurrentIrisSettingsStoreToDB is null) return;

            bool isExpired = false;

            string title = "";
            string content = null;

            if (forServerLicense)
            {
                if (!apm.IsLogin) return;

                var iss = apm.usersSettingsManager.CurrentIrisSettingsStoreToDB;
                var license = apm.CurrentLoggedInLicenseStatus;

                // Any notice type other than None and Expired falls through as an about-to-expire
                // warning.
                switch (license.licenseNoticeType)
                {
                    case AnnotationProjectManager.LicenseStatus.LicenseNoticeType.None:
                        // When the server reports nothing to warn about, the flag is reset to true
                        // so that a later warning is shown again, even if it was dismissed
                        // earlier.
                        if (iss is not null) iss.showLicenseExpireOrIsAboutToExpireNotice = true;
                        return;
                    case AnnotationProjectManager.LicenseStatus.LicenseNoticeType.Expired:
                        isExpired = true;
                        break;
                }

                // The notice is shown only while the stored flag is true. A missing store or a
                // cleared flag ends the method here.
                if (iss?.showLicenseExpireOrIsAboutToExpireNotice != true) return;

                if (isExpired)
                {
                    title = Strings.LicenseExpired_ForServerLicense_Notice_MessageBoxTitle;
                    content = string.Format(Strings.LicenseExpired_ForServerLicense_Notice_MessageBoxContent_StringFormat,
                        Config.SalesContactEmail);
                }
                else
                {
                    title = Strings.LicenseDaysLeftWarning_ForServerLicense_Notice_MessageBoxTitle;
                    // Days left are rounded up for display, so 2.3 days reads as "3". If the
                    // server gives no value, an empty string is used instead.
                    content = string.Format(Strings.LicenseDaysLeftWarning_ForServerLicense_Notice_MessageBoxContent_StringFormat,
                        license.licenseDaysLeft.HasValue ? Math.Ceiling(license.licenseDaysLeft.Value).ToString() : "",
                        Config.SalesContactEmail);
                }
            }
            else // local license
            {
                // license is expired
                if (!LicenseMgr.Instance().HasValidLicense)
                {
                    // An invalid license skips the days check below and goes straight to the "show
                    // again" flag gate, as expired.
                    isExpired = true;
                }
                // license is not expired, but is about to expire
                else if (LicenseDaysLeft > 14)
                {
                    // reset the notice, so that next time it will show the notice
                    appSet.general.showLicenseLeftWarning = true;
                    // The reset is saved right away, so the next run starts with the warning
                    // enabled again.
                    appSet.Save();

                    return;
                }

                // do not show notice if "Don't show it again" is checked
                if (!appSet.general.showLicenseLeftWarning) return;

                // This branch is reached only with an invalid license or with at most 14 days
                // left. For example, 20 days left takes the reset branch above, while 10 days left
                // shows the warning here.
                if (isExpired)
                {
                    title = Strings.LicenseExpired_Notice_MessageBoxTitle;
                    content = string.Format(Strings.LicenseExpired_Notice_MessageBoxContent_StringFormat,
                        _AXPlayer.HostID, Config.SalesContactEmail);
                }
                else
                {
                    title = Strings.LicenseDaysLeftWarning_Notice_MessageBoxTitle;
                    content = string.Format(Strings.LicenseDaysLeftWarning_Notice_MessageBoxContent_StringFormat,
                        _AXPlayer.HostID, LicenseDaysLeft, Config.SalesContactEmail);
                }
            }

            // isGUIMode() returns false, so this returns before any box is built, after the flag
            // resets above have already happened.
            if (!isGUIMode()) return;

            var cmb = new CustomMessageBox() { Title = title };

            var tb = new TextBlock()
            {
                Text = content,
                Margin = new Thickness(0, 0, 0, 20),
                TextWrapping = TextWrapping.Wrap
            };
            cmb.Content = tb;

            cmb.Width = 400;
            // Fixed width of 400 with height fitted to the wrapped text.
            cmb.SizeToContent = SizeToContent.Height;

            cmb.icon = isExpired ? MessageBoxImage.Error : MessageBoxImage.Warning;

            // The button labels are swapped on purpose: the OK result carries the "Don't show
            // again" label and the Cancel result is labelled OK. Only the OK result changes the
            // stored flag.
            cmb.TEXT_Okay = Strings.DontShowAgain;
            cmb.TEXT_Cancel = Strings.OK;

            cmb.button = MessageBoxButton.OKCancel;

            cmb.Owner = mainWindowAsOwner;

            cmb.CanMaximize = false;
            cmb.CanMinimize = false;

            // Choosing "Don't show again" clears the flag in the same store that the gate above
            // reads: the per-user DB settings for the server license, and the saved app settings
            // for the local license.
            if (cmb.ShowDialog() == MessageBoxResult.OK)
            {
                if (forServerLicense)
                {
                    var iss = apm.usersSettingsManager.CurrentIrisSettingsStoreToDB;
                    if (iss is not null) iss.showLicenseExpireOrIsAboutToExpireNotice = false;
                }
                else
                {
                    appSet.general.showLicenseLeftWarning = false;
                    appSet.Save();
                }
            }
        }

        public void ShowLicenseExpiredNotice()
        {
            var appSettings = AppSettingsManager.Instance.data;

            // A box is built only for an invalid local license. It has no "show again" flag, so
            // nothing is persisted.
            if (!LicenseMgr.Instance().HasValidLicense)
            {
                var cmb = new CustomMessageBox();

                cmb.Title = Strings.LicenseExpired_Notice_MessageBoxTitle;

                string message = string.Format(Strings.LicenseExpired_Notice_MessageBoxContent_StringFormat,
                    _AXPlayer.HostID, Config.SalesContactEmail);
                var tb = new TextBlock()
                {
                    Text = message,
                    Margin = new Thickness(0, 0, 0, 20),
                    TextWrapping = TextWrapping.Wrap
                };
                cmb.Content = tb;
                cmb.Width = 400;
                cmb.SizeToContent = SizeToContent.Height;

                cmb.icon = MessageBoxImage.Error;
                cmb.TEXT_Okay = Strings.OK;
                cmb.button = MessageBoxButton.OK;
                cmb.Owner = mainWindowAsOwner;

                cmb.CanMaximize = false;
                cmb.CanMinimize = false;

                // Both GUI checks must pass before the box is shown. Otherwise the box is created
                // but never displayed.
                if (isGUIMode() && Instance().isGUIMode())
                {
                    cmb.ShowDialog();
                }
            }
        }

        public bool IsAnyVisibleMessaingWindow()
        {
            var mdm = MainDockingManager.Instance();
            var gimPanel = mdm.GetPanel(MainDockingManager.AppDockPanel.PanelID.GeneralInstantMessaging);
            var imPanel = mdm.GetPanel(MainDockingManager.AppDockPanel.PanelID.InstantMessaging);
            // Both messaging panels must have live anchorables. If either is missing, the method
            // reports nothing as visible.
            if (gimPanel.actualLayoutAnchorable == null || imPanel.actualLayoutAnchorable == null)
                return false;

            var isAnyVisible = gimPanel.actualLayoutAnchorable.IsVisible || imPanel.actualLayoutAnchorable.IsVisible;
            return isAnyVisible;
        }
        public void ShowHideAllMessagingWindow()
        {
            var mdm = MainDockingManager.Instance();
            var gimPanel = mdm.GetPanel(MainDockingManager.AppDockPanel.PanelID.GeneralInstantMessaging);
            var imPanel = mdm.GetPanel(MainDockingManager.AppDockPanel.PanelID.InstantMessaging);
            if (gimPanel.actualLayoutAnchorable == null || imPanel.actualLayoutAnchorable == null)
                return;

            // The two panels toggle together. If one is visible and the other hidden, both get
            // hidden. Both are shown only when neither is visible.
            var isAnyVisible = IsAnyVisibleMessaingWindow();
            if (isAnyVisible)
            {
                mdm.HidePanel(gimPanel);
                mdm.HidePanel(imPanel);
            }
            else
            {
                mdm.ShowPanel(gimPanel);
                mdm.ShowPanel(imPanel);
            }
        }

        public bool IsAnyVisibleCurioWindow()
        {
            var mdm = MainDockingManager.Instance();

            // Panels that are missing or not yet materialized are skipped. The first visible one
            // ends the scan with true.
            foreach (var curioPanelID in CurioPanelIDs)
            {
                var curioPanel = mdm.GetPanel(curioPanelID);
                if (curioPanel == null || curioPanel.actualLayoutAnchorable == null)
                    continue;

                if (curioPanel.actualLayoutAnchorable.IsVisible)
                {
                    return true;
                }
            }

            return false;
        }
        public void ShowHideAllCurioWindow()
        {
            var mdm = MainDockingManager.Instance();

            // The query is deferred, so GetPanel runs again when ForEach enumerates it, and null
            // panels are filtered at that point.
            var allCurioPanels = CurioPanelIDs
                .Select(panelID => mdm.GetPanel(panelID)).Where(panel => panel != null);

            // Same rule as for messaging: any one visible curio panel causes all of them to be
            // hidden.
            var isAnyVisible = IsAnyVisibleCurioWindow();
            if (isAnyVisible)
            {
                allCurioPanels.ForEach((panel) => mdm.HidePanel(panel));
            }
            else
            {
                allCurioPanels.ForEach((panel) => mdm.ShowPanel(panel));
            }
        }

        public void DoActionMayDisruptPlayback(Action action, Action cancelAction = null, string promptTitle = null, string promptContent = null)
        {
            bool playStateDidChange = false;

            // Without a disruptive state, the action runs directly with no prompt and no pause.
            if (isCurrentStateMayDisruptPlayback)
            {
                string realPromptTitle = promptTitle;
                // Empty or null title and content fall back to built-in English defaults.
                if (realPromptTitle.IsNullOrEmpty())
                    realPromptTitle = "Disrupt Playback";

                string realPromptContent = promptContent;
                if (realPromptContent.IsNullOrEmpty())
                    realPromptContent = "The playback will be disrupted. Do you want to continue?";

                // Cancel runs cancelAction and skips the action entirely. Any other outcome,
                // including non-GUI mode where no box is shown, pauses and then runs the action.
                if (isGUIMode() && MessageBox.Show(mainWindowAsOwner, realPromptContent, realPromptTitle, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
                {
                    if (cancelAction != null)
                        cancelAction();

                    return;
                }
                else
                {
                    playStateDidChange = true;
                }
            }

            if (playStateDidChange)
            {
                // The pause happens before the action, so the action never runs while playback is
                // still going in a disruptive state.
                Pause();
            }

            if (action != null)
                action();
        }

        public string GenerateProductString()
        {
            ProductInfoClass productInfo = new ProductInfoClass()
            {
                CompanyFolderName = CommonClass.Config.NEW_COMPANY_FOLDER_NAME,
                ProductFolderName = "Iris",
                ProductInfo = Config.ProductInfo
            };

            // The product info is serialized to a JSON string, with the product folder name fixed
            // in code and the other fields taken from configuration.
            return JsonConvert.SerializeObject(productInfo);
        }

        public uint SetControlTC_FromCurrentSetting()
        {
            // The configured start timecode parts are narrowed to short and applied without
            // overriding the drop-frame mode. The uint result of SetControlTC is returned
            // unchanged.
            var config_controlTC = AppSettingsManager.Instance.data.playback.controlTimeCodeStart;
            return SetControlTC(
                    (short)config_controlTC.hour,
                    (short)config_controlTC.min,
                    (short)config_controlTC.sec,
                    (short)config_controlTC.frame,
                    SetControlTC_DropFrameMode.NotOverride,
                    false
                );
        }

        public long GetDisplayFrameNo(long frameNo)
        {
            var appSettings = AppSettingsManager.Instance.data;

            // Adds the display offset. With firstFrameNumberForDisplay set to 1, internal frame 0
            // displays as 1.
            return frameNo + appSettings.playback.firstFrameNumberForDisplay;
        }
        public long GetFrameNoFromDisplayFrameNo(long frameNo)
        {
            var appSettings = AppSettingsManager.Instance.data;

            // Exact inverse of GetDisplayFrameNo: display frame 1 with an offset of 1 maps back to
            // frame 0, so the two always round-trip.
            return frameNo - appSettings.playback.firstFrameNumberForDisplay;
        }

        /// <summary>
        /// True when the start arguments carry a web media-match start config.
        /// </summary>
        public bool isForMediaMatchWeb => InstanceManager.Instance.args.mediaMatchForWebStartConfig != null;

        public bool isGUIMode()
        {
            // Returns false unconditionally, so every check on it in this class takes its non-GUI
            // branch.
            return false;
        }

        void SetVideoActiveLineNumber(int? value, bool isForEndLineNumber = false)
        {
            if (notForMainInstance) return;

            // Does nothing when no asset is loaded or it has no video track properties.
            var vt = currentAssetPackage?.getVideoTrackFileSequenceProperties();
            if (vt == null) return;

            // A null value clears the bound. The two Clear methods below pass null through the
            // Start and End wrappers.
            if (isForEndLineNumber)
                vt.endActiveLineNumber = value;
            else
                vt.startActiveLineNumber = value;

            // The order matters: the change is saved first, then the metadata is rebuilt, then
            // validated. Listeners are notified last, so they see the validated metadata.
            AnnotationProjectManager.Instance.projectManager.FireSaveAssetsPackageChangesToDB();
            AssetMetadataManager.Instance.GetVideoActiveLineNumbersMetadata(assetMetadata);
            ValidationManager.Instance.ValidateVideoActiveLineNumbers();

            Instance()?.OnPropertyChanged("assetMetadata");
        }
        public void SetVideoActiveLineNumberStart(int? value)
        {
            SetVideoActiveLineNumber(value);
        }
        public void SetVideoActiveLineNumberEnd(int? value)
        {
            SetVideoActiveLineNumber(value, true);
        }
        public void ClearStartActiveLineOfVideo()
        {
            SetVideoActiveLineNumberStart(null);
        }
        public void ClearEndActiveLineOfVideo()
        {
            SetVideoActiveLineNumberEnd(null);
        }

        public List<AudioTrackLoudnessParams> GetAllAudioTrackLoudnessParams_Output()
        {
            var rst = new List<AudioTrackLoudnessParams>();

            var appSettings = AppSettingsManager.Instance.data;

            // The list stays empty unless custom output configs are enabled and at least one
            // config exists.
            if (appSettings.loudnessMonitor.EnableOutputLoudnessMeasurement_FromCustomConfigs)
            {
                var allCs = appSettings.loudnessMonitor.OutputLoudnessMeasurementConfigs;
                if (!allCs.IsNullOrEmpty())
                {
                    // Only enabled configs are kept, and the loop index counts positions among
                    // them. For configs A (enabled), B (disabled) and C (enabled), index 0 is
                    // named A and index 1 is named C.
                    var cs = allCs.Where((c) => c.IsEnabled).ToList();
                    for (int i=0; i<cs.Count; i++)
                    {
                        var t = GetAudioTrackLoudnessParams((ulong)i, true, true);
                        // Indexes for which no params are returned are skipped, so the list can be
                        // shorter than the number of enabled configs.
                        if (t != null)
                        {
                            t.description = cs[i].Name;
                            rst.Add(t);
                        }
                    }
                }
            }

            return rst;
        }
    }
}
