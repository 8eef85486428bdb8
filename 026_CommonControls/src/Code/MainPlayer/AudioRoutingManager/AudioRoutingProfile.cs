/*
 * Defines the data behind an audio routing profile: an abstract profile holding one Setting, which
 * holds an observable list of AudioChannel entries. Each entry pairs an output channel number with
 * the data channel numbers routed to it and with mute and solo flags. Every property raises
 * PropertyChanged only when the new value differs, and lists and objects are compared by
 * reference. Setting converts to and from JSON with Newtonsoft.Json, writing no type names and
 * marking each deserialization error as handled, and Clone relies on the CloneByJsonSerialization
 * helper.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using IXVELIO.Object;
using Newtonsoft.Json.Serialization;
using IXVELIO.DataTypeHandle;
using System.Runtime.CompilerServices;

namespace CommonControls.Code.MainPlayer.AudioRoutingManager
{
    /// <summary>
    /// Base class used to store routing information
    /// </summary>
    public abstract class AudioRoutingProfile : INotifyPropertyChanged
    {
        public class Setting : INotifyPropertyChanged
        {
            public class AudioChannel : ObjectWithApplyDefaultValue
            {
                bool _IsMute;

                [DefaultValue(false)]
                public bool IsMute
                {
                    get
                    {
                        return _IsMute;
                    }
                    set
                    {
                        if (_IsMute == value)
                        {
                            return;
                        }
                        _IsMute = value;
                        OnPropertyChanged(nameof(IsMute));
                    }
                }

                bool _IsSolo;

                public bool IsSolo
                {
                    get
                    {
                        return _IsSolo;
                    }
                    set
                    {
                        if (_IsSolo == value)
                        {
                            return;
                        }
                        _IsSolo = value;
                        OnPropertyChanged(nameof(IsSolo));
                    }
                }

                int _OutputChannelNo;

                public int OutputChannelNo
                {
                    get
                    {
                        return _OutputChannelNo;
                    }
                    set
                    {
                        if (_OutputChannelNo == value)
                        {
                            return;
                        }
                        _OutputChannelNo = value;
                        OnPropertyChanged(nameof(OutputChannelNo));
                    }
                }

                /// <summary>
                /// Because the setter compares references, adding to or removing from the existing
                /// list raises no change; assign a new list to notify listeners.
                /// </summary>
                List<int> _DataChannelNo;

                public List<int> DataChannelNo
                {
                    get
                    {
                        return _DataChannelNo;
                    }
                    set
                    {
                        if (Equals(_DataChannelNo, value))
                        {
                            return;
                        }
                        _DataChannelNo = value;
                        OnPropertyChanged(nameof(DataChannelNo));
                    }
                }
                /// <summary>
                /// Starts with an empty list, so a newly created channel carries no data channels
                /// rather than null.
                /// </summary>
                public AudioChannel()
                {
                    DataChannelNo = [];
                }
            }


            ObservableCollection<AudioChannel> _audioChannels;

            /// <summary>
            /// Replacing the whole collection raises audioChannels here, while Add and Clear on the
            /// existing collection raise only the ObservableCollection's own change events.
            /// </summary>
            public ObservableCollection<AudioChannel> audioChannels
            {
                get
                {
                    return _audioChannels;
                }
                set
                {
                    if (Equals(_audioChannels, value))
                    {
                        return;
                    }
                    _audioChannels = value;
                    OnPropertyChanged(nameof(audioChannels));
                }
            }

            public Setting()
            {
                audioChannels = [];
            }

            /// <summary>
            /// The event's backing field is marked not serialized so that subscribers are not
            /// carried with the object.
            /// </summary>
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            public string Serialize()
            {
                return JsonConvert.SerializeObject(this, jsonSerializerSettings);
            }

            /// <summary>
            /// With errors marked handled, a value that fails to convert is skipped and the rest of
            /// the JSON is still read, so a Setting may come back only partly filled.
            /// </summary>
            public static JsonSerializerSettings jsonSerializerSettings = new()
            {
                TypeNameHandling = TypeNameHandling.None,
                Error = (object sender, ErrorEventArgs args) =>
                {
                    // This prevents properties from throwing an exception when they
                    // are unable to be deserialized.
                    args.ErrorContext.Handled = true;
                },
            };

            public static Setting? Deserialize(string json)
            {
                return JsonConvert.DeserializeObject<Setting>(json, jsonSerializerSettings);
            }

            public Setting? Clone()
            {
                return this.CloneByJsonSerialization();
            }
        }

        Setting _settings;

        public Setting settings
        {
            get
            {
                return _settings;
            }
            set
            {
                if (Equals(_settings, value))
                {
                    return;
                }
                _settings = value;
                OnPropertyChanged(nameof(settings));
            }
        }

        /// <summary>
        /// Only subclasses construct profiles, and settings starts as null, which the manager's
        /// methods check before use.
        /// </summary>
        protected AudioRoutingProfile()
        {
        }

        /// <summary>
        /// TypeNameHandling.None writes no type metadata, so the JSON does not record which profile
        /// subclass produced it.
        /// </summary>
        public static JsonSerializerSettings jsonSerializerSettings = new()
        {
            TypeNameHandling = TypeNameHandling.None,
            Error = (object sender, ErrorEventArgs args) =>
            {
                // This prevents properties from throwing an exception when they
                // are unable to be deserialized.
                args.ErrorContext.Handled = true;
            },
        };

        [field: NonSerialized]
        public event PropertyChangedEventHandler? PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Each subclass decides how its own data is written out as a string.
        /// </summary>
        public abstract string Serialize();
    }
}
