/*
 * Adapts System.IO.Ports.SerialPort to ISerialPort. Open maps the platform-neutral parity and
 * stop-bit values, opens the port with two-second timeouts and records the settings. Only one port
 * can be open per instance, and Close must succeed before Open is called again. A failure to open
 * is logged and reported by returning false rather than by throwing. Data goes out through Write
 * and comes in through Stream, which is the port's base stream.
 */
using System.IO;
using System.IO.Ports;
using System;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase;

namespace Platform_Win.Communication
{
    public class WinSerialPort : ISerialPort
    {
        private SerialPort _serialPort;

        public bool Open(String port, int baudRate, SerialPortParity parity, int dataBits, SerialPortStop stopBits)
        {
            // Calling Open twice without Close throws instead of replacing the open port.
            if (_serialPort != null)
            {
                throw new InvalidOperationException("Serial port is already open");
            }

            System.IO.Ports.Parity p;
            switch (parity)
            {
                case SerialPortParity.Even: p = System.IO.Ports.Parity.Even; break;
                case SerialPortParity.Mark: p = System.IO.Ports.Parity.Mark; break;
                case SerialPortParity.None: p = System.IO.Ports.Parity.None; break;
                case SerialPortParity.Odd: p = System.IO.Ports.Parity.Odd; break;
                case SerialPortParity.Space: p = System.IO.Ports.Parity.Space; break;
                // An unknown enum value throws here, before any port object is created.
                default: throw new ArgumentOutOfRangeException("parity");
            }

            System.IO.Ports.StopBits b;
            switch (stopBits)
            {
                case SerialPortStop.One: b = System.IO.Ports.StopBits.One; break;
                case SerialPortStop.OnePointFive: b = System.IO.Ports.StopBits.OnePointFive; break;
                case SerialPortStop.Two: b = System.IO.Ports.StopBits.Two; break;
                case SerialPortStop.None: b = System.IO.Ports.StopBits.None; break;
                default: throw new ArgumentOutOfRangeException("stopBits");
            }

            try
            {
                _serialPort = new SerialPort(port, baudRate, p, dataBits, b);
                // A read or write that waits longer than 2000 ms raises a TimeoutException.
                _serialPort.ReadTimeout = 2000;
                _serialPort.WriteTimeout = 2000;
                _serialPort.Open();
            }
            catch (Exception e)
            {
                Log.Logger.error(e);
                // Disposing the partly created port returns the instance to its closed state, so
                // Open can be tried again.
                if (_serialPort != null) _serialPort.Dispose();
                _serialPort = null;
                return false;
            }

            // The settings are recorded only after a successful open; after a failure the
            // properties keep their earlier values.
            BaudRate = baudRate;
            Parity = parity;
            DataBits = dataBits;
            StopBits = stopBits;
            return true;
        }

        public void Close()
        {
            if (_serialPort == null)
            {
                throw new InvalidOperationException("Serial port is not open");
            }

            // If closing throws, _serialPort is kept. A later Open then reports the port as still
            // open, and Close can be tried again.
            try
            {
                _serialPort.Close();
                _serialPort.Dispose();
            }
            catch (Exception e)
            {
                Log.Logger.error(e);
                return; // so we don't clear _serialPort
            }
            _serialPort = null;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            // Write, Stream and Port need an open port; with no port they fail on the null field.
            _serialPort.Write(buffer, offset, count);
        }

        public Stream Stream
        {
            get { return _serialPort.BaseStream; }
        }

        public String Port
        {
            get { return _serialPort.PortName; }
        }

        public int BaudRate
        {
            get;
            private set;
        }

        public SerialPortParity Parity
        {
            get;
            private set;
        }

        public int DataBits
        {
            get;
            private set;
        }

        public SerialPortStop StopBits
        {
            get;
            private set;
        }
    }

}
