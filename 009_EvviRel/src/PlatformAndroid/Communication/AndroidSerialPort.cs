/*
 * Exposes a USB serial adapter, found through a device manager shared by the whole process, as
 * both a Stream and an ISerialPort whose Stream property returns the object itself. A static
 * constructor creates and starts that manager. DevicesName lists the attached devices' names, and
 * Open picks the device with the given name and opens its first port. Reads and writes then go
 * straight to that port. Baud rate, parity and data bits report fixed values held in fields.
 */
using Aid.Android.UsbSerial;
using EvviRel.AppBase.Communication;
using System;
using System.IO;
using System.Linq;

namespace EvviRel.PlatformAndroid.Communication
{
    public class AndroidSerialPort : Stream, ISerialPort
    {
        /// <summary>
        /// Runs once, before the class is first used, so MainActivity.Context must already be
        /// available by then; the manager is started here, before DevicesName or Open can query its
        /// AttachedDevices.
        /// </summary>
        static AndroidSerialPort()
        {
            usbPermissionAction = ".avoidBLEDevice";

            deviceManager = new UsbSerialDeviceManager(MainActivity.Context, usbPermissionAction, true);
            deviceManager.Start();
        }

        /// <summary>
        /// Returns the names that Open accepts as its port argument; the array is empty when
        /// nothing is attached.
        /// </summary>
        public static string[] DevicesName()
        {
            return deviceManager.AttachedDevices.Select(device => device.UsbDevice.DeviceName).ToArray();
        }

        private static readonly string usbPermissionAction;

        private static readonly UsbSerialDeviceManager deviceManager;

        private UsbSerialPort usbPort;

        public bool Open(string port, int baudRate, SerialPortParity parity, int dataBits, SerialPortStop stopBits)
        {
            // SingleOrDefault throws InvalidOperationException if two attached devices share the
            // name, and yields null if none match.
            var device = deviceManager.AttachedDevices.SingleOrDefault(attached => attached.UsbDevice.DeviceName == port);

            // Only the device's first port is used; First throws if the device lists no ports.
            this.usbPort = device != null ? device.Ports.First() : null;

            this.usbPort?.Open();
            
            // Example: with devices A and B attached, Open("B", ...) opens B's first port and
            // returns true, while Open("C", ...) leaves usbPort null and returns false.
            return this.usbPort != null;
        }

        /// <summary>
        /// Does nothing if Open never found a port. Disposing the object also reaches this
        /// override, because Stream.Dispose calls Close.
        /// </summary>
        public override void Close()
        {
            if (this.usbPort == null)
                return;

            this.usbPort.Close();
        }

        private readonly bool canRead = true;

        public override bool CanRead
        {
            get { return this.canRead; }
        }

        private readonly bool canSeek = false;

        public override bool CanSeek
        {
            get { return this.canSeek; }
        }

        private readonly bool canWrite = true;

        public override bool CanWrite
        {
            get { return this.canWrite; }
        }

        public override void Flush()
        {
        }

        /// <summary>
        /// Length and Position report -1 because a serial stream has no size or offset; the
        /// Position setter only stores the value.
        /// </summary>
        private readonly long length = -1;

        public override long Length
        {
            get { return this.length; }
        }

        private long position = -1;

        public override long Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new InvalidOperationException("SeekMethodDoesNotSupportedException");
        }

        public override void SetLength(long value)
        {
            throw new InvalidOperationException("SetLengthDoesNotSupportedException");
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return this.usbPort.Read(buffer, 0);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Copies the requested slice into a new array before sending, with a 10000 ms timeout;
            // for example, offset 2 and count 3 send buffer[2], buffer[3] and buffer[4].
            this.usbPort.Write(buffer.Skip(offset).Take(count).ToArray(), (int)TimeSpan.FromSeconds(10).TotalMilliseconds);
        }

        private readonly int baudRate = -1;

        private readonly SerialPortParity parity = SerialPortParity.None;

        private readonly int dataBits = -1;

        private readonly SerialPortStop stopBits;

        public Stream Stream
        {
            get { return this; }
        }

        /// <summary>
        /// Requires a successful Open; before that, usbPort is null and reading this property
        /// throws.
        /// </summary>
        public string Port
        {
            get { return this.usbPort.UsbDevice.DeviceName; }
        }

        public int BaudRate
        {
            get { return this.baudRate; }
        }

        public SerialPortParity Parity
        {
            get { return this.parity; }
        }

        public int DataBits
        {
            get { return this.dataBits; }
        }

        public SerialPortStop StopBits
        {
            get { return this.stopBits; }
        }
    }
}
