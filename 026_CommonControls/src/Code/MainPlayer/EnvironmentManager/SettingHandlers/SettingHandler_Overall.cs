/*
 * Copies the option groups of the application settings into a profile's Overall section and back
 * again, using JSON-serialization clones so that the profile and the live settings never share
 * group objects. PrepareEnvironmentData snapshots every group from param.appSet into a new
 * OverallSetting and stores it as data.Overall. ApplySetting later reads that section and
 * overwrites only the groups it holds, and reports through AppSetChanged whether any group was
 * taken. Both methods must pair the same profile field with the same settings member, because a
 * group captured under one field is restored only if ApplySetting reads that same field.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.SettingHandlers
{
    /// <summary>
    /// Captures and restores the general option groups of AppSettings held in
    /// EnvironmentData.Overall. A group missing from the profile leaves the current one untouched.
    /// </summary>
    public class SettingHandler_Overall : ISettingHandler
    {
        /// <summary>
        /// Returns the freshly built result and modifies nothing when the params, their data, the
        /// Overall section or appSet is null. Otherwise each group is decided on its own by Take,
        /// so a partial profile changes only the groups it carries.
        /// </summary>
        public SettingHandle_ApplySettingResult ApplySetting(SettingHandler_Params param)
        {
            var result = new SettingHandle_ApplySettingResult();
            var setting = param?.data?.Overall;
            var appSettings = param?.appSet;
            if (setting == null || appSettings == null)
                return result;

            bool changed = false;
            // Take is a local function that closes over changed. A null profile group hands back
            // the current object itself, with no copy. A non-null group is cloned, so later edits
            // to the live settings cannot write back into the profile data. One non-null group is
            // enough to set changed, even if its contents equal the current ones.
            T Take<T>(T fromProfile, T current) where T : class
            {
                if (fromProfile == null)
                    return current;
                changed = true;
                return fromProfile.CloneByJsonSerialization();
            }

            appSettings.general = Take(setting.appSettings_General, appSettings.general);
            appSettings.playback = Take(setting.appSettings_Playback, appSettings.playback);
            appSettings.pc_OverlaySettings = Take(setting.appSettings_PC_Overlay, appSettings.pc_OverlaySettings);
            appSettings.overlays = Take(setting.appSettings_Overlays, appSettings.overlays);
            appSettings.playlist = Take(setting.appSettings_Playlist, appSettings.playlist);
            appSettings.mxf = Take(setting.appSettings_MXF, appSettings.mxf);
            appSettings.hdr = Take(setting.appSettings_HDR, appSettings.hdr);
            appSettings.dolby = Take(setting.appSettings_Dolby, appSettings.dolby);
            appSettings.dcp = Take(setting.appSettings_DCP, appSettings.dcp);
            appSettings.performance = Take(setting.appSettings_Performance, appSettings.performance);
            appSettings.sdi_output = Take(setting.appSettings_SDI_Output, appSettings.sdi_output);
            appSettings.dvi_hdmi_fullscreen = Take(setting.appSettings_DVI_HDMI_fullscreen, appSettings.dvi_hdmi_fullscreen);
            appSettings.subtitle = Take(setting.appSettings_Subtitle, appSettings.subtitle);
            appSettings.packagesReader = Take(setting.appSettings_PackagesReader, appSettings.packagesReader);
            // The annotations group is read from the profile field appSettings_Server.
            // PrepareEnvironmentData stores it under that same field, so the two pairings must be
            // changed together.
            appSettings.annotations = Take(setting.appSettings_Server, appSettings.annotations);
            appSettings.tachyonWormhole = Take(setting.appSettings_TachyonWormhole, appSettings.tachyonWormhole);
            appSettings.documentViewer = Take(setting.appSettings_DocumentViewer, appSettings.documentViewer);
            appSettings.timeline = Take(setting.appSettings_Timeline, appSettings.timeline);
            appSettings.languageDetection = Take(setting.appSettings_LanguageDetection, appSettings.languageDetection);
            appSettings.textLanguageDetection = Take(setting.appSettings_TextLanguageDetection, appSettings.textLanguageDetection);
            appSettings.streamsPlayback = Take(setting.appSettings_StreamsPlayback, appSettings.streamsPlayback);

            // For example, a profile that holds only playback and hdr gives two clones and true
            // here, while an Overall section whose groups are all null gives false and leaves
            // every group as it was.
            result.AppSetChanged = changed;
            return result;
        }

        /// <summary>
        /// When data exists, data.Overall is always replaced by a new wrapper, so groups from an
        /// earlier capture are dropped. If appSet is null, the wrapper stays with all groups null,
        /// which ApplySetting later treats as keeping every current group.
        /// </summary>
        public void PrepareEnvironmentData(SettingHandler_Params param)
        {
            var data = param?.data;
            if (data == null)
                return;

            var appSettings = param.appSet;
            var settingWrapper = new EnvironmentData.OverallSetting();
            if (appSettings != null)
            {
                // Each group is cloned, so the stored profile is a snapshot: later changes to the
                // live settings do not alter it, and applying it later hands back fresh copies
                // again.
                settingWrapper.appSettings_General = appSettings.general.CloneByJsonSerialization();
                settingWrapper.appSettings_Playback = appSettings.playback.CloneByJsonSerialization();
                settingWrapper.appSettings_PC_Overlay = appSettings.pc_OverlaySettings.CloneByJsonSerialization();
                settingWrapper.appSettings_Overlays = appSettings.overlays.CloneByJsonSerialization();
                settingWrapper.appSettings_Playlist = appSettings.playlist.CloneByJsonSerialization();
                settingWrapper.appSettings_MXF = appSettings.mxf.CloneByJsonSerialization();
                settingWrapper.appSettings_HDR = appSettings.hdr.CloneByJsonSerialization();
                settingWrapper.appSettings_Dolby = appSettings.dolby.CloneByJsonSerialization();
                settingWrapper.appSettings_DCP = appSettings.dcp.CloneByJsonSerialization();
                settingWrapper.appSettings_Performance = appSettings.performance.CloneByJsonSerialization();
                settingWrapper.appSettings_SDI_Output = appSettings.sdi_output.CloneByJsonSerialization();
                settingWrapper.appSettings_DVI_HDMI_fullscreen = appSettings.dvi_hdmi_fullscreen.CloneByJsonSerialization();
                settingWrapper.appSettings_Subtitle = appSettings.subtitle.CloneByJsonSerialization();
                settingWrapper.appSettings_PackagesReader = appSettings.packagesReader.CloneByJsonSerialization();
                settingWrapper.appSettings_Server = appSettings.annotations.CloneByJsonSerialization();
                settingWrapper.appSettings_TachyonWormhole = appSettings.tachyonWormhole.CloneByJsonSerialization();
                settingWrapper.appSettings_DocumentViewer = appSettings.documentViewer.CloneByJsonSerialization();
                settingWrapper.appSettings_Timeline = appSettings.timeline.CloneByJsonSerialization();
                settingWrapper.appSettings_LanguageDetection = appSettings.languageDetection.CloneByJsonSerialization();
                settingWrapper.appSettings_TextLanguageDetection = appSettings.textLanguageDetection.CloneByJsonSerialization();
                settingWrapper.appSettings_StreamsPlayback = appSettings.streamsPlayback.CloneByJsonSerialization();
            }

            data.Overall = settingWrapper;
        }
    }
}
