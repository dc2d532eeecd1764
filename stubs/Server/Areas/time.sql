-- Time area of the server stand-in: the resources' calendars (the work days the time clock
-- starts and ends, additional calendars, accepted absences), their work activities (the time
-- clock's stamps), calendar activities, absence requests, the calendar report templates and the
-- reports filled for calendars, and the divisions and resources of the resource planning (Gantt).
-- The tasks that the calendar shows (their allocations, the work done on them, the work basket's
-- planned ones) are the tasks area's (tasks, task_works, task_types). Dates are kept as UTC text
-- and seeded relative to the day the stand-in starts.

-- The technician may also fill calendar reports and see the work basket's tasks in the calendar.
insert into profile_grants values
  ('TECHNICIAN', 'MonoMOT.FILL_CALENDAR_REPORTS', 'w'),
  ('TECHNICIAN', 'MonoMOT.TASKWORKBASKET_AGENDA_ALLOWED', 'w');

-- Class ids of the calendar items (their Cid), as the server's entity classes.
create table time_calendar_classes (name text primary key, cid integer not null);
insert into time_calendar_classes values
  ('ResourceCalendar', 10300),
  ('AbsenceRequest', 10310),
  ('TaskAlloc', 10320),
  ('TaskWork', 10330),
  ('WorkBasketTask', 10340);

create table time_calendar_activities (
  id integer primary key,
  code text not null,
  activity text not null,
  absence integer not null default 0,
  absence_type integer not null default 0,
  office_hour integer not null default 0,
  scheduling integer not null default 0,
  show_on_mot integer not null default 1,
  create_on_mot integer not null default 0,
  is_absence_request integer not null default 0,
  paid integer not null default 1,
  default_duration integer not null default 0,
  min_interval integer not null default 0,
  color text,
  additional_info text);

insert into time_calendar_activities values
  (1, 'WORK', 'Field service', 0, 0, 1, 1, 1, 0, 0, 1, 480, 0, '#3a87ad', null),
  (2, 'TRAINING', 'Training', 0, 0, 1, 1, 1, 0, 0, 1, 240, 0, '#6a5acd', null),
  (3, 'ONCALL', 'On-call duty', 0, 0, 0, 0, 1, 0, 0, 1, 240, 0, '#cd853f', null),
  (10, 'VACATION', 'Vacation', 1, 10, 0, 0, 1, 1, 1, 1, 480, 60, '#8fbc8f', 'VAC'),
  (11, 'SICK', 'Sick leave', 1, 10, 0, 0, 1, 1, 1, 1, 480, 60, '#f08080', 'SICK'),
  (12, 'DOCTOR', 'Doctor visit', 1, 40, 0, 0, 1, 1, 1, 1, 60, 15, '#d3d3d3', 'DOC');

-- The calendar range that the synchronised calendar covers (days before and after today).
create table time_calendar_range (days_before integer not null, days_after integer not null);
insert into time_calendar_range values (1, 7);

-- The named time intervals of a day (key, translated name, hours and minutes) that the small-data
-- sync stores.
create table time_calendar_intervals (
  id integer primary key,
  key_name text not null,
  name text not null,
  add_info text,
  start_hour integer not null,
  start_minute integer not null,
  end_hour integer not null,
  end_minute integer not null,
  sequence integer not null);
insert into time_calendar_intervals values
  (1, 'MORNING', 'Morning', 'Before lunch', 8, 0, 12, 0, 1),
  (2, 'AFTERNOON', 'Afternoon', 'After lunch', 12, 30, 17, 0, 2),
  (3, 'EVENING', 'Evening', 'On-call hours', 18, 0, 22, 0, 3);

-- The calendars of the resources: work days (started, ended and their times as the time clock
-- stamps them), additional calendars (additional = 1) and accepted absences (from an absence
-- request, mot_id).
create table time_resource_calendars (
  id integer primary key,
  username text not null,
  activity_id integer not null,
  begin_time datetime not null,
  end_time datetime not null,
  partition_id integer,
  partition_name text,
  region_id integer,
  region text,
  location text,
  comments text,
  additional integer not null default 0,
  mot_id integer,
  started integer not null default 0,
  ended integer not null default 0,
  first_work_start datetime,
  last_work_end datetime,
  work_time integer not null default 0,
  pause_time integer not null default 0);

insert into time_resource_calendars values
  (500, 'tech', 1, datetime('now', 'start of day', '-1 day', '+8 hours'), datetime('now', 'start of day', '-1 day', '+17 hours'),
   1, 'North', 11, 'Oslo city', 'Depot Oslo', 'Regular day', 0, null, 1, 1,
   datetime('now', 'start of day', '-1 day', '+8 hours', '+5 minutes'), datetime('now', 'start of day', '-1 day', '+16 hours', '+50 minutes'), 495, 30),
  (501, 'tech', 1, datetime('now', 'start of day', '+8 hours'), datetime('now', 'start of day', '+17 hours'),
   1, 'North', 11, 'Oslo city', 'Depot Oslo', 'Regular day', 0, null, 0, 0, null, null, 0, 0),
  (502, 'tech', 1, datetime('now', 'start of day', '+1 day', '+8 hours'), datetime('now', 'start of day', '+1 day', '+17 hours'),
   1, 'North', 12, 'Oslo west', 'Depot Oslo', null, 0, null, 0, 0, null, null, 0, 0),
  (503, 'tech', 2, datetime('now', 'start of day', '+2 days', '+9 hours'), datetime('now', 'start of day', '+2 days', '+13 hours'),
   1, 'North', 11, 'Oslo city', 'Training centre', 'Heat pump course', 0, null, 0, 0, null, null, 0, 0),
  (504, 'tech', 3, datetime('now', 'start of day', '+18 hours'), datetime('now', 'start of day', '+22 hours'),
   1, 'North', 11, 'Oslo city', 'Home', 'Stand-by', 1, null, 0, 0, null, null, 0, 0),
  (510, 'tech', 10, datetime('now', 'start of day', '+4 days'), datetime('now', 'start of day', '+4 days', '+23 hours', '+59 minutes'),
   1, 'North', 11, 'Oslo city', null, 'Long weekend', 0, 7001, 0, 0, null, null, 0, 0),
  (520, 'multi', 1, datetime('now', 'start of day', '+8 hours'), datetime('now', 'start of day', '+17 hours'),
   2, 'South', 21, 'Bergen', 'Depot Bergen', null, 0, null, 0, 0, null, null, 0, 0);

-- The time clock's stamps of a calendar: 10 work started, 30 pause started, 40 pause ended (work
-- goes on), 20 work ended.
create table time_work_activities (
  id integer primary key autoincrement,
  calendar_id integer not null,
  status integer not null,
  time datetime not null,
  info text,
  notice text);

