using System;
using System.IO;

namespace EvviRel.AppBase.Communication
{
    /// <summary>
    /// Open returns a bool success flag; Write and Close return nothing.
    /// </summary>
    public interface ISerialPort
    {
        /// <summary>
        /// Open the specified port, baudRate, parity, dataBits and stopBits.
        /// </summary>
        /// <param name="port">Port.</param>
        /// <param name="baudRate">Baud rate.</param>
        /// <param name="parity">Parity.</param>
        /// <param name="dataBits">Data bits.</param>
        /// <param name="stopBits">Stop bits.</param>
        bool Open(String port, int baudRate, SerialPortParity parity, int dataBits, SerialPortStop stopBits);

        /// <summary>
        /// Close this instance.
        /// </summary>
        void Close();

        /// <summary>
        /// Write the specified buffer, offset and count.
        /// </summary>
        /// <param name="buffer">Byte buffer.</param>
        /// <param name="offset">Offset.</param>
        /// <param name="count">Count.</param>
        void Write(byte[] buffer, int offset, int count);

        /// <summary>
        /// Gets the stream.
        /// </summary>
        /// <value>The stream.</value>
        Stream Stream { get; }

        /// <summary>
        /// These read back the same five settings that Open takes.
        /// </summary>
        String Port { get; }
        int BaudRate { get; }
        SerialPortParity Parity { get; }
        int DataBits { get; }
        SerialPortStop StopBits { get; }
    }

    /// <summary>
    /// None is the third member, so a default SerialPortParity is Even, not None.
    /// </summary>
    public enum SerialPortParity
    {
        Even,
        Mark,
        None,
        Odd,
        Space
    }

    /// <summary>
    /// None is the first member and the default, and CreateBluetoothSerialPort uses it as its
    /// default.
    /// </summary>
    public enum SerialPortStop
    {
        None,
        One,
        OnePointFive,
        Two
    }
}
