using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Form;
using MOT.Helpers;
using MOT.Sql.sync.forms;
using Newtonsoft.Json;
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using MOT.ViewModel.Forms.Script;
using Jint.Native.Json;
using Log = EvviRel.AppBase.Log;

namespace MOT.ViewModel.Forms.Components
{
	/// <summary>
	/// Display a staticpicture provide by application administrator. 
	/// 
	/// ***Parameters***
	/// AttachmentId = attachment Id (Provided by admin)
	/// AttachmentHid = static picture hid id (set by application)
	/// Name = Filename of the static picture as provided by admin. 
	/// </summary>
	public class UIStaticPicture : UIFieldBase
	{
		public const int FormTemplate_CLASS_ID = 10721;
		public string BodyBase64 { get; set; }

		private StaticPictureObj _staticPicture;
		/// <summary>
		/// Any failure while parsing or loading falls back to a hid lookup. base.SetField runs in
		/// every case.
		/// </summary>
		protected override void SetField(IFormField value)
		{
			MAttachment att = null;
			if (value.Parameters != null)
			{
				att = null;
				try
				{
					_staticPicture = JsonConvert.DeserializeObject<StaticPictureObj>(value.Parameters);

					string n = "";
					string ext = "";
					AttachmentHelper.SplitNameAndExt(_staticPicture.Name, ref n, ref ext); 

					//Remove extension from name
					att = new MAttachment
					{
						Name = n,
						FileExtension = ext,
						Id = _staticPicture.AttachmentId,
						OwnerCid = FormTemplate_CLASS_ID,
						ClientQueryStreamCid = 10055, //This is required to resolve the correct rowtable for hid lookup. It is because the query is not on a 'real' table.
						CLIENTQUERYSTREAMHID = _staticPicture.AttachmentHid
					};
					att = GetBody(att); //Attachment body can be fetched without permission. they are owned by global application.
				}
				catch (Exception e1)
				{
					try
					{
						// The synchronous hid query is deferred through PostponeExecuteBack
						// instead of running on the UI thread.
						if (MApplication.Instance.Platform.IsUIThread())
						{ 
							MApplication.Instance.PostponeExecuteBack(() => UpdateHidAndBody(att), true);
						}
						else
						{
							this.UpdateHidAndBody(att);
						}
					}
					catch (Exception e)
					{
						Log.Logger.error(e);
					}
				}
			}
			base.SetField(value);
		}

		private MAttachment UpdateHidAndBody(MAttachment att)
		{
			// The body is reloaded only when the lookup gives a non-empty hid. Otherwise att is
			// returned unchanged.
			var attHid = QrStaticPictureHID.GetSingleSynchronous<QrStaticPictureHID>(_staticPicture.AttachmentId, null, null, null, false); //We synchronousy execute via  QrStaticPictureHID
			if (attHid != null && !attHid.ATTHID.IsNullOrEmpty())
			{
				if (att != null)
				{
					att.CLIENTQUERYSTREAMHID = attHid.ATTHID;
					//Load the attachment since we did not previously get a hId,
					att = GetBody(att);
				}
			}
			return att;
		}

		/// <summary>
		/// Get the file body from local or remote, then convert to base64.
		/// </summary>
		/// <param name="att"></param>
		/// <returns></returns>
		private MAttachment GetBody(MAttachment att)
		{
			// The body is read from the local cache first. On a miss it is fetched remotely and
			// written back under the same file name.
			att.Body = MApplication.Instance.Platform.FileSystemService.ReadTmpFile(BuildFilename(att));

			if (att.Body == null)
			{
				Log.Logger.info($"{this}.SetField: Load from remote.. Name={_staticPicture.Name} - AttachId{_staticPicture.AttachmentId} - AttachHid{_staticPicture.AttachmentHid}");
				att = AttachmentHelper.Instance.RemoteAttachmentCall(att, default);

				// A remote name such as "logo.png" with extension ".png" becomes "logo", so the
				// cache file name matches the one built before the fetch.
				if (att.Name.EndsWith(att.FileExtension))
				{
					Log.Logger.warn($"{this}.SetField: removing extension from name {att.Name} / ext: {att.FileExtension}");
					att.Name = att.Name.Substring(0, att.Name.Length - (att.FileExtension).Length);
					Log.Logger.warn($"{this}.SetField: removed extension: {att.Name}");
				}
				MApplication.Instance.Platform.FileSystemService.WriteTpmFile(BuildFilename(att), att.Body);
			}

			this.BodyBase64 = att.BodyBase64;
			// GetBody can run off the UI thread, so the notification is posted to it.
			MApplication.Instance.PostponeExecuteInUI(() =>
			{
				OnPropertyChanged(nameof(BodyBase64));
			});
			return att;
		}

		private string BuildFilename(MAttachment att)
		{
			if (att == null)
				return null;

			// Replacing \, / and ? keeps the name from adding directory levels or a '?' to the
			// cache file name.
			var n = att?.Name.Replace('\\', '_').Replace('/', '_').Replace('?', '_');
			// With Name "logo", FileExtension ".png" and Id 42, this gives
			// "UIStaticPicture-OwnderCid_10721-id_42-AttachmentName_logo.png".
			return "UIStaticPicture-OwnderCid_" + att.OwnerCid.ToString() + "-id_" + att.Id.ToString() + "-AttachmentName_" + n + att.FileExtension;
		}
	}
	public class StaticPictureObj
	{
		public int AttachmentId { get; set; }
		public string AttachmentHid { get; set; }
		public string Name { get; set; }
	}
}
