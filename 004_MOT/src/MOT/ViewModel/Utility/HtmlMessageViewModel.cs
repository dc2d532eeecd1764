/*
 * Backs a dialog that shows a title and a message, with Ok and Cancel menu commands built from
 * optional callbacks. The constructor decides which commands exist, and AssignMenuCommands adds
 * only the ones that were created, Cancel before Ok.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using System;

namespace MOT.ViewModel.Utility
{
    internal class HtmlMessageViewModel : XViewModel, IXDialogMenuCommandProvider
    {
        private string _title;
        private string _message;
        public MMenuCommand OkCmd;
        public MMenuCommand CancelCmd;

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        public HtmlMessageViewModel(string title, string message, Action onOk = null, Action onCancel = null)
        {
            Title = title;
            Message = message;
            // With no callbacks at all, a plain Ok command that only closes the dialog is created.
            // If only onCancel is given, OkCmd stays null and the dialog offers Cancel alone.
            if (onOk == null && onCancel == null)
            {
                OkCmd = new MMenuCommand(MApplication.GuiTranslate("Ok", "Ok"),
                    new MEventHandler(null, (ev, res) => XApplication.Instance.CloseDialog(this, false)),
                    null);
            }
            if (onOk != null)
            {
                // The first handler runs the callback and returns an OK result; the second handler
                // closes the dialog.
                OkCmd = new MMenuCommand(MApplication.GuiTranslate("Ok", "Ok"),
                    new MEventHandler(
                        (ev, res) =>
                        {
                            onOk();
                            return EventResult.OK(null);
                        },
                        (ev, res) => XApplication.Instance.CloseDialog(this, false)),
                    null);
            }
            if (onCancel != null)
            {
                // Built the same way as the Ok command: it runs onCancel, then closes the dialog
                // with the same false flag.
                CancelCmd = new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"),
                    new MEventHandler(
                        (ev, res) =>
                        {
                            onCancel();
                            return EventResult.OK(null);
                        },
                        (ev, res) => XApplication.Instance.CloseDialog(this, false)),
                    null);
            }
        }

        public void AssignMenuCommands(XDialog xcs)
        {
            if (CancelCmd != null)
            {
                xcs.AddMenuElement(CancelCmd);
            }
            if (OkCmd != null)
            {
                xcs.AddMenuElement(OkCmd);
            }
        }
    }
}
