-- Tasks area of the server stand-in: the technicians' tasks and everything the task sync, the
-- task lists and the task screens read. Dates are UTC text 'yyyy-MM-dd HH:mm:ss'; the seed sets
-- them relative to today. Flags are 0/1.
--
-- Tables (the workflow area builds on them: status changes write tasks.status, task_works,
-- used_materials / returned_materials / missing_materials, attachments, notices, task_events):
--   task_types            id, names, group, colour; task_type_params (task_type_id, name, value)
--   customers             id, class_id, cust_no, names, address, phones, language
--   appliances            id, class_id, customer_id, parent_id (a tree), numbers, master data, dates
--   tasks                 id, hid, username (the technician it is assigned to, null: none), status
--                         (TaskStatus: 80 assigned, 110 acknowledged, 130 accepted, 140 trip,
--                         150 in work, 160 on hold, 180 completed, 200 closed, 230 pull),
--                         previous_status, task_type_id, customer_id, appliance_id, texts,
--                         priority, external ids, create/call/plan/deadline dates, duration (min),
--                         sched_start/sched_end and task_alloc_id (the planned allocation),
--                         calendar_id (the technician's work day it is planned in: the time area's
--                         time_resource_calendars, 501 today, 502 tomorrow, 503 the day after),
--                         in_workbasket, workbasket_read, is_project_task, project_id, pullable,
--                         plannable (offered to plan, M10), split_from (the task it was split
--                         from), execution location (loc_*), region, closed_dt, changed.
--   task_lists (view)     task_id, username, ttype: the list a task is in for its technician
--                         (10 active, 20 workbasket, 30 scheduled, 40 closed, 50 project; the
--                         order of the case decides); pulled and plannable tasks have no
--                         technician and are in no list.
--   task_contacts         id, task_id, type, names, phones, address
--   attachments           id, owner_id, owner_cid (10007 a task, customers.class_id,
--                         appliances.class_id), task_id, type (10 file), name, path_url, size,
--                         comments, created_by, create_date, printable, content (the file),
--                         deleted (uploaded bodies wait in query_streams, login.sql, under
--                         'tmp:' || the client's id until storeAttachment attaches them).
--   notices               id, task_id, notice_type, text, username, notice_date, contact
--   task_works            a visit of a technician: id, task_id, task_alloc_id, username,
--                         preparation_started (the task accepted, 130, until its trip or work
--                         starts), trip_started, enter_field, work_started, leave_field, travel_time,
--                         work_time (min); the open one (leave_field null) feeds QrTaskSync's
--                         TaskWork* fields.
--   task_material_master  the materials that the task rows name (id, material_key, description,
--                         unit_of_measure, serial_number_managed)
--   used_materials, returned_materials, missing_materials, required_materials: per task, by
--                         material_id; required_instruments: article number, description, qty.
--   report_templates      per task type: id (the entity template id), report_template_id, name,
--                         description, type, source/destination status, flags, form template.
--   service_master        services (QrServiceMaster)
--   project_task_allocs   a technician's project task allocations (status 910 ready, 920 pending
--                         start, 930 in progress), sync key PROJECTTASKLIST
--   appointment_slots     the slots offered for a task's appointment (getPlanningAppointments),
--                         slot_type 10 morning, 20 afternoon; booked once setAppointment took it
--   engineers             service engineers a workbasket task can be forwarded to
--   task_events           every command that changed a task: task_id, username, action, at, detail
--   seed_tasks, seed_task_works, seed_project_task_allocs: the seed's rows, which Tasks.Restore (a test's
--                         precondition) puts back.

create table task_types (
  id integer primary key,
  name text not null,
  short_name text,
  group_name text,
  external_key text,
  name_label text,
  template_color text,
  organization_id integer,
  task_template_id integer,
  show_planned_time integer default 1);

create table task_type_params (task_type_id integer not null, name text not null, value text);

create table customers (
  id integer primary key,
  class_id integer not null default 10011,
  cust_no text,
  name text,
  name2 text,
  description text,
  street text,
  zip_code text,
  city text,
  phone text,
  phone2 text,
  email text,
  fax text,
  language text);

create table appliances (
  id integer primary key,
  class_id integer not null default 10054,
  customer_id integer,
  parent_id integer,
  description text,
  appliance_no text,
  serial_no text,
  device_no text,
  external_key text,
  am_description text,
  main_group text,
  product_family text,
  location_description text,
  installation_date datetime,
  last_service_date datetime,
  next_service_date datetime);

create table tasks (
  id integer primary key,
  hid text not null,
  username text,
  status integer not null,
  previous_status integer,
  sub_state_name text,
  task_type_id integer not null,
  customer_id integer,
  appliance_id integer,
  description text,
  short_description text,
  info text,
  priority integer default 2,
  priority_name text default 'Normal',
  external_id text,
  external_id1 text,
  external_id2 text,
  create_dt datetime,
  call_dt datetime not null,
  plan_dt datetime,
  deadline_dt datetime,
  sched_start datetime,
  sched_end datetime,
  duration integer,
  task_alloc_id integer,
  calendar_id integer,
  in_workbasket integer not null default 0,
  workbasket_read integer not null default 0,
  is_project_task integer not null default 0,
  project_id integer,
  project_name text,
  pullable integer not null default 0,
  plannable integer not null default 0,
  appointment_booked integer not null default 0,
  appointment_done integer not null default 0,
  split_allowed integer not null default 1,
  split_from integer,
  loc_name text,
  loc_first_name text,
  loc_last_name text,
  loc_street text,
  loc_house_nr text,
  loc_zip text,
  loc_city text,
  loc_country text,
  loc_phone text,
  loc_email text,
  latitude real,
  longitude real,
  region text,
  closed_dt datetime,
  changed datetime);

create view task_lists as
  select id as task_id, username,
    case
      when status in (110, 130, 140, 145, 150) then 10
      when in_workbasket = 1 then 20
      when status in (180, 200) then 40
      when is_project_task = 1 then 50
      when status in (80, 160, 170) then 30
    end as ttype
  from tasks
  where username is not null;

create table task_contacts (
  id integer primary key,
  task_id integer not null,
  type integer not null default 10,
  reference text,
  job_title text,
  title text,
  first_name text,
  last_name text,
  name text,
  phone text,
  phone2 text,
  email text,
  street text,
  house_nr text,
  zip_code text,
  city text,
  country_code text,
  language text);

create table attachments (
  id integer primary key autoincrement,
  owner_id integer not null,
  owner_cid integer not null,
  task_id integer,
  type integer not null default 10,
  type_name text default 'File',
  name text,
  path_url text,
  comments text,
  size integer,
  created_by text,
  create_date datetime,
  printable integer not null default 0,
  reference text,
  external_id text,
  content blob,
  deleted integer not null default 0);


create table notices (
  id integer primary key,
  task_id integer not null,
  notice_type integer not null default 10,
  text text,
  username text,
  notice_date datetime,
  contact_name text,
  contact_phone text,
  duration integer);

create table task_works (
  id integer primary key autoincrement,
  task_id integer not null,
  task_alloc_id integer,
  username text not null,
  preparation_started datetime,
  trip_started datetime,
  enter_field datetime,
  work_started datetime,
  leave_field datetime,
  travel_time integer not null default 0,
  work_time integer not null default 0);

