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
		public static JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings()
		{
			TypeNameHandling = TypeNameHandling.Auto,
			Error = (sender, args) => { args.ErrorContext.Handled = true; }
		};

		string lda;

		public string path
		{
			get => lda;
			set
			{
				if (string.Equals(lda, value, StringComparison.Ordinal))
					return;
				lda = value;
				OnPropertyChanged(nameof(path));

			}
		}

		string ldb;

		public string description
		{
			get => ldb;
			set
			{
				if (string.Equals(ldb, value, StringComparison.Ordinal))
					return;
				ldb = value;
				OnPropertyChanged(nameof(description));
			}
		}

		bool ldc;

		[Newtonsoft.Json.JsonIgnore]
		public bool isLoaded
		{
			get => ldc;
			set
			{
				if (ldc == value)
					return;
				ldc = value;
				OnPropertyChanged(nameof(isLoaded));
			}
		}

		ClassValidator<General> ldd;

		public ClassValidator<General> general
		{
			get => ldd;
			set
			{
				if (Equals(ldd, value))
					return;
				ldd = value;
				OnPropertyChanged(nameof(general));
			}
		}

		ClassValidator<Loudness> lde;

		public ClassValidator<Loudness> loudness
		{
			get => lde;
			set
			{
				if (Equals(lde, value))
					return;
				lde = value;
				OnPropertyChanged(nameof(loudness));
			}
		}

		ObservableCollection<ClassValidator<Video>> ldf;

		public ObservableCollection<ClassValidator<Video>> videos
		{
			get => ldf;
			set
			{
				if (Equals(ldf, value))
					return;
				ldf = value;
				OnPropertyChanged(nameof(videos));
			}
		}

		ObservableCollection<ClassValidator<Audio>> ldg;

		public ObservableCollection<ClassValidator<Audio>> audios
		{
			get => ldg;
			set
			{
				if (Equals(ldg, value))
					return;
				ldg = value;
				OnPropertyChanged(nameof(audios));
			}
		}

		ObservableCollection<ClassValidator<Subtitle>> ldh;

		public ObservableCollection<ClassValidator<Subtitle>> subtitles
		{
			get => ldh;
			set
			{
				if (Equals(ldh, value))
					return;
				ldh = value;
				OnPropertyChanged(nameof(subtitles));
			}
		}

		ObservableCollection<ClassValidator<ExternalSubtitle>> ldi;

		public ObservableCollection<ClassValidator<ExternalSubtitle>> externalSubtitles
		{
			get => ldi;
			set
			{
				if (Equals(ldi, value))
					return;
				ldi = value;
				OnPropertyChanged(nameof(externalSubtitles));
			}
		}

		ObservableCollection<ClassValidator<Timecode>> ldj;

		public ObservableCollection<ClassValidator<Timecode>> timecodes
		{
			get => ldj;
			set
			{
				if (Equals(ldj, value))
					return;
				ldj = value;
				OnPropertyChanged(nameof(timecodes));
			}
		}

		ClassValidator<AS_11.CoreFramework> ldk;

		public ClassValidator<AS_11.CoreFramework> as_11_core_framework
		{
			get => ldk;
			set
			{
				if (Equals(ldk, value))
					return;
				ldk = value;
				OnPropertyChanged(nameof(as_11_core_framework));
			}
		}

		ClassValidator<AS_11.SegmentationFramework> ldl;

		public ClassValidator<AS_11.SegmentationFramework> as_11_segmentation_framework
		{
			get => ldl;
			set
			{
				if (Equals(ldl, value))
					return;
				ldl = value;
				OnPropertyChanged(nameof(as_11_segmentation_framework));
			}
		}

		ClassValidator<AS_11.UKDPPFramework> ldm;

		public ClassValidator<AS_11.UKDPPFramework> as_11_UKDPP_framework
		{
			get => ldm;
			set
			{
				if (Equals(ldm, value))
					return;
				ldm = value;
				OnPropertyChanged(nameof(as_11_UKDPP_framework));
			}
		}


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

		protected static void CheckTypeNames(string json)
		{
			if (string.IsNullOrEmpty(json))
				return;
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
				catch (JsonReaderException)
				{
				}
			}
		}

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
				return new DefaultSerializationBinder().BindToType(assemblyName, typeName);
			}
			catch (JsonSerializationException)
			{
				return null;
			}
		}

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
									var fixedrule = JsonConvert.DeserializeObject<LoudnessDoubleRule>(JsonConvert.SerializeObject(_rule));
									newrules.Add(fixedrule);
								}
								catch (Exception)
								{
									newrules.Add(_rule);
								}
							}
							else
							{
								newrules.Add(_rule);
							}

						}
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
		OnlineData lei;
		public OnlineData onlineData
		{
			get => lei;
			set
			{
				if (Equals(lei, value))
					return;
				lei = value;
				OnPropertyChanged(nameof(onlineData));
			}
		}

		public new string path => null;
		public new bool isLoaded => true;

		public class OnlineData
		{
			public int id { get; set; }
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
		public static new OnlineTemplate Deserialize(string json)
		{
			CheckTypeNames(json);
			return JsonConvert.DeserializeObject<OnlineTemplate>(json, jsonSerializerSettings);
		}

		public static OnlineTemplate ConvertFromTemplate(Template template)
		{
			return Deserialize(template.Serialize());
		}

	}

	public static class TemplateExtensions
	{
		public static Template Clone(this Template self)
		{
			if (self is OnlineTemplate)
				return Clone(self as OnlineTemplate);
			var n = self.CloneByJsonSerialization();
			n.isLoaded = self.isLoaded;
			return n;
		}
		public static OnlineTemplate Clone(this OnlineTemplate self)
		{
			return self.CloneByJsonSerialization();
		}
	}

	public class ExcludeInValidationTemplateAttribute : Attribute
	{
	}
}
