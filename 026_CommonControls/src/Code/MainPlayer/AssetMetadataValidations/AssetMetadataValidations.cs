/*
 * Holds a set of metadata validation rules as a bindable model and converts it to and from JSON.
 * Template keeps one validator each for general, loudness and the three as_11 frameworks, plus
 * observable lists of validators for videos, audios, subtitles, external subtitles and timecodes.
 * Each setter raises PropertyChanged only when the value changes. Deserialize first scans the text
 * for $type names and rejects any outside an allowed set, then builds the object and turns plain
 * DoubleRule loudness rules into LoudnessDoubleRule. OnlineTemplate adds server data and is made
 * from a Template by a JSON round trip, and the Clone extensions copy either kind.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using static CommonControls.Code.MainPlayer.Data.AssetMetadata;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Validations;
using IXVELIO.Validations.ValidationRules;
using Rule = IXVELIO.Validations.ValidationRules.Rule;


namespace CommonControls.Code.MainPlayer.AssetMetadataValidations
{
	public class Template : INotifyPropertyChanged
	{
		/// <summary>
		/// Used by every Serialize and Deserialize here. Auto writes a $type name only where the
		/// runtime type differs from the declared one, such as a DoubleRule held as a Rule. The
		/// Error handler marks each error handled, so a member that fails to read is skipped and
		/// the whole call does not fail.
		/// </summary>
		public static JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings()
		{
			TypeNameHandling = TypeNameHandling.Auto,
			Error = (sender, args) => { args.ErrorContext.Handled = true; }
		};

		string _path;

		public string path
		{
			get => _path;
			set
			{
				// Ordinal comparison; an unchanged value returns early, so no event is raised.
				if (string.Equals(_path, value, StringComparison.Ordinal))
					return;
				_path = value;
				OnPropertyChanged(nameof(path));

			}
		}

		string _description;

		public string description
		{
			get => _description;
			set
			{
				if (string.Equals(_description, value, StringComparison.Ordinal))
					return;
				_description = value;
				OnPropertyChanged(nameof(description));
			}
		}

		bool _isLoaded;

		/// <summary>
		/// Not written to JSON, so a deserialized template starts with false; Clone copies it by
		/// hand.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public bool isLoaded
		{
			get => _isLoaded;
			set
			{
				if (_isLoaded == value)
					return;
				_isLoaded = value;
				OnPropertyChanged(nameof(isLoaded));
			}
		}

		ClassValidator<General> _general;

		public ClassValidator<General> general
		{
			get => _general;
			set
			{
				// The static Equals counts two nulls as equal, so assigning null over null raises
				// no event.
				if (Equals(_general, value))
					return;
				_general = value;
				OnPropertyChanged(nameof(general));
			}
		}

		ClassValidator<Loudness> _loudness;

		public ClassValidator<Loudness> loudness
		{
			get => _loudness;
			set
			{
				if (Equals(_loudness, value))
					return;
				_loudness = value;
				OnPropertyChanged(nameof(loudness));
			}
		}

		ObservableCollection<ClassValidator<Video>> _videos;

		public ObservableCollection<ClassValidator<Video>> videos
		{
			get => _videos;
			set
			{
				if (Equals(_videos, value))
					return;
				_videos = value;
				OnPropertyChanged(nameof(videos));
			}
		}

		ObservableCollection<ClassValidator<Audio>> _audios;

		public ObservableCollection<ClassValidator<Audio>> audios
		{
			get => _audios;
			set
			{
				if (Equals(_audios, value))
					return;
				_audios = value;
				OnPropertyChanged(nameof(audios));
			}
		}

		ObservableCollection<ClassValidator<Subtitle>> _subtitles;

		public ObservableCollection<ClassValidator<Subtitle>> subtitles
		{
			get => _subtitles;
			set
			{
				if (Equals(_subtitles, value))
					return;
				_subtitles = value;
				OnPropertyChanged(nameof(subtitles));
			}
		}

		ObservableCollection<ClassValidator<ExternalSubtitle>> _externalSubtitles;

		public ObservableCollection<ClassValidator<ExternalSubtitle>> externalSubtitles
		{
			get => _externalSubtitles;
			set
			{
				if (Equals(_externalSubtitles, value))
					return;
				_externalSubtitles = value;
				OnPropertyChanged(nameof(externalSubtitles));
			}
		}

		ObservableCollection<ClassValidator<Timecode>> _timecodes;

		public ObservableCollection<ClassValidator<Timecode>> timecodes
		{
			get => _timecodes;
			set
			{
				if (Equals(_timecodes, value))
					return;
				_timecodes = value;
				OnPropertyChanged(nameof(timecodes));
			}
		}

		ClassValidator<AS_11.CoreFramework> _as_11_core_framework;

		public ClassValidator<AS_11.CoreFramework> as_11_core_framework
		{
			get => _as_11_core_framework;
			set
			{
				if (Equals(_as_11_core_framework, value))
					return;
				_as_11_core_framework = value;
				OnPropertyChanged(nameof(as_11_core_framework));
			}
		}

		ClassValidator<AS_11.SegmentationFramework> _as_11_segmentation_framework;

		public ClassValidator<AS_11.SegmentationFramework> as_11_segmentation_framework
		{
			get => _as_11_segmentation_framework;
			set
			{
				if (Equals(_as_11_segmentation_framework, value))
					return;
				_as_11_segmentation_framework = value;
				OnPropertyChanged(nameof(as_11_segmentation_framework));
			}
		}

		ClassValidator<AS_11.UKDPPFramework> _as_11_UKDPP_framework;

		public ClassValidator<AS_11.UKDPPFramework> as_11_UKDPP_framework
		{
			get => _as_11_UKDPP_framework;
			set
			{
				if (Equals(_as_11_UKDPP_framework, value))
					return;
				_as_11_UKDPP_framework = value;
				OnPropertyChanged(nameof(as_11_UKDPP_framework));
			}
		}


		/// <summary>
		/// Every member starts non-null and empty, so ResetIsValid and Clean can dereference them
		/// on a template built in code.
		/// </summary>
		public Template()
		{
			general = new ClassValidator<General>();
			loudness = new ClassValidator<Loudness>();

			videos = new ObservableCollection<ClassValidator<Video>>();
			audios = new ObservableCollection<ClassValidator<Audio>>();
			subtitles = new ObservableCollection<ClassValidator<Subtitle>>();
			externalSubtitles = new ObservableCollection<ClassValidator<ExternalSubtitle>>();
			timecodes = new ObservableCollection<ClassValidator<Timecode>>();

			as_11_core_framework = new ClassValidator<AS_11.CoreFramework>();
			as_11_segmentation_framework = new ClassValidator<AS_11.SegmentationFramework>();
			as_11_UKDPP_framework = new ClassValidator<AS_11.UKDPPFramework>();
		}

		public void ResetIsValid()
		{
			general.isValid = false;
			loudness.isValid = false;

			foreach (var video in videos)
				video.isValid = false;

			foreach (var audio in audios)
				audio.isValid = false;

			foreach (var subtitle in subtitles)
				subtitle.isValid = false;

			foreach (var subtitle in externalSubtitles)
				subtitle.isValid = false;

			foreach (var timecode in timecodes)
				timecode.isValid = false;

			as_11_core_framework.isValid = false;
			as_11_segmentation_framework.isValid = false;
			as_11_UKDPP_framework.isValid = false;
		}

		/// <summary>
		/// Strips empty rules first and only then drops validators with no rules, so a validator
		/// whose rules were all empty is removed in the same pass.
		/// </summary>
		void CleanValidator<T>(ClassValidator<T> a)
		{
			a.validators.ForEach(v => { v.rules.RemoveAll(r => r.IsEmptyRule()); });
			a.validators.RemoveAll(v => v.rules.Count <= 0);
		}

		public void Clean()
		{
			general.Clean();
			loudness.Clean();
			videos.ForEach(a => a.Clean());
			audios.ForEach(a => a.Clean());
			subtitles.ForEach(a => a.Clean());
			externalSubtitles.ForEach(a => a.Clean());
			timecodes.ForEach(a => a.Clean());

			as_11_core_framework.Clean();
			as_11_segmentation_framework.Clean();
			as_11_UKDPP_framework.Clean();
		}

		public static string Serialize(Template template)
		{
			return JsonConvert.SerializeObject(template, Formatting.None, jsonSerializerSettings);
		}
		public string Serialize()
		{
			return Serialize(this);
		}

		/// <summary>
		/// Runs before deserialization, so a disallowed type name throws before any object is
		/// built. Null or empty text returns at once. Only names that resolve to a type are tested
		/// by IsTemplateType.
		/// </summary>
		protected static void CheckTypeNames(string json)
		{
			if (string.IsNullOrEmpty(json))
				return;
			// DateParseHandling.None keeps date-like strings as plain strings.
			using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
			{
				try
				{
					while (reader.Read())
					{
						if (reader.TokenType == JsonToken.PropertyName && string.Equals((string)reader.Value, "$type", StringComparison.Ordinal)
							&& reader.Read() && reader.TokenType == JsonToken.String)
						{
							var type = ResolveTypeName((string)reader.Value);
							if (type != null && !IsTemplateType(type))
								throw new JsonSerializationException("Type '" + type.FullName + "' is not allowed in a template.");
						}
					}
				}
				catch (JsonReaderException ex)
				{
					// Read errors are rethrown as JsonSerializationException; this reader is
					// outside the serializer, so the shared Error handler never sees them.
					throw new JsonSerializationException("Template text could not be read.", ex);
				}
			}
		}

		/// <summary>
		/// Splits at the first comma outside square brackets, so commas inside generic arguments
		/// stay with the type name. For "System.Collections.Generic.List`1[[A.B, Lib]], mscorlib"
		/// the inner comma is at depth 2 and is skipped, giving type
		/// "System.Collections.Generic.List`1[[A.B, Lib]]" and assembly "mscorlib". With no
		/// top-level comma the assembly is null.
		/// </summary>
		static Type ResolveTypeName(string fullName)
		{
			int depth = 0, split = -1;
			for (int i = 0; i < fullName.Length && split < 0; i++)
			{
				if (fullName[i] == '[') depth++;
				else if (fullName[i] == ']') depth--;
				else if (fullName[i] == ',' && depth == 0) split = i;
			}
			var typeName = split < 0 ? fullName.Trim() : fullName.Substring(0, split).Trim();
			var assemblyName = split < 0 ? null : fullName.Substring(split + 1).Trim();
			try
			{
				// The binder throws JsonSerializationException for a type it cannot load; that
				// case yields null.
				return new DefaultSerializationBinder().BindToType(assemblyName, typeName);
			}
			catch (JsonSerializationException)
			{
				return null;
			}
		}

		/// <summary>
		/// Arrays are judged by their element type, and a generic type first needs every type
		/// argument to pass. A type then passes if it is in the assembly of Rule or Template, is
		/// primitive, an enum or string, or is generic and comes from the assembly of List&lt;&gt;
		/// or ObservableCollection&lt;&gt;.
		/// </summary>
		static bool IsTemplateType(Type type)
		{
			if (type.IsArray)
				return IsTemplateType(type.GetElementType());
			if (type.IsGenericType && !type.GetGenericArguments().All(IsTemplateType))
				return false;
			var assembly = type.Assembly;
			return assembly == typeof(Rule).Assembly
				|| assembly == typeof(Template).Assembly
				|| type.IsPrimitive || type.IsEnum || type == typeof(string)
				|| (type.IsGenericType && (assembly == typeof(List<>).Assembly || assembly == typeof(ObservableCollection<>).Assembly));
		}

		/// <summary>
		/// Each loudness rule whose exact runtime type is DoubleRule is written out and read back
		/// as LoudnessDoubleRule, keeping matching property values. Subclasses of DoubleRule and
		/// other rule types pass through unchanged, and order is kept. A null result, a null
		/// loudness or an empty validator list skips this step.
		/// </summary>
		public static Template Deserialize(string json)
		{
			CheckTypeNames(json);
			var a = JsonConvert.DeserializeObject<Template>(json, jsonSerializerSettings);
			if (a != null && a.loudness != null && !a.loudness.validators.IsNullOrEmpty())
			{
				foreach (var o_v in a.loudness.validators)
				{
					if (!o_v.rules.IsNullOrEmpty())
					{
						var newrules = new ObservableCollection<Rule>();
						foreach (var _rule in o_v.rules)
						{
							if (_rule.GetType() == typeof(DoubleRule))
							{
								try
								{
									// Uses default settings rather than jsonSerializerSettings, so
									// no $type names are written in this copy.
									var fixedrule = JsonConvert.DeserializeObject<LoudnessDoubleRule>(JsonConvert.SerializeObject(_rule));
									newrules.Add(fixedrule);
								}
								catch (Exception)
								{
									// A rule that fails the conversion is kept as it was.
									newrules.Add(_rule);
								}
							}
							else
							{
								newrules.Add(_rule);
							}

						}
						// A new collection is built and swapped in, because adding to o_v.rules
						// while the foreach walks it would throw.
						o_v.rules = newrules;
					}
				}
			}
			return a;
		}

		#region INotifyPropertyChanged

		/// <summary>
		/// Default Implementation Of INotifyPropertyChange
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		public virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

	}


	public class OnlineTemplate : Template
	{
		OnlineData _onlineData;
		public OnlineData onlineData
		{
			get => _onlineData;
			set
			{
				if (Equals(_onlineData, value))
					return;
				_onlineData = value;
				OnPropertyChanged(nameof(onlineData));
			}
		}

		/// <summary>
		/// These hide the base members with constants only when the object is used through an
		/// OnlineTemplate reference.
		/// </summary>
		public new string path => null;
		public new bool isLoaded => true;

		public class OnlineData
		{
			public int id { get; set; }
			/// <summary>
			/// Null when no update time is known.
			/// </summary>
			public DateTime? lastUpdatedAt { get; set; }
		}

		public static string Serialize(OnlineTemplate template)
		{
			return JsonConvert.SerializeObject(template, Formatting.None, jsonSerializerSettings);
		}
		public new string Serialize()
		{
			return Serialize(this);
		}
		/// <summary>
		/// Runs the same $type check as Template.Deserialize but does not convert loudness rules.
		/// </summary>
		public static new OnlineTemplate Deserialize(string json)
		{
			CheckTypeNames(json);
			return JsonConvert.DeserializeObject<OnlineTemplate>(json, jsonSerializerSettings);
		}

		/// <summary>
		/// A plain Template's JSON has no onlineData, so the result's onlineData stays null.
		/// </summary>
		public static OnlineTemplate ConvertFromTemplate(Template template)
		{
			return Deserialize(template.Serialize());
		}

	}

	public static class TemplateExtensions
	{
		/// <summary>
		/// Extension overloads bind on the static type, so an OnlineTemplate held as a Template is
		/// sent to its own overload here.
		/// </summary>
		public static Template Clone(this Template self)
		{
			if (self is OnlineTemplate)
				return Clone(self as OnlineTemplate);
			var n = self.CloneByJsonSerialization();
			// isLoaded carries JsonIgnore and would be lost in a JSON copy, so it is taken from
			// the source.
			n.isLoaded = self.isLoaded;
			return n;
		}
		public static OnlineTemplate Clone(this OnlineTemplate self)
		{
			return self.CloneByJsonSerialization();
		}
	}

	/// <summary>
	/// Marker attribute with no members.
	/// </summary>
	public class ExcludeInValidationTemplateAttribute : Attribute
	{
	}
}
