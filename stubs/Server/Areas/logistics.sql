-- Logistics area of the server stand-in: warehouses and vans (storage locations), the technicians'
-- current vans, bin locations, the material master, stock, replenishment entries, deliveries,
-- inventory count tasks, packaging boxes, materials of the day, purchase orders, and what the
-- logistics jobs send (adjustments, movements, counts, boxes).

-- Storage locations: warehouses (kind 'W') and vans (kind 'V'). A van is owned by a technician
-- (owner) and may be attached to a resource.
create table storage_locations (
  id integer primary key,
  kind text not null,
  bo_id integer not null,
  external_id text,
  name1 text,
  name2 text,
  name3 text,
  description text,
  type text,
  street text,
  house_number text,
  zip_code text,
  city text,
  phone text,
  central integer not null default 0,
  managed integer not null default 1,
  shared integer not null default 0,
  purchasing_enabled integer not null default 0,
  consumption_enabled integer not null default 1,
  sequence integer not null default 0,
  sl_direction integer not null default 0,
  stock_restriction integer not null default 0,
  logistics_provider integer not null default 1,
  license_plate text,
  pvb_number text,
  vehicle_category integer not null default 0,
  last_detected_km integer not null default 0,
  owner text,
  attached_resource_id integer,
  attached_resource_name text,
  return_storage_location_id integer,
  inventory_task_id integer,
  latitude real,
  longitude real,
  changed datetime not null);

-- The van each technician works from (setCurrentVanStock changes it).
create table current_vans (username text primary key, van_id integer not null);

create table bin_locations (id integer primary key, storage_location_id integer not null, name text not null);

-- The material master.
create table materials (
  id integer primary key,
  bo_id integer not null default 1,
  material_key text not null,
  external_id2 text,
  description text not null,
  additional_description text,
  unit_of_measure text not null default 'PCE',
  unit_of_measure_id integer not null default 1,
  unit_price decimal,
  price_currency text,
  type text,
  main_group text,
  material_group text,
  sub_group text,
  ean_code text,
  serial_number_managed integer not null default 0,
  batch_managed integer not null default 0,
  managed integer not null default 1,
  purchaseable integer not null default 1,
  consumable integer not null default 1,
  stock_only integer not null default 0,
  active integer not null default 1,
  changed datetime not null);

-- Stock of a storage location (of a van: in a bin location).
create table stock (
  id integer primary key,
  storage_location_id integer not null,
  bin_location_id integer,
  material_id integer not null,
  quantity integer not null,
  reserved integer not null default 0,
  serial_number text,
  batch_number text,
  split_value integer,
  tag_number text,
  external_id text);

-- Replenishment entries of a van: the minimum and maximum stock of a material.
create table replenishment_entries (
  id integer primary key,
  storage_location_id integer not null,
  material_id integer not null,
  min_stock integer not null,
  max_stock integer not null,
  default_bin_location text,
  active integer not null default 1,
  last_order_date datetime,
  last_order_quantity integer,
  mot_created integer not null default 0);

-- Inventory count tasks of a storage location: status 10 new, 20 counting, 30 done, 210 aborted;
-- type 10 full, 20 partial.
create table inventory_tasks (
  id integer primary key,
  storage_location_id integer not null,
  bo_id integer,
  description text,
  ithid text,
  status integer not null,
  type integer not null,
  started datetime,
  finished datetime);

-- Deliveries to a storage location (status OPEN until the technician finishes or postpones it)
-- and their lines; saveDelivery keeps the received quantities on the lines and the quantities
-- received into each bin location (delivery_line_positions), which finishDelivery books.
create table deliveries (
  id integer primary key,
  source_id integer not null,
  destination_id integer not null,
  external_id text,
  external_id2 text,
  reference text,
  barcode text,
  expected_date datetime,
  task_id integer,
  status text not null default 'OPEN',
  saved datetime,
  finished datetime,
  postponed_days integer);

create table delivery_lines (
  id integer primary key,
  delivery_id integer not null,
  line_number integer not null,
  material_id integer not null,
  ordered_quantity integer not null,
  expected_quantity integer not null,
  expected_sn text,
  expected_batch text,
  received_quantity integer,
  received_sn text,
  reason_code text,
  comment text);

create table delivery_line_positions (line_id integer not null, bin_location_id integer, quantity integer not null);

