-- Customer area of the server stand-in (the customer commands of LordaTiaMainMenuViewModel): the
-- link list, the printing of the reports of closed tasks, the sales service reports, the cash book,
-- the returned material and its documents, substitutions, the spare parts not available (SNA) for
-- the tasks of a van, the work activities, the materials to return and the returned spare part
-- master (WC-SE-RETSPAREMASTER). It loads last and builds on the other areas' tables: tasks,
-- task_contacts, task_material_master and returned_materials (tasks), task_reports and
-- report_documents (workflow), storage_locations,
-- current_vans, bin_locations, materials and stock (logistics), users (login).
-- Dates are UTC text 'yyyy-MM-dd HH:mm:ss', most of them relative to the start of the store.

-- X1: the links of the link list, for every user.
create table links (id integer primary key, sequence integer not null, text text not null, link_url text not null);

-- X2: the reports of tasks (workflow's task_reports) printed before (their PDF fetched,
-- retrievePDFforTaskReport): a printed report is shown again, not printed again.
create table report_prints (report_id integer primary key, username text not null, printed datetime not null);

-- X3: the sales service reports received (sendSalesReport), their entries and the materials sold.
create table sales_reports (
  id integer primary key,
  username text not null,
  task_external_id2 text,
  original_sor_id integer,
  payment_method text not null,
  amount decimal not null,
  job_number text not null,
  mot_time datetime,
  received datetime not null);
create table sales_report_entries (report_id integer not null, category text, fieldname text, fieldvalue text, sequence integer);
create table sales_report_materials (report_id integer not null, material_id integer not null, quantity integer not null, bin_location_id integer, storage_location_id integer);

-- X4: the cash book: the amounts taken in (a new entry has no transfer yet) and the bank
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

