/*
 * Bridges the persisted StateSettings (the base class's data) and the AXPlayerController
 * singleton. Load copies stored values such as volume, playlist mode and Direct3D options into the
 * controller, and Save reads them back and persists them. Static helpers serialize, deserialize
 * and clone StateSettings as JSON with a resolver that leaves out members declared by
 * ApplicationSettingsBase, so only the settings' own properties round-trip.
 */
using System;
using Newtonsoft.Json;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.Data;
using System.Configuration;
using Newtonsoft.Json.Serialization;
using System.Reflection;
using System.Windows;
using CommonControls.Code.MainPlayer.Playlist;
using IXVELIO.Serialization.JsonNet;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    public class StateSettingsManager : SettingsManagerBase<StateSettingsManager, StateSettings>
    {
        public class CustomContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                // Properties declared on ApplicationSettingsBase itself are neither written nor
                // read, which keeps the settings infrastructure out of the JSON and out of clones.
                if (property.DeclaringType == typeof(ApplicationSettingsBase))
                {
                    property.ShouldDeserialize = p =>
                    {
                        return false;
                    };
                    property.ShouldSerialize = p =>
                    {
                        return false;
                    };
                }
                return property;
            }
        }
        public StateSettingsManager()
        {
        }
        public void Load()
        {
            AXPlayerController controller = AXPlayerController.Instance();
            controller.positionDisplayMode = data.positionDisplayMode;
            controller.volume = data.volume;
            controller.playlistMode = data.playlist.playlistMode;
            controller.direct3dDisplayMode = data.direct3Doption.displayMode;
            controller.direct3dOverlay = data.direct3Doption.overlayDisplay;

            // When both HDR overlays end up enabled after loading, the histogram is switched off
            // so that only the line-range overlay stays on.
            if (controller.OverlayIsEnable(AXPlayerWrapper.OverlayFlag.HDRLineRange)
                && controller.OverlayIsEnable(AXPlayerWrapper.OverlayFlag.HDRHistogram))
            {
                controller.OverlaySet(AXPlayerWrapper.OverlayFlag.HDRHistogram, false);
            }
            controller.SDIOverlayEnabled = data.direct3Doption.sdiOverlayDisplayEnabled;
        }

        public void Save()
        {
            AXPlayerController controller = AXPlayerController.Instance();
            // Saving resets the controller's full-screen flag as a side effect before the values
            // are copied.
            controller.isFullScreen = false;
            data.positionDisplayMode = controller.positionDisplayMode;
            data.volume = controller.volume;
            data.playlist.playlistMode = controller.playlistMode;

            Playlist.Playlist playlist = Playlist.PlaylistManager.Instance.currentPlaylist;
            // With no current playlist, the previously stored lastPlaylistFilepath is kept
            // unchanged.
            if (playlist != null)
            {
                data.playlist.lastPlaylistFilepath = playlist.path;
            }

            data.direct3Doption.displayMode = controller.direct3dDisplayMode;

            data.direct3Doption.sdiOverlayDisplayEnabled = controller.SDIOverlayEnabled;

            data.Save();
        }

        #region penging move to other place.
        private static JsonSerializerSettings _SerializeSetting;
        /// <summary>
        /// Built lazily on first use and then shared by all three static helpers.
        /// </summary>
        private static JsonSerializerSettings SerializeSetting
        {
            get
            {
                if (_SerializeSetting == null)
                {
                    var o = JsonSerializerHelper.GetJsonSerializerSettingsWithErrorIgnored();
                    o.ContractResolver = new CustomContractResolver();
                    _SerializeSetting = o;
                }
                return _SerializeSetting;
            }
        }
        /// <summary>
        /// Clones through a JSON round trip, so only serializable members survive; returns null if
        /// serialization or deserialization throws.
        /// </summary>
        public static StateSettings CloneSettings(StateSettings settings)
        {
            try
            {
                var json = SerializeSettings(settings);
                var o = DeserializeSettings(json);
                return o;
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// Malformed JSON yields null instead of an exception.
        /// </summary>
        public static StateSettings DeserializeSettings(string json)
        {
            try
            {
                var o = JsonConvert.DeserializeObject<StateSettings>(json, SerializeSetting);
                return o;
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static string SerializeSettings(StateSettings settings)
        {
            string json = JsonConvert.SerializeObject(settings, SerializeSetting);
            return json;
        }
        #endregion
    }
}
