-- Workflow area of the server stand-in: form and report templates (their screens and fields), the
-- P2C price list, and what the task's status changes, reports, workflow, trip home, offers and
-- measurements send.

-- Form templates: FORM_TEMPLATES sends those of the asked form types that carry the "Mot template"
-- flag; a task's report template names the others, which the forms of the task sync send.
create table form_templates (
  template_id integer primary key,
  version_id integer not null,
  form_type text not null,
  mot_template integer not null,
  form_name text not null,
  form_label text,
  description text);

-- One row a field, in screens of the template (screen_id, its title), in sort_seq order.
create table form_template_fields (
  template_id integer not null,
  screen_id integer not null,
  screen_title text,
  field_id integer not null,
  field_name text not null,
  field_type text not null,
  label text,
  mandatory integer not null default 0,
  sort_seq integer not null,
  max_length integer,
  default_value text);

-- The P2C price list (WC-SE-P2CPRICELIST): a row changed after the client's last sync date is
-- sent again; an inactive row is sent so that the client drops it.
create table p2c_price_list (
  id integer primary key,
  model12nc text not null,
  model text,
  prod_family text,
  color text,
  dimension text,
  norm text,
  art text,
  price text,
  install_price text,
  recycle_price text,
  two_man_price text,
  basic_discount text,
  special_action_discount text,
  special_action_text text,
  weight text,
  accessory integer not null default 0,
  active integer not null default 1,
  changed datetime not null);

insert into form_templates values
  (7001, 3, 'Report', 0, 'WORK_REPORT', 'Work report', 'What was done at the customer''s'),
  (7002, 1, 'Report', 1, 'SAFETY_CHECK', 'Safety check', 'Checks before the appliance is handed back'),
  (7003, 1, 'Report', 1, 'CUSTOMER_FEEDBACK', 'Customer feedback', 'The customer''s view of the visit');

insert into form_template_fields values
  (7001, 1, 'Work', 70011, 'WorkDone', 'Textbox', 'Work done', 1, 1, 2000, null),
  (7001, 1, 'Work', 70012, 'FaultFound', 'Text', 'Fault found', 0, 2, 200, null),
  (7001, 1, 'Work', 70013, 'Repaired', 'Checkbox', 'Appliance repaired', 0, 3, null, null),
  (7001, 1, 'Work', 70014, 'WorkHours', 'Numeric', 'Hours worked', 0, 4, null, null),
  (7002, 1, 'Checks', 70021, 'EarthTested', 'Checkbox', 'Earth conductor tested', 1, 1, null, null),
  (7002, 1, 'Checks', 70022, 'InsulationTested', 'Checkbox', 'Insulation tested', 1, 2, null, null),
  (7002, 1, 'Checks', 70023, 'Remarks', 'Text', 'Remarks', 0, 3, 200, null),
  (7003, 1, 'Feedback', 70031, 'Satisfied', 'Checkbox', 'Customer satisfied', 0, 1, null, null),
  (7003, 1, 'Feedback', 70032, 'Comment', 'Textbox', 'Comment', 0, 2, 1000, null);

insert into p2c_price_list values
  (8101, '859991523010', 'WTE 8440', 'Washing machine', 'white', '60x85x60', 'VHB-W1', 'WAM', '699.00', '89.00', '35.00', '60.00', '5', '10', 'Spring offer', '72', 0, 1, '2024-01-10 08:00:00'),
  (8102, '859991523011', 'WTE 8440', 'Washing machine', 'silver', '60x85x60', 'VHB-W1', 'WAM', '749.00', '89.00', '35.00', '60.00', '5', null, null, '72', 0, 1, '2024-01-10 08:00:00'),
  (8103, '859991631201', 'TDE 7320', 'Dryer', 'white', '60x85x60', 'VHB-D2', 'TRO', '649.00', '79.00', '35.00', '60.00', '5', null, null, '48', 0, 1, '2024-01-10 08:00:00'),
  (8104, '859991701500', 'GSE 6510', 'Dishwasher', 'white', '60x82x55', 'VHB-G1', 'GSP', '549.00', '99.00', '30.00', '0.00', '5', null, null, '44', 0, 1, '2024-01-10 08:00:00'),
  (8105, '859991900010', 'Stacking kit', 'Washing machine', null, null, null, 'ZUB', '39.00', '0.00', '0.00', '0.00', '0', null, null, '2', 1, 1, '2024-01-10 08:00:00'),
  (8106, '859991523009', 'WTE 8400', 'Washing machine', 'white', '60x85x60', 'VHB-W1', 'WAM', '599.00', '89.00', '35.00', '60.00', '5', null, null, '70', 0, 0, '2024-01-10 08:00:00');

