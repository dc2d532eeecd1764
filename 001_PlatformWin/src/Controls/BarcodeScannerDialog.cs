/*
 * Modal camera dialog that polls the selected video source every 200 ms and decodes barcodes from
 * the current frame with ZXing. Each decoded text is wrapped in the prefix and suffix and passed
 * to the callback on the main form's thread, together with a feedback object bound to this dialog.
 * In single mode the first hit beeps and closes the dialog. In continuous mode decoding pauses for
 * roughly scanToScanDelay before the next attempt.
 */
using AForge.Video.DirectShow;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Notifications;
using EvviRel.AppBase.Utils;
using MetroFramework;
using Platform_Win.Notifications;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Threading;
using ZXing;
using static Platform_Win.Controls.MainUserControl;

namespace Platform_Win.Controls
{
    public partial class BarcodeScannerDialog : MetroFramework.Forms.MetroForm
    {
        /// <summary>
        /// Guards the decoding flag so that overlapping ticks return instead of decoding at the
        /// same time.
        /// </summary>
        private object lckObj = new object();
        Action<string, IBarCodeFeedback> callback;
        DispatcherTimer webCamTimer;
        bool continuosScan;
        int scanToScanDelay;
        string prefix;
        string suffix;
        bool decoding;
        /// <summary>
        /// Ticks left to skip after a hit; it keeps counting below zero while nothing is found.
        /// </summary>
        int nextBarCodeWait;

        public BarcodeScannerDialog(Action<string, IBarCodeFeedback> callback, String prefix, String suffix, bool continuosScan, int scanToScanDelay)
        {
            this.callback = callback;
            this.continuosScan = continuosScan;
            this.scanToScanDelay = scanToScanDelay;
            this.suffix = suffix;
            this.prefix = prefix;

            Logger.info($"Starting CAM Barcode Scanning: Prefix:{(prefix.IsNullOrEmpty() ? "None" : prefix)} Suffix:{(suffix.IsNullOrEmpty() ? "None" : suffix)} Mode:{(continuosScan ? "Continuos" : "Single")} {(continuosScan ? "Delay: " + scanToScanDelay : "")}");
            InitializeComponent();

            // With no capture device the dialog opens with no camera or timer, leaving only
            // Cancel.
            var videoCaptureDevices = videoSourcePlayer1.Sources.ToList();
            if (!videoCaptureDevices.Any())
            {
                return;
            }

            var cam = videoCaptureDevices.First();
            Cameras.DataSource = videoCaptureDevices;
            Cameras.DropDownStyle = ComboBoxStyle.DropDownList;

            // The combo box lists devices by Name, and later selections switch the player's source
            // through CameraChanged.
            Cameras.SelectedValueChanged += new EventHandler(CameraChanged);
            Cameras.DisplayMember = "Name";
            Cameras.SelectedItem = cam;

            videoSourcePlayer1.SelectedSource = cam;
            StartCamera();
        }

        private void StartCamera()
        {
            // A DispatcherTimer raises Tick on the thread that created it, here the one
            // constructing the dialog.
            webCamTimer = new DispatcherTimer();
            webCamTimer.Tick += new EventHandler(webCamTimer_Tick);
            webCamTimer.Interval = new TimeSpan(0, 0, 0, 0, 200); // 200 millisecs
            webCamTimer.Start();

            videoSourcePlayer1.StartCapture();
        }

        private void CameraChanged(Object sender, EventArgs e)
        {
            videoSourcePlayer1.SelectedSource = Cameras.SelectedItem as FilterInfo;
        }

        private void webCamTimer_Tick(object sender, EventArgs e)
        {
            // The countdown comes before the check. With a 1000 ms delay a hit sets the wait to 7,
            // so the next six ticks return early and the seventh decodes, about 1.4 s after the
            // hit.
            nextBarCodeWait--;

            if (nextBarCodeWait > 0)
            {
                return;
            }

            try
            {
                lock (lckObj)
                {
                    if (decoding)
                    {
                        return;
                    }

                    decoding = true;
                }


                // A missing frame just ends this tick, and the next tick tries again.
                var capture = videoSourcePlayer1.GetCurrentVideoFrame();
                if (capture == null)
                {
                    return;
                }

                var barcodeReader = new BarcodeReader<System.Drawing.Bitmap>(CreateLuminanceSource);
                var result = barcodeReader.Decode(capture);

                if (result != null)
                {
                    // Converts the delay from milliseconds to 200 ms ticks, plus two; for example
                    // 1000 gives 7.
                    nextBarCodeWait = (scanToScanDelay / 200) + 2;
                    // The callback receives prefix + text + suffix. Invoke waits for it to return
                    // before single mode beeps and closes.
                    MainForm.Instance.Invoke(new Action(() =>
                    {
                        callback.Invoke(prefix + result?.ToString() + suffix, new WinBarCodeFeedback(this));
                    }));

                    if (!continuosScan)
                    {
                        Console.Beep(1500, 200);
                        CloseThis();
                        return;
                    }
                }
            }
            finally
            {
                lock (lckObj)
                {
                    decoding = false;
                }
                
            }
        }

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// GetHbitmap creates a GDI handle that must be freed with DeleteObject, done in finally so
        /// the handle is released even if the conversion throws. CopyPixels then flattens the image
        /// into rows of stride bytes, the row width in bits rounded up to whole bytes: 640 pixels
        /// at 32 bits gives (20480 + 7) / 8 = 2560.
        /// </summary>
        private LuminanceSource CreateLuminanceSource(System.Drawing.Bitmap bmp)
        {
            IntPtr hBitmap = bmp.GetHbitmap();
            System.Windows.Media.Imaging.BitmapSource bmpSource;
            try
            {
                bmpSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap,
                    System.IntPtr.Zero,
                    System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }

            int stride = (bmpSource.PixelWidth * bmpSource.Format.BitsPerPixel + 7) / 8;
            byte[] pixelArray = new byte[stride * bmpSource.PixelHeight];
            bmpSource.CopyPixels(pixelArray, stride, 0);

            return new RGBLuminanceSource(pixelArray, bmpSource.PixelWidth, bmpSource.PixelHeight);
        }

        /// <summary>
        /// Shows the dialog modally, centered on its parent; ShowDialog blocks until CloseThis or
        /// the user closes the window.
        /// </summary>
        public void ShowAsDialog()
        {
            Logger.info("Show barcode scanner dialog");

            StartPosition = FormStartPosition.CenterParent;
            videoSourcePlayer1.StartCapture();
            this.ShowDialog();
        }

        /// <summary>
        /// Stops polling first, then the camera, then closes the form. The null-conditional handles
        /// a repeat call and a dialog that never started its timer.
        /// </summary>
        private void CloseThis()
        {
            webCamTimer?.Stop();
            webCamTimer = null;

            videoSourcePlayer1.StopCapture();
            this.Close();
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            CloseThis();
        }
    }
}
