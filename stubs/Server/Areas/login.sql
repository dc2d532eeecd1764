-- Login area of the server stand-in: users and their passwords, profiles and grants, sessions,
-- parameters, the application versions, and what the session jobs send (log files, logouts).

create table users (
  username text primary key,
  password text not null,
  totp_secret text,
  user_id integer not null,
  first_name text,
  last_name text,
  personal_number text,
  company text,
  language text not null,
  country text not null,
  working_country text,
  resource_id integer not null,
  last_used_barcode text,
  clear_cache_request integer not null default 0,
  force_password_change integer not null default 0);

create table user_profiles (username text not null, profile text not null, position integer not null);

create table profile_grants (profile text not null, grant_name text not null, rights text not null);

create table sessions (
  token text primary key,
  username text not null,
  profile text,
  created datetime not null,
  logged_out datetime,
  switched_by text);

-- Offline mode (goOffline / goOnline): the switches of a user, each done at once (state 2 =
-- complete), and the tasks that the user took offline.
create table offline_processes (
  id integer primary key autoincrement,
  username text not null,
  offline integer not null,
  state integer not null,
  pct integer not null,
  status_text text,
  created datetime not null);
create table offline_tasks (username text not null, task_id integer not null);
create table offline_returns (username text not null, task_id integer not null, reports integer not null, received datetime not null);

-- Parameters of the programs: the key that the client reads is param_type || param_name
-- (ParametersStorage: type "MonoMOT" and the name).
create table parameters (
  param_type text not null,
  param_name text not null,
  value text,
  app_sub_type integer,
  mapped_param_name text,
  remapped integer not null default 0);

-- Parameters of the user's organization, which override the general ones of the same key.
create table organization_parameters (param_type text not null, param_name text not null, value text);

-- Parameters of a scheduling partition.
create table sched_part_parameters (partition_id integer not null, param_type text not null, param_name text not null, value text);

create table scheduler_partitions (id integer primary key, name text not null, changed datetime not null);

create table application_versions (app_type integer primary key, version text not null, download_url text);

create table clock_corrections (guid integer, difference_ms integer, received datetime);

create table log_files (username text, name text, content blob, received datetime);

-- What the programs send around login and logout.
create table startup_logs (username text, log text, received datetime);
create table telemetry (username text, telemetry text, received datetime);
create table endpoints (username text, endpoint text, expires datetime, app_type integer, app_sub_type integer, received datetime);
create table cache_clears (username text, received datetime);
create table restarts (username text, app_type integer, app_version text, received datetime);

-- Translations (NLS) of the programs' texts by language; a sync sends those changed since the last.
create table nls_texts (language text not null, key text not null, value text not null, changed datetime not null);

-- The page store (WebPages_SQLITE): the pages of stubs/Server/Pages, named as the web view asks
-- for them ("~/<path>"); filled from the server's embedded pages when a client first asks.
create table web_pages (
  id integer primary key,
  name text not null unique,
  content blob not null,
  postprocessing integer not null default 0,
  changed datetime not null,
  deleted datetime);

-- Each user is also a resource of the planning (resource_id, the same number).
insert into users (username, password, totp_secret, user_id, first_name, last_name, personal_number, company, language, country, working_country, resource_id, last_used_barcode) values
  ('tech', 'secret', null, 1001, 'Tom', 'Tech', 'P-1001', 'EvveTra Service', 'en', 'GB', 'GB', 1001, 'BC-0001'),
  ('multi', 'secret', null, 1002, 'Mia', 'Multi', 'P-1002', 'EvveTra Service', 'en', 'GB', 'GB', 1002, null),
  ('otp', 'secret', 'JBSWY3DPEHPK3PXP', 1003, 'Otto', 'Otp', 'P-1003', 'EvveTra Service', 'en', 'GB', 'GB', 1003, null);

insert into user_profiles values
  ('tech', 'TECHNICIAN', 1),
  ('multi', 'TECHNICIAN', 1),
  ('multi', 'DISPATCHER', 2),
  ('otp', 'TECHNICIAN', 1);