-- What changeTaskStatus was sent: one row a status change, with the location, hold, appointment
-- and slot it carried; its reports, forms and workflow results point at it. The task itself takes
-- the change in the task tables (tasks, task_works, used/returned/missing_materials, task_events).
create table task_status_changes (
  id integer primary key autoincrement,
  task_id integer not null,
  task_alloc_id integer,
  current_status integer not null,
  new_status integer not null,
  location text,
  into_workbasket integer,
  appointment_start datetime,
  appointment_end datetime,
  slot_start datetime,
  slot_end datetime,
  notice text,
  latitude real,
  longitude real,
  username text not null,
  mot_time datetime,
  received datetime not null);

-- The reports sent with a status change (or by sendReportWithIds / sendPreventiveReportWithIds):
-- their head, signature, and the values of their entries and form fields.
create table task_reports (
  id integer primary key autoincrement,
  task_id integer not null,
  task_alloc_id integer,
  status_change_id integer,
  command text not null,
  entity_templ_report_templ_id integer,
  report_type integer,
  name text,
  sequence integer,
  signer text,
  signature_points integer,
  signature_png blob,
  created datetime,
  username text not null,
  received datetime not null);

create table task_report_values (
  report_id integer not null,
  kind text not null,
  category text,
  name text,
  value text,
  sequence integer);

-- The PDFs made of kept reports: the server makes a report's PDF when it is first asked for it
-- (getReportsReady, retrievePDFforTaskReport); a report is ready to print once it is made.
create table report_documents (report_id integer primary key, made datetime not null);

-- The workflows (networks) that a status change carried, with the nodes their history passed.
create table task_network_results (
  task_id integer not null,
  status_change_id integer not null,
  network_id integer not null,
  state text,
  progress text,
  last_milestone text,
  ignored integer);

create table task_network_steps (
  task_id integer not null,
  status_change_id integer not null,
  network_id integer not null,
  step integer not null,
  node_id integer not null,
  chosen_node_id integer,
  passed datetime);

create table task_machine_blocked (task_id integer not null, blocked integer not null, username text not null, received datetime not null);

create table task_preordered_materials (
  id integer primary key autoincrement,
  task_id integer not null,
  material_id integer not null,
  quantity integer not null,
  status integer not null,
  username text not null,
  created datetime not null);

-- The trips home of a user: started and ended at the client's times.
create table trips_home (id integer primary key autoincrement, username text not null, started datetime not null, ended datetime);

-- The billing accounts that retriveAccountContact lists.
create table account_contacts (
  id integer primary key,
  account_number text not null,
  vat_nr text,
  peppol_id text,
  name text not null,
  street text,
  house_nr text,
  zipcode text,
  city text,
  country text,
  phone text,
  email text);

insert into account_contacts values
  (9101, 'ACC-100200', 'GB123456789', '0088:5012345678901', 'Harbour Housing Ltd', 'Quay Street', '12', 'BS1 4DJ', 'Bristol', 'GB', '+44 117 496 0100', 'billing@harbour-housing.example'),
  (9102, 'ACC-100201', 'GB987654321', null, 'Meadow Lettings', 'Park Row', '3', 'LS1 5HD', 'Leeds', 'GB', '+44 113 496 0200', 'accounts@meadow-lettings.example');

-- P2C offers of a task: one row an offer (created, then accepted or rejected), its entries, its
-- signature.
create table p2c_offers (
  id integer primary key autoincrement,
  task_id integer not null,
  status integer not null,
  acceptance_command integer,
  exchange_offer_nr integer,
  offer_type integer,
  signer text,
  signature_points integer,
  activity_text text,
  offered datetime,
  username text not null,
  updated datetime not null);

create table p2c_offer_entries (offer_id integer not null, category text, field_name text, value text, sequence integer);

-- Appliance models that changeApplianceModelAndSerial knows, and the changes it was sent.
create table appliance_models (model_number text primary key, brand_code text, model text, sub_article text, industrial_code text);

insert into appliance_models values
  ('859991523010', 'EVV', 'WTE 8440', '01', 'IC-4410'),
  ('859991631201', 'EVV', 'TDE 7320', '02', 'IC-7320'),
  ('859991701500', 'EVV', 'GSE 6510', '01', 'IC-6510');

create table appliance_changes (
  task_id integer not null,
  model_number text,
  serial_number text,
  industrial_code text,
  purchase_date datetime,
  username text not null,
  received datetime not null);

