/*
 * Builds a fixed-size modal message box from a MessageDialogInfos. Button texts fall back to
 * translated defaults when they are empty, each button's visibility comes from the infos, and the
 * three callbacks are copied into settable properties. Each click goes through Answer, which runs
 * the callback, passes the matching handler to the platform with infos.Additional, and then closes
 * the dialog. The public properties let a caller change texts, visibility and callbacks after
 * construction and before ShowAsDialog.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;

namespace Platform_Win.Controls
{
    /// <summary>
    /// The message box of the classic (non-UIX) window: title, message and up to three buttons.
    /// A button runs its callback, then queues its handler with the additional object, then
    /// closes the dialog. AutoCloseTime closes it after that many seconds without running any.
    /// </summary>
    public class YesNoCancelDialog : Form
    {
        private readonly MessageDialogInfos _infos;
        private readonly Label _message;
        private readonly Button _positive;
        private readonly Button _negative;
        private readonly Button _cancel;

        public Action YesCallback { get; set; }
        public Action NoCallback { get; set; }
        public Action CancelCallback { get; set; }

        public YesNoCancelDialog(MessageDialogInfos infos)
        {
            _infos = infos;
            // These are copies taken at construction. Setting YesCallback later replaces the
            // callback that runs, but does not change infos.PositiveCallback.
            YesCallback = infos.PositiveCallback;
            NoCallback = infos.NegativeCallback;
            CancelCallback = infos.CancelCallback;

            Text = infos.Title ?? "";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 160);

            _message = new Label { Dock = DockStyle.Fill, Padding = new Padding(12), Text = infos.Message ?? "" };
            // An empty or null text in the infos selects the translated default. For example, a
            // null NegativeButtonText shows the translation of "No".
            _positive = NewButton(string.IsNullOrEmpty(infos.PositiveButtonText) ? MApplication.Translate("Ok", "Ok") : infos.PositiveButtonText);
            _negative = NewButton(string.IsNullOrEmpty(infos.NegativeButtonText) ? MApplication.Translate("No", "No") : infos.NegativeButtonText);
            _cancel = NewButton(string.IsNullOrEmpty(infos.CancelButtonText) ? MApplication.Translate("Cancel", "Cancel") : infos.CancelButtonText);
            _positive.Visible = infos.PositiveButtonVisible;
            _negative.Visible = infos.NegativeButtonVisible;
            _cancel.Visible = infos.CancelButtonVisible;

            // The lambdas read the callback properties at click time, so a callback replaced after
            // construction is the one that runs. The handlers are always taken from _infos.
            _positive.Click += (s, e) => Answer(YesCallback, _infos.PositiveHnd);
            _negative.Click += (s, e) => Answer(NoCallback, _infos.NegativeHnd);
            _cancel.Click += (s, e) => Answer(CancelCallback, _infos.CancelHnd);

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            // Cancel is added first so that, with right-to-left flow, it ends up rightmost and the
            // positive button ends up leftmost of the three.
            buttons.Controls.Add(_cancel);
            buttons.Controls.Add(_negative);
            buttons.Controls.Add(_positive);
            Controls.Add(_message);
            Controls.Add(buttons);
        }

        /// <summary>
        /// These pass straight through to the buttons, so a change after construction shows at
        /// once, including on an open dialog.
        /// </summary>
        public bool PositiveButtonVisible { get { return _positive.Visible; } set { _positive.Visible = value; } }
        public bool NegativeButtonVisible { get { return _negative.Visible; } set { _negative.Visible = value; } }
        public bool CancelButtonVisible { get { return _cancel.Visible; } set { _cancel.Visible = value; } }
        public string PositiveButtonText { get { return _positive.Text; } set { _positive.Text = value; } }
        public string NegativeButtonText { get { return _negative.Text; } set { _negative.Text = value; } }
        public string CancelButtonText { get { return _cancel.Text; } set { _cancel.Text = value; } }

        private static Button NewButton(string text)
        {
            // AutoSize combined with MinimumSize lets a long text widen the button while short
            // texts still get at least 80x30.
            return new Button { Text = text, AutoSize = true, MinimumSize = new Size(80, 30), FlatStyle = FlatStyle.Flat };
        }

        private void Answer(Action callback, MEventHandler handler)
        {
            // The callback finishes before the handler is passed to ExecuteEvent.
            callback?.Invoke();
            // A button with no handler only runs its callback and closes.
            if (handler != null)
                MApplication.Instance.Platform.ExecuteEvent(handler, _infos.Additional);
            // Closing is the last step, so a callback that throws leaves the dialog open.
            Close();
        }

        /// <summary>
        /// Shows the dialog modally over the owner, or over the main window when none is given.
        /// </summary>
        public void ShowAsDialog(IWin32Window owner)
        {
            Logger.info("Dialog: " + _message.Text);
            // A value of zero or less turns auto-close off. A value of 5 closes the dialog after
            // 5000 ms.
            if (_infos.AutoCloseTime > 0)
            {
                // The continuation runs off the UI thread, so Close is marshalled back with
                // BeginInvoke. A close by the timer runs none of the callbacks or handlers.
                Task.Delay(_infos.AutoCloseTime * 1000).ContinueWith(t =>
                {
                    // The call is skipped when the window has no handle or is already disposed,
                    // because BeginInvoke needs a live handle.
                    if (IsHandleCreated && !IsDisposed)
                        BeginInvoke(new Action(Close));
                });
            }
            // This call is modal and returns only after the dialog closes, whether by a button,
            // the close box or the timer.
            ShowDialog(owner ?? MainForm.Instance);
        }
    }
}
