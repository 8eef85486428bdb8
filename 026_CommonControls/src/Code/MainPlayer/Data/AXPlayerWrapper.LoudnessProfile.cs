/*
 * Models a named loudness profile as id, type, name, a Parameters object and a Units object,
 * raising PropertyChanged from each setter when the value changes. Parameters carries the
 * measurement settings with DefaultValue and Range attributes and derives upper and lower target
 * limits from targetLoudness and its tolerances, while Units carries two unit label strings. The
 * constructor creates both nested objects, and Clone copies a whole profile through
 * CloneByJsonSerialization.
 */
using System;
using System.ComponentModel;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.Data
{
	public partial class AXPlayerWrapper
	{
		public class LoudnessProfile : INotifyPropertyChanged
		{
			/// <summary>
			/// field: puts NonSerialized on the event's delegate field, keeping subscribers out of
			/// formatter-based serialization.
			/// </summary>
			[field: NonSerialized]
			public event PropertyChangedEventHandler PropertyChanged;

			public int id
			{
				get => _id;
				set
				{
					if (_id == value) return;

					_id = value;
					OnPropertyChanged(nameof(id));
				}
			}
			private int _id;

			public string type
			{
				get => _type;
				set
				{
					if (string.Equals(_type, value, StringComparison.Ordinal)) return;

					_type = value;
					OnPropertyChanged(nameof(type));
				}
			}
			private string _type;

			public string name
			{
				get => _name;
				set
				{
					if (string.Equals(_name, value, StringComparison.Ordinal)) return;

					_name = value;
					OnPropertyChanged(nameof(name));
				}
			}
			private string _name;

			public Parameters parameters
			{
				get => _parameters;
				set
				{
					// Replacing the Parameters object raises only parameters here, not changes for
					// its members, and listeners on the old object stay attached to it.
					if (object.Equals(_parameters, value)) return;

					_parameters = value;
					OnPropertyChanged(nameof(parameters));
				}
			}
			private Parameters _parameters;

			public Units units
			{
				get => _units;
				set
				{
					if (object.Equals(_units, value)) return;

					_units = value;
					OnPropertyChanged(nameof(units));
				}
			}
			private Units _units;

			/// <summary>
			/// Makes parameters and units non-null on a new profile; later assignments can still
			/// set either to null.
			/// </summary>
			public LoudnessProfile()
			{
				parameters = new Parameters();
				units = new Units();
			}

			/// <summary>
			/// Copying is left entirely to CloneByJsonSerialization and no member is copied by
			/// hand, so what the clone keeps depends on that helper.
			/// </summary>
			public LoudnessProfile Clone() => this.CloneByJsonSerialization<LoudnessProfile>();

			public virtual void OnPropertyChanged(string propertyName) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }

			/// <summary>Used for JsonSerializer.Serialize/Deserialize&lt;Parameters&gt;.</summary>
			public class Parameters : ObjectWithApplyDefaultValue
			{
				/// <summary>
				/// The DefaultValue and Range attributes in Parameters only describe defaults and
				/// limits: no setter here applies a default or rejects a value outside its Range,
				/// so enforcement falls to whatever reads the attributes.
				/// </summary>
				[System.ComponentModel.DefaultValue("EBU_R128")]
				public string referenceLoudnessMeasurementType
				{
					get => _referenceLoudnessMeasurementType;
					set
					{
						if (string.Equals(_referenceLoudnessMeasurementType, value, StringComparison.Ordinal)) return;

						_referenceLoudnessMeasurementType = value;
						OnPropertyChanged();
					}
				}
				private string _referenceLoudnessMeasurementType;

				[System.ComponentModel.DefaultValue(30)]
				[System.ComponentModel.DataAnnotations.Range(10, 50, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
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

				[System.ComponentModel.DataAnnotations.Range(1, 7, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
				[System.ComponentModel.DefaultValue(4)]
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

				/// <summary>
				/// Changing targetLoudness moves both derived limits, so it raises their changes
				/// first, then its own. With the defaults -23, 2 and 2 the upper limit is -21 and
				/// the lower limit is -25.
				/// </summary>
				[System.ComponentModel.DataAnnotations.Range(-120, 120, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
				[System.ComponentModel.DefaultValue(-23)]
				public double targetLoudness
				{
					get => _targetLoudness;
					set
					{
						if (_targetLoudness == value) return;

						_targetLoudness = value;
						OnPropertyChanged(nameof(targetLoudnessUpperLimit));
						OnPropertyChanged(nameof(targetLoudnessLowerLimit));
						OnPropertyChanged();
					}
				}
				private double _targetLoudness;

				[System.ComponentModel.DataAnnotations.Range(-70, 0, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
				[System.ComponentModel.DefaultValue(-10)]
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

				[System.ComponentModel.DataAnnotations.Range(0, 30, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
				[System.ComponentModel.DefaultValue(2)]
				public double targetLoudnessUpperTolerance
				{
					// Each tolerance moves only its own limit, so its setter raises just that
					// limit's change.
					get => _targetLoudnessUpperTolerance;
					set
					{
						if (_targetLoudnessUpperTolerance == value) return;

						_targetLoudnessUpperTolerance = value;
						OnPropertyChanged(nameof(targetLoudnessUpperLimit));
						OnPropertyChanged();
					}
				}
				private double _targetLoudnessUpperTolerance;

				public double targetLoudnessUpperLimit => targetLoudness + targetLoudnessUpperTolerance;

				[System.ComponentModel.DataAnnotations.Range(0, 30, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
				[System.ComponentModel.DefaultValue(2)]
				public double targetLoudnessLowerTolerance
				{
					get => _targetLoudnessLowerTolerance;
					set
					{
						if (_targetLoudnessLowerTolerance == value) return;

						_targetLoudnessLowerTolerance = value;
						OnPropertyChanged(nameof(targetLoudnessLowerLimit));
						OnPropertyChanged();
					}
				}
				private double _targetLoudnessLowerTolerance;

				public double targetLoudnessLowerLimit => targetLoudness - targetLoudnessLowerTolerance;

				/// <summary>
				/// Defaults to -1 and shares the -120 to 120 Range of targetLoudness.
				/// </summary>
				[System.ComponentModel.DefaultValue(-1)]
				[System.ComponentModel.DataAnnotations.Range(-120, 120, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
				public double truePeakThreshold
				{
					get => _truePeakThreshold;
					set
					{
						if (_truePeakThreshold == value) return;

						_truePeakThreshold = value;
						OnPropertyChanged();
					}
				}
				private double _truePeakThreshold;

				[System.ComponentModel.DefaultValue(false)]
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
				/// Copies every settable value except referenceLoudnessMeasurementType from the
				/// argument into this instance, so targetParameters is the source, not the
				/// destination. A null argument leaves this instance unchanged, and each assignment
				/// raises a change only when the value differs.
				/// </summary>
				public void CopyValues(Parameters targetParameters)
				{
					if (targetParameters is null) return;

					shortTermWindow = targetParameters.shortTermWindow;
					momentaryWindow = targetParameters.momentaryWindow;
					targetLoudness = targetParameters.targetLoudness;
					gating = targetParameters.gating;
					targetLoudnessUpperTolerance = targetParameters.targetLoudnessUpperTolerance;
					targetLoudnessLowerTolerance = targetParameters.targetLoudnessLowerTolerance;
					truePeakThreshold = targetParameters.truePeakThreshold;
					useBS1770_3FIRFilter = targetParameters.useBS1770_3FIRFilter;
				}
			}

			/// <summary>Used for JsonSerializer.Serialize/Deserialize&lt;Units&gt;.</summary>
			public class Units : ObjectWithApplyDefaultValue
			{
				/// <summary>
				/// Unit labels default to LUFS for loudness and LU for loudnessRange, recorded in
				/// DefaultValue only, and both setters compare ordinally.
				/// </summary>
				[System.ComponentModel.DefaultValue("LUFS")]
				public string loudness
				{
					get => _loudness;
					set
					{
						if (string.Equals(_loudness, value, StringComparison.Ordinal)) return;

						_loudness = value;
						OnPropertyChanged();
					}
				}
				private string _loudness;

				[System.ComponentModel.DefaultValue("LU")]
				public string loudnessRange
				{
					get => _loudnessRange;
					set
					{
						if (string.Equals(_loudnessRange, value, StringComparison.Ordinal)) return;

						_loudnessRange = value;
						OnPropertyChanged();
					}
				}
				private string _loudnessRange;
			}
		}
	}
}
