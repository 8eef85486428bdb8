/*
 * Provides source-generated System.Text.Json support for the beautify-time-codes settings. It
 * writes a SeBeautifyTimeCodes instance as one flat JSON object, and builds and caches the
 * metadata for SeBeautifyTimeCodesCustomProfile. The serialize handler writes 43 properties in a
 * fixed order using names encoded once in static fields. It hands the CustomProfiles value to
 * ListSeBeautifyTimeCodesCustomProfileSerializeHandler on the same writer. The metadata path
 * starts at the cached SeBeautifyTimeCodesCustomProfile property, which asks Options for the type
 * info. Create_SeBeautifyTimeCodesCustomProfile builds object metadata only when the options carry
 * no custom converter for that type.
 */
using Dorvorio.SubtitleEdit.Logic.Config;
using System;
using System.CodeDom.Compiler;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Dorvorio.SubtitleEdit.Logic.Config;

internal partial class SeJsonContext : JsonSerializerContext, IJsonTypeInfoResolver
{
    /// <summary>
    /// Property names are encoded once at type load, so each write reuses the escaped UTF-8 form
    /// instead of escaping the string again. The JSON keys are these literals exactly, so renaming
    /// a C# property alone does not change the output.
    /// </summary>
    private static readonly JsonEncodedText PropName_Saved = JsonEncodedText.Encode("Saved");
    private static readonly JsonEncodedText PropName_AlignTimeCodes = JsonEncodedText.Encode("AlignTimeCodes");
    private static readonly JsonEncodedText PropName_ExtractExactTimeCodes = JsonEncodedText.Encode("ExtractExactTimeCodes");
    private static readonly JsonEncodedText PropName_SnapToShotChanges = JsonEncodedText.Encode("SnapToShotChanges");
    private static readonly JsonEncodedText PropName_OverlapThreshold = JsonEncodedText.Encode("OverlapThreshold");
    private static readonly JsonEncodedText PropName_CustomProfiles = JsonEncodedText.Encode("CustomProfiles");
    private static readonly JsonEncodedText PropName_Gap = JsonEncodedText.Encode("Gap");
    private static readonly JsonEncodedText PropName_InCuesGap = JsonEncodedText.Encode("InCuesGap");
    private static readonly JsonEncodedText PropName_InCuesLeftGreenZone = JsonEncodedText.Encode("InCuesLeftGreenZone");
    private static readonly JsonEncodedText PropName_InCuesLeftRedZone = JsonEncodedText.Encode("InCuesLeftRedZone");
    private static readonly JsonEncodedText PropName_InCuesRightRedZone = JsonEncodedText.Encode("InCuesRightRedZone");
    private static readonly JsonEncodedText PropName_InCuesRightGreenZone = JsonEncodedText.Encode("InCuesRightGreenZone");
    private static readonly JsonEncodedText PropName_OutCuesGap = JsonEncodedText.Encode("OutCuesGap");
    private static readonly JsonEncodedText PropName_OutCuesLeftGreenZone = JsonEncodedText.Encode("OutCuesLeftGreenZone");
    private static readonly JsonEncodedText PropName_OutCuesLeftRedZone = JsonEncodedText.Encode("OutCuesLeftRedZone");
    private static readonly JsonEncodedText PropName_OutCuesRightRedZone = JsonEncodedText.Encode("OutCuesRightRedZone");
    private static readonly JsonEncodedText PropName_OutCuesRightGreenZone = JsonEncodedText.Encode("OutCuesRightGreenZone");
    private static readonly JsonEncodedText PropName_ConnectedSubtitlesInCueClosestLeftGap = JsonEncodedText.Encode("ConnectedSubtitlesInCueClosestLeftGap");
    private static readonly JsonEncodedText PropName_ConnectedSubtitlesInCueClosestRightGap = JsonEncodedText.Encode("ConnectedSubtitlesInCueClosestRightGap");
    private static readonly JsonEncodedText PropName_ConnectedSubtitlesOutCueClosestLeftGap = JsonEncodedText.Encode("ConnectedSubtitlesOutCueClosestLeftGap");
    private static readonly JsonEncodedText PropName_ConnectedSubtitlesOutCueClosestRightGap = JsonEncodedText.Encode("ConnectedSubtitlesOutCueClosestRightGap");
    private static readonly JsonEncodedText PropName_ConnectedSubtitlesLeftGreenZone = JsonEncodedText.Encode("ConnectedSubtitlesLeftGreenZone");
    private static readonly JsonEncodedText PropName_ConnectedSubtitlesLeftRedZone = JsonEncodedText.Encode("ConnectedSubtitlesLeftRedZone");
    private static readonly JsonEncodedText PropName_ConnectedSubtitlesRightRedZone = JsonEncodedText.Encode("ConnectedSubtitlesRightRedZone");
    private static readonly JsonEncodedText PropName_ConnectedSubtitlesRightGreenZone = JsonEncodedText.Encode("ConnectedSubtitlesRightGreenZone");
    private static readonly JsonEncodedText PropName_ConnectedSubtitlesTreatConnected = JsonEncodedText.Encode("ConnectedSubtitlesTreatConnected");
    private static readonly JsonEncodedText PropName_ChainingGeneralUseZones = JsonEncodedText.Encode("ChainingGeneralUseZones");
    private static readonly JsonEncodedText PropName_ChainingGeneralMaxGap = JsonEncodedText.Encode("ChainingGeneralMaxGap");
    private static readonly JsonEncodedText PropName_ChainingGeneralLeftGreenZone = JsonEncodedText.Encode("ChainingGeneralLeftGreenZone");
    private static readonly JsonEncodedText PropName_ChainingGeneralLeftRedZone = JsonEncodedText.Encode("ChainingGeneralLeftRedZone");
    private static readonly JsonEncodedText PropName_ChainingGeneralShotChangeBehavior = JsonEncodedText.Encode("ChainingGeneralShotChangeBehavior");
    private static readonly JsonEncodedText PropName_ChainingInCueOnShotUseZones = JsonEncodedText.Encode("ChainingInCueOnShotUseZones");
    private static readonly JsonEncodedText PropName_ChainingInCueOnShotMaxGap = JsonEncodedText.Encode("ChainingInCueOnShotMaxGap");
    private static readonly JsonEncodedText PropName_ChainingInCueOnShotLeftGreenZone = JsonEncodedText.Encode("ChainingInCueOnShotLeftGreenZone");
    private static readonly JsonEncodedText PropName_ChainingInCueOnShotLeftRedZone = JsonEncodedText.Encode("ChainingInCueOnShotLeftRedZone");
    private static readonly JsonEncodedText PropName_ChainingInCueOnShotShotChangeBehavior = JsonEncodedText.Encode("ChainingInCueOnShotShotChangeBehavior");
    private static readonly JsonEncodedText PropName_ChainingInCueOnShotCheckGeneral = JsonEncodedText.Encode("ChainingInCueOnShotCheckGeneral");
    private static readonly JsonEncodedText PropName_ChainingOutCueOnShotUseZones = JsonEncodedText.Encode("ChainingOutCueOnShotUseZones");
    private static readonly JsonEncodedText PropName_ChainingOutCueOnShotMaxGap = JsonEncodedText.Encode("ChainingOutCueOnShotMaxGap");
    private static readonly JsonEncodedText PropName_ChainingOutCueOnShotRightRedZone = JsonEncodedText.Encode("ChainingOutCueOnShotRightRedZone");
    private static readonly JsonEncodedText PropName_ChainingOutCueOnShotRightGreenZone = JsonEncodedText.Encode("ChainingOutCueOnShotRightGreenZone");
    private static readonly JsonEncodedText PropName_ChainingOutCueOnShotShotChangeBehavior = JsonEncodedText.Encode("ChainingOutCueOnShotShotChangeBehavior");
    private static readonly JsonEncodedText PropName_ChainingOutCueOnShotCheckGeneral = JsonEncodedText.Encode("ChainingOutCueOnShotCheckGeneral");

