/*
 * Prepares the PostgreSQL side of the database through the shared m_DBConnector, sending raw SQL
 * text with ExecuteNonQuery and reading back no result. One method drops and rebuilds lookup
 * indexes on the workspace, project, annotation, message, user, group and Active Directory group
 * tables. The other moves projects that have no workspace into workspaces of their own, copying
 * the project's members along. The index method can be run again on a database that already has
 * its indexes, because each index is dropped by name before it is created.
 */
using DatabaseCOM;
using System;
using System.Data.OleDb;
using System.Windows;
using System.Data.Common;
using System.Web;
using Npgsql;

namespace IrisDB
{
	public partial class cPostGresDatabase : IcDatabase, IDisposable
	{
		/// <summary>
		/// The CREATE INDEX statements have no IF NOT EXISTS clause, so the DROP INDEX IF EXISTS in
		/// front of each one is what lets the method run again without a name clash. The drop also
		/// rebuilds the index against the column given here. Statements run one at a time in the
		/// order written, so when a name appears twice, the later create decides what remains. Most
		/// indexes are plain single-column indexes on id columns that other tables point to.
		/// </summary>
		public void CreateIndexes()
		{
			// workspace_id and member_id get separate indexes, so a lookup on either side of a
			// membership can use one, whether it asks for the members of a workspace or the
			// workspaces of a member.
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS workspacemembers_idx");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX workspacemembers_idx ON WorkspaceMembers (workspace_id)");

			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS workspacemembers_idx2");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX workspacemembers_idx2 ON WorkspaceMembers (member_id)");

			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS workspaceparents_idx");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX workspaceparents_idx ON workspaceparents (workspace_id);");
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS workspaceparents_idx2");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX workspaceparents_idx2 ON workspaceparents (user_id);");

			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS workspacedisplaylayouts_idx");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX workspacedisplaylayouts_idx ON workspaces_displaylayout (workspace_id);");
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS workspacedisplaylayouts_idx2");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX workspacedisplaylayouts_idx2 ON workspaces_displaylayout (created_user_id);");

			// projectmembers_idx and projectmembers_idx2 are dropped and created again further
			// down with their columns swapped. When the method ends, projectmembers_idx covers
			// member_id and projectmembers_idx2 covers project_id.
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS projectmembers_idx;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX projectmembers_idx ON projectmembers (project_id);");
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS projectmembers_idx2");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX projectmembers_idx2 ON projectmembers (member_id);");
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS annotations_idx;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX annotations_idx ON annotations (project_id);");
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS annotationshapes_idx;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX annotationshapes_idx ON annotations (annotation_id);");
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS folders_idx;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX folders_idx ON folders (user_id);");
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS generalmessages_idx;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX generalmessages_idx ON generalmessages (sender_id);");
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS generalmessages_idx2;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX generalmessages_idx2 ON generalmessages (project_id);");
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS users_idx;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX users_idx ON Users (group_id);"); 
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS messages_idx;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX messages_idx ON Messages (Sender_id);");
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS messages_idx2;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX messages_idx2 ON Messages (annotation_id);");
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS receivedmessages_idx;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX receivedmessages_idx on ReceivedMessages (receiver_id);");
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS receivedmessages_idx2;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX receivedmessages_idx2 on ReceivedMessages (message_id);");
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS generalmessages_inx;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX generalmessages_inx on GeneralMessages (sender_id);");
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS generalmessages_inx2;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX generalmessages_inx2 on GeneralMessages (project_id);");
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS generalreceivedmessages_idx;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX generalreceivedmessages_idx on GeneralReceivedMessages (receiver_id);");
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS generalreceivedmessages_idx2;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX generalreceivedmessages_idx2 on GeneralReceivedMessages (message_id);");
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS groupprivileges_idx;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX groupprivileges_idx on GroupPrivileges (group_id);");
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS groupprivileges_idx2;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX groupprivileges_idx2 on GroupPrivileges (privilege_id);");
			// This pair runs after the projectmembers pair above, so its column choice is the one
			// left in the database.
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS projectmembers_idx;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX projectmembers_idx on ProjectMembers (member_id);");
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS projectmembers_idx2;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX projectmembers_idx2 on ProjectMembers (project_id);");
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS activedirectiorygroups_idx;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX activedirectiorygroups_idx on ActiveDirectoryGroups(group_id);");
			// The second key is an expression, and PostgreSQL only uses an expression index when
			// the query writes the same expression. A lookup must therefore filter on workspace_id
			// together with LOWER(TRIM(login)): a stored login of '  Admin ' is indexed as 'admin'
			// and is matched by LOWER(TRIM(login)) = 'admin'. A query filtering on workspace_id
			// alone can still use the index through its leading column.
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS idx_workspacerightsoverrides_login_normalized;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX idx_workspacerightsoverrides_login_normalized ON WorkspaceRightsOverrides (workspace_id, LOWER(TRIM(login)))");
			// Uses the same normalized form on Users alone, so a login lookup that ignores case
			// and surrounding spaces, written as LOWER(TRIM(login)) = value, can use the index. A
			// plain login = value comparison cannot use it.
			m_DBConnector.ExecuteNonQuery("DROP INDEX IF EXISTS idx_users_login_normalized;");
			m_DBConnector.ExecuteNonQuery("CREATE INDEX idx_users_login_normalized ON Users (LOWER(TRIM(login)));");
		}

		/// <summary>
		/// For each project without a workspace, the copy inserts one workspaces row with the
		/// project's name, creation_date and settings, taking creator from user_id and status from
		/// status_id, then points the project at the new id. Every projectmembers row of that
		/// project becomes a workspacemembers row with the same dates and rights, plus a
		/// workspaceParents row with parent_folder_id -1. A project with three members yields one
		/// workspace and three rows in each table. migrate_user_project is only defined here, not
		/// called. Both functions return the last new workspace id, which stays null when no
		/// project matched.
		/// </summary>
		public void MigrateOldProjectsToNewProjects()
		{
			// Defines two PL/pgSQL functions and then runs the copy once in the same batch. The
			// copy function must exist before the closing select runs. migrate_user_project copies
			// only that user's projects itself. Re-running is allowed
			// because of "create or replace". The copy only picks up projects whose workspace_id
			// is null, 0 or -1, so projects moved on an earlier run are skipped.
			m_DBConnector.ExecuteNonQuery(@"create or replace function migrate_user_project(email text) returns integer as $$

declare
	tt2 projects%rowtype;
	tt3 projectmembers%rowtype;
	new_workspace_id int;

begin

	update projects set workspace_id=0 where project_id in
(
select projects.project_id from projects
inner join projectmembers
on projectmembers.project_id = projects.project_id
inner join users
on projectmembers.member_id=users.user_id
where users.login=migrate_user_project.email
) and workspace_id = -1;

	for tt2 in select * from projects
		where (projects.workspace_id is null or projects.workspace_id=0 or projects.workspace_id=-1) and projects.project_id in
		(select projectmembers.project_id from projectmembers inner join users on projectmembers.member_id=users.user_id where users.login=migrate_user_project.email) loop
		insert into workspaces (name, creation_date, settings,creator,status) values (tt2.name,tt2.creation_date,tt2.settings,tt2.user_id,tt2.status_id) returning workspace_id into new_workspace_id;
		update projects set workspace_id=new_workspace_id where projects.project_id=tt2.project_id;
		for tt3 in select * from projectmembers where project_id = tt2.project_id loop
			insert into workspacemembers (workspace_id,member_id,date_added,start_date,end_date,user_rights,view_message_history) 
			values (new_workspace_id,tt3.member_id,tt3.date_added,tt3.start_date,tt3.end_date,tt3.user_rights,tt3.view_message_history); 
			insert into workspaceParents (workspace_id, parent_folder_id, user_id) values (new_workspace_id, -1, tt3.member_id);
		end loop;
	end loop;

	return new_workspace_id;
end;

$$ language plpgsql;");

			// Find orphaned projects (workspace_id null, 0 or -1) and migrate them
			m_DBConnector.ExecuteNonQuery(@"create or replace function copy_non_workspaced_projects_into_new_workspace() returns integer as $$

declare
	tt projects%rowtype;
	tt2 projects%rowtype;
	tt3 projectmembers%rowtype;
	new_name text;
	new_workspace_id int;

begin
	for tt2 in select * from projects
		where projects.workspace_id is null or projects.workspace_id=0 or projects.workspace_id=-1 loop
		insert into workspaces (name, creation_date, settings,creator,status) values (tt2.name,tt2.creation_date,tt2.settings,tt2.user_id,tt2.status_id) returning workspace_id into new_workspace_id;
        update projects set workspace_id=new_workspace_id where projects.project_id=tt2.project_id;		

		/*select into tt * from projects where project_id = tt2.project_id; 
		tt.project_id := nextval(pg_get_serial_sequence('projects', 'project_id')); 
		tt.workspace_id=new_workspace_id;
		insert into projects values (tt.*); 

		perform copy_annotations(tt2.project_id,tt.project_id);
		perform copy_generalmessages(tt2.project_id,tt.project_id);
		perform copy_projectmembers(tt2.project_id,tt.project_id);*/

		for tt3 in select * from projectmembers where project_id = tt2.project_id loop
			insert into workspacemembers (workspace_id,member_id,date_added,start_date,end_date,user_rights,view_message_history) 
			values (new_workspace_id,tt3.member_id,tt3.date_added,tt3.start_date,tt3.end_date,tt3.user_rights,tt3.view_message_history); 
			insert into workspaceParents (workspace_id, parent_folder_id, user_id) values (new_workspace_id, -1, tt3.member_id);
		end loop;
		
	end loop;
	
        return new_workspace_id; 
end;

$$ language plpgsql;

select copy_non_workspaced_projects_into_new_workspace();
");
		}
	}
}
