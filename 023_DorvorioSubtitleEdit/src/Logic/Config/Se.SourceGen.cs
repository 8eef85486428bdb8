/*
 * Supplies System.Text.Json serialization metadata for the shortcut configuration types so they
 * can be read and written from prebuilt descriptions. Each type gets a cached JsonTypeInfo
 * property and a Create_ method that builds object metadata unless the runtime converter helper
 * supplies it. A PropInit method describes every property with getter and setter delegates, and a
 * SerializeHandler writes the object directly to a Utf8JsonWriter. Property names are encoded once
 * in static fields that the handlers share. The metadata arrays and the handlers list the same
 * properties in the same order, so that order decides the order of keys in the JSON.
 */
#nullable disable
namespace Dorvorio.SubtitleEdit.Logic.Config
{
    internal partial class SeJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Each name is encoded once when the type loads and reused on every write, so the handlers
        /// do not escape or transcode property names each time. One field serves every handler that
        /// writes a property of that name.
        /// </summary>
        private static readonly global::System.Text.Json.JsonEncodedText PropName_Name = global::System.Text.Json.JsonEncodedText.Encode("Name");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_Find = global::System.Text.Json.JsonEncodedText.Encode("Find");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_ReplaceWith = global::System.Text.Json.JsonEncodedText.Encode("ReplaceWith");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_Type = global::System.Text.Json.JsonEncodedText.Encode("Type");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_Steps = global::System.Text.Json.JsonEncodedText.Encode("Steps");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_ActiveIn = global::System.Text.Json.JsonEncodedText.Encode("ActiveIn");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_ActionName = global::System.Text.Json.JsonEncodedText.Encode("ActionName");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_Text = global::System.Text.Json.JsonEncodedText.Encode("Text");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_Position = global::System.Text.Json.JsonEncodedText.Encode("Position");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_UseRegex = global::System.Text.Json.JsonEncodedText.Encode("UseRegex");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_CaseSensitive = global::System.Text.Json.JsonEncodedText.Encode("CaseSensitive");

        /// <summary>
        /// Builds the three property descriptors for SeCustomShortcut at fixed indexes: Name at 0,
        /// Steps at 1, ActiveIn at 2. It only builds and returns descriptors and registers nothing
        /// itself, like SeCustomShortcutStepPropInit, which Create_SeCustomShortcutStep hands over
        /// as a deferred initializer.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] SeCustomShortcutPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // The array length must equal the number of descriptors filled in below. A new
            // property on SeCustomShortcut appears in this metadata only if the array grows and an
            // entry is added at the next index.
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[3];