-- The technician holds every grant that a menu item of the programs asks for.
insert into profile_grants values
  ('TECHNICIAN', 'MonoMOT.TASKALLOCS_AGENDA_ALLOWED', 'w'),
  ('TECHNICIAN', 'MonoMOT.TASKWORKS_AGENDA_ALLOWED', 'w'),
  ('TECHNICIAN', 'MonoMOT.RESOURCE_AGENDA', 'w'),
  ('TECHNICIAN', 'MonoMOT.WORKHISTORY_ALLOWED', 'w'),
  ('TECHNICIAN', 'MonoMOT.RESOURCE_PLANNING', 'w'),
  ('TECHNICIAN', 'MonoMOT.SYNCHRONIZE_CALENDARS', 'w'),
  ('TECHNICIAN', 'MonoMOT.MANAGE_TASK_LIST', 'w'),
  ('TECHNICIAN', 'MonoMOT.WORKBASKET', 'w'),
  ('TECHNICIAN', 'MonoMOT.MANAGE_CLOSE_TASK_LIST', 'w'),
  ('TECHNICIAN', 'MonoMOT.TASKLIST_PLANNING', 'w'),
  ('TECHNICIAN', 'MonoMOT.TASKLIST_PULLED_ENABLED', 'w'),
  ('TECHNICIAN', 'MonoMOT.TASKWORK_LIST_ENABLED', 'w'),
  ('TECHNICIAN', 'MonoMOT.PROJECT_TASK_LIST', 'w'),
  ('TECHNICIAN', 'MonoMOT.REQUIRED_INSTRUMENTS_ENABLED', 'w'),
  ('TECHNICIAN', 'MonoMOT.LOGISTICS', 'w'),
  ('TECHNICIAN', 'MonoMOT.VANSTOCK', 'w'),
  ('TECHNICIAN', 'MonoMOT.REPLENISHMENT_ALLOWED', 'w'),
  ('TECHNICIAN', 'MonoMOT.VANSTOCK_CONFIG', 'w'),
  ('TECHNICIAN', 'MonoMOT.CHANGE_VANSTOCK', 'w'),
  ('TECHNICIAN', 'MonoMOT.MATERIAL_RECEIVING', 'w'),
  ('TECHNICIAN', 'MonoMOT.AVAILABILITYCHECK_ALLOWED', 'w'),
  ('TECHNICIAN', 'MonoMOT.RETURN_MATERIAL_PACKAGING_ALLOWED', 'w'),
  ('TECHNICIAN', 'MonoMOT.INVENTORY_COUNT', 'w'),
  ('TECHNICIAN', 'MonoMOT.MATERIALS_LIST_OF_DAY', 'w'),
  ('TECHNICIAN', 'MonoMOT.PURCHASE_ORDERS_ALLOWED', 'w'),
  ('TECHNICIAN', 'MonoMOT.EXPENSES', 'w'),
  ('TECHNICIAN', 'MonoMOT.ABSENCEREQUEST_ALLOWED', 'w'),
  ('TECHNICIAN', 'MonoMOT.ADM.SWITCHUSER', 'w'),
  ('TECHNICIAN', 'MonoMOT.SWITCH_PROFILE', 'w'),
  ('TECHNICIAN', 'MonoMOT.MLOGISTICS_ALERT', 'w'),
  ('TECHNICIAN', 'MonoMOT.ACTIVE_TASK_SYNC', 'w'),
  ('TECHNICIAN', 'MonoMOT.PERSONAL_TEXT', 'w'),
  ('TECHNICIAN', 'MonoMOT.USER_NOTIFICATIONS', 'w'),
  ('TECHNICIAN', 'MonoMOT.OFFLINE_MODE_AVAILABLE', 'w'),
  ('TECHNICIAN', 'MonoMOT.TOGGLE_UIX_VIEW', 'w'),
  ('TECHNICIAN', 'MonoMOT.DARK_MODE', 'w'),
  ('TECHNICIAN', 'MonoMOT.TOGGLE_UIX_APP', 'w'),
  ('TECHNICIAN', 'MonoMOT.LINKLIST_ALLOWED', 'w'),
  ('TECHNICIAN', 'MonoMOT.CASHBOOK_ALLOWED', 'w'),
  ('TECHNICIAN', 'MonoMOT.WC_SALES_SERVICE_REPORT', 'w'),
  ('TECHNICIAN', 'MonoMOT.WC_RETURNMATERIAL_ALLOWED', 'w'),
  ('TECHNICIAN', 'MonoMOT.WC_SUBSTITUTIONS_ALLOWED', 'w'),
  ('TECHNICIAN', 'MonoMOT.DAILYREUIREDMATERIAL_ALLOWED', 'w'),
  ('TECHNICIAN', 'MonoMOT.WC_ENABLE_MATERIALTORETURN', 'w'),
  ('TECHNICIAN', 'MonoMOT.CAN_ADD_ATTACHMENTS', 'w'),
  ('TECHNICIAN', 'MonoMOT.CAN_REMOVE_ATTACHMENTS', 'w'),
  ('TECHNICIAN', 'MonoMOT.EARLY_ACTIVATE_ALLOWED', 'w'),
  ('TECHNICIAN', 'MonoMOT.WB_FORWARD', 'w'),
  ('TECHNICIAN', 'MonoMOT.WB_RETURN_DISPO', 'w'),
  ('TECHNICIAN', 'MonoMOT.TRIP_TO_HOME_ENABLED', 'w'),
  ('TECHNICIAN', 'MonoMOT.MEASUREMENT_ALLOWED', 'w'),
  ('TECHNICIAN', 'MonoMOT.CAN_SET_TASKAPPOINTMENT', 'w'),
  ('TECHNICIAN', 'MonoMOT.APPOINTMENT_BOOKING', 'w'),
  ('TECHNICIAN', 'MonoMOT.START_FIRST_PLANNED_TASK', 'w'),
  ('TECHNICIAN', 'MonoMOT.PREVIEWPDF_REPORT', 'w'),
  ('TECHNICIAN', 'MonoMOT.PREORDERING_MATERIAL', 'w'),
  ('TECHNICIAN', 'MonoMOT.USE_TASK_MATERIALS', 'w'),
  ('TECHNICIAN', 'MonoMOT.MISSING_TASK_MATERIALS', 'w'),
  ('TECHNICIAN', 'MonoMOT.RETURN_TASK_MATERIALS', 'w');