create view delivery_view as
select d.id as Id, d.source_id as SourceId, s.name1 as SourceStoragaLocName, d.destination_id as DestinationId, t.name1 as DestStorageLocName,
  d.external_id as ExternalId, d.external_id2 as ExternalId2, d.reference as Reference, d.barcode as Barcode, d.expected_date as ExpectedDeliveryDate,
  d.task_id as TaskId, 0 as ReadOnly, 10 as State, t.external_id as VanExternalId, t.license_plate as VanLicPlateNr, d.status as Status
from deliveries d join storage_locations s on s.id = d.source_id join storage_locations t on t.id = d.destination_id;

create view delivery_line_view as
select l.id as Id, l.delivery_id as DeliveryId, l.line_number as LineNumber, l.material_id as MaterialMasterId, l.ordered_quantity as OrderedQuantity,
  l.expected_quantity as ExpectedQuantity, l.expected_sn as ExpectedSN, l.expected_batch as ExpectedBatchNr, l.received_quantity as ReceivedQuantity,
  l.received_sn as ReceivedSN, l.reason_code as ReasonCode, l.comment as Comment, 10 as State, 0 as DemandCancelled, 0 as DemandLineId
from delivery_lines l;

-- Purchase orders of a technician: state 0 new, 10 created, 20 pending, 30 fulfilled, 40 cancelled,
-- 60 out of stock; type 10 replenishment, 20 preventive, 30 task, 40 manual.
create table purchase_orders (
  id integer primary key,
  username text not null,
  warehouse_id integer not null,
  state integer not null,
  type integer not null,
  task_id integer not null default -1,
  date_of_issue datetime not null,
  expected_fulfil_time datetime,
  remark text,
  sub_type text,
  task_ext_id1 text,
  task_ext_id2 text,
  task_type text,
  customer_name text,
  zip_code text,
  city text);

create table purchase_order_lines (
  id integer primary key,
  purchase_order_id integer not null,
  line_nr integer not null,
  material_id integer not null,
  quantity integer not null,
  serial_nr text,
  split_value integer,
  tag_nr text,
  batch_nr text);

create view purchase_order_view as
select id as Id, username as Username, warehouse_id as WareHouseId, state as State, type as Type, task_id as TaskId, date_of_issue as DateOfIssue,
  expected_fulfil_time as ExpectedFulfilTime, remark as PoRemark, sub_type as SubType, task_ext_id1 as TaskExtId1, task_ext_id2 as TaskExtId2,
  task_type as TaskType, customer_name as CustomerName, zip_code as ZipCode, city as City
from purchase_orders;

create view purchase_order_line_view as
select id as Id, purchase_order_id as PurchaseOrderId, line_nr as LineNr, material_id as MaterialMasterId, quantity as Quantity,
  serial_nr as SerialNr, split_value as SplitValue, tag_nr as TagNr, batch_nr as BatchNr
from purchase_order_lines;

-- What the stock jobs send: adjustments (with their reason) and movements between bins or vans.
create table stock_adjustments (
  id integer primary key,
  username text not null,
  storage_location_id integer not null,
  bin_location_id integer,
  material_id integer not null,
  quantity integer not null,
  serial_number text,
  batch_number text,
  reason text,
  received datetime not null);

create table stock_movements (
  id integer primary key,
  username text not null,
  material_id integer not null,
  serial_number text,
  quantity integer not null,
  source_id integer not null,
  source_bin_id integer,
  destination_id integer not null,
  destination_bin_id integer,
  received datetime not null);

-- Counts stored for an inventory count task (storeInventoryCount).
create table inventory_counts (
  id integer primary key,
  task_id integer not null,
  bin_location_id integer,
  material_id integer not null,
  quantity integer not null,
  serial_number text,
  batch_number text,
  received datetime not null);

-- Packaging boxes sent (sendPackageBox) with the returned materials of tasks (the tasks area's
-- returned_materials) that they hold.
create table package_boxes (
  id integer primary key,
  barcode text not null,
  username text not null,
  storage_location_id integer,
  sent datetime not null);

create table package_box_elements (box_id integer not null, returned_material_id integer not null unique);

-- The materials planned for the technicians' tasks of a day (QrMaterialOfTheDay).
create table materials_of_the_day (
  id integer primary key,
  username text not null,
  day text not null,
  task_id integer not null,
  material_id integer not null,
  quantity integer not null,
  used_quantity integer not null default 0,
  serial_number text,
  cat6 text,
  cat8 text);

