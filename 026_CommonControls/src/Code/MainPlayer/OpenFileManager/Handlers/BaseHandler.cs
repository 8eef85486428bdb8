/*
 * Defines the contract that each open-file handler implements and the result it returns. A caller
 * passes a path, optional ExtendedParams and an openDirectly flag to TryOpen. The handler answers
 * with a HandlerResult whose Status says whether it took the file, needs a choice, failed, skipped
 * it or already opened it itself. ExtendedParams carries handler-specific options as JSON tagged
 * with a HandlerType, so a handler can ignore options meant for another one. GetNewAssetPackage
 * builds the starting package that asset-producing handlers fill in, seeded from the current state
 * and app settings.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Encompass;
using CommonControls.Code.MainPlayer.ISRReport;
using CommonControls.Code.MainPlayer.Playlist;
using System;
using System.Collections.Generic;
using Ionic.Zip;
using Newtonsoft.Json;
using Microsoft.Win32;
using CommonControls.Code.MainPlayer.AnnotationProject;
using System.Windows;
using CommonControls.Code.MainPlayer.DolbyVision;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.WebSocket.Services;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Windows.Documents;
using Xceed.Wpf.AvalonDock.Controls;
using System.Windows.Controls;
using Xceed.Wpf.AvalonDock.Layout;
using Xceed.Wpf.AvalonDock;
using System.Windows.Forms;

namespace CommonControls.Code.MainPlayer.OpenFileManager.Handlers
{
    /// <summary>
    /// Outcome of one TryOpen call. Only the fields a given handler sets carry meaning; the rest
    /// stay null or at their defaults.
    /// </summary>
    public class HandlerResult
    {
        #region Enums

        /// <summary>
        /// SKIP lets the caller move on to another handler. HANDLED_ALREADY is what the handlers
        /// here return after another manager has already opened the file, with no AssetPackage set.
        /// </summary>
        public enum ReturnState
        {
            HANDLED,
            HANDLED_BUT_WAITING_SELECTION,
            HANDLED_WITH_ERROR,
            SKIP,
            HANDLED_ALREADY
        }

        #endregion

        #region Public properties

        public BaseHandler.HandlerType HandlerType { get; set; }
        public ReturnState Status { get; set; }
        public List<string> ErrMsgs { get; set; }
        public AssetPackage AssetPackage { get; set; }
        public object ExtData { get; set; }
        public object ExtData2 { get; set; }
        public object HandlerResultCode { get; set; }

        #endregion

        #region Constructor

        public HandlerResult()
        {
            // ErrMsgs starts empty rather than null, so handlers can Add or AddRange to it without
            // a check.
            ErrMsgs = new List<string>();
        }

        #endregion

    }
    public abstract class BaseHandler
    {
        #region Public classes

        public class ExtendedParams
        {
            public HandlerType HandlerType { get; set; }
            /// <summary>
            /// Only the handler whose Type equals HandlerType deserializes this. DCPHandler reads
            /// it as its TryOpenParams.
            /// </summary>
            public string ParamsInJson { get; set; }
            public bool getAssetPackageOnly { get; set; }
            public bool forProjectUse { get; set; }
            public bool forDolbyVisionMetaXml { get; set; }
        }

        #endregion

        #region Enums

        public enum HandlerType
        {
            General, //the fallback one
            AS02,
            AppleReference,
            DCP,
            IMF,
            DolbyVisionMetaXml,
            Encompass,
            Quamero,
            Obrero,
            Baton,
            Aurora,
            QScan,
            TelestreamCloud,
            IrisJson,
            IrisXml,
            M3U8,
            NetworkStream
        }

        #endregion

        #region Public methods
        
        public abstract HandlerResult TryOpen(string filePath, ExtendedParams extParmas = null, bool openDirectly = false);

        public static AssetPackage GetNewAssetPackage(string openFilePath)
        {
            // The embedded audio and subtitle switches are copied from the saved state settings.
            // The subtitle pre-processing and deep-scan switches come from the app settings below.
            var stateSettings = StateSettingsManager.Instance.data;
            // One empty audio channel is seeded here, so handlers can add audio to
            // audioChannels.First() without checking for an empty list.
            var assetPackage = new AssetPackage(){
                openFilePath = openFilePath,
                audioChannels = { new AssetPackage.AudioChannel() },

                enableEmbeddedAudio = stateSettings.browseAssets.enableEmbeddedAudio,
                enableEmbeddedSubtitle = stateSettings.browseAssets.enableEmbeddedSubtitle,
            };

            var appSettings = AppSettingsManager.Instance.data;
            assetPackage.enableSubtitlePreProcessing = appSettings.subtitle.enableSubtitlePreProcessing;
            assetPackage.enableSubtitlePreProcessingForVideoSourceFile = appSettings.subtitle.enableSubtitlePreProcessingForVideoSourceFile;
            assetPackage.enableSubtitlesDeepScan = appSettings.subtitle.deepScan;

            return assetPackage;
        }

        #endregion

        #region Public properties

        public abstract HandlerType Type { get; }
        public abstract bool ForOpeningAssets { get; }

        #endregion
    }
}
