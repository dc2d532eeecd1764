/*
 * Opens a Bluetooth RFCOMM connection to a device given by its address and presents it through
 * ISerialPort as one two-way Stream. The constructor connects at once, so an existing instance has
 * already connected. Its nested stream sends reads to the socket's input stream and writes to its
 * output stream. The line settings report fixed values, Open is not supported, and Close shuts the
 * stream and then the socket.
 */
using Android.Bluetooth;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Threading;
using EvviRel.AppBase.Communication;

internal class BluetoothSerialPort : ISerialPort
{
    private readonly BluetoothSocket socket;

    private readonly CombinedStream stream;

    public BluetoothSerialPort(string address)
    {
        var device = BluetoothAdapter.DefaultAdapter.GetRemoteDevice(address);
        // This is the well-known Serial Port Profile UUID; the RFCOMM socket is created for the
        // service record the remote device publishes under it.
        var serviceUuid = Java.Util.UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");

        this.socket = device.CreateRfcommSocketToServiceRecord(serviceUuid);

        // Connect blocks until the link is up or throws; if it throws, the constructor fails and
        // no instance exists, so the socket and stream fields are set whenever the object can be
        // used.
        this.socket.Connect();

        this.stream = new CombinedStream(this.socket.InputStream, this.socket.OutputStream);
    }

    Stream ISerialPort.Stream { get { return this.stream; } }
    /// <summary>
    /// A Bluetooth link has no port name, baud rate or framing, so these report an empty string, -1
    /// or None instead.
    /// </summary>
    string ISerialPort.Port { get { return ""; } }
    int ISerialPort.BaudRate { get { return -1; } }
    SerialPortParity ISerialPort.Parity { get { return SerialPortParity.None; } }
    int ISerialPort.DataBits { get { return -1; } }
    SerialPortStop ISerialPort.StopBits { get { return SerialPortStop.None; } }

    void ISerialPort.Close()
    {
        this.stream.Close();

        this.socket.Close();
    }

    /// <summary>
    /// Connecting happens in the constructor, so opening again with serial settings is rejected by
    /// throwing.
    /// </summary>
    bool ISerialPort.Open(string port, int baudRate, SerialPortParity parity, int dataBits, SerialPortStop stopBits)
    {
        throw new NotSupportedException();
    }

    void ISerialPort.Write(byte[] buffer, int offset, int count)
    {
        this.stream.Write(buffer, offset, count);
    }

    /// <summary>
    /// Joins the socket's separate input and output streams into one non-seekable Stream. Read and
    /// ReadAsync go to input, while Write, WriteAsync and Flush go to output. Length, Position,
    /// Seek and SetLength all throw NotSupportedException.
    /// </summary>
    private class CombinedStream : Stream
    {
        private readonly Stream input;

        private readonly Stream output;

        public CombinedStream(Stream input, Stream output)
        {
            this.input = input;
            this.output = output;
        }

        public override bool CanRead
        {
            get { return this.input.CanRead; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return this.output.CanWrite; }
        }

        public override long Length
        {
            get { throw new System.NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new System.NotSupportedException(); }
            set { throw new System.NotSupportedException(); }
        }

        /// <summary>
        /// Closes input first and then output, so both directions of the socket's streams are shut
        /// by one call.
        /// </summary>
        public override void Close()
        {
            this.input.Close();
            this.output.Close();
        }

        public override void Flush()
        {
            this.output.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return this.input.Read(buffer, offset, count);
        }

        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            return this.input.ReadAsync(buffer, offset, count, cancellationToken);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new System.NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new System.NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            this.output.Write(buffer, offset, count);
        }

        public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            return this.output.WriteAsync(buffer, offset, count, cancellationToken);
        }
    }
}