-- The material master as the client's Qr classes read it.
create view material_master as
select m.id as Id, m.bo_id as BoId, m.material_key as MaterialKey, m.external_id2 as ExternalId2, m.description as Description,
  m.additional_description as AdditionalDescription, m.unit_of_measure as UnitOfMeasure, m.unit_of_measure_id as UnitOfMeasureId,
  m.unit_price as Unitprice, cast(m.unit_price as text) as Unitprice2, m.price_currency as PriceCurrency, m.type as Type,
  m.main_group as MainGroup, m.material_group as "Group", m.sub_group as SubGroup, m.sub_group as CurrentGroup, m.ean_code as EanCode,
  m.serial_number_managed as SerialNumberManaged, m.batch_managed as BatchNrManaged, m.managed as Managed, m.purchaseable as Purchaseable,
  m.consumable as Consumable, m.stock_only as StockOnly, m.active as Active, 0 as ActivateWhenNoStock, null as AddInfo1, null as AddInfo2,
  null as AddInfo3, null as AddInfo4, null as AddInfo5, null as AddInfo6, null as AddInfo7, null as AddInfo8, null as AddInfo9,
  null as AddInfo10, null as AddInfo11, null as AddInfo12, null as AddInfo13, 0 as BackflowTracing,
  (select count(*) > 0 from stock s join storage_locations w on w.id = s.storage_location_id where s.material_id = m.id and w.central = 1 and s.quantity > 0) as CentralWhAvailable,
  0 as ChildCid, 0 as CreditCustomerNotice, 0 as CustomerInventoryRelevant, 1 as CustomerSellingAllowed, 0 as ErrorDesc, 0 as Expired,
  0 as FinancialTrack, null as FwNumber,
  (select count(*) > 0 from stock s join storage_locations w on w.id = s.storage_location_id where s.material_id = m.id and w.kind = 'W' and w.central = 0 and s.quantity > 0) as LocalWhAvailable,
  1 as LogisticsProvider, 0 as MacAddressRequired, null as ReplacementMatID, 0 as ScrappingAllowed, 0 as SplitValueManaged, 0 as Substituted,
  null as SubstitutionMatNr, null as SuspendReplenishmentUntil, 0 as TagNumberManaged, 0 as Unspecific, 0 as WarrantyTracking,
  m.changed as Changed
from materials m;

-- The screen commands of the van stock that ask for a grant of their own.
insert into profile_grants values
  ('TECHNICIAN', 'MonoMOT.INVENTORY_MOVEMENT_TO_VANSTOCK', 'w');

insert into storage_locations (id, kind, bo_id, external_id, name1, name2, description, type, street, house_number, zip_code, city, phone,
    central, purchasing_enabled, sequence, latitude, longitude, changed) values
  (100, 'W', 1, 'WH-CENTRAL', 'Central warehouse', 'EvveTra Service', 'Central warehouse', 'W', 'Harbour Road', '1', 'AB1 2CD', 'Aberdeen', '+44 1224 000100', 1, 1, 0, 57.14, -2.09, '2026-01-05 08:00:00'),
  (101, 'W', 1, 'WH-NORTH', 'North warehouse', 'EvveTra Service', 'Regional warehouse north', 'W', 'Mill Lane', '12', 'IV1 1AA', 'Inverness', '+44 1463 000101', 0, 1, 1, 57.48, -4.22, '2026-01-05 08:00:00');

insert into storage_locations (id, kind, bo_id, external_id, name1, description, type, license_plate, pvb_number, vehicle_category, last_detected_km,
    owner, attached_resource_id, attached_resource_name, return_storage_location_id, latitude, longitude, changed) values
  (200, 'V', 1, 'VAN-200', 'Van Tom Tech', 'Service van 200', 'V', 'SV20 AAA', 'PVB-200', 1, 48210, 'tech', 1001, 'Tom Tech', 100, 57.15, -2.11, '2026-01-05 08:00:00'),
  (201, 'V', 1, 'VAN-201', 'Spare van', 'Service van 201', 'V', 'SV21 BBB', 'PVB-201', 1, 12890, 'tech', null, null, 100, 57.14, -2.09, '2026-01-05 08:00:00'),
  (202, 'V', 1, 'VAN-202', 'Van Mia Multi', 'Service van 202', 'V', 'SV22 CCC', 'PVB-202', 1, 30555, 'multi', 1002, 'Mia Multi', 100, 57.47, -4.23, '2026-01-05 08:00:00');

