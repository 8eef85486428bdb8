/*
 * Turns an AssetMetadata object into a display-ready JSON tree and pairs it with per-field
 * descriptions. The object is serialized, then enum fields are replaced by their Description text,
 * numeric fields by unit-formatted strings, and loudness values by strings with units. Sections
 * that are empty or do not apply are removed. Field descriptions and validation records come from
 * reflective walks over the same object's properties, each keyed by a dotted path with [i] indexes
 * for collection items. Loudness units come from shared state on the AudioLoudnessManager
 * singleton, and the top-level builders return null instead of throwing.
 */
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXVELIO.Attributes;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace CommonControls.Code.MainPlayer.WebSocket {
    public class AssetMetadataForIrisCloudHelper {
        /// <summary>
        /// Either part can be null independently: Data when conversion fails, FieldDescriptions
        /// when no property carries a description or the walk fails.
        /// </summary>
        public static AssetMetadataData Create(AssetMetadata assetMetadata, AXPlayerController axPlayerController) {
            return new AssetMetadataData() {
                Data = CreateFromAssetMetadata(assetMetadata, axPlayerController),
                FieldDescriptions = AssetMetadataExtendedData.CreateFieldDescriptionsFromAssetMetadata(assetMetadata)
            };
        }
        /// <summary>
        /// Returns null for null input and for any exception; for example, if "videos", "audios",
        /// "timecodes", "subtitles" or "loudness" is missing from the serialized object,
        /// enumerating or indexing the null token throws and lands in the catch below.
        /// </summary>
        public static JObject CreateFromAssetMetadata(AssetMetadata assetMetadata, AXPlayerController axPlayerController) {
            if (assetMetadata == null) {
                return null;
            }
            try {
                // Round-tripping through the serializer makes the tree use the serialized key
                // names ("scan_mode", "bitrate", ...), which every lookup below relies on.
                JObject jo = JObject.Parse(JsonConvert.SerializeObject(assetMetadata));

                foreach (var videoData in jo["videos"]) {
                    videoData["filename"] = videoData["filename"].ToString();
                    // The enum's name or number from the JSON is parsed case-insensitively; a
                    // value that does not parse throws, which makes the whole conversion return
                    // null.
                    videoData["scan_mode"] = EnumToDescription<AssetMetadata.Video.ScanMode>(videoData["scan_mode"].ToString());
                    videoData["scan_order"] = EnumToDescription<AssetMetadata.Video.ScanOrder>(videoData["scan_order"].ToString());
                    videoData["color_space"] = EnumToDescription<AssetMetadata.Video.ColorSpace>(videoData["color_space"].ToString());
                    videoData["chroma_sampling"] = EnumToDescription<AssetMetadata.Video.ChromaSampling>(videoData["chroma_sampling"].ToString());
                    videoData["frame_layout"] = EnumToDescription<AssetMetadata.Video.FrameLayout>(videoData["frame_layout"].ToString());
                    // The format attribute is read from the first video for every element, because
                    // it belongs to the property and is the same for all items; the loop only runs
                    // when at least one video exists.
                    videoData["bitrate"] = DisplayWithFormatInUnits(videoData.Value<object>("bitrate"), assetMetadata.videos[0].GetCustomAttrbuteByPropertyName<DisplayWithFormatInUnitsAttribute>("bitrate"));
                    videoData["compression_mode"] = EnumToDescription<AssetMetadata.Video.CompressionMode>(videoData["compression_mode"].ToString());
                }

                foreach (var audioData in jo["audios"]) {
                    audioData["filename"] = audioData["filename"].ToString();
                    audioData["sampling"] = DisplayWithFormatInUnits(audioData.Value<object>("sampling"), assetMetadata.audios[0].GetCustomAttrbuteByPropertyName<DisplayWithFormatInUnitsAttribute>("sampling"));
                    audioData["bitrate"] = DisplayWithFormatInUnits(audioData.Value<object>("bitrate"), assetMetadata.audios[0].GetCustomAttrbuteByPropertyName<DisplayWithFormatInUnitsAttribute>("bitrate"));
                    audioData["output_sampling"] = DisplayWithFormatInUnits(audioData.Value<object>("output_sampling"), assetMetadata.audios[0].GetCustomAttrbuteByPropertyName<DisplayWithFormatInUnitsAttribute>("output_sampling"));

                    // A label token with no child values is dropped by removing its parent
                    // property. HasValues is false for empty arrays and objects and also for plain
                    // scalar values, so a scalar label is removed too.
                    var mcaGroupLabel = audioData["mca_group_label"];
                    if (mcaGroupLabel != null) {
                        if (!mcaGroupLabel.HasValues) {
                            mcaGroupLabel.Parent?.Remove();
                        }
                    }
                }

                foreach (var timecodeData in jo["timecodes"]) {
                    timecodeData["filename"] = timecodeData["filename"].ToString();
                    timecodeData["drop_frame"] = EnumToDescription<AssetMetadata.Timecode.DropFrameMode>(timecodeData["drop_frame"].ToString());
                    timecodeData["mode"] = EnumToDescription<AssetMetadata.Timecode.TimecodeMode>(timecodeData["mode"].ToString());
                }

                foreach (var subtitleData in jo["subtitles"]) {
                    subtitleData["filename"] = subtitleData["filename"].ToString();
                }

                var loudnessData = jo["loudness"];
                // A null reading becomes the not-available placeholder rather than a number with a
                // unit.
                loudnessData["integrated"] = LoudnessWithUnit(loudnessData.Value<double?>("integrated"), LoudnessUnitType.Loudness);
                loudnessData["range"] = LoudnessWithUnit(loudnessData.Value<double?>("range"), LoudnessUnitType.LoudnessRange);
                loudnessData["maxMomentary"] = LoudnessWithUnit(loudnessData.Value<double?>("maxMomentary"), LoudnessUnitType.Loudness);
                loudnessData["maxShortTerm"] = LoudnessWithUnit(loudnessData.Value<double?>("maxShortTerm"), LoudnessUnitType.Loudness);
                loudnessData["truePeak"] = LoudnessWithUnit(loudnessData.Value<double?>("truePeak"), LoudnessUnitType.LoudnessDB);
                loudnessData["samplePeak"] = LoudnessWithUnit(loudnessData.Value<double?>("samplePeak"), LoudnessUnitType.LoudnessDB);
                // The speech-gated integrated value is kept and formatted only for the Dolby
                // Dialogue Intelligence decoder; for any other decoder the property is removed
                // from the output.
                if (axPlayerController.loudnessDecoderType == AXPlayerWrapper.LoudnessDecoderType.DolbyDialogueIntelligence) {
                    loudnessData["integratedSpeechGating"] = LoudnessWithUnit(loudnessData.Value<double?>("integratedSpeechGating"), LoudnessUnitType.LoudnessDB);
                } else {
                    loudnessData["integratedSpeechGating"]?.Parent?.Remove();
                }

                var jalletorMetaData = jo["jalletorMeta"];
                if (jalletorMetaData != null) {
                    // The XML entry is removed when the source object's XML string is reported
                    // empty, and the whole section is then dropped if it has nothing left.
                    if (assetMetadata.jalletorMeta != null && assetMetadata.jalletorMeta.JALLETORMetaXml.IsNullOrEmpty(true)) {
                        jalletorMetaData["JALLETORMetaXml"]?.Parent?.Remove();
                    }
                    if (jalletorMetaData.Children().IsNullOrEmpty()) {
                        jalletorMetaData.Parent?.Remove();
                    }
                }
                
                var dolbyData = jo["dolby"];
                if (dolbyData != null) {
                    // Same pruning as above: remove the Dolby Vision entry when the source has
                    // none, then drop an empty section.
                    if (assetMetadata.dolby != null && assetMetadata.dolby.dolbyVision == null) {
                        dolbyData["dolbyVision"]?.Parent?.Remove();
                    }
                    if (dolbyData.Children().IsNullOrEmpty()) {
                        dolbyData.Parent?.Remove();
                    }
                }

                var as_11Data = jo["as_11"];
                if (as_11Data != null && as_11Data.Children().IsNullOrEmpty()) {
                    as_11Data.Parent?.Remove();
                }

                return jo;
            } catch (Exception) {
            }
            return null;
        }

        /// <summary>
        /// Returns the enum member's Description attribute text, or its name when it has no such
        /// attribute. Enum.Parse accepts either the member name or its numeric string, ignoring
        /// case, and throws on anything else.
        /// </summary>
        private static string EnumToDescription<T>(string value) where T : Enum {
            if (value == null) {
                return value;
            }
            T enumValue = (T)Enum.Parse(typeof(T), value, true);
            if (enumValue == null) {
                return value;
            }

            string description = enumValue.ToString();
            var attribute = enumValue.GetAttribute<DescriptionAttribute>();
            if (attribute != null) {
                description = attribute.Description;
            }

            return description;
        }

        /// <summary>
        /// Same as the generic overload, but the enum type is given at run time.
        /// </summary>
        private static string EnumToDescription(string value, Type type) {
            if (value == null) {
                return value;
            }
            object enumValue = Enum.Parse(type, value, true);
            if (enumValue == null) {
                return value;
            }

            string description = enumValue.ToString();
            var attribute = enumValue.GetAttribute<DescriptionAttribute>();
            if (attribute != null) {
                description = attribute.Description;
            }

            return description;
        }

        /// <summary>
        /// Converts the value to double and formats it with units. Bit-rate properties use the
        /// bit-rate formatter, and other properties use base 1000, or base 1024 when marked as a
        /// file size. Any failure, such as a non-numeric string or a null attribute, falls back to
        /// the value's own ToString. A null value converts to 0 instead of failing.
        /// </summary>
        public static string DisplayWithFormatInUnits(object value, DisplayWithFormatInUnitsAttribute attr) {
            string r;
            try {
                double val = Convert.ToDouble(value);
                if (attr.forBitRate) {
                    r = Maths.FormatInUnitsForBitRate(val, attr.displayFormat);
                } else {
                    int unitRange = 1000;
                    if (attr.forFileSizeUnit) {
                        unitRange = 1024;
                    }
                    r = Maths.FormatInUnits(val, attr.displayFormat, unitRange);
                }
            } catch (Exception) {
                r = value.ToString();
            }
            return r;
        }

        /// <summary>
        /// Formats the number with the manager's display format and appends a unit. The unit
        /// defaults to dBFS. Loudness and LoudnessRange take their unit names from the profile
        /// currently being calculated, or else from the current profile, when one exists with
        /// units. LoudnessDB always keeps dBFS. For example, a true peak of -1.2 becomes the
        /// formatted number, a space and the dBFS label.
        /// </summary>
        private static string LoudnessWithUnit(double? value, LoudnessUnitType unitType) {
            if (!value.HasValue) {
                return Strings.NotAvailable_DoubleDash;
            }
            var lm = Singleton<AudioLoudnessManager.AudioLoudnessManager>.Instance;
            string r = string.Format(lm.displayValueFormat, value);
            string unit = Strings.Unit_dBFS;
            var loudness = lm.calculatingEntireLoudnessProfile;
            if (loudness == null) {
                loudness = lm.currentEntireLoudnessProfile;
            }
            if (loudness != null) {
                var units = loudness.units;
                if (units != null) {
                    if (unitType == LoudnessUnitType.Loudness) {
                        unit = units.loudness;
                    } else if (unitType == LoudnessUnitType.LoudnessRange) {
                        unit = units.loudnessRange;
                    }
                }
            }
            return $"{r} {unit}";
        }

        /// <summary>
        /// Chooses which unit label LoudnessWithUnit appends; only Loudness and LoudnessRange can
        /// be overridden by the active profile's units.
        /// </summary>
        public enum LoudnessUnitType {
            Loudness,
            LoudnessDB,
            LoudnessRange
        }

        /// <summary>
        /// Result of Create: the display JSON plus the descriptions of fields that have one.
        /// </summary>
        public class AssetMetadataData {
            public JObject Data;
            public IEnumerable<AssetMetadataExtendedData.FieldDescription> FieldDescriptions;
        }

        public class AssetMetadataExtendedData {
            /// <summary>
            /// Memoizes IsSimpleType per type in a concurrent dictionary, so callers on several
            /// threads share one cache.
            /// </summary>
            static readonly ConcurrentDictionary<Type, bool> IsSimpleTypeCache = new ConcurrentDictionary<Type, bool>();
            /// <summary>
            /// JsonPath is built from CLR property names as reported by TypeDescriptor, with [i]
            /// for collection items, e.g. "audios[1].bitrate".
            /// </summary>
            public abstract class FieldData {
                public string JsonPath;
            }
            public class FieldDescription : FieldData {
                public string Description;
            }
            public class ValidationData : FieldData {
                /// <summary>
                /// Null until a validator is found; ErrorMsg is set only when IsValid is false.
                /// </summary>
                public ValidationResult ValidateResult;
                public class ValidationResult {
                    public bool IsValid;
                    public string ErrorMsg;
                }
            }
            
            /// <summary>
            /// Walks every property depth-first and yields a record only for properties that have a
            /// validator. Child records come before their parent's record. Strings and XML values
            /// are leaves. An explicit prefix, used for collection items, takes precedence over the
            /// parent record's path when the path is built.
            /// </summary>
            static IEnumerable<ValidationData> GetExtendedDataFromAssetMetadata(object assetMetadata, ValidationData odc = null, string jsonPathPrefix = null) {
                var vm = Singleton<ValidationManager>.Instance;
                if (assetMetadata is string) {
                    ;
                } else if (assetMetadata is XmlDocument) {
                    yield break;
                } else if (assetMetadata is XmlNode) {
                    yield break;
                } else if (assetMetadata is XmlElement) {
                    yield break;
                } else if (assetMetadata is XDocument) {
                    yield break;
                } else if (assetMetadata is XNode) {
                    yield break;
                } else if (assetMetadata is XElement) {
                    yield break;
                } else {
                    var prop = TypeDescriptor.GetProperties(assetMetadata).OfType<PropertyDescriptor>();
                    foreach (var p in prop) {
                        var od = new ValidationData();
                        string jsonPath = p.Name;
                        if (jsonPathPrefix != null) {
                            jsonPath = jsonPathPrefix + "." + jsonPath;
                        } else if (odc != null && !odc.JsonPath.IsNullOrEmpty()) {
                            jsonPath = odc.JsonPath + "." + jsonPath;
                        }
                        od.JsonPath = jsonPath;
                        object v = p.GetValue(assetMetadata);
                        // Strings are excluded because they are enumerable by character and would
                        // otherwise be walked one char at a time.
                        if (v != null && !(v is string) && v.GetType().GetInterface("IEnumerable") != null) {
                            int i = 0;
                            foreach (var iv in v as System.Collections.IEnumerable) {
                                // Post-increment numbers the items 0, 1, 2, ... in enumeration
                                // order, giving paths such as "videos[0]" and "videos[1]".
                                var vp = GetExtendedDataFromAssetMetadata(iv, null, od.JsonPath + "[" + i++ + "]");
                                foreach (var vp_p in vp) {
                                    yield return vp_p;
                                }
                            }
                        } else {
                            // Non-collection values recurse with this property's record as parent,
                            // so nested properties get paths like "loudness.integrated".
                            var vpp = GetExtendedDataFromAssetMetadata(v, od);
                            foreach (var vpp_p in vpp) {
                                yield return vpp_p;
                            }
                        }
                        // The validator is looked up by the owning object and the property name,
                        // not by the path.
                        var pv = vm.GetValidator(assetMetadata, p.Name);
                        if (pv != null) {
                            var vr = new ValidationData.ValidationResult();
                            vr.IsValid = pv.isValid;
                            if (!pv.isValid) {
                                vr.ErrorMsg = pv.errMsgs.sJoin(System.Environment.NewLine);
                            }
                            od.ValidateResult = vr;
                            yield return od;
                        }
                    }
                }
            }

            /// <summary>
            /// The iterator is lazy, so the try only covers work done before returning. Exceptions
            /// raised while the caller enumerates further escape, and each enumeration walks the
            /// object again.
            /// </summary>
            public static IEnumerable<ValidationData> CreateValidationData(AssetMetadata assetMetadata) {
                try {
                    var od = GetExtendedDataFromAssetMetadata(assetMetadata);
                    if (od.IsNullOrEmpty()) {
                        return null;
                    }
                    return od;
                } catch (Exception) {

                }
                return null;
            }

            /// <summary>
            /// Same walk as the validation one, but it records the property's Description attribute
            /// text and yields only properties that have one, children before parent.
            /// </summary>
            public static IEnumerable<FieldDescription> GetFieldDescriptionFromAssetMetadata(object obj, FieldDescription odc = null, string jsonPathPrefix = null) {
                if (obj is string) {
                    ;
                } else if (obj is XmlDocument) {
                    yield break;
                } else if (obj is XmlNode) {
                    yield break;
                } else if (obj is XmlElement) {
                    yield break;
                } else if (obj is XDocument) {
                    yield break;
                } else if (obj is XNode) {
                    yield break;
                } else if (obj is XElement) {
                    yield break;
                } else {
                    var prop = TypeDescriptor.GetProperties(obj).OfType<PropertyDescriptor>();
                    foreach (var p in prop) {
                        var od = new FieldDescription();
                        string jsonPath = p.Name;
                        if (jsonPathPrefix != null) {
                            jsonPath = jsonPathPrefix + "." + jsonPath;
                        } else if (odc != null && !odc.JsonPath.IsNullOrEmpty()) {
                            jsonPath = odc.JsonPath + "." + jsonPath;
                        }
                        od.JsonPath = jsonPath;
                        // Only the first Description attribute on a property is used.
                        var descAttr = p.Attributes.OfType<DescriptionAttribute>().FirstOrDefault();
                        if (descAttr != null) {
                            od.Description = descAttr.Description;
                        }
                        object v = p.GetValue(obj);
                        // Collections recurse per element with an indexed prefix; everything else
                        // recurses with this record as parent.
                        if (v != null && !(v is string) && v.GetType().GetInterface("IEnumerable") != null) {
                            int i = 0;
                            foreach (var iv in v as System.Collections.IEnumerable) {
                                var vp = GetFieldDescriptionFromAssetMetadata(iv, null, od.JsonPath + "[" + i++ + "]");
                                foreach (var vp_p in vp) {
                                    yield return vp_p;
                                }
                            }
                        } else {
                            var vpp = GetFieldDescriptionFromAssetMetadata(v, od);
                            foreach (var vpp_p in vpp) {
                                yield return vpp_p;
                            }
                        }
                        // A property without a description is still walked for its children but is
                        // not itself yielded.
                        if (!od.Description.IsNullOrEmpty()) {
                            yield return od;
                        }
                    }
                }
            }

            /// <summary>
            /// Treats primitives, enums, string, decimal, date/time types, Guid and their nullable
            /// forms as leaves; for example, int? unwraps to int and counts as simple.
            /// </summary>
            public static bool IsSimpleType(Type type) {
                return IsSimpleTypeCache.GetOrAdd(type, _ => {
                    return
                        type.IsPrimitive ||
                        type.IsEnum ||
                        type == typeof(string) ||
                        type == typeof(decimal) ||
                        type == typeof(DateTime) ||
                        type == typeof(DateTimeOffset) ||
                        type == typeof(TimeSpan) ||
                        type == typeof(Guid) ||
                        IsNullableSimpleType(type);
                });
            }
            public static bool IsNullableSimpleType(Type t) {
                var u = Nullable.GetUnderlyingType(t);
                return (u != null) && IsSimpleType(u);
            }
            /// <summary>
            /// Describes a type without an instance. A generic collection is described through its
            /// first type argument, with no index, so list items get paths like "videos.bitrate".
            /// Simple types are leaves, and a collection without generic arguments, such as an
            /// array, is walked as its own type.
            /// </summary>
            public static IEnumerable<FieldDescription> GetFieldDescriptionForType(Type obj, FieldDescription odc = null, string jsonPathPrefix = null) {
                if (obj == typeof(string)) {
                    ;
                } else {
                    var prop = TypeDescriptor.GetProperties(obj).OfType<PropertyDescriptor>();
                    foreach (var p in prop) {
                        var od = new FieldDescription();
                        string jsonPath = p.Name;
                        if (jsonPathPrefix != null) {
                            jsonPath = jsonPathPrefix + "." + jsonPath;
                        } else if (odc != null && !odc.JsonPath.IsNullOrEmpty()) {
                            jsonPath = odc.JsonPath + "." + jsonPath;
                        }
                        od.JsonPath = jsonPath;
                        var descAttr = p.Attributes.OfType<DescriptionAttribute>().FirstOrDefault();
                        if (descAttr != null) {
                            od.Description = descAttr.Description;
                        }
                        var pType = p.PropertyType;
                        if (!IsSimpleType(pType)) {
                            if (pType.GetInterface("IEnumerable") != null && pType.GetGenericArguments().Length > 0) {
                                foreach (var vpp in GetFieldDescriptionForType(pType.GetGenericArguments()[0], od)) {
                                    yield return vpp;
                                }
                            } else {
                                foreach (var vpp in GetFieldDescriptionForType(pType, od)) {
                                    yield return vpp;
                                }
                            }
                        }
                        if (!od.Description.IsNullOrEmpty()) {
                            yield return od;
                        }
                    }
                }
            }
            /// <summary>
            /// As with CreateValidationData, the returned sequence is lazy, so only exceptions
            /// raised before the return are caught here.
            /// </summary>
            public static IEnumerable<FieldDescription> CreateFieldDescriptionsFromAssetMetadata(AssetMetadata assetMetadata) {
                try {
                    var od = GetFieldDescriptionFromAssetMetadata(assetMetadata);
                    if (od.IsNullOrEmpty()) {
                        return null;
                    }

                    return od;
                } catch (Exception) {

                }
                return null;
            }
        }
    }
}