    /// <summary>
    /// Writes one JSON value at the writer's current position, so the caller must leave the writer
    /// where a value is allowed, such as after a property name or inside an array.
    /// </summary>
    private void SeBeautifyTimeCodesSerializeHandler(Utf8JsonWriter writer, SeBeautifyTimeCodes? value)
    {
        // A null settings object becomes the JSON literal null, not an empty object, and no
        // properties are written.
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        // Everything from here to WriteEndObject forms one object, and the start and end calls
        // must stay balanced on every path.
        writer.WriteStartObject();

        writer.WriteBoolean(PropName_Saved, value.Saved);
        writer.WriteBoolean(PropName_AlignTimeCodes, value.AlignTimeCodes);
        writer.WriteBoolean(PropName_ExtractExactTimeCodes, value.ExtractExactTimeCodes);
        writer.WriteBoolean(PropName_SnapToShotChanges, value.SnapToShotChanges);
        // The WriteNumber overload follows the property's declared numeric type, so the JSON holds
        // the plain number with no unit or formatting added.
        writer.WriteNumber(PropName_OverlapThreshold, value.OverlapThreshold);
        // The name and the nested list are written in two steps. The list handler must write
        // exactly one value next, otherwise the writer is left holding a property name with no
        // value.
        writer.WritePropertyName(PropName_CustomProfiles);
        ListSeBeautifyTimeCodesCustomProfileSerializeHandler(writer, value.CustomProfiles);
        writer.WriteNumber(PropName_Gap, value.Gap);
        writer.WriteNumber(PropName_InCuesGap, value.InCuesGap);
        writer.WriteNumber(PropName_InCuesLeftGreenZone, value.InCuesLeftGreenZone);
        writer.WriteNumber(PropName_InCuesLeftRedZone, value.InCuesLeftRedZone);
        writer.WriteNumber(PropName_InCuesRightRedZone, value.InCuesRightRedZone);
        writer.WriteNumber(PropName_InCuesRightGreenZone, value.InCuesRightGreenZone);
        writer.WriteNumber(PropName_OutCuesGap, value.OutCuesGap);
        writer.WriteNumber(PropName_OutCuesLeftGreenZone, value.OutCuesLeftGreenZone);
        writer.WriteNumber(PropName_OutCuesLeftRedZone, value.OutCuesLeftRedZone);
        writer.WriteNumber(PropName_OutCuesRightRedZone, value.OutCuesRightRedZone);
        writer.WriteNumber(PropName_OutCuesRightGreenZone, value.OutCuesRightGreenZone);
        writer.WriteNumber(PropName_ConnectedSubtitlesInCueClosestLeftGap, value.ConnectedSubtitlesInCueClosestLeftGap);
        writer.WriteNumber(PropName_ConnectedSubtitlesInCueClosestRightGap, value.ConnectedSubtitlesInCueClosestRightGap);
        writer.WriteNumber(PropName_ConnectedSubtitlesOutCueClosestLeftGap, value.ConnectedSubtitlesOutCueClosestLeftGap);
        writer.WriteNumber(PropName_ConnectedSubtitlesOutCueClosestRightGap, value.ConnectedSubtitlesOutCueClosestRightGap);
        writer.WriteNumber(PropName_ConnectedSubtitlesLeftGreenZone, value.ConnectedSubtitlesLeftGreenZone);
        writer.WriteNumber(PropName_ConnectedSubtitlesLeftRedZone, value.ConnectedSubtitlesLeftRedZone);
        writer.WriteNumber(PropName_ConnectedSubtitlesRightRedZone, value.ConnectedSubtitlesRightRedZone);
        writer.WriteNumber(PropName_ConnectedSubtitlesRightGreenZone, value.ConnectedSubtitlesRightGreenZone);
        // This setting goes out as a number rather than a boolean, so readers of the JSON must
        // expect a numeric value here.
        writer.WriteNumber(PropName_ConnectedSubtitlesTreatConnected, value.ConnectedSubtitlesTreatConnected);
        writer.WriteBoolean(PropName_ChainingGeneralUseZones, value.ChainingGeneralUseZones);
        writer.WriteNumber(PropName_ChainingGeneralMaxGap, value.ChainingGeneralMaxGap);
        writer.WriteNumber(PropName_ChainingGeneralLeftGreenZone, value.ChainingGeneralLeftGreenZone);
        writer.WriteNumber(PropName_ChainingGeneralLeftRedZone, value.ChainingGeneralLeftRedZone);
        // Shot-change behavior is stored as its raw numeric value, so the JSON carries that number
        // and no symbolic name.
        writer.WriteNumber(PropName_ChainingGeneralShotChangeBehavior, value.ChainingGeneralShotChangeBehavior);
        writer.WriteBoolean(PropName_ChainingInCueOnShotUseZones, value.ChainingInCueOnShotUseZones);
        writer.WriteNumber(PropName_ChainingInCueOnShotMaxGap, value.ChainingInCueOnShotMaxGap);
        writer.WriteNumber(PropName_ChainingInCueOnShotLeftGreenZone, value.ChainingInCueOnShotLeftGreenZone);
        writer.WriteNumber(PropName_ChainingInCueOnShotLeftRedZone, value.ChainingInCueOnShotLeftRedZone);
        writer.WriteNumber(PropName_ChainingInCueOnShotShotChangeBehavior, value.ChainingInCueOnShotShotChangeBehavior);
        writer.WriteBoolean(PropName_ChainingInCueOnShotCheckGeneral, value.ChainingInCueOnShotCheckGeneral);
        writer.WriteBoolean(PropName_ChainingOutCueOnShotUseZones, value.ChainingOutCueOnShotUseZones);
        writer.WriteNumber(PropName_ChainingOutCueOnShotMaxGap, value.ChainingOutCueOnShotMaxGap);
        writer.WriteNumber(PropName_ChainingOutCueOnShotRightRedZone, value.ChainingOutCueOnShotRightRedZone);
        writer.WriteNumber(PropName_ChainingOutCueOnShotRightGreenZone, value.ChainingOutCueOnShotRightGreenZone);
        writer.WriteNumber(PropName_ChainingOutCueOnShotShotChangeBehavior, value.ChainingOutCueOnShotShotChangeBehavior);
        writer.WriteBoolean(PropName_ChainingOutCueOnShotCheckGeneral, value.ChainingOutCueOnShotCheckGeneral);

        // Closes the object opened above, which returns the writer to the enclosing container's
        // state.
        writer.WriteEndObject();
    }