insert into current_vans values ('tech', 200), ('multi', 202);

insert into bin_locations values
  (1, 200, 'A1'), (2, 200, 'A2'), (3, 200, 'B1'),
  (4, 201, 'A1'), (5, 201, 'B1'),
  (6, 202, 'A1');

insert into materials (id, material_key, external_id2, description, unit_of_measure, unit_price, price_currency, type, main_group, material_group, sub_group, ean_code,
    serial_number_managed, changed) values
  (1001, 'MAT-1001', 'E-1001', 'Circulation pump 25/60', 'PCE', 182.50, 'GBP', 'SPARE', 'HEAT', 'PUMP', 'CIRC', '4001001000011', 0, '2026-01-05 08:00:00'),
  (1002, 'MAT-1002', 'E-1002', 'Pressure sensor 0-4 bar', 'PCE', 39.90, 'GBP', 'SPARE', 'HEAT', 'SENS', 'PRES', '4001002000018', 0, '2026-01-05 08:00:00'),
  (1003, 'MAT-1003', 'E-1003', 'Ignition electrode', 'PCE', 12.40, 'GBP', 'SPARE', 'HEAT', 'BURN', 'IGN', '4001003000015', 0, '2026-01-05 08:00:00'),
  (1004, 'MAT-1004', 'E-1004', 'Gasket set DN20', 'SET', 4.75, 'GBP', 'CONSUMABLE', 'GEN', 'SEAL', 'GASK', '4001004000012', 0, '2026-01-05 08:00:00'),
  (1005, 'MAT-1005', 'E-1005', 'Control board CB-7', 'PCE', 289.00, 'GBP', 'SPARE', 'HEAT', 'ELEC', 'CTRL', '4001005000019', 1, '2026-01-05 08:00:00'),
  (1006, 'MAT-1006', 'E-1006', 'Expansion vessel 18 l', 'PCE', 64.20, 'GBP', 'SPARE', 'HEAT', 'VESS', 'EXP', '4001006000016', 0, '2026-01-05 08:00:00'),
  (1007, 'MAT-1007', 'E-1007', 'Cable tie 200 mm', 'PCE', 0.08, 'GBP', 'CONSUMABLE', 'GEN', 'FIX', 'TIE', '4001007000013', 0, '2026-01-05 08:00:00'),
  (1008, 'MAT-1008', 'E-1008', 'Flue gas thermostat', 'PCE', 27.30, 'GBP', 'SPARE', 'HEAT', 'SENS', 'TEMP', '4001008000010', 0, '2026-01-05 08:00:00');

insert into stock (id, storage_location_id, bin_location_id, material_id, quantity, serial_number, external_id) values
  (5001, 200, 1, 1001, 2, null, 'ST-5001'),
  (5002, 200, 1, 1002, 5, null, 'ST-5002'),
  (5003, 200, 2, 1003, 10, null, 'ST-5003'),
  (5004, 200, 2, 1004, 40, null, 'ST-5004'),
  (5005, 200, 3, 1005, 1, 'CB7-000123', 'ST-5005'),
  (5006, 200, 3, 1007, 300, null, 'ST-5006'),
  (5007, 201, 4, 1001, 1, null, 'ST-5007'),
  (5008, 201, 5, 1006, 2, null, 'ST-5008'),
  (5009, 202, 6, 1002, 3, null, 'ST-5009'),
  (5010, 100, null, 1001, 25, null, 'ST-5010'),
  (5011, 100, null, 1002, 60, null, 'ST-5011'),
  (5012, 100, null, 1006, 8, null, 'ST-5012'),
  (5013, 101, null, 1001, 4, null, 'ST-5013'),
  (5014, 101, null, 1008, 12, null, 'ST-5014');

insert into replenishment_entries (id, storage_location_id, material_id, min_stock, max_stock, default_bin_location, last_order_date, last_order_quantity) values
  (7001, 200, 1001, 1, 3, 'A1', '2026-01-02 09:00:00', 2),
  (7002, 200, 1002, 2, 6, 'A1', '2026-01-02 09:00:00', 4),
  (7003, 200, 1004, 20, 50, 'A2', null, null),
  (7004, 201, 1006, 1, 2, 'B1', null, null);

