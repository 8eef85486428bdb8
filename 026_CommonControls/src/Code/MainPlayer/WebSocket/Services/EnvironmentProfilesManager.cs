using System.Collections.Generic;
using System.Threading.Tasks;
using CommonControls.Code.MainPlayer.AnnotationProject;
using IXVELIO.ProgramPattern;
using static IrisDB.cPostGresDatabase;

namespace CommonControls.Code.MainPlayer.WebSocket.Services
{
    public enum ResultStatus
    {
        Success,
        Failed
    }

    /// <summary>
    /// Reads the environment profiles of the signed-in user's groups from the Iris database for
    /// the web client.
    /// </summary>
    public class EnvironmentProfilesManager
    {
        public static EnvironmentProfilesManager Instance { get; } = new EnvironmentProfilesManager();

        public class GroupEnvironmentProfilesResult
        {
            public ResultStatus ResultStatus { get; set; }
            public IEnumerable<EnvironmentProfilePreset_Data> EnvironmentProfilePresetList { get; set; }
        }

        /// <summary>
        /// Presets are the only profiles read here; getPresetsOnly names that. Any database error
        /// is reported as Failed.
        /// </summary>
        public Task<GroupEnvironmentProfilesResult> GetGroupEnvironmentProfilesAsync(bool getPresetsOnly)
        {
            return Task.Run(() =>
            {
                var result = new GroupEnvironmentProfilesResult { ResultStatus = ResultStatus.Failed };
                try
                {
                    using (var db = Singleton<AnnotationProjectManager>.Instance.getDbNewInstance())
                    {
                        result.EnvironmentProfilePresetList = db.EnvironmentProfile_GetAllEnvironmentProfilePresetsWithoutDataJson();
                        db.CloseConnection();
                    }
                    result.ResultStatus = ResultStatus.Success;
                }
                catch (System.Exception)
                {
                }
                return result;
            });
        }
    }
}
