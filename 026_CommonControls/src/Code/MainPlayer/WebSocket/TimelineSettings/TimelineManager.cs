/*
 * Handles timeline requests that come through the WAMP host. Two setters toggle whether asset
 * errors from waveforms or vectorscope are logged to the timeline. Two export methods fill an
 * ExportErrorsResult from the player controller's AssetsErrorsManager. The setters update the
 * in-memory settings at once and queue a save on the WPF application dispatcher. Both exports
 * require an open asset package on the controller.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AssetsErrors;
using System;
using System.Collections.Generic;

namespace CommonControls.Code.MainPlayer.WebSocket.TimelineSettings
{
    public class TimelineManager
    {
        private WampHostManager wampHostManager;

        AppSettingsManager appSettingsMgr = AppSettingsManager.Instance;
        StateSettingsManager stateSettingsMgr = StateSettingsManager.Instance;

        public TimelineManager(WampHostManager inWampHostManager)
        {
            this.wampHostManager = inWampHostManager;
        }

        public void SetAssetsErrorsLogToTimeline_Waveforms(bool value)
        {
            AppSettings appSet = appSettingsMgr.data;
            AppSettings.TimelineSettings timelineSettings = appSet.timeline;

            // Only a changed value leads to a Save call, so repeating the same value queues
            // nothing.
            if (timelineSettings.assetsErrorsLogToTimeline_Waveforms != value)
            {
                timelineSettings.assetsErrorsLogToTimeline_Waveforms = value;

                // BeginInvoke queues Save on the dispatcher thread and returns without waiting.
                // The flag is already set before the save runs, so readers see the new value at
                // once.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    appSet.Save();
                }));
            }
        }

        /// <summary>
        /// Same flow as the waveform setter, applied to the vectorscope flag.
        /// </summary>
        public void SetAssetsErrorsLogToTimeline_Vectorscope(bool value)
        {
            AppSettings appSet = appSettingsMgr.data;
            AppSettings.TimelineSettings timelineSettings = appSet.timeline;

            if (timelineSettings.assetsErrorsLogToTimeline_Vectorscope != value)
            {
                timelineSettings.assetsErrorsLogToTimeline_Vectorscope = value;

                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    appSet.Save();
                }));
            }
        }

        /// <summary>
        /// Reports failure in the result rather than by throwing. Success becomes true only after
        /// fileName, fileContent and fileExtension are all filled. On any exception a generic
        /// message is added, Success stays false and ErrorCode stays null.
        /// </summary>
        public ExportErrorsResult ExportErrors_Waveforms()
        {
            ExportErrorsResult r = new ExportErrorsResult();

            try
            {
                // Checked first because the export file name is built from the current package.
                // ErrorCode is set only on this early return.
                if (wampHostManager.axPlayerController.currentAssetPackage == null)
                {
                    r.ErrorCode = ExportErrorsResult.eErrorCode.AssetPackageNotOpened;
                    r.ErrMsgs.Add("Asset package not opened.");
                    return r;
                }

                // Calls AXPlayerWrapper -> AssetsErrorsManager.cs
                AssetsErrorsManager assEr = wampHostManager.axPlayerController.assetsErrorsManager;
                r.fileName = assEr.Get_VideoError_Waveforms_Export_FileName(wampHostManager.axPlayerController.currentAssetPackage);

                AssetsErrorsManager.ExportErrorsContentData contentData = assEr.Get_VideoError_Waveforms_Export_FileContent();

                // ToString turns the content into text, so fileContent carries the whole export as
                // one string.
                r.fileContent = contentData.content.ToString();
                r.fileExtension = contentData.fileExtension;

                r.Success = true;
            }
            catch (Exception)
            {
                r.ErrMsgs.Add("Failed to export errors");
            }

            return r;
        }

        /// <summary>
        /// Same flow as ExportErrors_Waveforms, but uses the vectorscope file name and content
        /// getters.
        /// </summary>
        public ExportErrorsResult ExportErrors_Vectorscope()
        {
            ExportErrorsResult r = new ExportErrorsResult();

            try
            {
                if (wampHostManager.axPlayerController.currentAssetPackage == null)
                {
                    r.ErrorCode = ExportErrorsResult.eErrorCode.AssetPackageNotOpened;
                    r.ErrMsgs.Add("Asset package not opened.");
                    return r;
                }

                // Calls AXPlayerWrapper -> AssetsErrorsManager.cs
                AssetsErrorsManager assEr = wampHostManager.axPlayerController.assetsErrorsManager;
                r.fileName = assEr.Get_VideoError_Vectorscope_Export_FileName(wampHostManager.axPlayerController.currentAssetPackage);

                AssetsErrorsManager.ExportErrorsContentData contentData = assEr.Get_VideoError_Vectorscope_Export_FileContent();

                r.fileContent = contentData.content.ToString();
                r.fileExtension = contentData.fileExtension;

                r.Success = true;
            }
            catch (Exception)
            {
                r.ErrMsgs.Add("Failed to export errors");
            }

            return r;
        }

        /// <summary>
        /// Result returned to the caller of an export. ErrMsgs starts as an empty list, so messages
        /// can be added or read without a null check. ErrorCode is nullable, so null means no coded
        /// reason was given.
        /// </summary>
        public class ExportErrorsResult
        {
            public bool Success { get; set; }
            public eErrorCode? ErrorCode { get; set; }
            public List<string> ErrMsgs { get; set; }
            public string fileName { get; set; }
            public string fileContent { get; set; }
            public string fileExtension { get; set; }

            public ExportErrorsResult()
            {
                this.ErrMsgs = new List<string>();
            }

            public enum eErrorCode
            {
                Unknown = 0,
                AssetPackageNotOpened = 1
            }
        }
    }
}