insert into deliveries (id, source_id, destination_id, external_id, external_id2, reference, barcode, expected_date) values
  (9001, 100, 200, 'DL-9001', 'SO-4711', 'Replenishment week 2', '9001', '2026-01-06 07:00:00'),
  (9002, 101, 200, 'DL-9002', 'SO-4712', 'Order for task 1101', '9002', '2026-01-07 07:00:00'),
  (9003, 100, 202, 'DL-9003', 'SO-4713', 'Replenishment Mia', '9003', '2026-01-06 07:00:00');

insert into delivery_lines (id, delivery_id, line_number, material_id, ordered_quantity, expected_quantity) values
  (9101, 9001, 1, 1001, 1, 1),
  (9102, 9001, 2, 1004, 10, 10),
  (9103, 9002, 1, 1008, 2, 2),
  (9104, 9003, 1, 1002, 2, 2);

insert into purchase_orders (id, username, warehouse_id, state, type, task_id, date_of_issue, expected_fulfil_time, remark) values
  (6001, 'tech', 100, 10, 40, -1, '2026-01-03 10:00:00', '2026-01-08 12:00:00', 'Pumps for the spring service'),
  (6002, 'tech', 101, 20, 40, -1, '2026-01-04 11:30:00', '2026-01-09 12:00:00', 'Thermostats');

insert into purchase_order_lines (id, purchase_order_id, line_nr, material_id, quantity) values
  (6101, 6001, 1, 1001, 2),
  (6102, 6001, 2, 1006, 1),
  (6103, 6002, 1, 1008, 3);

insert into inventory_tasks (id, storage_location_id, bo_id, description, ithid, status, type) values
  (8001, 200, 1, 'Yearly van count', 'ITH-8001', 10, 10);

update storage_locations set inventory_task_id = 8001 where id = 200;

-- A packaging box that the technician sent from the van a week ago (its barcode is taken).
insert into package_boxes (id, barcode, username, storage_location_id, sent) values
  (1, 'PB-1001', 'tech', 200, datetime('now', '-7 days'));

-- Today's planned materials (the day of the store's start).
insert into materials_of_the_day (username, day, task_id, material_id, quantity, used_quantity, cat6, cat8) values
  ('tech', date('now'), 1101, 1001, 1, 0, 'HEAT', 'PUMP'),
  ('tech', date('now'), 1101, 1004, 2, 1, 'GEN', 'SEAL'),
  ('tech', date('now'), 1102, 1006, 1, 0, 'HEAT', 'VESS'),
  ('tech', date('now', '+1 day'), 1103, 1003, 3, 0, 'HEAT', 'BURN');