insert into time_work_activities (calendar_id, status, time, info) values
  (500, 10, datetime('now', 'start of day', '-1 day', '+8 hours', '+5 minutes'), 'Started at the depot'),
  (500, 30, datetime('now', 'start of day', '-1 day', '+12 hours'), 'Lunch'),
  (500, 40, datetime('now', 'start of day', '-1 day', '+12 hours', '+30 minutes'), null),
  (500, 20, datetime('now', 'start of day', '-1 day', '+16 hours', '+50 minutes'), 'Back at the depot');

-- Where each resource stands: 0 idle, 10 working, 20 suspended, 30 busy (ResourceStatusEnum).
create table time_resource_status (
  username text primary key,
  status integer not null,
  substatus integer not null default 0,
  trip_status integer not null default 0,
  credits integer);

insert into time_resource_status values
  ('tech', 0, 0, 0, null),
  ('multi', 0, 0, 0, null),
  ('otp', 0, 0, 0, null);

-- Absence requests: 1 waiting for approval, 3 accepted (its calendar is in time_resource_calendars),
-- 4 rejected, 5 obsolete (MAbsenceRequestStatus); removed ones are kept with removed set.
create table time_absence_requests (
  id integer primary key,
  mot_id integer not null,
  username text not null,
  activity_id integer not null,
  begin_time datetime not null,
  end_time datetime not null,
  continuous integer not null default 1,
  status integer not null,
  description text,
  rejection_reason text,
  time_zone text,
  operation_type integer not null default 0,
  created datetime not null,
  removed datetime);

insert into time_absence_requests values
  (700, 7001, 'tech', 10, datetime('now', 'start of day', '+4 days'), datetime('now', 'start of day', '+4 days', '+23 hours', '+59 minutes'),
   1, 3, 'Long weekend', null, null, 0, datetime('now', '-20 days'), null),
  (701, 7002, 'tech', 10, datetime('now', 'start of day', '+10 days'), datetime('now', 'start of day', '+12 days', '+23 hours', '+59 minutes'),
   1, 1, 'Family visit', null, null, 0, datetime('now', '-2 days'), null),
  (702, 7003, 'tech', 10, datetime('now', 'start of day', '+20 days'), datetime('now', 'start of day', '+21 days', '+23 hours', '+59 minutes'),
   1, 4, 'Fishing trip', 'Too many absences that week', null, 0, datetime('now', '-10 days'), null);