create table task_material_master (
  id integer primary key,
  material_key text not null,
  description text,
  unit_of_measure text default 'PCE',
  serial_number_managed integer not null default 0);

create table used_materials (
  id integer primary key autoincrement,
  task_id integer not null,
  material_id integer not null,
  quantity integer not null,
  serial_nr text,
  batch_nr text,
  consumption_text text);

create table returned_materials (
  id integer primary key autoincrement,
  task_id integer not null,
  material_id integer not null,
  quantity integer not null,
  serial_nr text,
  reason_code integer,
  error_description text,
  equipment_state integer);

create table missing_materials (
  id integer primary key autoincrement,
  task_id integer not null,
  material_id integer not null,
  quantity integer not null,
  remarks text);

create table required_materials (
  id integer primary key autoincrement,
  task_id integer not null,
  material_id integer not null,
  quantity integer not null,
  description text,
  delivery_mode integer not null default 0,
  serial_number text,
  comments text);

create table required_instruments (
  id integer primary key autoincrement,
  task_id integer not null,
  article_number text not null,
  article_description text,
  quantity integer not null default 1);

create table report_templates (
  id integer primary key,
  task_type_id integer not null,
  report_template_id integer not null,
  name text,
  description text,
  type integer not null default 10,
  source_status integer,
  destination_status integer,
  mandatory integer not null default 0,
  signature integer not null default 0,
  signature_mandatory integer not null default 0,
  printable integer not null default 0,
  multi_copies integer not null default 0,
  allow_pending integer not null default 0,
  allow_partial integer not null default 0,
  mot_template integer not null default 1,
  mot_instance integer not null default 0,
  form_template_id integer,
  show_sequence integer not null default 0);

create table service_master (
  id integer primary key,
  key text not null,
  description text,
  unit_of_measure text,
  duration real,
  unit_price text,
  price_currency text,
  active integer not null default 1,
  task_type_id integer,
  sync_date datetime not null);

create table project_task_allocs (
  id integer primary key,
  task_id integer not null,
  username text not null,
  status integer not null,
  planned_start datetime,
  planned_end datetime,
  planned_duration_min integer,
  consumed_duration_min integer not null default 0);

create table appointment_slots (
  id integer primary key autoincrement,
  task_id integer not null,
  start_dt datetime not null,
  end_dt datetime not null,
  slot_type integer not null default 10,
  booked integer not null default 0);

create table engineers (
  id integer primary key,
  username text not null,
  first_name text,
  last_name text,
  mobile text,
  working_region text,
  active integer not null default 1);

create table task_events (
  id integer primary key autoincrement,
  task_id integer,
  username text,
  action text not null,
  at datetime not null,
  detail text);

-- Seed ----------------------------------------------------------------------------------------

insert into task_types values
  (1, 'Repair', 'REP', 'SERVICE', 'REPAIR', 'Repair', '#3366CC', 1, 1, 1),
  (2, 'Maintenance', 'MNT', 'SERVICE', 'MAINT', 'Maintenance', '#339966', 1, 2, 1),
  (3, 'Installation', 'INS', 'PROJECT', 'INSTALL', 'Installation', '#CC6633', 1, 3, 1);

insert into task_type_params values
  (1, 'MIN_WORK_TIME', '5'),
  (2, 'MIN_WORK_TIME', '10');

insert into customers values
  (2001, 10011, 'C-2001', 'Berger', 'Anna', 'Private customer', 'Lindenweg 4', '8001', 'Zurich', '+41 44 100 20 01', null, 'anna.berger@example.org', null, 'de'),
  (2002, 10011, 'C-2002', 'Keller AG', 'Facility Management', 'Business customer', 'Industriestrasse 12', '8400', 'Winterthur', '+41 52 200 20 02', '+41 79 200 20 02', 'service@keller.example.org', null, 'de'),
  (2003, 10011, 'C-2003', 'Rossi', 'Marco', 'Private customer', 'Via Roma 8', '6900', 'Lugano', '+41 91 300 20 03', null, 'marco.rossi@example.org', null, 'it');

insert into appliances values
  (3001, 10054, 2001, null, 'Washing machine WM 800', 'A-3001', 'SN-WM800-1234', 'D-3001', 'WM800', 'Washing machine 8 kg', 'LAUNDRY', 'Washing', 'Basement', '2019-03-01 00:00:00', '2023-05-10 00:00:00', null),
  (3002, 10054, 2002, null, 'Heat pump HP 12', 'A-3002', 'SN-HP12-5678', 'D-3002', 'HP12', 'Heat pump 12 kW', 'HEATING', 'Heating', 'Technical room', '2020-09-15 00:00:00', '2024-01-20 00:00:00', null),
  (3003, 10054, 2002, 3002, 'Circulation pump', 'A-3003', 'SN-CP-0042', null, 'CP1', 'Circulation pump', 'HEATING', 'Heating', 'Technical room', '2020-09-15 00:00:00', null, null),
  (3004, 10054, 2003, null, 'Dishwasher DW 60', 'A-3004', 'SN-DW60-9012', 'D-3004', 'DW60', 'Dishwasher 60 cm', 'KITCHEN', 'Dishwashing', 'Kitchen', '2021-06-01 00:00:00', null, null);

-- The technician's tasks: one active (accepted), three planned and one on hold, two in the
-- workbasket (one on hold, one ready), one closed, one project task (ready); two pullable and two
-- plannable tasks of nobody; one task of another technician.
insert into tasks (id, hid, username, status, previous_status, task_type_id, customer_id, appliance_id, description, short_description, info, priority, priority_name,
    external_id, external_id1, external_id2, create_dt, call_dt, plan_dt, deadline_dt, sched_start, sched_end, duration, task_alloc_id,
    in_workbasket, workbasket_read, is_project_task, project_id, project_name, pullable, plannable,
    loc_name, loc_first_name, loc_last_name, loc_street, loc_house_nr, loc_zip, loc_city, loc_country, loc_phone, loc_email, latitude, longitude, region, closed_dt)