-- Lists of values (login.sql's LOV tables): the reasons of a stock adjustment and of a delivery
-- received otherwise than expected. restrictioncode: 0 none, 101 positive only, 102 negative only,
-- 103 zero or positive, 104 zero or negative (MLOVEntryRestriction).
insert into lov_entries (id, group_id, text, text_en, text_de, code, restrictioncode, showsequence) values
  (10061, 1006, 'Found in the van', 'Found in the van', 'Im Fahrzeug gefunden', 'FOUND', 101, 1),
  (10062, 1006, 'Lost or broken', 'Lost or broken', 'Verloren oder defekt', 'LOSS', 102, 2),
  (10063, 1006, 'Correction', 'Correction', 'Korrektur', 'CORR', 0, 3),
  (10101, 1010, 'Short delivery', 'Short delivery', 'Unterlieferung', 'SHORT', 102, 1),
  (10102, 1010, 'Over delivery', 'Over delivery', 'Überlieferung', 'OVER', 101, 2),
  (10103, 1010, 'Damaged in transport', 'Damaged in transport', 'Transportschaden', 'DAMAGED', 104, 3);

-- query MOT.Sql.warehousing.QrVanStock
select v.id as Id, 1 as Active, v.description as AddInfo1, trim(coalesce(v.street, '') || ' ' || coalesce(v.city, '')) as Address,
  null as AlternativeAddress, v.attached_resource_id as AttachedResourceId, v.attached_resource_name as AttachedResourceName,
  v.bo_id as BoId, v.logistics_provider as BoLogisticsProvider, 'EvveTra Service' as BoName, 0 as DeliveryTimeAvailable,
  v.description as Description, v.external_id as ExternalId, v.inventory_task_id as InventoryTaskId, v.last_detected_km as LastDetectedKm,
  v.latitude as Latitude, 1 as LayoutVersion, v.license_plate as LicensePlateNr, v.longitude as Longitude, v.managed as Managed,
  v.name1 as Name1, v.name2 as Name2, v.name3 as Name3, 0 as PlannedInventoryCounter, v.pvb_number as PvbNumber,
  v.return_storage_location_id as ReturnStorageLocationId, v.sl_direction as SlDirection, v.stock_restriction as StockRestriction,
  v.type as Type, v.vehicle_category as VehicleCategory, 'BO-1' as BOEXTERNALID
from storage_locations v join current_vans c on c.van_id = v.id
where c.username = @username

-- query MOT.Sql.warehousing.QrReplenishmentEntry
select r.id as Id, r.storage_location_id as Master_id, r.active as Active, r.default_bin_location as DefaultBinLocName,
  r.last_order_date as LastOrderDate, r.last_order_quantity as LastOrderQuantity, r.material_id as MaterialMasterId,
  r.max_stock as MaxStock, r.min_stock as MinStock, r.mot_created as MotCreated
from replenishment_entries r join current_vans c on c.van_id = r.storage_location_id
where c.username = @username

-- query FENTEVEX.Sql.warehousing.QrReplenishmentMaterialMaster
select m.*, r.storage_location_id as Master_id
from material_master m
join (select distinct storage_location_id, material_id from replenishment_entries) r on r.material_id = m.Id
join current_vans c on c.van_id = r.storage_location_id
where c.username = @username

-- query FENTEVEX.Sql.warehousing.QrBinLocation
select b.id as Id, b.storage_location_id as Master_id, b.name as Name
from bin_locations b join current_vans c on c.van_id = b.storage_location_id
where c.username = @username

-- query FENTEVEX.Sql.warehousing.QrInventory
select s.id as Id, s.batch_number as BatchNumber, s.bin_location_id as BinLocationId, s.external_id as ExternalId,
  s.material_id as MaterialMasterId, s.quantity as Quantity, s.serial_number as SerialNumber, coalesce(s.split_value, 0) as SplitValue,
  s.tag_number as TagNumber
from stock s
where s.storage_location_id = @storageLocationId and s.quantity > 0

-- query MOT.Sql.materialmaster.QrMaterialMasterById
select * from material_master where ',' || @ids || ',' like '%,' || Id || ',%'

-- query MOT.Sql.materialmaster.QrMaterialMaster
select * from material_master
where (@allowInactive = 1 or Active = 1)
  and (@syncDate is null or Changed > @syncDate)

-- query MOT.Sql.sync.QrVanstockCacheSyncAllIds
select id as ID from storage_locations where kind = 'V'

-- query FENTEVEX.Sql.sync.QrVanstockCacheSync
select v.id as Id, v.id as master_id, 1 as Active, v.description as AddInfo1, trim(coalesce(v.street, '') || ' ' || coalesce(v.city, '')) as Address,
  v.attached_resource_id as AttachedResourceId, v.attached_resource_name as AttachedResourceName, v.bo_id as BoId,
  v.logistics_provider as BoLogisticsProvider, 0 as DeliveryTimeAvailable, v.description as Description, v.external_id as ExternalId,
  v.last_detected_km as LastDetectedKm, v.license_plate as LicensePlateNr, v.logistics_provider as LogisticsProvider, v.managed as Managed,
  v.name1 as Name1, v.name2 as Name2, v.name3 as Name3, v.pvb_number as PvbNumber, v.sl_direction as SlDirection,
  v.stock_restriction as StockRestriction, v.changed as SynchronizationDate, v.type as Type, v.vehicle_category as VehicleCategory,
  'BO-1' as BOEXTERNALID
from storage_locations v where v.kind = 'V'

-- query MOT.Sql.sync.QrWarehouses
select w.id as Id, 1 as Active, w.description as AddInfo1, trim(coalesce(w.street, '') || ' ' || coalesce(w.house_number, '') || ', ' || coalesce(w.zip_code, '') || ' ' || coalesce(w.city, '')) as Address,
  w.bo_id as BoId, w.logistics_provider as BoLogisticsProvider, w.central as Central, w.city as City, w.consumption_enabled as ConsumptionEnabled,
  0 as DeliveryTimeAvailable, w.description as Description, w.external_id as ExternalId, w.house_number as HouseNumber, w.managed as Managed,
  w.name1 as Name1, w.name2 as Name2, w.name3 as Name3, w.purchasing_enabled as PurchasingEnabled, w.sequence as Sequence, w.shared as Shared,
  w.sl_direction as SlDirection, w.stock_restriction as StockRestriction, w.street as Street, w.changed as SynchronizationDate, w.type as Type,
  w.zip_code as ZipCode, 'BO-1' as BOEXTERNALID
from storage_locations w
where w.kind = 'W' and (@sync_dt is null or (select max(changed) from storage_locations where kind = 'W') > @sync_dt)
order by w.changed, w.id

-- query MOT.Sql.sync.QrInventoryTask
select 1 as master_id, t.id as TaskId, t.bo_id as BoId, t.description as Description, t.ithid as ITHID, t.storage_location_id as SlId,
  v.name1 as SlName, case when v.kind = 'V' then 1 else 0 end as SlVan, t.status as Status, t.type as Type
from inventory_tasks t join storage_locations v on v.id = t.storage_location_id
join current_vans c on c.van_id = t.storage_location_id
where c.username = @username and t.status in (10, 20)
order by t.id

-- query FENTEVEX.Sql.QrSwitchVanstockOwned.sql.QrSwitchVanstockOwned
select v.id as Id, v.bo_id as BoId, 'EvveTra Service' as BOName, v.external_id as ExternalId, v.license_plate as LicPlateNr,
  cast(v.logistics_provider as text) as LogisticsProvider
from storage_locations v join users u on u.username = v.owner
where v.kind = 'V' and u.user_id = @ownerResurceId
order by v.id

-- query FENTEVEX.Sql.logistics.QrAvailabilityCheck
select s.storage_location_id as SlId, l.name1 as SlName, case when l.kind = 'V' then 'VAN' else 'WAREHOUSE' end as Discriminator,
  case when l.kind = 'V' then l.attached_resource_name else null end as Qualifier, l.phone as Phone,
  round(abs(l.latitude - v.latitude) * 111 + abs(l.longitude - v.longitude) * 70, 1) as Distance,
  sum(s.quantity) as Quantity, sum(s.reserved) as ReservedQuantity, s.serial_number as Serialnumber, null as FixedPlaceLayout
from stock s join storage_locations l on l.id = s.storage_location_id
join current_vans c on c.username = @username join storage_locations v on v.id = c.van_id
where s.material_id = @materialmaster_id and s.quantity > 0 and s.storage_location_id <> c.van_id
  and ((l.kind = 'V' and @vanstock_search = 1) or (l.kind = 'W' and @warehouse_search = 1))
  and (@warehouse_id is null or s.storage_location_id = @warehouse_id)
group by s.storage_location_id, s.serial_number
order by Distance, SlName

-- query FENTEVEX.Sql.logistics.QrMaterialOfTheDay
select d.task_id as TaskId, d.material_id as MaterialId, m.material_key as MaterialKey, m.description as Description,
  m.unit_of_measure as UnitOfMeasure, d.quantity as Quantity, d.used_quantity as UsedQTY, d.serial_number as SerialNumber,
  d.cat6 as Cat6, d.cat8 as Cat8,
  (select coalesce(sum(s.quantity), 0) from stock s join current_vans c on c.van_id = s.storage_location_id
     where c.username = @username and s.material_id = d.material_id) as VanQuantity
from materials_of_the_day d join materials m on m.id = d.material_id
where d.username = @username and d.day = date('now')
order by d.task_id, m.material_key

-- query MOT.Sql.sync.QrDefaultWarehouse
select 2 as master_id, id as DefaultWarehouseId from storage_locations where kind = 'W' and sequence = 0

-- query MOT.Sql.sync.QrFixedPlaceLayout
select s.material_id as Id, t.ithid as ITHID, s.material_id as MaterialMasterId, t.storage_location_id as StorageLocationId,
  group_concat(b.name, ', ') as Place
from inventory_tasks t join stock s on s.storage_location_id = t.storage_location_id join bin_locations b on b.id = s.bin_location_id
where t.id = @invTaskId and s.quantity > 0
group by s.material_id

