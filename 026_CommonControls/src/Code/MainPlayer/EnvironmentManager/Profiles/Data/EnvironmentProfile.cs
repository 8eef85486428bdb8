/*
 * Holds a named profile wrapping an EnvironmentData and raises property-change notifications
 * through its ObjectWithNotifyChanges base whenever Name or Data really changes. Persistence and
 * copying go through Json.NET with one shared static settings object. Serialize writes the
 * instance, Deserialize reads it back, and Clone chains the two. Derived profile types hide
 * Deserialize, Serialize and Clone with new, so each of them returns its own type.
 */
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.Serialization.JsonNet;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.Data
{
    public class EnvironmentProfile : ObjectWithNotifyChanges
    {
        /// <summary>
        /// Name of the profile
        /// </summary>
        string v_Name;
        public string Name
        {
            get
            {
                return v_Name;
            }
            set
            {
                // The comparison is ordinal, so a value that differs only in letter case still
                // counts as a change and raises a notification.
                if (string.Equals(v_Name, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                v_Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }


        /// <summary>
        /// Profile data
        /// </summary>
        EnvironmentData v_Data;
        public EnvironmentData Data
        {
            get
            {
                return v_Data;
            }
            set
            {
                // object.Equals is true for two nulls or for the same instance, so reassigning the
                // current EnvironmentData raises nothing. Distinct instances are compared by
                // whatever Equals EnvironmentData defines.
                if (object.Equals(v_Data, value))
                {
                    return;
                }

                v_Data = value;
                OnPropertyChanged(nameof(Data));
            }
        }



        // ================================ Serialize / Deserialize

        /// <summary>
        /// Serialized setting
        /// </summary>
        public static JsonSerializerSettings SerializeSetting = JsonSerializerHelper.GetJsonSerializerSettingsWithErrorIgnored();

        /// <summary>
        /// Any exception from Json.NET, including the one thrown for a null string or malformed
        /// text, is swallowed and turned into null, so callers must null-check the result. The
        /// public static SerializeSetting is read at call time, so reassigning it changes reading
        /// and writing for every profile type.
        /// </summary>
        public static T DeserializeGeneric<T>(string json) where T : class
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json, SerializeSetting);
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        public static string SerializeGeneric<T>(T obj) where T : class
        {
            return JsonConvert.SerializeObject(obj, SerializeSetting);
        }

        public static EnvironmentProfile Deserialize(string json)
        {
            return DeserializeGeneric<EnvironmentProfile>(json);
        }
        public string Serialize()
        {
            return SerializeGeneric(this);
        }
        /// <summary>
        /// The JSON round trip keeps only members the serializer writes, and a failed read yields
        /// null. Because derived types hide this method rather than override it, a call through an
        /// EnvironmentProfile-typed reference runs this version and asks Json.NET for an
        /// EnvironmentProfile.
        /// </summary>
        public EnvironmentProfile Clone()
        {
            return Deserialize(Serialize());
        }
    }
}
