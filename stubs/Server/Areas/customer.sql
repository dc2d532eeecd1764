-- Customer area of the server stand-in (the customer commands of LordaTiaMainMenuViewModel): the
-- link list, the reports of closed tasks and their PDFs, the sales service reports, the cash book,
-- the returned material, substitutions, the spare parts not available (SNA) of the vans, the work
-- activities, the materials to return and the returned spare part master (WC-SE-RETSPAREMASTER).
-- Dates are UTC text 'yyyy-MM-dd HH:mm:ss', most of them relative to the start of the store.

-- X1: the links of the link list, for every user.
create table links (id integer primary key, sequence integer not null, text text not null, link_url text not null);

-- X2: the reports of the technician's tasks; a report's PDF is ready once ready_at has passed.
create table task_reports (
  report_id integer primary key,
  task_id integer not null,
  report_template_id integer not null,
  report_template_name text not null,
  destination_status integer not null,
  printable integer not null,
  printed_once integer not null default 0,
  ready_at datetime,
  created datetime not null);

-- X3: the sales service reports received (sendSalesReport), their entries and the materials sold.
create table sales_reports (
  id integer primary key,
  username text not null,
  task_external_id2 text,
  original_sor_id integer,
  payment_method text,
  amount decimal,
  job_number text not null,
  mot_time datetime,
  received datetime not null);
create table sales_report_entries (report_id integer not null, category text, fieldname text, fieldvalue text, sequence integer);
create table sales_report_materials (report_id integer not null, material_id integer not null, quantity integer not null, bin_location_id integer, storage_location_id integer);

-- X4: the cash book: the entries taken in (a new entry has no transfer yet) and the bank
-- transfers that settle them; the carry is what the last transfer left outstanding.
create table cash_book_entries (
  id integer primary key,
  username text not null,
  reference_number integer not null,
  date datetime not null,
  task text,
  external_id text,
  report text,
  customer text,
  payment_method text not null,
  amount decimal not null,
  transfer_id integer);
create table cash_book_transfers (
  id integer primary key,
  username text not null,
  date datetime not null,
  slip_nr text not null,
  payment_method text not null,
  total decimal not null,
  paid decimal not null,
  outstanding decimal not null);

-- X5: the material returned with closed tasks, and whether its return document was printed.
create table returned_materials (
  id integer primary key,
  username text not null,
  task_external_id2 text not null,
  task_closed datetime not null,
  material_id integer not null,
  spare_part_number text not null,
  spare_part_desc text not null,
  printed integer not null default 0);

-- X6: the substitutes of a material (single) and the kits that replace it (multi).
create table substitutions (
  parent_material_id integer not null,
  parent_key text not null,
  material_id integer not null,
  material_key text not null,
  description text not null,
  unit_price text not null,
  managed integer not null,
  vanstock_available integer not null,
  central_wh_available integer not null,
  local_wh_available integer not null);
create table multi_substitutions (
  old_material_id integer not null,
  material_id integer not null,
  material_key text not null,
  description text not null,
  quantity integer not null,
  unit_price text not null,
  vanstock_available integer not null,
  central_wh_available integer not null,
  local_wh_available integer not null);

-- X6: what other vans hold of a material (getInvetoryOnOtherVan).
create table other_van_stock (
  van_id integer not null,
  pvb_number text not null,
  region text not null,
  service_engineer text not null,
  material_id integer not null,
  bin_location text not null,
  quantity integer not null);

-- X7: the spare parts ordered for tasks of a van that are not yet available (SNA).
create table sna_spares (
  id integer primary key,
  van_id integer not null,
  task_id integer not null,
  job_number text not null,
  job_status text,
  job_note text,
  spare_number text not null,
  po_qty integer not null,
  po_date datetime,
  dl_qty integer,
  dl_date datetime,
  bin_inv text,
  customer_name text,
  customer_street text,
  customer_zip text,
  customer_city text,
  customer_phone text,
  customer_phone2 text,
  last_appointment datetime,
  next_appointment datetime);

-- X8: the technician's work activities.
create table work_activities (id integer primary key, username text not null, description text not null, time datetime not null);

-- X9: the van stock items due for return, and the resources for which the list is switched on.
create table materials_to_return (
  inv_id integer primary key,
  van_id integer not null,
  username text not null,
  material_id integer not null,
  material_key text not null,
  description text not null,
  bin_loc_id integer not null,
  bin_loc_name text not null,
  quantity integer not null,
  return_possible integer not null,
  last_update datetime not null);
create table resource_extra_info (resource_id integer primary key, ret_material_list integer not null);

-- The returned spare part master (sync key WC-SE-RETSPAREMASTER): the production range of the
-- materials that go back after use; a deleted row is sent as a deletion.
create table return_spare_master (
  id integer primary key,
  material_master_id integer not null,
  production_from text,
  production_to text,
  changed datetime not null,
  deleted integer not null default 0);

insert into links values
  (1, 1, 'Service portal', 'https://service.example.com/portal'),
  (2, 2, 'Spare parts catalogue', 'https://parts.example.com/catalogue'),
  (3, 3, 'Safety instructions', 'https://service.example.com/safety.pdf');

insert into cash_book_transfers values
  (1, 'tech', datetime('now', '-20 days'), 'SLIP-0815', 'BANK_TRANSFER', 180.00, 167.50, 12.50);

