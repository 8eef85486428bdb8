/*
 * Exposes the asset metadata validation templates held by the shared ValidationManager singleton
 * as JSON-friendly data, so a caller can read, save, add, remove, import and export templates.
 * GetAssetMetadataValidation uses reflection over the Template type to describe each validated
 * property, and serializes the manager's sorted template list alongside it. Rule objects are
 * written with a "$ruleType" tag taken from a two-way map between rule classes and short strings,
 * and RuleJsonConverter reads that tag back to choose the concrete class. Most calls that change
 * the manager run on the WPF application dispatcher and report failure through a nullable error
 * code plus a message list.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXVELIO.Validations;
using IXVELIO.Validations.ValidationRules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CommonControls.Code.MainPlayer.WebSocket {
    public class AssetMetadataValidationForIrisCloudHelper {
		/// <summary>
		/// Payload for a caller: field rules keyed by Template property name, every template as one
		/// JSON string (null if serialization threw), and the id of the current online template if
		/// there is one.
		/// </summary>
		public class AssetMetadataValidation {
			public Dictionary<string, List<FieldValidatorRule>> fieldValidationRules { get; set; }
			public string templatesInJson { get; set; }

			public int? selectedTemplateId { get; set; }
		}
		/// <summary>
		/// One entry per reflected property. RuleType stays null when the property has no
		/// ValidationRuleAttribute or its rule type is not in RuleTypeToStringDict.
		/// </summary>
		public class FieldValidatorRule {
			public string DisplayName { get; set; }
			public string PropertyPath { get; set; }
			public string RuleType { get; set; }
		}
		/// <summary>
		/// Both maps are built lazily on first read and then reused; the reverse map is keyed by
		/// the short strings.
		/// </summary>
		private static Dictionary<Type, string> _RuleTypeToStringDict;
		private static Dictionary<string, Type> _RuleTypeToStringDictReverse;
		public static Dictionary<Type, string> RuleTypeToStringDict {
			get {
				if (_RuleTypeToStringDict == null) {
					// The reverse map is built here from the same entries, so every string value
					// must be unique or ToDictionary throws.
					_RuleTypeToStringDict = new Dictionary<Type, string>() {
						{ typeof(StringRule), "String" },
						{ typeof(IntRule), "Int" },
						{ typeof(Int64Rule), "Long" },
						{ typeof(DoubleRule), "Double" },
						{ typeof(CommonControls.Code.MainPlayer.Data.AssetMetadata.Video.ScanModeRule), "Video_ScanMode"},
						{ typeof(CommonControls.Code.MainPlayer.Data.AssetMetadata.Video.ScanOrderRule), "Video_ScanOrder"},
						{ typeof(CommonControls.Code.MainPlayer.Data.AssetMetadata.Video.ColorSpaceRule), "Video_ColorSpace"},
						{ typeof(CommonControls.Code.MainPlayer.Data.AssetMetadata.Video.ChromaSamplingRule), "Video_ChromaSampling"},
						{ typeof(CommonControls.Code.MainPlayer.Data.AssetMetadata.Video.FrameLayoutRule), "Video_FrameLayout"},
						{ typeof(CommonControls.Code.MainPlayer.Data.AssetMetadata.Video.FieldDominanceRule), "Video_FieldDominance"},
						{ typeof(CommonControls.Code.MainPlayer.Data.AssetMetadata.Video.CompressionModeRule), "Video_CompressionMode"},
						{ typeof(CommonControls.Code.MainPlayer.Data.AssetMetadata.Timecode.DropFrameModeRule), "Timecode_DropFrameMode"},
						{ typeof(CommonControls.Code.MainPlayer.Data.AssetMetadata.Timecode.TimecodeModeRule), "Timecode_TimecodeMode" },
					};
					_RuleTypeToStringDictReverse = _RuleTypeToStringDict.ToDictionary(i => i.Value, i => i.Key);
				}
				return _RuleTypeToStringDict;
			}
			// Assigning replaces only the forward map; a reverse map that was already built keeps
			// its old entries.
			set {
				_RuleTypeToStringDict = value;
			}
		}
		public static Dictionary<string, Type> RuleTypeToStringDictReverse {
			get {
				// Rebuilt from the forward map only when nothing has built it yet, for example
				// after the setter ran before any read.
				if (_RuleTypeToStringDictReverse == null && RuleTypeToStringDict != null) {
					_RuleTypeToStringDictReverse = RuleTypeToStringDict.ToDictionary(i => i.Value, i => i.Key);
				}
				return _RuleTypeToStringDictReverse;
			}
		}

		/// <summary>
		/// Maps the attribute's rule class to its short string: an attribute naming typeof(IntRule)
		/// gives "Int", while a null attribute or an unmapped class gives null.
		/// </summary>
		private static string GetRuleType(AssetMetadataValidations.ValidationRuleAttribute attr) {
			if (attr == null) { return null; }
			if (RuleTypeToStringDict.ContainsKey(attr.ruleType)) {
				return RuleTypeToStringDict[attr.ruleType];
			}
			return null;
		}
		/// <summary>
		/// Builds one rule per public property of the given type, skipping properties marked
		/// ExcludeInValidationTemplate. PropertyPath is only the property name, with no parent
		/// prefix.
		/// </summary>
		private static List<FieldValidatorRule> GetFieldValidatorRules(Type type) {
			List<FieldValidatorRule> rs = new List<FieldValidatorRule>();

			PropertyInfo[] properties = type.GetProperties();
			foreach (PropertyInfo property in properties) {
				FieldValidatorRule rule = new FieldValidatorRule();
				// Passing false means attributes declared on overridden base properties are not
				// seen.
				object[] attributes = property.GetCustomAttributes(false);
				if (attributes.OfType<AssetMetadataValidations.ExcludeInValidationTemplateAttribute>().Count() > 0) { continue; }
				System.ComponentModel.DescriptionAttribute descriptionAttr = attributes.OfType<System.ComponentModel.DescriptionAttribute>().FirstOrDefault();
				if (descriptionAttr != null) {
					rule.DisplayName = descriptionAttr.Description;
				}
				else {
					rule.DisplayName = property.Name;
				}

				string propertyPath = property.Name;
				AssetMetadataValidations.ValidationRuleAttribute validationRuleAttribute = attributes.OfType<AssetMetadataValidations.ValidationRuleAttribute>().FirstOrDefault();
				rule.RuleType = GetRuleType(validationRuleAttribute);
				rule.PropertyPath = propertyPath;
				rs.Add(rule);
			}
			return rs;
		}

		/// <summary>
		/// Reflects over Template and keeps only properties typed ClassValidator&lt;T&gt; or
		/// ObservableCollection&lt;ClassValidator&lt;T&gt;&gt;, mapping each property name to the
		/// rules of T. A property typed ObservableCollection&lt;ClassValidator&lt;X&gt;&gt; named
		/// Foo gives key "Foo" with one rule per public property of X; any other property type is
		/// ignored.
		/// </summary>
		private static Dictionary<string, List<FieldValidatorRule>> GetAssetMetadataFieldValidatorRules() {
			Dictionary<string, List<FieldValidatorRule>> rs = new Dictionary<string, List<FieldValidatorRule>>();
			Type type = typeof(AssetMetadataValidations.Template);
			PropertyInfo[] properties = type.GetProperties();

			foreach (PropertyInfo property in properties) {
				Type propertyType = property.PropertyType;
				if (propertyType.IsGenericType) {
					Type typeDef = propertyType.GetGenericTypeDefinition();
					if (typeDef == typeof(ClassValidator<>)) {
						Type argType = propertyType.GenericTypeArguments.FirstOrDefault();
						if (argType != null) {
							rs.Add(property.Name, GetFieldValidatorRules(argType));
						}
					}
					else if (typeDef == typeof(System.Collections.ObjectModel.ObservableCollection<>)) {
						Type argType = property.PropertyType.GenericTypeArguments.FirstOrDefault();
						if (argType != null && argType.IsGenericType && argType.GetGenericTypeDefinition() == typeof(ClassValidator<>)) {
							Type argType2 = argType.GenericTypeArguments.FirstOrDefault();
							if (argType2 != null) {
								rs.Add(property.Name, GetFieldValidatorRules(argType2));
							}
						}
					}
				}
			}
			return rs;
		}


		/// <summary>
		/// Reads the singleton ValidationManager and may clear its current template as a side
		/// effect.
		/// </summary>
		public static AssetMetadataValidation GetAssetMetadataValidation() {
			AssetMetadataValidations.ValidationManager vm = IXVELIO.ProgramPattern.Singleton<AssetMetadataValidations.ValidationManager>.Instance;


			AssetMetadataValidation rs = new AssetMetadataValidation() {
				fieldValidationRules = GetAssetMetadataFieldValidatorRules(),
				templatesInJson = Templates_Serialize(vm.sortedOnlineTemplateList)
			};

			// The id is set only when the current template is an OnlineTemplate with onlineData.
			// In every other case the manager's current template is set to null, so the selection
			// the caller sees and the manager's state stay in step.
			int? id = null;
			if ( vm.currentTemplate is AssetMetadataValidations.OnlineTemplate current ) {
				if ( current.onlineData != null ) {
					id = current.onlineData.id;
				}
			}
			if ( !id.HasValue ) {
				vm.currentTemplate = null;
			}
            rs.selectedTemplateId = id;
			return rs;
		}

		/// <summary>
		/// TypeNameHandling.Auto writes "$type" only where the runtime type differs from the
		/// declared type. The Error handler marks each failure as handled, so a member that fails
		/// to serialize is skipped instead of aborting the whole output.
		/// </summary>
		private static readonly JsonSerializerSettings Templates_JsonSerializerSettings = new JsonSerializerSettings() {
			TypeNameHandling = TypeNameHandling.Auto,
			Error = (sender, args) => {
				args.ErrorContext.Handled = true;
			},
			Converters = { new RuleJsonConverter() }
		};

		/// <summary>
		/// With TypeNameHandling.None any "$type" in incoming JSON is not used to choose a type; a
		/// rule's concrete class comes only from "$ruleType" through the converter. Errors are
		/// likewise swallowed member by member.
		/// </summary>
		private static readonly JsonSerializerSettings Templates_JsonDeserializerSettings = new JsonSerializerSettings() {
			TypeNameHandling = TypeNameHandling.None,
			Error = (sender, args) => {
				args.ErrorContext.Handled = true;
			},
			Converters = { new RuleJsonConverter() }
		};

		/// <summary>
		/// Handles every Rule subtype in both directions, tagging each rule object with its short
		/// type string.
		/// </summary>
		public class RuleJsonConverter : JsonConverter {
			/// <summary>
			/// Picks the class named by "$ruleType" when the map knows it, else falls back to
			/// objectType, which must then be a class Activator can create with no arguments.
			/// </summary>
			protected object Create(Type objectType, JObject jObject) {
				JToken ruleType = jObject["$ruleType"];
				if ( ruleType != null ) {
					string ruleTypeString = ruleType.ToString();
					if ( RuleTypeToStringDictReverse.ContainsKey(ruleTypeString) ) {
						return Activator.CreateInstance(RuleTypeToStringDictReverse[ruleTypeString]);
					}
				}
				return Activator.CreateInstance(objectType);
			}

			/// <summary>
			/// Converts with a fresh default serializer rather than the one passed in, then inserts
			/// the tag into the resulting object.
			/// </summary>
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {


				JToken t = JToken.FromObject(value);

				// Values that do not become a JSON object, such as null, are written unchanged
				// with no tag.
				if ( t.Type != JTokenType.Object ) {
					t.WriteTo(writer);
					return;
				}
				JObject jObject = (JObject)t;
				Type type = value.GetType();
				// AddFirst places the tag ahead of the other properties: an IntRule becomes
				// {"$ruleType":"Int", ...}. Unmapped Rule subclasses are written without a tag.
				if ( RuleTypeToStringDict.ContainsKey(type) ) {
					jObject.AddFirst(new JProperty("$ruleType", RuleTypeToStringDict[type]));
				}

				jObject.WriteTo(writer);
			}

			/// <summary>
			/// Loads the whole object first so the tag can be read before creating the instance,
			/// then fills that instance from the same JObject.
			/// </summary>
			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
				JObject jObject = JObject.Load(reader);
				object target = Create(objectType, jObject);
				serializer.Populate(jObject.CreateReader(), target);
				return target;
			}

			public override bool CanConvert(Type objectType) {
				return typeof(IXVELIO.Validations.ValidationRules.Rule).IsAssignableFrom(objectType);
			}
		}
		/// <summary>
		/// Serialize and deserialize helpers all return null on any exception, so callers test for
		/// null instead of catching.
		/// </summary>
		public static string Templates_Serialize(IEnumerable<AssetMetadataValidations.Template> templates) {
			try {
				return JsonConvert.SerializeObject(templates, Templates_JsonSerializerSettings);
			}
			catch ( Exception ) { }
			return null;
		}

		/// <summary>
		/// Reads back as OnlineTemplate even though writing accepts any Template.
		/// </summary>
		public static IEnumerable<AssetMetadataValidations.OnlineTemplate> Templates_Deserialize(string json) {
			try {
				return JsonConvert.DeserializeObject<IEnumerable<AssetMetadataValidations.OnlineTemplate>>(json, Templates_JsonDeserializerSettings);
			}
			catch ( Exception ) { }
			return null;
		}
		public static AssetMetadataValidations.OnlineTemplate Template_Deserialize(string json) {
			try {
				return JsonConvert.DeserializeObject<AssetMetadataValidations.OnlineTemplate>(json, Templates_JsonDeserializerSettings);
			}
			catch ( Exception ) { }
			return null;
		}
		public static string Template_Serialize(AssetMetadataValidations.Template template) {
			try {
				return JsonConvert.SerializeObject(template, Templates_JsonSerializerSettings);
			}
			catch ( Exception ) { }
			return null;
		}

		/// <summary>
		/// ErrorCode is nullable, so null means no error was recorded; Fail is 0 and is the generic
		/// failure.
		/// </summary>
		public class TemplateSaveResult {
			public bool Success { get; set; }
			public enum eErrorCode {
				Fail = 0,
				CannotParseTemplateFromJson,
				TemplateIdNotSpecified,
			}
			public eErrorCode? ErrorCode { get; set; }
			public List<string> ErrMsgs { get; set; } = new List<string>();
		}

		/// <summary>
		/// Parses the JSON, requires onlineData, cleans the template, then updates the manager on
		/// the UI thread. Dispatcher.Invoke is synchronous, so rs is complete before it is
		/// returned.
		/// </summary>
		public static TemplateSaveResult SaveTemplate(string templateInJson) {
			TemplateSaveResult rs = new TemplateSaveResult();


			AssetMetadataValidations.OnlineTemplate template = Template_Deserialize(templateInJson);
			if ( template == null ) {
				rs.ErrorCode = TemplateSaveResult.eErrorCode.CannotParseTemplateFromJson;
				rs.ErrMsgs.Add("Could not parse template from the json string");
				return rs;
			}
			if ( template.onlineData == null ) {
				rs.ErrorCode = TemplateSaveResult.eErrorCode.TemplateIdNotSpecified;
				rs.ErrMsgs.Add("Please specifiy the template id");
				return rs;
			}


			// Clean runs outside any try block, so an exception here leaves the method instead of
			// reaching rs.
			template.Clean();

			// Exceptions from UpdateTemplate are caught inside the delegate and recorded in rs.
			System.Windows.Application.Current.Dispatcher.Invoke(() => {
				AssetMetadataValidations.ValidationManager vm = IXVELIO.ProgramPattern.Singleton<AssetMetadataValidations.ValidationManager>.Instance;
				try {
					vm.UpdateTemplate(template);
					rs.Success = true;
				}
				catch ( Exception ex ) {
					rs.ErrorCode = TemplateSaveResult.eErrorCode.Fail;
					rs.ErrMsgs.Add(ex.Message);
				}
			});

			return rs;
		}


		public class AddNewTemplateResult {
			public bool Success { get; set; }
			public AssetMetadataValidations.OnlineTemplate Template { get; set; }
			public enum eErrorCode {
				Fail = 0,
			}
			public eErrorCode? ErrorCode { get; set; }
			public List<string> ErrMsgs { get; set; } = new List<string>();
		}

		/// <summary>
		/// Creates the new template on the UI thread; Dispatcher.Invoke rethrows an exception from
		/// the delegate, which the outer catch records as Fail.
		/// </summary>
		public static AddNewTemplateResult AddNewTemplate() {
			AddNewTemplateResult rs = new AddNewTemplateResult();
			AssetMetadataValidations.ValidationManager vm = IXVELIO.ProgramPattern.Singleton<AssetMetadataValidations.ValidationManager>.Instance;
			try {
				System.Windows.Application.Current.Dispatcher.Invoke(() => {
					rs.Template = vm.CreateOnlineTemplate();
				});
				rs.Success = true;
			}
			catch ( Exception ex ) {
				rs.ErrorCode = AddNewTemplateResult.eErrorCode.Fail;
				rs.ErrMsgs.Add(ex.Message);
			}
			return rs;
		}
		public class RemoveTemplateResult {
			public bool Success { get; set; }
			public enum eErrorCode {
				Fail = 0,
			}
			public eErrorCode? ErrorCode { get; set; }
			public List<string> ErrMsgs { get; set; } = new List<string>();
		}

		/// <summary>
		/// Finds the template by online id on the UI thread and removes it. An unknown id removes
		/// nothing but still reports Success.
		/// </summary>
		public static RemoveTemplateResult RemoveTemplate(int id) {
			RemoveTemplateResult rs= new RemoveTemplateResult();
			AssetMetadataValidations.ValidationManager vm = IXVELIO.ProgramPattern.Singleton<AssetMetadataValidations.ValidationManager>.Instance;
			try {
				System.Windows.Application.Current.Dispatcher.Invoke(() => {
					AssetMetadataValidations.Template template = vm.sortedOnlineTemplateList.FirstOrDefault(t => {
						// Casts every list entry to OnlineTemplate; an entry of another type
						// throws InvalidCastException, which ends up as Fail.
						AssetMetadataValidations.OnlineTemplate lt = (AssetMetadataValidations.OnlineTemplate)t;
						if ( lt.onlineData != null && lt.onlineData.id == id ) { return true; }
						return false;
					});
					if ( template != null ) {
						vm.RemoveTemplate(template);
					}
				});
				rs.Success = true;
			}
			catch ( Exception ex ) {
				rs.ErrorCode = RemoveTemplateResult.eErrorCode.Fail;
				rs.ErrMsgs.Add(ex.Message);
			}
			return rs;
		}

		public class ImportTemplateResult {
			public bool Success { get; set; }
			public enum eErrorCode {
				Fail = 0,
			}
			public eErrorCode? ErrorCode { get; set; }
			public List<string> ErrMsgs { get; set; } = new List<string>();
		}

		/// <summary>
		/// Hands the raw file content and description to the manager on the UI thread; any
		/// exception the manager throws becomes a Fail result.
		/// </summary>
		public static ImportTemplateResult ImportTemplate(string description, string fileContent) {
			ImportTemplateResult rs = new ImportTemplateResult();
			AssetMetadataValidations.ValidationManager vm = IXVELIO.ProgramPattern.Singleton<AssetMetadataValidations.ValidationManager>.Instance;
			try {
				System.Windows.Application.Current.Dispatcher.Invoke(() => {
					vm.ImportOnlineTemplateFromFileContent(fileContent, description);
				});
				rs.Success = true;
			}
			catch ( Exception ex ) {
				rs.ErrorCode = ImportTemplateResult.eErrorCode.Fail;
				rs.ErrMsgs.Add(ex.Message);
			}
			return rs;
		}


		public class ExportTemplateResult {
			public bool Success { get; set; }
			public string TemplateFileContentInJson { get; set; }
			public string Filename { get; set; }
			public enum eErrorCode {
				Fail = 0,
				CouldNotFindTemplateById,
			}
			public eErrorCode? ErrorCode { get; set; }
			public List<string> ErrMsgs { get; set; } = new List<string>();
		}

		/// <summary>
		/// Looks up the template by online id without using the dispatcher, and exports it with the
		/// template's own Serialize, not the converter-based helpers above.
		/// </summary>
		public static ExportTemplateResult ExportTemplate(int id) {
			ExportTemplateResult rs = new ExportTemplateResult();
			AssetMetadataValidations.ValidationManager vm = IXVELIO.ProgramPattern.Singleton<AssetMetadataValidations.ValidationManager>.Instance;
			try {
				AssetMetadataValidations.Template template = vm.sortedOnlineTemplateList.FirstOrDefault(t => {
					AssetMetadataValidations.OnlineTemplate lt = (AssetMetadataValidations.OnlineTemplate)t;
					if ( lt.onlineData != null && lt.onlineData.id == id ) { return true; }
					return false;
				});
				if ( template == null ) {
					rs.ErrMsgs.Add("Could not find the template by this id");
					rs.ErrorCode = ExportTemplateResult.eErrorCode.CouldNotFindTemplateById;
					return rs;
				}
				string templateInJson = template.Serialize();
				rs.TemplateFileContentInJson = templateInJson;
				// The file name is the description plus ".atpl": "News" gives "News.atpl", and a
				// null description gives ".atpl".
				rs.Filename = template.description + ".atpl";
				rs.Success = true;
			}
			catch ( Exception ex ) {
				rs.ErrorCode = ExportTemplateResult.eErrorCode.Fail;
				rs.ErrMsgs.Add(ex.Message);
			}
			return rs;
		}

		public class SaveCurrentMetadataAsNewTemplateResult {
			public bool Success { get; set; }
			public enum eErrorCode {
				Fail = 0,
			}
			public eErrorCode? ErrorCode { get; set; }
			public List<string> ErrMsgs { get; set; } = new List<string>();
		}
		/// <summary>
		/// A false return from the manager is turned into an exception so it reaches the same
		/// catch, and its message ends up in ErrMsgs.
		/// </summary>
		public static SaveCurrentMetadataAsNewTemplateResult SaveCurrentMetadataAsNewTemplate(string description) {
			SaveCurrentMetadataAsNewTemplateResult rs = new SaveCurrentMetadataAsNewTemplateResult();
			AssetMetadataValidations.ValidationManager vm = IXVELIO.ProgramPattern.Singleton<AssetMetadataValidations.ValidationManager>.Instance;
			try {
				System.Windows.Application.Current.Dispatcher.Invoke(() => {
					if ( !vm.SaveCurrentMetadataAsOnlineTemplate(description) ) {
						throw new Exception("Fail to save current metadata as new template");
					}
				});
				rs.Success = true;
			}
			catch ( Exception ex ) {
				rs.ErrorCode = SaveCurrentMetadataAsNewTemplateResult.eErrorCode.Fail;
				rs.ErrMsgs.Add(ex.Message);
			}
			return rs;
		}
	}
}