values
  (1101, 'H1101', 'tech', 130, 110, 1, 2001, 3001, 'Washing machine does not drain', 'No drain', 'Customer at home from 8:00', 1, 'High',
    'E-1101', 'SO-1101', 'WO-1101', datetime('now', '-2 days'), datetime('now', '-2 days'), datetime('now', 'start of day', '+8 hours'), datetime('now', 'start of day', '+1 day'),
    datetime('now', 'start of day', '+8 hours'), datetime('now', 'start of day', '+9 hours'), 60, 7101,
    0, 0, 0, null, null, 0, 0,
    'Berger', 'Anna', 'Berger', 'Lindenweg', '4', '8001', 'Zurich', 'CH', '+41 44 100 20 01', 'anna.berger@example.org', 47.3769, 8.5417, 'ZH', null),
  (1102, 'H1102', 'tech', 80, null, 2, 2002, 3002, 'Yearly maintenance of the heat pump', 'Heat pump maintenance', null, 2, 'Normal',
    'E-1102', 'SO-1102', 'WO-1102', datetime('now', '-5 days'), datetime('now', '-5 days'), datetime('now', 'start of day', '+10 hours'), datetime('now', 'start of day', '+3 days'),
    datetime('now', 'start of day', '+10 hours'), datetime('now', 'start of day', '+12 hours'), 120, 7102,
    0, 0, 0, null, null, 0, 0,
    'Keller AG', 'Peter', 'Keller', 'Industriestrasse', '12', '8400', 'Winterthur', 'CH', '+41 52 200 20 02', 'service@keller.example.org', 47.4988, 8.7237, 'ZH', null),
  (1103, 'H1103', 'tech', 80, null, 1, 2003, 3004, 'Dishwasher leaks water', 'Leaking dishwasher', null, 2, 'Normal',
    'E-1103', 'SO-1103', 'WO-1103', datetime('now', '-1 days'), datetime('now', '-1 days'), datetime('now', 'start of day', '+1 day', '+9 hours'), datetime('now', 'start of day', '+4 days'),
    datetime('now', 'start of day', '+1 day', '+9 hours'), datetime('now', 'start of day', '+1 day', '+10 hours'), 60, 7103,
    0, 0, 0, null, null, 0, 0,
    'Rossi', 'Marco', 'Rossi', 'Via Roma', '8', '6900', 'Lugano', 'CH', '+41 91 300 20 03', 'marco.rossi@example.org', 46.0037, 8.9511, 'TI', null),
  (1104, 'H1104', 'tech', 80, null, 2, 2001, 3001, 'Check of the washing machine after repair', 'Follow-up check', null, 3, 'Low',
    'E-1104', 'SO-1104', 'WO-1104', datetime('now', '-1 days'), datetime('now', '-1 days'), datetime('now', 'start of day', '+2 days', '+8 hours'), datetime('now', 'start of day', '+6 days'),
    datetime('now', 'start of day', '+2 days', '+8 hours'), datetime('now', 'start of day', '+2 days', '+9 hours'), 30, 7104,
    0, 0, 0, null, null, 0, 0,
    'Berger', 'Anna', 'Berger', 'Lindenweg', '4', '8001', 'Zurich', 'CH', '+41 44 100 20 01', 'anna.berger@example.org', 47.3769, 8.5417, 'ZH', null),
  (1105, 'H1105', 'tech', 160, 150, 1, 2002, 3002, 'Heat pump loses pressure, waiting for the part', 'Pressure loss', null, 2, 'Normal',
    'E-1105', 'SO-1105', 'WO-1105', datetime('now', '-6 days'), datetime('now', '-6 days'), datetime('now', 'start of day', '-1 days', '+10 hours'), datetime('now', 'start of day', '+5 days'),
    null, null, 60, 7105,
    0, 0, 0, null, null, 0, 0,
    'Keller AG', 'Peter', 'Keller', 'Industriestrasse', '12', '8400', 'Winterthur', 'CH', '+41 52 200 20 02', 'service@keller.example.org', 47.4988, 8.7237, 'ZH', null),
  (1201, 'H1201', 'tech', 160, 150, 1, 2002, 3003, 'Circulation pump noisy', 'Noisy pump', null, 2, 'Normal',
    'E-1201', 'SO-1201', 'WO-1201', datetime('now', '-3 days'), datetime('now', '-3 days'), null, datetime('now', 'start of day', '+5 days'),
    null, null, 45, null,
    1, 1, 0, null, null, 0, 0,
    'Keller AG', 'Peter', 'Keller', 'Industriestrasse', '12', '8400', 'Winterthur', 'CH', '+41 52 200 20 02', 'service@keller.example.org', 47.4988, 8.7237, 'ZH', null),
  (1202, 'H1202', 'tech', 60, null, 1, 2003, 3004, 'Dishwasher shows error E24', 'Error E24', null, 2, 'Normal',
    'E-1202', 'SO-1202', 'WO-1202', datetime('now', '-1 hours'), datetime('now', '-1 hours'), null, datetime('now', 'start of day', '+7 days'),
    null, null, 45, null,
    1, 0, 0, null, null, 0, 0,
    'Rossi', 'Marco', 'Rossi', 'Via Roma', '8', '6900', 'Lugano', 'CH', '+41 91 300 20 03', 'marco.rossi@example.org', 46.0037, 8.9511, 'TI', null),
  (1301, 'H1301', 'tech', 200, 180, 1, 2001, 3001, 'Door seal of the washing machine replaced', 'Door seal', null, 2, 'Normal',
    'E-1301', 'SO-1301', 'WO-1301', datetime('now', '-10 days'), datetime('now', '-10 days'), datetime('now', 'start of day', '-3 days', '+8 hours'), datetime('now', 'start of day', '-1 days'),
    datetime('now', 'start of day', '-3 days', '+8 hours'), datetime('now', 'start of day', '-3 days', '+9 hours'), 60, 7301,
    0, 0, 0, null, null, 0, 0,
    'Berger', 'Anna', 'Berger', 'Lindenweg', '4', '8001', 'Zurich', 'CH', '+41 44 100 20 01', 'anna.berger@example.org', 47.3769, 8.5417, 'ZH', datetime('now', 'start of day', '-3 days', '+9 hours')),
  (1401, 'H1401', 'tech', 60, null, 3, 2002, 3002, 'Install the second heat pump (project Keller)', 'Heat pump installation', null, 2, 'Normal',
    'E-1401', 'SO-1401', 'WO-1401', datetime('now', '-20 days'), datetime('now', '-20 days'), datetime('now', 'start of day', '+13 hours'), datetime('now', 'start of day', '+14 days'),
    datetime('now', 'start of day', '+13 hours'), datetime('now', 'start of day', '+17 hours'), 240, 7401,
    0, 0, 1, 801, 'Keller heat pumps', 0, 0,
    'Keller AG', 'Peter', 'Keller', 'Industriestrasse', '12', '8400', 'Winterthur', 'CH', '+41 52 200 20 02', 'service@keller.example.org', 47.4988, 8.7237, 'ZH', null),
  (1501, 'H1501', null, 230, null, 1, 2003, 3004, 'Dishwasher does not start', 'No start', null, 2, 'Normal',
    'E-1501', 'SO-1501', 'WO-1501', datetime('now', '-1 days'), datetime('now', '-1 days'), null, datetime('now', 'start of day', '+3 days'),
    null, null, 60, null,
    0, 0, 0, null, null, 1, 0,
    'Rossi', 'Marco', 'Rossi', 'Via Roma', '8', '6900', 'Lugano', 'CH', '+41 91 300 20 03', 'marco.rossi@example.org', 46.0037, 8.9511, 'TI', null),
  (1502, 'H1502', null, 230, null, 2, 2001, 3001, 'Descale the washing machine', 'Descaling', null, 3, 'Low',
    'E-1502', 'SO-1502', 'WO-1502', datetime('now', '-2 days'), datetime('now', '-2 days'), null, datetime('now', 'start of day', '+6 days'),
    null, null, 30, null,
    0, 0, 0, null, null, 1, 0,
    'Berger', 'Anna', 'Berger', 'Lindenweg', '4', '8001', 'Zurich', 'CH', '+41 44 100 20 01', 'anna.berger@example.org', 47.3769, 8.5417, 'ZH', null),
  (1601, 'H1601', null, 60, null, 2, 2002, 3002, 'Check the heat pump pressure', 'Pressure check', null, 2, 'Normal',
    'E-1601', 'SO-1601', 'WO-1601', datetime('now', '-4 days'), datetime('now', '-4 days'), datetime('now', 'start of day', '+15 hours'), datetime('now', 'start of day', '+2 days'),
    null, null, 30, null,
    0, 0, 0, null, null, 0, 1,
    'Keller AG', 'Peter', 'Keller', 'Industriestrasse', '12', '8400', 'Winterthur', 'CH', '+41 52 200 20 02', 'service@keller.example.org', 47.4988, 8.7237, 'ZH', null),
  (1602, 'H1602', null, 60, null, 1, 2003, 3004, 'Replace the dishwasher pump', 'Pump replacement', null, 1, 'High',
    'E-1602', 'SO-1602', 'WO-1602', datetime('now', '-4 days'), datetime('now', '-4 days'), datetime('now', 'start of day', '+11 hours'), datetime('now', 'start of day', '+3 days'),
    null, null, 90, null,
    0, 0, 0, null, null, 0, 1,
    'Rossi', 'Marco', 'Rossi', 'Via Roma', '8', '6900', 'Lugano', 'CH', '+41 91 300 20 03', 'marco.rossi@example.org', 46.0037, 8.9511, 'TI', null),
  (1701, 'H1701', 'multi', 80, null, 1, 2001, 3001, 'Washing machine noisy when spinning', 'Noisy spin', null, 2, 'Normal',
    'E-1701', 'SO-1701', 'WO-1701', datetime('now', '-1 days'), datetime('now', '-1 days'), datetime('now', 'start of day', '+1 day', '+11 hours'), datetime('now', 'start of day', '+2 days'),
    datetime('now', 'start of day', '+1 day', '+11 hours'), datetime('now', 'start of day', '+1 day', '+12 hours'), 60, 7701,
    0, 0, 0, null, null, 0, 0,
    'Berger', 'Anna', 'Berger', 'Lindenweg', '4', '8001', 'Zurich', 'CH', '+41 44 100 20 01', 'anna.berger@example.org', 47.3769, 8.5417, 'ZH', null);

