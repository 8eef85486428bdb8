/*
 * Creates or upgrades a PostgreSQL schema in place and seeds its system rows, sending every
 * statement through the shared m_DBConnector with parameters passed as name-to-value dictionaries.
 * Setup runs one long ordered script: base tables, identifier and version rows in IrisSystem,
 * further tables guarded by TableExists, PL/pgSQL functions and triggers, column changes, helper
 * migrations, default users and, last, indexes. The order matters because later objects depend on
 * earlier ones, such as check constraints that call functions, and triggers on tables created
 * above them. Existence checks, IF NOT EXISTS clauses and drop-then-create triggers let a rerun on
 * an existing database skip or replace objects rather than fail. A flag set when
 * UserGroupRelationship is first created decides whether group migration runs at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Npgsql;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Linq;
using System.Security.Cryptography;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;

namespace IrisDB
{
    public partial class cPostGresDatabase : IcDatabase, IDisposable
    {
        /// <summary>
        /// The steps are written so a database that is already set up can pass through them again:
        /// creates are guarded, triggers are dropped before they are recreated, and seed rows are
        /// inserted only when their type is absent.
        /// </summary>
        public void Setup()
        {
            // CreateTables runs first; the foreign keys and triggers below refer to Users, Groups,
            // Projects and IrisSystem, which no statement in this method creates.
            CreateTables();

            Dictionary<string, object> parms = new Dictionary<string, object>();

            parms.Add("@type", "DBIdentifier");
            m_DBConnector.ExecuteSQL_to_DataRow(@"select value1, value2 from irissystem where type=@type", parms);

            // A fresh GUID is generated on every run, but the insert below keeps it only when no
            // DBIdentifier row exists yet, so the identifier written on first setup stays the same
            // on later runs.
            string identifier = System.Guid.NewGuid().ToString();

            parms = new Dictionary<string, object>();

            parms.Add("@type", "DBIdentifier");
            parms.Add("@value1", identifier);
            // INSERT ... SELECT ... WHERE NOT EXISTS adds at most one row per type. On a table
            // without the type, the subquery finds nothing and the row is added; on a rerun it
            // finds the earlier row and zero rows are inserted, with no error and no duplicate.
            m_DBConnector.ExecuteNonQuery(@"INSERT INTO IrisSystem (type, value1) SELECT @type, @value1
WHERE NOT EXISTS (SELECT 1 FROM IrisSystem WHERE type = @type)", parms);

            parms = new Dictionary<string, object>();

            parms.Add("@type", WHITELIST_SETTING_NAME);
            // The whitelist setting is seeded with 0 only when absent, so a value changed later is
            // not reset by a rerun.
            parms.Add("@value1", 0);
            m_DBConnector.ExecuteNonQuery(@"INSERT INTO IrisSystem (type, value1) SELECT @type, @value1
WHERE NOT EXISTS (SELECT 1 FROM IrisSystem WHERE type = @type)", parms);

            parms = new Dictionary<string, object>();
            DataRow dr = System_GetSystemInfo("DBVersion");

            parms = new Dictionary<string, object>();

            parms.Add("@type", "DBVersion");
            // A COM client or a test host has no managed entry assembly; this one stands in then.
            parms.Add("@value1", (System.Reflection.Assembly.GetEntryAssembly() ?? System.Reflection.Assembly.GetExecutingAssembly()).GetName().Version.ToString());

            // An existing DBVersion row is overwritten with the running assembly's version, so the
            // stored value follows whichever build last ran Setup; when no row exists, the guarded
            // insert adds it.
            if (dr != null)
            {
                m_DBConnector.ExecuteNonQuery(@"Update IrisSystem set value1=@value1 where type=@type", parms);
            }
            else
            {
                m_DBConnector.ExecuteNonQuery(@"INSERT INTO IrisSystem (type, value1) SELECT @type, @value1
WHERE NOT EXISTS (SELECT 1 FROM IrisSystem WHERE type = @type)", parms);
            }

            UpdateIrisClientMinVersion();

            // These TableExists guards wrap statements that already say IF NOT EXISTS. The guard
            // also confines the follow-up steps inside each block, such as indexes, column
            // comments and added columns, to the run that creates the table.
            if (!TableExists("DomainFTPSettings"))
            {
                m_DBConnector.ExecuteNonQuery(@"create table if not exists DomainFTPSettings (domain_code text not null, FTPSettings text not null, MaxFileSize bigint not null)", null);
            }

            if (!TableExists("DomainLicenses"))
            {
                m_DBConnector.ExecuteNonQuery(@"create table if not exists DomainLicenses (domain_license_id serial, domain_code text not null, license text not null,CONSTRAINT domain_id_constraint PRIMARY KEY(domain_license_id))", null);
            }

            if (!TableExists("UserDomainRelationShip"))
            {
                m_DBConnector.ExecuteNonQuery(@"create table if not exists UserDomainRelationShip (user_id int not null, domain_code text not null,
CONSTRAINT user_domain_ref FOREIGN KEY(user_id) references Users(user_id) on update cascade on delete cascade)", null);
            }

            if (!TableExists("LoggedInUserDomainRelationShip"))
            {
                // The unique (user_id, domain_code, app_id) constraint lets a user hold a given
                // domain code once per app id; deleting or renumbering the user cascades to these
                // rows.
                m_DBConnector.ExecuteNonQuery(@"create table if not exists LoggedInUserDomainRelationShip (id serial, user_id int not null, domain_code text not null,app_id char varying(50) not null,
CONSTRAINT logged_in_user_domain_ref FOREIGN KEY(user_id) references Users(user_id) on update cascade on delete cascade,
CONSTRAINT logged_in_unique_domain_code_ref2 UNIQUE (user_id, domain_code, app_id),
CONSTRAINT logged_in_unique_user_domain_relationship_pkey PRIMARY KEY(id))
", null);
            }

            if (!TableExists("GroupDomainRelationShip"))
            {
                // As for logged-in users, a group can hold a domain code once per app id, and rows
                // follow the group on delete or key update.
                m_DBConnector.ExecuteNonQuery(@"create table if not exists GroupDomainRelationship 
(id serial, group_id int not null, domain_code text not null, app_id char varying(50) not null,
CONSTRAINT unique_domain_code_per_group_ref UNIQUE (group_id, domain_code, app_id),
CONSTRAINT unique_group_domain_relationship_pkey PRIMARY KEY(id),
FOREIGN KEY(group_id) references Groups(group_id) on update cascade on delete cascade)	
", null);
            }

            if (!TableExists("QCEyeJobs"))
            {
                // Job settings, asset package and both result sets are jsonb. Heartbeat, created
                // date and scheduled start default to now(), status starts at 0, and deleting a
                // project removes its jobs.
                m_DBConnector.ExecuteNonQuery(@"create table if not exists QCEyeJobs (job_id serial,
								 curio_job_ids text default null,
                                 asset_package jsonb not null,
								 project_id int,
								 description text not null,
                                 heartbeat timestamp with time zone not null default now(),
								 created_date timestamp with time zone not null default now(),
								 modified_date timestamp with time zone,
								 start_date timestamp with time zone,
								 end_date timestamp with time zone,
								 scheduled_start_date timestamp with time zone not null default now(),
								 settings jsonb not null,
								 status int not null default 0,
								 percentage_progress smallint not null default 0,
                                 job_error_message text default null,
								 raw_results jsonb default null,
                                 results jsonb default null,
								 FOREIGN KEY(project_id) references Projects(project_id) on update cascade on delete cascade,
								 CONSTRAINT unique_job_id_pkey PRIMARY KEY(job_id)
								 )", null);
                // The status numbering is kept as a column comment in the catalogue; any code that
                // writes status has to use the same codes 0 to 6.
                m_DBConnector.ExecuteNonQuery("comment on column QCEyeJobs.status is '0 = not started, 1 = starting, 2 = running, 3 = completed, 4 = cancelled, 5 = deleted, 6 = error'", null);

            }

            if (!TableExists("DeactivatedCodes"))
            {
                m_DBConnector.ExecuteNonQuery(@"create table if not exists DeactivatedCodes (email nchar varying(260) not null, domain_code text not null)", null);
            }

            if (!TableExists("Folders"))
            {
                m_DBConnector.ExecuteNonQuery(@"create table if not exists Folders (folder_id serial, name nchar varying(100) default null not null, creation_date timestamp not null, parent_folder_id int default null, user_id int not null, CONSTRAINT folder_id_constraint PRIMARY KEY(folder_id),CONSTRAINT user_folder_ref FOREIGN KEY(user_id) references Users(user_id) on update cascade on delete cascade)", null);
            }

            if (!TableExists("Workspaces"))
            {
                m_DBConnector.ExecuteNonQuery(@"create table if not exists Workspaces (workspace_id serial, name nchar varying(100) default null not null, creation_date timestamp not null, settings text, CONSTRAINT workspace_id_constraint PRIMARY KEY(workspace_id))", null);
                // projects.workspace_id is added only in the run that creates Workspaces; a
                // database whose Workspaces table already exists skips this call.
                InsertNewColumnIfNotAvailable("projects", "workspace_id", "int", "null", false);
            }

            if (!TableExists("WorkspaceRightsOverrides"))
            {
                m_DBConnector.ExecuteNonQuery(@"create table if not exists WorkspaceRightsOverrides (id serial, workspace_id int not null, login nchar varying(260) not null, override_rights int default 0 not null,CONSTRAINT unique_workspace_override_pkey PRIMARY KEY (id),CONSTRAINT wkspace_ref FOREIGN KEY(workspace_id) references workspaces(workspace_id) on update cascade on delete cascade)", null);

                m_DBConnector.ExecuteNonQuery(@"DROP INDEX IF EXISTS unique_workspace_override_idx", null);
                // The index compares LOWER(TRIM(login)), so within one workspace " Alice" and
                // "alice" count as the same login and a second override for it is rejected. The
                // index is dropped first because CREATE UNIQUE INDEX without IF NOT EXISTS errors
                // when the name already exists.
                m_DBConnector.ExecuteNonQuery(@"CREATE UNIQUE INDEX unique_workspace_override_idx ON WorkspaceRightsOverrides (workspace_id, LOWER(TRIM(login)))", null);
            }

            // This check runs on every pass, outside the Workspaces block, so an existing
            // Workspaces table that lacks the column also receives it.
            InsertNewColumnIfNotAvailable("Workspaces", "metadata_template_id", "int", "null", false);

            // isValidUserID has to exist before UserGroupRelationship is created, because that
            // table's check constraint calls it. It returns false when account_type is not 0, when
            // first_name starts with 'Auto Sign In User', or when the name is SuperUser or System.
            // For an unknown id, the variables stay null, every IF condition evaluates to null and
            // is skipped, and true is returned, leaving the foreign key to reject the row.
            m_DBConnector.ExecuteNonQuery(@"create or replace function isValidUserID(usr_id integer)
returns boolean as $$ 
declare
	user_name text;
	acc_type integer;
	f_name text;

begin
	select name, account_type, first_name into user_name, acc_type, f_name from public.users where user_id=usr_id;
	
	if (acc_type != 0) then
		return false;
	end if;

	if (f_name like 'Auto Sign In User%') then 
		return false;
	end if;

	if (user_name = 'SuperUser' or user_name = 'System') then
		return false;
	end if;
	
    return true;
end;
$$ LANGUAGE plpgsql;
", null);

            // isValidGroupID returns false for a group whose name is the empty string or that is
            // listed in activedirectorygroups. For a missing group, the name is null, the
            // comparison is skipped and true is returned.
            m_DBConnector.ExecuteNonQuery(@"create or replace function isValidGroupID(grp_id integer)
returns boolean as $$
declare
	group_name text;
begin
	
	select into group_name name from public.groups where group_id=grp_id;

	if (group_name = '') then
		return false;
	end if;

	if exists (select from public.activedirectorygroups where public.activedirectorygroups.group_id = grp_id) then
		return false;
	end if;
	
    return true;
end;
$$ LANGUAGE plpgsql;", null);

            // Records whether UserGroupRelationship is created in this run; it is read at the end
            // of Setup so group migration runs only in that run.
            bool is_new_user_group_schema = false;

            if (!TableExists("UserGroupRelationship"))
            {
                // Both check constraints run per row as it is inserted or updated, so the user and
                // group are screened at write time. Rows already stored are not re-evaluated when
                // a user or group changes later.
                m_DBConnector.ExecuteNonQuery(@"create table if not exists UserGroupRelationship 
(id serial, user_id int not null CONSTRAINT validUserID check(isValidUserID(user_id) = true),
 group_id int not null CONSTRAINT validGroupID check(isValidGroupID(group_id) = true),
 CONSTRAINT unique_user_group_relationship_pkey PRIMARY KEY(id),
 CONSTRAINT user_ref FOREIGN KEY(user_id) references users(user_id) on update cascade on delete cascade,
 CONSTRAINT group_ref FOREIGN KEY(group_id) references groups(group_id) on update cascade on delete cascade)", null);

                m_DBConnector.ExecuteNonQuery(@"DROP INDEX IF EXISTS unique_user_group_relationship_idx", null);
                // The unique index on (user_id, group_id) stops the same membership from being
                // stored twice.
                m_DBConnector.ExecuteNonQuery(@"CREATE UNIQUE INDEX unique_user_group_relationship_idx ON UserGroupRelationship (user_id, group_id)", null);

                is_new_user_group_schema = true;
            }

            if (!TableExists("WorkspaceParents"))
            {
                m_DBConnector.ExecuteNonQuery(@"create table if not exists WorkspaceParents (workspace_id int not null, 
parent_folder_id int not null, user_id int not null, 
CONSTRAINT wsid_ref FOREIGN KEY(workspace_id) references Workspaces(workspace_id) on update cascade on delete cascade,
CONSTRAINT userid_ref FOREIGN KEY(user_id) references Users(user_id) on update cascade on delete cascade)", null);
            }

            if (!TableExists("WorkspaceMembers"))
            {
                m_DBConnector.ExecuteNonQuery(@"create table if not exists WorkspaceMembers 
                    (workspace_id int default null not null, member_id int default null, 
date_added timestamp default null,
start_date timestamp default null, end_date timestamp default null, user_rights int not null,
view_message_history boolean default true,
CONSTRAINT member_ws_ref FOREIGN KEY(member_id) references Users(user_id) on update cascade on delete cascade, 
CONSTRAINT ws_ref FOREIGN KEY(workspace_id) references Workspaces(workspace_id) on update cascade on delete cascade)", null);

                m_DBConnector.ExecuteNonQuery(@"DROP INDEX IF EXISTS unique_workspace_members_idx", null);
                // The unique index on (workspace_id, member_id) also serves as the referenced key
                // for the composite foreign key of workspaces_displaylayout further down.
                // PostgreSQL needs a unique index or constraint on referenced columns.
                m_DBConnector.ExecuteNonQuery(@"CREATE UNIQUE INDEX unique_workspace_members_idx ON WorkspaceMembers (workspace_id, member_id)", null);

            }

            // When a workspace member row is deleted, the WorkspaceParents rows for that workspace
            // and user are deleted with it.
            m_DBConnector.ExecuteNonQuery(@"create or replace function DeleteWorkspaceParent() returns trigger as $$

begin

        DELETE FROM WorkspaceParents where workspace_id=old.workspace_id and user_id=old.member_id;
    
	return old;
end;

$$ language plpgsql;", null);
            // Plain CREATE TRIGGER errors when the name already exists on the table, so each
            // trigger here is dropped and then recreated. The functions use CREATE OR REPLACE so
            // that they can be redefined on every run.
            m_DBConnector.ExecuteNonQuery(@"drop trigger if exists DeleteWorkspaceParentTrigger on WorkspaceMembers", null);
            m_DBConnector.ExecuteNonQuery(@"create trigger DeleteWorkspaceParentTrigger after delete on WorkspaceMembers
	for each row execute procedure DeleteWorkspaceParent();", null);

            // These two tables are dropped only when present, since DROP TABLE without IF EXISTS
            // fails on a missing table.
            if (TableExists("MetafarmFilesForDeletion"))
            {
                m_DBConnector.ExecuteNonQuery(@"drop table MetafarmFilesForDeletion", null);
            }

            if (TableExists("MetafarmProjectMessagesForDeletion"))
            {
                m_DBConnector.ExecuteNonQuery(@"drop table MetafarmProjectMessagesForDeletion", null);
            }

            if (!TableExists("AnnotationMessagesDeleted"))
            {
                // Holds ids of deleted annotation messages with a UTC timestamp; the delete
                // trigger on messages defined below fills and prunes it.
                m_DBConnector.ExecuteNonQuery(@"create table if not exists AnnotationMessagesDeleted (id serial, message_id int not null, deleted_time timestamp without time zone NOT NULL DEFAULT timezone('utc'::text, now()))", null);
            }

            if (!TableExists("GeneralMessagesDeleted"))
            {
                m_DBConnector.ExecuteNonQuery(@"create table if not exists GeneralMessagesDeleted (id serial, message_id int not null, deleted_time timestamp without time zone NOT NULL DEFAULT timezone('utc'::text, now()))", null);
            }

            if (!TableExists("WorkspaceMemberGroups"))
            {

                // The unique (workspace_id, group_id) constraint lets a group be added to a given
                // workspace only once.
                m_DBConnector.ExecuteNonQuery(@"create table if not exists WorkspaceMemberGroups (id serial, workspace_id int not null, group_id int not null,
start_date timestamp without time zone default null, end_date timestamp without time zone default null,
date_added timestamp without time zone NOT NULL DEFAULT timezone('utc'::text, now()),
CONSTRAINT workspace_ref FOREIGN KEY(workspace_id) references workspaces(workspace_id) on update cascade on delete cascade,
CONSTRAINT group_ref FOREIGN KEY(group_id) references groups(group_id) on update cascade on delete cascade,
CONSTRAINT unique_workspace_member_group_ref UNIQUE (workspace_id, group_id))", null);
            }

            if (!TableExists("CustomMetadataColumns"))
            {
                // position is unique, so no two custom columns can share the same position value.
                m_DBConnector.ExecuteNonQuery(@"create table if not exists CustomMetadataColumns (id serial, header nchar varying(100) not null,
position int not null unique,
CONSTRAINT custom_column_id_constraint PRIMARY KEY(id))
", null);
            }

            if (!TableExists("CustomMetadata"))
            {
                m_DBConnector.ExecuteNonQuery(@"create table if not exists CustomMetadata (id serial, custom_column_id int not null, project_id int not null, value text NOT NULL, 
created_time timestamp without time zone NOT NULL DEFAULT timezone('utc'::text, now()),
updated_time timestamp without time zone NOT NULL DEFAULT timezone('utc'::text, now()),
CONSTRAINT proj_ref FOREIGN KEY(project_id) references projects(project_id) on update cascade on delete cascade,
CONSTRAINT custom_metadata_column_ref FOREIGN KEY(custom_column_id) references CustomMetadataColumns(id) on update cascade on delete cascade)
", null);
            }

            if (!TableExists("OpenedProjects"))
            {
                m_DBConnector.ExecuteNonQuery(@"create table if not exists OpenedProjects (id serial, project_id int not null, user_id int not null, heartbeat timestamp,
CONSTRAINT proj_ref FOREIGN KEY(project_id) references projects(project_id) on update cascade on delete cascade,
CONSTRAINT user_ref FOREIGN KEY(user_id) references users(user_id) on update cascade on delete cascade,
CONSTRAINT opened_projects_id_constraint PRIMARY KEY(id))
", null);
            }

            // ALTER TABLE ... ADD CONSTRAINT has no IF NOT EXISTS form, so pg_constraint is
            // counted by name first, and a nonzero count skips the statement. The constraint
            // allows one value per custom column per project.
            if (m_DBConnector.ExecuteSQL_to<int>("select count(*) from pg_constraint WHERE conname = 'unique_custom_metadata_column_id_ref'", null) == 0)
            {
                m_DBConnector.ExecuteNonQuery(@"ALTER TABLE customMetadata ADD CONSTRAINT unique_custom_metadata_column_id_ref UNIQUE (custom_column_id, project_id)", null);
            }

            m_DBConnector.ExecuteNonQuery("drop trigger if exists UpdateCustomMetadataTrigger on CustomMetadata", null);
            // The trigger fires after updates that list project_id or value. Its own update sets
            // only updated_time, which is outside that column list, so it does not fire itself
            // again.
            m_DBConnector.ExecuteNonQuery(@"create or replace function ModifyCustomMetadataUpdatedTimes() returns trigger as $$
begin

    update CustomMetadata set updated_time=timezone('utc'::text, now())
    where CustomMetadata.id=old.id;

	return new;

end;

$$ language plpgsql;", null);
            m_DBConnector.ExecuteNonQuery(@"create trigger UpdateCustomMetadataTrigger after update of project_id, value on CustomMetadata
	for each row execute procedure ModifyCustomMetadataUpdatedTimes();", null);

            // The before-update triggers on folders and workspaces stamp last_updated_at on the
            // row being written, so every update of either table refreshes it without callers
            // setting it.
            m_DBConnector.ExecuteNonQuery(@"create or replace function trigger_update_folder_timestamp() returns trigger as $$
begin

    new.last_updated_at = now();

    return new;

end;

$$ language plpgsql;
", null);
            m_DBConnector.ExecuteNonQuery("drop trigger if exists UpdateFolderTrigger on folders", null);
            m_DBConnector.ExecuteNonQuery(@"create trigger UpdateFolderTrigger before update on folders
            	for each row execute procedure trigger_update_folder_timestamp();", null);

            m_DBConnector.ExecuteNonQuery(@"create or replace function trigger_update_workspace_timestamp() returns trigger as $$
begin

    new.last_updated_at = now();

    return new;

end;

$$ language plpgsql;", null);

            m_DBConnector.ExecuteNonQuery("drop trigger if exists UpdateWorkspaceTrigger on workspaces", null);
            m_DBConnector.ExecuteNonQuery(@"create trigger UpdateWorkspaceTrigger before update on workspaces
            	for each row execute procedure trigger_update_workspace_timestamp();", null);

            // Updating a workspaceparents row updates its workspace, which in turn fires
            // UpdateWorkspaceTrigger on workspaces and refreshes last_updated_at there.
            m_DBConnector.ExecuteNonQuery(@"create or replace function UpdateWorkspaceTimestamp() returns trigger as $$

begin

	update workspaces set last_updated_at = now() where workspaces.workspace_id=old.workspace_id;

	return new;
end;

$$ language plpgsql;", null);

            m_DBConnector.ExecuteNonQuery("drop trigger if exists UpdateWorkspaceParentsTrigger on workspaceparents", null);
            m_DBConnector.ExecuteNonQuery(@"create trigger UpdateWorkspaceParentsTrigger after update on workspaceparents
            	for each row execute procedure UpdateWorkspaceTimestamp();", null);

            // These ProjectMembers triggers are only dropped, not recreated, so any copy present
            // on the database is removed.
            m_DBConnector.ExecuteNonQuery("drop trigger if exists InsertDuplicateProjectMemberTrigger on ProjectMembers", null);

            // Before a workspace-group link is deleted, every workspacemembers row of that
            // workspace flagged group_created_user is deleted, whichever group produced it.
            m_DBConnector.ExecuteNonQuery(@"create or replace function DeleteWorkspaceMembersFromWorkspaceMemberGroups() returns trigger as $$

begin

	delete from workspacemembers where workspacemembers.workspace_id=old.workspace_id and group_created_user=true;

	return old;
end;

$$ language plpgsql;", null);

            m_DBConnector.ExecuteNonQuery("drop trigger if exists DeleteWorkspaceMemberGroupTrigger on WorkspaceMemberGroups", null);
            m_DBConnector.ExecuteNonQuery(@"create trigger DeleteWorkspaceMemberGroupTrigger before delete on WorkspaceMemberGroups
            for each row execute procedure DeleteWorkspaceMembersFromWorkspaceMemberGroups();", null);

            // An insert into WorkspaceMemberGroups with group_id 1 raises an exception, which
            // aborts the whole statement.
            m_DBConnector.ExecuteNonQuery(@"create or replace function BlockInsertGroup1IntoWorkspaceMemberGroups() returns trigger as $$
begin

	if (new.group_id = 1) then
	
		raise exception 'Cannot add system group';
	
	end if;

    return new;

end;

$$ language plpgsql;", null);

            m_DBConnector.ExecuteNonQuery("drop trigger if exists InsertWorkspaceMemberGroupTrigger on WorkspaceMemberGroups", null);
            m_DBConnector.ExecuteNonQuery(@"create trigger InsertWorkspaceMemberGroupTrigger before insert on WorkspaceMemberGroups
            for each row execute procedure BlockInsertGroup1IntoWorkspaceMemberGroups();", null);

            // A change to start_date or end_date on a workspace-group row is copied to the flagged
            // workspacemembers rows of that workspace whose user has users.group_id equal to the
            // group. For example, setting end_date on the row for workspace 5 and group 3 gives
            // that end_date to each group_created_user member of workspace 5 whose users.group_id
            // is 3.
            m_DBConnector.ExecuteNonQuery(@"create or replace function ReflectStartAndEndTimesInWorkspaceMembers() returns trigger as $$
begin

    update workspacemembers set start_date=subquery.start_date,end_date=subquery.end_date 
    from 
    (
        select new.start_date,new.end_date,workspacemembers.member_id from workspacemembers
        inner join users
        on users.user_id=workspacemembers.member_id and workspacemembers.workspace_id=old.workspace_id
        inner join groups
        on groups.group_id=users.group_id
        where groups.group_id=old.group_id
    ) as subquery
    where workspacemembers.member_id=subquery.member_id and workspacemembers.workspace_id=old.workspace_id and workspacemembers.group_created_user=true;

	return new;

end;

$$ language plpgsql;", null);

            m_DBConnector.ExecuteNonQuery("drop trigger if exists UpdateWorkspaceMemberGroupTrigger on WorkspaceMemberGroups", null);
            m_DBConnector.ExecuteNonQuery(@"create trigger UpdateWorkspaceMemberGroupTrigger before update of start_date, end_date on WorkspaceMemberGroups
	for each row execute procedure ReflectStartAndEndTimesInWorkspaceMembers();", null);

            m_DBConnector.ExecuteNonQuery("drop trigger if exists DeleteProjectMemberTrigger on projectmembers", null);

            // Each deletion first purges entries older than one hour and then logs the deleted
            // message id. The table therefore holds roughly the last hour of deletions; for
            // example, an entry stamped 10:00 UTC is removed by a deletion at 11:01 UTC.
            m_DBConnector.ExecuteNonQuery(@"create or replace function AddToDeletedAnnotationMessagesTable() returns trigger as $$

begin

        DELETE FROM AnnotationMessagesDeleted where deleted_time < now() AT TIME ZONE 'UTC' - INTERVAL '1 hour';
        INSERT INTO AnnotationMessagesDeleted (message_id) select old.message_id;
    
	return old;
end;

$$ language plpgsql;", null);

            m_DBConnector.ExecuteNonQuery(@"create or replace function AddToDeletedGeneralMessagesTable() returns trigger as $$

begin

        DELETE FROM GeneralMessagesDeleted where deleted_time < now() AT TIME ZONE 'UTC' - INTERVAL '1 hour';
        INSERT INTO GeneralMessagesDeleted (message_id) select old.message_id;
    
	return old;
end;

$$ language plpgsql;", null);

            // Both delete triggers run before the delete and return old, so the row is still
            // deleted after its id is logged.
            m_DBConnector.ExecuteNonQuery("drop trigger if exists DeleteAnnotationMessageTrigger on messages", null);
            m_DBConnector.ExecuteNonQuery(@"create trigger DeleteAnnotationMessageTrigger before delete on messages
	for each row execute procedure AddToDeletedAnnotationMessagesTable();", null);

            m_DBConnector.ExecuteNonQuery("drop trigger if exists DeleteGeneralMessageTrigger on generalmessages", null);
            m_DBConnector.ExecuteNonQuery(@"create trigger DeleteGeneralMessageTrigger before delete on generalmessages
	for each row execute procedure AddToDeletedGeneralMessagesTable();", null);

            m_DBConnector.ExecuteNonQuery("drop trigger if exists DeleteMessageTrigger on messages", null);

            // The temporary table is private to the session, and ON COMMIT DELETE ROWS empties it
            // at each commit, so ids collected in one transaction do not carry into the next.
            m_DBConnector.ExecuteNonQuery(@"create or replace function CreateTempTableBeforeInsert() returns trigger as $$
	
begin

    create temp table if not exists temp_inserted_annotation_id
    (
        annotation_id int
    )
    on commit delete rows;

return new;

end;

$$ language plpgsql;", null);

            // Appends each new annotation id to temp_inserted_annotation_id. The temp table has to
            // have been created earlier in the same session by CreateTempTableBeforeInsert for
            // this insert to succeed.
            m_DBConnector.ExecuteNonQuery(@"create or replace function MarkForHarvestAfterInsert() returns trigger as $$
	
begin

    insert into temp_inserted_annotation_id (annotation_id) values (new.annotation_id);

	return new;
end;

$$ language plpgsql;", null);

            // Sets harvested_state to 1 on every message of every annotation in any project
            // containing a collected annotation, then drops the temp table so the next batch
            // starts empty. For example, inserting one annotation into project 7 marks all
            // messages on all annotations of project 7.
            m_DBConnector.ExecuteNonQuery(@"create or replace function HarvestMessagesAfterInsert() returns trigger as $$
	
begin

    update messages set harvested_state=1 where annotation_id in 
    (
        select annotation_id from annotations
        where annotations.project_id in
        (
            select project_id from annotations
            where annotation_id in (select distinct annotation_id from temp_inserted_annotation_id)
        )
    );

    drop table if exists temp_inserted_annotation_id;

    return old;

end;

$$ language plpgsql;", null);

            // A parent_folder_id of -1, the column default set further down, skips the check. Any
            // other value must match an existing folders row, or the insert or update is rejected.
            m_DBConnector.ExecuteNonQuery(@"create or replace function BlockInsertUnknownFolderInWorkspace() returns trigger as $$
begin

	if (new.parent_folder_id != -1 and 
	((select count(*) from folders where folder_id = new.parent_folder_id) = 0)) then
	
		raise exception 'Cannot find the folder';
	
	end if;

    return new;

end;

$$ language plpgsql;", null);

            m_DBConnector.ExecuteNonQuery("drop trigger if exists InsertWorkspaceTrigger on workspaceparents", null);
            m_DBConnector.ExecuteNonQuery(@"create trigger InsertWorkspaceTrigger before insert on workspaceparents
            for each row execute procedure BlockInsertUnknownFolderInWorkspace();", null);

            // The same check also guards updates. Trigger names are scoped per table, so reusing
            // UpdateWorkspaceTrigger here does not touch the trigger of that name on workspaces.
            m_DBConnector.ExecuteNonQuery("drop trigger if exists UpdateWorkspaceTrigger on workspaceparents", null);
            m_DBConnector.ExecuteNonQuery(@"create trigger UpdateWorkspaceTrigger before update on workspaceparents
            for each row execute procedure BlockInsertUnknownFolderInWorkspace();", null);

            m_DBConnector.ExecuteNonQuery("drop trigger if exists BeforeInsertMessageTrigger on messages", null);
            m_DBConnector.ExecuteNonQuery("drop trigger if exists AfterInsertMessageTrigger on messages", null);
            m_DBConnector.ExecuteNonQuery("drop trigger if exists InsertMessageTrigger on messages", null);
            m_DBConnector.ExecuteNonQuery("drop trigger if exists InsertAssetSettingsTrigger on projectmembers", null);
            m_DBConnector.ExecuteNonQuery("DROP FUNCTION IF EXISTS UpdateHarvestStateAfterAssetSettingsChange()", null);

            // Rows with a null login are deleted first because SET NOT NULL fails while any null
            // remains in the column.
            m_DBConnector.ExecuteNonQuery("delete from users where login is null", null);
            m_DBConnector.ExecuteNonQuery("alter table users alter column login set NOT NULL", null);
            m_DBConnector.ExecuteNonQuery("ALTER TABLE ONLY workspaceparents ALTER COLUMN parent_folder_id SET DEFAULT -1;", null);
            m_DBConnector.ExecuteNonQuery("ALTER TABLE projects ALTER COLUMN name TYPE text; ", null);
            m_DBConnector.ExecuteNonQuery("ALTER TABLE workspaces ALTER COLUMN name TYPE text; ", null);

            DataTable statuses;

            if (!TableExists("metadatatemplates"))
            {
                // Each template belongs to a user, and deleting or renumbering that user cascades
                // to the user's templates.
                string query = @"
CREATE TABLE metadatatemplates
(
  id serial NOT NULL,
  description text NOT NULL,
  template_json text,
  activation_code text,
  user_id integer NOT NULL,
  CONSTRAINT metadatatemplates_pkey PRIMARY KEY (id),
  CONSTRAINT metadatatemplates_user_id_fkey FOREIGN KEY (user_id)
      REFERENCES users (user_id) MATCH SIMPLE
      ON UPDATE CASCADE ON DELETE CASCADE
)
";

                m_DBConnector.ExecuteNonQuery(query, null);
            }

            m_DBConnector.ExecuteNonQuery("ALTER TABLE generalreceivedmessages DROP COLUMN if exists attachment;", null);
            m_DBConnector.ExecuteNonQuery("ALTER TABLE receivedmessages DROP COLUMN if exists attachment;", null);

            MigrateOldProjectsToNewProjects();

            InsertNewColumnsIfNotAvailable();

            CleanupRepeatedProjectMembers();

            FixIncorrectSequences();

            CleanUpIALicenses();

            SetUerPasswordsIfNotSet();

            if (!TableExists("workspaces_displaylayout"))
            {
                // The composite foreign key makes the layout's creator a member of the same
                // workspace. Under MATCH SIMPLE, a null created_user_id skips that check.
                // Descriptions are unique per workspace.
                string query = @"
CREATE TABLE workspaces_displaylayout
(
  id serial NOT NULL,
  workspace_id integer NOT NULL,
  description text NOT NULL,
  layout text NOT NULL,
  created_user_id integer,
  created_date timestamp without time zone NOT NULL DEFAULT timezone('utc'::text, now()),
  CONSTRAINT workspaces_displaylayout_pkey PRIMARY KEY (id),
  CONSTRAINT workspaces_displaylayout_fkey_user_id FOREIGN KEY (created_user_id)
      REFERENCES users (user_id) MATCH SIMPLE
      ON UPDATE CASCADE ON DELETE CASCADE,
  CONSTRAINT workspaces_displaylayout_fkey_workspace_id FOREIGN KEY (workspace_id)
      REFERENCES workspaces (workspace_id) MATCH SIMPLE
      ON UPDATE CASCADE ON DELETE CASCADE,
  CONSTRAINT workspaces_displaylayout_fkey_workspace_id_user_id FOREIGN KEY (workspace_id, created_user_id)
      REFERENCES workspacemembers (workspace_id, member_id) MATCH SIMPLE
      ON UPDATE CASCADE ON DELETE CASCADE,
  CONSTRAINT workspaces_displaylayout_ukey_workspace_id_description UNIQUE (workspace_id, description)
)
";

                m_DBConnector.ExecuteNonQuery(query, null);
            }

            m_DBConnector.ExecuteNonQuery(@"ALTER TABLE annotations ALTER COLUMN frame_number DROP NOT NULL", null);
            // Dropping user_ref first lets projects.user_id take the new default 0 without needing
            // a matching users row.
            m_DBConnector.ExecuteNonQuery("alter table projects drop constraint if exists user_ref;", null);
            m_DBConnector.ExecuteNonQuery("alter table only projects alter column user_id set default 0", null);

            if (!TableExists("FolderGroupRelationship"))
            {
                m_DBConnector.ExecuteNonQuery(@"create table if not exists FolderGroupRelationship (id serial, folder_id int not null, group_id int,
CONSTRAINT folder_ref FOREIGN KEY(folder_id) references folders(folder_id) on update cascade on delete cascade,
CONSTRAINT group_ref FOREIGN KEY(group_id) references groups(group_id) on update cascade on delete cascade,
CONSTRAINT unique_folder_group_ref UNIQUE (folder_id, group_id))", null);
            }

// Rejects a group link for a folder stored with IsShared false. A folder id with no row gives a
// count of 0 and passes, leaving the folder_id foreign key to reject it.
m_DBConnector.ExecuteNonQuery(@"create or replace function BlockInsertPrivateFolderInSharedFolders() returns trigger as $$
begin

	if (
	((select count(*) from folders where folder_id = new.folder_id and IsShared = false) > 0)) then
	
		raise exception 'Cannot insert folder as it is not a shared folder';
	
	end if;

    return new;

end;

$$ language plpgsql;", null);

            m_DBConnector.ExecuteNonQuery("drop trigger if exists InsertSharedFolderTrigger on FolderGroupRelationship", null);
            m_DBConnector.ExecuteNonQuery(@"create trigger InsertSharedFolderTrigger before insert on FolderGroupRelationship
        for each row execute procedure BlockInsertPrivateFolderInSharedFolders();", null);

            m_DBConnector.ExecuteNonQuery("drop trigger if exists UpdateSharedFolderTrigger on FolderGroupRelationship", null);
            m_DBConnector.ExecuteNonQuery(@"create trigger UpdateSharedFolderTrigger before update on FolderGroupRelationship
        for each row execute procedure BlockInsertPrivateFolderInSharedFolders();", null);

            // Setting isShared to false removes all of the folder's group links. Setting it to
            // true on a folder whose parent_folder_id is not -1 raises an exception, so only
            // top-level folders can be shared. A null isShared matches neither branch and passes.
            m_DBConnector.ExecuteNonQuery(@"create or replace function HandleSharedFolderFlag() returns trigger as $$

begin

if (new.isShared = false) then
	
	delete from FolderGroupRelationship where folder_id=new.folder_id;

else

    if (new.isShared = true and new.parent_folder_id != -1) then

        raise exception 'Only root folders can be shared';

    end if;
	
end if;

return new;

end;

$$ language plpgsql;", null);
            m_DBConnector.ExecuteNonQuery("drop trigger if exists UpdateSharedFolderFlagTrigger on Folders", null);
            m_DBConnector.ExecuteNonQuery(@"create trigger UpdateSharedFolderFlagTrigger before update of isShared on Folders
            for each row execute procedure HandleSharedFolderFlag();", null);

            m_DBConnector.ExecuteNonQuery("drop trigger if exists InsertSharedFolderFlagTrigger on Folders", null);
            m_DBConnector.ExecuteNonQuery(@"create trigger InsertSharedFolderFlagTrigger before insert on Folders
            for each row execute procedure HandleSharedFolderFlag();", null);

            statuses = Status_GetStatuses();

            // statuses must hold at least one row, since Rows[0] is read unguarded; its status_id
            // is passed to AddDefaultUser, and a return of -1 leads to updating SuperUser instead.
            if (AddDefaultUser(Convert.ToInt32(statuses.Rows[0]["status_id"])) == -1)
            {
                //this is already added to the database
                Users_UpdateUser("SuperUser", AllPrivileges);
            }

            // The System user is inserted only when no user of that name exists, so reruns do not
            // add duplicates.
            if (!Users_UserExists("System"))
            {
                Users_InsertUser(1, DEFAULT_GROUP_ID, "", "System", "System", AllPrivileges, true);
            }

            // Altering a column to text is repeated on every run; on a column that is already text
            // it changes nothing.
            m_DBConnector.ExecuteNonQuery("ALTER TABLE irissystem ALTER COLUMN value1 TYPE text", null);
            m_DBConnector.ExecuteNonQuery("ALTER TABLE irissystem ALTER COLUMN value2 TYPE text", null);

            SetUpLogTable();

            // PL/pgSQL resolves called functions and columns only when a body runs. The definition
            // below is therefore accepted whether or not add_user_to_workspace_based_on_group
            // exists at that point.
            CreateFunctions();

            m_DBConnector.ExecuteNonQuery("drop trigger if exists UpdateUserGroup on users", null);

            m_DBConnector.ExecuteNonQuery("DROP FUNCTION if exists UpdateWorkspaceGroups()", null);

            // For each session whose group_ids array contains the new group_id, the session's user
            // is passed with the group to add_user_to_workspace_based_on_group. Returning NULL is
            // allowed because an AFTER trigger's return value is ignored.
            m_DBConnector.ExecuteNonQuery(@"
CREATE OR REPLACE FUNCTION ActionAfterInsertUpdateOnWorkspaceMemberGroups() RETURNS TRIGGER AS $$
DECLARE
    r_user_id UserSessions.user_id%TYPE;
BEGIN
    FOR r_user_id in SELECT user_id FROM UserSessions WHERE new.group_id = any(group_ids) LOOP
   	    PERFORM add_user_to_workspace_based_on_group(new.group_id, r_user_id);
    END LOOP;
    RETURN NULL;
END;

$$ LANGUAGE plpgsql;
", null);

            // Both trigger names are only dropped here; no trigger on WorkspaceMemberGroups is
            // created for the function above.
            m_DBConnector.ExecuteNonQuery(@"DROP TRIGGER IF EXISTS TriggerAfterInsertUpdateOnWorkspaceMemberGroups ON WorkspaceMemberGroups", null);
            m_DBConnector.ExecuteNonQuery(@"DROP TRIGGER IF EXISTS triggerafterinsertupdategroupidonworkspacemembergroups ON WorkspaceMemberGroups", null);

            CleanUpRepeatedAnnotationFrameNumbers();

            ResetSpecialUsersPasswords();

            // Runs only in the pass that created UserGroupRelationship, so existing group data is
            // migrated once rather than on every start.
            if (is_new_user_group_schema)
            {
                MigrateGroupsToUserGroupRelationship();
            }

            UpdateGroupRights();

            // Indexes are created last, after every table and column they could cover has been
            // created or added above.
            CreateIndexes();
        }
    }
}
