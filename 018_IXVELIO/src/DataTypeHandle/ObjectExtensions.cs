/*
 * Reflection and serialization helpers for arbitrary objects: listing property and owner pairs
 * (optionally nested), filtering them by attribute or type, reading attributes off enum members
 * and properties, deep clones through a Newtonsoft JSON round trip, lenient number parsing, and
 * XML serialization. The XML path keeps a cache of serializers built with attribute overrides,
 * shared across calls. GetProperties feeds the attribute filters, which read each value from the
 * object that owns the property.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
namespace IXVELIO.DataTypeHandle
{
    public static class ObjectExtensions
    {
        public class PropertiesPair
        {
            /// <summary>
            /// The object that owns the property; the value is read from it with propertyInfo.
            /// </summary>
            public object obj;
            public PropertyInfo propertyInfo;
        }

        public static IEnumerable<PropertiesPair> GetProperties(this object obj, BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance, bool recursive = false)
        {
            if (obj == null)
            {
                yield break;
            }
            var type = obj.GetType();
            // The parameterless GetProperties() is used here, so the listing does not depend on
            // bindingFlags.
            var propertyInfoList = type.GetProperties();
            foreach (var property in propertyInfoList)
            {
                // Descends only into properties whose type is declared in the same assembly as
                // obj's type, which keeps the walk inside this program's own types.
                if (recursive && property.PropertyType.Assembly == type.Assembly)
                {
                    IEnumerable<PropertiesPair> propertyList = new List<PropertiesPair>();
                    try
                    {
                        // Reading the value happens inside the try, so a getter that throws just
                        // contributes no nested pairs. A null value yields nothing.
                        propertyList = GetProperties(property.GetValue(obj, null), bindingFlags, recursive);
                    }
                    catch
                    {
                        // ignored
                    }
                    foreach (var propertiesPair in propertyList)
                    {
                        // Nested pairs come before the pair for the property that holds them.
                        // Example: A.b of type B with an int X yields (b, X), then (a, b).
                        yield return new PropertiesPair() { obj = propertiesPair.obj, propertyInfo = propertiesPair.propertyInfo };
                    }
                }
                yield return new PropertiesPair() { obj = obj, propertyInfo = property };
            }
        }

        public static IEnumerable<PropertiesPair> GetPropertiesByAttribute<T>(this object obj,
            BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance, bool recursive = false)
        {
            // Each value is read from the object that owns the property, including nested objects
            // during a recursive walk. The result is a list, so
            // reflection runs at call time.
            return GetProperties(obj, bindingFlags, recursive).Where(f => f.propertyInfo.IsDefined(typeof(T), false)).Select(f => new PropertiesPair() { obj = f.propertyInfo.GetValue(f.obj, null), propertyInfo = f.propertyInfo }).ToList();
        }

        public static IEnumerable<T> GetPropertiesByType<T>(this object obj)
        {
            // Matches the exact declared type only, not derived types. OfType<T> drops properties
            // whose value is null.
            return obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(f => f.PropertyType == typeof(T)).Select(f => f.GetValue(obj, null)).OfType<T>();
        }

        public static IEnumerable<object> GetPropertiesValueByAttribute<T>(this object obj,
            BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance, bool recursive = false)
        {
            // Reads each value from its owning object, the same as GetPropertiesByAttribute, and returns a
            // materialized list.
            return GetProperties(obj, bindingFlags, recursive).Where(f => f.propertyInfo.IsDefined(typeof(T), false)).Select(f => f.propertyInfo.GetValue(f.obj, null)).ToList();
        }
        /// <summary>
        /// Only enum values are handled; any other input gives null. A combined flags value whose
        /// ToString has no matching member name makes GetMember return an empty array, and null is
        /// returned.
        /// </summary>
        public static T GetAttribute<T>(this object value) where T : Attribute
        {
            if (value is System.Enum == false)
            {
                return null;
            }
            // GetMember looks the value up by its name, so a value that is a member resolves to
            // that member's field.
            var members = value.GetType().GetMember(value.ToString());
            if (members.Length == 0)
            {
                return null;
            }
            // Attributes are read without inheritance, and the first one of type T is returned.
            var attributes = members[0].GetCustomAttributes(typeof(T), false);

            return attributes.Length > 0
                ? (T)attributes[0]
                : null;
        }
        public static IEnumerable<T> GetCustomAttrbutesByPropertyName<T>(this object self, string propertyName) where T : Attribute
        {
            var property = self.GetType().GetProperty(propertyName);
            // Null, not an empty sequence, when the type has no public property with that name.
            return property == null ? null : property.GetCustomAttributes(typeof(T), false).OfType<T>();
        }
        public static T GetCustomAttrbuteByPropertyName<T>(this object self, string propertyName) where T : Attribute
        {
            var all = self.GetCustomAttrbutesByPropertyName<T>(propertyName);
            return all == null ? null : all.FirstOrDefault();
        }

        /// <summary>
        /// For a receiver typed object: the clone is read back as T, the type named by the caller.
        /// </summary>
        public static T CloneByJsonSerialization<T>(this object source, bool ignoreError = false, Action<JsonSerializerSettings> overrideJsonSerializerSettingsCallback = null)
        {
            // Throws InvalidCastException when source is not a T. The call that follows resolves
            // to the T-receiver overload, because the object overload cannot infer T from its
            // arguments.
            T typedSource = (T)source;
            return typedSource.CloneByJsonSerialization(ignoreError, overrideJsonSerializerSettingsCallback);
        }

        public static T CloneByJsonSerializationWithoutParameters<T>(this T source)
        {
            return CloneByJsonSerialization(source);
        }
        public static T CloneByJsonSerialization<T>(this T source, bool ignoreError = false, Action<JsonSerializerSettings> overrideJsonSerializerSettingsCallback = null)
        {
            // Auto writes type names only where the runtime type differs from the declared one, so
            // derived objects come back as their own type.
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto
            };
            if (typeof(T) == typeof(object))
            {
                // With object as the declared type, All records the concrete type for the root
                // value too, so the clone is not read back as a plain JSON object.
                settings.TypeNameHandling = TypeNameHandling.All;
            }
            if(overrideJsonSerializerSettingsCallback != null)
            {
                // Runs after the defaults are set, so the callback can override them.
                overrideJsonSerializerSettingsCallback(settings);
            }
            var serializeObj = JsonConvert.SerializeObject(source, settings);

            if (ignoreError)
            {
                // The handler is attached only after serialization, so it affects only
                // deserialization. There, errors are marked handled and the failing members are
                // left at their defaults.
                settings.Error = (sender, errorArgs) =>
                 {
                     var error = errorArgs.ErrorContext.Error.Message;
                     errorArgs.ErrorContext.Handled = true;
                 };
            }
           
            // Deserialization goes into a new object graph, so the clone shares no references with
            // source.
            var cloneObj = JsonConvert.DeserializeObject<T>(serializeObj, settings);

            return cloneObj;
        }
        public static T_Target CloneToTargetTypeByJsonSerialization<T,T_Target>(this T source, bool ignoreError = false, Action<JsonSerializerSettings> overrideJsonSerializerSettingsCallback=null)
        {
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto
            };
            if (typeof(T) == typeof(object))
            {
                settings.TypeNameHandling = TypeNameHandling.All;
            }
            if (overrideJsonSerializerSettingsCallback != null)
            {
                overrideJsonSerializerSettingsCallback(settings);
            }
            var serializeObj = JsonConvert.SerializeObject(source, settings);

            if (ignoreError)
            {
                settings.Error = (sender, errorArgs) =>
                {
                    var error = errorArgs.ErrorContext.Error.Message;
                    errorArgs.ErrorContext.Handled = true;
                };
            }

            // Same round trip as above, but read back as T_Target, with members matched by their
            // JSON names.
            var cloneObj = JsonConvert.DeserializeObject<T_Target>(serializeObj, settings);

            return cloneObj;
        }

        public static int? TryParseInt(this object input)
        {
            int value;
            // Parses ToString(), so input must not be null. Example: "12" gives 12, and "1.5" or
            // "abc" gives null.
            return int.TryParse(input.ToString(), out value) ? (int?)value : null;
        }
        public static double? TryParseDouble(this object input)
        {
            double value;
            // Uses the current culture, so the decimal separator expected depends on it.
            return double.TryParse(input.ToString(), out value) ? (double?)value : null;
        }
        public static string ToStringIfNotNull(this object self)
        {
            return self?.ToString();
        }

        /// <summary>
        /// Keyed by type together with the overrides object. A serializer built with overrides is
        /// not reused by the framework, so each one is kept here instead.
        /// </summary>
        private static readonly ConcurrentDictionary<Tuple<Type, XmlAttributeOverrides>, XmlSerializer> xmlSerializerCache = new ConcurrentDictionary<Tuple<Type, XmlAttributeOverrides>, XmlSerializer>();

        /// <summary>
        /// 自分自身をXML 文字列にシリアライズし、文字列として返す。
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static string GetSerializedXML(this object self, Encoding encoding = null, XmlAttributeOverrides xmlAttributeOverrides = null)
        {
            if (encoding == null)
            {
                encoding = Encoding.UTF8;
            }

            // Without overrides a new serializer is created on every call. With overrides it comes
            // from the cache.
            var serializer = xmlAttributeOverrides == null
                ? new XmlSerializer(self.GetType())
                : xmlSerializerCache.GetOrAdd(Tuple.Create(self.GetType(), xmlAttributeOverrides), k => new XmlSerializer(k.Item1, k.Item2));
            // The chosen encoding (UTF-8 by default) is given to the writer, and the string the
            // writer holds is the result.
            using (var sw = new IO.ExtentedStringWriter(encoding))
            {
                serializer.Serialize(sw, self);
                return sw.ToString();
            }
        }
    }
}
