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

create table application_versions (app_type integer primary key, version text not null, download_url text, mandatory integer not null);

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

-- Lists of values (LOV_SQLITE, a database file): groups by master and group type, their entries
-- (a tree by father_id). A list changed gets a higher hash: the client sends the highest it holds.
-- Other areas add the lists of their screens to these tables.
create table lov_groups (id integer primary key, mastertype text, grouptype text not null, hash integer not null);
create table lov_entries (
  id integer primary key,
  group_id integer not null,
  text text,
  text_it text,
  text_en text,
  text_fr text,
  text_de text,
  code text not null,
  additionalinfo text,
  restrictioncode integer,
  root_id integer,
  father_id integer,
  showsequence integer);

-- Code lists (ENV_CODE_SQLITE, a database file), read by the form fields of list type "EnvCode"
-- (mastertype and codetype of the field); sent when the hash of the rows is not the client's.
create table env_codes (
  id integer primary key,
  mastertype text,
  mastervalue text,
  codetype text not null,
  codevalue text not null,
  caption text not null,
  additionalinfo text,
  showsequence integer not null);

-- The code map (CODE_MAP, a database file), read by the code map fields of the forms (logic
-- name, group in field1); sent whole when a row changed after the client's last sync.
create table code_map (
  id integer primary key,
  logicname text not null,
  field1 text, field2 text, field3 text, field4 text, field5 text,
  field6 text, field7 text, field8 text, field9 text, field10 text,
  codevalue text not null,
  caption text not null,
  additionalinfo text not null default '',
  additionalinfo2 text not null default '',
  additionalinfo3 text not null default '',
  showsequence integer not null default 0,
  changed datetime not null);

-- Corporate login (OpenID Connect, LoginOidc.cs): the identity provider with which the server
-- signs the programs' users in (its issuer address; the server's client id and secret there).
create table oidc_provider (issuer text not null, client_id text not null, client_secret text not null);

-- A corporate login: the SHA-256 hash of the program's secret (hex), the program's address that
-- the browser goes back to, the state and nonce of the sign-in at the provider; once signed in the
-- session opened (token, user, profile); fetched when the program has taken it.
create table oidc_logins (
  hash text primary key,
  return_uri text not null,
  state text not null unique,
  nonce text not null,
  created datetime not null,
  token text,
  username text,
  profile text,
  fetched datetime);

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
  ('TECHNICIAN', 'ADM.SWITCHUSER', 'w'),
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
  ('en', 'lo.yes', 'Yes', '2024-01-01 00:00:00'),
  ('en', 'Mine.YES2', 'Yes', '2024-01-01 00:00:00'),
  ('en', 'Mine.NO2', 'No', '2024-01-01 00:00:00'),
  ('en', 'Mine.CANCEL2', 'Cancel', '2024-01-01 00:00:00'),
  ('en', 'Mine.RETRY2', 'Retry', '2024-01-01 00:00:00'),
  ('en', 'YesOk', 'Yes', '2024-01-01 00:00:00'),
  ('en', 'UseOnlyContextLocation', 'Use only the location of the context', '2024-01-01 00:00:00'),
  ('en', 'geolocationnoaccess', 'The app needs access to the location', '2024-01-01 00:00:00'),
  ('en', 'ar.pusch.opex.pographyStatus', 'Status', '2024-01-01 00:00:00'),
  ('en', 'Server Error', 'Server error', '2024-01-01 00:00:00'),
  ('en', 'MLTaskList_Title_Scheduled', 'Scheduled tasks', '2024-01-01 00:00:00'),
  ('de', 'AccessDenied', 'Zugriff verweigert', '2024-01-01 00:00:00'),
  ('de', 'Error', 'Fehler', '2024-01-01 00:00:00');

-- The identity provider stand-in (stubs/IdentityProvider) at its default address.
insert into oidc_provider values ('http://127.0.0.1:8081', 'evvetra', 'evvetra-secret');

-- The versions that the programs carry (verifyMotVersion, APPUPDATE): the Windows program (135, its
-- assembly's version) and the Android program (140, its package's version name); no download;
-- mandatory: whether the update to a newer version of the row must be made (0: it may be declined).
insert into application_versions values (135, '0.0.0.0', null, 1), (140, '1.0', null, 1);

-- Lists of values of the screens that the jobs open (mastertype, grouptype as the screen asks).
insert into lov_groups values
  (1001, 'TIME_ZONE', 'TIME_ZONE', 1),
  (1002, 'TASK_CONTACT_TYPE', 'TASK_CONTACT_TYPE', 1),
  (1003, 'USER_MANAGEMENT', 'PW_MANAGEMENT', 1),
  (1004, 'SAR', 'TAX', 1),
  (1005, 'SSR', 'PAYMENT_METHOD', 1),
  (1006, 'INVENTORY', 'INVENTORY_ADJUSTMENT', 1),
  (1007, 'INVENTORY', 'SPLIT_VALUE', 1),
  (1008, 'INVENTORY', 'RETURNED_MATERIAL_CODE', 1),
  (1009, 'MATERIAL_QUALIFICATION', 'USAGE', 1),
  (1010, 'RECEIVING_GOOD', 'REASON_CODE', 1),
  (1011, 'DELIVERY_TIMING', 'DELIVERY_TIMING', 1),
  (1012, 'TASKLIST', 'SORT_PLANNING', 1),
  (1013, 'TASKATTACH_TYPE_NAME', 'TASKATTACH_TYPE_NAME', 1),
  (1014, 'MONO_MOT', 'SIGNATURE_SKIP_REASON', 1),
  (1015, 'PREORDERING_MATERIAL', 'STATE', 1),
  (1016, 'PLANNING', 'PLANNING_SLOT_TYPE', 1),
  (1017, 'NETWORKS', 'ABORT_REASON', 1),
  (1018, 'MEASUREMENT', 'REASON', 1),
  (1019, 'UOM', 'UOM', 1);

