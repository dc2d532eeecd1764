-- User area of the server stand-in: the expenses of the users with their types (and the list of
-- values the expense screens read), the info alerts with their attachments and who read them,
-- the personal texts, and the users' notifications.

-- The server's expense types; the list of values EXPENSE / EXPENSE_TYPE below is made from them.
-- A type with a fixed amount fixes the amount of its expenses (the list entry's additional info).
create table expense_types (code text primary key, name text not null, unit text not null, fixed_amount text, position integer not null);

-- approval_status: ApprovalStatusType (0 not decided, 10 approved, 20 discarded); an expense stays
-- editable until it is decided. Amounts are kept as the client sends them (text).
create table expenses (
  id integer primary key,
  username text not null,
  begin_date datetime not null,
  exp_type text not null,
  exp_name text,
  amount text not null,
  unit text,
  comment text,
  approval_status integer not null default 0,
  editable integer not null default 1,
  created datetime,
  changed datetime);

-- The receipts of an expense; their bodies are query streams. An attachment uploaded as a
-- temporary attachment keeps the hid of its upload. removed: removeExpenseAttachment.
create table expense_attachments (
  id integer primary key,
  expense_id integer not null,
  client_id integer,
  name text,
  filename text,
  file_extension text,
  hid text not null,
  created datetime,
  removed datetime);

-- Info alerts for every user while valid; alert_reads: who marked which alert read.
create table alerts (
  id integer primary key,
  name text not null,
  message text not null,
  add_info1 text,
  status integer not null default 1,
  valid_from datetime not null,
  valid_to datetime not null);

create table alert_reads (alert_id integer not null, username text not null, read_at datetime not null);

-- type: AttachmentType (30 a URL, opened in the browser; other types are files with a body).
create table alert_attachments (
  id integer primary key,
  alert_id integer not null,
  cid integer not null,
  name text,
  description text,
  path_url text,
  type integer not null,
  body blob);

-- Personal texts of a user by group (the program's list shows the group GENERAL). mot_id: the
-- client's temporary id of an added text, so that a repeated add is answered with the same row.
create table personal_texts (
  id integer primary key,
  username text not null,
  group_name text not null,
  name text not null,
  value text,
  mot_id integer,
  created datetime,
  changed datetime);

-- status: MNotificationMessageConstants (10 new, 20 seen, 30 deleted); action_type:
-- MNotificationActionType (20 a message that opens nothing).
create table user_notifications (
  id integer primary key,
  username text not null,
  from_user_id integer,
  from_name text,
  message text not null,
  category text,
  sent datetime not null,
  status integer not null default 10,
  show_at_login integer not null default 0,
  action_type integer,
  entity integer,
  entity_cid integer,
  entity_type text,
  entity_start datetime,
  entity_end datetime,
  uhid text,
  status_changed datetime);

insert into expense_types values
  ('MEAL', 'Meal', 'GBP', null, 1),
  ('HOTEL', 'Hotel', 'GBP', null, 2),
  ('MILEAGE', 'Mileage', 'km', null, 3),
  ('ALLOWANCE', 'Daily allowance', 'GBP', '25', 4);

-- Dates relative to the start of the stand-in, so that the seed stays inside the program's sync
-- window (six months back, one ahead) and the overview's current month.
insert into expenses (id, username, begin_date, exp_type, exp_name, amount, unit, comment, approval_status, editable, created, changed) values
  (5001, 'tech', datetime('now', 'start of month', '+1 day', '+9 hours'), 'MEAL', 'Meal', '18.50', 'GBP', 'Lunch at the customer', 0, 1, datetime('now'), datetime('now')),
  (5002, 'tech', datetime('now', 'start of month', '+1 day', '+10 hours'), 'MILEAGE', 'Mileage', '42', 'km', 'Trip to the warehouse', 0, 1, datetime('now'), datetime('now')),
  (5003, 'tech', datetime('now', 'start of month', '-1 month', '+4 days', '+9 hours'), 'HOTEL', 'Hotel', '120', 'GBP', 'Night in Leeds', 10, 0, datetime('now'), datetime('now')),
  (5004, 'multi', datetime('now', 'start of month', '+1 day', '+9 hours'), 'MEAL', 'Meal', '9', 'GBP', 'Breakfast', 0, 1, datetime('now'), datetime('now'));

insert into expense_attachments (id, expense_id, client_id, name, filename, file_extension, hid, created) values
  (6001, 5001, null, 'receipt', 'receipt.txt', 'txt', 'expense-6001', datetime('now'));

insert into query_streams (hid, cid, id, username, name, body, received) values
  ('expense-6001', 10300, 6001, 'tech', 'receipt.txt', cast('Lunch 18.50 GBP' as blob), datetime('now'));

insert into alerts values
  (7001, 'Van inspection', 'Bring your van to the workshop for its yearly inspection.', null, 1, '2020-01-01 00:00:00', '2099-12-31 00:00:00'),
  (7002, 'New safety rules', 'Read the new safety rules before your next ladder job.', null, 1, '2020-01-01 00:00:00', '2099-12-31 00:00:00'),
  (7003, 'Old alert', 'No longer valid.', null, 1, '2020-01-01 00:00:00', '2020-12-31 00:00:00');

insert into alert_attachments values
  (7101, 7001, 10200, 'inspection.txt', 'Inspection checklist', null, 10, cast('Inspection checklist: lights, tyres, brakes.' as blob)),
  (7102, 7002, 10200, 'Safety rules', 'The rules online', 'http://127.0.0.1/safety-rules', 30, null);

insert into personal_texts (id, username, group_name, name, value, created, changed) values
  (8001, 'tech', 'GENERAL', 'No access', 'The customer was not at home.', datetime('now'), datetime('now')),
  (8002, 'tech', 'GENERAL', 'Parts ordered', 'Spare parts are ordered, a second visit follows.', datetime('now'), datetime('now')),
  (8003, 'multi', 'GENERAL', 'Done', 'Work done.', datetime('now'), datetime('now'));

-- No notification is shown at login (that would put its list before the menu of every login).
insert into user_notifications (id, username, from_user_id, from_name, message, category, sent, status, show_at_login, action_type) values
  (9001, 'tech', 2001, 'Dispatch', 'Your absence request for next Friday is approved.', 'ABSENCE', datetime('now', '-1 day'), 10, 0, 20),
  (9002, 'tech', 2001, 'Dispatch', 'Please call the office.', 'MESSAGE', datetime('now', '-2 hours'), 10, 0, 20),
  (9003, 'tech', 2001, 'Dispatch', 'Old message.', 'MESSAGE', datetime('now', '-10 days'), 20, 0, 20);

-- The list of values of the expense types (EXPENSE / EXPENSE_TYPE), made from them, in the
-- login area's tables of the lists of values that its LOV_SQLITE sync delivers.
create table if not exists lov_groups (id integer primary key, mastertype text, grouptype text not null, hash integer not null);
create table if not exists lov_entries (id integer primary key, group_id integer not null, text text, text_it text, text_en text, text_fr text, text_de text,
  code text not null, additionalinfo text, restrictioncode integer, root_id integer, father_id integer, showsequence integer);

insert into lov_groups (id, mastertype, grouptype, hash) values (22001, 'EXPENSE', 'EXPENSE_TYPE', 1);

insert into lov_entries (id, group_id, text, text_en, code, additionalinfo, showsequence)
  select 22100 + position, 22001, name, name, code, fixed_amount, position from expense_types;

-- The small-data sync's sub-queries of this area (sub-queries of the login area's
-- QrFakeMultipleMaster): rows of master_id 1, the data sent every time. Each query's comment
-- stands after its query line.

-- query MOT.Sql.sync.QrPersonalText
-- The user's personal texts.
select 1 as master_id, id as Id, 10050 as Cid, group_name as GroupName, name as Name, value as Value
from personal_texts where username = @username

-- query MOT.Sql.sync.QrMlogisticsAlerts
-- The alerts valid now, read or not by the user (filterByUserBo: all users see the same alerts).
select 1 as master_id, a.id as AlertId, a.name as Name, a.message as AlertMessage, a.add_info1 as AddInfo1, a.status as Status,
  a.valid_from as ValidFrom, a.valid_to as ValidTo,
  (select count(*) from alert_reads r where r.alert_id = a.id and r.username = @username) > 0 as Read
from alerts a where a.valid_from <= datetime('now') and a.valid_to >= datetime('now')

-- query MOT.Sql.sync.QrMlogisticsAlertsAttachments
select 1 as master_id, t.alert_id as AlertId, t.id as AttachId, t.cid as AttachCid, t.name as AttachName, t.description as AttachDescription,
  t.path_url as PathUrl, t.type as Type
from alert_attachments t join alerts a on a.id = t.alert_id
where a.valid_from <= datetime('now') and a.valid_to >= datetime('now')

-- query FENTEVEX.Sql.QrUserNotifications.sql.QrUserNotifications
-- The user's notifications that are not deleted (login = 1: those shown at login), master of the
-- notifications' multiple query (UserNotifications.Sync), keyed by ID.
select n.id as ID, u.user_id as USERID, n.from_user_id as FROMUSERID, n.from_name as FROMNAME, n.message as MESSAGE, n.category as CATEGORY,
  n.sent as DATETIME, n.status as STATUS, n.show_at_login as SHOWATLOGIN, n.action_type as ACTIONTYPE, n.entity as ENTITY,
  n.entity_cid as ENTITYCID, n.entity_type as ENTITYTYPE, n.entity_start as ENTITYSTARTDT, n.entity_end as ENTITYENDDT, n.uhid as UHID
from user_notifications n join users u on u.username = n.username
where n.username = @username and n.status <> 30 and (@login = 0 or n.show_at_login = 1)

-- query FENTEVEX.Sql.QrMLogisticsAlertAttachment.sql.QrMLogisticsAlertAttachment
-- Sub-query of the notifications: the attachments of the valid alerts (no master_id: all of them).
select t.id as ID, t.alert_id as ALERT_ID, t.cid as AttachCid, t.name as NAME, t.description as DESCRIPTION, t.path_url as PathUrl, t.type as Type
from alert_attachments t join alerts a on a.id = t.alert_id
where a.valid_from <= datetime('now') and a.valid_to >= datetime('now')
