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
  working_country text);

create table user_profiles (username text not null, profile text not null, position integer not null);

create table profile_grants (profile text not null, grant_name text not null, rights text not null);

create table sessions (
  token text primary key,
  username text not null,
  profile text,
  created datetime not null,
  logged_out datetime);

create table parameters (key text primary key, value text);

create table application_versions (app_type integer primary key, version text not null, download_url text);

create table clock_corrections (guid integer, difference_ms integer, received datetime);

create table log_files (username text, name text, content blob, received datetime);

insert into users values
  ('tech', 'secret', null, 1001, 'Tom', 'Tech', 'P-1001', 'EvveTra Service', 'en', 'GB', 'GB'),
  ('multi', 'secret', null, 1002, 'Mia', 'Multi', 'P-1002', 'EvveTra Service', 'en', 'GB', 'GB'),
  ('otp', 'secret', 'JBSWY3DPEHPK3PXP', 1003, 'Otto', 'Otp', 'P-1003', 'EvveTra Service', 'en', 'GB', 'GB');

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

insert into parameters values
  ('MATERIALS_LIST_MAX_ELEM', '500');

insert into application_versions values
  (135, '0.0.0.0', null),
  (140, '1.0', null);