    /// <summary>
    /// Lazily caches the type info in a backing field through ??=. Two concurrent first calls may
    /// both query Options, and the later assignment wins. The cast throws InvalidCastException if
    /// Options returns info that is not generic over this type.
    /// </summary>
    public JsonTypeInfo<SeBeautifyTimeCodesCustomProfile> SeBeautifyTimeCodesCustomProfile => _SeBeautifyTimeCodesCustomProfile ??= (JsonTypeInfo<SeBeautifyTimeCodesCustomProfile>)Options.GetTypeInfo(typeof(SeBeautifyTimeCodesCustomProfile));
    /// <summary>
    /// Builds the metadata that Options uses for SeBeautifyTimeCodesCustomProfile, either from a
    /// converter found in options or from the object description below.
    /// </summary>
    private JsonTypeInfo<SeBeautifyTimeCodesCustomProfile> Create_SeBeautifyTimeCodesCustomProfile(JsonSerializerOptions options)
    {
        // If the options supply a converter for this type, the type info built from that converter
        // is kept. The object description, property initializer and fast-path handler are then all
        // skipped.
        if (!TryGetTypeInfoForRuntimeCustomConverter(options, out JsonTypeInfo<SeBeautifyTimeCodesCustomProfile> jsonTypeInfo))
        {
            // ObjectCreator uses the parameterless constructor for deserialization. The property
            // list is produced by SeBeautifyTimeCodesCustomProfilePropInit only when the metadata
            // needs it, and it receives the same options instance. The constructor lookup accepts
            // public and non-public instance constructors that take no arguments, and it serves
            // only as the attribute provider.
            var objectInfo = new JsonObjectInfoValues<SeBeautifyTimeCodesCustomProfile>
            {
                ObjectCreator = () => new SeBeautifyTimeCodesCustomProfile(),
                PropertyMetadataInitializer = _ => SeBeautifyTimeCodesCustomProfilePropInit(options),
                ConstructorAttributeProviderFactory = static () => typeof(SeBeautifyTimeCodesCustomProfile).GetConstructor(
                        System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                        binder: null,
                        Array.Empty<Type>(),
                        modifiers: null),
            };
            // Registers the fast-path writer. The serializer can call it directly instead of
            // walking the property metadata when the options allow it.
            objectInfo.SerializeHandler = SeBeautifyTimeCodesCustomProfileSerializeHandler;
            // CreateObjectInfo turns the description into the JsonTypeInfo tied to this options
            // instance.
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
            // A null value means no per-type number handling, so the setting from the options
            // applies.
            jsonTypeInfo.NumberHandling = null;
        }
        // Both branches mark the result as coming from this context, so a converter-based type
        // info is also attributed to this resolver.
        jsonTypeInfo.OriginatingResolver = this;
        // Returns the converter-based or object-based info, which the cached property above then
        // casts and stores.
        return jsonTypeInfo;
    }
}