-- The measurement matrix (retrieveMatrixInformation): the tester's configuration for the generic
-- appliance classes (the row without a model) and the specific one of the models inside it.
create table measure_matrix (
  appliance12nc text,
  specific_value text,
  fix_to_5 text,
  fix_to_20 text,
  fix_to_35 text,
  fix_over_35 text,
  ski_with_heater text,
  ski_without_heater text,
  skii text);

insert into measure_matrix values
  (null, null, 'CFG-F05', 'CFG-F20', 'CFG-F35', 'CFG-F99', 'CFG-SKI-H', 'CFG-SKI', 'CFG-SKII'),
  ('859991523010', 'CFG-WTE8440', 'CFG-F05', 'CFG-F20', 'CFG-F35', 'CFG-F99', 'CFG-SKI-H', 'CFG-SKI', 'CFG-SKII');

-- The measurements saved on a task's attachments (saveMeasurementTaskAttachment).
create table task_measurements (
  id integer primary key autoincrement,
  task_id integer not null,
  payload text not null,
  measured datetime,
  username text not null,
  received datetime not null);

-- Guided workflows ("networks"): a network's nodes (Start, Activation, Decision, End; an
-- activation node may show a form template) and links, and the status transitions of a task type
-- that run it (getActiveTaskInfo sends those of the active task, each with its instance on the
-- task, task_networks).
create table networks (id integer primary key, process_name text not null, description text);

create table network_nodes (
  network_id integer not null,
  id integer not null,
  name text not null,
  type_name text not null,
  localized_text text,
  description text,
  milestone_name text,
  form_template_id integer);

create table network_links (
  network_id integer not null,
  start_node_id integer not null,
  end_node_id integer not null,
  name text,
  localized_text text,
  show_sequence integer not null default 0);

create table task_type_networks (
  id integer primary key,
  task_type_id integer not null,
  network_id integer not null,
  source_status integer not null,
  destination_status integer not null,
  mandatory integer not null default 0,
  auto_start integer not null default 0,
  sequence integer not null default 0);

create table task_networks (id integer primary key autoincrement, task_id integer not null, stn_id integer not null);

insert into networks values
  (601, 'Diagnosis', 'Guided diagnosis of a washing machine that does not drain');

insert into network_nodes values
  (601, 6011, 'Start', 'Start', 'Start', null, null, null),
  (601, 6012, 'CheckPump', 'Activation', 'Check the drain pump', 'Open the pump cover and check the pump turns freely', null, null),
  (601, 6013, 'PumpBlocked', 'Decision', 'Is the pump blocked?', null, null, null),
  (601, 6014, 'CleanPump', 'Activation', 'Clean the pump', 'Remove the foreign body and run a drain programme', null, null),
  (601, 6015, 'ReplacePump', 'Activation', 'Replace the pump', 'Fit a new drain pump and check it for leaks', null, null),
  (601, 6016, 'SafetyCheck', 'Activation', 'Safety check', null, null, 7002),
  (601, 6017, 'End', 'End', 'End', null, null, null);

insert into network_links values
  (601, 6011, 6012, null, null, 0),
  (601, 6012, 6013, null, null, 0),
  (601, 6013, 6014, 'Yes', 'Yes, blocked', 1),
  (601, 6013, 6015, 'No', 'No, it turns but does not pump', 2),
  (601, 6014, 6016, null, null, 0),
  (601, 6015, 6016, null, null, 0),
  (601, 6016, 6017, null, null, 0);

