/*
 * Converts application options to and from JSON for a web client. GetSettingsInJsonForOptions
 * packs the app settings, package reader settings and shortcut key mappings into one
 * SettingsForClient and serializes it with a contract resolver that hides members not meant for
 * the client. SetOptionsFromSettingsInJson works the other way on the UI dispatcher: it walks
 * three JSON strings by property path, writes accepted values into the live AppSettings and
 * package reader settings, applies the chosen shortcut profile, and saves each part that changed.
 * The same resolver decides both which members are written out and which incoming option paths are
 * accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Reflection;
using System.Configuration;
using Newtonsoft.Json.Linq;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.Object.PropertyPathHelper;
using IXVELIO.Serialization.JsonNet;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.WebSocket.PackageReader;
using System.Windows.Input;
using IXVELIO.DataTypeHandle;
using CommonControls.Code.MainPlayer.WebSocket.Data;
using Newtonsoft.Json.Serialization;

namespace CommonControls.Code.MainPlayer.WebSocket.Options
{
    public class OptionsForIrisAnywhereHelper
    {
        /// <summary>
        /// A property is marked as neither serialized nor deserialized if it is declared by
        /// ApplicationSettingsBase or SettingsBase, or is a property without a public setter. It is
        /// also hidden if its class is tagged OptionInIrisAnywhereParentClass and the member itself
        /// lacks OptionInIrisAnywhere. All other properties keep the default behaviour.
        /// </summary>
        public class OptionsContractResolver : DefaultContractResolver
        {
            static bool ReturnFalseCallback(object instance)
            {
                return false;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);

                bool skipProperty = false;

                if (property.DeclaringType == typeof(ApplicationSettingsBase) ||
                    property.DeclaringType == typeof(SettingsBase))
                {
                    skipProperty=true;
                }

                if (!skipProperty)
                {
                    if (member.MemberType == MemberTypes.Property && ((PropertyInfo)member).GetSetMethod() == null)
                    {
                        skipProperty = true;
                    }
                }
                if (!skipProperty)
                {
                    // In a tagged class, members are shown only if they carry the attribute, so
                    // untagged members are hidden. In an untagged class, every settable member
                    // passes this check.
                    bool b1 = member.DeclaringType.CustomAttributes.Any((CustomAttributeData a) => { return a.AttributeType == typeof(OptionInIrisAnywhereParentClassAttribute); });

                    if (b1)
                    {
                        bool b2 = member.CustomAttributes.Any((CustomAttributeData a) => { return a.AttributeType == typeof(OptionInIrisAnywhereAttribute); });
                        
                        if (!b2)
                        {
                            skipProperty = true;
                        }
                    }
                }
                
                if (skipProperty)
                {
                    // Setting both callbacks, rather than removing the property, keeps it in the
                    // contract. IsOptionMemberAccepted relies on that to find the property by name
                    // and see the false result.
                    property.ShouldDeserialize = ReturnFalseCallback;
                    property.ShouldSerialize = ReturnFalseCallback;
                }
                return property;
            }
        }
        static JsonSerializerSettings _SerializeSetting;
        /// <summary>
        /// Built on first use from the error-ignoring serializer settings with the options resolver
        /// attached, then cached and reused by every later call.
        /// </summary>
        static JsonSerializerSettings SerializeSetting
        {
            get
            {
                if (_SerializeSetting == null)
                {
                    JsonSerializerSettings setting = JsonSerializerHelper.GetJsonSerializerSettingsWithErrorIgnored();
                    setting.ContractResolver = new OptionsContractResolver();

                    _SerializeSetting = setting;
                }
                return _SerializeSetting;
            }
        }
        /// <summary>
        /// Accepts the target unless the resolver's contract for its parent type has a property
        /// with the same name whose ShouldDeserialize returns false. Non-object contracts and names
        /// not found in the contract are accepted.
        /// </summary>
        static bool IsOptionMemberAccepted(ObjectPropertyPathHelper.PropertyResult propResult)
        {
            JsonObjectContract contract = SerializeSetting.ContractResolver.ResolveContract(propResult.parentObj.GetType()) as JsonObjectContract;
            if (contract == null)
            {
                return true;
            }
            JsonProperty jp = contract.Properties.FirstOrDefault((JsonProperty p) => { return p.UnderlyingName == propResult.prop.Name; });
            return jp == null || jp.ShouldDeserialize == null || jp.ShouldDeserialize(propResult.parentObj);
        }
        /// <summary>
        /// Shape of the JSON sent to the client. Each member is filtered by OptionsContractResolver
        /// during serialization.
        /// </summary>
        public class SettingsForClient
        {
            public ApplicationSettings.AppSettings appSet { get; set; }
            public CommonControls.Code.MainPlayer.WebSocket.PackageReader.Data.Settings packageReaderSettings { get; set; }
            public ShortcutKeyMappings shortcutKeyMappings { get; set; }

            public class ShortcutKeyMappings
            {
                public ShortcutKeyMappingsData currData { get; set; }
                public List<ShortcutKeyMappingsData> predefinedProfiles { get; set; }
            }
        }

        /// <summary>
        /// Both language detection installed states are refreshed before anything is read. Package
        /// reader settings stay null when there is no wamp host manager. Any exception makes the
        /// method return null.
        /// </summary>
        public static string GetSettingsInJsonForOptions()
        {
            try
            {
                ApplicationSettings.AppSettings appSet = ApplicationSettings.AppSettingsManager.Instance.data;
                AXPlayerController aXPlayerController = AXPlayerController.Instance();
                aXPlayerController.RefreshLanguageDetectionAPIInstalledState();
                aXPlayerController.RefreshTextLanguageDetectionAPIInstalledState();

                SettingsForClient settingForClient = new SettingsForClient() { appSet = appSet };
                if (aXPlayerController.wampHostManager != null)
                {
                    settingForClient.packageReaderSettings = aXPlayerController.wampHostManager.packageReaderManager.settings;
                }
                var mgr = ShortcutKeyMappingSettingsManager.Instance;
                var currData = mgr.currData;
                // The current mapping and every predefined profile are converted to
                // ShortcutKeyMappingsData, so the client receives them in one format.
                settingForClient.shortcutKeyMappings = new SettingsForClient.ShortcutKeyMappings()
                {
                    currData = ShortcutKeyMappingsData.Create(currData),
                    predefinedProfiles = mgr.allProfiles.Select((ShortcutKeyMappingSettingsData p) => {
                        return ShortcutKeyMappingsData.Create(p);
                    }).ToList()
                };
                return JsonConvert.SerializeObject(settingForClient, SerializeSetting);
            }
            catch (System.Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// Returns null when there is no wamp host manager or when an exception is thrown.
        /// </summary>
        public static CommonControls.Code.MainPlayer.WebSocket.PackageReader.Data.Settings GetPackageReaderSettings()
        {
            try
            {
                ApplicationSettings.AppSettings appSet = ApplicationSettings.AppSettingsManager.Instance.data;
                AXPlayerController aXPlayerController = AXPlayerController.Instance();
                if (aXPlayerController.wampHostManager != null)
                {
                    return aXPlayerController.wampHostManager.packageReaderManager.settings;
                }
            }
            catch (System.Exception)
            {
            }
            return null;
        }
        public class SetOptionsFromSettingsInJsonResult
        {
            public bool Success { get; set; }
            public string ErrMsg { get; set; }
        }
        /// <summary>
        /// All three stages run inside one Dispatcher.Invoke, in this order. An exception in any
        /// stage stops the later stages and its message becomes ErrMsg, while earlier stages stay
        /// applied. Success is true only when all stages complete.
        /// </summary>
        public static SetOptionsFromSettingsInJsonResult SetOptionsFromSettingsInJson(WampHostManager wampHostManager, string optionsJsonStr, string packageReaderSettingsJsonString, string shortcutKeysMappingsJsonStr)
        {
            SetOptionsFromSettingsInJsonResult result = new SetOptionsFromSettingsInJsonResult();
            try
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    JObject obj = JObject.Parse(optionsJsonStr);

                    ApplicationSettings.AppSettings appSet = ApplicationSettings.AppSettingsManager.Instance.data;
                    bool appSetChanged = false;
                    // The callback receives each JSON property with its path. Returning
                    // skipCurrentLoop for an object value is how this code stops the walk from
                    // descending into it.
                    JTokenPropertyPathHelper.LoopThrough(obj, new JTokenPropertyPathHelper.LoopThroughCallback((JProperty prop, JToken value, JToken parentObj, string propertyPath) =>
                    {
                        if (value.Type == JTokenType.Null)
                        {
                            return null;
                        }
                        // When no property matches the path, nothing is written, but an object
                        // value is still skipped below.
                        ObjectPropertyPathHelper.PropertyResult propResult = ObjectPropertyPathHelper.GetPropertyByPath_CreateInstanceWhenParentValueIsNull(appSet, propertyPath);

                        if (propResult != null)
                        {
                            if (propResult.prop.GetSetMethod() == null)
                            {
                                return null;
                            }
                            // A rejected member is left untouched. For an object value its whole
                            // subtree is skipped; for a scalar only that value is skipped.
                            if (!IsOptionMemberAccepted(propResult))
                            {
                                return value.Type == JTokenType.Object ? new JTokenPropertyPathHelper.LoopThroughCallbackReturn() { skipCurrentLoop = true } : null;
                            }
                            // Conversion uses a serializer with the same resolver, so hidden
                            // members are also dropped inside nested objects that are assigned
                            // whole.
                            object propValue = value.ToObject(propResult.prop.PropertyType, JsonSerializer.Create(new JsonSerializerSettings() { ContractResolver = SerializeSetting.ContractResolver }));
                            // The image overlay path sent by the client is mapped to an actual
                            // local path through the wamp host manager. A null or empty path is
                            // stored unchanged.
                            if(propertyPath== "overlays.imageOverlay.FilePath")
                            {
                                var filePath_from_client = propValue as string;
                                if(!filePath_from_client.IsNullOrEmpty())
                                {
                                    propValue = wampHostManager.GetActualPathFromClientFilePathForIA(filePath_from_client);
                                }
                            }
                            
                            propResult.prop.SetValue(propResult.parentObj, propValue);
                            // Any accepted write marks the settings as changed, even when the new
                            // value equals the old one.
                            appSetChanged = true;
                        }
                        if (value.Type == JTokenType.Object)
                        {
                            //don't loop in objct
                            return new JTokenPropertyPathHelper.LoopThroughCallbackReturn() { skipCurrentLoop = true };
                        }
                        return null;
                    }));
                    if (appSetChanged)
                    {
                        // The data is corrected first, then saved, then applied to the player, so
                        // the saved and applied settings are the same corrected values.
                        appSet.loudnessMonitor.SelfDataCorrection();
                        appSet.Save();
                        AXPlayerController.Instance().ApplyAppSettings(appSet);
                    }

                    JObject packageReaderObj = JObject.Parse(packageReaderSettingsJsonString);
                    var settings = wampHostManager.packageReaderManager.settings;
                    // Records that a fresh Settings was created. That instance does not yet belong
                    // to the manager, so it is handed over with LoadSettings below.
                    bool inited = false;
                    if (settings == null)
                    {
                        inited = true;
                        settings = new CommonControls.Code.MainPlayer.WebSocket.PackageReader.Data.Settings();
                    }
                    bool settingsChanged = false;
                    JTokenPropertyPathHelper.LoopThrough(packageReaderObj, new JTokenPropertyPathHelper.LoopThroughCallback((JProperty prop, JToken value, JToken parentObj, string propertyPath) =>
                    {
                        if (value.Type == JTokenType.Null)
                        {
                            return null;
                        }
                        ObjectPropertyPathHelper.PropertyResult propResult = ObjectPropertyPathHelper.GetPropertyByPath_CreateInstanceWhenParentValueIsNull(settings, propertyPath);

                        if (propResult != null)
                        {
                            if (propResult.prop.GetSetMethod() == null)
                            {
                                return null;
                            }
                            // Unlike the options pass, this pass has no acceptance check and uses
                            // default conversion.
                            propResult.prop.SetValue(propResult.parentObj, value.ToObject(propResult.prop.PropertyType));
                            settingsChanged = true;
                        }
                        if (value.Type == JTokenType.Object)
                        {
                            //don't loop in objct
                            return new JTokenPropertyPathHelper.LoopThroughCallbackReturn() { skipCurrentLoop = true };
                        }
                        return null;
                    }));
                    if (settingsChanged)
                    {
                        if (inited)
                        {
                            wampHostManager.packageReaderManager.LoadSettings(settings);
                        }
                        // The change is persisted through the debounced per-user save, not written
                        // directly.
                        wampHostManager.irisAppSettingsManager.SaveIrisSettings();
                    }

                    // A null result, for example from the JSON literal null, skips the shortcut
                    // stage.
                    var shortcutKeysMappings = JsonConvert.DeserializeObject<ShortcutKeyMappingsData>(shortcutKeysMappingsJsonStr);
                    var mgr = ShortcutKeyMappingSettingsManager.Instance;
                    if (shortcutKeysMappings != null)
                    {
                        List<ShortcutKeyMappingsData.Mapping> mappings = null;
                        bool saveCurrDataToSettings = false;
                        var cmds = MainPlayer.Data.Commands.Instance;
                        // APPLICATION selects a predefined profile by ID and takes that profile's
                        // mappings. USER takes the mappings sent by the client and makes the first
                        // USER-type profile current. An unknown ID or any other type leaves
                        // mappings null, and nothing changes.
                        if (shortcutKeysMappings.profileType == ShortcutKeyMappingSettingsData.SType.APPLICATION)// predefined profile
                        {
                            var profile = mgr.allProfiles.FirstOrDefault((ShortcutKeyMappingSettingsData p) => { return p.ID == shortcutKeysMappings.profileID; });
                            if (profile != null)
                            {
                                mgr.currData = profile;
                                mappings = ShortcutKeyMappingsData.Create(profile).mappings;
                            }
                        }
                        else if (shortcutKeysMappings.profileType == ShortcutKeyMappingSettingsData.SType.USER)// user profile
                        {
                            mappings = shortcutKeysMappings.mappings;
                            saveCurrDataToSettings = true;

                        }
                        if (!mappings.IsNullOrEmpty())
                        {
                            if (saveCurrDataToSettings)
                            {
                                var currData = mgr.allProfiles.FirstOrDefault((ShortcutKeyMappingSettingsData p) => { return p.type == ShortcutKeyMappingSettingsData.SType.USER; });
                                mgr.currData = currData;
                            }
                            var cmdsDict = cmds.cmdsDict;
                            foreach (var m in mappings)
                            {
                                string cmdName;
                                // Each command is expected in the form "X.Y", which splits into
                                // group "X" and name "Y". Anything without exactly one dot is
                                // ignored, as are unknown groups and names.
                                var ss = m.command.Split('.');
                                if (ss.Length == 2)
                                {
                                    cmdName = ss[1];
                                    var pname = ss[0];
                                    if (cmdsDict.ContainsKey(pname))
                                    {
                                        var p = cmds.GetType().GetProperty(pname);
                                        var v = p.GetValue(cmds);
                                        var cmd = cmdsDict[pname].FirstOrDefault((RoutedUICommand c) => { return c.Name == cmdName; });
                                        if (cmd != null)
                                        {
                                            // Blank key strings are dropped, and each remaining
                                            // one is converted from the web client's key code form
                                            // before the command's gestures are updated.
                                            mgr.UpdateCommandInputGestureFromString(cmd, m.maps.Where(s => !s.IsNullOrEmpty(true)).Select((string s) => ShortcutKeyMappingsData.ConvertKeyCodeFromWebClient(s)).ToList());
                                        }
                                    }

                                }
                            }
                            // Saved once, after all mappings have been applied.
                            mgr.Save();

                            //update view
                            cmds.RefreshForInputGestureText();
                        }
                    }

                });
                result.Success = true;
            }
            catch (System.Exception exp)
            {
                result.ErrMsg = exp.Message;
            }
            return result;
        }


    }
}
