/*
 * Extends the environment profile with a string PresetID that raises a change notification only on
 * an ordinal difference. It also supplies Deserialize, Serialize and Clone that read and return
 * EnvironmentProfilePreset.
 */
using IXVELIO.DataTypeHandle;
using System;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.Data
{
    public class EnvironmentProfilePreset : EnvironmentProfile
    {
        /// <summary>
        /// ID of the profile set
        /// </summary>
        string v_PresetID;
        public string PresetID
        {
            get
            {
                return v_PresetID;
            }
            set
            {
                if (string.Equals(v_PresetID, value, StringComparison.Ordinal))
                {
                    return;
                }

                v_PresetID = value;
                OnPropertyChanged(nameof(PresetID));
            }
        }




        public new static EnvironmentProfilePreset Deserialize(string json)
        {
            return DeserializeGeneric<EnvironmentProfilePreset>(json);
        }
        public new string Serialize()
        {
            return SerializeGeneric(this);
        }
        /// <summary>
        /// Round-trips through JSON and returns null if the text cannot be read back as an
        /// EnvironmentProfilePreset.
        /// </summary>
        public new EnvironmentProfilePreset Clone()
        {
            return Deserialize(Serialize());
        }
    }
}