update tasks set changed = create_dt;
update tasks set calendar_id = case date(sched_start) when date('now') then 501 when date('now', '+1 day') then 502 when date('now', '+2 days') then 503 end
  where username = 'tech';

-- The grants of the task jobs that the login area's technician does not hold yet.
insert into profile_grants values
  ('TECHNICIAN', 'MonoMOT.ENABLE_START_FUTURE_TASK', 'w'),
  ('TECHNICIAN', 'MonoMOT.WC_SERVICEDOCS_QR_ENABLED', 'w');

insert into task_contacts (id, task_id, type, reference, job_title, title, first_name, last_name, name, phone, phone2, email, street, house_nr, zip_code, city, country_code, language) values
  (4101, 1101, 10, 'Owner', null, 'Mrs', 'Anna', 'Berger', 'Anna Berger', '+41 44 100 20 01', '+41 79 100 20 01', 'anna.berger@example.org', 'Lindenweg', '4', '8001', 'Zurich', 'CH', 'de'),
  (4102, 1102, 10, 'Facility manager', 'Facility manager', 'Mr', 'Peter', 'Keller', 'Peter Keller', '+41 52 200 20 02', '+41 79 200 20 02', 'service@keller.example.org', 'Industriestrasse', '12', '8400', 'Winterthur', 'CH', 'de'),
  (4103, 1103, 10, 'Owner', null, 'Mr', 'Marco', 'Rossi', 'Marco Rossi', '+41 91 300 20 03', null, 'marco.rossi@example.org', 'Via Roma', '8', '6900', 'Lugano', 'CH', 'it'),
  (4104, 1104, 10, 'Owner', null, 'Mrs', 'Anna', 'Berger', 'Anna Berger', '+41 44 100 20 01', null, 'anna.berger@example.org', 'Lindenweg', '4', '8001', 'Zurich', 'CH', 'de'),
  (4201, 1201, 10, 'Facility manager', 'Facility manager', 'Mr', 'Peter', 'Keller', 'Peter Keller', '+41 52 200 20 02', null, 'service@keller.example.org', 'Industriestrasse', '12', '8400', 'Winterthur', 'CH', 'de'),
  (4202, 1202, 10, 'Owner', null, 'Mr', 'Marco', 'Rossi', 'Marco Rossi', '+41 91 300 20 03', null, 'marco.rossi@example.org', 'Via Roma', '8', '6900', 'Lugano', 'CH', 'it'),
  (4401, 1401, 10, 'Project lead', 'Project lead', 'Mrs', 'Eva', 'Keller', 'Eva Keller', '+41 52 200 20 09', null, 'eva.keller@keller.example.org', 'Industriestrasse', '12', '8400', 'Winterthur', 'CH', 'de');

-- A checklist on the active task and a photo note on the customer; the closed task keeps its report.
insert into attachments (id, owner_id, owner_cid, task_id, type, type_name, name, path_url, comments, size, created_by, create_date, printable, content) values
  (5101, 1101, 10007, 1101, 10, 'File', 'checklist.txt', 'checklist.txt', 'Drain pump checklist', 44, 'dispatch', datetime('now', '-2 days'), 1,
    cast('1. Check the filter' || char(10) || '2. Check the drain pump' || char(10) as blob)),
  (5102, 2001, 10011, 1101, 10, 'File', 'access.txt', 'access.txt', 'How to reach the basement', 28, 'dispatch', datetime('now', '-2 days'), 0,
    cast('Key at the neighbour, no. 6' || char(10) as blob)),
  (5103, 3002, 10054, 1102, 10, 'File', 'hp12-manual.txt', 'hp12-manual.txt', 'Service manual excerpt', 33, 'dispatch', datetime('now', '-5 days'), 0,
    cast('HP 12: check pressure 1.5-2.0 bar' || char(10) as blob)),
  (5104, 1102, 10007, 1102, 10, 'File', 'last-report.txt', 'last-report.txt', 'Report of the last maintenance', 23, 'dispatch', datetime('now', '-5 days'), 1,
    cast('All values within range' || char(10) as blob));
update attachments set size = length(content);

insert into notices (id, task_id, notice_type, text, username, notice_date, contact_name, contact_phone, duration) values
  (6101, 1101, 10, 'Customer reports water left in the drum after each wash.', 'dispatch', datetime('now', '-2 days'), 'Anna Berger', '+41 44 100 20 01', null),
  (6102, 1101, 20, 'Parking in front of the house is allowed.', 'dispatch', datetime('now', '-1 days'), null, null, null),
  (6103, 1102, 10, 'Access to the technical room through the loading dock.', 'dispatch', datetime('now', '-5 days'), 'Peter Keller', '+41 52 200 20 02', null),
  (6201, 1201, 10, 'Pump is loud at night.', 'dispatch', datetime('now', '-3 days'), 'Peter Keller', '+41 52 200 20 02', null);

-- Visits: the closed task's visit and an earlier visit of the active task.
insert into task_works (id, task_id, task_alloc_id, username, trip_started, enter_field, work_started, leave_field, travel_time, work_time) values
  (7901, 1301, 7301, 'tech', datetime('now', 'start of day', '-3 days', '+7 hours', '+40 minutes'), datetime('now', 'start of day', '-3 days', '+8 hours'),
    datetime('now', 'start of day', '-3 days', '+8 hours'), datetime('now', 'start of day', '-3 days', '+9 hours'), 20, 60),
  (7902, 1101, 7101, 'tech', datetime('now', 'start of day', '-1 days', '+13 hours', '+30 minutes'), datetime('now', 'start of day', '-1 days', '+14 hours'),
    datetime('now', 'start of day', '-1 days', '+14 hours'), datetime('now', 'start of day', '-1 days', '+14 hours', '+45 minutes'), 30, 45);