-- The report templates of calendars (the parameter names the kind of calendar; a template with a
-- form names the workflow area's form template, the form's type, owner (the calendar) and
-- configuration (the template), which synchronizeForms hands out) and the reports filled for them
-- (sendCalendarReport).
create table time_report_templates (
  id integer primary key,
  parameter_name text not null,
  calendar_id integer not null,
  report_template_id integer not null,
  description text,
  source_status integer not null default 0,
  destination_status integer not null default 0,
  mandatory integer not null default 0,
  signature integer not null default 0,
  signature_mandatory integer not null default 0,
  signature_se integer not null default 0,
  signature_se_mandatory integer not null default 0,
  multi_copies integer not null default 0,
  multilingual integer not null default 0,
  show_sequence integer not null default 1,
  form_template_id integer,
  form_type text,
  form_owner integer,
  form_config integer);

insert into time_report_templates values
  (601, 'MOT.Sql.calendar.QrPlannedCalendar', 500, 320, 'Daily work report', 0, 0, 1, 0, 0, 0, 0, 0, 0, 1, 7001, 'Report', 500, 601),
  (602, 'MOT.Sql.calendar.QrPlannedCalendar', 501, 320, 'Daily work report', 0, 0, 1, 0, 0, 0, 0, 0, 0, 1, 7001, 'Report', 501, 602),
  (603, 'MOT.Sql.calendar.QrPlannedCalendar', 502, 320, 'Daily work report', 0, 0, 1, 0, 0, 0, 0, 0, 0, 1, 7001, 'Report', 502, 603);

create table time_calendar_reports (
  id integer primary key autoincrement,
  calendar_id integer not null,
  report_template_id integer not null,
  hid text,
  status integer not null default 1,
  report_status integer not null default 0,
  source_status integer not null default 0,
  destination_status integer not null default 0,
  form_id integer,
  document_available integer not null default 0,
  created datetime not null,
  received datetime,
  content text);

insert into time_calendar_reports (id, calendar_id, report_template_id, hid, status, report_status, form_id, document_available, created, received, content) values
  (650, 500, 320, 'R-650', 1, 10, null, 1, datetime('now', 'start of day', '-1 day', '+16 hours', '+45 minutes'),
   datetime('now', 'start of day', '-1 day', '+16 hours', '+46 minutes'), 'Three boilers serviced');

-- The resource planning (Gantt): divisions and the resources that belong to them.
create table time_gantt_divisions (id integer primary key, name text not null, parent_id integer, sequence integer not null);
insert into time_gantt_divisions values
  (1, 'North service', null, 1),
  (2, 'South service', null, 2);

create table time_gantt_resources (
  id integer primary key,
  division_id integer not null,
  username text,
  first_name text,
  last_name text,
  personal_number text,
  partition_name text,
  region_name text,
  status integer not null default 0,
  color text,
  sequence integer not null,
  member_from datetime,
  member_to datetime);

insert into time_gantt_resources values
  (1001, 1, 'tech', 'Tom', 'Tech', 'P-1001', 'North', 'Oslo city', 0, '#3a87ad', 1, datetime('now', '-1 year'), null),
  (1101, 1, 'anna', 'Anna', 'Alder', 'P-1101', 'North', 'Oslo west', 10, '#8fbc8f', 2, datetime('now', '-1 year'), null),
  (1102, 1, 'ben', 'Ben', 'Birch', 'P-1102', 'North', 'Oslo city', 0, '#cd853f', 3, datetime('now', '-1 year'), datetime('now', '-1 month')),
  (1002, 2, 'multi', 'Mia', 'Multi', 'P-1002', 'South', 'Bergen', 0, '#6a5acd', 1, datetime('now', '-1 year'), null);

-- What the time clock sent (resourceCalendarAction), one row a call.
create table time_calendar_actions (
  id integer primary key autoincrement,
  username text not null,
  calendar_id integer,
  action integer not null,
  time datetime not null,
  notice text,
  received datetime not null);

