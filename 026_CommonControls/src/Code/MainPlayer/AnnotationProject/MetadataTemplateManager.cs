/*
 * Loads and saves metadata templates for the logged-in user and records which template a workspace
 * uses. GetTemplates prefers the web API and falls back to database rows only when the API gives
 * no response at all, rebuilding each template from its JSON and attaching its online id. Every
 * method first requires apm.dbAndIsLogin to be non-null, and otherwise returns an empty, false or
 * null result or does nothing.
 */
using CommonControls.Code.API.Controllers;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.IrisUser;
using CommonControls.Code.MainPlayer.Database;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace CommonControls.Code.MainPlayer.AnnotationProject
{
    public class MetadataTemplateManager : ObjectWithNotifyChanges
    {
        AnnotationProjectManager apm;

        public MetadataTemplateManager(AnnotationProjectManager in_apm)
        {
            apm = in_apm;

            var annotations = AXPlayerController.Instance().annotations;
        }

        /// <summary>
        /// isApiAvailable stays null when the API answers with a status that is neither SUCCESS nor
        /// INVALID_ENDPOINT. In that case the list is empty and no database fallback runs.
        /// </summary>
        public class GetTemplatesResult
        {
            public ObservableCollection<OnlineTemplate> templates { get; set; }
            public Nullable<bool> isApiAvailable { get; set; }
        }
        public async Task<GetTemplatesResult> GetTemplates(Nullable<DateTime> refLastUpdatedAt = null)
        {
            var rs = new GetTemplatesResult();
            rs.templates = new ObservableCollection<OnlineTemplate>();

            var db = apm.dbAndIsLogin;
            if (db is null)
            {
                return rs;
            }

            // When api is missing, no call is made and apiResult stays null.
            var api = AXPlayerController.Instance().api;
            var apiResult = api is null ? null : await api.MetadataTemplates.GetMetadataTemplates(refLastUpdatedAt);
            // An INVALID_ENDPOINT answer marks the API unavailable but still skips the database
            // branch below, because that branch only runs when there is no response at all.
            if (apiResult is null || apiResult.APIResponse is null || apiResult.APIResponse.Status == Code.API.Data.APIResponse.eStatus.INVALID_ENDPOINT)
            {
                rs.isApiAvailable = false;
            }

            if (apiResult != null && apiResult.APIResponse != null)
            {
                if (apiResult.APIResponse.Status == Code.API.Data.APIResponse.eStatus.INVALID_ENDPOINT)
                {
                    rs.isApiAvailable = false;
                }
                else if (apiResult.APIResponse.Status == Code.API.Data.APIResponse.eStatus.SUCCESS)
                {
                    rs.isApiAvailable = true;
                    var templates = apiResult.APIResponse?.data?.metadata_templates;
                    if (!templates.IsNullOrEmpty())
                    {
                        foreach (var template in templates)
                        {
                            OnlineTemplate template_data = null;
                            try
                            {
                                // Unreadable JSON still yields a blank template that carries the
                                // row's id and description.
                                template_data = OnlineTemplate.Deserialize(template.template_json);
                            }
                            catch
                            {

                            }
                            if (template_data is null) template_data = new OnlineTemplate();

                            var onlineData = new OnlineTemplate.OnlineData();
                            onlineData.id = Convert.ToInt32(template.id);
                            // Only templates from the API carry lastUpdatedAt. Templates read from
                            // the database leave it unset.
                            onlineData.lastUpdatedAt = template.last_updated_at;
                            template_data.description = template.description;
                            template_data.onlineData = onlineData;

                            rs.templates.Add(template_data);
                        }
                    }
                }
            }
            else
            {
                var userID = apm.loggedInUser.ID;
                // If reading the rows fails, the templates added before the failure are still
                // returned.
                try
                {
                    var dtTemplatesForUser = db.MetadataTemplates_GetTemplates(userID);
                    foreach (DataRow row in dtTemplatesForUser.Rows)
                    {
                        OnlineTemplate template_data = null;
                        try
                        {
                            template_data = OnlineTemplate.Deserialize(row["template_json"].ToString());
                        }
                        catch
                        {

                        }
                        if (template_data is null) template_data = new OnlineTemplate();

                        var onlineData = new OnlineTemplate.OnlineData();
                        onlineData.id = Convert.ToInt32(row["id"]);
                        template_data.description = row["description"].ToString();
                        template_data.onlineData = onlineData;

                        rs.templates.Add(template_data);
                    }
                }
                catch (Exception ex)
                {

                }
            }

            return rs;
        }

        /// <summary>
        /// Returns an empty list when there is no database, but null when the API is missing or the
        /// check fails. Callers can use this to tell "nothing deleted" apart from "unknown".
        /// </summary>
        public async Task<List<int>> GetDeletedTemplateIds(List<int> idsToCheck)
        {

            var rs = new List<int>();
            var db = apm.dbAndIsLogin;
            if (db is null)
            {
                return rs;
            }

            var api = AXPlayerController.Instance().api;
            if (api is null)
            {
                return null;
            }
            var result = await api.MetadataTemplates.CheckMetadataTemplatesStillExists(idsToCheck);
            if (result.Success)
            {
                return result.DeletedIds;
            }
            return null;
        }

        public bool SaveOnlineTemplate(OnlineTemplate template)
        {
            var db = apm.dbAndIsLogin;
            if (db is null)
            {
                return false;
            }

            var userID = apm.loggedInUser.ID;

            db.MetadataTemplates_SaveTemplate(userID, template);

            // True only means the save call returned without throwing.
            return true;
        }
        public OnlineTemplate CreateOnlineTemplate()
        {
            var db = apm.dbAndIsLogin;
            if (db is null)
            {
                return null;
            }
            var userID = apm.loggedInUser.ID;
            return db.MetadataTemplates_CreateTemplate(userID);
        }

        public void RemoveOnlineTemplate(OnlineTemplate template)
        {
            var db = apm.dbAndIsLogin;
            if (db is null)
            {
                return;
            }
            db.MetadataTemplates_RemoveTemplate(template);
        }

        /// <summary>
        /// Writes to the database first and then mirrors the id on the in-memory workspace. A null
        /// template clears the id in both places.
        /// </summary>
        public void SaveTemplateIDToCurrentWorkspace(OnlineTemplate template)
        {
            if (apm.dbAndIsLogin is null) return;

            var workspaceData = apm.workspaceManager.currentWorkspace;
            if (workspaceData is null) return;

            SaveTemplateIDToWorkspace(template, workspaceData.WorkspaceID);
            workspaceData.MetadataTemplateID = template == null ? (Nullable<int>)null : template.onlineData.id;
        }

        /// <summary>
        /// A non-null template must have onlineData set, because its id is read directly.
        /// </summary>
        public void SaveTemplateIDToWorkspace(OnlineTemplate template, int workspaceID)
        {
            Nullable<int> templateID = template == null ? (Nullable<int>)null : template.onlineData.id;
            SaveTemplateIDToWorkspace(templateID, workspaceID);
        }

        public void SaveTemplateIDToWorkspace(Nullable<int> templateID, int workspaceID)
        {
            var db = apm.dbAndIsLogin;
            if (db is null)
            {
                return;
            }
            db.MetadataTemplates_SaveTemplateIDToWorkspace(templateID, workspaceID);
        }
    }
}