insert into lov_entries (id, group_id, text, text_en, text_de, code, additionalinfo, showsequence) values
  (10011, 1001, 'Europe/London', 'Europe/London', 'Europa/London', 'Europe/London', null, 1),
  (10012, 1001, 'Europe/Zurich', 'Europe/Zurich', 'Europa/Zürich', 'Europe/Zurich', null, 2),
  (10021, 1002, 'Customer', 'Customer', 'Kunde', '10', null, 1),
  (10022, 1002, 'Site contact', 'Site contact', 'Kontakt vor Ort', '20', null, 2),
  (10031, 1003, 'At least 6 characters, one of them a digit', 'At least 6 characters, one of them a digit', 'Mindestens 6 Zeichen, davon eine Ziffer', 'PW_POLICY', null, 1),
  (10041, 1004, 'VAT 8.1 %', 'VAT 8.1 %', 'MWST 8.1 %', '8.1', null, 1),
  (10051, 1005, 'Cash', 'Cash', 'Bar', 'CASH', null, 1),
  (10052, 1005, 'Card', 'Card', 'Karte', 'CARD', null, 2),
  (10053, 1005, 'Invoice', 'Invoice', 'Rechnung', 'INVOICE', null, 3),
  (10071, 1007, 'New', 'New', 'Neu', 'NEW', null, 1),
  (10072, 1007, 'Used', 'Used', 'Gebraucht', 'USED', null, 2),
  (10081, 1008, 'Wrong part delivered', 'Wrong part delivered', 'Falsches Teil geliefert', 'WRONG', null, 1),
  (10082, 1008, 'Faulty part', 'Faulty part', 'Defektes Teil', 'FAULTY', null, 2),
  (10091, 1009, 'Spare part', 'Spare part', 'Ersatzteil', 'SPARE', null, 1),
  (10092, 1009, 'Consumable', 'Consumable', 'Verbrauchsmaterial', 'CONSUMABLE', null, 2),
  (10111, 1011, 'Next day', 'Next day', 'Nächster Tag', 'NEXT_DAY', null, 1),
  (10112, 1011, 'Standard', 'Standard', 'Standard', 'STANDARD', null, 2),
  (10121, 1012, 'By date', 'By date', 'Nach Datum', 'DATE', null, 1),
  (10122, 1012, 'By distance', 'By distance', 'Nach Entfernung', 'DISTANCE', null, 2),
  (10131, 1013, 'Photo', 'Photo', 'Foto', 'PHOTO', null, 1),
  (10132, 1013, 'Document', 'Document', 'Dokument', 'DOCUMENT', null, 2),
  (10141, 1014, 'Customer not present', 'Customer not present', 'Kunde nicht anwesend', 'NOT_PRESENT', null, 1),
  (10142, 1014, 'Customer refused to sign', 'Customer refused to sign', 'Kunde verweigert Unterschrift', 'REFUSED', null, 2),
  (10151, 1015, 'Ordered', 'Ordered', 'Bestellt', 'ORDERED', null, 1),
  (10152, 1015, 'Delivered', 'Delivered', 'Geliefert', 'DELIVERED', null, 2),
  (10161, 1016, 'Morning', 'Morning', 'Vormittag', '10', null, 1),
  (10162, 1016, 'Afternoon', 'Afternoon', 'Nachmittag', '20', null, 2),
  (10171, 1017, 'Not applicable to this appliance', 'Not applicable to this appliance', 'Für dieses Gerät nicht zutreffend', 'NOT_APPLICABLE', null, 1),
  (10181, 1018, 'Appliance not reachable', 'Appliance not reachable', 'Gerät nicht erreichbar', 'NOT_REACHABLE', null, 1),
  (10191, 1019, 'Piece', 'Piece', 'Stück', 'PCE', null, 1),
  (10192, 1019, 'Metre', 'Metre', 'Meter', 'M', null, 2);

-- Code lists: countries, and the regions of a country (master COUNTRY, master value the country).
insert into env_codes values
  (1, null, null, 'COUNTRY', 'CH', 'Switzerland', null, 1),
  (2, null, null, 'COUNTRY', 'GB', 'United Kingdom', null, 2),
  (3, 'COUNTRY', 'CH', 'REGION', 'ZH', 'Zurich', null, 1),
  (4, 'COUNTRY', 'CH', 'REGION', 'BE', 'Bern', null, 2);

-- The code map of fault codes: group (field1) and component (field2) of each code.
insert into code_map (id, logicname, field1, field2, codevalue, caption, showsequence, changed) values
  (1, 'FAULT_CODE', 'HEATING', 'BOILER', 'F01', 'Boiler does not start', 1, '2024-01-01 00:00:00'),
  (2, 'FAULT_CODE', 'HEATING', 'PUMP', 'F02', 'Pump noise', 2, '2024-01-01 00:00:00'),
  (3, 'FAULT_CODE', 'WASHING', 'DRUM', 'F10', 'Drum does not turn', 1, '2024-01-01 00:00:00');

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

-- query FENTEVEX.Sql.task.sync.QrTaskSyncSetOffline
/* The tasks that the user took offline (goOffline); their data come with the task sync's sub-queries. */
select task_id as Id, 30 as TType from offline_tasks where username = @username
