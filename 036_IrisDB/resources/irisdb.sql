-- Tables and functions the code uses that CreateTables, Setup and CreateFunctions do not build.
-- Run by cPostGresDatabase.PrepareIrisDB() after Setup(); every statement can run again.

create table if not exists qc_report_configs (id serial primary key, config_id int not null, data bytea,
  last_updated_at timestamp not null default now());

create table if not exists qc_result_form (id serial primary key, data bytea, is_default boolean not null default false,
  last_updated_at timestamp not null default now());

create table if not exists qc_result_status (value smallint primary key, description text, background_color text,
  foreground_color text);

create table if not exists environmentprofiles (id serial primary key, description text, data_json json, user_id int);

create table if not exists environmentprofiles_group_share (id serial primary key, environmentprofile_id int not null references
  environmentprofiles(id) on update cascade on delete cascade, group_id int not null);

create table if not exists environmentprofiles_presets (id serial primary key, description text, data_json json,
  creation_date timestamp not null default now());

create table if not exists audiomixings (id serial primary key, description text, data_json jsonb, user_id int);

create table if not exists audiomixings_group_share (id serial primary key, audiomixing_id int not null references audiomixings(id)
  on update cascade on delete cascade, group_id int not null);

create table if not exists audioroutingprofiles (id serial primary key, description text, setting_json json,
  activation_code text, user_id int);

create table if not exists messaginggroups (messaging_group_id serial primary key, status_id int default 0 not null,
  name text);

create table if not exists messaginggroupmembers (messaging_group_id int not null references
  messaginggroups(messaging_group_id) on update cascade on delete cascade, member_id int not null);

create table if not exists login_fail_history (id serial primary key, login text not null unique, fail_count int not null default 0,
  last_updated_at timestamp);

create table if not exists users_whitelist (id serial primary key, email text not null);

create table if not exists proxy_frames (frame_id bigserial primary key, frame bytea);

create table if not exists dockinglayout (id serial primary key, description text, layout_json text, user_id int);

create table if not exists dockinglayout_group_share (id serial primary key, dockinglayout_id int not null references
  dockinglayout(id) on update cascade on delete cascade, group_id int not null);

create table if not exists group_features (id serial primary key, feature_id int not null, group_id int not null);

-- Runs a program on the database host and returns its exit code.
create or replace function CallImportPLIC(path text, executable text) returns int as $$
declare
  result int;
begin
  create temp table if not exists callprogram_result (line text);
  truncate callprogram_result;
  execute format('copy callprogram_result from program %L',
    format('%s >/dev/null 2>&1; echo $?', quote_shell(path || '/' || executable)));
  select line::int into result from callprogram_result;
  return result;
end;
$$ language plpgsql;

-- Runs the password-reset program for one user; 1 when it reports success, else 0.
create or replace function CallPasswordReset(path text, executable text, ipaddress text, port text, username text,
  password text, email text) returns int as $$
declare
  result int;
begin
  create temp table if not exists callprogram_result (line text);
  truncate callprogram_result;
  execute format('copy callprogram_result from program %L',
    format('f=$(mktemp); %s %s %s %s %s %s /filename="$f" >/dev/null 2>&1; cat "$f"; rm -f "$f"',
      quote_shell(path || '/' || executable), quote_shell('/ipaddress=' || ipaddress), quote_shell('/port=' || port),
      quote_shell('/username=' || username), quote_shell('/password=' || password), quote_shell('/email=' || email)));
  select count(*) into result from callprogram_result where line = 'success';
  return result;
end;
$$ language plpgsql;

-- A value as one single-quoted shell word.
create or replace function quote_shell(value text) returns text as $$
  select '''' || replace(value, '''', '''\''''') || '''';
$$ language sql immutable;

-- Columns the code reads or leaves to the server that no other step adds.
alter table users add column if not exists excluded_from_mfa int not null default 0;
alter table users add column if not exists rights_id int;
alter table users add column if not exists email text;
alter table projectmembers add column if not exists rights_id int;
alter table groups add column if not exists type int not null default 0;
alter table groups add column if not exists permissions int not null default 0;
alter table groups add column if not exists environment_profile text;
alter table groups add column if not exists docking_layout text;
alter table projects add column if not exists environmentprofile_preset_id int references environmentprofiles_presets(id)
  on delete set null;
alter table projects add column if not exists qc_result json;
alter table projects add column if not exists project_data json;
alter table workspaces add column if not exists audio_routing json;
alter table workspacemembers add column if not exists settings text;
alter table messages add column if not exists messaging_group_id int references messaginggroups(messaging_group_id)
  on delete cascade;
-- copy_workspace_into_folder tags each copied row with the id it was copied from.
alter table workspaces add column if not exists previous_workspace_id int;
alter table projects add column if not exists previous_project_id int;
alter table annotations add column if not exists previous_annotation_id int;
alter table messages add column if not exists previous_message_id int;
alter table generalmessages add column if not exists previous_message_id int;
-- LogUser gives no address: the server records the client's.
alter table logs alter column ip_address set default coalesce(host(inet_client_addr()), '');