-- The active task's visit of today: accepted (130), in the field and preparing, no trip yet.
insert into task_works (id, task_id, task_alloc_id, username, preparation_started, enter_field) values
  (7903, 1101, 7101, 'tech', datetime('now', '-30 minutes'), datetime('now', '-30 minutes'));

insert into task_material_master (id, material_key, description, unit_of_measure, serial_number_managed) values
  (8001, 'P-100', 'Drain pump WM 800', 'PCE', 1),
  (8002, 'S-200', 'Door seal WM 800', 'PCE', 0),
  (8003, 'F-300', 'Lint filter', 'PCE', 0),
  (8004, 'V-400', 'Pressure valve HP 12', 'PCE', 0),
  (8005, 'G-500', 'Glycol 5 l', 'L', 0);

insert into used_materials (task_id, material_id, quantity, serial_nr) values
  (1301, 8002, 1, null),
  (1101, 8003, 1, null);
insert into returned_materials (task_id, material_id, quantity, serial_nr, reason_code, error_description, equipment_state) values
  (1301, 8002, 1, null, 10, 'Seal torn', 20);
insert into missing_materials (task_id, material_id, quantity, remarks) values
  (1101, 8001, 1, 'Drain pump not in the van');

insert into required_materials (task_id, material_id, quantity, description, delivery_mode, comments) values
  (1101, 8001, 1, 'Drain pump WM 800', 0, 'Bring the new type'),
  (1101, 8003, 1, 'Lint filter', 0, null),
  (1102, 8004, 1, 'Pressure valve HP 12', 0, null),
  (1102, 8005, 2, 'Glycol 5 l', 0, null),
  (1401, 8004, 2, 'Pressure valve HP 12', 0, null);

insert into required_instruments (task_id, article_number, article_description, quantity) values
  (1101, 'I-10', 'Multimeter', 1),
  (1102, 'I-20', 'Pressure gauge', 1),
  (1102, 'I-30', 'Leak detector', 1),
  (1401, 'I-20', 'Pressure gauge', 2);

-- One work report for each task type, filled at completion; no form template (the MOT's own
-- report), so the task sync asks for no form.
insert into report_templates (id, task_type_id, report_template_id, name, description, type, source_status, destination_status, mandatory, signature, signature_mandatory, printable, mot_template, show_sequence) values
  (9101, 1, 320, 'WorkReport', 'Work report', 320, 150, 180, 0, 1, 0, 1, 1, 1),
  (9102, 2, 320, 'WorkReport', 'Work report', 320, 150, 180, 0, 1, 0, 1, 1, 1),
  (9103, 3, 320, 'WorkReport', 'Work report', 320, 150, 180, 0, 1, 0, 1, 1, 1);

insert into service_master (id, key, description, unit_of_measure, duration, unit_price, price_currency, active, task_type_id, sync_date) values
  (9501, 'SRV-TRAVEL', 'Travel flat rate', 'FLAT', 0, '45.00', 'CHF', 1, null, datetime('now', '-30 days')),
  (9502, 'SRV-WORK', 'Work per hour', 'H', 60, '120.00', 'CHF', 1, null, datetime('now', '-30 days')),
  (9503, 'SRV-MAINT', 'Maintenance flat rate', 'FLAT', 90, '180.00', 'CHF', 1, 2, datetime('now', '-30 days'));

insert into project_task_allocs (id, task_id, username, status, planned_start, planned_end, planned_duration_min, consumed_duration_min) values
  (9601, 1401, 'tech', 910, datetime('now', 'start of day', '+13 hours'), datetime('now', 'start of day', '+17 hours'), 240, 0);

insert into appointment_slots (task_id, start_dt, end_dt, slot_type) values
  (1201, datetime('now', 'start of day', '+1 day', '+8 hours'), datetime('now', 'start of day', '+1 day', '+10 hours'), 10),
  (1201, datetime('now', 'start of day', '+1 day', '+13 hours'), datetime('now', 'start of day', '+1 day', '+15 hours'), 20),
  (1202, datetime('now', 'start of day', '+2 days', '+8 hours'), datetime('now', 'start of day', '+2 days', '+10 hours'), 10),
  (1103, datetime('now', 'start of day', '+3 days', '+8 hours'), datetime('now', 'start of day', '+3 days', '+10 hours'), 10),
  (1103, datetime('now', 'start of day', '+3 days', '+13 hours'), datetime('now', 'start of day', '+3 days', '+15 hours'), 20);

insert into engineers (id, username, first_name, last_name, mobile, working_region, active) values
  (1001, 'tech', 'Tom', 'Tech', '+41 79 100 10 01', 'ZH', 1),
  (1002, 'multi', 'Mia', 'Multi', '+41 79 100 10 02', 'ZH', 1),
  (1004, 'sara', 'Sara', 'Service', '+41 79 100 10 04', 'TI', 1),
  (1005, 'old', 'Otto', 'Old', null, 'ZH', 0);

-- The seed's rows of the tables that the task commands change, which Tasks.Restore puts back.
create table seed_tasks as select * from tasks;
create table seed_task_works as select * from task_works;
create table seed_project_task_allocs as select * from project_task_allocs;

-- Queries --------------------------------------------------------------------------------------

-- query MOT.Sql.task.sync.QrTaskSyncSet
-- The technician's lists that the flags ask for (30 scheduled, 20 workbasket, 50 project,
-- 40 closed), with the tasks that taskIDs names added (or, in exclude mode, taken out).
select l.task_id as Id, l.ttype as TType
from task_lists l
where l.username = @username and l.ttype <> 10
  and ((l.ttype = 30 and @scheduled = 1) or (l.ttype = 20 and @workbasket = 1) or (l.ttype = 50 and @project = 1) or (l.ttype = 40 and @closed = 1)
       or (@taskIdsPolicyEnabled = 1 and @excludeMode = 0 and ',' || @taskIDs || ',' like '%,' || l.task_id || ',%'))
  and not (@taskIdsPolicyEnabled = 1 and @excludeMode = 1 and ',' || @taskIDs || ',' like '%,' || l.task_id || ',%')

-- query MOT.Sql.task.sync.QrTaskSyncSet.held
-- The technician's tasks in any list: one that the client holds and that the set above was not
-- asked for (the active task, which QrTaskSyncSetActive synchronises) is not answered as gone.
select task_id as Id from task_lists where username = @username

-- query MOT.Sql.task.sync.QrTaskSyncSetActive
select task_id as Id, ttype as TType from task_lists where username = @username and ttype = 10

-- query FENTEVEX.Sql.task.sync.QrTaskSyncSetPull
select id as Id, 30 as TType from tasks where username is null and pullable = 1 and status = 230

-- query MOT.Sql.task.sync.QrGetTask
select id as Id, 30 as TType from tasks where id = @taskId and (@hid is null or @hid = '' or hid = @hid)

-- query MOT.Sql.task.sync.QrGetTasksByIds
-- In the order of the ids asked for.
select id as Id, 30 as TType from tasks where ',' || @taskIds || ',' like '%,' || id || ',%'
order by instr(',' || @taskIds || ',', ',' || id || ',')

