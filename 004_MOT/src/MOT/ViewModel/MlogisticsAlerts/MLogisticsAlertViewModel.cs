/*
 * Holds the alerts shown on the alerts screen and handles two user actions on them. Marking an
 * alert read asks for confirmation, then updates storage, the in-memory flag and the bound
 * collection. Opening an attachment does one of three things: it opens a URL in the browser after
 * confirmation, opens a cached temporary file directly, or, after confirmation, fetches the body
 * behind an activity screen and opens it under the same temporary name.
 */
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Lov;
using MOT.Managers;
using MOT.Storage;
using MOT.Model;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.MlogisticsAlerts
{
	public class MLogisticsAlertViewModel : XViewModel
	{
		public static readonly string STACK_MARK = "MlogisticsAlert";

		public ObservableRangeCollection<MMlogisticsAlert> MlogisticsAlerts { get; set; }

		public MLogisticsAlertViewModel()
		{
			MlogisticsAlerts = new ObservableRangeCollection<MMlogisticsAlert>();
			// Filled once here; this class never reloads it from storage.
			MlogisticsAlerts.AddRange(MlogisticsAlertsStorage.Instance.MlogisticsAlerts);
		}

		public void MarkAlertAsRead(int id)
		{
			var alert = MlogisticsAlerts.FirstOrDefault(a => a.Id == id);
			if (alert != null)
			{
				MEventHandler eventOk = new MEventHandler(
					delegate (MEvent m_event)
					{
						MlogisticsAlertsStorage.Instance.MarkMlogisticsAlertAsRead(alert);
						alert.Read = true;
						// Read is changed on an item already in the collection, so the change
						// notification is raised by hand to refresh the view.
						MlogisticsAlerts.NotifyCollectionChanged();
						return EventResult.OK(null);
					});

				MEventHandler eventCancel = new MEventHandler(
					delegate (MEvent m_event)
					{
						return EventResult.Canceled();
					});

				MApplication.Instance.ShowConfirmMessage(
					MApplication.Translate("Confirm", "Confirm"),
					MApplication.Translate("MLogisticsAlertViewModel_ConfirmMarkAsRead", "Do you want to mark alert as read?"),
					eventOk, eventCancel);
			}
			else
			{
				// An unknown id shows an error instead of a confirmation.
				MApplication.Instance.ShowMessage(
					MApplication.Translate("Error", "Error"),
					MApplication.Translate("MLogisticsAlertViewModel_NoAlertFound", "Cannot mark the alert as read"),
					MessageType.Error);
			}
		}

		
		/// <summary>
		/// Show content for given attachment.
		/// Method doesn't check if user is in online mode.
		/// </summary>
		public async void ShowMlogisticsAlertAttach(MMlogisticsAlertAttach attach)
		{
			// URL attachments never use the file cache, and the cancel handler has no delegates.
			if (attach.Type == AttachmentType.URL)
			{
				var openUrl = new MEventHandler(
					delegate (MEvent ev)
					{
						MApplication.Instance.Platform.OpenUrlInBrowser(attach.PathUrl);
						return EventResult.OK(null);
					});

				var cancelEvent = new MEventHandler((MEventHandler.EventDelegateBack)null, null);
				MApplication.Instance.ShowConfirmMessage(
					MApplication.Translate("Confirm", "Confirm"),
					MApplication.Translate("MLAttachmentViewModel_ConfirmAttachmentOpen", "Open attachment?"),
					openUrl, cancelEvent);
				return;
			}

			// The temporary name is built from the attachment Id and Name with zeros for the other
			// arguments, so a file stored earlier under that name is found and opened without
			// asking.
			string tempFilename = MApplication.Instance.Platform.FileSystemService.buildtempFilename(0, 0, attach.Id, attach.Name, null);
			byte[] body = MApplication.Instance.Platform.FileSystemService.ReadTmpFile(tempFilename);
			if (body != null)
			{
				// Opening runs as a platform event. A CommunicationException shows its message,
				// and both paths return Canceled.
				MApplication.Instance.Platform.ExecuteEvent(new MEventHandler( 
						delegate (MEvent ev, EventResult result)
						{
							try
							{
								MApplication.Instance.Platform.FileSystemService.OpenFile(tempFilename, body);
							}
							catch (CommunicationException ce)
							{
								MApplication.Instance.ShowMessage(MApplication.Translate("Error","Error"),ce.Message, MessageType.Error);
								return EventResult.Canceled();
							}
							return EventResult.Canceled();
						}, null));
				return;
			}

			// Nothing is cached, so the user confirms before the body is fetched by Id.
			var res = await MApplication.Instance.ShowMessageAsync(
				new MessageButton[] { MessageButton.mbCancel, MessageButton.mbOk },
				MApplication.Translate("Confirm", "Confirm"),
				MApplication.Translate("MLAttachmentViewModel_ConfirmAttachmentOpen", "Open attachment?"));

			if (res == MessageResult.cmrPositive)
			{
				MMlogisticsAlertAttach alertAttachBody = null;
				try
				{
					// Any exception while fetching is only logged, and the activity screen is
					// hidden in every case; a null result means nothing is opened.
					var cts = MApplication.Instance.Platform.ShowActivityScreen(true);
					alertAttachBody = MLApplication.MLInstance.MonoService.GetMLogisticsAlertsAttachById(cts, attach.Id);
				}
				catch (System.Exception e)
				{
					Logger.error(e);
				}
				finally
				{
					MApplication.Instance.Platform.HideActivityScreen();
				}

				if (alertAttachBody != null)
				{
					// The fetched body is opened under the same temporary name used for the cache
					// lookup above.
					MApplication.Instance.Platform.FileSystemService.OpenFile(tempFilename, alertAttachBody.Body);
				}
			}
		}

		public void OpenAttachment(int attachId, int alertIndex)
		{
			// alertIndex is a position in the list, not an alert Id, and ElementAt throws when it
			// is out of range; an unknown attachment Id does nothing.
			var alert = MlogisticsAlerts.ElementAt(alertIndex);
			if (alert != null)
			{
				var attach = alert.MlogisticsAlertAttachments.FirstOrDefault(a => a.Id == attachId);
				if (attach != null)
				{
					ShowMlogisticsAlertAttach(attach);
				}
			}
		}
	}
}
