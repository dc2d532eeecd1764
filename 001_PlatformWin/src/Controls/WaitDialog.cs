using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using EvviRel.AppBase;

namespace Platform_Win.Controls
{
    /// <summary>
    /// The "please wait" window shown over the main form while an event runs. When shown as
    /// cancellable it offers a Cancel button that cancels the token handed out with it.
    /// </summary>
    public class WaitDialog : Form
    {
        private readonly Label _message;
        private readonly ProgressBar _progress;
        private readonly Button _cancel;
        private CancellationTokenSource _cts;

        public WaitDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            ClientSize = new Size(360, 110);

            _message = new Label { Dock = DockStyle.Top, Height = 40, TextAlign = ContentAlignment.MiddleCenter };
            _progress = new ProgressBar { Dock = DockStyle.Top, Height = 20, Style = ProgressBarStyle.Marquee };
            _cancel = new Button { Dock = DockStyle.Bottom, Height = 32, Visible = false };
            _cancel.Click += (s, e) => _cts?.Cancel();

            Controls.Add(_cancel);
            Controls.Add(_progress);
            Controls.Add(_message);
            SetMessageBar(null);
        }

        /// <summary>
        /// Shows or hides the dialog on the UI thread. Showing it cancellable returns a fresh token
        /// that the Cancel button cancels; otherwise null is returned.
        /// </summary>
        public CancellationToken? SetVisible(bool visible, bool cancellable)
        {
            CancellationToken? token = null;
            if (visible && cancellable)
            {
                _cts = new CancellationTokenSource();
                token = _cts.Token;
            }
            else if (!visible)
            {
                _cts = null;
            }

            RunInUi(() =>
            {
                _cancel.Text = MApplication.Translate("Cancel", "Cancel");
                _cancel.Visible = visible && cancellable;
                if (visible && !Visible)
                {
                    var owner = MainForm.MainInstance;
                    if (owner != null && owner.Visible)
                    {
                        StartPosition = FormStartPosition.Manual;
                        Location = new Point(owner.Left + (owner.Width - Width) / 2, owner.Top + (owner.Height - Height) / 2);
                        Show(owner);
                    }
                    else
                    {
                        Show();
                    }
                }
                else if (!visible && Visible)
                {
                    Hide();
                    SetMessageBar(null);
                }
            });
            return token;
        }

        /// <summary>
        /// An empty message shows the translated "Wait please" text.
        /// </summary>
        public void SetMessageBar(string message)
        {
            if (string.IsNullOrEmpty(message))
                message = MApplication.Translate("WaitPlease", "Wait please");
            RunInUi(() => _message.Text = message);
        }

        /// <summary>
        /// Runs on the UI thread: through this dialog once it has a window, else through the main
        /// form.
        /// </summary>
        private void RunInUi(Action action)
        {
            Control ui = IsHandleCreated ? this : MainForm.MainInstance;
            if (ui != null && ui.IsHandleCreated && ui.InvokeRequired)
                ui.BeginInvoke(action);
            else
                action();
        }
    }
}
