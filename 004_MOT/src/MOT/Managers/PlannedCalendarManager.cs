/*
 * Fetches planned calendar entries and additional resource calendars for a date window from the
 * server and mirrors them into PlannedCalendarStorage. Sync picks the window, LoadPlannedCalendars
 * adds the sub-requests, and one ExecuteSync runs them all. Stored entries that the storage
 * reports as not needed are then deleted. ProcessPlannedCalendarResult attaches report templates,
 * fulfilled reports and work activities to each item and stores it as a TBPlannedCalendarEntry.
 * ToCalendar goes the other way, rebuilding a calendar item from a stored entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.WeakEvents;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Form.Sync;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Query;
using MOT.Sql;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.Sql.calendar;
using MOT.Synchronization;
using MOT.Sql.QrFakeMultipleMaster.sql;

namespace MOT.Managers
{
	public class PlannedCalendarManager : IQuerySyncHandler
	{
		/// <summary>
		/// Returned by GetKey, and used when Sync records the synchronization date.
		/// </summary>
		public const string SyncKey = "PLANNED_CALENDAR";

		public PlannedCalendarManager()
		{
		}

		public string GetDisplayLabel()
		{
			return MApplication.Translate("PlannedCalendarSync.WaitLabel", "Calendar Activities", new object[0]);
		}

		/// <summary>
		/// Passed as the first argument to the report template, fulfilled report and work activity
		/// sub-requests, so an override changes all three queries.
		/// </summary>
		public virtual string GetQueryName()
		{
			return "MOT.Sql.calendar.QrPlannedCalendar";
		}

		public string GetKey()
		{
			return SyncKey;
		}

		private readonly SmartWeakEvent<EventArgs> PlannedCalendarListUpdateEvt = new SmartWeakEvent<EventArgs>();
		public event EventHandler<EventArgs> PlannedCalendarListUpdate
		{
			add
			{
				PlannedCalendarListUpdateEvt.Add(value);
			}
			remove
			{
				PlannedCalendarListUpdateEvt.Remove(value);
			}
		}

		public void Sync(bool forced, object pars)
		{
			// Default window runs from the start of yesterday to the end of the day seven days
			// ahead; run on a Wednesday, that is Tuesday 00:00 through the end of next Wednesday.
			// A stored CALENDAR_RANGE replaces both bounds.
			var calRange = Synchronization.SmallStuffStorage.Instance.Get<Sql.sync.ICalendarRange>("CALENDAR_RANGE");
			var start = DateTimeUtils.RoundToBeginOfDay(DateTime.Now.AddDays(-1));
			var end = DateTimeUtils.RoundToEndOfDay(DateTime.Now.AddDays(7));
			if (calRange != null)
			{
				start = calRange.Start;
				end = calRange.End;
				Logger.info("PlannedCalendarManager.Sync: At {0} the calendar range is set from 'SmallStuffStorage.CALENDAR_RANGE': START {1}, END {2}", DateTime.Now, start, end);
			}
			else
			{
				Logger.info("PlannedCalendarManager.Sync: At {0} the calendar range is set from hardcoded values: START {1}, END {2}", DateTime.Now, start, end);
			}

			var timeInterval = new MTimeInterval { StartTime = start, EndTime = end };
			var startTime = timeInterval.StartTime.Value;
			var endTime = timeInterval.EndTime.Value;
			var mqr = new MultipleQueryRequest();

			// All calendar queries hang as sub-requests under this master request and run together
			// in the single ExecuteSync call.
			mqr.MasterRequest = QrFakeMultipleMaster.GetQueryRequest();
			LoadPlannedCalendars(startTime, endTime, mqr);
			mqr.ExecuteSync();
			// Only QrPlannedCalendar rows go into this list, so additional calendars play no part
			// in choosing what to delete.
			var calendarEntries = getPlannedCalendarList(mqr);
			// A null list ends the sync without raising the update event or refreshing the sync
			// date.
			if (calendarEntries == null)
			{
				return;
			}
			var result = new List<MOT.Sql.calendar.ICalendarItem>();
			try
			{
				// Deletion runs before storing, so the fetched ids decide which older stored
				// entries are removed before the new ones are written.
				DeleteNotNeededOnes(calendarEntries);
				ProcessPlannedCalendarResult(mqr, result);
			}
			catch (Exception ex)
			{
				Logger.error(ex);
				// Errors are logged and rethrown wrapped in SilentException; the finally block
				// still raises the event with whatever items were added to result before the
				// failure.
				throw new EvviRel.AppBase.Communication.Exceptions.SilentException(ex);
			}
			finally
			{
				// The sender is the list of calendar items; the event args are
				// empty.
				PlannedCalendarListUpdateEvt?.Raise(result, EventArgs.Empty);
			}

			// Reached only when deletion and processing both succeeded.
			MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(GetKey(), DateTime.Now);
		}

		protected virtual List<IReportableCalendarItem> getPlannedCalendarList(MultipleQueryRequest mqr)
		{
			return mqr.GetQueryList<QrPlannedCalendar>().Cast<IReportableCalendarItem>().ToList();
		}

		private void DeleteNotNeededOnes(List<IReportableCalendarItem> list)
		{
			// The storage query receives the ids of all fetched entries, and each record it
			// returns is deleted by its Id.
			var ids = list.Select(pc => pc.Id).ToList();
			try
			{
				var plannedIds = PlannedCalendarStorage.Instance.GetNotNeededOnes(ids.ToArray());
				if (plannedIds != null && plannedIds.Any())
				{
					foreach (var id in plannedIds)
					{
						PlannedCalendarStorage.Instance.Delete(id.Id);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.error(ex);
				throw new EvviRel.AppBase.Communication.Exceptions.SilentException(ex);
			}
		}

		/// <summary>
		/// The additional-calendar flag picks the concrete type, and SetCalendarDescription relies
		/// on the same flag to cast it back.
		/// </summary>
		protected virtual ICalendarItem CreateCalendarInstance(TBPlannedCalendarEntry pce)
		{
			if (pce.IsAdditionalCalendar)
			{
				return new QrResourceAdditionalCalendar();
			}
			else
			{
				return new QrPlannedCalendar();
			}
		}

		/// <summary>
		/// The as casts expect the type CreateCalendarInstance made for the same flag; with any
		/// other type they yield null and the assignment throws.
		/// </summary>
		protected virtual void SetCalendarDescription(MOT.Sql.calendar.ICalendarItem pc, TBPlannedCalendarEntry pce)
		{
			if (pce.IsAdditionalCalendar)
			{
				(pc as QrResourceAdditionalCalendar).Description = pce.Description;
			}
			else
			{
				(pc as QrPlannedCalendar).Description = pce.Description;
			}
		}

		public virtual MOT.Sql.calendar.ICalendarItem ToCalendar(TBPlannedCalendarEntry pce)
		{
			var calendarInst = CreateCalendarInstance(pce);

			calendarInst.Id = pce.Id;
			calendarInst.Cid = pce.Cid;
			calendarInst.Title = pce.Title;
			SetCalendarDescription(calendarInst, pce);
			// A null Begin or End leaves the new instance's own value in place.
			if (pce.Begin != null)
			{
				calendarInst.Begin = pce.Begin;
			}
			if (pce.End != null)
			{
				calendarInst.End = pce.End;
			}
			calendarInst.Color = pce.Color;

			// The entry's reports are copied into a new list, so later changes to the item's list
			// do not reach the entry.
			if (pce.Reports != null)
			{
				((IReportableCalendarItem)calendarInst).Reports = new List<MReportTemplate>(pce.Reports);
			}
			if (calendarInst is IReportableCalendarItem)
			{
				(calendarInst as IReportableCalendarItem).FilledReportsCounter = pce.FilledReportsCounter;
			}
			return calendarInst;
		}

		protected virtual void LoadPlannedCalendars(DateTime startTime, DateTime endTime, MultipleQueryRequest mqr)
		{
			// Both calendar queries use the same window; the three sub-requests below are keyed by
			// query name instead.
			var subReqPlannedCalendars = QrPlannedCalendar.GetQueryRequest(startTime, endTime, null, null, null, 10000);
			subReqPlannedCalendars.GenerateIDParameter = true;
			mqr.AddSubRequest<QrPlannedCalendar>(subReqPlannedCalendars);
			var subReqAdditionalCalendars = QrResourceAdditionalCalendar.GetQueryRequest(startTime, endTime, null, null, null, 10000);
			subReqAdditionalCalendars.GenerateIDParameter = true;
			mqr.AddSubRequest<QrResourceAdditionalCalendar>(subReqAdditionalCalendars);

			mqr.AddSubRequest<QrCalendarReportTemplates>(QrCalendarReportTemplates.GetQueryRequest(GetQueryName(), null, null, null, 10000));
			mqr.AddSubRequest<QrEntityFulfilledReport>(QrEntityFulfilledReport.GetQueryRequest(GetQueryName(), null, null, null, 10000));
			mqr.AddSubRequest<QrSynchronizedWorkActivity>(QrSynchronizedWorkActivity.GetQueryRequest(GetQueryName(), null, null, null, 10000));
		}

		protected virtual void ProcessPlannedCalendarResult(MultipleQueryRequest mqr, List<MOT.Sql.calendar.ICalendarItem> result)
		{
			// Planned calendars are added first, then additional calendars; both kinds are stored
			// below.
			result.AddRange(mqr.GetQueryList<QrPlannedCalendar>());
			result.AddRange(mqr.GetQueryList<QrResourceAdditionalCalendar>());

			QueryList<QrCalendarReportTemplates> qrCalendarReportTemplates = mqr.GetQueryList<QrCalendarReportTemplates>();
			QueryList<QrEntityFulfilledReport> qrFilledReport = mqr.GetQueryList<QrEntityFulfilledReport>();

			// Runs before storing, so each stored entry captures the Reports and
			// FilledReportsCounter set there.
			LoadCalendarReportTemplates(qrCalendarReportTemplates, qrFilledReport, result);

			QueryList<QrSynchronizedWorkActivity> qrSynchronizedWorkActivities = mqr.GetQueryList<QrSynchronizedWorkActivity>();

			foreach (var item in result)
			{
				QueryList<BaseClass> subActivities = new QueryList<BaseClass>();
				// Work activities are matched to the item by CALENDARID; an item with none gets an
				// empty list.
				subActivities.AddRange(qrSynchronizedWorkActivities.Where(c => c.CALENDARID == item.Id).ToList());
				var rci = item as IReportableCalendarItem;
				// Reportable items use the constructor taking the item's reports; others pass a
				// flag telling whether the item is an additional calendar.
				var pce = (rci != null) ?
					new TBPlannedCalendarEntry(rci, subActivities) :
					new TBPlannedCalendarEntry(item, subActivities, (item is QrResourceAdditionalCalendar));
				PlannedCalendarStorage.Instance.Store(pce);
			}
		}

		/// <summary>
		/// returns true if ReportTemplateId and FormTemplateId match, false if not
		/// </summary>
		private bool CalRepTempMatches(MReportTemplate rt1, MReportTemplate rt2)
		{
			return (rt1.ReportTemplateId == rt2.ReportTemplateId) && (rt1.FormTemplateId == rt2.FormTemplateId);
		}
		protected void LoadCalendarReportTemplates(QueryList<QrCalendarReportTemplates> qrCalendarReportTemplates, QueryList<QrEntityFulfilledReport> qrFilledReport, List<ICalendarItem> result)
		{
			// With no template rows at all, items keep their existing Reports and counters.
			if (qrCalendarReportTemplates == null || !qrCalendarReportTemplates.Any())
				return;

			var formSyncReqObjList = new List<MFormSyncRequestObj>();
			foreach (var item in result)
			{
				var rci = item as IReportableCalendarItem;
				if (rci != null)
				{
					// Reports is replaced for each reportable item, so its templates come only
					// from this query result.
					rci.Reports = new List<MReportTemplate>();
					foreach (var qr in qrCalendarReportTemplates.Where(p => p.CalendarId == rci.Id))
					{
						var rt = new MReportTemplate
						{
							ReportTemplateId = qr.ReportTemplateId,
							EntityTemplReportTemplId = qr.Id,
							SourceStatus = qr.SourceStatus,
							DestinationStatus = qr.DestinationStatus,
							Mandatory = qr.Mandatory,
							Signature = qr.Signature,
							SignatureMandatory = qr.SignatureMandatory,
							SignatureSE = qr.SignatureSE,
							SignatureSEMandatory = qr.SignatureSEMandatory,
							MultiCopies = qr.MultiCopies,
							Multilingual = qr.Multilingual,
							ShowSequence = qr.ShowSequence,
							ReportTitle = qr.Description
						};
						// Fulfilled reports must match both template and calendar: template 5 on
						// calendar 12 collects only rows with ReportTemplateId 5 and CalId 12.
						var allRt = qrFilledReport.FindAll(r =>
							r.ReportTemplateId == qr.ReportTemplateId && r.CalId == qr.CalendarId);
						rt.FulfilledReports = new List<MReport>();
						foreach (var fulfilledReportTemplate in allRt)
						{
							var frt = new MReport
							{
								EntityTemplReportTemplId = fulfilledReportTemplate.ReportTemplateId,
								CreationTimeStamp = fulfilledReportTemplate.CreationDt,
								DocumentAvailable = fulfilledReportTemplate.DocumentAvailable,
								Hid = fulfilledReportTemplate.HID,
								Id = fulfilledReportTemplate.ReportId,
								FormIns = fulfilledReportTemplate.FormId.HasValue ? new MFormIns(fulfilledReportTemplate.FormId.Value) : null,
								Report_Status = fulfilledReportTemplate.Report_Status,
								Status = fulfilledReportTemplate.Status,
								SavedOnServer = true,
							};

							rt.FulfilledReports.Add(frt);
						}

						if (rt.FulfilledReports.Any())
						{
							// The counter is added to, not reset, so two templates with 2 and 1
							// filled reports raise it by 3.
							rci.FilledReportsCounter += rt.FulfilledReports.Count;
						}

						// Only templates with a form template get a form instance and a form sync
						// request.
						if (qr.FormTemplateId.HasValue)
						{
							rt.FormInstance = new MFormIns(qr.FormType, qr.FormOwner, qr.FormConfig);
							var syncFormObj = new MFormSyncRequestObj
							{
								FormIns = rt.FormInstance,
								NeedsAllLocalizations = rt.Multilingual
							};
							formSyncReqObjList.Add(syncFormObj);
						}
						rci.Reports.Add(rt);
					}
				}
			}

			if (formSyncReqObjList.Any())
			{
				var syncReq = new MSyncRequest();
				syncReq.SyncList = new List<MSyncRequestObject>();
				syncReq.SyncList.AddRange(formSyncReqObjList);
				// All form requests go in one batched call; if MonoService is null the result is
				// null, and templates keep no FormReportTemplate.
				MSyncResult syncRes = MLApplication.MLInstance.MonoService?.SynchronizeForms(syncReq);
				if (syncRes == null)
				{
					Logger.info("PlannedCalendarManager.LoadCalendarReportTemplates: No syncRes returned!");
					return;
				}
				foreach (var syncObj in syncRes.SyncList)
				{
					// Sync values that are not MForm are skipped.
					var form = syncObj.Value as MForm;
					if (form != null)
					{
						MReportTemplate rt = null;
						// The form's OwnerId selects the calendar item, and the first template
						// whose form instance has the same ConfigId receives the form.
						var iCalItems = result.OfType<IReportableCalendarItem>()?
							.Where(x => x.Id == form.FormInstance?.OwnerId);
						foreach (var iCalItem in iCalItems)
						{
							rt = iCalItem.Reports.FirstOrDefault(reportTemplate => reportTemplate.FormInstance?.ConfigId == form.FormInstance?.ConfigId);
							if (rt != null)
								break;
						}
						// A form without a matching template ends the method, so forms later in
						// the list stay unassigned.
						if (rt == null)
						{
							Logger.error("PlannedCalendarManager.LoadCalendarReportTemplates: no report template found!");
							return;
						}
						rt.FormReportTemplate = form;
					}
				}
			}
		}
	}
}
