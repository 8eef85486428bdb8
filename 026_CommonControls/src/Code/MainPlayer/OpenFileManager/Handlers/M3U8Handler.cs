/*
 * Opens an M3U playlist through the shared PlaylistManager when M3UReader.HasValidExtension
 * accepts the path, and skips the path otherwise. The playlist is loaded as a side effect, so the
 * result is HANDLED_ALREADY with no AssetPackage, and extParams and openDirectly are not used.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Encompass;
using CommonControls.Code.MainPlayer.ISRReport;
using CommonControls.Code.Playback.Playlist.M3U;
using CommonControls.Code.MainPlayer.Playlist;
using System;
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
using Xceed.Wpf.AvalonDock.Controls;
using System.Windows.Controls;
using Xceed.Wpf.AvalonDock.Layout;
using Xceed.Wpf.AvalonDock;
using System.Windows.Forms;

namespace CommonControls.Code.MainPlayer.OpenFileManager.Handlers
{
    public class M3U8Handler : BaseHandler
    {
        #region Public properties

        public override HandlerType Type { get => HandlerType.M3U8; }
        public override bool ForOpeningAssets { get => true; }

        #endregion

        #region Public methods

        public override HandlerResult TryOpen(string filePath, ExtendedParams extParams = null, bool openDirectly = false)
        {
            var ret = new HandlerResult();

            // HasValidExtension alone decides; nothing else about the file is checked before the
            // hand-off below.
            if (!M3UReader.HasValidExtension(filePath))
            {
                ret.Status = HandlerResult.ReturnState.SKIP;
                return ret;
            }

            // Unless OpenM3UPlaylist throws, the returned status is HANDLED_ALREADY, whatever
            // happens inside it.
            PlaylistManager.Instance.OpenM3UPlaylist(filePath);

            ret.Status = HandlerResult.ReturnState.HANDLED_ALREADY;
            return ret;
        }

        #endregion
    }
}
