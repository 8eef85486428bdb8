/*
 * Exposes the current annotation workspace held by the player controller singleton and writes
 * workspace settings to the database. The constructor subscribes to the singleton's change events.
 * When the annotations object reports a new currentWorkspace, the manager raises its own
 * currentWorkspace change so bindings on this manager refresh. The database comes from the
 * AnnotationProjectManager passed in at construction. Calls that need it do nothing, or return
 * null, when that manager yields no database.
 */
using System.Windows;
using Xceed.Wpf.AvalonDock;
using Xceed.Wpf.AvalonDock.Layout;
using System.Collections.Generic;
using IXVELIO;
using CommonControls.Code.MainPlayer.Database;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using Newtonsoft.Json;

namespace CommonControls.Code.MainPlayer.AnnotationProject
{
    public class WorkspaceManager:ObjectWithNotifyChanges
    {
        AnnotationProjectManager apm;

        /// <summary>
        /// Stores nothing itself. Each read goes through the singleton, so the value is always the
        /// controller's current one.
        /// </summary>
        public Data.WorkspaceDetails currentWorkspace => Data.AXPlayerController.Instance().annotations.currentWorkspace;

        public WorkspaceManager(AnnotationProjectManager in_apm)
        {
            this.apm = in_apm;
            Data.AXPlayerController.Instance().PropertyChanged += axPlayerController_PropertyChanged;
            Data.AXPlayerController.Instance().annotations.PropertyChanged += annotations_PropertyChanged;
        }

        void axPlayerController_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var pc_axplayercontroller = Data.AXPlayerController.Instance();
        }

        void annotations_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Data.Annotations ann = Data.AXPlayerController.Instance().annotations;
            var pc_ann = ann;

            // Only this property name is forwarded. Other annotation changes are not re-raised by
            // the manager.
            if (e.PropertyName == nameof(pc_ann.currentWorkspace))
            {
                base.OnPropertyChanged(nameof(this.currentWorkspace));
            }
        }

        public void SaveSettings(Data.WorkspaceDetails workspace)
        {
            // A null workspace, or a null dbAndIsLogin, ends the call before anything is written.
            if (workspace == null) return;
            cPostGresDatabase db = apm.dbAndIsLogin;
            if (db == null) return;
            db.Workspace_UpdateWorkspaceSettings(workspace);

            Data.WorkspaceDetails currentWorkspace = apm.axPlayerController.annotations.currentWorkspace;
            // The match is by WorkspaceID rather than by reference, so saving a separately loaded
            // copy of the active workspace still refreshes the in-memory current one with the
            // saved settings.
            if(currentWorkspace != null && currentWorkspace.WorkspaceID == workspace.WorkspaceID)
                currentWorkspace.WorkspaceSettings = workspace.WorkspaceSettings.CloneByJsonSerialization();
        }

        /// <summary>
        /// Gets all workspace IDs from the database that is accessible by this user.
        /// </summary>
        /// <returns></returns>
        public List<int> GetAllWorkspaceIDs()
        {
            cPostGresDatabase db = apm.dbAndIsLogin;
            // Without a database the result is null, not an empty list, so callers must check for
            // null before using it.
            if (db == null) return null;
            return db.GetWorkspacesIDs(apm.loggedInUser.ID);
        }
    }
}
