/*
 * Extends the environment profile with a nullable integer ID that raises a change notification
 * only when the value really changes. It also supplies Deserialize, Serialize and Clone that read
 * and return EnvironmentProfileOnline.
 */
using CommonControls.Code.MainPlayer.Data;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using System;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.Data
{
    public class EnvironmentProfileOnline : EnvironmentProfile
    {
        /// <summary>
        /// ID of the online setting
        /// </summary>
        int? v_ID;
        public int? ID
        {
            get
            {
                return v_ID;
            }
            set
            {
                // Nullable.Equals treats two nulls as equal, and treats null against any number,
                // even 0, as a change.
                if (Nullable.Equals(v_ID, value))
                {
                    return;
                }

                v_ID = value;
                OnPropertyChanged(nameof(ID));
            }
        }




        public new static EnvironmentProfileOnline Deserialize(string json)
        {
            return DeserializeGeneric<EnvironmentProfileOnline>(json);
        }
        public new string Serialize()
        {
            return SerializeGeneric(this);
        }
        public new EnvironmentProfileOnline Clone()
        {
            return Deserialize(Serialize());
        }
    }
}