-- The workflow technician: Fiona Flow ('flow', password 'secret', the technician's profile), who
-- works the workflow jobs on her own task so that they leave the other technicians' lists alone:
-- at work (time_resource_status), with her van (storage location 203) and its stock, and her
-- active task 2101 (a service visit of the washing machine 859991523010, acknowledged), whose task
-- type (4) has the report templates, the workflow and the trip home of these jobs.
insert into users (username, password, totp_secret, user_id, first_name, last_name, personal_number, company, language, country, working_country, resource_id, last_used_barcode) values
  ('flow', 'secret', null, 1004, 'Fiona', 'Flow', 'P-1004', 'EvveTra Service', 'en', 'GB', 'GB', 1004, null);
insert into user_profiles values ('flow', 'TECHNICIAN', 1);

insert into time_resource_status values ('flow', 10, 0, 0, null);

insert into storage_locations (id, kind, bo_id, external_id, name1, description, type, license_plate, pvb_number, vehicle_category, last_detected_km,
    owner, attached_resource_id, attached_resource_name, return_storage_location_id, latitude, longitude, changed) values
  (203, 'V', 1, 'VAN-203', 'Van Fiona Flow', 'Service van 203', 'V', 'SV23 DDD', 'PVB-203', 1, 22140, 'flow', 1004, 'Fiona Flow', 100, 57.15, -2.10, '2026-01-05 08:00:00');
insert into current_vans values ('flow', 203);
insert into bin_locations values (7, 203, 'A1');
insert into stock (id, storage_location_id, bin_location_id, material_id, quantity, serial_number, external_id) values
  (5201, 203, 7, 1004, 20, null, 'ST-5201'),
  (5202, 203, 7, 1007, 100, null, 'ST-5202');

insert into task_types values
  (4, 'Service visit', 'SRV', 'SERVICE', 'SERVICE', 'Service visit', '#996633', 1, 4, 1);
insert into task_type_params values
  (4, 'HOME_BACK_TRAVEL_TIME', '1');

insert into appliances values
  (3101, 10054, 2001, null, 'Washing machine WTE 8440', 'A-3101', '215400815', 'D-3101', '859991523010', 'Washing machine 8 kg', 'LAUNDRY', 'Washing machine', 'Bathroom',
    '2022-04-12 00:00:00', null, null);

-- Whether a task needs the safety measurement, and what it has (saveMeasurementTaskAttachment
-- sets the last two).
alter table tasks add column measurement_needed integer not null default 0;
alter table tasks add column measurement_exists integer not null default 0;
alter table tasks add column charge_measurement integer not null default 0;

insert into tasks (id, hid, username, status, previous_status, task_type_id, customer_id, appliance_id, description, short_description, info, priority, priority_name,
    external_id, external_id1, external_id2, create_dt, call_dt, plan_dt, deadline_dt, sched_start, sched_end, duration, task_alloc_id,
    in_workbasket, workbasket_read, is_project_task, project_id, project_name, pullable, plannable,
    loc_name, loc_first_name, loc_last_name, loc_street, loc_house_nr, loc_zip, loc_city, loc_country, loc_phone, loc_email, latitude, longitude, region, closed_dt,
    measurement_needed)
values
  (2101, 'H2101', 'flow', 110, 80, 4, 2001, 3101, 'Washing machine stops before spinning', 'No spin', 'Ring twice', 1, 'High',
    'E-2101', 'SO-2101', 'WO-2101', datetime('now', '-1 days'), datetime('now', '-1 days'), datetime('now', 'start of day', '+9 hours'), datetime('now', 'start of day', '+2 days'),
    datetime('now', 'start of day', '+9 hours'), datetime('now', 'start of day', '+10 hours'), 60, 7201,
    0, 0, 0, null, null, 0, 0,
    'Berger', 'Anna', 'Berger', 'Lindenweg', '4', '8001', 'Zurich', 'CH', '+41 44 100 20 01', 'anna.berger@example.org', 47.3769, 8.5417, 'ZH', null,
    1);
update tasks set changed = create_dt where id = 2101;

insert into task_contacts (id, task_id, type, reference, title, first_name, last_name, name, phone, email, street, house_nr, zip_code, city, country_code, language) values
  (4901, 2101, 40, 'Owner', 'Mrs', 'Anna', 'Berger', 'Anna Berger', '+41 44 100 20 01', 'anna.berger@example.org', 'Lindenweg', '4', '8001', 'Zurich', 'CH', 'de'),
  (4902, 2101, 20, 'Customer', 'Mrs', 'Anna', 'Berger', 'Anna Berger', '+41 44 100 20 01', 'anna.berger@example.org', 'Lindenweg', '4', '8001', 'Zurich', 'CH', 'de'),
  (4903, 2101, 30, 'Invoice', null, null, 'Berger Immobilien', 'Berger Immobilien AG', '+41 44 100 20 90', 'rechnung@berger-immo.example.org', 'Seestrasse', '18', '8002', 'Zurich', 'CH', 'de'),
  (4904, 2101, 50, 'Caretaker', 'Mr', 'Marco', 'Keller', 'Marco Keller', '+41 79 300 40 50', null, 'Lindenweg', '6', '8001', 'Zurich', 'CH', 'de');

-- The reports of the service visit: on completing, the work report form (form template 7001, sent
-- with the task's forms) with the customer's signature; on holding, the reason (the normal report).
insert into report_templates (id, task_type_id, report_template_id, name, description, type, source_status, destination_status, mandatory, signature, signature_mandatory,
    printable, mot_template, mot_instance, form_template_id, show_sequence) values
  (9401, 4, 301, 'ServiceReport', 'Service report', 301, 150, 180, 1, 1, 1, 1, 0, 0, 7001, 1),
  (9402, 4, 10, 'HoldReason', 'Reason for the hold', 10, 150, 160, 0, 0, 0, 0, 1, 0, null, 2);

-- The reasons of the hold (the normal report's reasons: the report's name and REPORT_CODE).
insert into lov_groups values (19201, 'HoldReason', 'REPORT_CODE', 1);
insert into lov_entries (id, group_id, text, text_it, text_en, text_fr, text_de, code, additionalinfo, showsequence) values
  (1920101, 19201, 'Spare part needed', 'Ricambio necessario', 'Spare part needed', 'Pièce de rechange nécessaire', 'Ersatzteil nötig', '31', null, 1),
  (1920102, 19201, 'Customer not at home', 'Cliente assente', 'Customer not at home', 'Client absent', 'Kunde nicht zu Hause', '33', null, 2);

-- The service visit with the SAR report of Belgium (task type 6): its hold's report list holds the
-- SAR report (type 175, optional, no signature), whose PDF the list previews.
insert into task_types values
  (6, 'Service visit with SAR', 'SRB', 'SERVICE', 'SERVICE-SAR', 'Service visit with SAR', '#996633', 1, 6, 1);
insert into report_templates (id, task_type_id, report_template_id, name, description, type, source_status, destination_status, mandatory, signature, signature_mandatory,
    printable, mot_template, mot_instance, form_template_id, show_sequence) values
  (9403, 6, 175, 'SarBE', 'Service report (SAR)', 175, 150, 160, 0, 0, 0, 1, 1, 0, null, 1);

-- The slots offered for the service visit's next appointment (slot type 10).
insert into appointment_slots (task_id, start_dt, end_dt, slot_type) values
  (2101, datetime('now', 'start of day', '+1 day', '+8 hours'), datetime('now', 'start of day', '+1 day', '+10 hours'), '10'),
  (2101, datetime('now', 'start of day', '+2 days', '+13 hours'), datetime('now', 'start of day', '+2 days', '+15 hours'), '10');

-- The diagnosis workflow: a service visit with diagnosis (task type 5) runs it while in work, and
-- its status changes wait until it is done.
insert into task_types values
  (5, 'Service visit with diagnosis', 'SRD', 'SERVICE', 'SERVICE-DIAG', 'Service visit with diagnosis', '#996633', 1, 5, 1);
insert into task_type_networks values (4601, 5, 601, 150, 150, 1, 1, 1);

-- A workshop repair (task type 7): the appliance is at the workshop, so its geolocation is not
-- relevant and accepting the task also starts its work.
insert into task_types values
  (7, 'Workshop repair', 'WSR', 'SERVICE', 'SERVICE-SHOP', 'Workshop repair', '#996633', 1, 7, 1);
insert into task_type_params values
  (7, 'GEOLOCATION_NOT_RELEVANT', '1');

-- The workflow area's other technicians (password 'secret', the technician's profile, at work),
-- each with an active task of Anna Berger's washing machine (as 2101, with its contacts) whose
-- task type offers a job that 2101's does not: Dina Diag ('diag') in work on the visit with
-- diagnosis 2102 (type 5, the guided workflow), Sam Sar ('sar') in work on the visit with SAR 2103
-- (type 6, the SAR report's PDF preview on the hold), Sheila Shop ('shop') with the workshop
-- repair 2104 acknowledged (type 7, accepted and started at once). A visit in work was accepted
-- (the field entry), its trip and work started.
insert into users (username, password, totp_secret, user_id, first_name, last_name, personal_number, company, language, country, working_country, resource_id, last_used_barcode) values
  ('diag', 'secret', null, 1005, 'Dina', 'Diag', 'P-1005', 'EvveTra Service', 'en', 'GB', 'GB', 1005, null),
  ('sar', 'secret', null, 1006, 'Sam', 'Sar', 'P-1006', 'EvveTra Service', 'en', 'GB', 'GB', 1006, null),
  ('shop', 'secret', null, 1007, 'Sheila', 'Shop', 'P-1007', 'EvveTra Service', 'en', 'GB', 'GB', 1007, null);
insert into user_profiles values ('diag', 'TECHNICIAN', 1), ('sar', 'TECHNICIAN', 1), ('shop', 'TECHNICIAN', 1);
insert into time_resource_status values ('diag', 10, 0, 0, null), ('sar', 10, 0, 0, null), ('shop', 10, 0, 0, null);

create temp table task_copy as select * from tasks where id = 2101;
update task_copy set id = 2102, hid = 'H2102', username = 'diag', status = 150, previous_status = 140, task_type_id = 5, task_alloc_id = 7202, measurement_needed = 0;
insert into tasks select * from task_copy;
update task_copy set id = 2103, hid = 'H2103', username = 'sar', task_type_id = 6, task_alloc_id = 7203;
insert into tasks select * from task_copy;
update task_copy set id = 2104, hid = 'H2104', username = 'shop', status = 110, previous_status = 80, task_type_id = 7, task_alloc_id = 7204;
insert into tasks select * from task_copy;
drop table task_copy;

insert into task_contacts (id, task_id, type, reference, title, first_name, last_name, name, phone, email, street, house_nr, zip_code, city, country_code, language)
  select c.id + (t.id - 2101) * 10, t.id, c.type, c.reference, c.title, c.first_name, c.last_name, c.name, c.phone, c.email, c.street, c.house_nr, c.zip_code, c.city, c.country_code, c.language
  from task_contacts c join tasks t on t.id in (2102, 2103, 2104) where c.task_id = 2101;

insert into task_works (task_id, task_alloc_id, username, enter_field, trip_started, work_started) values
  (2102, 7202, 'diag', datetime('now', '-60 minutes'), datetime('now', '-50 minutes'), datetime('now', '-20 minutes')),
  (2103, 7203, 'sar', datetime('now', '-60 minutes'), datetime('now', '-50 minutes'), datetime('now', '-20 minutes'));

-- Lists of values (login.sql's LOV tables) of the P2C offer screen: its general data (OFFER_P2C)
-- and the repair costs (SAR_CH); additionalinfo of a cost is its price, the text of the travel
-- factor (SAR_LI_CODE) and of the tax (TAX) are numbers, an install/delivery entry's additionalinfo
-- is "action,price".
insert into lov_groups values
  (19001, 'OFFER_P2C', 'APPLIANCE_COLOR', 1),
  (19002, 'OFFER_P2C', 'ELECTRIC_CONNECTION', 1),
  (19003, 'OFFER_P2C', 'ELECTRIC_VOLTAGE', 1),
  (19004, 'OFFER_P2C', 'ELECTRIC_NORM', 1),
  (19005, 'OFFER_P2C', 'ELECTRIC_DOORSTOP', 1),
  (19006, 'OFFER_P2C', 'IMAGEPLATES', 1),
  (19007, 'OFFER_P2C', 'TWOMENCASES', 1),
  (19008, 'OFFER_P2C', 'SERVICE_PRICE', 1),
  (19009, 'OFFER_P2C', 'INSTALL_TRANSPORT_PRICE', 1),
  (19010, 'OFFER_P2C', 'TAX', 1),
  (19011, 'SAR_CH', 'TTFR', 1),
  (19012, 'SAR_CH', 'SAR_LI_CODE', 1),
  (19013, 'SAR_CH', 'WTFR', 1),
  (19014, 'SAR_CH', 'ACFR', 1),
  (19015, 'SAR_CH', 'MCFR', 1),
  (19016, 'SAR_CH', 'MORECOSTSSAR_LOV', 1);
insert into lov_entries (id, group_id, text, text_it, text_en, text_fr, text_de, code, additionalinfo, showsequence) values
  (1900101, 19001, 'White', 'Bianco', 'White', 'Blanc', 'Weiss', 'WHITE', null, 1),
  (1900102, 19001, 'Stainless steel', 'Acciaio', 'Stainless steel', 'Inox', 'Chromstahl', 'STEEL', null, 2),
  (1900201, 19002, 'Plug', 'Spina', 'Plug', 'Fiche', 'Stecker', 'PLUG', null, 1),
  (1900202, 19002, 'Fixed connection', 'Fisso', 'Fixed connection', 'Raccordement fixe', 'Festanschluss', 'FIXED', null, 2),
  (1900301, 19003, '230 V', '230 V', '230 V', '230 V', '230 V', '230', null, 1),
  (1900302, 19003, '400 V', '400 V', '400 V', '400 V', '400 V', '400', null, 2),
  (1900401, 19004, 'Euro norm 60 cm', 'Euro 60 cm', 'Euro norm 60 cm', 'Norme euro 60 cm', 'Euronorm 60 cm', 'EURO60', null, 1),
  (1900402, 19004, 'Swiss norm 55 cm', 'Norma CH 55 cm', 'Swiss norm 55 cm', 'Norme suisse 55 cm', 'Schweizer Norm 55 cm', 'CH55', null, 2),
  (1900501, 19005, 'Right', 'Destra', 'Right', 'Droite', 'Rechts', 'R', null, 1),
  (1900502, 19005, 'Left', 'Sinistra', 'Left', 'Gauche', 'Links', 'L', null, 2),
  (1900601, 19006, 'None', 'Nessuna', 'None', 'Aucune', 'Keine', 'NONE', null, 1),
  (1900701, 19007, 'One person', 'Una persona', 'One person', 'Une personne', 'Eine Person', 'ONE', null, 1),
  (1900702, 19007, 'Two people', 'Due persone', 'Two people', 'Deux personnes', 'Zwei Personen', 'TWO', '80.00', 2),
  (1900801, 19008, 'Disposal of the old appliance', 'Smaltimento', 'Disposal of the old appliance', 'Elimination', 'Entsorgung Altgerät', 'DISPOSAL', '45.00', 1),
  (1900901, 19009, 'Buyer takes away and transports', 'Ritiro cliente', 'Buyer takes away and transports', 'Enlèvement par l''acheteur', 'Abholung durch Käufer', '0', '10,0.00', 1),
  (1900902, 19009, 'Delivery and installation', 'Consegna e installazione', 'Delivery and installation', 'Livraison et installation', 'Lieferung und Montage', 'DI', '20,120.00', 2),
  (1901001, 19010, '8.1', '8.1', '8.1', '8.1', '8.1', 'VAT', null, 1),
  (1901101, 19011, 'Travel zone 1', 'Zona 1', 'Travel zone 1', 'Zone 1', 'Reisezone 1', 'TZ1', '65.00', 1),
  (1901102, 19011, 'Travel zone 2', 'Zona 2', 'Travel zone 2', 'Zone 2', 'Reisezone 2', 'TZ2', '95.00', 2),
  (1901201, 19012, '1.0', '1.0', '1.0', '1.0', '1.0', 'F1', null, 1),
  (1901202, 19012, '1.5', '1.5', '1.5', '1.5', '1.5', 'F15', null, 2),
  (1901301, 19013, 'Work per hour', 'Lavoro all''ora', 'Work per hour', 'Travail à l''heure', 'Arbeit pro Stunde', 'WH', '120.00', 1),
  (1901401, 19014, 'Surcharge for difficult access', 'Supplemento', 'Surcharge for difficult access', 'Supplément', 'Zusatzpauschale für Erschwernis', 'A', '0.00', 1),
  (1901402, 19014, 'Weekend surcharge', 'Supplemento weekend', 'Weekend surcharge', 'Supplément week-end', 'Wochenendzuschlag', 'W', '50.00', 2),
  (1901501, 19015, 'No measurement', 'Nessuna misura', 'No measurement', 'Pas de mesure', 'Keine Messung', '-', '0.00', 1),
  (1901502, 19015, 'Safety measurement', 'Misura di sicurezza', 'Safety measurement', 'Mesure de sécurité', 'Sicherheitsmessung', '781911301361', '35.00', 2),
  (1901601, 19016, 'Parking fee', 'Parcheggio', 'Parking fee', 'Parking', 'Parkgebühr', 'PARK', '8.00', 1);

-- Lists of values of the SAR report of Belgium (master type SAR_BE; its notes from SAR_CH, its
-- compliance from COMPLIANCE_VALUE): the code of the tax is its rate; additionalinfo of a travel,
-- work or additional cost is its price, of a billing code the days after the purchase it applies
-- from and until (-1: open); a billing code starting with T is charged (at least MIN_SAR_VALUE_BE),
-- the others are warranty (BILLINGCODE_WARRANTY).
insert into lov_groups values
  (19101, 'SAR_BE', 'SIRIAS_COMPONENT_CODE', 1),
  (19102, 'SAR_BE', 'SIRIAS_DEFECT_CONDITION', 1),
  (19103, 'SAR_BE', 'SIRIAS_RECLAMATION', 1),
  (19104, 'SAR_BE', 'REPORT_TYPE', 1),
  (19105, 'SAR_BE', 'PAYMENT_METHOD', 1),
  (19106, 'SAR_BE', 'TAX', 1),
  (19107, 'SAR_BE', 'TTFR', 1),
  (19108, 'SAR_BE', 'WTFR', 1),
  (19109, 'SAR_BE', 'ADDITIONAL_COST', 1),
  (19110, 'SAR_BE', 'SAR_FC_CODE', 1),
  (19111, 'SAR_BE', 'MAXFR', 1),
  (19112, 'SAR_BE', 'REPORT_CODE', 1),
  (19113, 'SAR_BE', 'ACCOUNTFR', 1),
  (19114, 'SAR_CH', 'SAR_NOTICES', 1),
  (19115, 'COMPLIANCE_VALUE', 'COMPLIANCE_VALUE', 1);
insert into lov_entries (id, group_id, text, text_it, text_en, text_fr, text_de, code, additionalinfo, showsequence) values
  (1910101, 19101, 'Drain pump', 'Pompa di scarico', 'Drain pump', 'Pompe de vidange', 'Laugenpumpe', 'PUMP', null, 1),
  (1910201, 19102, 'Blocked', 'Bloccato', 'Blocked', 'Bloqué', 'Blockiert', 'BLOCKED', null, 1),
  (1910301, 19103, 'Does not spin', 'Non centrifuga', 'Does not spin', 'N''essore pas', 'Schleudert nicht', 'NOSPIN', null, 1),
  (1910401, 19104, 'Invoice', 'Fattura', 'Invoice', 'Facture', 'Rechnung', 'BI', null, 1),
  (1910402, 19104, 'Quotation', 'Preventivo', 'Quotation', 'Devis', 'Kostenvoranschlag', 'EC', null, 2),
  (1910501, 19105, 'Cash', 'Contanti', 'Cash', 'Espèces', 'Bar', 'C', null, 1),
  (1910601, 19106, '21', '21', '21', '21', '21', '21', null, 1),
  (1910701, 19107, 'Travel flat rate', 'Forfait viaggio', 'Travel flat rate', 'Forfait déplacement', 'Reisepauschale', 'TT1', '45.00', 1),
  (1910801, 19108, 'Work flat rate', 'Forfait lavoro', 'Work flat rate', 'Forfait travail', 'Arbeitspauschale', 'WT1', '60.00', 1),
  (1910901, 19109, 'Parking fee', 'Parcheggio', 'Parking fee', 'Parking', 'Parkgebühr', 'PARK', '8.00', 1),
  (1911001, 19110, 'Out of warranty', 'Fuori garanzia', 'Out of warranty', 'Hors garantie', 'Ausser Garantie', 'T1', '730,-1', 1),
  (1911002, 19110, 'Warranty', 'Garanzia', 'Warranty', 'Garantie', 'Garantie', 'W', '0,730', 2),
  (1911101, 19111, 'Up to 150', 'Fino a 150', 'Up to 150', 'Jusqu''à 150', 'Bis 150', 'M150', null, 1),
  (1911201, 19112, 'Goodwill', 'Cortesia', 'Goodwill', 'Geste commercial', 'Kulanz', 'G', null, 1),
  (1911301, 19113, 'Account 619', 'Conto 619', 'Account 619', 'Compte 619', 'Konto 619', '619', null, 1),
  (1911401, 19114, 'Customer advised to clean the filter', 'Pulire il filtro', 'Customer advised to clean the filter', 'Nettoyer le filtre', 'Filter reinigen', 'FILTER', null, 1),
  (1911501, 19115, 'Compliant', 'Conforme', 'Compliant', 'Conforme', 'Konform', 'Y', null, 1);

-- The grants and parameters that the workflow jobs ask for.
insert into profile_grants values
  ('TECHNICIAN', 'MonoMOT.P2C_OFFER_CREATION_ALLOWED', 'w'),
  ('TECHNICIAN', 'MonoMOT.DOWNLOAD_TGEURO_MATRIX', 'w'),
  ('TECHNICIAN', 'MonoMOT.TASKAPPOINTMENT_AND_ONHOLD', 'w');

-- Keys as the client looks them up: the type "MonoMOT" and the key (ParametersStorage.Get).
insert into parameters (param_type, param_name, value) values
  ('MonoMOT', 'ENABLE_SAFETYTEST', '1'),
  ('MonoMOT', 'ENABLE_MACHINE_BLOCKED', '1'),
  ('MonoMOT', 'BILLINGCODE_WARRANTY', 'W'),
  ('MonoMOT', 'MIN_SAR_VALUE_BE', '50.00');

-- query EvveTra.Sql.SE.logistics.purchaseOrders.QrWcPreorderingMaterials
select p.id as preorderMaterialId, p.quantity as quantity, p.status as status, p.username as username,
  u.personal_number as personalNr, m.material_key as materialKey, m.description as description
from task_preordered_materials p left join users u on u.username = p.username left join materials m on m.id = p.material_id
where p.task_id = @taskId
