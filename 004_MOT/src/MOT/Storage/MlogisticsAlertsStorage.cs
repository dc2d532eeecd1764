/*
 * Keeps an in-memory copy of alerts loaded from SmallStuffStorage under the "MLOGISTICS_ALERT"
 * key, plus a second collection holding only the alerts whose Read flag is false. The constructor
 * creates both collections before calling Initialize, which fills them, and later calls to
 * Initialize reload them from storage. Removing an alert deletes its database row and drops it
 * from both collections. Marking one as read calls the remote service first and only then drops it
 * from the unread collection. Set writes to SmallStuffStorage without touching either collection.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Utils;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Synchronization;
using System;
using System.Collections.Generic;
using System.Linq;
using Log = EvviRel.AppBase.Log;

namespace MOT.Storage
{
	public class MlogisticsAlertsStorage
	{
		#region singleton
		private static MlogisticsAlertsStorage _Instance;

		public static MlogisticsAlertsStorage Instance
		{
			get { return _Instance ?? (_Instance = new MlogisticsAlertsStorage()); }
		}
		#endregion

		public ObservableRangeCollection<MMlogisticsAlert> MlogisticsAlerts { get; private set; }
		public ObservableRangeCollection<MMlogisticsAlert> MlogisticsAlertsNotReaded { get; private set; }

		private MlogisticsAlertsStorage()
		{
			MlogisticsAlerts = new ObservableRangeCollection<MMlogisticsAlert>();
			MlogisticsAlertsNotReaded = new ObservableRangeCollection<MMlogisticsAlert>();

			// Runs after both collections exist, because Initialize adds to them directly.
			Initialize();
		}

		public void Initialize()
		{
			try
			{
				MlogisticsAlerts?.Clear();

				List<MMlogisticsAlert> alerts = SmallStuffStorage.Instance.Get<List<MMlogisticsAlert>>("MLOGISTICS_ALERT");
				if (alerts != null && alerts.Any())
				{
					MlogisticsAlerts.AddRange(alerts);
					// Rebuilds the unread collection from the freshly loaded list; for example,
					// three alerts with one already read leave two here.
					MlogisticsAlertsNotReaded.Set(MlogisticsAlerts.Where(a => !a.Read));
				}
				else
				{
					MlogisticsAlertsNotReaded?.Clear();
				}
			}
			catch (Exception e)
			{
				// A failure while loading is logged, and the collections keep whatever they held
				// at that point.
				Log.Logger.error(e);
			}
		}

		public MMlogisticsAlert GetMlogisticsAlertById(int id)
		{
			return MlogisticsAlerts.FirstOrDefault(a => a.Id == id);
		}

		public void RemoveMlogisticsAlertById(int id)
		{
			var alert = MlogisticsAlerts.FirstOrDefault(a => a.Id == id);

			if (alert == null)
			{
				return;
			}

			// The row is deleted before the collections change, so if Delete throws, both
			// collections still hold the alert.
			MLApplication.MLInstance.DB.Delete(typeof(MMlogisticsAlert), id);

			MlogisticsAlerts.Remove(alert);
			MlogisticsAlerts.NotifyCollectionChanged();

			MlogisticsAlertsNotReaded.RemoveAll(a => a.Id == alert.Id);
			MlogisticsAlertsNotReaded.NotifyCollectionChanged();
		}

		public void MarkMlogisticsAlertAsRead(MMlogisticsAlert alert)
		{
			// Wraps the service call in a platform event; both the failure path and the success
			// path return EventResult.Canceled().
			MApplication.Instance.Platform.ExecuteEvent(new MEventHandler((a, b) =>
			{
				try
				{
					MonoService.Instance.MarkAlertAsRead(alert.Id);
				}
				catch (CommunicationException ex)
				{
					// On a communication failure the user sees the error, and the alert stays in
					// the unread collection.
					MApplication.Instance.ShowMessage(
						MApplication.Translate("Error", "Error"),
						ex.Message,
						MessageType.Error);

					return EventResult.Canceled();
				}

				MlogisticsAlertsNotReaded.Remove(alert);

				return EventResult.Canceled();
			}, null), null);
		}

		public void Set(List<MMlogisticsAlert> values)
		{
			// Only storage changes here; Initialize has to run again before the collections
			// reflect these values.
			SmallStuffStorage.Instance.Store("MLOGISTICS_ALERT", values.GetHashCode(), values);
		}
	}
}