-- The multiple queries of the calendar take the login area's master (QrFakeMultipleMaster); their
-- sub-queries carry no master_id.
-- query MOT.Sql.sync.QrCalendarActivity
-- The small-data sync's calendar activities and range, in its crc group 1.
select 1 as master_id, a.id as Id, a.absence as Absence, a.absence_type as AbsenceType, a.activity as Activity, a.additional_info as AdditionalInfo,
  a.create_on_mot as CreateOnMot, a.default_duration as DefaultDuration, a.code as ExternalId, a.code as ExternalId2,
  null as FixedEndHour, null as FixedEndMinute, null as FixedStartHour, null as FixedStartMinute,
  a.is_absence_request as IsAbsenceRequest, a.min_interval as MinInterval, a.office_hour as OfficeHour, a.paid as Paid,
  a.scheduling as Scheduling, a.show_on_mot as ShowOnMot
from time_calendar_activities a

-- query MOT.Sql.sync.QrCalendarRange
select 1 as master_id, datetime('now', 'start of day', '-' || days_before || ' days') as Start,
  datetime('now', 'start of day', '+' || (days_after + 1) || ' days', '-1 second') as "End"
from time_calendar_range

-- query MOT.Sql.sync.QrCalendarTimeInterval
select 1 as master_id, i.id as ID, i.name as KEYNAME, i.key_name as KEYNAMEUNTRANSLATED, i.add_info as ADDINFO, i.add_info as ADDINFOUNTRANSLATED,
  i.start_hour as STARTHOUR, i.start_minute as STARTMINUTE, i.end_hour as ENDHOUR, i.end_minute as ENDMINUTE, i.sequence as SHOWSEQUENCE
from time_calendar_intervals i

-- query MOT.Sql.calendar.QrPlannedCalendar
-- No count of filled reports: the client counts them from QrEntityFulfilledReport (FilledReportsCounter is its own).
select c.id as Id, k.cid as Cid, a.activity as Title, a.activity as Activity, c.comments as Description, c.begin_time as "Begin", c.end_time as "End",
  a.color as Color, c.location as Location, a.absence as Absence, a.scheduling as Scheduling, c.ended as Ended,
  c.first_work_start as FirstWorkStart, c.last_work_end as LastWorkEnd, c.work_time as WorkTime, c.pause_time as PauseTime,
  null as HOMEGEOLOCID, c.partition_name as PARTITIONNAME
from time_resource_calendars c
join time_calendar_activities a on a.id = c.activity_id
join time_calendar_classes k on k.name = 'ResourceCalendar'
where c.username = @username and c.additional = 0 and c.end_time >= @startTime and c.begin_time <= @endTime

-- query MOT.Sql.calendar.QrResourceAdditionalCalendar
select c.id as Id, k.cid as Cid, a.activity as Title, c.comments as Description, c.begin_time as "Begin", c.end_time as "End",
  a.color as Color, c.location as Location
from time_resource_calendars c
join time_calendar_activities a on a.id = c.activity_id
join time_calendar_classes k on k.name = 'ResourceCalendar'
where c.username = @username and c.additional = 1 and c.end_time >= @startTime and c.begin_time <= @endTime

-- query MOT.Sql.calendar.QrCalendarReportTemplates
select t.id as Id, t.calendar_id as CalendarId, t.report_template_id as ReportTemplateId, t.description as Description,
  t.source_status as SourceStatus, t.destination_status as DestinationStatus, t.mandatory as Mandatory, t.signature as Signature,
  t.signature_mandatory as SignatureMandatory, t.signature_se as SignatureSE, t.signature_se_mandatory as SignatureSEMandatory,
  t.multi_copies as MultiCopies, t.multilingual as Multilingual, t.show_sequence as ShowSequence,
  t.form_template_id as FormTemplateId, t.form_type as FormType, t.form_owner as FormOwner, t.form_config as FormConfig
from time_report_templates t
join time_resource_calendars c on c.id = t.calendar_id
where c.username = @username and t.parameter_name = @parameterName

-- query MOT.Sql.calendar.QrEntityFulfilledReport
select r.id as ReportId, r.calendar_id as CalId, r.report_template_id as ReportTemplateId, r.created as CreationDt,
  r.document_available as DocumentAvailable, r.form_id as FormId, r.hid as HID, r.report_status as Report_Status,
  r.status as Status, r.source_status as SourceStatus, r.destination_status as DestinationStatus
from time_calendar_reports r
join time_resource_calendars c on c.id = r.calendar_id
where c.username = @username
  and exists (select 1 from time_report_templates t where t.calendar_id = r.calendar_id and t.parameter_name = @parameterName)

