using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Controls.CustomMessageBox;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using static IXVELIO.Util.Logger;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerController : AXPlayerWrapper
    {
        // LoadFinishedClosure and LoadErrorClosure are decompiler closure classes of the load-file lambdas that
        // AXPlayerController.OpenFile.cs holds in readable form (the 32-bit notice, mark in/out and
        // start position seeks, auto-play); nothing creates them and their outer closures
        // (loadingDialogClosure.openClosure.loadClosure) exist nowhere, so they are not compiled.
#if DECOMPILED_CLOSURES
        private sealed partial class LoadFinishedClosure
        {
            internal void ApplyPackagePositions()
            {
                // Shown only on 32-bit builds for files flagged higher than HD, and only while the
                // user has not opted out through the setting below.
                if (!Config.IS_64_BIT_BUILD && loadingDialogClosure.openClosure.loadClosure.controller.isHigherThanHDFiles && appSet.general.showPlayHigherThanHD_in_32bitPlayer_Notice)
                {
                    CustomMessageBox noticeBox = new CustomMessageBox();
                    noticeBox.Title = CommonControls.resources.Strings.PlayHigherThanHD_in_32bitPlayer_Notice_MessageBoxTitle;
                    TextBlock noticeText = new TextBlock()
                    {
                        Text = CommonControls.resources.Strings.PlayHigherThanHD_in_32bitPlayer_Notice_MessageBoxContent,
                        Margin = new Thickness(0, 0, 0, 20),
                        TextWrapping = TextWrapping.Wrap
                    };
                    noticeBox.Content = noticeText;
                    noticeBox.Width = 400;
                    noticeBox.SizeToContent = SizeToContent.Height;
                    noticeBox.icon = MessageBoxImage.Exclamation;
                    // The labels are swapped on purpose: the OK result carries the "don't show
                    // again" text, so only that button turns the notice off; the Cancel button
                    // reads as a plain OK.
                    noticeBox.TEXT_Okay = CommonControls.resources.Strings.DontShowAgain;
                    noticeBox.TEXT_Cancel = CommonControls.resources.Strings.OK;
                    noticeBox.button = MessageBoxButton.OKCancel;
                    noticeBox.Owner = loadingDialogClosure.loadingDialog;
                    noticeBox.CanMaximize = false;
                    noticeBox.CanMinimize = false;
                    // Outside GUI mode the dialog is never shown, so the setting stays unchanged
                    // and the notice can appear again on a later load.
                    if (loadingDialogClosure.openClosure.loadClosure.controller.isGUIMode() && noticeBox.ShowDialog() == MessageBoxResult.OK)
                    {
                        appSet.general.showPlayHigherThanHD_in_32bitPlayer_Notice = false;
                        appSet.Save();
                    }
                }

                // A volume stored in the asset package wins; with none stored, the player's
                // current volume is written back so the package always holds a value after this
                // step.
                if (loadingDialogClosure.openClosure.loadClosure.assetPackage.volume.HasValue)
                {
                    loadingDialogClosure.openClosure.loadClosure.controller.volume = loadingDialogClosure.openClosure.loadClosure.assetPackage.volume.Value;
                }
                else
                {
                    loadingDialogClosure.openClosure.loadClosure.assetPackage.volume = loadingDialogClosure.openClosure.loadClosure.controller.volume;
                }

                // Both positions start at the play start frame as it stands now, before any mark
                // in below can move it.
                loadingDialogClosure.openClosure.loadClosure.controller.positionForTrack = loadingDialogClosure.openClosure.loadClosure.controller.playStartFrame;
                loadingDialogClosure.openClosure.loadClosure.controller.currentPosition = loadingDialogClosure.openClosure.loadClosure.controller.playStartFrame;

                AssetPackage.MarkInOutPosition markInPosition = loadingDialogClosure.openClosure.loadClosure.assetPackage.markInPosition;
                // A mark in already set as a frame is kept; the stored position is converted only
                // when no frame exists and it is not marked handled. Timecode is tried first, then
                // control timecode, then time, and only the first non-empty one is used.
                if (!loadingDialogClosure.openClosure.loadClosure.assetPackage.markIn.HasValue && markInPosition != null && !markInPosition.handled)
                {
                    long? markInFrame = null;
                    if (!markInPosition.timecode.IsNullOrEmpty(false))
                    {
                        markInFrame = loadingDialogClosure.openClosure.loadClosure.controller.GetFrameNoBySearch(SearchTC_Mode.TCR_BLOCKING, markInPosition.timecode);
                    }
                    else if (!markInPosition.controlTimecode.IsNullOrEmpty(false))
                    {
                        markInFrame = loadingDialogClosure.openClosure.loadClosure.controller.GetFrameNoBySearch(SearchTC_Mode.CTC_BLOCKING, markInPosition.controlTimecode);
                    }
                    else if (!markInPosition.time.IsNullOrEmpty(false))
                    {
                        markInFrame = loadingDialogClosure.openClosure.loadClosure.controller.GetFrameNoBySearch(SearchTC_Mode.TIME_BLOCKING, markInPosition.time);
                    }
                    // A search that yields no frame leaves markIn unset, so playStartFrame keeps
                    // its earlier value.
                    if (markInFrame.HasValue)
                    {
                        loadingDialogClosure.openClosure.loadClosure.assetPackage.markIn = markInFrame;
                    }
                }

                AssetPackage.MarkInOutPosition markOutPosition = loadingDialogClosure.openClosure.loadClosure.assetPackage.markOutPosition;
                // Same rule as mark in: an existing frame wins, and the sources are tried in the
                // order timecode, control timecode, time.
                if (!loadingDialogClosure.openClosure.loadClosure.assetPackage.markOut.HasValue && markOutPosition != null && !markOutPosition.handled)
                {
                    long? markOutFrame = null;
                    if (!markOutPosition.timecode.IsNullOrEmpty(false))
                    {
                        markOutFrame = loadingDialogClosure.openClosure.loadClosure.controller.GetFrameNoBySearch(SearchTC_Mode.TCR_BLOCKING, markOutPosition.timecode);
                    }
                    else if (!markOutPosition.controlTimecode.IsNullOrEmpty(false))
                    {
                        markOutFrame = loadingDialogClosure.openClosure.loadClosure.controller.GetFrameNoBySearch(SearchTC_Mode.CTC_BLOCKING, markOutPosition.controlTimecode);
                    }
                    else if (!markOutPosition.time.IsNullOrEmpty(false))
                    {
                        markOutFrame = loadingDialogClosure.openClosure.loadClosure.controller.GetFrameNoBySearch(SearchTC_Mode.TIME_BLOCKING, markOutPosition.time);
                    }
                    if (markOutFrame.HasValue)
                    {
                        loadingDialogClosure.openClosure.loadClosure.assetPackage.markOut = markOutFrame;
                    }
                }

                if (loadingDialogClosure.openClosure.loadClosure.assetPackage.markIn.HasValue)
                {
                    loadingDialogClosure.openClosure.loadClosure.controller.playStartFrame = loadingDialogClosure.openClosure.loadClosure.assetPackage.markIn.Value;
                }
                if (loadingDialogClosure.openClosure.loadClosure.assetPackage.markOut.HasValue)
                {
                    loadingDialogClosure.openClosure.loadClosure.controller.playEndFrame = loadingDialogClosure.openClosure.loadClosure.assetPackage.markOut.Value;
                }
                // Raised for both properties even when neither mark was set, so bindings always
                // refresh after a load.
                loadingDialogClosure.openClosure.loadClosure.controller.OnPropertyChanged("playStartFrame");
                loadingDialogClosure.openClosure.loadClosure.controller.OnPropertyChanged("playEndFrame");

                // The start position is handled once; the handled flag stops a later pass from
                // seeking again. A frame number wins over timecode, control timecode and time.
                // Unlike the blocking mark lookups, these searches use the non-blocking modes.
                AssetPackage.StartPosition startPosition = loadingDialogClosure.openClosure.loadClosure.assetPackage.startPosition;
                if (startPosition != null && !startPosition.handled)
                {
                    if (startPosition.frame.HasValue)
                    {
                        loadingDialogClosure.openClosure.loadClosure.controller.Search(0, 0, 0, 0, SearchTC_Mode.FRAME, startPosition.frame.Value);
                        doSearch = true;
                    }
                    else if (!startPosition.timecode.IsNullOrEmpty(false))
                    {
                        loadingDialogClosure.openClosure.loadClosure.controller.SearchByTimeOrTimecodeString(SearchTC_Mode.TCR_NON_BLOCKING, startPosition.timecode);
                        doSearch = true;
                    }
                    else if (!startPosition.controlTimecode.IsNullOrEmpty(false))
                    {
                        loadingDialogClosure.openClosure.loadClosure.controller.SearchByTimeOrTimecodeString(SearchTC_Mode.CTC_NON_BLOCKING, startPosition.controlTimecode);
                        doSearch = true;
                    }
                    else if (!startPosition.time.IsNullOrEmpty(false))
                    {
                        loadingDialogClosure.openClosure.loadClosure.controller.SearchByTimeOrTimecodeString(SearchTC_Mode.TIME_NON_BLOCKING, startPosition.time);
                        doSearch = true;
                    }
                    // Set even when every field is empty, so an empty start position is not
                    // revisited.
                    startPosition.handled = true;
                }
            }

            /// <summary>
            /// Runs after the load work: calls the optional hook, hides the loading dialog, then
            /// decides whether to start playback.
            /// </summary>
            internal void StartPlaybackAfterLoad()
            {
                if (loadingDialogClosure.openClosure.loadClosure.methodBeforePlay != null)
                {
                    loadingDialogClosure.openClosure.loadClosure.methodBeforePlay?.Invoke();
                }
                loadingDialogClosure.loadingDialog.Hide();

                InstanceManager instanceManager = Singleton<InstanceManager>.Instance;
                // A forced play request is honoured once and skips the auto-play check, so it
                // plays even when a start seek ran or auto-play is off.
                if (!instanceManager.currentReceivedArgs.forcePlay_HANDLED && instanceManager.currentReceivedArgs.forcePlay)
                {
                    // The flag is read from currentReceivedArgs but written to args; the read and
                    // the write go through different members.
                    instanceManager.args.forcePlay_HANDLED = true;
                    loadingDialogClosure.openClosure.loadClosure.controller.Play(1, 1, false);
                    return;
                }

                // A start-position seek blocks auto-play, so the player rests on the requested
                // point. Auto-play also needs the setting on and the asset not disabling it.
                if (!doSearch && appSet.playback.autoPlayOnLoad && !loadingDialogClosure.openClosure.loadClosure.disableAutoPlay)
                {
                    // The two log items around Play record how long the playback start took within
                    // the load statistics.
                    loadingDialogClosure.openClosure.loadClosure.stats.LogItems.Add(new LoadFileProcessingTimeStatisticsLogItem() { Description = "Starting playback", LogTime = DateTime.Now });
                    loadingDialogClosure.openClosure.loadClosure.controller.Play(1, 1, false);
                    loadingDialogClosure.openClosure.loadClosure.stats.LogItems.Add(new LoadFileProcessingTimeStatisticsLogItem() { Description = "Playback started", LogTime = DateTime.Now });
                }
            }
        }

        private sealed class LoadErrorClosure
        {
            public string msg;
            public LoadFinishedClosure loadFinished;

            /// <summary>
            /// Logs msg as an error through the player's log handler; nothing is logged when no
            /// handler is set.
            /// </summary>
            internal void LogError()
            {
                loadFinished.loadingDialogClosure.openClosure.loadClosure.controller.logHandler?.LogData(msg, LogState.Error, null, false);
            }
        }
#endif
    }
}
