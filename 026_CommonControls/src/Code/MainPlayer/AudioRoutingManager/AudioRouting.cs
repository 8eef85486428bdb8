/*
 * Two kinds of audio routing profile: one loaded from a local file and one identified by a
 * nullable numeric id with a description. Both write themselves to JSON with the base class's
 * shared serializer settings, and both clone by serializing and then reading the text back. Each
 * property setter raises a change notification only when the new value differs from the old one.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace CommonControls.Code.MainPlayer.AudioRoutingManager {
    public class AudioRoutingProfile_Local: AudioRoutingProfile {
        private string _path;
        /// <summary>
        /// Because this is left out of the JSON, it must be set again after loading, as
        /// DeserializeFromFile does.
        /// </summary>
        [JsonIgnore]
        public string path {
            get => _path;
            set {
                // Ordinal comparison means that setting an identical string twice raises only one
                // notification.
                if (string.Equals(_path, value, StringComparison.Ordinal)) return;
                _path = value;
                OnPropertyChanged("path");
            }
        }

        private string _pathForStatePersist;
        public string pathForStatePersist {
            get => _pathForStatePersist;
            set {
                if (string.Equals(_pathForStatePersist, value, StringComparison.Ordinal)) return;
                _pathForStatePersist = value;
                OnPropertyChanged("pathForStatePersist");
            }
        }

        public override string Serialize() {
            return JsonConvert.SerializeObject(
                this,
                AudioRoutingProfile.jsonSerializerSettings
            );
        }

        static public AudioRoutingProfile_Local DeserializeFromFile( string filepath ) {
            var r = Deserialize( System.IO.File.ReadAllText( filepath ) );

            // The JSON has no path, so the source file's path is assigned here, and that
            // assignment raises its change notification.
            r.path = filepath;

            return r;
        }

        static public AudioRoutingProfile_Local Deserialize( string json ) {
            return JsonConvert.DeserializeObject<AudioRoutingProfile_Local>(
                json,
                AudioRoutingProfile.jsonSerializerSettings
            );
        }

        /// <summary>
        /// Round-tripping through JSON copies only serialized members, so the clone's path stays
        /// unset while pathForStatePersist is carried over.
        /// </summary>
        public AudioRoutingProfile_Local Clone() {
            return JsonConvert.DeserializeObject<AudioRoutingProfile_Local>(
                Serialize(),
                AudioRoutingProfile.jsonSerializerSettings
            );
        }
    }

    public class AudioRoutingProfile_Online: AudioRoutingProfile {
        private int? _id;
        public int? id {
            get => _id;
            set {
                // Lifted equality on int? treats null equal to null, so assigning null over null
                // raises nothing.
                if (this._id == value) return;
                _id = value;
                OnPropertyChanged("id");
            }
        }

        private string _description;
        public string description {
            get => _description;
            set {
                if (string.Equals(_description, value, StringComparison.Ordinal)) return;
                _description = value;
                OnPropertyChanged("description");
            }
        }

        public override string Serialize() {
            return JsonConvert.SerializeObject(
                this,
                AudioRoutingProfile.jsonSerializerSettings
            );
        }

        static public AudioRoutingProfile_Online Deserialize( string json ) {
            return JsonConvert.DeserializeObject<AudioRoutingProfile_Online>(
                json,
                AudioRoutingProfile.jsonSerializerSettings
            );
        }

        /// <summary>
        /// The round trip makes a separate object carrying the serialized id and description.
        /// </summary>
        public AudioRoutingProfile_Online Clone() {
            return JsonConvert.DeserializeObject<AudioRoutingProfile_Online>(
                Serialize(),
                AudioRoutingProfile.jsonSerializerSettings
            );
        }
    }
}