-- query MOT.Sql.calendar.QrSynchronizedWorkActivity
-- A stamp's text (Info, here and in QrWorkActivity): the comment typed at the time clock, else its info.
select w.calendar_id as CALENDARID, w.status as Status, w.time as Time, coalesce(w.notice, w.info) as Info, a.activity as Activity, c.activity_id as CalendarActivityId
from time_work_activities w
join time_resource_calendars c on c.id = w.calendar_id
join time_calendar_activities a on a.id = c.activity_id
where c.username = @username and @parameterName is not null
order by w.time, w.id

-- query MOT.Sql.calendar.QrCalendarCheck
select count(*) as CalendarExists from time_resource_calendars where id = @calendarId and username = @username

-- query MOT.Sql.calendar.QrWorkActivity
select w.status as Status, w.time as Time, coalesce(w.notice, w.info) as Info, a.activity as Activity, c.activity_id as CalendarActivityId
from time_work_activities w
join time_resource_calendars c on c.id = w.calendar_id
join time_calendar_activities a on a.id = c.activity_id
where c.username = @username and w.calendar_id = @calendarId
order by w.time, w.id

-- query MOT.Sql.calendar.QrWorkActivityIdList
select w.calendar_id as CalendarId, w.status as Status, w.time as Time
from time_work_activities w
join time_resource_calendars c on c.id = w.calendar_id
where c.username = @username and instr(',' || replace(@calendarIdList, ' ', '') || ',', ',' || w.calendar_id || ',') > 0
order by w.calendar_id, w.time, w.id

-- query MOT.Sql.calendar.QrAbsenceRequest
select r.id as Id, k.cid as Cid, r.mot_id as MotId, a.activity as Title, a.activity as ActivityName, r.activity_id as AbsenceType,
  r.description as Description, r.begin_time as "Begin", r.end_time as "End", r.continuous as ContinuousInterval,
  cast(strftime('%H', r.begin_time) as integer) as StartHour, cast(strftime('%M', r.begin_time) as integer) as StartMin,
  cast(strftime('%H', r.end_time) as integer) as EndHour, cast(strftime('%M', r.end_time) as integer) as EndMin,
  r.status as Status, r.rejection_reason as RejectionReason, r.time_zone as TimeZone, null as Offset, r.operation_type as OperationType,
  a.color as Color, a.color as DBColor, 0 as HomeGeoLoc
from time_absence_requests r
join time_calendar_activities a on a.id = r.activity_id
join time_calendar_classes k on k.name = 'AbsenceRequest'
where r.username = @username and r.removed is null and r.end_time >= @startDate and r.begin_time <= @endDate
  and instr(',' || replace(@statusList, ' ', '') || ',', ',' || r.status || ',') > 0

-- query MOT.Sql.calendar.QrAcceptedAbsenceRequest
select c.id as Id, k.cid as Cid, c.mot_id as MotId, a.activity as Title, c.activity_id as AbsenceType, c.activity_id as ActivityId,
  a.absence_type as ActivityType, a.absence as CalendarActivityAbsence, a.absence_type as CalendarActivityType,
  a.create_on_mot as CreateOnMot, a.scheduling as Scheduling, a.show_on_mot as ShowOnMot, 0 as IsLastGroupable,
  c.comments as Description, c.begin_time as "Begin", c.end_time as "End", 3 as Status, null as TimeZone, null as Offset,
  0 as OperationType, a.color as Color, a.color as DBColor, 0 as HomeGeoLoc
from time_resource_calendars c
join time_calendar_activities a on a.id = c.activity_id
join time_calendar_classes k on k.name = 'ResourceCalendar'
where c.username = @username and c.end_time >= @startDate and c.begin_time <= @endDate and a.absence = 1

-- query MOT.Sql.calendar.QrTaskAlloc
-- The planned allocations of the user's tasks (not in the work basket).
select coalesce(t.task_alloc_id, t.id) as Id, k.cid as Cid, coalesce(t.short_description, t.description) as Title, t.description as TaskDescription,
  t.id as TaskId, t.hid as THID, trim(coalesce(t.loc_street, '') || ' ' || coalesce(t.loc_house_nr, '') || ', ' || coalesce(t.loc_zip, '') || ' ' || coalesce(t.loc_city, '')) as Location,
  t.sched_start as "Begin", t.sched_end as "End", t.status as TaskStatus, t.sub_state_name as TaskInternalStateCode, y.template_color as Color