insert into cash_book_entries values
  (1, 'tech', 7001, datetime('now', '-25 days'), 'T-4711', 'EXT-4711', 'SAR-9001', 'Anna Alder', 'CASH', 95.00, 1),
  (2, 'tech', 7002, datetime('now', '-22 days'), 'T-4712', 'EXT-4712', 'SAR-9002', 'Bert Bauer', 'CASH', 72.50, 1),
  (3, 'tech', 7003, datetime('now', '-3 days'), 'T-4720', 'EXT-4720', 'SAR-9010', 'Clara Cole', 'CASH', 120.00, null),
  (4, 'tech', 7004, datetime('now', '-2 days'), 'T-4721', 'EXT-4721', 'SAR-9011', 'Dirk Dorn', 'CASH', 45.50, null),
  (5, 'tech', 7005, datetime('now', '-1 days'), 'T-4722', 'EXT-4722', 'SAR-9012', 'Eva Engel', 'CARD', 210.00, null);

insert into returned_materials values
  (1, 'tech', 'EXT-4701', datetime('now', '-3 days'), 5001, '481010000001', 'Drain pump', 0),
  (2, 'tech', 'EXT-4702', datetime('now', '-5 days'), 5002, '481010000002', 'Door seal', 0),
  (3, 'tech', 'EXT-4690', datetime('now', '-15 days'), 5003, '481010000003', 'Heating element', 1);

insert into substitutions values
  (5002, '481010000002', 5012, '481010000012', 'Door seal (new model)', '24.90', 1, 1, 1, 0),
  (5002, '481010000002', 5013, '481010000013', 'Door seal universal', '19.50', 1, 0, 1, 1);

insert into multi_substitutions values
  (5002, 5014, '481010000014', 'Door seal kit: seal', 1, '18.00', 0, 1, 1),
  (5002, 5015, '481010000015', 'Door seal kit: clamp ring', 2, '4.20', 1, 1, 0);

insert into other_van_stock values
  (202, 'VAN-202', 'North', 'Nina North', 5002, 'B-01', 3),
  (203, 'VAN-203', 'South', 'Sam South', 5002, 'A-07', 1);

insert into sna_spares values
  (1, 201, 4801, 'JOB-4801', 'Waiting for parts', 'Call before visit', '481010000021', 2, datetime('now', '-4 days'), null, null, null, 'Fritz Faber', 'Main Street 5', '8000', 'Zurich', '044 111 11 11', null, datetime('now', '-4 days'), datetime('now', '+2 days')),
  (2, 201, 4802, 'JOB-4802', 'Parts delivered', null, '481010000022', 1, datetime('now', '-6 days'), 1, datetime('now', '-1 days'), 'C-03(1)', 'Gina Graf', 'Lake Road 12', '8001', 'Zurich', '044 222 22 22', '079 222 22 22', datetime('now', '-6 days'), datetime('now', '+1 days'));

insert into work_activities values
  (1, 'tech', 'Travel to customer', strftime('%Y-%m-%d 07:30:00', 'now')),
  (2, 'tech', 'Repair', strftime('%Y-%m-%d 09:00:00', 'now')),
  (3, 'tech', 'Travel to customer', strftime('%Y-%m-%d 08:00:00', 'now', '-1 days')),
  (4, 'tech', 'Repair', strftime('%Y-%m-%d 10:15:00', 'now', '-1 days'));

insert into materials_to_return values
  (1, 201, 'tech', 5001, '481010000001', 'Drain pump', 301, 'A-01', 2, 1, datetime('now', '-2 days')),
  (2, 201, 'tech', 5004, '481010000004', 'Control board', 302, 'A-02', 1, 0, datetime('now', '-1 days'));

insert into return_spare_master values
  (1, 5001, '2019-01', '2022-12', datetime('now', '-30 days'), 0),
  (2, 5004, '2020-06', null, datetime('now', '-30 days'), 0),
  (3, 5003, '2015-01', '2018-12', datetime('now', '-30 days'), 1);

-- X6: the technician may see the kits that replace a material.
insert into profile_grants values
  ('TECHNICIAN', 'MonoMOT.WC_ENABLE_MULTI_SUBSTITUTION', 'w'),
  ('TECHNICIAN', 'MonoMOT.WC_ENABLE_SEARCHINVONOTHERVAN', 'w');

-- query EvveTra.Sql.SE.QrMultiSubstitution
select material_id as Id, material_key as MaterialKey, description as Description, quantity as Quantity,
  unit_price as UnitPrice, vanstock_available as VanstockAvailable, central_wh_available as CentralWhAvailable,
  local_wh_available as LocalWhAvailable
from multi_substitutions where old_material_id = @old_materialId

-- query EvveTra.Sql.SE.QrListMaterialToReturn
select inv_id as invId, material_id as matId, material_key as MaterialKey, description as Description,
  bin_loc_id as BinLocId, bin_loc_name as BinLocName, quantity as Quantity, return_possible as ReturnPossible,
  last_update as LastUpdateDate
from materials_to_return where van_id = @vanID and quantity > 0

-- query EvveTra.Sql.sync.SmallStuffs.QrMaterialToReturnCount
select count(*) as Counter from materials_to_return where username = @username and quantity > 0

-- query EvveTra.Sql.SE.QrResourceExtraInfo
select ret_material_list as retMaterialList from resource_extra_info where resource_id = @resourceID

-- query EvveTra.Sql.SE.task.sync.QrClosedTaskReportInfo
select task_id as master_id, report_id as ReportId, report_template_id as ReportTemplateId,
  report_template_name as ReportTemplateName, destination_status as DestinationStatus, printable as Printable,
  printed_once as PrintedOnce, ready_at is not null and ready_at <= datetime('now') as PrintReady,
  created as CreationTimeStamp
from task_reports
