/*
 * Holds the loudness settings kept for one speaker layout: profile name, decoder type, measurement
 * windows, gating, filter flag, Dolby options and units. Each setter skips unchanged values and
 * otherwise raises the inherited OnPropertyChanged, so listeners hear only real changes.
 * ApplyValuesFromLoudnessProfile fills the measurement part from a LoudnessProfile and leaves the
 * layout, name, decoder and Dolby options as they were.
 */
using System;
using IXVELIO.Object;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor;

namespace CommonControls.Code.MainPlayer.Data
{
	public partial class AXPlayerWrapper
	{
		public class LoudnessParamsForSpeakerConfig : ObjectWithApplyDefaultValue
		{
			/// <summary>
			/// LoudnessChannelLayouts resolves through the static import of
			/// AppSettings.LoudnessMonitor.
			/// </summary>
			public LoudnessChannelLayouts speakerConfig
			{
				get => _speakerConfig;
				set
				{
					if (_speakerConfig == value) return;

					_speakerConfig = value;
					OnPropertyChanged();
				}
			}
			private LoudnessChannelLayouts _speakerConfig;

			public string profileName
			{
				get => _profileName;
				set
				{
					// Ordinal comparison, so names differing only in case count as a change, and
					// null against null counts as equal.
					if (string.Equals(_profileName, value, StringComparison.Ordinal)) return;

					_profileName = value;
					OnPropertyChanged();
				}
			}
			private string _profileName;

			public LoudnessDecoderType loudnessDecoderType
			{
				get => _loudnessDecoderType;
				set
				{
					if (_loudnessDecoderType == value) return;

					_loudnessDecoderType = value;
					OnPropertyChanged();
				}
			}
			private LoudnessDecoderType _loudnessDecoderType;

			public double targetLoudness
			{
				get => _targetLoudness;
				set
				{
					if (_targetLoudness == value) return;

					_targetLoudness = value;
					OnPropertyChanged();
				}
			}
			private double _targetLoudness;

			public int shortTermWindow
			{
				get => _shortTermWindow;
				set
				{
					if (_shortTermWindow == value) return;

					_shortTermWindow = value;
					OnPropertyChanged();
				}
			}
			private int _shortTermWindow;

			public int momentaryWindow
			{
				get => _momentaryWindow;
				set
				{
					if (_momentaryWindow == value) return;

					_momentaryWindow = value;
					OnPropertyChanged();
				}
			}
			private int _momentaryWindow;

			public double gating
			{
				get => _gating;
				set
				{
					if (_gating == value) return;

					_gating = value;
					OnPropertyChanged();
				}
			}
			private double _gating;

			public bool useBS1770_3FIRFilter
			{
				get => _useBS1770_3FIRFilter;
				set
				{
					if (_useBS1770_3FIRFilter == value) return;

					_useBS1770_3FIRFilter = value;
					OnPropertyChanged();
				}
			}
			private bool _useBS1770_3FIRFilter;

			/// <summary>
			/// The Dolby options below are never set by ApplyValuesFromLoudnessProfile, since
			/// LoudnessProfile.Parameters has no matching members.
			/// </summary>
			public DolbyDialogueIntelligenceLoudnessMode dolbyLoudnessMode
			{
				get => _dolbyLoudnessMode;
				set
				{
					if (_dolbyLoudnessMode == value) return;

					_dolbyLoudnessMode = value;
					OnPropertyChanged();
				}
			}
			private DolbyDialogueIntelligenceLoudnessMode _dolbyLoudnessMode;

			public int dolbyLoudnessSpeechDetectionThreshold
			{
				get => _dolbyLoudnessSpeechDetectionThreshold;
				set
				{
					if (_dolbyLoudnessSpeechDetectionThreshold == value) return;

					_dolbyLoudnessSpeechDetectionThreshold = value;
					OnPropertyChanged();
				}
			}
			private int _dolbyLoudnessSpeechDetectionThreshold;

			public bool dolbyLoudnessTruePeakDCBlock
			{
				get => _dolbyLoudnessTruePeakDCBlock;
				set
				{
					if (_dolbyLoudnessTruePeakDCBlock == value) return;

					_dolbyLoudnessTruePeakDCBlock = value;
					OnPropertyChanged();
				}
			}
			private bool _dolbyLoudnessTruePeakDCBlock;

			public bool dolbyLoudnessTruePeakEmphasis
			{
				get => _dolbyLoudnessTruePeakEmphasis;
				set
				{
					if (_dolbyLoudnessTruePeakEmphasis == value) return;

					_dolbyLoudnessTruePeakEmphasis = value;
					OnPropertyChanged();
				}
			}
			private bool _dolbyLoudnessTruePeakEmphasis;

			public LoudnessProfile.Units units
			{
				get => _units;
				set
				{
					// object.Equals on a Units reference: assigning the same instance again
					// returns early.
					if (object.Equals(_units, value)) return;

					_units = value;
					OnPropertyChanged();
				}
			}
			private LoudnessProfile.Units _units;

			/// <summary>
			/// Copies targetLoudness, both windows, gating and the filter flag from
			/// profile.parameters, then takes profile.units by reference, so later edits to that
			/// Units object show here too. Tolerances, truePeakThreshold and
			/// referenceLoudnessMeasurementType are not carried over. A null profile throws before
			/// anything is assigned. Example: a profile with targetLoudness -23 and momentaryWindow
			/// 4 sets both, each raising a change only if the current value differs.
			/// </summary>
			public void ApplyValuesFromLoudnessProfile(LoudnessProfile profile)
			{
				targetLoudness = profile.parameters.targetLoudness;
				shortTermWindow = profile.parameters.shortTermWindow;
				momentaryWindow = profile.parameters.momentaryWindow;
				gating = profile.parameters.gating;
				useBS1770_3FIRFilter = profile.parameters.useBS1770_3FIRFilter;
				units = profile.units;
			}
		}
	}
}