from tasks t
join task_types y on y.id = t.task_type_id
join time_calendar_classes k on k.name = 'TaskAlloc'
where t.username = @username and t.in_workbasket = 0 and t.sched_start is not null and t.sched_end >= @startTime and t.sched_start <= @endTime

-- query MOT.Sql.calendar.QrTaskWork
-- The user's finished visits of tasks, from the start of the work (or the trip) to leaving the field.
select w.id as Id, k.cid as Cid, coalesce(t.short_description, t.description) as Title, t.description as TaskDescription,
  t.id as TaskId, t.hid as THID, trim(coalesce(t.loc_street, '') || ' ' || coalesce(t.loc_house_nr, '') || ', ' || coalesce(t.loc_zip, '') || ' ' || coalesce(t.loc_city, '')) as Location,
  coalesce(w.work_started, w.enter_field, w.trip_started) as "Begin", w.leave_field as "End", t.status as TaskStatus, t.info as InfoIdc,
  0 as Support, y.template_color as Color
from task_works w
join tasks t on t.id = w.task_id
join task_types y on y.id = t.task_type_id
join time_calendar_classes k on k.name = 'TaskWork'
where w.username = @username and w.leave_field is not null and w.leave_field >= @startTime and coalesce(w.work_started, w.enter_field, w.trip_started) <= @endTime

-- query MOT.Sql.calendar.QrWorkBasketTask
-- The tasks of the user's work basket that are planned (a slot or a plan date and their duration).
select t.id as Id, k.cid as Cid, coalesce(t.short_description, t.description) as Title, t.description as TaskDescription,
  t.id as TaskId, t.hid as THID, trim(coalesce(t.loc_street, '') || ' ' || coalesce(t.loc_house_nr, '') || ', ' || coalesce(t.loc_zip, '') || ' ' || coalesce(t.loc_city, '')) as Location,
  t.region as TaskExecutionLocation, coalesce(t.sched_start, t.plan_dt) as "Begin",
  coalesce(t.sched_end, datetime(t.plan_dt, '+' || coalesce(t.duration, 60) || ' minutes')) as "End",
  t.status as TaskStatus, t.sub_state_name as TaskInternalStateCode, y.template_color as Color
from tasks t
join task_types y on y.id = t.task_type_id
join time_calendar_classes k on k.name = 'WorkBasketTask'
where t.username = @username and t.in_workbasket = 1 and coalesce(t.sched_start, t.plan_dt) is not null
  and coalesce(t.sched_end, datetime(t.plan_dt, '+' || coalesce(t.duration, 60) || ' minutes')) >= @startTime
  and coalesce(t.sched_start, t.plan_dt) <= @endTime

-- query FENTEVEX.Sql.gantt.QrGanttDivision
select d.id as master_id, d.id as DivisionId, d.name as DivisionName, 0 as Checked
from time_gantt_divisions d
order by d.sequence

-- query MOT.Sql.gantt.QrGanttResource
select r.division_id as master_id, r.id as RESOURCEID, r.id as USERID, r.username as USERNAME, r.username as RESNAME,
  r.first_name || ' ' || r.last_name as REALRESNAME, r.first_name as FIRSTNAME, r.last_name as LASTNAME,
  r.first_name as REALFIRSTNAME, r.last_name as REALLASTNAME, r.personal_number as PERSONALNUMBER,
  r.division_id as DIVISIONID, d.name as DIVISIONNAME, d.parent_id as PARENTDIVISIONID, r.sequence as DIVISIONSEQUENCENR,
  r.member_from as DIVISIONMEMBERSHIPSTARTDT, r.member_to as DIVISIONMEMBERSHIPENDDT,
  r.partition_name as PARTITIONNAME, r.region_name as REGIONNAME, r.status as RESSTATUS, r.color as RESOURCECOLOR,
  1 as ISHUMAN, 1 as ISINTERN, r.last_name || ' ' || r.first_name as SORTFIELD,
  (select c.id from time_resource_calendars c where c.username = r.username and c.started = 1 and c.ended = 0) as CURRENTCALENDARID
from time_gantt_resources r
join time_gantt_divisions d on d.id = r.division_id
where (@divisions is null or instr(',' || replace(@divisions, ' ', '') || ',', ',' || r.division_id || ',') > 0)
  and r.member_from <= @endTime and (r.member_to is null or r.member_to >= @startTime)
order by r.division_id, r.sequence
