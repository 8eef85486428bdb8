/*
 * Keeps the user's local mixing profiles as one JSON string inside the audio mixer section of the
 * application settings. Load reads that string, and every other method works on the list held by
 * ProfilesManager.ProfilesLocal or on a profile in it. Each of those methods changes the profile
 * or the list first, then calls Save, which rewrites the whole string and persists the settings.
 * Name checks trim both sides and ignore case, so " Live " and "live" count as the same name.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Code.MainPlayer.AudioMixerManager.Profiles.Data;
using IXVELIO.Serialization.JsonNet;
using IXVELIO.DataTypeHandle;
using System.Linq;
using System.Collections.Generic;

namespace CommonControls.Code.MainPlayer.AudioMixerManager.Profiles.ProfileHandlers
{
    public class ProfileHandler_Local
    {
        private ProfilesManager profilesManager { get; set; }

        /// <summary>
        /// Properties whose value is null are left out of the stored JSON; when it is read back, a
        /// missing property keeps whatever the object's constructor set.
        /// </summary>
        private JsonSerializerSettings MixingProfilesSerializeSetting = JsonSerializerHelper.GetJsonSerializerSettingsWithErrorIgnored(
                js =>
                {
                    js.NullValueHandling = NullValueHandling.Ignore;
                });

        public ProfileHandler_Local(ProfilesManager inProfilesManager)
        {
            this.profilesManager = inProfilesManager;
        }

        public ObservableCollection<MixingProfile> Load()
        {
            ApplicationSettings.AppSettings.AudioMixer settings = ApplicationSettings.AppSettingsManager.Instance.data.audioMixer;

            try
            {
                // Entries are read back as the base MixingProfile type. Null comes back both when
                // nothing is stored and when parsing throws, so callers cannot tell these two
                // cases apart.
                return settings?.profilesInJSON == null ? null : JsonConvert.DeserializeObject<ObservableCollection<MixingProfile>>(settings.profilesInJSON, MixingProfilesSerializeSetting);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void Save(ObservableCollection<MixingProfile> profiles)
        {
            ApplicationSettings.AppSettings settings = ApplicationSettings.AppSettingsManager.Instance.data;
            ApplicationSettings.AppSettings.AudioMixer audioMixer = settings.audioMixer;
            // The whole list replaces the stored string each time; nothing is merged with what was
            // stored before.
            audioMixer.profilesInJSON = JsonConvert.SerializeObject(profiles, MixingProfilesSerializeSetting);
            settings.Save();
        }

        public ProfilesManager.SaveProfileResult SaveNewProfile(MixingProfile profile, bool overwrite = false)
        {
            ProfilesManager.SaveProfileResult result = new ProfilesManager.SaveProfileResult();

            // Rejects both a null profile and a profile whose Mixing is null.
            if (profile?.Mixing == null)
            {
                result.Error = ProfilesManager.SaveProfileResult.ErrorType.ProfileIsNull;
                return result;
            }

            // Trims the name in place, so the caller's profile keeps the trimmed name even if the
            // save then fails; " Movie " becomes "Movie".
            if (profile.Name != null) profile.Name = profile.Name.Trim();

            if (profile.Name.IsNullOrEmpty())
            {
                result.Error = ProfilesManager.SaveProfileResult.ErrorType.EmptyName;
                return result;
            }

            int? overWriteIndex = null;
            var profilesLocal = profilesManager.ProfilesLocal;

            if (!profilesLocal.IsNullOrEmpty())
            {
                // Stored names are trimmed too and compared ignoring case. Saving "movie" when
                // "Movie " exists finds that entry's index and fails with SameNameExists unless
                // overwrite is true.
                int tmpOverWriteIndex = profilesLocal.FindIndex(p => string.Equals(p.Name.Trim(), profile.Name, StringComparison.OrdinalIgnoreCase));

                if (tmpOverWriteIndex >= 0)
                {
                    overWriteIndex = tmpOverWriteIndex;
                    if (!overwrite)
                    {
                        result.Error = ProfilesManager.SaveProfileResult.ErrorType.SameNameExists;
                        return result;
                    }
                }
            }

            if (profilesLocal == null) profilesLocal = new ObservableCollection<MixingProfile>();

            // An overwrite replaces the entry at the matched index, so list order is kept;
            // otherwise the profile is added at the end.
            if (overWriteIndex != null) profilesLocal[overWriteIndex.Value] = profile;
            else profilesLocal.Add(profile);

            Save(profilesLocal);
            result.Success = true;

            return result;
        }

        public ProfilesManager.SaveProfileResult SaveToProfile(MixingProfile profile, MixingTrack mixing)
        {
            ProfilesManager.SaveProfileResult result = new ProfilesManager.SaveProfileResult();
            // Stores a clone of the track rather than the track itself, then writes the manager's
            // whole local list. Only profiles that are in ProfilesLocal reach storage.
            profile.Mixing = mixing.Clone();
            ObservableCollection<MixingProfile> profiles = profilesManager.ProfilesLocal;
            Save(profiles);

            result.Success = true;

            return result;
        }

        public ProfilesManager.RemoveProfileResult RemoveProfiles(IEnumerable<MixingProfile> profiles)
        {
            ProfilesManager.RemoveProfileResult result = new ProfilesManager.RemoveProfileResult();

            // Removes the profiles from the manager's list first, then persists the shorter list.
            profilesManager.ProfilesLocal.RemoveRange(profiles);

            Save(profilesManager.ProfilesLocal);

            result.Success = true;

            return result;
        }

        public ProfilesManager.RenameProfileResult RenameProfile(MixingProfile profile, string newName)
        {
            if (newName != null) newName = newName.Trim();
            ProfilesManager.RenameProfileResult result = new ProfilesManager.RenameProfileResult();

            // This comparison is ordinal. An identical name succeeds without saving, but a change
            // of case only, such as "live" to "Live", goes on to the checks below.
            if (string.Equals(profile.Name, newName, StringComparison.Ordinal))
            {
                result.Success = true;
                return result;
            }

            // The profile itself is excluded by reference, so a rename that only changes case does
            // not clash with its own name and is saved.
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