-- query MOT.Sql.task.sync.QrTaskSync
select t.id as master_id, t.hid as THID, 10007 as Cid, t.status as Status, coalesce(t.previous_status, 0) as PreviousStatus, t.sub_state_name as SubStateName,
  t.description as Description, t.short_description as ShortDescription, t.info as InfoMot, t.info as InfoMotTaskList,
  t.priority as Priority, t.priority_name as PriorityName, t.external_id as ExternalId, t.external_id1 as ExternalId1, t.external_id2 as ExternalId2,
  t.create_dt as CreateDt, t.call_dt as CallDt, t.plan_dt as PlanDt, t.deadline_dt as DeadlineDt, t.duration as Duration, 'dispatch' as CreateUser,
  t.in_workbasket as InWorkbasket, t.workbasket_read as InWorkBasketRead, 1 as WorkBasketEnabled,
  t.is_project_task as IsProjectTask, t.project_id as ProjectId, t.project_name as PROJECTNAME,
  1 as OnHoldAllowed, 1 as Parkable, t.split_allowed as SplitAllowed, t.appointment_booked as AppointmentBooked, t.appointment_done as AppointmentDone,
  ty.id as TaskTypeId, ty.name as TaskTypeName, ty.short_name as TaskTypeShortName, ty.group_name as TaskTypeGroupName,
  ty.external_key as TaskTypeExternalKey, ty.external_key as TaskTypeExtKey, ty.name_label as TaskTypeNameLabel, ty.template_color as TemplateColor,
  ty.organization_id as TaskTypeOrganizationId, ty.task_template_id as TaskTemplateId, ty.task_template_id as TemplateId, ty.show_planned_time as ShowPlannedTime,
  t.sched_start as TaskAllocSchedStart, t.sched_end as TaskAllocSchedEnd, t.duration as TaskAllocDuration,
  case when t.sched_start is null then null else coalesce(t.calendar_id, t.task_alloc_id) end as TaskAllocCalId,
  case when t.sched_start is null then null else datetime(t.sched_start, 'start of day', '+8 hours') end as TaskAllocCalStart,
  case when t.sched_start is null then null else datetime(t.sched_start, 'start of day', '+17 hours') end as TaskAllocCalEnd,
  case when t.sched_start is null then null else t.region end as TaskAllocCalRegion,
  t.task_alloc_id as TASKALLOCID, case when t.task_alloc_id is null then null else 10008 end as TASKALLOCCID,
  t.region as RegionId, t.region as RegionalExternalId, t.loc_name as ExecLocLocName, c.description as ExecLocDescription, 3 as ExecLocType,
  t.loc_name as ExecLocCustName, t.loc_first_name as ExecLocCustFirstName, t.loc_last_name as ExecLocCustLastName,
  t.loc_street as ExecLocCustStreet, t.loc_house_nr as ExecLocCustHouseNr, t.loc_zip as ExecLocCustZipCode, t.loc_city as ExecLocCustCity,
  t.loc_country as ExecLocCustCountryCode, t.loc_phone as ExecLocCustPhone, t.loc_email as ExecLocCustEmail, c.language as ExecLocCustLanguage,
  t.latitude as ExecLocGeoLat, t.longitude as ExecLocGeoLon, case when t.latitude is null then 0 else 1 end as Geolocalized,
  w.enter_field as TaskWorkEnterField, w.leave_field as TaskWorkLeaveField, w.trip_started as TaskWorkTripStarted, w.trip_started as TaskWorkFirstTripStart,
  w.work_started as TaskWorkWorkStarted, w.work_started as TaskWorkFirstWorkStart, coalesce(w.travel_time, 0) as TaskWorkTravelTime,
  coalesce(w.work_time, 0) as TaskWorkWorktime, w.task_alloc_id as TWTASKALLOCID, w.preparation_started as TaskWorkPreparationstarted
from tasks t
join task_types ty on ty.id = t.task_type_id
left join customers c on c.id = t.customer_id
left join task_works w on w.id = (select max(id) from task_works o where o.task_id = t.id and o.leave_field is null)

-- query FENTEVEX.Sql.task.sync.QrTimeConstraint
select id as master_id, 10 as Type, deadline_dt as TimeLimit from tasks where deadline_dt is not null

-- query FENTEVEX.Sql.task.sync.QrTaskTypeParam
select task_type_id as TaskTypeId, name as Name, value as Value from task_type_params

-- query MOT.Sql.task.sync.QrTaskContact
select id as Id, task_id as master_id, type as Type, reference as Reference, job_title as JobTitle, title as Title, first_name as FirstName,
  last_name as LastName, name as Name, phone as Phone, phone2 as Phone2, email as Email, street as Street, house_nr as HouseNr,
  zip_code as ZipCode, city as City, country_code as CountryCode, language as Language
from task_contacts

-- query EvveTra.Sql.SE.task.sync.QrTaskContact
select id as Id, task_id as master_id, type as Type, reference as Reference, job_title as JobTitle, title as Title, first_name as FirstName,
  last_name as LastName, name as Name, phone as Phone, phone2 as Phone2, email as Email, street as Street, house_nr as HouseNr,
  zip_code as ZipCode, city as City, country_code as CountryCode, language as Language
from task_contacts

-- query MOT.Sql.task.sync.QrTaskSyncCustApplianceRoot
select id as master_id, appliance_id as CustRootApplianceId from tasks where appliance_id is not null

-- query MOT.Sql.task.sync.QrSplittedBrotherIds
select t.id as master_id, b.id as id from tasks t join tasks b on b.id <> t.id
  and (b.split_from = t.id or t.split_from = b.id or (t.split_from is not null and b.split_from = t.split_from))

-- query FENTEVEX.Sql.task.sync.QrTaskPosition
select 0 as master_id, 0 as Id, 0 as PosNr, null as Text, 0 as State where 0

-- query MOT.Sql.task.sync.QrTaskRegionalContact
select 0 as master_id, 0 as ContactType, null as FirstName, null as LastName where 0

-- query MOT.Sql.task.sync.QrTaskAttachment
select a.id as Id, a.task_id as master_id, a.owner_id as OwnerId, a.owner_cid as OwnerCid, a.type as Type, a.type_name as TypeName,
  a.name as Name, a.path_url as PathURL, a.comments as Comments, a.size as Size, a.created_by as CreatedBy, a.create_date as CreateDate,
  a.printable as Printable, a.reference as Reference, a.external_id as ExternalId, 1 as VersionNr, 10055 as ClientQueryStreamCid, 'A' || a.id as TAHID
from attachments a where a.deleted = 0 and a.owner_cid = 10007

-- query MOT.Sql.task.sync.QrTaskCustomer
select c.id as Id, t.id as master_id, c.class_id as ClassId, c.cust_no as CustNo, c.name as Name, c.name2 as Name2,
  trim(coalesce(c.name2, '') || ' ' || coalesce(c.name, '')) as CustName, c.description as Description, c.street as Street,
  c.zip_code as ZipCode, c.city as City, c.phone as Phone, c.phone2 as Phone2, c.email as Email, c.fax as Fax, c.language as Language
from tasks t join customers c on c.id = t.customer_id

-- query FENTEVEX.Sql.task.sync.QrTaskCustomerAttachment
select a.id as Id, t.id as master_id, a.owner_id as OwnerId, a.owner_cid as OwnerCid, a.type as Type, a.type_name as TypeName,
  a.name as Name, a.path_url as PathURL, a.comments as Comments, a.size as Size, a.created_by as CreatedBy, a.printable as Printable,
  10055 as ClientQueryStreamCid, 'A' || a.id as HID
