using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Code.MainPlayer.AudioMixerManager.Profiles.Data;
using CommonControls.Code.MainPlayer.AudioRoutingManager;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.Data;
using CommonControls.Code.MainPlayer.EnvironmentManager.SettingHandlers;
using IXVELIO.Object;
using IXVELIO.Validations;
using IXVELIO.Validations.ValidationRules;
using Newtonsoft.Json;
using Xunit;
using Layout = CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor.LoudnessChannelLayouts;
using MixerLocal = CommonControls.Code.MainPlayer.AudioMixerManager.Profiles.ProfileHandlers.ProfileHandler_Local;
using EnvLocal = CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.ProfileHandlers.ProfileHandler_Local;

namespace CommonControls.Tests
{
    // The settings live in the user's settings folder named after the entry assembly; xunit.runner.json
    // runs the tests without a separate AppDomain so that there is one (the test host).
    public class ManagerTests
    {
        [Fact]
        public void AppSettingsAreSavedAndLoadedAndAMissingFileGivesDefaults()
        {
            string file = new ARPSettingsProvider().FilePath;
            string kept = File.Exists(file) ? File.ReadAllText(file) : null;
            try
            {
                File.Delete(file);
                var fresh = new AppSettings();
                Assert.True(fresh.playback.autoPlayOnLoad);
                Assert.Null(fresh.audioMixer.profilesInJSON);

                fresh.playback.autoPlayOnLoad = false;
                fresh.Save();
                Assert.True(File.Exists(file));

                // A later save that touches another section keeps what the first one stored.
                var second = new AppSettings();
                second.audioMixer.profilesInJSON = "[]";
                second.Save();

                var loaded = new AppSettings();
                Assert.False(loaded.playback.autoPlayOnLoad);
                Assert.Equal("[]", loaded.audioMixer.profilesInJSON);
            }
            finally
            {
                if (kept != null) File.WriteAllText(file, kept); else File.Delete(file);
            }
        }

        [Fact]
        public void EnvironmentProfileIsSavedLocallyAndApplied()
        {
            var routing = new EnvironmentData.AudioRoutingSetting { appSettings = new AppSettings.AudioRouting { pageSize = 7 } };
            var profile = new EnvironmentProfile { Name = "Stage " + Guid.NewGuid().ToString("N"), Data = new EnvironmentData { AudioRouting = routing } };

            AppSettingsManager.Instance.Refresh();
            new EnvLocal(null).Save(new ObservableCollection<EnvironmentProfile> { profile });
            AppSettingsManager.Instance.Refresh();
            var read = new EnvLocal(null).Load().Single(p => p.Name == profile.Name);

            // As EnvironmentManager applies it: the handler changes the live settings, which are then saved.
            var appSet = AppSettingsManager.Instance.data;
            Assert.True(new SettingHandler_AudioRouting().ApplySetting(new SettingHandler_Params { data = read.Data, appSet = appSet }).AppSetChanged);
            appSet.Save();
            AppSettingsManager.Instance.Refresh();

            Assert.Equal(7, AppSettingsManager.Instance.data.audioRouting.pageSize);
        }

        [Fact]
        public void MixingProfileIsSavedAndReadBack()
        {
            var mixing = new MixingTrack(MixingTrack.MixingOutputLayout.MIX_1) { NoOfInputChannels = 2, MasterLevel = -6.5 };
            mixing.HandleNoOfInputChannelsChanged();
            mixing.InputChannels[1].IsMute = true;
            var name = "Mix " + Guid.NewGuid().ToString("N");

            AppSettingsManager.Instance.Refresh();
            new MixerLocal(null).Save(new ObservableCollection<MixingProfile> { new MixingProfile { Name = name, Mixing = mixing } });
            AppSettingsManager.Instance.Refresh();
            var read = new MixerLocal(null).Load().Single(p => p.Name == name).Mixing;

            Assert.Equal(MixingTrack.MixingOutputLayout.MIX_1, read.OutputLayout);
            Assert.Equal(-6.5, read.MasterLevel);
            Assert.Equal(new[] { false, true }, read.InputChannels.Select(c => c.IsMute));
        }

        [Fact]
        public void AudioRoutingProfileIsSavedAndReadBack()
        {
            var mgr = new ProfilesManager_Local(null);
            var name = "Routing " + Guid.NewGuid().ToString("N");
            var settings = new AudioRoutingProfile.Setting();
            settings.audioChannels.Add(new AudioRoutingProfile.Setting.AudioChannel { OutputChannelNo = 0, DataChannelNo = new List<int> { 1, 2 } });
            settings.audioChannels.Add(new AudioRoutingProfile.Setting.AudioChannel { OutputChannelNo = 1, IsMute = true });
            var profile = new AudioRoutingProfile_Local { path = mgr.PrepareFilePath(name), settings = settings };
            try
            {
                Assert.Equal(ProfilesManager_Local.SaveResult.State.SUCCESS, mgr.Save(profile).state);
                // Saving a new profile of an existing name asks first.
                Assert.Equal(ProfilesManager_Local.SaveResult.State.OVERWRITE_CONFIRM, mgr.SaveNew_FromCurrentSetting(name).state);

                var read = new ProfilesManager_Local(null).profiles.Single(p => p.path == profile.path);
                Assert.Equal(new[] { 1, 2 }, read.settings.audioChannels[0].DataChannelNo);
                Assert.True(read.settings.audioChannels[1].IsMute);
            }
            finally
            {
                mgr.Delete(profile);
            }
            Assert.False(File.Exists(profile.path));
        }

