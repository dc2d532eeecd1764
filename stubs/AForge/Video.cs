// Stand-in for AForge.Video and AForge.Video.DirectShow (the camera, not served here). This
// machine has no DirectShow and no camera: the device list is empty and a capture device
// delivers no frames.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace AForge.Video
{
    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);

    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame) { Frame = frame; }
        public Bitmap Frame { get; }
    }

    public interface IVideoSource
    {
        event NewFrameEventHandler NewFrame;
        bool IsRunning { get; }
        void Start();
        void SignalToStop();
        void WaitForStop();
    }
}

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public FilterInfo(string monikerString, string name)
        {
            MonikerString = monikerString;
            Name = name;
        }

        public string Name { get; }
        public string MonikerString { get; }
    }

    /// <summary>The devices of a category; no device is present here.</summary>
    public class FilterInfoCollection : List<FilterInfo>
    {
        public FilterInfoCollection(Guid category)
        {
        }
    }

    /// <summary>A capture device by moniker; with no camera present it never raises NewFrame.</summary>
    public class VideoCaptureDevice : AForge.Video.IVideoSource
    {
        public VideoCaptureDevice(string deviceMoniker)
        {
            Source = deviceMoniker;
        }

        public string Source { get; }
        public event AForge.Video.NewFrameEventHandler NewFrame;
        public bool IsRunning { get; private set; }
        public void Start() { IsRunning = true; }
        public void SignalToStop() { IsRunning = false; }
        public void WaitForStop() { IsRunning = false; }
    }
}