insert into profile_grants values
  ('DISPATCHER', 'MonoMOT.MANAGE_TASK_LIST', 'r'),
  ('DISPATCHER', 'MonoMOT.SWITCH_PROFILE', 'r');

insert into parameters (param_type, param_name, value) values
  ('MonoMOT', 'MATERIALS_LIST_MAX_ELEM', '500'),
  ('MonoMOT', 'UPLOADABLE_FILE_MAX_SIZE_MB', '10');

insert into organization_parameters values
  ('MonoMOT', 'UPLOADABLE_FILE_MAX_SIZE_MB', '20');

insert into scheduler_partitions values
  (1, 'North', '2024-01-01 00:00:00'),
  (2, 'South', '2024-01-01 00:00:00');

insert into sched_part_parameters values
  (1, 'MonoMOT', 'PLANNING_HORIZON_DAYS', '14');

insert into nls_texts values
  ('en', 'AccessDenied', 'Access denied', '2024-01-01 00:00:00'),
  ('en', 'Error', 'Error', '2024-01-01 00:00:00'),
  ('en', 'Warning', 'Warning', '2024-01-01 00:00:00'),
  ('en', 'lo.ok', 'OK', '2024-01-01 00:00:00'),
  ('en', 'lo.no', 'No', '2024-01-01 00:00:00'),
  ('en', 'lo.cancel', 'Cancel', '2024-01-01 00:00:00'),
  ('en', 'Server Error', 'Server error', '2024-01-01 00:00:00'),
  ('en', 'MLTaskList_Title_Scheduled', 'Scheduled tasks', '2024-01-01 00:00:00'),
  ('de', 'AccessDenied', 'Zugriff verweigert', '2024-01-01 00:00:00'),
  ('de', 'Error', 'Fehler', '2024-01-01 00:00:00');

-- The small-data sync (SmallStuffSync): a multiple query whose master rows are the two crc groups
-- of the client, 1 for the data sent every time (grants, texts, alerts ...), 2 for the parameters
-- sent when the client's parameter sync is due. Each sub-query gives its rows the master_id of
-- its group, so that the crc of a group changes when one of its rows does.

-- The bodies of the server's client query streams by their hid (and class id, cid), which the
-- programs fetch through pub/queryStream (Server.cs); a temporary attachment's upload is kept
-- under the hid 'tmp:' || its client id.
create table query_streams (hid text primary key, cid integer, id integer, username text, name text, body blob, received datetime);

-- query FENTEVEX.Sql.QrFakeMultipleMaster.sql.QrFakeMultipleMaster
select 1 as ID, 1 as master_id
union all
select 2, 2

-- query MOT.Sql.sync.QrGrant
select 1 as master_id, grant_name as RoleName, case rights when 'w' then 'RW' else 'R' end as Permission,
  'MonoMOT' as GroupName, grant_name as RoleDescription
from profile_grants where profile = @profile

-- query MOT.Sql.sync.QrResourceLastUsedBarcode
select 1 as master_id, last_used_barcode as LASTUSEDBARCODE from users where username = @username and last_used_barcode is not null

-- query MOT.Sql.sync.QrParameter
select 2 as master_id, param_type as ParamType, param_name as ParamName, value as ParamValue,
  app_sub_type as AppSubType, mapped_param_name as MappedParamName, remapped as Remapped
from parameters

-- query MOT.Sql.sync.QrParameterOrganization
select 2 as master_id, param_type as ParamType, param_name as ParamName, value as ParamValue from organization_parameters

-- query MOT.Sql.sync.QrSchedPartParameter
select 2 as master_id, partition_id as PartitionId, param_type as ParamType, param_name as ParamName, value as ParamValue
from sched_part_parameters

-- query MOT.Sql.sync.QrLanguage
select 2 as master_id, language as Language, country as Country from users where username = @username

-- query FENTEVEX.Sql.sync.QrUser
select 2 as master_id, resource_id as Id, username as Name1, first_name || ' ' || last_name as Description,
  clear_cache_request as ClearCacheRequest, force_password_change as ForcePasswordChange
from users where username = @username

-- query MOT.Sql.sync.QrOfflineStatus
/* The state of the user's last offline switch (OfflineManager waits for state 2, complete). */
select id as ProcessId, 'MOT-OFFLINE' as Process, state as ProcessState, pct as PctComplete, offline as ResourceOffline,
  0 as TimedOut, 0 as ErrorCode, status_text as StatusText
from offline_processes where username = @username and id = (select max(id) from offline_processes where username = @username)
