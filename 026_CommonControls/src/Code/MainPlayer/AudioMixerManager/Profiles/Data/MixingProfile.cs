/*
 * Defines a named mixing profile that wraps a MixingTrack, plus three subclasses that add a preset
 * identifier, a nullable online ID, and an online ID with a group list. All of them turn into and
 * out of JSON through one shared static settings object, and Clone copies a profile by serializing
 * it and reading it back. Each subclass hides Serialize, Deserialize and Clone with `new`. Because
 * of that, the declared type of the reference at the call site decides which type Json.NET is
 * asked to build.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.Serialization.JsonNet;

namespace CommonControls.Code.MainPlayer.AudioMixerManager.Profiles.Data
{
    public class MixingProfile : ObjectWithNotifyChanges
    {
        private string _Name;
        public string Name
        {
            get => _Name;
            set
            {
                if (string.Equals(_Name, value, StringComparison.Ordinal)) return;

                _Name = value;
                OnPropertyChanged();
            }
        }

        private MixingTrack _Mixing;
        public MixingTrack Mixing
        {
            get => _Mixing;
            set
            {
                if (Equals(_Mixing, value)) return;

                _Mixing = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Public and static, so replacing it changes how every profile type here serializes and
        /// deserializes.
        /// </summary>
        public static JsonSerializerSettings SerializeSetting = JsonSerializerHelper.GetJsonSerializerSettingsWithErrorIgnored();
        public static T DeserializeGeneric<T>(string json) where T : class
        {
            // Any exception during parsing turns into null, the default for a class. A JSON
            // literal null also gives null, so callers must check the result.
            try
            {
                return JsonConvert.DeserializeObject<T>(json, SerializeSetting);
            }
            catch (Exception)
            {
                return default;
            }
        }

        public static string SerializeGeneric<T>(T obj) where T : class
        {
            // Json.NET's object overload writes the properties of the runtime type, so a subclass
            // passed with T as MixingProfile still includes its own fields.
            return JsonConvert.SerializeObject(obj, SerializeSetting);
        }

        public static MixingProfile Deserialize(string json)
        {
            return DeserializeGeneric<MixingProfile>(json);
        }

        public string Serialize()
        {
            return SerializeGeneric(this);
        }

        public MixingProfile Clone()
        {
            // The copy holds only what survives serialization, and is null if reading it back
            // fails.
            return Deserialize(Serialize());
        }
    }

    public class MixingProfilePreset : MixingProfile
    {
        private string _PresetID;
        public string PresetID
        {
            get => _PresetID;
            set
            {
                if (string.Equals(_PresetID, value, StringComparison.Ordinal)) return;

                _PresetID = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Hides the base method instead of overriding it. A preset cloned through a variable typed
        /// MixingProfile therefore runs the base Clone, which asks Json.NET for a plain
        /// MixingProfile.
        /// </summary>
        public new static MixingProfilePreset Deserialize(string json)
        {
            return DeserializeGeneric<MixingProfilePreset>(json);
        }

        public new string Serialize()
        {
            return SerializeGeneric(this);
        }

        public new MixingProfilePreset Clone()
        {
            return Deserialize(Serialize());
        }
    }

    public class MixingProfileOnline : MixingProfile
    {
        private int? _ID;
        public int? ID
        {
            get => _ID;
            set
            {
                // Nullable.Equals treats two nulls as equal, and a null against a value as
                // different.
                if (Nullable.Equals(_ID, value)) return;

                _ID = value;
                OnPropertyChanged();
            }
        }

        public new static MixingProfileOnline Deserialize(string json)
        {
            return DeserializeGeneric<MixingProfileOnline>(json);
        }

        public new string Serialize()
        {
            return SerializeGeneric(this);
        }

        public new MixingProfileOnline Clone()
        {
            return Deserialize(Serialize());
        }
    }

    public class MixingProfileOnlineGroup : MixingProfileOnline
    {
        private List<CommonControls.Code.MainPlayer.Data.IrisUser.GroupData> _Groups;
        public List<CommonControls.Code.MainPlayer.Data.IrisUser.GroupData> Groups
        {
            get => _Groups;
            set
            {
                if (Equals(_Groups, value)) return;
                _Groups = value;
                // HasGroups is computed from Groups, so the setter raises a change for it as well.
                // HasGroups is marked JsonIgnore and is never stored.
                OnPropertyChanged("HasGroups");
                OnPropertyChanged();
            }
        }

        [JsonIgnore]
        public bool HasGroups
        {
            get
            {
                return !Groups.IsNullOrEmpty();
            }
        }

        public new static MixingProfileOnlineGroup Deserialize(string json)
        {
            return DeserializeGeneric<MixingProfileOnlineGroup>(json);
        }

        public new string Serialize()
        {
            return SerializeGeneric(this);
        }

        public new MixingProfileOnlineGroup Clone()
        {
            return Deserialize(Serialize());
        }
    }
}
