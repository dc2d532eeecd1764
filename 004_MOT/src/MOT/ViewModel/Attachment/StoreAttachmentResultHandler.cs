using EvviRel.AppBase;
using EvviRel.AppBase.WeakEvents;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Helpers;
using System;
using System.Linq;
using Log = EvviRel.AppBase.Log;


namespace MOT.ViewModel.Attachment
{
	/// <summary>
	/// Handles the server reply to a StoreAttachment call and reconciles the device copy of the
	/// attachment with the server one.
	/// </summary>
	public class StoreAttachmentResultHandler : IAsyncResultHandler<MAttachment>
	{
		private bool resending;

		public virtual void AsyncResultHandler(MRpcMessage msg, MAttachment mAttachment, Exception exception)
		{
			// ParamList[0] holds the task id and ParamList[1] the attachment as sent; both are
			// read before any count check, so a reply with fewer params throws here.
			var taskId = (int)msg.ParamList[0];

			// La variabile "sentAttachment" è stata utilizzata per gestire 
			// il rinome dell'allegato prima sulla cache del server e 
			// successivamente sulla cache del client. Il motivo è perchè,
			// il parametri mAttachment e msg sono tutti e due settati
			// con il contenuto restituitone dal server. Per propagare
			// l'aggiornamento dell'allegato sul client è necessario recuperare
			// il contenuto del parametro originale prima di essere trasmesso al server..
			var sentAttachment = msg.ParamList[1] as MAttachment;

			if (exception != null)
			{
				Log.Logger.error(exception);

				if (exception is System.Threading.Tasks.TaskCanceledException)
				{
					Log.Logger.warn(
						"timeout sending attachment {0} with body length: {1}",
						sentAttachment.Id,
						sentAttachment.Body == null ? 0 : sentAttachment.Body.Length);

					// Resends only a non-empty body under 10485760 bytes (10 MB); larger or empty
					// bodies get the timeout logged and are not retried.
					if (!resending
						&& sentAttachment.Body != null
						&& sentAttachment.Body.Length > 0
						&& sentAttachment.Body.Length < 10485760)
					{
						Log.Logger.info("Resend attachment " + sentAttachment.Id);
						// The resend gets its own copy of this handler marked as a resend, so a
						// timeout of the resend is not retried again (other uploads sharing this
						// handler keep their own retry), and local attachments are kept until it
						// replies.
						var resendHandler = (StoreAttachmentResultHandler)MemberwiseClone();
						resendHandler.resending = true;
						MonoService.Instance.StoreAttachment(
							resendHandler,
							taskId,
							sentAttachment);
						return;
					}
				}
				else
				{
					MApplication.Instance.ShowMessage(
						MApplication.Translate("Error", "Error"),
						MApplication.Translate("StoreTaskAttachmentResult_ErrorOnServer", "It is not possible to save the attachment on the server: {0}", exception.Message),
						MessageType.Error);
				}
			}

			// This check comes after ParamList[0] and [1] have already been read, so it never
			// prevents an index error above.
			if (msg.ParamList.Count <= 0) return;

			var task = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(taskId);
			if (task == null) return;

			var taskAttachmentOwners = task.AllTaskAttachmentOwners();

			// IMPORTANTE!!
			// Rimuovi dagli allegati tutti quelli che appartengono allo stato locale del dispositivo (Id < 0). 
			// Questa operazione è necessaria perchè attualmente l'alegato mAttachment, trasmesso dal server,
			// non viene mai CONFRONTATO con questi.
			// Quindi facciamo tabula rasa e poi lo riaggiungiamo con il rename al success.
			if (exception != null)
			{
				foreach (var attOwner in taskAttachmentOwners)
					attOwner.Attachments.RemoveAll(x => x.Id < 0);
				// The success path below is skipped on error, so no task update or UI refresh
				// happens here.
				return;
			}

			var attOwnerAfterSend = taskAttachmentOwners.FirstOrDefault(o =>
				o.Id == mAttachment.OwnerId && o.ClassId == mAttachment.OwnerCid);
			// A missing owner or a null attachment list ends processing without updating the task.
			if (attOwnerAfterSend?.Attachments == null) return;

			// Come attachment "locale" prendo il primo che è minore o uguale a quello che ho trasmesso. 
			// Questo perchè se nel frattempo o sto x caricando x altro allegato, di conseguenza il 
			// CurrentServerStreamHandlerID viene incrementato.
			var attOnDevice = attOwnerAfterSend.Attachments
				.FirstOrDefault(x => x.Id <= sentAttachment.Id);

			if (attOnDevice != null)
			{
				// Gestione del rename dell'allegato sul client..
				AttachmentHelper.Instance.RenameAttachmentOnFileSystem(
					attOnDevice, 
					mAttachment);

				attOnDevice.Id = mAttachment.Id; // ID assegnato dal server
				attOnDevice.ClientQueryStreamCid = mAttachment.ClientQueryStreamCid;
				attOnDevice.CLIENTQUERYSTREAMHID = mAttachment.CLIENTQUERYSTREAMHID;
				attOnDevice.TempAttachClientId = mAttachment.TempAttachClientId; 

				// SE l'allegato da aggiornare è contrassegnato 
				// localmente come "cancellato", visto che siamo 
				// in fase di successo della sua TX, provvediamo
				// ad inviare la richiesta di cancellazione file
				// al server..
				if (attOnDevice.Deleted)
				{
					MLApplication.MLInstance.MonoService.DeleteAttachment(
						new DeleteAttachmentResultHandler(),
						attOnDevice);

					// Rimuovi dall'oggetto che lo possiede.
					attOwnerAfterSend.Attachments.RemoveAll(att => 
						att.Id == attOnDevice.Id);
				}
			}

			// We replace the attachment with the new saved one and we update the task
			MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(task, null, false);

			// Update views of the task with correct attachments
			MApplication.Instance.PostponeExecuteInUI(
				() => { SmartWeakEventUIHandler.Instance.NotifyAll(true); });
		}
	}
}
