/*
 * Installs the database's server-side logic on a PostgreSQL connection. CreateFunctions sends one
 * statement after another through m_DBConnector.ExecuteNonQuery; each statement defines or
 * replaces a PL/pgSQL function, drops an older signature, or reattaches a trigger. The functions
 * cover folder trees, workspaces and where each user places them, project membership, annotations
 * and messages, and deep copies of all of these. The folder trees are walked with recursive CTEs
 * that carry a path array so a loop in the data ends the walk. Many functions call one another and
 * several share session temp tables such as results, so each call rebuilds those tables and their
 * content lasts only until the next such call. PL/pgSQL resolves the functions a body calls only
 * at run time, so a function here may call one created further down; only the create trigger
 * statements need their trigger functions to exist already.
 */
using System;
using System.Linq;


using System.Data.Common;
using Npgsql;



namespace IrisDB
{
    public partial class cPostGresDatabase : IcDatabase, IDisposable
    {
        /// <summary>
        /// Runs every statement in order and can be run again on a database that already has them,
        /// because functions use create or replace and each trigger is dropped before it is
        /// recreated. AllPrivileges is concatenated into two of the SQL texts as a literal, so its
        /// value is fixed inside those functions when this method runs; if it changes, this method
        /// must run again for the functions to pick it up.
        /// </summary>
        public void CreateFunctions()
        {
            // delete_messages splits the comma-separated id list and deletes those rows from
            // Messages when messageTypeIsAnnotation is true, and from GeneralMessages otherwise.
            // Before deleting, it checks each message's folder_location: it counts the other rows
            // of the same table plus all rows of the other table that use that folder. A folder is
            // returned with the message id only when that count is zero. Messages whose
            // folder_location is null are skipped. Example: ids '3,4' both in folder F; for 3, row
            // 4 still counts, and for 4, row 3 does, so nothing is returned although both rows are
            // deleted.
            m_DBConnector.ExecuteNonQuery(@"create or replace function delete_messages(messageTypeIsAnnotation boolean,message_ids text) returns table (	
	mess_id int,
	folder text) as $$

   declare
	msg_ids INT[];
	num_locations int;
	folder_path text;
	msg_id int;

begin
	drop table if exists disused_folder_locations;

	create temp table disused_folder_locations
	(
		message_id int,
		folder_location text
	);

	msg_ids = string_to_array(message_ids, ',');

	foreach msg_id in array msg_ids
	loop

		if (messageTypeIsAnnotation = true) then
			SELECT INTO folder_path folder_location from Messages where message_id=msg_id;

			if (folder_path is not null) then 
				SELECT INTO num_locations count(msg_id) from Messages where folder_location=folder_path
				and message_id!=msg_id;
				num_locations:=num_locations + COUNT(message_id) FROM GeneralMessages WHERE folder_location=folder_path;

				if (num_locations = 0) then
					insert into disused_folder_locations(message_id,  folder_location) values (msg_id, folder_path);
				end if;
			end if;

		else
			SELECT INTO folder_path folder_location from GeneralMessages where message_id=msg_id;

			if (folder_path is not null) then 
			
				SELECT INTO num_locations count(msg_id) from GeneralMessages where folder_location=folder_path
				and message_id!=msg_id;
				num_locations:=num_locations + COUNT(message_id) FROM Messages WHERE folder_location=folder_path;

				if (num_locations = 0) then
					insert into disused_folder_locations(message_id,  folder_location) values (msg_id, folder_path);
				end if;
			end if;

		end if;
		
	end loop;

	if (messageTypeIsAnnotation = true) then
		delete from Messages where message_id = any(msg_ids);
	else
		delete from GeneralMessages where message_id = any(msg_ids);
	end if;

	return query select message_id,  folder_location from disused_folder_locations;

end;

$$ language plpgsql;");

            // generate_folder_name returns a name that no folder under parent_id uses yet. It
            // tries the plain name first, then appends " (2)", " (3)" and so on, always building
            // from the original name rather than the last attempt. Example: if "Docs" and "Docs
            // (2)" exist under the parent, the loop tries "Docs (2)", finds it taken, and returns
            // "Docs (3)". Only siblings with the same parent_folder_id are checked, so the same
            // name may exist elsewhere in the tree.
            m_DBConnector.ExecuteNonQuery(@"create or replace function generate_folder_name(folder_name text, parent_id integer) 
returns text as $$

declare
	new_name text;
	name_version integer;
	name_count integer;

begin
        new_name = folder_name;
	name_version = 1;

	select into name_count count(folder_id) from folders where name = new_name and parent_folder_id=parent_id; 
        
        while (name_count > 0)
	loop
		name_version = name_version + 1;
		new_name = folder_name;

		new_name = concat(new_name,' (');
		new_name = concat(new_name, name_version::text);
		new_name = concat(new_name,')');

		select into name_count count(folder_id) from folders where name = new_name and parent_folder_id=parent_id; 

	end loop;

	return new_name;
end;

$$ language plpgsql;");

            // Removes the old one-argument overload of get_branch so that it no longer exists
            // alongside the three-argument form created next.
            m_DBConnector.ExecuteNonQuery(@"DROP FUNCTION if exists get_branch(int);");

            // Drops the two- and three-argument forms before creating get_branch, because create
            // or replace cannot change the returned columns of an existing function. get_branch
            // gathers every folder below branch_id, but not branch_id itself, into the temp table
            // results. In the recursive CTE, path holds the ids visited so far and cycle becomes
            // true when a folder comes back, and a row with cycle set is not expanded further. The
            // output is the union of three sets: those folders as type 0, workspaces whose
            // workspaceparents row points at one of those folders as type 1, and workspaces placed
            // directly under branch_id. A null statuses means no status filter, and a null
            // updated_since means no time filter. Rows are sorted by type, then by parent (nulls
            // first), then by name, then by newest creation date.
            m_DBConnector.ExecuteNonQuery(@"DROP FUNCTION if exists get_branch(int,text);DROP FUNCTION if exists get_branch(int,text,timestamp with time zone);
create or replace function get_branch(branch_id int,statuses text,updated_since timestamp with time zone) 
returns table (
    node_id int,node_name character varying(100),node_creation_date timestamp without time zone,
	node_type int,node_parent_id int,node_creator int,is_shared_folder bool,
	last_updated_at timestamp with time zone
   ) as $$

declare
	ids INT[];

begin
ids = string_to_array(statuses, ',');
	drop table if exists results;
	CREATE TEMP TABLE results AS 
	WITH RECURSIVE dir(folder_id,name,creation_date,parent_folder_id,user_id,isShared,last_updated_at,depth,path,cycle) AS(
	  SELECT
	  f.folder_id, 
	  f.name,
	  f.creation_date,
	  f.parent_folder_id,
      f.user_id,
      f.isShared,
	  f.last_updated_at,
	  1,  
	  ARRAY[f.folder_id],
	  false
	  FROM folders f WHERE f.parent_folder_id = branch_id
	  UNION ALL

	  SELECT 
	  f.folder_id,
	  f.name,   
	  f.creation_date,
	  f.parent_folder_id,
      f.user_id,
      f.isShared,
	  f.last_updated_at,
	  dir.depth + 1,
	  path || f.folder_id,
	  f.folder_id = ANY(path)
	  FROM dir
	  INNER JOIN folders f
	  ON f.parent_folder_id = dir.folder_id  
	  AND not dir.cycle 
	)
	--Run Func
	select * from dir;

	return query select id,name,creation_date,type,parent_id,creator,isShared,a.last_updated_at from
	(
	select results.folder_id as id,results.name,results.creation_date,0 as type,
	results.parent_folder_id as parent_id,results.user_id as creator,isShared,results.last_updated_at from results
    where (updated_since is null or results.last_updated_at > updated_since)
	) as a
	union
	select id,name,creation_date,type,parent_id,creator,false,b.last_updated_at from
	(
	select workspaces.workspace_id as id,workspaces.name,workspaces.creation_date,1 as type,
	workspaceparents.parent_folder_id as parent_id,creator,workspaces.last_updated_at from workspaces
	inner join workspaceparents
	on workspaceparents.workspace_id=workspaces.workspace_id 
	inner join results
	on results.folder_id=workspaceparents.parent_folder_id
	where (statuses is null or workspaces.status in (select unnest(ids)))
	and (updated_since is null or workspaces.last_updated_at > updated_since)
	) as b
	union
	select id,name,creation_date,type,parent_id,creator,false,c.last_updated_at from
	(
	select workspaces.workspace_id as id,workspaces.name,workspaces.creation_date,1 as type,
	workspaceparents.parent_folder_id as parent_id,creator,workspaces.last_updated_at from workspaces
	inner join workspaceparents
	on workspaceparents.workspace_id=workspaces.workspace_id 
	where workspaceparents.parent_folder_id=branch_id 
    and (statuses is null or workspaces.status in (select unnest(ids))) 
	and (updated_since is null or workspaces.last_updated_at > updated_since)
	) as c
	order by type,parent_id nulls first,name,creation_date DESC;

end;

$$ language plpgsql;");

            // get_children_from_folder returns only the ids of all folders nested at any depth
            // under folder_node_id, not that folder itself. It uses the same path and cycle guard
            // as get_branch. It rebuilds the shared results temp table, so any earlier contents of
            // that table are gone after a call.
            m_DBConnector.ExecuteNonQuery(@"DROP FUNCTION if exists get_children_from_folder(int);create or replace function get_children_from_folder(folder_node_id int) 
returns table (
    node_id int
   ) as $$

begin
	drop table if exists results;
	CREATE TEMP TABLE results AS 
	WITH RECURSIVE dir(folder_id,depth,path,cycle) AS(
	  SELECT
	  f.folder_id, 
	  1,  
	  ARRAY[f.folder_id],
	  false
	  FROM folders f WHERE f.parent_folder_id = folder_node_id
	  UNION ALL

	  SELECT 
	  f.folder_id,
	  dir.depth + 1,
	  path || f.folder_id,
	  f.folder_id = ANY(path)
	  FROM dir
	  INNER JOIN folders f
	  ON f.parent_folder_id = dir.folder_id  
	  AND not dir.cycle 
	)
	--Run Func
	select * from dir;

	return query select folder_id from results;

end;

$$ language plpgsql;");

            // get_branch_by_user walks the same folder tree as get_branch, but both the starting
            // level and each deeper level keep only folders whose user_id is userid. A folder
            // owned by someone else therefore stops the walk below it. It returns only workspaces
            // with status 1 and applies no updated_since filter. For workspaces placed directly
            // under branch_id, it also requires that the workspaceparents row belongs to userid.
            // Its output has no last_updated_at column, and it is sorted in the same order as
            // get_branch.
            m_DBConnector.ExecuteNonQuery(@"DROP FUNCTION if exists get_branch_by_user(int,int);create or replace function get_branch_by_user(branch_id int, userid int) 
returns table (
    node_id int,node_name character varying(100),node_creation_date timestamp without time zone,node_type int,node_parent_id int,node_creator int,is_shared_folder bool
   ) as $$

begin
	drop table if exists results;
	CREATE TEMP TABLE results AS 
	WITH RECURSIVE dir(folder_id,name,creation_date,parent_folder_id,user_id,isShared,depth,path,cycle) AS(
	  SELECT
	  f.folder_id, 
	  f.name,
	  f.creation_date,
	  f.parent_folder_id,
      f.user_id,
      f.isShared,
	  1,  
	  ARRAY[f.folder_id],
	  false
	  FROM folders f WHERE f.parent_folder_id = branch_id and f.user_id=userid
	  UNION ALL

	  SELECT 
	  f.folder_id,
	  f.name,   
	  f.creation_date,
	  f.parent_folder_id,
      f.user_id,
      f.isShared,
	  dir.depth + 1,
	  path || f.folder_id,
	  f.folder_id = ANY(path)
	  FROM dir
	  INNER JOIN folders f
	  ON f.parent_folder_id = dir.folder_id  
	  AND not dir.cycle 
	  WHERE f.user_id=userid
	)
	--Run Func
	select * from dir;

	return query select id,name,creation_date,type,parent_id,creator,isShared from
	(
	select results.folder_id as id,results.name,results.creation_date,0 as type,
	results.parent_folder_id as parent_id,results.user_id as creator,isShared from results
	) as a
	union
	select id,name,creation_date,type,parent_id,creator,false from
	(
	select workspaces.workspace_id as id,workspaces.name,workspaces.creation_date,1 as type,
	workspaceparents.parent_folder_id as parent_id,creator from workspaces
	inner join workspaceparents
	on workspaceparents.workspace_id=workspaces.workspace_id 
	inner join results
	on results.folder_id=workspaceparents.parent_folder_id
	where workspaces.status=1
	) as b
	union
	select id,name,creation_date,type,parent_id,creator,false from
	(
	select workspaces.workspace_id as id,workspaces.name,workspaces.creation_date,1 as type,
	workspaceparents.parent_folder_id as parent_id,creator from workspaces
	inner join workspaceparents
	on workspaceparents.workspace_id=workspaces.workspace_id 
	where workspaces.status=1 and workspaceparents.parent_folder_id=branch_id
	and workspaceparents.user_id=userid
	) as c
	order by type,parent_id nulls first,name,creation_date DESC;

end;

$$ language plpgsql;");

            // copy_folder raises an exception when a parent_id above -1 does not exist, and
            // returns no rows when the source folder is missing. It inserts the top copy under
            // parent_id with a unique name and then copies the workspaces of that folder. Each
            // descendant folder is inserted first with parent -1, and folder_ids records the old
            // id, new id and old parent of every copy. A second pass then points each copy at the
            // new id of its old parent. The top copy's old parent has no entry in folder_ids, so
            // it stays under parent_id. Example: copying folder 5, whose child is 6, gives 20 and
            // 21, and then 21 is moved under 20.
            m_DBConnector.ExecuteNonQuery(@"DROP FUNCTION if exists copy_folder(integer, integer);create or replace function copy_folder(folder_id_to_copy integer, parent_id integer) 
returns table (
    node_id int,node_name character varying(100),node_creation_date timestamp without time zone,node_type int,node_parent_id int,creator int, shared_folder bool
   ) as $$

declare
	new_folder_id integer;
	new_folder_id2 integer;
	new_folder_id3 integer;
	user_record RECORD;
	user_record2 RECORD;
	tt folders%rowtype;
	tt2 workspaces%rowtype;
	new_folder_ids_list text;
	folder_name text;
	num_folders integer;
    folder_owner integer;
    parent_folder_owner integer;

begin

    if (parent_id > -1) then

        select into folder_owner user_id from folders where folder_id=folder_id_to_copy;
        select into parent_folder_owner user_id from folders where folder_id=parent_id;

        /*if (folder_owner != parent_folder_owner) then
		    raise exception 'Cannot copy the folder to a destination folder belonging to a different user';
	    end if;*/

        select into num_folders count(folder_id) from folders where folder_id = parent_id;
	    if num_folders = 0 then	
		    raise exception 'Invalid parent folder id';
	    end if;
	end if;

	select into num_folders count(folder_id) from folders where folder_id = folder_id_to_copy;

	if num_folders = 0 then	
		return;
	end if;

	new_folder_ids_list = '(';
	
	drop table if exists results;
	CREATE TEMP TABLE results AS 
	WITH RECURSIVE dir(name,creation_date,folder_id,parent_folder_id,user_id,isShared,depth,path,cycle) AS(
	  SELECT    
	  f.name,
	  f.creation_date,
	  f.folder_id,
	  f.parent_folder_id,
	  f.user_id,
	  f.isShared,
	  1,  
	  ARRAY[f.folder_id],
	  false
	  FROM folders f WHERE f.parent_folder_id = folder_id_to_copy
	  UNION ALL

	  SELECT 
	  f.name,   
	  f.creation_date,
	  f.folder_id,
	  f.parent_folder_id,
	  f.user_id,
	  f.isShared,
	  dir.depth + 1,
	  path || f.folder_id,
	  f.folder_id = ANY(path)
	  FROM dir
	  INNER JOIN folders f
	  ON f.parent_folder_id = dir.folder_id  
	  AND not dir.cycle 
	)
	--Run Func
	select * from dir;

	drop table if exists folder_ids;
	create temp table folder_ids
	(
		old_folder_id integer,
		new_folder_id integer,
		original_parent_id integer
	);

	select into tt * from folders where folder_id = folder_id_to_copy; 

	folder_name:=generate_folder_name(tt.name,parent_id);
	
	insert into folders (name,creation_date,parent_folder_id,user_id,isShared) VALUES
	    (folder_name,tt.creation_date,parent_id,tt.user_id,tt.isShared) returning folder_id into new_folder_id;
	insert into folder_ids (old_folder_id,new_folder_id,original_parent_id) 
                values (folder_id_to_copy,new_folder_id,tt.parent_folder_id);
        new_folder_ids_list = concat(new_folder_ids_list, new_folder_id::text);

	for tt2 in select * from workspaces inner join workspaceparents
		on workspaceparents.workspace_id=workspaces.workspace_id
		where workspaceparents.parent_folder_id=folder_id_to_copy
	loop

		perform copy_workspace_into_folder(tt2.workspace_id,new_folder_id);

	end loop;

	for user_record in select folder_id,name,creation_date,parent_folder_id from results loop
		insert into folders (name, creation_date,parent_folder_id,user_id) VALUES
                    (user_record.name,user_record.creation_date,-1,tt.user_id) returning folder_id into new_folder_id2;
                insert into folder_ids (old_folder_id,new_folder_id,original_parent_id) 
                values (user_record.folder_id,new_folder_id2,user_record.parent_folder_id);
                new_folder_ids_list = concat(new_folder_ids_list, ',');
		new_folder_ids_list = concat(new_folder_ids_list, new_folder_id2::text);

		for tt2 in select * from workspaces inner join workspaceparents
			on workspaceparents.workspace_id=workspaces.workspace_id
			where workspaceparents.parent_folder_id=user_record.folder_id
		loop

			perform copy_workspace_into_folder(tt2.workspace_id,new_folder_id2);

		end loop;
	end loop;

	for user_record2 in select folder_ids.old_folder_id,folder_ids.new_folder_id,folder_ids.original_parent_id 
		from folder_ids 
	loop
		select into new_folder_id3 folder_ids.new_folder_id from folder_ids 
			where folder_ids.old_folder_id=user_record2.original_parent_id;

		if new_folder_id3 is not null then		
			update folders set parent_folder_id=new_folder_id3 where folder_id=user_record2.new_folder_id;
		end if;
	end loop;

	new_folder_ids_list = concat(new_folder_ids_list, ')');

	--RAISE EXCEPTION 'list %',new_folder_ids_list;


	return query execute ' 
	select id,name,creation_date,type,parent_id,user_id,isShared from
	(
	select folder_id as id,name,creation_date,0 as type,parent_folder_id as parent_id,user_id,folders.isShared from folders
	where user_id=' || tt.user_id || ' and folder_id in ' || new_folder_ids_list ||
	') as a
	union
	select id,name,creation_date,type,parent_id,user_id,false from
	(
	select workspaces.workspace_id as id,workspaces.name,workspaces.creation_date,1 as type,parent_folder_id as parent_id,user_id from workspaces
	inner join workspaceparents
	on workspaceparents.workspace_id=workspaces.workspace_id 
	where workspaceparents.user_id=' || tt.user_id || ' and workspaces.status=1 and workspaceparents.parent_folder_id in ' || new_folder_ids_list ||
	') as b
	order by type,parent_id nulls first,name,creation_date DESC';
end;

$$ language plpgsql;");

            // get_asset_packages lists the projects of workspace ws_id whose name matches
            // projectNameFilter, a LIKE pattern compared case-insensitively (for example
            // '%shot%'). Each project is joined to the requesting user's projectmembers row, if
            // there is one, and to the row of the workspace creator. A project for which the
            // creator has no projectmembers row drops out. full_count is count(*) over() of the
            // inner query, which gives the same total on every row. When the user already has a
            // row, that row's settings and thumbnail are returned. Otherwise the creator's row is
            // copied into projectmembers for userid (on conflict do nothing), and the creator's
            // settings and thumbnail are returned with userid as the member.
            m_DBConnector.ExecuteNonQuery(@"CREATE OR REPLACE FUNCTION get_asset_packages(
    IN userid integer,
    IN ws_id integer,
    IN projectNameFilter text)
RETURNS TABLE(member_id integer,login character varying,asset_settings text,
			  workspace_id integer,project_id integer,
			  name text,creation_date timestamp,thumbnail bytea,full_count integer,qc_result json,
			  asset_metadata text,
			  annotation_position_reference integer,
			  environmentprofile_preset_id integer
			 ) AS
$$	
declare
	tt record;
begin
	drop table if exists user_asset_packages;
	create temp table user_asset_packages
	(
		member_id integer,
		login character varying,
		asset_settings text,
		workspace_id integer,
		project_id integer,
		name text,
		creation_date timestamp,
		thumbnail bytea,
		full_count integer,
		qc_result json,
		creator_project_id integer,
		creator_id integer,
		original_asset_settings text,
		original_thumbnail bytea,
		asset_metadata text,
		annotation_position_reference integer,
		environmentprofile_preset_id integer
	);
	
	for tt in select a.member_id,a.login,a.asset_settings,a.workspace_id,a.project_id,
a.name,a.creation_date,a.thumbnail,a.full_count,a.qc_result,
a.creator_project_id,
a.creator_id,
projectmembers.asset_settings as original_asset_settings,
projectmembers.thumbnail as original_thumbnail,
a.asset_metadata as original_asset_metadata,
a.annotation_position_reference,
a.environmentprofile_preset_id
from projectmembers
inner join
(
select projectmembers.member_id,users.login,projectmembers.asset_settings,workspaces.workspace_id,projectmembers.project_id,
projects.name,projects.creation_date,projectmembers.thumbnail,count(*) over() as full_count,projects.qc_result,
projects.project_id as creator_project_id,
users.user_id as creator_id, projectmembers.asset_metadata,
projects.annotation_position_reference,
projects.environmentprofile_preset_id	
from workspaces
inner join projects
on workspaces.workspace_id = projects.workspace_id
left join projectmembers
on projectmembers.project_id=projects.project_id and projectmembers.member_id=userid
inner join users
on workspaces.creator=users.user_id
where workspaces.workspace_id=ws_id --and (projectmembers.member_id=94) 
and lower(projects.name) like lower(projectNameFilter)
) as a
on a.creator_project_id=projectmembers.project_id 
where projectmembers.member_id=a.creator_id loop
		
		if tt.member_id is not null then
			insert into user_asset_packages (member_id,login,asset_settings,
				  workspace_id,project_id,
				  name,creation_date,thumbnail,full_count,qc_result,
				  asset_metadata,annotation_position_reference,
				  environmentprofile_preset_id)
			values(tt.member_id,tt.login,tt.asset_settings,tt.workspace_id,tt.project_id,
				   tt.name,tt.creation_date,tt.thumbnail,tt.full_count,tt.qc_result,
				   tt.original_asset_metadata,
				   tt.annotation_position_reference,
				   tt.environmentprofile_preset_id
				  );
		else
			insert into projectmembers (project_id,member_id,asset_settings,harvested_state,new_download,asset_metadata,thumbnail,project_asset_metadata,project_settings,view_message_history,date_added,start_date,end_date,user_rights,full_asset_metadata)
			select projectmembers.project_id,
			userid,
			projectmembers.asset_settings,
			projectmembers.harvested_state,
			projectmembers.new_download,
			projectmembers.asset_metadata,
			projectmembers.thumbnail,
			projectmembers.project_asset_metadata,
			projectmembers.project_settings,
			projectmembers.view_message_history,
			projectmembers.date_added,
			projectmembers.start_date,
			projectmembers.end_date,
			projectmembers.user_rights,
			projectmembers.full_asset_metadata
			from projectmembers
			where projectmembers.member_id=tt.creator_id and projectmembers.project_id=tt.creator_project_id
            on conflict do nothing;
		
			insert into user_asset_packages (member_id,login,asset_settings,
				  workspace_id,project_id,
				  name,creation_date,thumbnail,full_count,qc_result,
				  asset_metadata,annotation_position_reference,
				  environmentprofile_preset_id)
			values(userid,tt.login,tt.original_asset_settings,tt.workspace_id,tt.creator_project_id,
				   tt.name,tt.creation_date,tt.original_thumbnail,tt.full_count,tt.qc_result,
				   tt.original_asset_metadata,
				   tt.annotation_position_reference,
				   tt.environmentprofile_preset_id);			
		end if;
		
	end loop;
	
	return query select user_asset_packages.member_id,
						user_asset_packages.login,
						user_asset_packages.asset_settings,
			  			user_asset_packages.workspace_id,
						user_asset_packages.project_id,
			  			user_asset_packages.name,
						user_asset_packages.creation_date,
						user_asset_packages.thumbnail,
						user_asset_packages.full_count,
						user_asset_packages.qc_result,
						user_asset_packages.asset_metadata,
						user_asset_packages.annotation_position_reference,
				   		user_asset_packages.environmentprofile_preset_id
						from user_asset_packages; 

end;

$$ language plpgsql;");

            // contain_names returns true when search_names is null, so a missing filter matches
            // everything. With search_operator 0 every pattern must match, through ILIKE ALL; any
            // other value needs only one pattern to match, through ILIKE ANY. Both compare
            // case-insensitively with LIKE wildcards. Example: target 'Shot_01' with patterns
            // '%shot%' and '%02' gives false for operator 0 and true for operator 1.
            m_DBConnector.ExecuteNonQuery(@"CREATE OR REPLACE FUNCTION contain_names(target_name text, search_names text[], search_operator integer)
RETURNS boolean AS $$
BEGIN
    IF search_names IS NULL THEN
        RETURN TRUE;
    ELSE
        IF search_operator = 0 THEN
            RETURN target_name ILIKE ALL(search_names);
        ELSE
            RETURN target_name ILIKE ANY(search_names);
        END IF;
    END IF;
END;
$$ LANGUAGE plpgsql;");

            // has_asset_packages_containing_names returns true if the user has at least one
            // projectmembers row in the workspace whose project name passes contain_names. The
            // parameters are first copied into u_id and ws_id because the query also reads columns
            // named workspace_id, and a bare reference to the parameter of that name would be
            // ambiguous in PL/pgSQL.
            m_DBConnector.ExecuteNonQuery(@"CREATE OR REPLACE FUNCTION has_asset_packages_containing_names(user_id integer, workspace_id integer, search_names text[], search_operator integer)
RETURNS boolean AS $$
DECLARE
    has_asset_packages boolean;
	u_id integer;
	ws_id integer;
BEGIN
	u_id = user_id;
	ws_id = workspace_id;
	
	select into has_asset_packages exists
	(
		select * from
		(
		select projects.name from projectmembers 
		inner join projects
		on projectmembers.project_id = projects.project_id
		where projects.workspace_id=ws_id and projectmembers.member_id=u_id
		) as a
		where contain_names(a.name, search_names, search_operator)
	);
    return has_asset_packages;
END;
$$ LANGUAGE plpgsql;");

            // get_matched_projects_by_name collects the ids of the workspace's projects that pass
            // contain_names into one array, ordered by name ascending and then by id descending
            // when names tie. When no project matches, array_agg returns null rather than an empty
            // array, so callers get null.
            m_DBConnector.ExecuteNonQuery(@"CREATE OR REPLACE FUNCTION get_matched_projects_by_name(ws_id integer, search_names text[], search_operator integer)
RETURNS INT[] AS $$
DECLARE
    p_ids INT[];
BEGIN
    SELECT array_agg(project_id ORDER BY projects.name ASC, projects.project_id DESC) FROM projects 
    WHERE projects.workspace_id = ws_id
    AND contain_names(projects.name, search_names, search_operator)
    INTO p_ids;
    RETURN p_ids;
END;
$$ LANGUAGE plpgsql;
");

            // reparent_projects moves every project in the comma-separated list into parent_ws_id.
            // Then, for each member of that workspace, it copies the projectmembers rows of the
            // user_id member into any project of the workspace where the member has no row yet.
            // The not exists check is done per member, so a member who already has a row keeps it
            // unchanged. The copied rows take their rights and settings from user_id's rows, not
            // from the member's workspace membership.
            m_DBConnector.ExecuteNonQuery(@"create or replace function reparent_projects(user_id integer, project_ids text, parent_ws_id integer) returns void as $$
declare
	tt workspacemembers%rowtype;

begin

	update projects set workspace_id=parent_ws_id where project_id = any(string_to_array(project_ids, ',')::int[]);

	for tt in select * from workspacemembers where workspace_id = parent_ws_id loop

		insert into projectmembers (project_id,member_id,asset_settings,harvested_state,new_download,asset_metadata,thumbnail,project_asset_metadata,project_settings,view_message_history,date_added,start_date,end_date,user_rights,full_asset_metadata)
		select projectmembers.project_id,tt.member_id,asset_settings,harvested_state,new_download,asset_metadata,thumbnail,project_asset_metadata,project_settings,view_message_history,date_added,start_date,end_date,user_rights,full_asset_metadata from projectmembers
		inner join
		(
		select project_id from projects
		where not exists (select 1 from projectmembers where projectmembers.project_id=projects.project_id and projectmembers.member_id=tt.member_id limit 1)
		and projects.workspace_id=parent_ws_id
		) as a
		on a. project_id=projectmembers.project_id
		where projectmembers.member_id=user_id;

	end loop;
end;

$$ language plpgsql;");

            // reparent_folders returns no rows when target_folder_id is not -1 and no folder with
            // that id exists; -1 means the top level. Each listed folder gets a name made unique
            // among the target's children before it is moved. generate_folder_name runs before the
            // update, so a folder that already sits under the target counts as a sibling of itself
            // and is renamed, for example "A" to "A (2)". The update passes through the
            // UpdateFolderParent trigger, so a move that would create a cycle raises an exception.
            // The result is the target's branch from get_branch with statuses applied and no time
            // filter.
            m_DBConnector.ExecuteNonQuery(@"create or replace function reparent_folders(folder_ids text, target_folder_id integer, statuses text) 
returns table(node_id int,node_name character varying(100),node_creation_date timestamp without time zone,node_type int,node_parent_id int) as $$

declare
	num_folders integer;
	user_record RECORD;
	new_folder_name text;
	
begin

    if (target_folder_id != -1) then
	    select into num_folders count(folders.folder_id) from folders where folders.folder_id = target_folder_id;

	    if num_folders = 0 then	
		    return;
	    end if;
    end if;

	for user_record in select folder_id,name,creation_date,parent_folder_id from folders where folder_id = any(string_to_array(folder_ids, ',')::int[])
	loop
		new_folder_name:=generate_folder_name(user_record.name,target_folder_id);

		update folders set name=new_folder_name, parent_folder_id=target_folder_id where folders.folder_id=user_record.folder_id;
	end loop;
	
	return query select get_branch.node_id,get_branch.node_name,get_branch.node_creation_date,
	get_branch.node_type,get_branch.node_parent_id from get_branch(target_folder_id, statuses, null);
end;

$$ language plpgsql;");

            // get_all_folders collects ids in the temp table user_folders in two passes. The first
            // pass takes shared top-level folders (parent -1) that the user owns, that are linked
            // to groupID, or that match the other FolderGroupRelationship test, together with all
            // their descendants from get_children_from_folder. The second pass takes the user's
            // own unshared top-level folders and their descendants. Ids are returned in insertion
            // order, without sorting.
            m_DBConnector.ExecuteNonQuery(@"create or replace function get_all_folders(userID integer, groupID integer) 
returns table(id int) as $$

declare
	tt folders%rowtype;
	tt2 record;
	
begin

	drop table if exists user_folders;
	create temp table user_folders
	(
		id integer
	);

	for tt in select distinct(a.folder_id) as id from
	(
select folders.folder_id from folders 
left join FolderGroupRelationship
	on FolderGroupRelationship.folder_id=folders.folder_id
where folders.isShared=true and folders.parent_folder_id=-1 and
(folders.user_id=userID or FolderGroupRelationship.group_id=groupID or 
(FolderGroupRelationship.group_id is null and (folders.folder_id=FolderGroupRelationship.folder_id)))
) as a
inner join folders on folders.folder_id=a.folder_id loop

		insert into user_folders (id)
		values(tt.folder_id);

		insert into user_folders (id)
		select node_id from get_children_from_folder(tt.folder_id);
        
	end loop;

	for tt in select folder_id as id from folders
		where user_id=userID and isShared=false and folders.parent_folder_id=-1 loop

		insert into user_folders (id)
		values(tt.folder_id);

		insert into user_folders (id)
		select node_id as id from get_children_from_folder(tt.folder_id);
        
	end loop;
	
	return query select user_folders.id from user_folders; 
end;

$$ language plpgsql;");

            // Drops the existing get_folders_and_workspaces signature before it is recreated,
            // because create or replace cannot change the returned columns of an existing
            // function.
            m_DBConnector.ExecuteNonQuery(@"DROP FUNCTION if exists get_folders_and_workspaces(integer, integer, text);");

            // get_folders_and_workspaces builds the user's top-level view in the temp table
            // user_folders_and_workspaces. First come shared top-level folders visible through
            // ownership, a link to groupid, or a group link with a null group_id; each is added
            // with shared_folder true, followed by its get_branch contents. Next come the user's
            // own unshared top-level folders and their branches. Last come workspaces the user
            // placed at -1 with a status in statuses. The status filter turns the comma list into
            // an int array through string_to_array.
            m_DBConnector.ExecuteNonQuery(@"CREATE OR REPLACE FUNCTION get_folders_and_workspaces(
    IN userid integer,
    IN groupid integer,
    IN statuses text)
  RETURNS TABLE(id integer, name character varying, creation_date timestamp without time zone, type integer, parent_id integer, creator integer, shared_folder boolean) AS
$$

declare
	tt folders%rowtype;
	tt2 record;
	ids INT[];

begin

    ids = string_to_array(statuses, ',');

	drop table if exists user_folders_and_workspaces;
	create temp table user_folders_and_workspaces
	(
		id integer,
        name character varying, 
        creation_date timestamp not null, 
        type integer,
        parent_id integer default null, 
        creator int not null,
        shared_folder boolean default false
	);

for tt in select distinct(a.folder_id) as id,folders.name,folders.creation_date,
		parent_folder_id as parent_id,folders.user_id from
	(
select folders.folder_id from folders 
left join FolderGroupRelationship
	on FolderGroupRelationship.folder_id=folders.folder_id
where folders.isShared=true and folders.parent_folder_id=-1 and
(folders.user_id=userID or FolderGroupRelationship.group_id=groupID or 
FolderGroupRelationship.group_id is null)
) as a
inner join folders on folders.folder_id=a.folder_id loop

		insert into user_folders_and_workspaces (id,name,creation_date,type,parent_id,creator,shared_folder)
		values(tt.folder_id,tt.name,tt.creation_date,0,tt.parent_folder_id,tt.user_id,true);

		insert into user_folders_and_workspaces (id,name,creation_date,type,parent_id,creator,shared_folder)
		select node_id as id,node_name as name,node_creation_date as creation_date,node_type as type,node_parent_id as parent_id,node_creator,is_shared_folder
			from get_branch(tt.folder_id,statuses,null);
        
	end loop;

	for tt in select folder_id as id,folders.name,folders.creation_date,
		parent_folder_id as parent_id,folders.user_id as creator from folders
		where user_id=userID and isShared=false and folders.parent_folder_id=-1 loop

		insert into user_folders_and_workspaces (id,name,creation_date,type,parent_id,creator)
		values(tt.folder_id,tt.name,tt.creation_date,0,tt.parent_folder_id,tt.user_id);

		insert into user_folders_and_workspaces (id,name,creation_date,type,parent_id,creator)
		select node_id as id,node_name as name,node_creation_date as creation_date,node_type as type,node_parent_id as parent_id,node_creator
			from get_branch(tt.folder_id,statuses,null);
        
	end loop;

	for tt2 in select workspaces.workspace_id as id,workspaces.name,workspaces.creation_date,
		parent_folder_id as parent_id,workspaces.creator from workspaces
		inner join workspaceparents
		on workspaceparents.workspace_id=workspaces.workspace_id 
		where workspaceparents.user_id=userID and workspaces.status in (select(unnest(ids))) and workspaceparents.parent_folder_id=-1 loop

		insert into user_folders_and_workspaces (id,name,creation_date,type,parent_id,creator)
		values(tt2.id,tt2.name,tt2.creation_date,1,tt2.parent_id,tt2.creator);
        
	end loop;
	
	return query select user_folders_and_workspaces.id,user_folders_and_workspaces.name,
		user_folders_and_workspaces.creation_date,user_folders_and_workspaces.type,user_folders_and_workspaces.parent_id,
		user_folders_and_workspaces.creator,user_folders_and_workspaces.shared_folder from user_folders_and_workspaces
		; 
end;

$$ language plpgsql;");

            // get_folders_and_workspaces_based_on_group_ids works like get_folders_and_workspaces
            // but takes several group ids and an optional updated_since. A unique index on (id,
            // type) makes every insert marked on conflict do nothing skip rows already present, so
            // the first pass that adds a workspace decides its parent_id. The passes run in this
            // order: shared top-level folders with their branches, workspaces linked to the
            // groups, the user's own unshared folders from get_branch(-1), and the user's
            // top-level workspaces. A group-linked workspace that has no workspaceparents row for
            // the user is given parent -1.
            m_DBConnector.ExecuteNonQuery(@"CREATE OR REPLACE FUNCTION get_folders_and_workspaces_based_on_group_ids(
    IN userid integer,
    IN group_ids int[],
    IN statuses text, updated_since timestamp with time zone)
  RETURNS TABLE(id integer, name character varying, creation_date timestamp without time zone, type integer, parent_id integer, creator integer, shared_folder boolean) AS
$$

declare
	tt folders%rowtype;
	tt2 record;
	ids INT[];

begin

    ids = string_to_array(statuses, ',');

	drop table if exists user_folders_and_workspaces;
	create temp table user_folders_and_workspaces
	(
		id integer,
        name character varying, 
        creation_date timestamp not null, 
        type integer,
        parent_id integer default null, 
        creator int not null,
        shared_folder boolean default false
	);
	
	CREATE UNIQUE INDEX unique__idx ON user_folders_and_workspaces (id, type);

	for tt in select distinct(a.folder_id) as id,folders.name,folders.creation_date,
			parent_folder_id as parent_id,folders.user_id from
		(
	select folders.folder_id from folders 
	left join FolderGroupRelationship
		on FolderGroupRelationship.folder_id=folders.folder_id
	where folders.isShared=true and folders.parent_folder_id=-1 and
	(folders.user_id=userID or FolderGroupRelationship.group_id in (select(unnest(group_ids))) or 
	FolderGroupRelationship.group_id is null) and (updated_since is null or folders.last_updated_at > updated_since)
	) as a
	inner join folders on folders.folder_id=a.folder_id loop

		insert into user_folders_and_workspaces (id,name,creation_date,type,parent_id,creator,shared_folder)
		values(tt.folder_id,tt.name,tt.creation_date,0,tt.parent_folder_id,tt.user_id,true);

		insert into user_folders_and_workspaces (id,name,creation_date,type,parent_id,creator,shared_folder)
		select node_id as id,node_name as name,node_creation_date as creation_date,node_type as type,node_parent_id as parent_id,node_creator,is_shared_folder
			from get_branch(tt.folder_id,statuses,updated_since);
        
	end loop;

    if (updated_since is null) then

        for tt2 in select workspaces.workspace_id, workspaces.name,
            workspaces.creation_date,
            case
	            when workspaceparents.parent_folder_id is null then -1
            else workspaceparents.parent_folder_id
            end as parent_id,
            workspaces.creator
            from workspacemembergroups 
            inner join workspaces
            on workspacemembergroups.workspace_id=workspaces.workspace_id
            left join workspaceparents
            on workspaceparents.workspace_id=workspaces.workspace_id and workspaceparents.user_id=userid
            where workspacemembergroups.group_id in (select(unnest(group_ids)))
            loop

		    insert into user_folders_and_workspaces (id,name,creation_date,type,parent_id,creator,shared_folder)
		    select tt2.workspace_id,tt2.name,tt2.creation_date,1,tt2.parent_id,tt2.creator,false
		    on conflict do nothing;

        end loop;

    else

        for tt2 in select workspaces.workspace_id, workspaces.name,
            workspaces.creation_date,
            case
	            when workspaceparents.parent_folder_id is null then -1
            else workspaceparents.parent_folder_id
            end as parent_id,
            workspaces.creator
            from workspacemembergroups 
            inner join workspaces
            on workspacemembergroups.workspace_id=workspaces.workspace_id
            left join workspaceparents
            on workspaceparents.workspace_id=workspaces.workspace_id and workspaceparents.user_id=userid
            where workspacemembergroups.group_id in (select(unnest(group_ids))) and
            workspaces.last_updated_at > updated_since
            loop

		    insert into user_folders_and_workspaces (id,name,creation_date,type,parent_id,creator,shared_folder)
		    select tt2.workspace_id,tt2.name,tt2.creation_date,1,tt2.parent_id,tt2.creator,false
		    on conflict do nothing;

    end loop;

    end if;

	insert into user_folders_and_workspaces (id,name,creation_date,type,parent_id,creator)
		select node_id as id,node_name as name,node_creation_date as creation_date,node_type as type,node_parent_id as parent_id,node_creator
			from get_branch(-1,statuses,updated_since)
            where node_creator = userID and is_shared_folder = false
            on conflict do nothing;

    if (updated_since is null) then

	    for tt2 in select workspaces.workspace_id as id,workspaces.name,workspaces.creation_date,
		    parent_folder_id as parent_id,workspaces.creator from workspaces
		    inner join workspaceparents
		    on workspaceparents.workspace_id=workspaces.workspace_id 
		    where workspaceparents.user_id=userID and workspaces.status in (select(unnest(ids))) and workspaceparents.parent_folder_id=-1 loop

		    insert into user_folders_and_workspaces (id,name,creation_date,type,parent_id,creator)
		    select tt2.id,tt2.name,tt2.creation_date,1,tt2.parent_id,tt2.creator
		    on conflict do nothing;
        end loop;

    else

	    for tt2 in select workspaces.workspace_id as id,workspaces.name,workspaces.creation_date,
		    parent_folder_id as parent_id,workspaces.creator from workspaces
		    inner join workspaceparents
		    on workspaceparents.workspace_id=workspaces.workspace_id 
		    where workspaceparents.user_id=userID and workspaces.status in (select(unnest(ids))) and workspaceparents.parent_folder_id=-1 
            and workspaces.last_updated_at > updated_since
            loop

		    insert into user_folders_and_workspaces (id,name,creation_date,type,parent_id,creator)
		    select tt2.id,tt2.name,tt2.creation_date,1,tt2.parent_id,tt2.creator
		    on conflict do nothing;
        
	    end loop;

    end if;
	
	return query select user_folders_and_workspaces.id,user_folders_and_workspaces.name,
		user_folders_and_workspaces.creation_date,user_folders_and_workspaces.type,user_folders_and_workspaces.parent_id,
		user_folders_and_workspaces.creator,user_folders_and_workspaces.shared_folder from user_folders_and_workspaces
		; 
end;

$$ language plpgsql;");

            // Drops check_cyclic_dependency before it is recreated, so that a change in its
            // definition can be applied.
            m_DBConnector.ExecuteNonQuery(@"DROP FUNCTION if exists check_cyclic_dependency(integer, integer)");

            // check_cyclic_dependency reports whether giving m_folder_id the parent
            // m_parent_folder_id would create a loop. It does this without changing any data: in a
            // virtual copy of folders it replaces that one folder's parent, then walks downward
            // from m_parent_folder_id and looks for a row whose cycle flag is set. Example: A(1)
            // is the parent of B(2), and we test moving A under B. The walk starts at the children
            // of 2 and finds A (path [1]), then B (path [1,2]), then A again; 1 is already in the
            // path, so the function returns true.
            m_DBConnector.ExecuteNonQuery(@"create or replace function check_cyclic_dependency(m_folder_id integer, m_parent_folder_id integer) 
returns boolean as $$

declare 
    count integer;
    
begin
    drop table if exists results;

    CREATE TEMP TABLE results AS 
    WITH RECURSIVE dir(name,creation_date,folder_id,parent_folder_id,depth,path,cycle) AS(
	      SELECT    
	      f.name,
	      f.creation_date,
	      f.folder_id,
	      f.parent_folder_id,
	      1,  
	      ARRAY[f.folder_id],
	      false
	      FROM 
          (
              SELECT name, creation_date, folder_id, parent_folder_id FROM folders WHERE folder_id != m_folder_id
	          UNION 
	          SELECT name, creation_date, folder_id, m_parent_folder_id FROM folders WHERE folder_id = m_folder_id
          ) f
          WHERE f.parent_folder_id = m_parent_folder_id
	      UNION ALL

	      SELECT 
	      f.name,   
	      f.creation_date,
	      f.folder_id,
	      f.parent_folder_id,
	      dir.depth + 1,
	      path || f.folder_id,
	      f.folder_id = ANY(path)
	      FROM dir
	      INNER JOIN 
          (
              SELECT name, creation_date, folder_id, parent_folder_id FROM folders WHERE folder_id != m_folder_id
	          UNION 
	          SELECT name, creation_date, folder_id, m_parent_folder_id FROM folders WHERE folder_id = m_folder_id
          ) f
	      ON f.parent_folder_id = dir.folder_id  
	      AND not dir.cycle 
	    )
	select * from dir;

	select into count count(cycle) from results where cycle is true;
	
	return count > 0;

end;

$$ language plpgsql;");

            // DeleteFolderChildren runs after a folder row is deleted. It deletes every descendant
            // folder and every workspace in the branch. get_branch is called with null filters, so
            // workspaces of any status and any user's placement are included. Each nested folder
            // delete fires the trigger again. Each workspace delete fires DeleteWorkspaceTrigger,
            // which also deletes the workspace's projects. PostgreSQL ignores the return value of
            // an AFTER row trigger.
            m_DBConnector.ExecuteNonQuery(@"create or replace function DeleteFolderChildren() returns trigger as $$


declare
	user_record RECORD;

begin

	for user_record in select node_id,node_type
		from get_branch(old.folder_id,null,null) loop

		if (user_record.node_type = 0) then
			delete from folders where folder_id=user_record.node_id;
		elseif (user_record.node_type = 1) then
			delete from workspaces where workspace_id=user_record.node_id;
		end if;
		
	end loop;

    return new;

end;

$$ language plpgsql;");

            // create trigger fails when a trigger with the same name already exists on the table,
            // so it is dropped first to keep this method safe to run again.
            m_DBConnector.ExecuteNonQuery(@"drop trigger if exists DeleteFolderTrigger on folders");

            // Fires once for each deleted folder row, after the row is gone, so the branch walk in
            // DeleteFolderChildren starts from the id of the removed folder.
            m_DBConnector.ExecuteNonQuery(@"create trigger DeleteFolderTrigger after delete on folders
	for each row execute procedure DeleteFolderChildren();");

            // CanReparentFolder rejects a new parent other than -1 that does not exist, and a move
            // that check_cyclic_dependency reports as a loop. Both cases raise an exception, which
            // aborts the whole statement along with any work the caller's transaction has done.
            // Returning new lets the update go ahead unchanged.
            m_DBConnector.ExecuteNonQuery(@"create or replace function CanReparentFolder() returns trigger as $$

begin

    if (new.parent_folder_id != -1 and (select count(*) from folders where folder_id = new.parent_folder_id) = 0) then

	raise exception 'Invalid parent folder id';

    end if;

    if (check_cyclic_dependency(new.folder_id,new.parent_folder_id)) then
		
	raise exception 'cannot change parent folder id as this leads to cyclic dependency';
		
    end if;

    return new;

end;

$$ language plpgsql;");

            // The existing trigger is dropped so that the create trigger below does not fail on a
            // second run.
            m_DBConnector.ExecuteNonQuery(@"drop trigger if exists UpdateFolderParent on folders");

            // An "update of parent_folder_id" trigger fires whenever that column is named in the
            // SET list, even if the value stays the same. The moves made by copy_folder and
            // reparent_folders therefore all pass these checks.
            m_DBConnector.ExecuteNonQuery(@"create trigger UpdateFolderParent before update of parent_folder_id on folders
            for each row execute procedure CanReparentFolder();");

            // Removes both the old reparent_workspaces_ name and the current reparent_workspaces
            // signature, so the function can be created again with its present returned columns.
            m_DBConnector.ExecuteNonQuery(@"DROP FUNCTION if exists reparent_workspaces_(text, integer);DROP FUNCTION if exists reparent_workspaces(text, integer,integer);");

            // reparent_workspaces returns nothing when target_folder_id is neither -1 nor an
            // existing folder. Otherwise it moves the listed workspaces to the target folder, but
            // only in the calling user's workspaceparents rows, so other users keep their own
            // placement. The parameter is written as reparent_workspaces.user_id to tell it apart
            // from the workspaceparents.user_id column. The result is the user's view of the
            // target from get_branch_by_user.
            m_DBConnector.ExecuteNonQuery(@"create or replace function reparent_workspaces(workspace_ids text,target_folder_id integer,user_id integer) 
returns table(node_id int,node_name character varying(100),node_creation_date timestamp without time zone,node_type int,node_parent_id int) as $$

declare
	num_folders integer;
	
begin

    if (target_folder_id != -1) then
	    select into num_folders count(folders.folder_id) from folders where folders.folder_id = target_folder_id;

	    if num_folders = 0 then	
		    return;
	    end if;
    end if;

	update workspaceparents set parent_folder_id=target_folder_id where workspace_id = any(string_to_array(workspace_ids, ',')::int[]) and workspaceparents.user_id=reparent_workspaces.user_id;
	
	return query select get_branch_by_user.node_id,get_branch_by_user.node_name,get_branch_by_user.node_creation_date,
	get_branch_by_user.node_type,get_branch_by_user.node_parent_id from get_branch_by_user(target_folder_id,user_id);
end;

$$ language plpgsql;");

            // reparent_workspaces_v2 does the same move as reparent_workspaces, with the same
            // check on the target folder, but it returns nothing. It therefore skips the
            // get_branch_by_user walk.
            m_DBConnector.ExecuteNonQuery(@"create or replace function reparent_workspaces_v2(workspace_ids text,target_folder_id integer,user_id integer) 
returns void as $$

declare
	num_folders integer;
	
begin

    if (target_folder_id != -1) then
	    select into num_folders count(folders.folder_id) from folders where folders.folder_id = target_folder_id;

	    if num_folders = 0 then	
		    return;
	    end if;
    end if;

	update workspaceparents set parent_folder_id=target_folder_id where workspace_id = any(string_to_array(workspace_ids, ',')::int[]) and workspaceparents.user_id=reparent_workspaces_v2.user_id;
	
end;

$$ language plpgsql;");

            // The integer overload of copy_workspace_into_folder returns null when ws_id does not
            // exist. The new name is unique among all workspaces, not only within the target
            // folder, for example "Review" becomes "Review (2)". The whole row is cloned with a
            // fresh id taken from the serial sequence. Every member is copied and placed at -1,
            // each project is copied through copy_project_into_workspace, and the group links are
            // copied too. Finally, only the creator's placement is moved to f_id, so if the
            // creator is not a member of the source workspace, no row is moved.
            m_DBConnector.ExecuteNonQuery(@"create or replace function copy_workspace_into_folder(ws_id integer, f_id integer) 
returns integer as $$

declare
	tt workspaces%rowtype;
	tt2 projects%rowtype;
	tt3 workspacemembers%rowtype;
	tt4 workspacemembergroups%rowtype;
	new_name text;
	new_ws_list text;
	num_ws integer;
	name_version integer;
	name_count integer;
	_record RECORD;

begin

		select into num_ws count(workspace_id) from workspaces where workspace_id = ws_id; 

		if num_ws = 0 then	
			return null;
		end if;
		
		select into tt * from workspaces where workspace_id = ws_id; 

		new_name = tt.name;

		name_version = 1;

		select into name_count count(workspace_id) from workspaces where name = new_name; 

		while (name_count > 0)
		loop
			name_version = name_version + 1;
		new_name = tt.name;
			new_name = concat(new_name,' (');
			new_name = concat(new_name, name_version::text);
			new_name = concat(new_name,')');

			select into name_count count(workspace_id) from workspaces where name = new_name;
		end loop;
		
		tt.workspace_id := nextval(pg_get_serial_sequence('workspaces', 'workspace_id')); 
		insert into workspaces values (tt.*); 
		
		update workspaces set name=new_name where workspace_id=tt.workspace_id;

		for tt3 in select * from workspacemembers where workspace_id = ws_id loop
			insert into workspacemembers (workspace_id,member_id,date_added,start_date,end_date,user_rights,view_message_history) 
			values (tt.workspace_id,tt3.member_id,tt3.date_added,tt3.start_date,tt3.end_date,tt3.user_rights,tt3.view_message_history); 

			insert into workspaceParents (workspace_id, parent_folder_id, user_id) values 
			(tt.workspace_id, -1, tt3.member_id);

		end loop;

		for tt2 in select * from projects
			where projects.workspace_id=ws_id loop

			perform copy_project_into_workspace(tt2.project_id, tt.workspace_id);
			
		end loop;

		for tt4 in select * from workspacemembergroups where workspace_id = ws_id loop
			insert into workspacemembergroups (workspace_id,group_id,start_date,end_date,date_added) 
			values (tt.workspace_id,tt4.group_id,tt4.start_date,tt4.end_date,tt4.date_added); 

		end loop;

		update workspaceParents set parent_folder_id=f_id where workspace_id=tt.workspace_id and user_id=tt.creator;
	
	    return tt.workspace_id; 

end;

$$ language plpgsql;");

            // Removes an older overload that took a varchar list, so it does not coexist with the
            // text-list overload created below.
            m_DBConnector.ExecuteNonQuery(@"DROP FUNCTION if exists copy_workspace_into_folder(character varying(100), integer)");

            // Drops the text-list overload before creating it again, because create or replace
            // cannot change the returned columns of an existing function.
            m_DBConnector.ExecuteNonQuery(@"DROP FUNCTION if exists copy_workspace_into_folder(text, integer)");

            // This overload splits the comma-separated ws_ids and copies each workspace through
            // the integer overload, collecting the new ids in the temp table workspace_ids. When a
            // source id does not exist, the integer overload returns null; that null is stored,
            // but it finds no match in the final inner join with workspaces, so it is left out of
            // the result.
            m_DBConnector.ExecuteNonQuery(@"create or replace function copy_workspace_into_folder(ws_ids text, f_id integer) 
returns table(ws_id int,ws_name text,ws_creation_date timestamp without time zone,ws_settings text,creator int) as $$

declare
	ids INT[];
	ws_id int;
    new_ws_id int;

begin
	drop table if exists workspace_ids;
	create temp table workspace_ids
	(
		workspace_id integer
	);
	
	ids = string_to_array(ws_ids, ',');

	foreach ws_id in array ids
	loop

        new_ws_id:=copy_workspace_into_folder(ws_id,f_id);
		insert into workspace_ids (workspace_id) values (new_ws_id);

	end loop;
	
	return query select workspaces.workspace_id,workspaces.name,workspaces.creation_date,workspaces.settings,workspaces.creator
	from workspace_ids inner join workspaces
	on workspaces.workspace_id=workspace_ids.workspace_id; 
end;

$$ language plpgsql;");

            // Drops the three-argument overload before it is recreated, so its returned columns
            // can change.
            m_DBConnector.ExecuteNonQuery(@"DROP FUNCTION if exists copy_workspace_into_folder(text, integer, integer)");

            // This three-argument overload copies in bulk, level by level. Each new row stores its
            // source id in a previous_* column, and the next level joins on that column to find
            // its new parent: workspaces, then members and placements, then projects, annotations,
            // shapes, messages and their receipts. Any row that already has a non-null previous_*
            // column is treated as a fresh copy, so those columns must be null when the function
            // starts; they are all cleared at the end. tempTable records the new workspaces before
            // that clearing. Other users keep their folder placement, while u_id gets f_id. The
            // copies are named "Copy of " followed by the source name.
            m_DBConnector.ExecuteNonQuery(@"create or replace function copy_workspace_into_folder(ws_ids text, f_id integer, u_id integer) 
returns table(ws_id int,ws_name text,ws_creation_date timestamp without time zone,ws_settings text) as $$

declare
	ids INT[];

begin

    ids = string_to_array(ws_ids, ',');

    insert into workspaces (name,creation_date,settings,metadata_template_id,creator,status,
    audio_routing,previous_workspace_id)
    select concat('Copy of ',name),creation_date,settings,metadata_template_id,creator,status,
    audio_routing,workspaces.workspace_id from workspaces
    where workspaces.workspace_id in (select(unnest(ids)));

    create temp table tempTable on commit drop as
    select workspaces.workspace_id,workspaces.name,workspaces.creation_date,workspaces.settings
    from workspaces where previous_workspace_id is not null; 

    insert into workspacemembers(workspace_id,member_id,date_added,start_date,end_date,user_rights,view_message_history,layout)
    select workspaces.workspace_id,member_id,date_added,start_date,end_date,user_rights,view_message_history,layout from workspacemembers
    inner join workspaces
    on workspaces.previous_workspace_id=workspacemembers.workspace_id;

    insert into workspaceparents (workspace_id,parent_folder_id,user_id)
    select workspaces.workspace_id,parent_folder_id,user_id from workspaceparents
    inner join workspaces
    on workspaces.previous_workspace_id=workspaceparents.workspace_id
    where user_id != u_id;

    insert into workspaceparents (workspace_id,parent_folder_id,user_id)
    select workspaces.workspace_id,f_id,user_id from workspaceparents
    inner join workspaces
    on workspaces.previous_workspace_id=workspaceparents.workspace_id
    where user_id = u_id;

    insert into projects (original_assets,name,status_id,creation_date,user_id,workspace_id,addedpredefinedannotations,
    timecoded_annotations,folder_location,description,asset_metadata,settings,added_description,previous_project_id)
    select original_assets,projects.name,status_id,projects.creation_date,user_id,workspaces.workspace_id,addedpredefinedannotations,
    timecoded_annotations,folder_location,description,asset_metadata,projects.settings,added_description,project_id from projects
    inner join workspaces
    on workspaces.previous_workspace_id=projects.workspace_id;

    insert into annotations (project_id,frame_number,username,colour,time_stamp,annotation_text,
    is_locked,annotation_time,ctc,timecode,priority,creator_id,previous_annotation_id)
    select projects.project_id,frame_number,username,colour,time_stamp,annotation_text,
    is_locked,annotation_time,ctc,timecode,priority,creator_id,annotation_id from annotations
    inner join projects
    on projects.previous_project_id=annotations.project_id;

    insert into annotationshapes (annotation_id,colour,shape,annotation_shape_text,line_type,line_thickness,
    font_name,font_size,xpos,ypos,width,length,original_height)
    select annotations.annotation_id,annotationshapes.colour,shape,annotation_shape_text,line_type,line_thickness,
    font_name,font_size,xpos,ypos,width,length,original_height from annotationshapes
    inner join annotations
    on annotations.previous_annotation_id=annotationshapes.annotation_id;

    insert into messages (status_id,annotation_id,message_text,sender_id,sent_time,harvested_state,
    attachment_downloaded_path,folder_location,attachment,attachment_type,filename,attachment_properties,
    attachment_thumbnail,message_source,previous_message_id)
    select status_id,annotations.annotation_id,message_text,sender_id,sent_time,harvested_state,
    attachment_downloaded_path,folder_location,attachment,attachment_type,filename,attachment_properties,
    attachment_thumbnail,message_source,message_id from messages
    inner join annotations
    on annotations.previous_annotation_id=messages.annotation_id;

    insert into receivedmessages (receiver_id,message_id,message_received,attachment_downloaded_path)
    select receiver_id,messages.message_id,message_received,receivedmessages.attachment_downloaded_path from receivedmessages
    inner join messages
    on messages.previous_message_id=receivedmessages.message_id;

    insert into generalmessages (status_id,message_text,sender_id,sent_time,project_id,
    attachment_downloaded_path,folder_location,attachment,attachment_type,filename,attachment_properties,
    attachment_thumbnail,message_source,previous_message_id)
    select generalmessages.status_id,message_text,sender_id,sent_time,projects.project_id,	
    attachment_downloaded_path,generalmessages.folder_location,attachment,attachment_type,filename,attachment_properties,
    attachment_thumbnail,message_source,message_id from generalmessages
    inner join projects
    on projects.previous_project_id=generalmessages.project_id;

    insert into generalreceivedmessages (receiver_id,message_id,message_received,attachment_downloaded_path)
    select receiver_id,generalmessages.message_id,message_received,generalreceivedmessages.attachment_downloaded_path 
    from generalreceivedmessages
    inner join generalmessages
    on generalmessages.previous_message_id=generalreceivedmessages.message_id;
		
    update workspaces set previous_workspace_id=null where previous_workspace_id is not null;
    update projects set previous_project_id=null where previous_project_id is not null;
    update annotations set previous_annotation_id=null where previous_annotation_id is not null;
    update messages set previous_message_id=null where previous_message_id is not null;
    update generalmessages set previous_message_id=null where previous_message_id is not null;
    
    return query select workspace_id,name,creation_date,settings
    from tempTable; 
    
end;

$$ language plpgsql;
");

            // DeleteWorkspaceMember removes the member's folder placement for that workspace
            // before the membership row goes away. Returning old lets the delete go ahead; in a
            // BEFORE row trigger, returning null would cancel it.
            m_DBConnector.ExecuteNonQuery(@"create or replace function DeleteWorkspaceMember() returns trigger as $$

declare
	
begin

	delete from workspaceparents where workspace_id=old.workspace_id and user_id=old.member_id;

	return old;
end;

$$ language plpgsql;");

            // The trigger is dropped first so that the create trigger below also works when this
            // method runs again.
            m_DBConnector.ExecuteNonQuery(@"drop trigger if exists DeleteWorkspaceMemberTrigger on WorkspaceMembers");

            // Fires for each deleted membership row. This also applies to the deletes in
            // add_user_to_workspace_based_on_group_ids, so their placement rows are removed as
            // well.
            m_DBConnector.ExecuteNonQuery(@"create trigger DeleteWorkspaceMemberTrigger before delete on WorkspaceMembers
	for each row execute procedure DeleteWorkspaceMember();");

            // DeleteWorkspace deletes all projects of the workspace before the workspace row
            // itself is deleted. Returning old lets the delete go ahead.
            m_DBConnector.ExecuteNonQuery(@"create or replace function DeleteWorkspace() returns trigger as $$
	
begin

	delete from projects where workspace_id=old.workspace_id;

	return old;
end;

$$ language plpgsql;");

            // The existing trigger is dropped so that the create trigger below does not fail on a
            // second run.
            m_DBConnector.ExecuteNonQuery(@"drop trigger if exists DeleteWorkspaceTrigger on Workspaces");

            // Fires for every deleted workspace row, including the ones deleted by
            // DeleteFolderChildren when a folder branch is removed.
            m_DBConnector.ExecuteNonQuery(@"create trigger DeleteWorkspaceTrigger before delete on Workspaces
	for each row execute procedure DeleteWorkspace();");

            // workspaces_accessible_to_user returns, ordered by id, the workspaces where u_id is a
            // direct member or that are linked to any of group_ids. The union removes duplicates.
            // When group_ids is null, the any() test yields null, so only direct membership
            // counts.
            m_DBConnector.ExecuteNonQuery(@"create or replace function workspaces_accessible_to_user(u_id int,group_ids int[]) 
returns table(ws_id int) as $$

begin

	return query
	select w.workspace_id from workspaces w
	where w.workspace_id in 
	(
		select wm.workspace_id from workspacemembers wm 
		where wm.member_id = u_id
		union 
		select wmg.workspace_id from workspacemembergroups wmg
		where wmg.group_id = any(group_ids)
	) order by w.workspace_id;
end;
$$ language plpgsql;");

            // insert_project creates a project stamped with the current UTC time. It adds the
            // creator as a project member, with the asset settings copied from assets and with
            // rights set to the AllPrivileges value that was fixed when this SQL text was built.
            // It returns the new id and its creation time.
            m_DBConnector.ExecuteNonQuery(@"create or replace function insert_project(assets text, name text, status_id int, user_id int) returns table (
    proj_id int
   ,ts timestamp) as $$

declare
	new_p_id int;
	
begin

	insert into projects (original_assets, status_id, name, creation_date, user_id) values (assets, status_id, name, now() at time zone 'utc', user_id) returning project_id into new_p_id;

	insert into ProjectMembers (project_id, member_id, asset_settings, user_rights) values (new_p_id, user_id, assets, " + AllPrivileges.ToString() + @");

	return query select project_id, creation_date from projects where project_id=new_p_id;
end;

$$ language plpgsql;");

            // Removes the old three-argument insert_workspace, so only newer signatures remain
            // beside the one created below.
            m_DBConnector.ExecuteNonQuery(@"DROP FUNCTION if exists insert_workspace(text, integer, integer)");

            // Removes the five-argument insert_workspace before the six-argument form with a
            // default settings parameter is created.
            m_DBConnector.ExecuteNonQuery(@"DROP FUNCTION if exists insert_workspace(text, integer, integer, integer, text)");

            // insert_workspace always creates the workspace row with a UTC creation time and u_id
            // as creator. When user_id is not 0, it also adds the user as a member with
            // user_privileges, places the workspace in folder_id for that user, and links one row
            // for each entry of group_ids. With user_id 0, only the bare workspace row exists. A
            // null or empty group_ids array unnests to no rows, so no groups are linked.
            m_DBConnector.ExecuteNonQuery(@"create or replace function insert_workspace(name text, user_privileges int, folder_id int, user_id int, group_ids int[], settings text default null) returns table (
    ws_id int
   ,ts timestamp) as $$

declare
	new_ws_id int;
    new_project_id int;
	u_id int;
	
begin
	
	u_id = user_id;
	
	insert into workspaces (name, creation_date,settings,creator) values (name, now() at time zone 'utc',settings,u_id) returning workspace_id into new_ws_id;

	if (user_id != 0) then
		insert into workspacemembers (workspace_id,member_id,user_rights) values (new_ws_id,u_id,user_privileges);

-- Set workspace parent for current user

		insert into workspaceParents (workspace_id, parent_folder_id, user_id) values (new_ws_id, folder_id, u_id);

-- Set workspace parent for users in same group

        /*insert into workspaceParents (workspace_id, parent_folder_id, user_id)
        select new_ws_id,-1,usergrouprelationship.user_id from
        (select usergrouprelationship.user_id,usergrouprelationship.group_id from usergrouprelationship
        where usergrouprelationship.user_id=u_id) gp
        inner join usergrouprelationship on
        usergrouprelationship.group_id=gp.group_id
        where usergrouprelationship.user_id != u_id;*/

-- Insert all groups that the user is a member of into workspacemembergroups

        insert into workspacemembergroups (workspace_id, group_id)
        select new_ws_id,unnest(group_ids) as group_id;
	end if;
	
	return query select workspace_id, creation_date from workspaces where workspace_id=new_ws_id;
end;

$$ language plpgsql;");

            // insert_workspace_with_status calls insert_workspace and keeps its single result row
            // in tempTable, which is dropped on commit. It then sets the status and creator on
            // that workspace and returns the stored id and timestamp.
            m_DBConnector.ExecuteNonQuery(@"create or replace function insert_workspace_with_status(name text, user_privileges int, folder_id int, user_id int, group_ids int[], ws_status int, settings text default null) returns table (
    ws_id int
   ,ts timestamp) as $$

	
begin
	create temp table tempTable on commit drop as
	select * from insert_workspace(name, user_privileges, folder_id, user_id, group_ids, settings); 

	update workspaces set status=ws_status,creator=user_id from tempTable where tempTable.ws_id=workspaces.workspace_id;

	return query select tempTable.ws_id, tempTable.ts from tempTable;
end;

$$ language plpgsql;");

            // insert_workspace_with_date parses created_date as month-day-year followed by 24-hour
            // time, separated as in the format string. It makes user_id a member with the
            // AllPrivileges rights fixed when this SQL was built and places the workspace in
            // folder_id. Unlike insert_workspace, it sets no creator and links no groups.
            m_DBConnector.ExecuteNonQuery(@"create or replace function insert_workspace_with_date(name text, folder_id int, user_id int, created_date text, settings text default null) returns table (
    ws_id int
   ,ts timestamp) as $$

declare
	new_ws_id int;
    new_project_id int;
	
begin

	insert into workspaces (name, creation_date,settings) values (name, to_timestamp(created_date,'MM-dd-yyyy HH24:MI:SS'),settings) returning workspace_id into new_ws_id;
    insert into workspacemembers (workspace_id,member_id,user_rights) values (new_ws_id,user_id," + AllPrivileges.ToString() + @");
	insert into workspaceParents (workspace_id, parent_folder_id, user_id) values (new_ws_id, folder_id, user_id);
	return query select workspace_id, creation_date from workspaces where workspace_id=new_ws_id;
end;

$$ language plpgsql;");

            // Removes the older create_workspace signature. Its OUT parameters are part of its
            // definition, and create or replace cannot change them.
            m_DBConnector.ExecuteNonQuery(@"DROP FUNCTION if exists create_workspace(text, integer, integer, integer, out timestamp)");

            // create_workspace returns the new id and creation time through OUT parameters instead
            // of a table. It calls insert_workspace with null settings and then records user_id as
            // the creator again.
            m_DBConnector.ExecuteNonQuery(@"create or replace function create_workspace(in name text, in user_privileges int, in folder_id int, in user_id int, group_ids int[],
out created_workspace_id int, out creation_date timestamp) as $$
	
begin

    select r.ws_id,r.ts into created_workspace_id,creation_date from insert_workspace(name, user_privileges, folder_id, user_id, group_ids, null) as r;

    update workspaces set creator=user_id where workspace_id=created_workspace_id;
end;

$$ language plpgsql;");

            // Drops the seven-argument add_user_to_workspace before the six-argument version is
            // created.
            m_DBConnector.ExecuteNonQuery(@"DROP FUNCTION if exists add_user_to_workspace(integer, integer, integer, timestamp without time zone, timestamp without time zone, boolean, boolean)");

            // add_user_to_workspace does nothing when the user is already a member, so calling it
            // again has no further effect. Otherwise it adds the membership with one UTC
            // date_added, places the workspace at -1 for the user, and adds the user to each
            // project of the workspace they are not yet in, seeding asset_settings from
            // original_assets. It then creates unread receipts (message_received false) for every
            // annotation message and every general message in those projects.
            m_DBConnector.ExecuteNonQuery(@"create or replace function add_user_to_workspace(ws_id integer, u_id integer, rights integer, start_date timestamp without time zone  default null, end_date timestamp without time zone  default null, view_msg_hist boolean default true) returns void as $$

declare 
                count integer;
                tt projects%rowtype;
                date_added timestamp;
                p_id integer;

begin
                select into count count(member_id) total
                from
                (
                    select member_id from workspacemembers where member_id=u_id and workspace_id=ws_id
                ) s;

                if (count = 0 or count is null) then
                    date_added = now() at time zone 'utc';

                    insert into workspacemembers (workspace_id,member_id,user_rights,start_date,end_date,date_added,view_message_history)
                    values (ws_id, u_id, rights,
                    start_date, end_date, date_added, view_msg_hist);

                    insert into workspaceparents (workspace_id, parent_folder_id, user_id)
                    select ws_id, -1, u_id;

                    insert into projectmembers (project_id, member_id, user_rights, start_date, end_date, date_added, view_message_history,asset_settings) 
			        select project_id, u_id, rights, start_date, end_date, date_added, view_msg_hist, original_assets from projects 
			        where not exists (select 1 from projectmembers where projectmembers.project_id=projects.project_id and projectmembers.member_id=u_id limit 1)
			        and workspace_id=ws_id;

		            insert into receivedmessages (receiver_id, message_id, message_received) 
			            select u_id, message_id, false from messages
			            inner join annotations
			            on annotations.annotation_id=messages.annotation_id
			            where annotations.project_id in (select project_id from projects where workspace_id=ws_id);

		            insert into generalreceivedmessages (receiver_id, message_id, message_received) 
			            select u_id, message_id, false from generalmessages
			            where generalmessages.project_id in (select project_id from projects where workspace_id=ws_id);
                end if;
end;

$$ language plpgsql;");

            // cleanup_user_deleted_workspace_user first removes project memberships the user no
            // longer reaches, then rebuilds the group-based workspace memberships. The rebuild
            // goes through add_user_to_workspace, which skips project rows the user already holds.
            m_DBConnector.ExecuteNonQuery(@"create or replace function cleanup_user_deleted_workspace_user(grp_id integer, u_id integer) returns void as $$
begin

    perform delete_unused_project_members(grp_id,u_id);
    perform add_user_to_workspace_based_on_group(grp_id,u_id);
end;

$$ language plpgsql;");

            // cleanup_user_deleted_workspace_user_based_on_group_ids runs the same two steps as
            // cleanup_user_deleted_workspace_user, in the same order, for a whole array of group
            // ids.
            m_DBConnector.ExecuteNonQuery(@"create or replace function cleanup_user_deleted_workspace_user_based_on_group_ids(grp_ids integer[], u_id integer) returns void as $$
begin

    perform delete_unused_project_members_based_on_group_ids(grp_ids,u_id);
    perform add_user_to_workspace_based_on_group_ids(grp_ids,u_id);
end;

$$ language plpgsql;");

            // For each project the user belongs to, delete_unused_project_members adds up the
            // member ids found through direct workspace membership and through the second joined
            // query. When neither query finds a row, the sum is null; a result of 0 or null means
            // no remaining path, and the user's projectmembers row for that project is deleted.
            m_DBConnector.ExecuteNonQuery(@"create or replace function delete_unused_project_members(grp_id integer, u_id integer) returns void as $$
declare 
    count integer;
	tt projectmembers%rowtype;
	tt2 workspacemembers%rowtype;
	tt3 projects%rowtype;

begin
    for tt in select distinct(project_id) from projectmembers where member_id = u_id
    loop
        select into count sum(member_id) total
        from
        (
        select workspacemembers.member_id from projects
                inner join workspacemembers
                on workspacemembers.member_id = u_id and workspacemembers.workspace_id = projects.workspace_id
                where projects.project_id=tt.project_id
        union all
        select users.user_id as member_id from projects
		        inner join workspacemembergroups
		        on workspacemembergroups.workspace_id=projects.workspace_id 
                inner join users
                on workspacemembergroups.group_id=grp_id
		        where users.user_id=u_id and projects.project_id=tt.project_id
        ) s;

        if (count = 0 or count is null)
        then
            delete from projectmembers where project_id=tt.project_id and member_id=u_id;
        end if;
    end loop;

end;

$$ language plpgsql;");

            // GetAllWorkspacesForUserAndGroup returns, without duplicates, the workspaces linked
            // to any of group_ids together with those where user_id is a direct member.
            m_DBConnector.ExecuteNonQuery(@"create or replace function GetAllWorkspacesForUserAndGroup(user_id int,group_ids int[]) returns table (
	wkspace_id int) as $$
	
begin
	return query select workspace_id from workspacemembergroups
		where group_id in (select(unnest(group_ids)))
		union
		select workspace_id from workspacemembers where member_id=user_id;
end;
	
$$ language plpgsql;");

            // delete_unused_project_members_based_on_group_ids finds the workspaces that hold
            // projects the user belongs to but that GetAllWorkspacesForUserAndGroup no longer
            // returns. It then deletes the user's project memberships in every project of those
            // workspaces, in one statement.
            m_DBConnector.ExecuteNonQuery(@"create or replace function delete_unused_project_members_based_on_group_ids(grp_ids integer[], u_id integer) returns void as $$

begin
    delete from projectmembers
    where member_id=u_id and project_id in
    (
	    select project_id from projects
	    inner join 
	    (
		    select distinct(projects.workspace_id) from projectmembers 
		    inner join projects
		    on projects.project_id=projectmembers.project_id
		    where member_id=u_id
		    and workspace_id not in
		    (
		        select wkspace_id from GetAllWorkspacesForUserAndGroup(u_id, grp_ids)
		    ) 
	    ) a
	    on a.workspace_id=projects.workspace_id
    );

end;

$$ language plpgsql;");

            // add_user_to_workspace_based_on_group first looks at memberships marked
            // group_created_user. Each such membership is removed, together with its placement,
            // when none of the group ids in the user's UserSessions rows is linked to that
            // workspace. Then, for each workspace linked to grp_id where the user is not a member,
            // it adds the user with that group's group_rights and marks the membership as
            // group-created, so the next cleanup can recognise it.
            m_DBConnector.ExecuteNonQuery(@"create or replace function add_user_to_workspace_based_on_group(grp_id integer, u_id integer) returns void as $$

declare 
	tt workspacemembergroups%rowtype;
	tt2 workspacemembers%rowtype;
	grp_rights integer;
    count integer;

begin

    for tt2 in select * from workspacemembers where member_id = u_id and group_created_user=true
    loop
        select into count count(user_id) from
        (select user_id,unnest(group_ids) as group_id from UserSessions) a
        inner join workspacemembergroups
        on workspacemembergroups.group_id=a.group_id
        where workspacemembergroups.workspace_id=tt2.workspace_id and a.user_id=u_id;

        if (count = 0)
        then
            delete from workspacemembers where workspace_id=tt2.workspace_id and member_id=u_id;
            delete from workspaceparents where workspace_id=tt2.workspace_id and user_id=u_id;
        end if;

    end loop;

	select into grp_rights group_rights from groups where group_id=grp_id; 

	for tt in select * from workspacemembergroups where group_id = grp_id
	loop
        
		if ((select count(member_id) from workspacemembers where workspace_id=tt.workspace_id and member_id=u_id) = 0)
		then
			perform add_user_to_workspace(tt.workspace_id, u_id, grp_rights,tt.start_date, tt.end_date, true);

			update workspacemembers set group_created_user=true where workspace_id=tt.workspace_id and member_id=u_id;
		end if;
		
	end loop;

end;

$$ language plpgsql;");

            // MergeGroupRights combines the rights of the given groups with a bitwise OR, starting
            // from 0. Example: groups with rights 5 and 3 give 7. Ids that match no group add
            // nothing, and an empty or null array returns 0.
            m_DBConnector.ExecuteNonQuery(@"create or replace function MergeGroupRights(grp_ids integer[]) returns integer as $$
declare
    tt groups%rowtype;
	new_group_rights int;
	
begin

	new_group_rights = 0;

	for tt in select * from groups where group_id in (select(unnest(grp_ids))) loop
        new_group_rights = new_group_rights | tt.group_rights;
	end loop;

	return new_group_rights;
end;

$$ language plpgsql;");

            // add_user_to_workspace_based_on_group_ids first deletes the group-created memberships
            // whose workspace is no longer linked to any of grp_ids, except in workspaces the user
            // created. The cursor's query runs when the loop opens it, after that delete. It adds
            // the user, with the merged rights, to each linked workspace where they are not a
            // member. A workspace linked through two of the groups appears twice, but the
            // membership check in add_user_to_workspace makes the second call do nothing.
            m_DBConnector.ExecuteNonQuery(@"create or replace function add_user_to_workspace_based_on_group_ids(grp_ids integer[], u_id integer) returns void as $$

declare 
    count integer;
    grp_rights integer;

    -- Check entries in workspacemembers that are missing. if the workspacemembergroups
    -- contain a certain group id which the current user is a part of but that user is
    -- not in workspacemembers, we need to add that user to workspacemembers.

	tableWorkspaces cursor for
	select workspace_id,start_date,end_date from workspacemembergroups
	where group_id in (select(unnest(grp_ids)))
	and workspace_id not in
	(
		select workspace_id from workspacemembers where member_id=u_id
	);

begin

	delete from workspacemembers
	where member_id=u_id and group_created_user=true and workspace_id in
	(
		-- Get the workspace_ids for the user where
		-- the users group is no longer in workspacemembergroups,
		-- i.e. user's group(s) have changed or is removed.

		select workspace_id from workspacemembers 
		where member_id=u_id and group_created_user=true
		and workspace_id not in
		(
			select workspace_id from workspacemembergroups
			where group_id in (select(unnest(grp_ids)))
		)
        and workspace_id not in
		(
			select workspace_id from workspaces
			where workspaces.creator = u_id
		)
	);

    select into grp_rights MergeGroupRights from MergeGroupRights(grp_ids); 
	
	FOR table_record IN tableWorkspaces LOOP
		perform add_user_to_workspace(table_record.workspace_id, u_id, grp_rights,table_record.start_date, table_record.end_date, true);

		update workspacemembers set group_created_user=true where workspace_id=table_record.workspace_id and member_id=u_id;
    END LOOP;

end;

$$ language plpgsql;");

            // The six-argument form must go: otherwise a six-argument call would match both it and
            // the new form with its defaulted seventh parameter, and PostgreSQL would reject the
            // call as ambiguous.
            m_DBConnector.ExecuteNonQuery(@"DROP FUNCTION if exists insert_project_into_workspace(text,text,int,int,int,int)");

            // insert_project_into_workspace creates the project in ws_id with a UTC timestamp. It
            // then makes every current workspace member a project member, with that member's
            // workspace rights and the given harvest_state. Members who join later get their
            // project rows through add_user_to_workspace instead.
            m_DBConnector.ExecuteNonQuery(@"create or replace function insert_project_into_workspace(assets text, name text, status_id int, user_id int, ws_id int, harvest_state int, annotationTimeRef int default 0) returns table (
    proj_id int
   ,ts timestamp) as $$

declare
	new_p_id int;
	tt2 record;
    tt3 workspacemembers%rowtype;
	
begin

	insert into projects (original_assets, status_id, name, creation_date, user_id, workspace_id,AddedPredefinedAnnotations,annotation_position_reference) values 
(assets, status_id, name, now() at time zone 'utc', user_id, ws_id,false,annotationTimeRef) returning project_id into new_p_id;

    insert into ProjectMembers (project_id, member_id, asset_settings, user_rights, harvested_state) 
    select new_p_id,member_id,assets,
    user_rights,harvest_state from workspacemembers
    where workspacemembers.workspace_id=ws_id;

	return query select project_id, creation_date from projects where project_id=new_p_id;
end;

$$ language plpgsql;");

            // insert_newannotation reads the project's annotation_position_reference to decide
            // which positions to store. With 0 it keeps the frame range, with 1 it keeps the time
            // range, and with any other value it keeps the timecode range. ts is parsed as
            // day.month.year:hours:minutes:seconds.milliseconds. When proj_id matches no project,
            // the loop never runs and null is returned.
            m_DBConnector.ExecuteNonQuery(@"create or replace function insert_newannotation(proj_id int, frame_num bigint, usrname text, col text, ts text, ann_text text, pri int, tc text, tm text, frame_end bigint, tcend text, time_end text) returns integer as $$

declare
    tt projects%rowtype;
	new_a_id int;
	
begin

	for tt in select * from projects where project_id = proj_id loop

        if tt.annotation_position_reference = 0 then
            INSERT INTO annotations (project_id, frame_number, username, colour, time_stamp, annotation_text, priority,timecode,time,frame_number_end,timecode_end,time_end) VALUES
                    (proj_id,frame_num,usrname,col,TO_TIMESTAMP(ts,'DD.MM.YYYY:HH24:MI:SS.MS'),ann_text,pri,null,null,frame_end,null,null) returning annotation_id into new_a_id;
        elseif tt.annotation_position_reference = 1 then
            INSERT INTO annotations (project_id, frame_number, username, colour, time_stamp, annotation_text, priority,timecode,time,frame_number_end,timecode_end,time_end) VALUES
                    (proj_id,null,usrname,col,TO_TIMESTAMP(ts,'DD.MM.YYYY:HH24:MI:SS.MS'),ann_text,pri,null,tm,null,null,time_end) returning annotation_id into new_a_id;
        else
            INSERT INTO annotations (project_id, frame_number, username, colour, time_stamp, annotation_text, priority,timecode,time,frame_number_end,timecode_end,time_end) VALUES
                    (proj_id,null,usrname,col,TO_TIMESTAMP(ts,'DD.MM.YYYY:HH24:MI:SS.MS'),ann_text,pri,tc,null,null,tcend,null) returning annotation_id into new_a_id;
        end if;
        
	end loop;

	return new_a_id;
end;

$$ language plpgsql;");

            // This shorter insert_annotation overload stores a single position, chosen from
            // annotation_position_reference in the same way as insert_newannotation: frame number
            // for 0, time for 1, timecode for any other value. It returns null when the project
            // does not exist.
            m_DBConnector.ExecuteNonQuery(@"create or replace function insert_annotation(proj_id int, frame_num bigint, usrname text, col text, ts text, ann_text text, pri int, tc text, tm text) returns integer as $$

declare
    tt projects%rowtype;
	new_a_id int;
	
begin

	for tt in select * from projects where project_id = proj_id loop

        if tt.annotation_position_reference = 0 then
            INSERT INTO annotations (project_id, frame_number, username, colour, time_stamp, annotation_text, priority,timecode,time) VALUES
                    (proj_id,frame_num,usrname,col,TO_TIMESTAMP(ts,'DD.MM.YYYY:HH24:MI:SS.MS'),ann_text,pri,null,null) returning annotation_id into new_a_id;
        elseif tt.annotation_position_reference = 1 then
            INSERT INTO annotations (project_id, frame_number, username, colour, time_stamp, annotation_text, priority,timecode,time) VALUES
                    (proj_id,null,usrname,col,TO_TIMESTAMP(ts,'DD.MM.YYYY:HH24:MI:SS.MS'),ann_text,pri,null,tm) returning annotation_id into new_a_id;
        else
            INSERT INTO annotations (project_id, frame_number, username, colour, time_stamp, annotation_text, priority,timecode,time) VALUES
                    (proj_id,null,usrname,col,TO_TIMESTAMP(ts,'DD.MM.YYYY:HH24:MI:SS.MS'),ann_text,pri,tc,null) returning annotation_id into new_a_id;
        end if;
        
	end loop;

	return new_a_id;
end;

$$ language plpgsql;");

            // This overload adds data_detection and the annotation type on top of the same
            // position choice. update_annotation calls it when the annotation it should update is
            // missing.
            m_DBConnector.ExecuteNonQuery(@"create or replace function insert_annotation(proj_id int, frame_num bigint, usrname text, col text, ts text, ann_text text, pri int, data_detection json, tc text, tm text, ann_type int) returns integer as $$

declare
    tt projects%rowtype;
	new_a_id int;
	
begin

	for tt in select * from projects where project_id = proj_id loop

        if tt.annotation_position_reference = 0 then
            INSERT INTO annotations (project_id, frame_number, username, colour, time_stamp, annotation_text, priority,timecode,time,data_detection,type) VALUES
                    (proj_id,frame_num,usrname,col,TO_TIMESTAMP(ts,'DD.MM.YYYY:HH24:MI:SS.MS'),ann_text,pri,null,null,data_detection,ann_type) returning annotation_id into new_a_id;
        elseif tt.annotation_position_reference = 1 then
            INSERT INTO annotations (project_id, frame_number, username, colour, time_stamp, annotation_text, priority,timecode,time,data_detection,type) VALUES
                    (proj_id,null,usrname,col,TO_TIMESTAMP(ts,'DD.MM.YYYY:HH24:MI:SS.MS'),ann_text,pri,null,tm,data_detection,ann_type) returning annotation_id into new_a_id;
        else
            INSERT INTO annotations (project_id, frame_number, username, colour, time_stamp, annotation_text, priority,timecode,time,data_detection,type) VALUES
                    (proj_id,null,usrname,col,TO_TIMESTAMP(ts,'DD.MM.YYYY:HH24:MI:SS.MS'),ann_text,pri,tc,null,data_detection,ann_type) returning annotation_id into new_a_id;
        end if;
        
	end loop;

	return new_a_id;
end;

$$ language plpgsql;");

            // update_annotation inserts a new annotation when no row has ann_id; in that case the
            // returned id is the new one, not ann_id. When the row exists, only the username,
            // colour, timestamp and text are changed, and the position, priority, detection data
            // and type stay as they were.
            m_DBConnector.ExecuteNonQuery(@"create or replace function update_annotation(ann_id int, proj_id int, frame_num bigint, usrname text, col text, ts text, ann_text text, pri int, data_detection json, tc text, tm text,ann_type int) returns int as $$

declare
	anno_id int;
	
begin

    if ((select count(*) from annotations where annotation_id = ann_id) = 0) then
        select insert_annotation from insert_annotation(proj_id, frame_num, usrname, col, ts, ann_text, pri, data_detection, tc, tm,ann_type) into anno_id;
    else
        UPDATE annotations set username=usrname, colour=col,
time_stamp=TO_TIMESTAMP(ts,'DD.MM.YYYY:HH24:MI:SS.MS'), annotation_text=ann_text where annotation_id=ann_id returning annotation_id into anno_id;
    end if;

	return anno_id;
end;

$$ language plpgsql;");

            // insert_message stores the message with a UTC send time and creates unread receipts
            // for every member of the annotation's project except the sender. It returns the new
            // id and send time.
            m_DBConnector.ExecuteNonQuery(@"create or replace function insert_message(m_text text, s_id int, a_id int, ms int) returns table (
    mess_id int
   ,ts timestamp) as $$

declare
	new_m_id int;
	
begin

	insert into messages (annotation_id, message_text, sender_id, sent_time, message_source) VALUES (a_id, m_text, s_id, now() at time zone 'utc', ms) returning message_id into new_m_id;

    insert into receivedmessages (receiver_id, message_id, message_received)
	select projectmembers.member_id,new_m_id,false from projectmembers
inner join projects on projectmembers.project_id=projects.project_id
inner join annotations on projects.project_id=annotations.project_id
where annotations.annotation_id=a_id and projectmembers.member_id != s_id;

	return query select message_id, sent_time from messages where message_id=new_m_id;
end;

$$ language plpgsql;");

            // insert_attachment stores an attachment as a message with empty text and no
            // message_source. Its receipts are fanned out in the same way as in insert_message,
            // skipping the sender.
            m_DBConnector.ExecuteNonQuery(@"create or replace function insert_attachment(attachment_bytes_type int, attachment_filename text,attachment_full_path text, attachmentproperties text, attachmentthumbnail bytea, s_id int, a_id int) returns table (
    mess_id int
   ,ts timestamp) as $$

declare
	new_m_id int;
	
begin

	insert into messages (annotation_id,message_text, attachment_type, filename,attachment_downloaded_path, attachment_properties, attachment_thumbnail, sender_id, sent_time) VALUES (a_id,'', attachment_bytes_type, attachment_filename,attachment_full_path, attachmentproperties, attachmentthumbnail, s_id, now() at time zone 'utc') returning message_id into new_m_id;

	insert into receivedmessages (receiver_id, message_id, message_received)
	select projectmembers.member_id,new_m_id,false from projectmembers
inner join projects on projectmembers.project_id=projects.project_id
inner join annotations on projects.project_id=annotations.project_id
where annotations.annotation_id=a_id and projectmembers.member_id != s_id;

	return query select message_id, sent_time from messages where message_id=new_m_id;
end;

$$ language plpgsql;");

            // insert_general_message attaches the message to a project rather than an annotation.
            // It writes only the message row and creates no generalreceivedmessages rows.
            m_DBConnector.ExecuteNonQuery(@"create or replace function insert_general_message(m_text text, s_id int, p_id int, ms int) returns table (
    mess_id int
   ,ts timestamp) as $$

declare
	new_m_id int;
	
begin

	insert into generalmessages (project_id, message_text, sender_id, sent_time, message_source) VALUES (p_id, m_text, s_id, now() at time zone 'utc', ms) returning message_id into new_m_id;

	return query select message_id, sent_time from generalmessages where message_id=new_m_id;
end;

$$ language plpgsql;");

            // insert_general_attachment stores the attachment with empty text and creates unread
            // receipts for every member of the project except the sender.
            m_DBConnector.ExecuteNonQuery(@"create or replace function insert_general_attachment(attachment_bytes_type int, attachment_filename text,attachment_full_path text, attachmentproperties text, attachmentthumbnail bytea, s_id int, p_id int) returns table (
    mess_id int
   ,ts timestamp) as $$

declare
	new_m_id int;
	
begin

	insert into generalmessages (project_id,message_text,attachment_type, filename,attachment_downloaded_path, attachment_properties, attachment_thumbnail, sender_id, sent_time) VALUES (p_id,'', attachment_bytes_type, attachment_filename,attachment_full_path, attachmentproperties, attachmentthumbnail, s_id, now() at time zone 'utc') returning message_id into new_m_id;

	insert into generalreceivedmessages (receiver_id, message_id, message_received)
	select projectmembers.member_id,new_m_id,false from projectmembers
inner join projects on projectmembers.project_id=projects.project_id
where projects.project_id=p_id and projectmembers.member_id != s_id;

	return query select message_id, sent_time from generalmessages where message_id=new_m_id;
end;

$$ language plpgsql;");

            // Each receipt is cloned with a fresh id from the serial sequence and pointed at
            // new_m_id. Inserting tt.* works because the row variable has the table's own column
            // order.
            m_DBConnector.ExecuteNonQuery(@"create or replace function copy_generalreceivedmessages(old_m_id integer, new_m_id integer) returns void as $$

declare
	tt generalreceivedmessages%rowtype;

begin
	for tt in select * from generalreceivedmessages where message_id = old_m_id loop
		tt.received_message_id := nextval(pg_get_serial_sequence('generalreceivedmessages', 'received_message_id'));
		tt.message_id := new_m_id;
		insert into generalreceivedmessages values (tt.*);
	end loop;
end;

$$ language plpgsql;");

            // copy_generalmessages clones each general message of the old project under a new id
            // and the new project. It keeps the old id first so that the receipts can be copied
            // from it afterwards.
            m_DBConnector.ExecuteNonQuery(@"create or replace function copy_generalmessages(old_p_id integer, new_p_id integer) returns void as $$

declare
	tt generalmessages%rowtype;
	old_m_id integer;

begin
	for tt in select * from generalmessages where project_id = old_p_id loop
		old_m_id := tt.message_id;
		tt.message_id := nextval(pg_get_serial_sequence('generalmessages', 'message_id')); 
        tt.project_id = new_p_id;
		insert into generalmessages values (tt.*); 
		perform copy_generalreceivedmessages(old_m_id, tt.message_id);
	end loop;
end;

$$ language plpgsql;");

            // copy_receivedmessages clones each receipt of the old annotation message with a fresh
            // id, pointed at the new message.
            m_DBConnector.ExecuteNonQuery(@"create or replace function copy_receivedmessages(old_m_id integer, new_m_id integer) returns void as $$

declare
	tt receivedmessages%rowtype;

begin
	for tt in select * from receivedmessages where message_id = old_m_id loop
		tt.received_message_id := nextval(pg_get_serial_sequence('receivedmessages', 'received_message_id'));
		tt.message_id := new_m_id;
		insert into receivedmessages values (tt.*);
	end loop;
end;

$$ language plpgsql;");

            // copy_messages clones each message of the old annotation with a new id, then copies
            // its receipts using the old id that was saved before the id was replaced.
            m_DBConnector.ExecuteNonQuery(@"create or replace function copy_messages(old_a_id integer, new_a_id integer) returns void as $$

declare
	tt messages%rowtype;
	old_m_id integer;

begin
	for tt in select * from messages where annotation_id = old_a_id loop
		old_m_id := tt.message_id;
		tt.message_id := nextval(pg_get_serial_sequence('messages', 'message_id')); 
        tt.annotation_id = new_a_id;
		insert into messages values (tt.*); 
		perform copy_receivedmessages(old_m_id, tt.message_id);
	end loop;
end;

$$ language plpgsql;");

            // copy_annotationshapes clones each shape of the old annotation with a fresh shape id
            // and points it at the new annotation.
            m_DBConnector.ExecuteNonQuery(@"create or replace function copy_annotationshapes(old_a_id integer, new_a_id integer) returns void as $$

declare
	tt annotationshapes%rowtype;

begin
	for tt in select * from annotationshapes where annotation_id = old_a_id loop
		tt.shape_id := nextval(pg_get_serial_sequence('annotationshapes', 'shape_id'));
		tt.annotation_id := new_a_id;
		insert into annotationshapes values (tt.*);
	end loop;
end;

$$ language plpgsql;");

            // copy_annotations clones every annotation of the old project. Only after each clone
            // exists are its shapes and messages copied, because those rows need the new
            // annotation id.
            m_DBConnector.ExecuteNonQuery(@"create or replace function copy_annotations(old_p_id integer, new_p_id integer) returns void as $$

declare
	tt annotations%rowtype;
	old_a_id integer;

begin
	for tt in select * from annotations where project_id = old_p_id loop
		old_a_id := tt.annotation_id;
		tt.annotation_id := nextval(pg_get_serial_sequence('annotations', 'annotation_id'));
        tt.project_id = new_p_id;
		insert into annotations values (tt.*);
		perform copy_annotationshapes(old_a_id, tt.annotation_id);
        perform copy_messages(old_a_id, tt.annotation_id);
	end loop;
end;

$$ language plpgsql;");

            // copy_projectmembers fills projectmembers for the members of the new project's
            // workspace in two passes. Members who were not in the old project get a copy of one
            // row of the old project, chosen by limit 1 without any order, so which member's
            // settings they inherit is not fixed. Members who were in the old project get their
            // own old row, unless the new project already has a row for them.
            m_DBConnector.ExecuteNonQuery(@"create or replace function copy_projectmembers(old_p_id integer, new_p_id integer) returns void as $$

declare
    user_record RECORD;
    count int;
    
begin

    for user_record in select * from workspacemembers
        inner join workspaces
        on workspaces.workspace_id=workspacemembers.workspace_id
        inner join projects
        on projects.workspace_id=workspaces.workspace_id
        where projects.project_id=new_p_id 
        and workspacemembers.member_id not in (select member_id from projectmembers where projectmembers.project_id=old_p_id)
    loop

        insert into projectmembers (project_id,member_id,asset_settings,harvested_state,new_download,asset_metadata,thumbnail,project_asset_metadata,project_settings,view_message_history,date_added,start_date,end_date,user_rights,full_asset_metadata)
        select new_p_id,user_record.member_id,asset_settings,harvested_state,new_download,asset_metadata,thumbnail,project_asset_metadata,project_settings,view_message_history,date_added,start_date,end_date,user_rights,full_asset_metadata 
        from projectmembers
        where projectmembers.project_id=old_p_id limit 1;
        
    end loop;

    for user_record in select * from workspacemembers
        inner join workspaces
        on workspaces.workspace_id=workspacemembers.workspace_id
        inner join projects
        on projects.workspace_id=workspaces.workspace_id
        where projects.project_id=new_p_id 
        and workspacemembers.member_id in (select member_id from projectmembers where projectmembers.project_id=old_p_id)
    loop

        select into count count(member_id) from projectmembers where member_id=user_record.member_id and project_id=new_p_id; 

        if count = 0 then
            insert into projectmembers (project_id,member_id,asset_settings,harvested_state,new_download,asset_metadata,thumbnail,project_asset_metadata,project_settings,view_message_history,date_added,start_date,end_date,user_rights,full_asset_metadata)
            select new_p_id,user_record.member_id,asset_settings,harvested_state,new_download,asset_metadata,thumbnail,project_asset_metadata,project_settings,view_message_history,date_added,start_date,end_date,user_rights,full_asset_metadata 
            from projectmembers
            where projectmembers.project_id=old_p_id and projectmembers.member_id=user_record.member_id limit 1;
        end if;
        
    end loop;

end;

$$ language plpgsql;
");

            // copy_projects clones the project inside its own workspace, names the copy "Copy of "
            // plus the source name, and sets status 1. It then copies the annotations, general
            // messages and members, and returns the new id. It assumes p_id exists and does not
            // check it.
            m_DBConnector.ExecuteNonQuery(@"create or replace function copy_projects(p_id integer) returns integer as $$

declare
	tt projects%rowtype;
	new_name text;

begin
	select into tt * from projects where project_id = p_id; 
        tt.project_id := nextval(pg_get_serial_sequence('projects', 'project_id')); 
        insert into projects values (tt.*); 

	new_name = concat('Copy of ',tt.name);
        
        update projects set name=new_name,status_id=1 where project_id=tt.project_id;
        perform copy_annotations(p_id ,tt.project_id);
        perform copy_generalmessages(p_id, tt.project_id);
        perform copy_projectmembers(p_id, tt.project_id);
        return tt.project_id; 
end;

$$ language plpgsql;");

            // copy_projects_into_workspace copies each id in the comma-separated list and joins
            // the new ids with commas, for example '4,7' becomes '31,32'. A project or workspace
            // that does not exist adds -1 at its place in the list.
            m_DBConnector.ExecuteNonQuery(@"create or replace function copy_projects_into_workspace(p_ids text, ws_id integer) 
returns text as $$

declare
    ids INT[];
    p_id int;
    copied_project_id int;
    copied_project_ids text;

begin
    ids = string_to_array(p_ids, ',');
    copied_project_ids = '';

	foreach p_id in array ids
	loop

        select into copied_project_id copy_project_into_workspace(p_id,ws_id);

        if copied_project_ids = '' then
            copied_project_ids = copied_project_id;
        else
            copied_project_ids = concat(copied_project_ids,',');
            copied_project_ids = concat(copied_project_ids,copied_project_id);
        end if;

	end loop;

	return copied_project_ids; 

end;

$$ language plpgsql;");

            // copy_project_into_workspace returns -1 unless both the project and the workspace
            // exist. The clone is first inserted with the source workspace and name, and its name
            // is made unique inside ws_id before the update moves it there. When ws_id is the
            // source workspace, the clone counts against its own name, so "Shot" becomes "Shot
            // (2)". The annotations, general messages and members are copied after the move.
            m_DBConnector.ExecuteNonQuery(@"create or replace function copy_project_into_workspace(p_id integer, ws_id integer) returns integer as $$

declare
	tt projects%rowtype;
	new_name text;
    name_count integer;
    name_version integer;
    project_count integer;
    workspace_count integer;

begin

	    select into project_count count(project_id) from projects where project_id = p_id; 
	    select into workspace_count count(workspace_id) from workspaces where workspace_id = ws_id; 

	    if (project_count > 0 and workspace_count > 0) then		

    	    select into tt * from projects where project_id = p_id; 
            tt.project_id := nextval(pg_get_serial_sequence('projects', 'project_id')); 
            insert into projects values (tt.*); 

            new_name = tt.name;
	        name_version = 1;

	        select into name_count count(project_id) from projects where name = new_name and workspace_id=ws_id; 
        
            while (name_count > 0)
	        loop
		        name_version = name_version + 1;
		        new_name = tt.name;

		        new_name = concat(new_name,' (');
		        new_name = concat(new_name, name_version::text);
		        new_name = concat(new_name,')');

		        select into name_count count(project_id) from projects where name = new_name and workspace_id=ws_id; 
	        end loop;

            update projects set name=new_name,status_id=1,workspace_id=ws_id where project_id=tt.project_id;
            perform copy_annotations(p_id ,tt.project_id);
            perform copy_generalmessages(p_id, tt.project_id);
            perform copy_projectmembers(p_id, tt.project_id);
            return tt.project_id; 
        else
            return -1;
	    end if;

end;

$$ language plpgsql;");

        }

    }
}