from tasks t join customers c on c.id = t.customer_id join attachments a on a.owner_id = c.id and a.owner_cid = c.class_id and a.deleted = 0

-- query MOT.Sql.task.sync.QrTaskCustomerApplianceAttachment
select a.id as Id, t.id as master_id, a.owner_id as OwnerId, a.owner_cid as OwnerCid, a.type as Type, a.type_name as TypeName,
  a.name as Name, a.path_url as PathURL, a.comments as Comments, a.size as Size, a.created_by as CreatedBy, a.printable as Printable,
  10055 as ClientQueryStreamCid, 'A' || a.id as HID
from tasks t join appliances p on p.id = t.appliance_id or p.parent_id = t.appliance_id
  join attachments a on a.owner_id = p.id and a.owner_cid = p.class_id and a.deleted = 0

-- query FENTEVEX.Sql.task.sync.QrTaskCustomerLocationAttachment
select 0 as Id, 0 as master_id, 0 as OwnerId, 0 as OwnerCid where 0

-- query MOT.Sql.task.sync.QrTaskOnDemandDocs
select 0 as Id, 0 as master_id, 0 as Cid, null as Name where 0

-- query FENTEVEX.Sql.task.sync.QrTaskVisit
select w.id as Id, w.task_id as master_id, u.first_name as FirstName, u.last_name as LastName, w.enter_field as EnterField,
  w.leave_field as LeaveField, w.work_started as StartWork, w.leave_field as EndWork, w.work_time as WorkTime,
  w.task_alloc_id as TAID, 10008 as TACID
from task_works w left join users u on u.username = w.username

-- query FENTEVEX.Sql.task.sync.QrUsedMaterial
select u.id as Id, u.task_id as master_id, u.material_id as MaterialId, m.material_key as MaterialKey, u.quantity as Quantity,
  u.serial_nr as SerialNr, u.batch_nr as BatchNr, u.consumption_text as ConsumptionText
from used_materials u join task_material_master m on m.id = u.material_id

