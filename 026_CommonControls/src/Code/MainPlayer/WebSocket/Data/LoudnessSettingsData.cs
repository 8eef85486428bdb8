/*
 * Gathers loudness monitor settings from three sources into one payload. Application settings
 * supply the decimal place count and the custom configs, and the loudness manager supplies the
 * allowed measurement types per target channel layout. The player controller supplies a profile
 * for each standard measurement type, plus the default setting and profile for each Dolby Dialogue
 * Intelligence mode.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;

using Newtonsoft.Json;

using IXVELIO.DataTypeHandle;
using IXVELIO.Object;

using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonControls.Code.MainPlayer.WebSocket.Data
{
	public class LoudnessSettingsData
	{
		public int displayValueDecimalPlaceCount;
		public List<AudioLoudnessManager.AudioLoudnessManager.AllowedLoudnessMeasurementTypesForTargetChannelLayout> allowedLoudnessMeasurementTypesForTargetChannelLayouts;
		public List<SettingsForStandardLoudnessMeasurement> settingsForStandardLoudnessMeasurement;
		public List<SettingsForDolbyDialogueIntelligenceLoudnessMeasurement> settingsForDolbyDialogueIntelligenceLoudnessMeasurement;

		/// <summary>
		/// Set straight from the application settings' loudness monitor section by Create.
		/// </summary>
		public ExObservableCollection<LoudnessMeasurementConfig> CustomLoudnessMeasurementConfigs;
		public static LoudnessSettingsData Create(AppSettings appSet, StateSettings stateSet, AudioLoudnessManager.AudioLoudnessManager audioLoudnessManager, AXPlayerController axPlayerController)
		{
			LoudnessSettingsData d = new LoudnessSettingsData();
			d.displayValueDecimalPlaceCount = appSet.loudnessMonitor.displayValueDecimalPlaceCount;
			d.CustomLoudnessMeasurementConfigs = appSet.loudnessMonitor.CustomLoudnessMeasurementConfigs;
			d.allowedLoudnessMeasurementTypesForTargetChannelLayouts = audioLoudnessManager.GetAllowedLoudnessMeasurementTypesForTargetChannelLayout();

			var list1 = new List<SettingsForStandardLoudnessMeasurement>();
			// Each standard type is matched to the first controller profile whose type equals it
			// case-insensitively. A standard with no matching profile is left out of the list
			// rather than added with a null profile.
			foreach (var standard in LoudnessMeasurementTypes.TypesForStandard)
			{
				var profile = axPlayerController.loudnessProfiles.FirstOrDefault(lp => string.Equals(lp.type, standard, StringComparison.OrdinalIgnoreCase));
				if (profile == null)
					continue;
				// The stored profile is the result of CloneByJsonSerialization on the matched
				// profile, not the matched reference itself.
				list1.Add(new SettingsForStandardLoudnessMeasurement() { loudnessMeasurementType = standard, loudnessProfile = profile.CloneByJsonSerialization() });
			}

			d.settingsForStandardLoudnessMeasurement = list1;

			var list2 = new List<SettingsForDolbyDialogueIntelligenceLoudnessMeasurement>();
			// Every value of the Dialogue Intelligence mode enum produces one entry, with no
			// filtering. The default setting and the profile for each mode both come from the
			// controller.
			foreach (DolbyDialogueIntelligenceLoudnessMode mode in Enum.GetValues(typeof(DolbyDialogueIntelligenceLoudnessMode)))
			{
				list2.Add(new SettingsForDolbyDialogueIntelligenceLoudnessMeasurement() { mode = mode, setting = axPlayerController.GetDefaultDolbyDialogueIntelligenceSetting(mode), loudnessProfile = axPlayerController.getDolbyDialogueIntelligenceLoudnessProfile(mode) });
			}

			d.settingsForDolbyDialogueIntelligenceLoudnessMeasurement = list2;

			return d;
		}

		public class SettingsForStandardLoudnessMeasurement
		{
			public string loudnessMeasurementType;
			public LoudnessProfile loudnessProfile;
		}

		public class SettingsForDolbyDialogueIntelligenceLoudnessMeasurement
		{
			public DolbyDialogueIntelligenceLoudnessMode mode;
			public AppSettings.LoudnessMonitor.DolbyDialogueIntelligenceSetting setting;
			public LoudnessProfile loudnessProfile;
		}
	}
}