            // Describes Name as a public, non-virtual string property. The getter and setter cast
            // the untyped object to SeCustomShortcut, so they must receive only instances of that
            // type.
            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.String>
            {
                // Converter and NumberHandling stay null, so the converter and the number rules
                // come from the options. AttributeProviderFactory reflects on the property only
                // when its attributes are requested, matching it by name, by return type and by
                // having no index parameters.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcut),
                Converter = null,
                Getter = static obj => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcut)obj).Name,
                Setter = static (obj, value) => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcut)obj).Name = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Name",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcut).GetProperty("Name", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.String), global::System.Array.Empty<global::System.Type>(), null),
            };
            // CreatePropertyInfo binds the descriptor to the options passed in, so this property
            // metadata belongs to that options instance.
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
            // Marking both directions as non-nullable records that Name is not meant to be null.
            // The serializer acts on this only when the options ask it to respect nullable
            // annotations, and then it rejects a null value in either direction.
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            // Steps is typed as a list of SeCustomShortcutStep, so each element is read and
            // written with the SeCustomShortcutStep metadata resolved through the same options.
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.List<global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcut),
                Converter = null,
                Getter = static obj => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcut)obj).Steps,
                Setter = static (obj, value) => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcut)obj).Steps = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Steps",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcut).GetProperty("Steps", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Collections.Generic.List<global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep>), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Index 1 matches the position of Steps between Name and ActiveIn in the serialize
            // handler below.
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);
            // As with Name, the list is flagged non-nullable in both directions. This matters only
            // when the options enforce nullable annotations.
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;

            // ActiveIn has the same shape as Name: a string whose get and set are both flagged
            // non-nullable.
            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.String>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcut),
                Converter = null,
                Getter = static obj => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcut)obj).ActiveIn,
                Setter = static (obj, value) => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcut)obj).ActiveIn = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ActiveIn",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcut).GetProperty("ActiveIn", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.String), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info2);
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;

            // The array is returned in index order, which becomes the property order when
            // serialization is driven by metadata.
            return properties;
        }

        /// <summary>
        /// Fast-path writer that emits a SeCustomShortcut directly instead of walking the property
        /// metadata. Example: with Name "A" and ActiveIn "B" it writes
        /// {"Name":"A","Steps":…,"ActiveIn":"B"}, and ListSeCustomShortcutStepSerializeHandler
        /// writes the Steps value.
        /// </summary>
        private void SeCustomShortcutSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcut value)
        {
            // A null object becomes the JSON literal null with no braces, so the caller does not
            // need its own null check.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            // Start and end must stay paired around the three properties, or the writer is left
            // inside an open object.
            writer.WriteStartObject();

            // WriteString writes JSON null when the string is null, so a null Name comes out as
            // "Name":null and is not skipped.
            writer.WriteString(PropName_Name, value.Name);
            // The name is written first and the value is delegated, because the list handler
            // writes only a value, which must follow this name directly.
            writer.WritePropertyName(PropName_Steps);
            ListSeCustomShortcutStepSerializeHandler(writer, value.Steps);
            // ActiveIn is written last, after the Steps value is complete, which keeps the key
            // order the same as the metadata.
            writer.WriteString(PropName_ActiveIn, value.ActiveIn);

            writer.WriteEndObject();
        }
        /// <summary>
        /// Metadata for type <see cref="global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep"/>.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep> SeCustomShortcutStep
        {
            // On the first read the metadata is resolved through Options.GetTypeInfo and stored in
            // _SeCustomShortcutStep, and later reads return the stored instance. Resolving through
            // the options, instead of calling Create_SeCustomShortcutStep directly, lets the
            // options' resolver and its own cache choose the metadata.
            get => _SeCustomShortcutStep ?? (_SeCustomShortcutStep = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep>)Options.GetTypeInfo(typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep)));
        }

        /// <summary>
        /// Builds the SeCustomShortcutStep metadata for one options instance. The result is either
        /// what the runtime converter helper returns or an object description assembled here.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep> Create_SeCustomShortcutStep(global::System.Text.Json.JsonSerializerOptions options)
        {
            // When the helper returns true, its metadata is used as it is and no object
            // description is built. Only the resolver link at the end is still applied.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep> jsonTypeInfo))
            {
                // This description is built only on the path where the helper returns false.
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep>
                {
                    // Deserialization creates each step with the parameterless constructor and
                    // then assigns properties through the setters, because no parameterized
                    // constructor creator is given.
                    ObjectCreator = static () => new global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => SeCustomShortcutStepPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = SeCustomShortcutStepSerializeHandler,
                };

                // CreateObjectInfo ties the description to these options. The property metadata
                // comes later, when PropertyMetadataInitializer first runs.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep>(options, objectInfo);
                // Null number handling leaves numeric handling to the options. None of the eight
                // properties described for this type is numeric.
                jsonTypeInfo.NumberHandling = null;
            }

            // This runs on both paths, so metadata from the helper is also recorded as coming from
            // this context.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Describes the eight SeCustomShortcutStep properties. Six are strings at indexes 0 to 5
        /// (Type, ActionName, Text, Position, Find, ReplaceWith) and two are booleans at 6 and 7
        /// (UseRegex, CaseSensitive).
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] SeCustomShortcutStepPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // The length 8 must match the descriptors filled in below; a new step property needs a
            // larger array and a new index.
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[8];

            // Type at index 0 is a string that is cast from the untyped object to
            // SeCustomShortcutStep in both delegates.
            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.String>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep),
                Converter = null,
                Getter = static obj => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep)obj).Type,
                Setter = static (obj, value) => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep)obj).Type = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Type",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep).GetProperty("Type", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.String), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Type is flagged non-nullable for reading and writing, and so is every string entry
            // that follows.
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            // ActionName at index 1 has the same string shape as Type.
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.String>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep),
                Converter = null,
                Getter = static obj => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep)obj).ActionName,
                Setter = static (obj, value) => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep)obj).ActionName = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ActionName",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep).GetProperty("ActionName", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.String), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;

            // Text at index 2 has the same string shape.
            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.String>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep),
                Converter = null,
                Getter = static obj => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep)obj).Text,
                Setter = static (obj, value) => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep)obj).Text = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Text",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep).GetProperty("Text", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.String), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info2);
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;

            // Position is described as a string, not as a number, so it is read and written as
            // JSON text.
            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.String>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep),
                Converter = null,
                Getter = static obj => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep)obj).Position,
                Setter = static (obj, value) => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep)obj).Position = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Position",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep).GetProperty("Position", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.String), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info3);
            properties[3].IsGetNullable = false;
            properties[3].IsSetNullable = false;

            // Find at index 4 is a string, paired in the handler with ReplaceWith at index 5.
            var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.String>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep),
                Converter = null,
                Getter = static obj => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep)obj).Find,
                Setter = static (obj, value) => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep)obj).Find = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Find",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep).GetProperty("Find", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.String), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info4);
            properties[4].IsGetNullable = false;
            properties[4].IsSetNullable = false;

            // ReplaceWith at index 5 is the last string descriptor before the two booleans.
            var info5 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.String>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep),
                Converter = null,
                Getter = static obj => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep)obj).ReplaceWith,
                Setter = static (obj, value) => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep)obj).ReplaceWith = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ReplaceWith",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep).GetProperty("ReplaceWith", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.String), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[5] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info5);
            properties[5].IsGetNullable = false;
            properties[5].IsSetNullable = false;

            // UseRegex is a bool, so its setter needs no null handling and no nullability flags
            // are set after it is created, unlike the string entries.
            var info6 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Boolean>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep),
                Converter = null,
                Getter = static obj => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep)obj).UseRegex,
                Setter = static (obj, value) => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep)obj).UseRegex = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "UseRegex",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep).GetProperty("UseRegex", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Boolean), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Only CreatePropertyInfo is called for the boolean entries, because a bool cannot
            // hold null.
            properties[6] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info6);

            // CaseSensitive at index 7 is the last of the eight descriptors and is also the last
            // key the handler writes.
            var info7 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Boolean>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep),
                Converter = null,
                Getter = static obj => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep)obj).CaseSensitive,
                Setter = static (obj, value) => ((global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep)obj).CaseSensitive = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "CaseSensitive",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep).GetProperty("CaseSensitive", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Boolean), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Filling index 7 completes the array, so no slot is left null when it is returned.
            properties[7] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info7);

            return properties;
        }

        /// <summary>
        /// Writes a step as a flat object with eight keys, in the same order as the metadata array.
        /// Example: with Type "x", Find "a", ReplaceWith "b", UseRegex true and the other values
        /// null or false, it writes
        /// {"Type":"x","ActionName":null,"Text":null,"Position":null,"Find":"a","ReplaceWith":"b","UseRegex":true,"CaseSensitive":false}.
        /// </summary>
        private void SeCustomShortcutStepSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Dorvorio.SubtitleEdit.Logic.Config.SeCustomShortcutStep value)
        {
            // A null step becomes the literal null, which keeps a null entry in place in any array
            // being written.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            // Each string is written even when it is null, so a non-null step always produces all
            // eight keys.
            writer.WriteString(PropName_Type, value.Type);
            writer.WriteString(PropName_ActionName, value.ActionName);
            writer.WriteString(PropName_Text, value.Text);
            writer.WriteString(PropName_Position, value.Position);
            writer.WriteString(PropName_Find, value.Find);
            writer.WriteString(PropName_ReplaceWith, value.ReplaceWith);
            // The two booleans are written as the JSON literals true or false, never as strings.
            writer.WriteBoolean(PropName_UseRegex, value.UseRegex);
            writer.WriteBoolean(PropName_CaseSensitive, value.CaseSensitive);

            writer.WriteEndObject();
        }
        /// <summary>
        /// Metadata for type <see cref="global::Dorvorio.SubtitleEdit.Logic.Config.SeDCinemaSmpte"/>.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Dorvorio.SubtitleEdit.Logic.Config.SeDCinemaSmpte> SeDCinemaSmpte
        {
            // Uses the same caching pattern as SeCustomShortcutStep: the first read resolves
            // through the options and stores the result in _SeDCinemaSmpte.
            get => _SeDCinemaSmpte ?? (_SeDCinemaSmpte = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Dorvorio.SubtitleEdit.Logic.Config.SeDCinemaSmpte>)Options.GetTypeInfo(typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeDCinemaSmpte)));
        }

        /// <summary>
        /// Builds the SeDCinemaSmpte metadata the same way as Create_SeCustomShortcutStep. It
        /// references SeDCinemaSmptePropInit and SeDCinemaSmpteSerializeHandler by name.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Dorvorio.SubtitleEdit.Logic.Config.SeDCinemaSmpte> Create_SeDCinemaSmpte(global::System.Text.Json.JsonSerializerOptions options)
        {
            // If the runtime converter helper supplies the metadata, the object description below
            // is skipped.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Dorvorio.SubtitleEdit.Logic.Config.SeDCinemaSmpte>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Dorvorio.SubtitleEdit.Logic.Config.SeDCinemaSmpte> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Dorvorio.SubtitleEdit.Logic.Config.SeDCinemaSmpte>
                {
                    // Instances come from the parameterless constructor, and properties are then
                    // set one by one.
                    ObjectCreator = static () => new global::Dorvorio.SubtitleEdit.Logic.Config.SeDCinemaSmpte(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => SeDCinemaSmptePropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Dorvorio.SubtitleEdit.Logic.Config.SeDCinemaSmpte).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = SeDCinemaSmpteSerializeHandler,
                };

                // The object metadata is bound to the options passed in, as for the step type.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Dorvorio.SubtitleEdit.Logic.Config.SeDCinemaSmpte>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            // The context is recorded as the origin on both branches before the metadata is
            // returned.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