-- query MOT.Sql.task.sync.QrReturnedMaterial
-- Those that wait for a packaging box (not in one sent: logistics.sql's package_box_elements).
select r.id as Id, r.task_id as master_id, r.material_id as MaterialId, r.quantity as Quantity, r.serial_nr as SerialNr,
  r.reason_code as ReasonCode, r.error_description as ErrorDescription, r.equipment_state as EquipmentState
from returned_materials r
where r.id not in (select returned_material_id from package_box_elements)

-- query MOT.Sql.task.sync.QrPastTimeInfo
select task_id as master_id, sum(work_time) as PastWorkTime, sum(travel_time) as PastTravelTime
from task_works where leave_field is not null group by task_id

-- query FENTEVEX.Sql.task.sync.QrTaskPastVisit
select w.task_id as master_id, w.work_started as Start, w.leave_field as End, u.first_name || ' ' || u.last_name as ResourceName,
  w.work_time as WorkTime, w.travel_time as TravelTime, 0 as PreparationTime
from task_works w left join users u on u.username = w.username where w.leave_field is not null

-- query MOT.Sql.task.sync.QrTaskReportTemplate
select r.id as Id, t.id as master_id, r.report_template_id as REPORTTEMPLATEID, r.task_type_id as TaskTypeId, r.name as Name,
  r.description as Description, r.type as Type, r.source_status as SourceStatus, r.destination_status as DestinationStatus,
  r.mandatory as Mandatory, r.signature as Signature, r.signature_mandatory as SignatureMandatory, 0 as SignatureSE, 0 as SignatureSEMandatory,
  r.printable as Printable, r.multi_copies as MultiCopies, r.allow_pending as AllowPending, r.allow_partial as AllowPartial, 0 as AllowCommonReport,
  0 as Multilingual, r.mot_template as MotTemplate, r.mot_instance as MotInstance, r.form_template_id as FORM_TEMPLATE_ID, r.show_sequence as ShowSequence
from tasks t join report_templates r on r.task_type_id = t.task_type_id

-- query MOT.Sql.task.sync.QrTaskReportContact
select 0 as master_id, 0 as TaskReportTemplate, null as FirstName where 0

-- query MOT.Sql.task.sync.QrFulfilledReport
select 0 as master_id, 0 as ReportId, 0 as EntityTemplReportTemplId, 0 as Status where 0

-- query MOT.Sql.task.sync.QrFulfilledEntries
select 0 as master_id, 0 as ReportId, null as FieldName, null as FieldValue where 0

-- query MOT.Sql.task.sync.QrFulfilledTaskAttachments
select 0 as Id, 0 as master_id, 0 as OwnerId, 0 as OwnerCid where 0

-- query FENTEVEX.Sql.task.sync.QrTaskDeliveryNote
select 0 as master_id, null as Barcode where 0

-- query FENTEVEX.Sql.task.sync.QrTaskDeliveryNoteLine
select 0 as Id, 0 as master_id, 0 as DeliveryNoteId, 0 as MaterialId where 0

-- query MOT.Sql.task.sync.QrTaskMaterialDemand
-- Missing materials are the task's material demand (one demand a task, its lines the materials).
select distinct task_id as Id, task_id as master_id, 'MISSING' as Type, 'MISSING' as TypeCode, 'Task ' || task_id as Reference,
  0 as SourceId, null as SourceName, 0 as DestinationId, null as DestinationName
from missing_materials

-- query FENTEVEX.Sql.task.sync.QrTaskMaterialDemandLine
select id as Id, task_id as master_id, task_id as DemandId, material_id as MaterialMasterId, quantity as Quantity, 0 as DeliveredQuantity,
  0 as DeliveryBlocked, remarks as Remarks, 1 as VersionNr
from missing_materials

-- query MOT.Sql.task.sync.QrTaskRequiredMaterial
select r.id as Id, r.task_id as master_id, r.material_id as MaterialId, r.quantity as Quantity, r.description as Description,
  r.delivery_mode as DeliveryMode, r.serial_number as SerialNumber, r.comments as Comments
from required_materials r

-- query MOT.Sql.task.sync.QrTaskRequiredMaterialAttachment
select 0 as Id, 0 as master_id, 0 as OwnerId, 0 as OwnerCid where 0

-- query FENTEVEX.Sql.task.sync.QrTaskRequiredService
select 0 as Id, 0 as master_id, 0 as ServiceMasterId, 0 as Quantity where 0

-- query MOT.Sql.task.sync.QrTaskRequiredInstrument
select task_id as master_id, article_number as ArticleNumber, article_description as ArticleDescription, quantity as Quantity
from required_instruments

-- query MOT.Sql.task.sync.QrTaskNotice
select id as Id, task_id as master_id, notice_type as NoticeType, text as Text, username as User, notice_date as NoticeDate,
  contact_name as ContactName, contact_phone as ContactPhone, null as ContactTitle, duration as Duration
from notices

-- query MOT.Sql.task.sync.QrTaskNoticeAttachs
select 0 as Id, 0 as master_id, 0 as TaskNoticeId where 0

-- query MOT.Sql.task.sync.QrTaskCustomerAppliance
select p.id as Id, t.id as master_id, p.class_id as ClassId, p.parent_id as ParentId, p.description as Description,
  p.appliance_no as ApplianceNo, p.serial_no as SerialNo, p.device_no as DeviceNo, p.external_key as ExternalKey,
  p.am_description as AmDescription, p.main_group as MainGroup, p.product_family as ProductFamily,
  p.location_description as LocationDescription, p.installation_date as InstallationDate, p.last_service_date as LastServiceDate,
  p.next_service_date as NextServiceDate, case when p.parent_id is null then 0 else 1 end as CustAppliancePathLevel
from tasks t join appliances p on p.id = t.appliance_id or p.parent_id = t.appliance_id

-- query FENTEVEX.Sql.task.sync.QrTaskSubStatusFsm
select 0 as Id, 0 as master_id, 0 as TaskTypeId, 0 as TaskStatus where 0

-- query MOT.Sql.task.sync.QrTaskCustomerApplianceContract
select 0 as CustApplianceId, null as ContractNo where 0

-- query MOT.Sql.task.sync.QrTaskCustomerApplianceContractMaintItem
select 0 as MaintenanceVariantId, null as GroupName where 0

-- query MOT.Sql.task.sync.QrTaskApplianceHistory
select w.id as Id, t.id as master_id, t.appliance_id as ApplianceId, w.leave_field as Date, ty.name as TaskType,
  u.username as User, u.first_name || ' ' || u.last_name as UserName, h.description as ProblemDescription, w.work_time as WorkTime
from tasks t join tasks h on h.appliance_id = t.appliance_id and h.id <> t.id and h.status in (180, 200)
  join task_works w on w.task_id = h.id and w.leave_field is not null
  join task_types ty on ty.id = h.task_type_id
  left join users u on u.username = w.username

-- query FENTEVEX.Sql.task.sync.QrTaskMaterialMaster
select id as Id, material_key as MaterialKey, description as Description, unit_of_measure as UnitOfMeasure,
  serial_number_managed as SerialNumberManaged, 1 as Active, 1 as Managed, 10104 as ChildCid
from task_material_master

-- query FENTEVEX.Sql.task.sync.QrTaskStatusPropagation
select 0 as ActionType, 0 as ChildStatus, 0 as FatherStatus, 0 as Sequence where 0

-- query FENTEVEX.Sql.task.sync.QrTaskFatherTrans
select 0 as ActionType, 0 as FromStatus, 0 as ToStatus, null as TaskEventClass where 0

-- query FENTEVEX.Sql.task.sync.QrTaskTypeQueryList
select 0 as master_id, null as Name, null as Description where 0

-- query MOT.Sql.task.sync.QrTaskInvoicePositions
select 0 as Id, 0 as master_id where 0

-- query FENTEVEX.Sql.task.sync.QrTaskForms
select 0 as ID, 0 as MASTER_ID, 0 as CONFIGID, 0 as SEQUENCE where 0

-- query MOT.Sql.task.sync.QrTaskAlloweddService
select t.id as master_id, s.id as SERVICEMASTER_ID from tasks t join service_master s on s.task_type_id is null or s.task_type_id = t.task_type_id

-- query MOT.Sql.task.sync.QrAppBookingTimeSlotTypes
select distinct task_id as master_id, cast(slot_type as text) as SlotType from appointment_slots

-- query MOT.Sql.task.sync.QrProjectForms
select 0 as MASTER_ID, 0 as FORMCONFIGID, 0 as SEQUENCE where 0

-- query EvveTra.Sql.SE.task.sync.QrTHI_SAPCRM
-- (the measurement columns of tasks and the appliance models are added by workflow.sql)
select t.id as master_id, p.description as ApplianceDescription, p.serial_no as ApplianceSerialNumber, p.external_key as ApplianceModelNumber,
  p.product_family as ApplianceProductFamily, p.installation_date as AppliancePurchaseDate, c.cust_no as CustomerNumber, t.info as JobNotes,
  t.measurement_needed as MeasurementNeeded, t.measurement_exists as MeasurementAlreadyExists, t.charge_measurement as ChargeMeasurement, 0 as IsPrepaid, 0 as PrepaidAmount,
  (select m.model from appliance_models m where m.model_number = p.external_key) as ApplianceCommercialCode
from tasks t left join appliances p on p.id = t.appliance_id left join customers c on c.id = t.customer_id

-- query EvveTra.Sql.SE.task.sync.QrBOM_List
select 0 as master_id, 0 as MaterialId, 0 as ApplianceId where 0

-- query EvveTra.Sql.SE.task.sync.QrP2CInformation
-- (the task's P2C offers are the workflow area's: accepted or rejected is final; the tax is its P2C list's)
select o.task_id as master_id, max(case when o.status in (10, 20, 30, 40) then 1 else 0 end) as ExistsOfferP2CInFinalState,
  (select cast(e.text as real) from lov_entries e join lov_groups g on g.id = e.group_id where g.mastertype = 'OFFER_P2C' and g.grouptype = 'TAX') as PriceGroupTax
from p2c_offers o group by o.task_id

-- query EvveTra.Sql.SE.task.sync.QrSuggestedMaterials
select 0 as Id, 0 as master_id, 0 as MaterialId, 0 as Quantity where 0

-- query EvveTra.Sql.SE.task.sync.QrDHL_ReturnURL
select t.id as master_id, 'https://returns.example.org/label?ref=1' as StaticUrl, t.external_id2 as ExternalId2,
  t.loc_name as CustomerName, t.loc_street || ' ' || coalesce(t.loc_house_nr, '') as Street, t.loc_house_nr as HouseNumber,
  t.loc_city as City, t.loc_zip as CustomerZip, t.loc_email as Email
from tasks t

-- query MOT.Sql.servicemaster.QrServiceMaster
select id as Id, key as Key, description as Description, unit_of_measure as UnitOfMeasure, duration as Duration, unit_price as UnitPrice,
  price_currency as PriceCurrency, active as Active, task_type_id as TaskTypeId, sync_date as SyncDate, 1 as Chargeable
from service_master where @syncDate is null or sync_date > @syncDate

-- query MOT.Sql.task.QrWorkTasks
-- The technician's visits (task works), newest first, with their task.
select w.id as TaskWorkId, t.id as TaskId, t.hid as THID, t.status as TaskStatsus, t.priority as TaskPrio, t.external_id as ExternalId,
  t.external_id1 as ExternalId1, t.external_id2 as InternalId, t.plan_dt as TaskPlanDt, t.deadline_dt as TaskDeadlineDt,
  ty.name as TaskTypeName, t.loc_name as ExecLocName, t.description as ExecLocDescr, t.loc_street as Street, t.loc_house_nr as HouseNr,
  t.loc_zip as ZipCode, t.loc_city as City, w.enter_field as TwEnterField, w.leave_field as TwLeaveField,
  coalesce(w.task_alloc_id, 0) as TaskAllocId, 10008 as TaskAllocCId
from task_works w join tasks t on t.id = w.task_id join task_types ty on ty.id = t.task_type_id
where w.username = @username
order by w.enter_field desc

-- query FENTEVEX.Sql.task.QrActiveServiceEngineer
-- The active engineers other than the technician whose name or user name holds the filter.
select id as Id, username as UserName, first_name as FirstName, last_name as LastName, mobile as Mobile, working_region as WorkingRegion,
  null as DefaultSchedulerPartitionId
from engineers
where active = 1 and username <> @username
  and (@filter is null or @filter = '' or username like '%' || @filter || '%' or first_name || ' ' || last_name like '%' || @filter || '%')
order by last_name, first_name
