/*
 * Stores the list of environment profiles in the application settings as a single JSON string.
 * Load parses that string and Save serializes a given list into it and writes the settings. The
 * save, rename and remove operations first change the ProfilesManager's in-memory ProfilesLocal
 * list, then pass that list to Save, so the stored text follows the in-memory list. Profile names
 * are compared after trimming and without regard to case.
 */
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using IXVELIO.Serialization.JsonNet;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.ProfileHandlers
{
  public class ProfileHandler_Local
    {
        private ProfilesManager profilesManager { get; set; }
        /// <summary>
        /// The same settings are used for both reading and writing, so null properties are left out
        /// of the stored text and are not expected when it is read back.
        /// </summary>
        private JsonSerializerSettings ProfilesSerializeSetting =
            JsonSerializerHelper.GetJsonSerializerSettingsWithErrorIgnored(
                js =>
                {
                    js.NullValueHandling = NullValueHandling.Ignore;
                }
                );

        public ProfileHandler_Local(ProfilesManager inProfilesManager)
        {
            profilesManager = inProfilesManager;
        }

        /// <summary>
        /// 加载环境配置方案列表
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<EnvironmentProfile> Load()
        {
            ApplicationSettings.AppSettings.EnvironmentProfiles info = ApplicationSettings.AppSettingsManager.Instance.data.environmentProfiles;

            try
            {
                // If profilesInJSON is null or not valid JSON, the exception is caught below, so
                // callers must be ready for a null result as well as an empty list.
                return JsonConvert.DeserializeObject<ObservableCollection<EnvironmentProfile>>(info.profilesInJSON, ProfilesSerializeSetting);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 保存环境配置方案列表
        /// </summary>
        /// <param name="profiles"></param>
        public void Save(ObservableCollection<EnvironmentProfile> profiles)
        {
            ApplicationSettings.AppSettings data = ApplicationSettings.AppSettingsManager.Instance.data;
            ApplicationSettings.AppSettings.EnvironmentProfiles info = data.environmentProfiles;
            // This only changes the in-memory settings object; nothing reaches storage until
            // data.Save() runs.
            info.profilesInJSON = JsonConvert.SerializeObject(profiles, ProfilesSerializeSetting);
            data.Save();
        }

        /// <summary>
        /// 保存当前环境到一份新的方案。如果方案名称冲突，则返回错误，除非指定 overwrite 为 true
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="overwrite"></param>
        /// <returns></returns>
        public ProfilesManager.SaveProfileResult SaveNewProfile(EnvironmentProfile profile, bool overwrite = false)
        {
            ProfilesManager.SaveProfileResult result = new ProfilesManager.SaveProfileResult();

            if (profile == null)
            {
                result.Error = ProfilesManager.SaveProfileResult.ErrorType.ProfileIsNull;
                return result;
            }
            // The trimmed name is written back into the profile, so the stored name has no
            // surrounding spaces. A null name stays null.
            profile.Name = profile.Name?.Trim();
            if (profile.Name.IsNullOrEmpty())
            {
                result.Error = ProfilesManager.SaveProfileResult.ErrorType.EmptyName;
                return result;
            }

            // Records where a same-named profile sits, so an overwrite can replace it in place
            // rather than adding a second entry at the end.
            int? oldProfileIndex = null;
            var profiles = profilesManager.ProfilesLocal;
            if (!profiles.IsNullOrEmpty())
            {
                // Stored names are trimmed before the comparison, so an existing " Home " matches
                // a new profile named "home".
                int foundIndex = profiles.FindIndex(p => string.Equals(p.Name.Trim(), profile.Name, StringComparison.OrdinalIgnoreCase));
                if (foundIndex >= 0)
                {
                    oldProfileIndex = foundIndex;
                    if (!overwrite)
                    {
                        result.Error = ProfilesManager.SaveProfileResult.ErrorType.SameNameExists;
                        return result;
                    }
                }
            }

            // When there is no list yet, a new one is created here, so Save receives a list that
            // holds only this profile.
            if (profiles == null)
            {
                profiles = new ObservableCollection<EnvironmentProfile>();
            }
            if (oldProfileIndex.HasValue)
            {
                // Replacing by index keeps the old profile's position in the list.
                profiles[oldProfileIndex.Value] = profile;
            }
            else
            {
                profiles.Add(profile);
            }
            Save(profiles);
            result.Success = true;
            return result;
        }

        /// <summary>
        /// 保存到指定的环境配置文件
        /// </summary>
        /// <param name="profile"></param>
        /// <returns></returns>
        public ProfilesManager.SaveProfileResult SaveToProfile(EnvironmentProfile profile)
        {
            ProfilesManager.SaveProfileResult result = new ProfilesManager.SaveProfileResult();

            // The profile argument is not read. The whole current in-memory list is written, so
            // any changes already made to profile objects in that list are what get stored.
            var profiles = profilesManager.ProfilesLocal;
            Save(profiles);
            result.Success = true;
            return result;
        }

        /// <summary>
        /// 移除指定的环境配置文件
        /// </summary>
        /// <param name="profiles"></param>
        /// <returns></returns>
        public ProfilesManager.RemoveProfileResult RemoveProfiles(IEnumerable<EnvironmentProfile> profiles)
        {
            ProfilesManager.RemoveProfileResult result = new ProfilesManager.RemoveProfileResult();

            // Profiles are taken out of the manager's list first, and that reduced list is then
            // written.
            profilesManager.ProfilesLocal.RemoveRange(profiles);
            Save(profilesManager.ProfilesLocal);
            result.Success = true;
            return result;
        }

        /// <summary>
        /// 重命名指定的环境配置文件
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        public ProfilesManager.RenameProfileResult RenameProfile(EnvironmentProfile profile, string newName)
        {
            // Trimming comes before the empty check, so a name made only of spaces is rejected as
            // EmptyName.
            newName = newName?.Trim();
            ProfilesManager.RenameProfileResult result = new ProfilesManager.RenameProfileResult();
            if (string.IsNullOrEmpty(newName))
            {
                result.Error = ProfilesManager.RenameProfileResult.ErrorType.EmptyName;
                return result;
            }

            // This check is exact and case-sensitive. Renaming "Test" to "test" does not stop
            // here; it goes on to the check below.
            if (profile.Name == newName)
            {
                result.Success = true;
                return result;
            }

            // The profile being renamed is left out of the search, so a change in case only, such
            // as "Test" to "test", is not reported as SameNameExists and is saved.
            if (profilesManager.ProfilesLocal.Any(p => p != profile && string.Equals(p.Name.Trim(), newName, StringComparison.OrdinalIgnoreCase)))
            {
                result.Error = ProfilesManager.RenameProfileResult.ErrorType.SameNameExists;
                return result;
            }

            profile.Name = newName;
            Save(profilesManager.ProfilesLocal);
            result.Success = true;
            return result;
        }
    }
}
