/*
 * Describes to System.Text.Json how two settings types are read and written: the export
 * custom-format item, an object with seven string properties, and the layout positions type. For
 * the format item, the property initializer builds one metadata entry per property, each with
 * getter and setter delegates. A separate handler writes the same seven properties straight to a
 * Utf8JsonWriter, using names encoded once in static fields. For layout positions, a lazily cached
 * property asks the options for type metadata, and the factory method either defers to a
 * registered custom converter or assembles object metadata whose property list is filled later by
 * an initializer.
 */
#nullable disable
#pragma warning disable CS1591 // Disable warning for missing XML comments

namespace Dorvorio.SubtitleEdit.Logic.Config
{
    internal partial class SeJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Builds the property metadata list for the format item, one entry per serialized
        /// property. The options are passed in so each entry is created against the same serializer
        /// settings as the owning type. The array length, the slot indexes and the property names
        /// here must stay in step with the encoded-name fields and the serialize handler below;
        /// adding a property means growing the array and adding a slot in all three places.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] SeExportCustomFormatItemPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // Fixed size of seven, one slot per string property; a slot left unfilled would stay
            // null in the returned array.
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[7];
            // Describes the Name property: a public, non-virtual, ordinary property whose JSON
            // name is the CLR name, because JsonPropertyName is null and no attribute override is
            // recorded.
            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string?>
            {
                // No ignore condition, number handling, custom converter or extension-data role is
                // set, so the property is always read and written with the default string handling
                // from the options.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem),
                Converter = null,
                Getter = static obj => ((global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem)obj).Name,
                Setter = static (obj, value) => ((global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem)obj).Name = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Name",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem).GetProperty("Name", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Turns the description into live property metadata bound to these options; the getter
            // and setter cast the untyped object to the format item, so passing any other type
            // would throw an invalid cast.
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
            // Records the getter and setter as non-nullable; this only changes behavior when the
            // options ask for nullable annotations to be enforced, in which case a null Name on
            // read or write is rejected.
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;
            // Extension uses the same shape as Name: a plain public string read and written
            // through cast delegates under its own CLR name.
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string?>
            {
                // The AttributeProviderFactory below looks the property up by name, instance
                // binding, return type string and no index parameters, and only runs when
                // attribute data is actually requested.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem),
                Converter = null,
                Getter = static obj => ((global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem)obj).Extension,
                Setter = static (obj, value) => ((global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem)obj).Extension = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Extension",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem).GetProperty("Extension", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Slot one keeps Extension second in the property list, matching the order the handler
            // writes.
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);
            // Same non-nullable marking as Name, for both reading and writing Extension.
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;
            // FormatHeader is described the same way as the preceding strings, with no renaming or
            // special handling.
            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem),
                Converter = null,
                Getter = static obj => ((global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem)obj).FormatHeader,
                Setter = static (obj, value) => ((global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem)obj).FormatHeader = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "FormatHeader",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem).GetProperty("FormatHeader", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Slot two holds FormatHeader.
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info2);
            // Marked non-nullable on read and write like the entries before it.
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;
            // FormatParagraph, again a plain string property under its CLR name.
            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem),
                Converter = null,
                Getter = static obj => ((global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem)obj).FormatParagraph,
                Setter = static (obj, value) => ((global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem)obj).FormatParagraph = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "FormatParagraph",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem).GetProperty("FormatParagraph", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Slot three holds FormatParagraph.
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info3);
            // Non-nullable for both directions, as with the earlier slots.
            properties[3].IsGetNullable = false;
            properties[3].IsSetNullable = false;
            // FormatFooter, described exactly like the other string entries.
            var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem),
                Converter = null,
                Getter = static obj => ((global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem)obj).FormatFooter,
                Setter = static (obj, value) => ((global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem)obj).FormatFooter = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "FormatFooter",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem).GetProperty("FormatFooter", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Slot four holds FormatFooter.
            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info4);
            // Non-nullable marking for FormatFooter's getter and setter.
            properties[4].IsGetNullable = false;
            properties[4].IsSetNullable = false;
            // FormatTimeCode, another plain string property read and written through cast
            // delegates.
            var info5 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem),
                Converter = null,
                Getter = static obj => ((global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem)obj).FormatTimeCode,
                Setter = static (obj, value) => ((global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem)obj).FormatTimeCode = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "FormatTimeCode",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem).GetProperty("FormatTimeCode", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Slot five holds FormatTimeCode.
            properties[5] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info5);
            // Non-nullable marking for FormatTimeCode's getter and setter.
            properties[5].IsGetNullable = false;
            properties[5].IsSetNullable = false;
            // FormatNewLine, the seventh and last string property.
            var info6 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem),
                Converter = null,
                Getter = static obj => ((global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem)obj).FormatNewLine,
                Setter = static (obj, value) => ((global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem)obj).FormatNewLine = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "FormatNewLine",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem).GetProperty("FormatNewLine", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Slot six holds FormatNewLine; no nullability flags are assigned to this entry, so it
            // keeps whatever the metadata services set by default.
            properties[6] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info6);
            // Returns the completed array; the caller receives all seven entries in the order they
            // were filled.
            return properties;
        }

        /// <summary>
        /// Property names are encoded to JSON text once, when the type initializes, so each write
        /// reuses them instead of escaping the names again; a null encoder means the library's
        /// default encoder.
        /// </summary>
        private static readonly global::System.Text.Json.JsonEncodedText PropName_Name = global::System.Text.Json.JsonEncodedText.Encode("Name", encoder: null);
        private static readonly global::System.Text.Json.JsonEncodedText PropName_Extension = global::System.Text.Json.JsonEncodedText.Encode("Extension", encoder: null);
        private static readonly global::System.Text.Json.JsonEncodedText PropName_FormatHeader = global::System.Text.Json.JsonEncodedText.Encode("FormatHeader", encoder: null);
        private static readonly global::System.Text.Json.JsonEncodedText PropName_FormatParagraph = global::System.Text.Json.JsonEncodedText.Encode("FormatParagraph", encoder: null);
        private static readonly global::System.Text.Json.JsonEncodedText PropName_FormatFooter = global::System.Text.Json.JsonEncodedText.Encode("FormatFooter", encoder: null);
        private static readonly global::System.Text.Json.JsonEncodedText PropName_FormatTimeCode = global::System.Text.Json.JsonEncodedText.Encode("FormatTimeCode", encoder: null);
        private static readonly global::System.Text.Json.JsonEncodedText PropName_FormatNewLine = global::System.Text.Json.JsonEncodedText.Encode("FormatNewLine", encoder: null);

        /// <summary>
        /// Writes a format item directly, without going through the per-property metadata built
        /// above. A null item becomes a single JSON null. Otherwise it emits one object with all
        /// seven properties, always in the same fixed order and always present, even when a value
        /// is null. For example, an item with Name "Csv" and other values null is written as Name
        /// then Extension, FormatHeader and the rest, each as its own key.
        /// </summary>
        private void SeExportCustomFormatItemSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Dorvorio.SubtitleEdit.Features.Files.ExportCustomTextFormat.SeExportCustomFormatItem value)
        {
            // Reference check on the whole item; without it the property reads below would throw
            // on a null item.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            // Each WriteString call uses a pre-encoded name; a null string value is written as a
            // JSON null literal rather than being skipped.
            writer.WriteStartObject();
            writer.WriteString(PropName_Name, value.Name);
            writer.WriteString(PropName_Extension, value.Extension);
            writer.WriteString(PropName_FormatHeader, value.FormatHeader);
            writer.WriteString(PropName_FormatParagraph, value.FormatParagraph);
            writer.WriteString(PropName_FormatFooter, value.FormatFooter);
            writer.WriteString(PropName_FormatTimeCode, value.FormatTimeCode);
            writer.WriteString(PropName_FormatNewLine, value.FormatNewLine);
            // Closes the object opened above; the start and end calls must stay paired or the
            // writer's output becomes invalid JSON.
            writer.WriteEndObject();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Dorvorio.SubtitleEdit.Features.Main.Layout.InitLayout.LayoutPositions> LayoutPositions
        {
            // Fetches the metadata once and caches it in the backing field through the
            // null-coalescing assignment, so later reads return the same instance. The lookup goes
            // through Options, so the options' resolver chain decides which metadata is returned,
            // and the result is cast to the typed form.
            get => _LayoutPositions ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Dorvorio.SubtitleEdit.Features.Main.Layout.InitLayout.LayoutPositions>)Options.GetTypeInfo(typeof(global::Dorvorio.SubtitleEdit.Features.Main.Layout.InitLayout.LayoutPositions));
        }

        /// <summary>
        /// Produces metadata for layout positions against the given options. If the options carry a
        /// custom converter for this type, that converter's metadata is used as is. Otherwise the
        /// method builds object metadata that creates instances through the public parameterless
        /// constructor and writes them with the dedicated serialize handler. Either way, the result
        /// is stamped with this context as its originating resolver.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Dorvorio.SubtitleEdit.Features.Main.Layout.InitLayout.LayoutPositions> Create_LayoutPositions(global::System.Text.Json.JsonSerializerOptions options)
        {
            // Checks the options for a custom converter first; when one is found, the out value is
            // already populated and the object metadata construction below is skipped.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Dorvorio.SubtitleEdit.Features.Main.Layout.InitLayout.LayoutPositions>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Dorvorio.SubtitleEdit.Features.Main.Layout.InitLayout.LayoutPositions> jsonTypeInfo))
            {
                // Only a parameterless creator is supplied and no constructor-parameter metadata,
                // so reading always constructs an empty instance and then assigns properties one
                // by one.
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Dorvorio.SubtitleEdit.Features.Main.Layout.InitLayout.LayoutPositions>
                {
                    // The PropertyMetadataInitializer lambda captures options and runs only when
                    // the property list is first needed, delaying the work of building
                    // per-property metadata.
                    ObjectCreator = static () => new global::Dorvorio.SubtitleEdit.Features.Main.Layout.InitLayout.LayoutPositions(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => LayoutPositionsPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Dorvorio.SubtitleEdit.Features.Main.Layout.InitLayout.LayoutPositions).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = LayoutPositionsSerializeHandler
                };

                // Builds the typed object metadata from the values above, bound to these options.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Dorvorio.SubtitleEdit.Features.Main.Layout.InitLayout.LayoutPositions>(options, objectInfo);
                // Number handling is reset to the default, so numbers in this type follow the
                // options' own handling rather than a type-level override.
                jsonTypeInfo.NumberHandling = default;
            }

            // Set in both branches, including the converter one, so the metadata always reports
            // this context as the resolver it came from.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
#pragma warning restore CS1591
