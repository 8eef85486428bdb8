/*
 * Collects several settings groups into one change-notifying object: environment, state settings,
 * tool panel states, package reader settings, web client settings and the part stored to the
 * database. It converts that object to and from JSON with Newtonsoft. Both directions share one
 * lazily built serializer configuration. That configuration takes its base from
 * JsonSerializerHelper, and its contract resolver drops members declared on
 * ApplicationSettingsBase. Clone depends on this round trip, so a copy carries only what
 * serializes, and it is null if deserialization fails.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using CommonControls.Code.MainPlayer.AnnotationProject.Users;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using CommonControls.Code.MainPlayer.WebSocket.Data;
using CommonControls.Code.MainPlayer.WebSocket.PackageReader.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using IXVELIO.Object;
using IXVELIO.Serialization.JsonNet;

namespace CommonControls.Code.MainPlayer.WebSocket.IrisAppSettings.Data
{
    public class IrisSettingsData: ObjectWithApplyDefaultValue
    {
        private EnvironmentData _Environment;
        public EnvironmentData Environment
        {
            get
            {
                return _Environment;
            }
            set
            {
                // object.Equals falls back to reference comparison unless the type overrides
                // Equals, so reassigning the same instance raises nothing.
                if (object.Equals(_Environment, value)) return;

                _Environment = value;
                OnPropertyChanged("Environment");
            }
        }

        private StateSettings _StateSettings;
        public StateSettings StateSettings
        {
            get
            {
                return _StateSettings;
            }
            set
            {
                if (object.Equals(_StateSettings, value)) return;

                _StateSettings = value;

                OnPropertyChanged("StateSettings");
            }
        }

        /// <summary>
        /// The list is compared by reference, so adding or removing items in place raises no
        /// PropertyChanged; only assigning a new list does.
        /// </summary>
        private List<ToolPanelState> _ToolPanels;
        public List<ToolPanelState> ToolPanels
        {
            get
            {
                return _ToolPanels;
            }
            set
            {
                if (object.Equals(_ToolPanels, value)) return;

                _ToolPanels = value;
                OnPropertyChanged("ToolPanels");
            }
        }

        private PackageReader.Data.Settings _PackageReaderSettings;
        public PackageReader.Data.Settings PackageReaderSettings
        {
            get
            {
                return _PackageReaderSettings;
            }
            set
            {
                if (object.Equals(_PackageReaderSettings, value)) return;

                _PackageReaderSettings = value;
                OnPropertyChanged("PackageReaderSettings");
            }
        }

        private SettingsForIrisAnywhereWebClient _SettingsForWebClient;
        public SettingsForIrisAnywhereWebClient SettingsForWebClient
        {
            get
            {
                return _SettingsForWebClient;
            }
            set
            {
                if (object.Equals(_SettingsForWebClient, value)) return;

                _SettingsForWebClient = value;
                OnPropertyChanged("SettingsForWebClient");
            }
        }

        private IrisSettingsStoreToDB _IrisSettingsStoreToDB;
        public IrisSettingsStoreToDB IrisSettingsStoreToDB
        {
            get
            {
                return _IrisSettingsStoreToDB;
            }
            set
            {
                if (object.Equals(_IrisSettingsStoreToDB, value)) return;

                _IrisSettingsStoreToDB = value;
                OnPropertyChanged("IrisSettingsStoreToDB");
            }
        }

        #region Serialize & Deserialize
        /// <summary>
        /// Keeps the plumbing properties of ApplicationSettingsBase out of the JSON, so that only
        /// the settings' own members are written and read.
        /// </summary>
        public class CustomContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);

                // The match is on the exact declaring type. Properties that a subclass of
                // ApplicationSettingsBase declares itself still serialize.
                if (property.DeclaringType == typeof(ApplicationSettingsBase))
                {
                    // Both directions are switched off, so these members are neither written out
                    // nor overwritten when reading.
                    property.ShouldDeserialize = instance => false;
                    property.ShouldSerialize = instance => false;
                }

                return property;
            }
        }

        /// <summary>
        /// Static and shared by every instance; it is created on the first Serialize or Deserialize
        /// and reused after that.
        /// </summary>
        private static JsonSerializerSettings _SerializeSetting;
        private static JsonSerializerSettings SerializeSetting
        {
            get
            {
                if (_SerializeSetting == null)
                {
                    _SerializeSetting = JsonSerializerHelper.GetJsonSerializerSettingsWithErrorIgnored();
                    // The helper's settings are kept, and only the contract resolver is replaced,
                    // so that the member filtering above applies.
                    _SerializeSetting.ContractResolver = new CustomContractResolver();
                }
                return _SerializeSetting;
            }
        }

        /// <summary>
        /// Any failure, including malformed or empty JSON, returns null instead of throwing, so
        /// callers must check for null.
        /// </summary>
        public static IrisSettingsData Deserialize(string json)
        {
            try { return JsonConvert.DeserializeObject<IrisSettingsData>(json, SerializeSetting); }
            catch (Exception) { return null; }
        }
        public string Serialize()
        { 
            // Unlike Deserialize, this is not wrapped, so any serialization exception reaches the
            // caller.
            return JsonConvert.SerializeObject(this, SerializeSetting);
        }
        public IrisSettingsData Clone()
        {
            // Deep copy by round trip. Anything the resolver skips is left at its default in the
            // clone, and a failed parse returns null.
            return IrisSettingsData.Deserialize(Serialize());
        }
        #endregion
    }
}
