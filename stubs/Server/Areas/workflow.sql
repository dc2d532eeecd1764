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
