/*
 * Builds a three-button confirmation dialog from a MessageDialogInfos and shows it in a web view.
 * The constructor copies the settings and creates the Yes, No and Cancel menu commands. Pressing
 * any of them runs its optional callback and then closes the dialog. AssignMenuCommands hands the
 * commands to an XDialog. ShowAsDialog copies the current properties onto the commands again, logs
 * the message, optionally starts an auto-close timer, and then navigates to a newly created
 * dialog.
 */
using System;

using AppBase.Gui.Command;
using EvviRel.AppBase;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;

namespace AppBase.X.UIX
{
	public class YesNoCancelDialogVM : XViewModel, IXDialogMenuCommandProvider
	{
		#region Properties

		public string Title { get; set; }

		public string Message { get; set; }

		public MEventHandler YesHnd { get; set; }

		public MEventHandler NoHnd { get; set; }

		public MEventHandler CancelHnd { get; set; }

		public object Additional { get; set; }

		public MMenuCommand YesCommand { get; set; }

		public MMenuCommand NoCommand { get; set; }

		public MMenuCommand CancelCommand { get; set; }

		public bool PositiveButtonVisible { get; set; }

		public bool NegativeButtonVisible { get; set; }

		public bool CancelButtonVisible { get; set; }

		public string PositiveButtonText { get; set; }

		public string NegativeButtonText { get; set; }

		public string CancelButtonText { get; set; }

		public Action YesCallback { get; set; }

		public Action NoCallback { get; set; }

		public Action CancelCallback { get; set; }

		public MessageDialogInfos.AutomationTestDefaultAction DefaultAction { get; set; }

		public int Autoclose { get; set; }

		public string Uid { get; set; }

		public MessageType MessageType { get; set; }
		#endregion

		#region Constructor

		public YesNoCancelDialogVM(MessageDialogInfos infos)
		{
			MessageType = infos.Type;

			// These are translated defaults, with the TextID serving as both key and fallback;
			// further down, each is replaced by the caller's text when that text is non-empty.
			PositiveButtonText = MApplication.Translate(TextID.OK, TextID.OK);
			NegativeButtonText = MApplication.Translate(TextID.NO, TextID.NO);
			CancelButtonText = MApplication.Translate(TextID.CANCEL, TextID.CANCEL);

			PositiveButtonVisible = infos.PositiveButtonVisible;
			NegativeButtonVisible = infos.NegativeButtonVisible;
			CancelButtonVisible = infos.CancelButtonVisible;

			YesCallback = infos.PositiveCallback;
			NoCallback = infos.NegativeCallback;
			CancelCallback = infos.CancelCallback;

			YesHnd = infos.PositiveHnd;
			NoHnd = infos.NegativeHnd;
			CancelHnd = infos.CancelHnd;

			Additional = infos.Additional;

			// A null title becomes an empty string so that ToUpper cannot throw; note that this
			// also writes back into the caller's infos object.
			if (infos.Title == null) { infos.Title = ""; }

			Title = infos.Title.ToUpper();
			Message = infos.Message;
			// Example: a PositiveButtonText of "" keeps the translated OK text, while "Save"
			// replaces it.
			if (!String.IsNullOrEmpty(infos.PositiveButtonText)) { PositiveButtonText = infos.PositiveButtonText; }
			if (!String.IsNullOrEmpty(infos.NegativeButtonText)) { NegativeButtonText = infos.NegativeButtonText; }
			if (!String.IsNullOrEmpty(infos.CancelButtonText)) { CancelButtonText = infos.CancelButtonText; }

			DefaultAction = infos.DefaultAction;

			Autoclose = infos.AutoCloseTime;
			Uid = "DIALOG_UID";

			// The commands capture the handlers and Additional as they are at this point, so
			// assigning YesHnd or the others later does not reach them; only texts and visibility
			// are copied again in ShowAsDialog.
			YesCommand = new MMenuCommand(PositiveButtonText, YesHnd, Additional)
			{
				Style = CommandStyle.Primary
			};

			NoCommand = new MMenuCommand(NegativeButtonText, NoHnd, Additional);

			CancelCommand = new MMenuCommand(CancelButtonText, CancelHnd, Additional);

			// Each press runs the matching callback, if one is set, before CloseDialog is called.
			YesCommand.Pressed.Add((a, b) =>
			{
				if (YesCallback != null)
				{
					YesCallback();
				}
				XApplication.Instance.CloseDialog(this);
			});

			NoCommand.Pressed.Add((a, b) =>
			{
				if (NoCallback != null)
				{
					NoCallback();
				}
				XApplication.Instance.CloseDialog(this);
			});

			CancelCommand.Pressed.Add((a, b) =>
			{
				if (CancelCallback != null)
				{
					CancelCallback();
				}
				XApplication.Instance.CloseDialog(this);
			});
		}
		#endregion

		/// <summary>
		/// Setzt die Menu-Commands des Dialogs
		/// </summary>
		public void AssignMenuCommands(XDialog xcs)
		{
			// All three commands are added even when a button should be hidden; their Visible
			// flags are only set in ShowAsDialog.
			xcs.AddMenuElement(YesCommand);
			xcs.AddMenuElement(NoCommand);
			xcs.AddMenuElement(CancelCommand);
		}

		/// <summary>
		/// Erzeugt ein Dialogfenster
		/// </summary>
		public void ShowAsDialog()
		{
			// Settings changed on the VM after construction take effect here, because the commands
			// receive the current values each time the dialog is shown.
			YesCommand.Visible = PositiveButtonVisible;
			NoCommand.Visible = NegativeButtonVisible;
			CancelCommand.Visible = CancelButtonVisible;

			YesCommand.Text = PositiveButtonText;
			NoCommand.Text = NegativeButtonText;
			CancelCommand.Text = CancelButtonText;

			var logText = "Dialog: " + Message;
			Logger.info(logText);

			// Autoclose counts seconds: a value of 5 waits 5000 ms on a separate task and then
			// closes the dialog without running any callback; zero or a negative value starts no
			// timer.
			if (Autoclose > 0)
			{
				new System.Threading.Tasks.Task(() => {
					System.Threading.Tasks.Task.Delay(Autoclose * 1000).Wait();
					XApplication.Instance.CloseDialog(this);
				}).Start();
			}

			// The web view dialog proxy is created under the "YesNoCancelDialog" name with this VM
			// as its data, and NavigateToDialog then displays it.
			var webViewHandler = new WebViewHandler(this);
			var dialog = new XDialog(MApplication.Instance.Platform.CreateWebViewDialogProxy("YesNoCancelDialog", this, webViewHandler), this);

			dialog.Type = DialogType.YesNoCancel;

			XApplication.Instance.NavigateToDialog(dialog, this);
		}
	}
}