        [Fact]
        public void OverwritingAnAudioRoutingProfileUpdatesTheListedEntry()
        {
            var mgr = new ProfilesManager_Local(null);
            var path = mgr.PrepareFilePath("Routing " + Guid.NewGuid().ToString("N"));
            var first = new AudioRoutingProfile.Setting();
            first.audioChannels.Add(new AudioRoutingProfile.Setting.AudioChannel { OutputChannelNo = 0, DataChannelNo = new List<int> { 1 } });
            var second = new AudioRoutingProfile.Setting();
            second.audioChannels.Add(new AudioRoutingProfile.Setting.AudioChannel { OutputChannelNo = 0, DataChannelNo = new List<int> { 3 } });
            try
            {
                Assert.Equal(ProfilesManager_Local.SaveResult.State.SUCCESS, mgr.Save(new AudioRoutingProfile_Local { path = path, settings = first }).state);
                // As a confirmed overwrite saves it: a new profile of the same path.
                Assert.Equal(ProfilesManager_Local.SaveResult.State.SUCCESS, mgr.Save(new AudioRoutingProfile_Local { path = path, settings = second }).state);

                // The listed entry, which Load applies, holds what the file holds.
                var listed = mgr.profiles.Single(p => p.path == path);
                Assert.Equal(new[] { 3 }, listed.settings.audioChannels[0].DataChannelNo);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void LoudnessMeasurementTypeIsChosenForEachChannelLayout()
        {
            var custom = new LoudnessMeasurementConfig
            {
                Algorithm = new LoudnessMeasurementAlgorithm
                {
                    loudnessDecoderType = AXPlayerWrapper.LoudnessDecoderType.Standard,
                    customLoudnessProfileParams = new AXPlayerWrapper.LoudnessProfile.Parameters { referenceLoudnessMeasurementType = LoudnessMeasurementTypes.A85_BS1770_3_OR_4 },
                },
            };
            var lm = new AppSettings.LoudnessMonitor { CustomLoudnessMeasurementConfigs = new ExObservableCollection<LoudnessMeasurementConfig> { custom } };
            lm.LoudnessMeasurementConfigTypeForTargetChannelLayouts = new List<LoudnessMeasurementConfigTypeForTargetChannelLayout>
            {
                new LoudnessMeasurementConfigTypeForTargetChannelLayout { TargetChannelLayout = Layout.ChannelLayout_7_1, LoudnessMeasurementType = LoudnessMeasurementTypes.EBU_R128 },
                new LoudnessMeasurementConfigTypeForTargetChannelLayout { TargetChannelLayout = Layout.ChannelLayout_5_1, LoudnessMeasurementType = " ddi_with_leqa " },
                new LoudnessMeasurementConfigTypeForTargetChannelLayout { TargetChannelLayout = Layout.ChannelLayout_9_1_6, LoudnessMeasurementType = custom.uuid },
                new LoudnessMeasurementConfigTypeForTargetChannelLayout { TargetChannelLayout = (Layout)99, LoudnessMeasurementType = LoudnessMeasurementTypes.EBU_R128 },
            };

            lm.PrepareValuesWhenLoad();

            var chosen = lm.LoudnessMeasurementConfigTypeForTargetChannelLayouts.ToDictionary(t => t.TargetChannelLayout, t => t.LoudnessMeasurementType);
            Assert.Equal(Enum.GetNames(typeof(Layout)), chosen.Keys.Select(k => k.ToString()));
            // EBU R128 is not offered above 5.1, so 7.1 falls back to the first type it allows.
            Assert.Equal(LoudnessMeasurementTypes.A85_BS1770_3_OR_4, chosen[Layout.ChannelLayout_7_1]);
            Assert.Equal(LoudnessMeasurementTypes.DDI_WITH_LEQA, chosen[Layout.ChannelLayout_5_1]);
            Assert.Equal(custom.uuid, chosen[Layout.ChannelLayout_9_1_6]);
            Assert.Equal(LoudnessMeasurementTypes.EBU_R128, chosen[Layout.ChannelLayout_MONO]);
        }

        static Template TemplateWithAudioTrackRule(IntRule rule)
        {
            var t = new Template { description = "T" };
            var v = new Validator { propertyPath = nameof(AssetMetadata.General.audio_track_count) };
            v.rules.Add(rule);
            t.general.validators.Add(v);
            // Through the template file's own form.
            return Template.Deserialize(t.Serialize());
        }

        [Fact]
        public void AssetMetadataValidationRulesPassOneTemplateAndFailAnother()
        {
            var general = new AssetMetadata.General { audio_track_count = 2 };
            var passing = TemplateWithAudioTrackRule(new IntRule { mode = IntRule.Mode.EQUAL, targetValue = 2 });
            var failing = TemplateWithAudioTrackRule(new IntRule { mode = IntRule.Mode.RANGE, targetRangeFrom = 4, targetRangeTo = 8 });

            passing.general.Validate(general);
            failing.general.Validate(general);

            Assert.True(passing.general.isValid);
            Assert.False(failing.general.isValid);
            Assert.Equal("Possible range values : 4 to 8", failing.general.validators.Single().errMsgs.Single());

            // A template file may name only template types.
            var foreign = "{\"general\":{\"validators\":[{\"rules\":[{\"$type\":\"System.IO.FileInfo, mscorlib\"}]}]}}";
            Assert.Throws<JsonSerializationException>(() => Template.Deserialize(foreign));
        }
    }
}
