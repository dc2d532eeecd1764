using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AForge.Video;
using AForge.Video.DirectShow;

namespace Platform_Win.Controls
{
    /// <summary>
    /// Base of this platform's camera controls; holds the video player that the barcode scanner
    /// and the photo dialog show the camera picture in.
    /// </summary>
    public class MainUserControl : UserControl
    {
        /// <summary>
        /// Shows the frames of the selected camera and keeps the latest one for decoding or saving.
        /// </summary>
        public class VideoSourcePlayer : PictureBox
        {
            private readonly object _frameLock = new object();
            private Bitmap _currentFrame;
            private FilterInfo _selectedSource;

            public VideoSourcePlayer()
            {
                SizeMode = PictureBoxSizeMode.Zoom;
            }

            /// <summary>The video input devices of this machine.</summary>
            public IEnumerable<FilterInfo> Sources
            {
                get { return new FilterInfoCollection(FilterCategory.VideoInputDevice).Cast<FilterInfo>(); }
            }

            public IVideoSource VideoSource { get; set; }

            /// <summary>Choosing another camera while capturing switches the capture over to it.</summary>
            public FilterInfo SelectedSource
            {
                get { return _selectedSource; }
                set
                {
                    bool running = VideoSource != null && VideoSource.IsRunning;
                    if (running)
                        StopCapture();
                    _selectedSource = value;
                    if (running)
                        StartCapture();
                }
            }

            public void StartCapture()
            {
                if (_selectedSource == null || (VideoSource != null && VideoSource.IsRunning))
                    return;
                VideoSource = new VideoCaptureDevice(_selectedSource.MonikerString);
                VideoSource.NewFrame += OnNewFrame;
                VideoSource.Start();
            }

            public void StopCapture()
            {
                if (VideoSource == null)
                    return;
                VideoSource.NewFrame -= OnNewFrame;
                VideoSource.SignalToStop();
                VideoSource.WaitForStop();
                VideoSource = null;
            }

            /// <summary>A copy of the latest frame; null before the camera delivered one.</summary>
            public Bitmap GetCurrentVideoFrame()
            {
                lock (_frameLock)
                    return _currentFrame == null ? null : (Bitmap)_currentFrame.Clone();
            }

            private void OnNewFrame(object sender, NewFrameEventArgs eventArgs)
            {
                var frame = (Bitmap)eventArgs.Frame.Clone();
                lock (_frameLock)
                {
                    _currentFrame?.Dispose();
                    _currentFrame = frame;
                }
                if (IsHandleCreated)
                    BeginInvoke(new Action(() =>
                    {
                        var shown = GetCurrentVideoFrame();
                        Image?.Dispose();
                        Image = shown;
                    }));
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    StopCapture();
                    lock (_frameLock)
                        _currentFrame?.Dispose();
                }
                base.Dispose(disposing);
            }
        }
    }
}