-- X5: the return documents printed for material returned with a task (tasks' returned_materials).
create table returned_material_prints (returned_material_id integer primary key, username text not null, printed datetime not null);

-- X6: the substitutes of a material and the kits (several materials) that replace it.
create table substitutions (parent_material_id integer not null, material_id integer not null);
create table substitution_kits (old_material_id integer not null, material_id integer not null, quantity integer not null);

-- X7: the spare parts ordered for tasks that are not yet available (SNA): what was ordered when,
-- and what of it was delivered.
create table sna_orders (
  id integer primary key,
  task_id integer not null,
  material_id integer not null,
  po_qty integer not null,
  po_date datetime not null,
  dl_qty integer,
  dl_date datetime,
  job_status text not null);

-- X8: the technicians' work activities.
create table work_activities (id integer primary key, username text not null, description text not null, time datetime not null);

-- X9: the van stock (logistics' stock) due for return to the warehouse, whether it may go back
-- (else it is scrapped) and since when; and the resources for which the list is switched on.
create table stock_returns (stock_id integer primary key, return_possible integer not null, since datetime not null);
create table resource_extra_info (resource_id integer primary key, ret_material_list integer not null);

-- The returned spare part master (sync key WC-SE-RETSPAREMASTER): the production range of the
-- materials whose used parts go back to the manufacturer; a deleted row is sent as a deletion.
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

-- The closed task 1301 has its work report (shown before, so its PDF made and printed) and a SAR
-- report, whose PDF nobody asked for yet.
insert into task_reports (id, task_id, command, entity_templ_report_templ_id, report_type, name, created, username, received) values
  (8801, 1301, 'changeTaskStatus', 9101, 320, 'WorkReport', strftime('%Y-%m-%d 09:00:00', 'now', '-3 days'), 'tech', strftime('%Y-%m-%d 09:00:10', 'now', '-3 days')),
  (8802, 1301, 'changeTaskStatus', null, 2022, 'SAR_GB', strftime('%Y-%m-%d 09:05:00', 'now', '-3 days'), 'tech', strftime('%Y-%m-%d 09:05:10', 'now', '-3 days'));
insert into report_prints values (8801, 'tech', strftime('%Y-%m-%d 09:10:00', 'now', '-3 days'));
insert into report_documents values (8801, strftime('%Y-%m-%d 09:10:00', 'now', '-3 days'));

-- X3: the invoice contact (type 20) of the active task's customer (2001, Anna Berger) on her closed
-- task 1301, to which the sales service report is linked: its bill address and cash book customer.
insert into task_contacts (id, task_id, type, reference, job_title, title, first_name, last_name, name, phone, phone2, email, street, house_nr, zip_code, city, country_code, language) values
  (4301, 1301, 20, 'Invoice', null, 'Mrs', 'Anna', 'Berger', 'Anna Berger', '+41 44 100 20 01', null, 'anna.berger@example.org', 'Lindenweg', '4', '8001', 'Zurich', 'CH', 'de');

insert into cash_book_transfers values
  (1, 'tech', datetime('now', '-20 days'), 'SLIP-0815', 'BANK_TRANSFER', 180.00, 167.50, 12.50);

insert into cash_book_entries values
  (1, 'tech', 7001, datetime('now', '-25 days'), 'WO-1290', 'E-1290', 'SAR-9001', 'Anna Berger', 'CASH', 95.00, 1),
  (2, 'tech', 7002, datetime('now', '-22 days'), 'WO-1291', 'E-1291', 'SAR-9002', 'Peter Keller', 'CASH', 85.00, 1),
  (3, 'tech', 7003, datetime('now', '-3 days'), 'WO-1301', 'E-1301', 'SAR-9010', 'Anna Berger', 'CASH', 120.00, null),
  (4, 'tech', 7004, datetime('now', '-2 days'), 'WO-1292', 'E-1292', 'SAR-9011', 'Marco Rossi', 'CASH', 45.50, null),
  (5, 'tech', 7005, datetime('now', '-1 days'), 'WO-1293', 'E-1293', 'SAR-9012', 'Peter Keller', 'CARD', 210.00, null);

-- The pressure sensor is replaced by the flue gas thermostat, or by the kit of a thermostat and
-- two cable ties.
insert into substitutions values (1002, 1008);
insert into substitution_kits values (1002, 1008, 1), (1002, 1007, 2);

insert into sna_orders values
  (1, 1102, 1006, 1, datetime('now', '-4 days'), null, null, 'Waiting for parts'),
  (2, 1103, 1003, 2, datetime('now', '-6 days'), 2, datetime('now', '-1 days'), 'Parts delivered');

insert into work_activities values
  (1, 'tech', 'Travel to customer', strftime('%Y-%m-%d 07:30:00', 'now')),
  (2, 'tech', 'Repair', strftime('%Y-%m-%d 09:00:00', 'now')),
  (3, 'tech', 'Travel to customer', strftime('%Y-%m-%d 08:00:00', 'now', '-1 days')),
  (4, 'tech', 'Repair', strftime('%Y-%m-%d 10:15:00', 'now', '-1 days'));

-- In the technician's van the old circulation pump goes back to the warehouse, the control board
-- is scrapped.
insert into stock_returns values
  (5001, 1, datetime('now', '-2 days')),
  (5005, 0, datetime('now', '-1 days'));
insert into resource_extra_info values (1001, 1), (1002, 0);

insert into return_spare_master values
  (1, 1001, '2019-01', '2022-12', datetime('now', '-30 days'), 0),
  (2, 1005, '2020-06', null, datetime('now', '-30 days'), 0),
  (3, 1003, '2015-01', '2018-12', datetime('now', '-30 days'), 1);

-- X6: the technician sees the kits that replace a material and the stock of the other vans.
insert into profile_grants values
  ('TECHNICIAN', 'MonoMOT.WC_ENABLE_MULTI_SUBSTITUTION', 'w'),
  ('TECHNICIAN', 'MonoMOT.WC_ENABLE_SEARCHINVONOTHERVAN', 'w');

-- X2: the reports of the technician's tasks (workflow's task_reports); a report whose PDF is made
-- (workflow's report_documents) is ready.
-- query EvveTra.Sql.SE.task.sync.QrClosedTaskReportInfo
select r.task_id as master_id, r.id as ReportId, coalesce(rt.report_template_id, r.report_type) as ReportTemplateId,
  coalesce(rt.name, r.name) as ReportTemplateName, coalesce(rt.destination_status, t.status) as DestinationStatus,
  coalesce(rt.printable, 1) as Printable, p.report_id is not null as PrintedOnce, d.report_id is not null as PrintReady, r.created as CreationTimeStamp
from task_reports r join tasks t on t.id = r.task_id left join report_templates rt on rt.id = r.entity_templ_report_templ_id
  left join report_prints p on p.report_id = r.id left join report_documents d on d.report_id = r.id
where t.username = @username and r.created is not null

-- X6: the kits that replace a material, with the availability of their parts (the technician's
-- van, the central and the local warehouses).
-- query EvveTra.Sql.SE.QrMultiSubstitution
select m.id as Id, m.material_key as MaterialKey, m.description as Description, k.quantity as Quantity,
  printf('%.2f', m.unit_price) as UnitPrice,
  exists (select 1 from stock s join current_vans c on c.van_id = s.storage_location_id where c.username = @username and s.material_id = m.id and s.quantity > 0) as VanstockAvailable,
  exists (select 1 from stock s join storage_locations w on w.id = s.storage_location_id where w.kind = 'W' and w.central = 1 and s.material_id = m.id and s.quantity > 0) as CentralWhAvailable,
  exists (select 1 from stock s join storage_locations w on w.id = s.storage_location_id where w.kind = 'W' and w.central = 0 and s.material_id = m.id and s.quantity > 0) as LocalWhAvailable
from substitution_kits k join materials m on m.id = k.material_id
where k.old_material_id = @old_materialId

-- X9: the stock of the van due for return.
-- query EvveTra.Sql.SE.QrListMaterialToReturn
select s.id as invId, s.material_id as matId, m.material_key as MaterialKey, m.description as Description,
  s.bin_location_id as BinLocId, b.name as BinLocName, s.quantity as Quantity, r.return_possible as ReturnPossible,
  r.since as LastUpdateDate
from stock_returns r join stock s on s.id = r.stock_id join materials m on m.id = s.material_id
  left join bin_locations b on b.id = s.bin_location_id
where s.storage_location_id = @vanID and s.quantity > 0

-- query EvveTra.Sql.sync.SmallStuffs.QrMaterialToReturnCount
select count(*) as Counter
from stock_returns r join stock s on s.id = r.stock_id join current_vans c on c.van_id = s.storage_location_id
where c.username = @username and s.quantity > 0

-- query EvveTra.Sql.SE.QrResourceExtraInfo
select ret_material_list as retMaterialList from resource_extra_info where resource_id = @resourceID
