/*
 * Reads typed values from Json.NET tokens and returns a caller-given default on a null token, a
 * missing value or a failed conversion.
 */
using System.ComponentModel;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXVELIO.JSON
{
    public static class JsonExtensions
    {
        /// <summary>
        /// Looks the property up by name and converts it with Json.NET's Value&lt;T&gt;, so the
        /// token's own JSON type drives the conversion.
        /// </summary>
        public static T GetValueFromJObjectWithProperty<T>(
                this JObject jObject,
                string propertyName,
                T defaultNullValue = default(T))
        {
            if (null == jObject)
            {
                return defaultNullValue;
            }

            var jToken = jObject[propertyName];

            // A missing property gives null from the indexer, so the default is returned.
            if (null == jToken)
            {
                return defaultNullValue;
            }

            try
            {
                return jToken.Value<T>();
            }
            catch
            {
                return defaultNullValue;
            }
        }



        /// <summary>
        /// Reads the property as text and then parses it with the TypeDescriptor converter for T.
        /// For example, "42" becomes 42 through the Int32 converter.
        /// </summary>
        public static T GetValueFromJTokenWithProperty<T>(
                this JToken token,
                string propertyName,
                T defaultNullValue = default(T))
        {
            if (null == token)
            {
                return defaultNullValue;
            }

            var rawValue = token.Value<string>(propertyName);

            if (null == rawValue)
            {
                return defaultNullValue;
            }

            try
            {
                // Any converter failure, or a type with no conversion from string, falls back to
                // the default.
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFrom(rawValue);
            }
            catch
            {
                return defaultNullValue;
            }
        }

        /// <summary>
        /// Converts the token itself rather than a named property, using the token's ToString text.
        /// </summary>
        public static T GetValueFromJTokenNoProperty<T>(
               this JToken token,
               T defaultNullValue = default(T))
        {
            if (null == token)
            {
                return defaultNullValue;
            }

            // For objects and arrays, ToString gives JSON text, which most converters for simple
            // types cannot parse, so the default comes back.
            var rawValue = token.ToString();

            if (null == rawValue)
            {
                return defaultNullValue;
            }

            try
            {
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFrom(rawValue);
            }
            catch
            {
                return defaultNullValue;
            }
        }



    }
}
