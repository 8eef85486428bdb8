/*
 * Wraps the player's audio routing manager in calls that return plain result objects for the
 * WebSocket side: listing the online profiles, applying one by id, saving the current routing as a
 * new or existing profile, and deleting one. Every call except the listing first looks up the
 * profile by id in audioRoutingManager.onlineMgr.profiles and returns early with an error message
 * if it is not found. Failures are reported through Success and ErrMsg instead of thrown
 * exceptions. The save and delete calls await with ConfigureAwait(false), so the code after each
 * await can resume on a thread-pool thread instead of the caller's context.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using IXVELIO.ProgramPattern.Tasks;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace CommonControls.Code.MainPlayer.WebSocket.AudioRouting
{
    public class AudioRoutingManager
    {
        WampHostManager wampHostManager;
        /// <summary>
        /// Player-side routing manager that owns the online profile list and applies profiles; all
        /// profile operations below go through it.
        /// </summary>
        MainPlayer.AudioRoutingManager.AudioRoutingManager audioRoutingManager;
        private AppSettingsManager appSettingsMgr = AppSettingsManager.Instance;
        private StateSettingsManager stateSettingsMgr = StateSettingsManager.Instance;

        public AudioRoutingManager(
            WampHostManager inWampHostManager,
            MainPlayer.AudioRoutingManager.AudioRoutingManager inAudioRoutingManager
            )
        {
            wampHostManager = inWampHostManager;
            audioRoutingManager = inAudioRoutingManager;
        }
        public class GetProfiles_Result
        {
            public bool Success { get; set; }
            public System.Collections.ObjectModel.ObservableCollection<CommonControls.Code.MainPlayer.AudioRoutingManager.AudioRoutingProfile_Online> Profiles { get; set; }
        }
        /// <summary>
        /// Has no failure path, so Success is always true; Profiles is whatever onlineMgr.profiles
        /// holds at call time.
        /// </summary>
        public GetProfiles_Result GetProfiles()
        {
            GetProfiles_Result rs = new GetProfiles_Result();
            rs.Profiles = audioRoutingManager.onlineMgr.profiles;
            rs.Success = true;
            return rs;
        }
        public class LoadProfile_Result
        {
            public bool Success { get; set; }
            public string ErrMsg { get; set; }
        }
        /// <summary>
        /// Success starts false and becomes true only if ApplyProfile returns without throwing. For
        /// example, with no profile of id 5 the result has ErrMsg "Could not found the profile with
        /// id : 5" and Success false.
        /// </summary>
        public LoadProfile_Result LoadProfile(int id)
        {
            LoadProfile_Result rs = new LoadProfile_Result();

            var profile = audioRoutingManager.onlineMgr.profiles.FirstOrDefault(p => p.id == id);
            if (profile == null)
            {
                rs.ErrMsg = "Could not found the profile with id : " + id;
                return rs;
            }
            try
            {
                audioRoutingManager.ApplyProfile(profile);
                rs.Success = true;
            }
            catch (Exception ex)
            {
                // Any exception from applying the profile is reported by message only, and Success
                // stays false.
                rs.ErrMsg = ex.Message;
            }
            return rs;
        }
        public class SaveCurrentRoutingAsProfile_Result
        {
            public bool Success { get; set; }
            public string ErrMsg { get; set; }
        }
        /// <summary>
        /// A null id creates a new profile from the trimmed description. A non-null id overwrites
        /// the existing profile with that id, and the description argument is then ignored.
        /// </summary>
        public async Task<SaveCurrentRoutingAsProfile_Result> SaveCurrentRoutingAsProfile(int? id, string description)
        {
            SaveCurrentRoutingAsProfile_Result rs = new SaveCurrentRoutingAsProfile_Result();

            var mgr = audioRoutingManager;
            CommonControls.Code.MainPlayer.AudioRoutingManager.AudioRoutingProfile_Online profile = null;
            if (id == null)
            {
                if (description != null)
                {
                    description = description.Trim();
                }
                // Trimming first means a description of "   " becomes empty and is rejected, just
                // like null.
                if (string.IsNullOrEmpty(description))
                {
                    rs.ErrMsg = "Please enter profile description";
                    return rs;
                }
                profile = new CommonControls.Code.MainPlayer.AudioRoutingManager.AudioRoutingProfile_Online()
                {
                    description = description,
                };
            }
            else
            {
                profile = mgr.onlineMgr.profiles.FirstOrDefault(p => p.id == id);
                if (profile == null)
                {
                    rs.ErrMsg = "Could not found the profile with id : " + id;
                    return rs;
                }
            }

            try
            {
               // The status from SaveAsync picks the outcome: Success sets the flag, Fail yields a
               // message, and any other status yields "Unknown error.".
               CommonControls.Code.MainPlayer.AudioRoutingManager.ProfilesManager_Online.SaveResult result = await mgr.onlineMgr.SaveAsync(profile).ConfigureAwait(false);
                switch (result.status)
                {
                    case TaskResult.Status.Fail:
                        // A duplicate description is the one failure that gets a localized
                        // message; any other failure uses the exception message, which is null
                        // when result.ex is null.
                        if (result.result?.state == IrisDB.cPostGresDatabase.AudioRoutingProfiles_SaveProfileResult.State.SAME_DESCRIPTION_EXIST)
                        {
                            rs.ErrMsg = CommonControls.resources.Strings.AudioRouting_Save_Online_Error_SameDescriptionExist;
                        }
                        else
                        {
                            rs.ErrMsg = result.ex?.Message;
                        }
                        break;
                    case TaskResult.Status.Success:
                        rs.Success = true;
                        break;
                    default:
                        rs.ErrMsg = "Unknown error.";
                        break;
                }
            }
            catch (Exception ex)
            {
                rs.ErrMsg = ex.Message;
            }
            return rs;
        }
        public class DeleteProfile_Result
        {
            public bool Success { get; set; }
            public string ErrMsg { get; set; }
        }
        /// <summary>
        /// Follows the same lookup, await and status mapping as the save path, without the
        /// duplicate-description case.
        /// </summary>
        public async Task<DeleteProfile_Result> DeleteProfile(int id)
        {
            DeleteProfile_Result rs = new DeleteProfile_Result();

            var mgr = audioRoutingManager;
            var profile = mgr.onlineMgr.profiles.FirstOrDefault(p => p.id == id);
            if (profile == null)
            {
                rs.ErrMsg = "Could not found the profile with id : " + id;
                return rs;
            }
            try
            {
                var result = await mgr.onlineMgr.DeleteAsync(profile).ConfigureAwait(false);
                switch (result.status)
                {
                    case TaskResult.Status.Fail:
                        rs.ErrMsg = result.ex?.Message;
                        break;
                    case TaskResult.Status.Success:
                        rs.Success = true;
                        break;
                    default:
                        rs.ErrMsg = "Unknown error.";
                        break;
                }
            }
            catch (Exception ex)
            {
                rs.ErrMsg = ex.Message;
            }
            return rs;
        }
    }
}
