/*
 * Barcode feedback for the desktop: found and not-found are a high and a low 400 ms console beep,
 * and messages appear in a topmost, button-less dialog owned by the given window.
 */
using EvviRel.AppBase.Notifications;
using Platform_Win.Controls;
using System.Windows.Forms;

namespace Platform_Win.Notifications
{
    class WinBarCodeFeedback : IBarCodeFeedback
    {
        private IWin32Window parent;

        public WinBarCodeFeedback(IWin32Window parent)
        {
            this.parent = parent;
        }

        public void PlayFound()
        {
            System.Console.Beep(1200, 400);
        }

        public void PlayNotFound()
        {
            System.Console.Beep(300, 400);
        }
        
        public void ShowMessage(string msg)
        {
            var parent1 = this.parent;
            // Invoke runs the dialog on the main form's thread and blocks the caller until
            // ShowAsDialog returns.
            MainForm.Instance.Invoke(()=>
            {
                var msgInfos = new EvviRel.AppBase.MessageDialogInfos();
                msgInfos.Title = "Barcode";
                msgInfos.Message = msg;
                msgInfos.AutoCloseTime = 3;
                new YesNoCancelDialog(msgInfos)
                {
                    PositiveButtonVisible = false,
                    NegativeButtonVisible = false,
                    CancelButtonVisible = false,
                    TopMost = true,
                    StartPosition = FormStartPosition.CenterScreen
                }.ShowAsDialog(parent1);
            });
        }
    }
}
