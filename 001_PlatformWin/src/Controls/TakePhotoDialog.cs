/*
 * Lets the user pick a camera, watch its live picture and hand one frame back through a
 * TaskCompletionSource that the caller awaits. ShowAsDialog starts capture and blocks modally. Ok
 * grabs the current frame, sets it as the result and closes the dialog. Any close then stops
 * capture and tries to fail the task, which has no effect once a result is set. The task therefore
 * always completes once the dialog closes, either with a bitmap or with the cancel exception.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using AForge.Video.DirectShow;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using static Platform_Win.Controls.MainUserControl;

namespace Platform_Win.Controls
{
    /// <summary>
    /// Shows the camera picture and completes the task with the frame taken. Closing the dialog
    /// without a photo fails the task with an ApplicationException, which callers treat as cancel.
    /// </summary>
    public class TakePhotoDialog : Form
    {
        /// <summary>
        /// This is owned by the caller, who awaits its task. The dialog only completes it and never
        /// creates it.
        /// </summary>
        private readonly TaskCompletionSource<Bitmap> _tcs;
        private readonly VideoSourcePlayer _player;
        private readonly ComboBox _cameras;
        private readonly Button _take;
        private readonly Button _cancel;

        public TakePhotoDialog(TaskCompletionSource<Bitmap> tcs)
        {
            _tcs = tcs;

            Text = MApplication.Translate("TakePhoto", "Take photo");
            ClientSize = new Size(646, 523);
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            _player = new VideoSourcePlayer { Dock = DockStyle.Fill };
            _cameras = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 173, DisplayMember = "Name" };
            _take = new Button { Text = MApplication.Translate("Ok", "Ok"), FlatStyle = FlatStyle.Flat, Size = new Size(71, 27) };
            _cancel = new Button { Text = MApplication.Translate("Cancel", "Cancel"), FlatStyle = FlatStyle.Flat, Size = new Size(71, 27) };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(_cancel);
            buttons.Controls.Add(_take);
            buttons.Controls.Add(_cameras);
            Controls.Add(_player);
            Controls.Add(buttons);

            _take.Click += (s, e) => TakePhoto();
            _cancel.Click += (s, e) => Close();

            // When no camera is found, Ok stays disabled and the list stays empty. The only way
            // out is then Cancel or the close box, and both end in the cancel exception.
            var devices = _player.Sources.ToList();
            _take.Enabled = devices.Any();
            if (devices.Any())
            {
                _cameras.DataSource = devices;
                _cameras.SelectedItem = devices.First();
                _player.SelectedSource = devices.First();
                // The handler is attached after the first device is selected, so the initial
                // DataSource and SelectedItem assignments do not fire it.
                _cameras.SelectedValueChanged += (s, e) => _player.SelectedSource = _cameras.SelectedItem as FilterInfo;
            }
        }

        public void ShowAsDialog()
        {
            Logger.info("Show take photo dialog");
            // Capture starts before ShowDialog because ShowDialog blocks until the dialog closes.
            _player.StartCapture();
            ShowDialog();
        }

        private void TakePhoto()
        {
            var frame = _player.GetCurrentVideoFrame();
            // A null frame, such as when no picture has arrived yet, leaves the dialog open and
            // the task pending, so the user can press Ok again.
            if (frame == null)
                return;
            // TrySetResult is used rather than SetResult, because OnFormClosed will try to
            // complete the same task right after Close.
            _tcs.TrySetResult(frame);
            Close();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _player.StopCapture();
            // After a successful TakePhoto this call returns false and the bitmap result stands.
            // Every other way of closing ends the task with this exception.
            _tcs.TrySetException(new ApplicationException("Take photo cancelled"));
            base.OnFormClosed(e);
        }
    }
}
