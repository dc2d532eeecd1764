/*
 * Finds and talks to a measuring apparatus on a serial line using a framed text protocol, where
 * each request is wrapped in STX and ETX bytes and replies are cut out by parser objects handed to
 * SerialPortDriver.Read. Discovery tries the given port first, then a cross join of port names and
 * line settings. For each candidate, Connect opens the port and Handshake accepts it only if the
 * device answers its name request with "TG euro". The running driver it returns is what
 * GetLanguage, SetLanguage and Measure take. Measure sends a command, expects a single ACK or
 * NACK, then WaitResult reads DC4 status messages under a watchdog until a final status or a
 * timeout.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using EvviRel.AppBase.Communication;
using MOT;
using EvviRel.AppBase;

namespace LordaTia.ViewModel.Measurements
{
    /// <summary>
    /// Keeps no connection of its own; the only instance state is the optional scan ranges read by
    /// Discovery.
    /// </summary>
    public sealed class TgEuroApparatusMonitor
    {
        /// <summary>
        /// Milliseconds to wait for a reply; Handshake uses half of it, 2500 ms.
        /// </summary>
        private const int AckTimeout = 5000;
        private const char CStx = '\x02';
        private const char CEtx = '\x03';
        private const char CAck = '\x06';
        private const char CNack = '\x15';
        private const char CDc4 = '\x14';

        /// <summary>
        /// Built once at type initialisation; the constant control characters it uses are
        /// compile-time values, so they are ready by then.
        /// </summary>
        private static readonly byte[] HandshakeReq = PackMessage("Tell me your name");
        // TG euro
        private static readonly string HandshakeRes = "TG euro";

        private static byte[] PackMessage(string payload)
        {
            // Control characters below 0x80 encode to one UTF-8 byte each, so "Get language"
            // becomes 12 payload bytes plus the two framing bytes, 14 in all.
            return System.Text.Encoding.UTF8.GetBytes($"{CStx}{payload}{CEtx}");
        }

        private static byte[] PackMessage(char payload)
        {
            return System.Text.Encoding.UTF8.GetBytes($"{CStx}{payload.ToString()}{CEtx}");
        }

        private static string UnpackMessage(char[] message)
        {
            // Passes the character count as the byte count, which matches only while every
            // character encodes to a single UTF-8 byte.
            return UnpackMessage(System.Text.Encoding.UTF8.GetBytes(message), 0, message.Length);
        }

        private static string UnpackMessage(byte[] message, int offset, int count)
        {
            // Drops the first and last byte of the given range, so count must be at least 2 for
            // the framing bytes to be removed.
            return System.Text.Encoding.UTF8.GetString(message, offset + 1, count - 2);
        }

        private static readonly byte[] GetLanguageReq = PackMessage("Get language");

        // 02 4C 61 6E 67 75 61 67 65 3D 45 4E 47 03
        private static readonly string SetLanguageReqFormat = "Language={0}";
        /// <summary>
        /// Device status replies are the DC4 character followed by one digit, two characters in
        /// all; they are compared against the decoded reply text.
        /// </summary>
        private static readonly string DeviceNotReadyMsg = CDc4+"0";
        private static readonly string MeasureFinishedMsg = CDc4+"1";
        private static readonly string MeasureFailedMsg = CDc4+"2";
        private static readonly string SetDateConfirmedMsg = CDc4+"3";
        private static readonly string WatchdogMsg = CDc4+"4";
        private static readonly string MeasurementAbortedMsg = CDc4+"5";
        private static readonly string SetLanguageAcceptedMsg = CDc4+"6";
        private static readonly string SetLanguageRefusedMsg = CDc4+"7";
        private static readonly string GetLanguageMalformedMsg = CDc4+"8";

        public void SetParameterRanges(string baudrates, string bits, string parities, string stops)
        {
            // Blocks until the platform returns its port names; once stored, Discovery scans these
            // instead of COM1 to COM50.
            _ports = MLApplication.MLInstance.Platform.GetPortNames().Result;            
        }

        public Task<string> GetLanguage(SerialPortDriver driver, CancellationToken? cancel = default)
        {
            // Runs on the thread pool; the token passed to Task.Run only prevents the task from
            // starting and does not stop a read already in progress.
            return System.Threading.Tasks.Task.Run(async () =>
            {
                byte[] resBuf = null;
                await driver.Send(GetLanguageReq);
                var parser = new TgEuroPackedMessageParser(stxFound: true);
                // Wait returns false after AckTimeout without a completed read; if the read
                // faults, t.Result throws inside the continuation and Wait rethrows it as an
                // AggregateException instead of returning false.
                var res = driver
                    .Read(parser.Parse)
                    .ContinueWith(t => resBuf = t.Result)
                    .Wait(AckTimeout);
                if (!res || resBuf == null)
                {
                    return null;
                }
                // For a reply "Language=EN", 11 characters, the prefix "Language=" fills indexes 0
                // to 8, so Substring(9, 2) gives "EN".
                var str = System.Text.Encoding.UTF8.GetString(resBuf, 0, resBuf.Length);
                // Assumes the reply bytes are the text of the language command, so the two
                // characters at offset 9 are the language code. A shorter reply, such as the
                // malformed status (DC4 8), gives null as no reply does.
                return str.Length < 11 ? null : str.Substring(9, 2);
            }, cancel ?? CancellationToken.None);
        }

        public async System.Threading.Tasks.Task SetLanguage(SerialPortDriver driver, string language, CancellationToken? cancel = default)
        {
            // For language "EN" the framed payload is "Language=EN", the same text GetLanguage
            // expects back.
            var buf = PackMessage(string.Format(SetLanguageReqFormat, language));
            await driver.Send(buf);
            var resBuf = (byte[])null;
            var parser = new WaitMeasureParser();
            var res = driver
                .Read(parser.Parse)
                .ContinueWith(t => resBuf = t.Result)
                .Wait(AckTimeout);
            // On timeout the method returns without throwing, exactly as it does for either status
            // reply.
            if(!res)
            {
                return;
            }            
            var str = System.Text.Encoding.UTF8.GetString(resBuf, 0, resBuf.Length);
            // The reply is expected to be a two-character DC4 status, DC4 6 for accepted and DC4 7
            // for refused.
            if (string.CompareOrdinal(str, SetLanguageAcceptedMsg) == 0)
            {
                return;
            }
            if (string.CompareOrdinal(str, SetLanguageRefusedMsg) == 0)
            {
                return;
            }
        }

        /// <summary>
        /// Filled by SetParameterRanges; while null, Discovery scans COM1 to COM50.
        /// </summary>
        private string[] _ports;
        /// <summary>
        /// These four ranges are only read by Discovery; a null range falls back to a single
        /// default: 9600 baud, 8 bits, even parity, one stop bit.
        /// </summary>
        private int[] _validBaudRates;
        private int[] _validBits;
        private SerialPortParity[] _validParities;
        private SerialPortStop[] _validStops;        

        public SerialPortDriver Discovery(string portNumber, int baudRate, int dataBits, int parity, int stopBits, CancellationToken? cancel = default)
        {
            // An explicit port is tried once with the caller's settings; on failure the full scan
            // below still runs.
            if (portNumber != null)
            {
                var driver = Connect(portNumber, baudRate, (SerialPortParity)parity, dataBits, (SerialPortStop)stopBits);
                if (driver != null)
                {
                    return driver;
                }
            }
            var ports = _ports ?? Enumerable.Range(1, 50).Select(p => $"COM{p}").ToArray();
            var baudRates = _validBaudRates ?? new int[] { 9600 };
            var parities = _validParities ?? new SerialPortParity[] { SerialPortParity.Even };
            var stops = _validStops ?? new SerialPortStop[] { SerialPortStop.One };
            var bits = _validBits ?? new int[] { 8 };
            // 我找出來了所有可能， cross join
            var port = (from par in (from p in parities select p)
                        from bit in bits
                        from stop in stops
                        from rate in baudRates
                        from portName in ports
                        select new object[] { portName, rate, par, bit, stop })
                .Select(
                    combination => Connect(
                                 (string)combination[0],
                                 (int)combination[1],
                                 (SerialPortParity)combination[2],
                                 (int)combination[3],
                                 (SerialPortStop)combination[4])
                )
                .FirstOrDefault(driver => driver != null);


            if (port == null)
            {
                // Posted to the UI thread; the caller still gets null and must handle it.
                MLApplication.MLInstance.PostponeExecuteInUI(() =>
                    MLApplication.MLInstance.ShowMessage("Error", "Cannot find the apparatus", MessageType.Error));
            }
            return port;
        }

        /// <summary>
        /// Both callers pass the data-bit count as the fourth argument, the one named stopBits, and
        /// it goes to CreateSerialPort in that position.
        /// </summary>
        private SerialPortDriver Connect(string portName, int baudRates, SerialPortParity serialPortParity, int stopBits, SerialPortStop serialPortStop)
        {
            EvviRel.AppBase.Log.Logger.info("Trying with port: {0}@{1} ({2}, {3}, {4})", portName, baudRates, serialPortParity, stopBits, serialPortStop);
            // Blocks on the permission request; during a scan this message appears once for each
            // port that is refused.
            if (!MApplication.Instance.Platform.EnsureSerialPortPermission(portName).GetAwaiter().GetResult())
            {
                MLApplication.MLInstance.PostponeExecuteInUI(() =>
                    MLApplication.MLInstance.ShowMessage("Error", "You must grant permissions", MessageType.Error));
                return null;
            }
            ISerialPort port = null;
            try
            {
                port = MLApplication.MLInstance.Platform.CreateSerialPort(portName, baudRates, serialPortParity, stopBits, serialPortStop);
                if (port == null)
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                EvviRel.AppBase.Log.Logger.error(e);
                return null;
            }
            try
            {
                // Blocks on the handshake; whether it returns null or throws, the port is closed
                // here, so only a port with a successful handshake stays open, owned by the
                // returned driver.
                var driver = Handshake(port).Result;
                if (driver == null)
                {
                    port.Close();
                }
                return driver;
            }
            catch (Exception e)
            {
                EvviRel.AppBase.Log.Logger.error(e);
                port.Close();
            }
            return null;
        }

        private async Task<SerialPortDriver> Handshake(ISerialPort port)
        {
            byte[] resBuf = null;

            EvviRel.AppBase.Log.Logger.info("Handshake: ");
            Dump(HandshakeReq);

            // The driver's service is stopped on each failure path below, so a rejected port
            // leaves no running driver behind.
            var driver = new SerialPortDriver(port);
            driver.StartService();
            await driver.Send(HandshakeReq);
            var parser = new TgEuroPackedMessageParser(stxFound: true);
            var res = driver
                .Read(parser.Parse)
                .ContinueWith(t => resBuf = t.Result)
                .Wait(AckTimeout / 2);
            if (!res)
            {
                driver.StopService();
                return null;
            }

            // The whole decoded reply must equal "TG euro" exactly, compared ordinally and
            // case-sensitively.
            if (string.CompareOrdinal(System.Text.Encoding.UTF8.GetString(resBuf, 0, resBuf.Length), HandshakeRes) != 0)
            {
                driver.StopService();
                return null;
            }
            return driver;
        }

        public Task<MeasurementResult> Measure(SerialPortDriver driver, string command, CancellationToken? cancel = default)
        {
            return System.Threading.Tasks.Task.Run(() =>
            {
                byte[] resBuff = null;

                var cmd = PackMessage(command);
                // The send is not awaited, so the read below starts without waiting for the send
                // to finish.
                driver.Send(cmd);
                var parser = new LineMessageParser();
                var res = driver
                    .Read(parser.Parse)
                    .ContinueWith(t => resBuff = t.Result)
                    .Wait(AckTimeout);
                // A timeout, or any reply other than one character, yields a null result rather
                // than a MeasurementResult.
                if (!res)
                {
                    return null;
                }
                var resString = System.Text.Encoding.UTF8.GetString(resBuff, 0, resBuff.Length);
                
                // We should be receving ACK only
                if (resString.Length != 1)
                {
                    return null;
                }
                switch (resString[0])
                {
                    case CAck:
                        // Runs on this same pool thread and holds it until a final status arrives
                        // or the watchdog fires.
                        return WaitResult(driver);
                    case CNack:
                        // A NACK counts as a valid exchange that carries an error, while an
                        // unknown character gives Valid = false.
                        return new MeasurementResult
                        {
                            Valid = true,
                            Error = true,
                            Value = MApplication.Translate("Measurement_WrongRequest", "Request from mLogistics wrong")
                        };
                    default:
                        return new MeasurementResult
                        {
                            Valid = false,
                            Error = false,
                            Value = string.Format(MApplication.Translate("Measurement_InvalidResponse", "Invalid response: {0}"), resString)
                        };
                }
            }, cancel ?? CancellationToken.None);
        }

        private static MeasurementResult WaitResult(SerialPortDriver port)
        {
            var result = new MeasurementResult();
            var failed = false;
            var isControlled = false;
            string resString = null;
            var cts = new CancellationTokenSource();
            // If no keep-alive or final status comes within 10 s, the callback marks the run as
            // failed and cancels the pending wait, which ends the loop.
            var watchdog = new Watchdog(10000, () =>
            {
                failed = true;
                cts.Cancel();
            });
            watchdog.Start();
            byte[] resBuff = null;
            // A read that simply times out leaves res false and the loop tries again, so only a
            // final status or the watchdog ends it.
            while (!failed)
            {
                var parser = new WaitMeasureParser();
                var res = false;
                resBuff = null;
                try
                {
                    res = port.Read(parser.Parse)
                        .ContinueWith(t => resBuff = t.Result)
                        .Wait(10000, cts.Token);
                }
                catch (OperationCanceledException)
                {
                    // normal execution flow here
                }
                catch (Exception ex)
                {
                    EvviRel.AppBase.Log.Logger.error("Failed to WaitResult");
                    EvviRel.AppBase.Log.Logger.error(ex);
                }
                if (res)
                {
                    // ISO-8859-1 maps each byte to one character, so a two-byte DC4 status decodes
                    // to a two-character string.
                    var resStr = System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(resBuff, 0, resBuff.Length);
                    if (resStr != null)
                    {
                        // DC4 4 is a keep-alive from the device: it restarts the 10 s watchdog and
                        // keeps waiting.
                        if (string.CompareOrdinal(resStr, WatchdogMsg) == 0)
                        {
                            EvviRel.AppBase.Log.Logger.error("Measurement: Watchdog trigger");
                            watchdog.Reset();
                            continue;
                        }
                        if (string.CompareOrdinal(resStr, DeviceNotReadyMsg) == 0)
                        {
                            isControlled = true;
                            resString = MApplication.Translate("Measurement_DeviceNotReady", "Measurement: Device was not ready");
                            EvviRel.AppBase.Log.Logger.error(resString);                            
                        }
                        else if (string.CompareOrdinal(resStr, MeasureFinishedMsg) == 0)
                        {
                            // Ends the loop keeping any value received earlier, so "12.5" followed
                            // by DC4 1 gives Valid = true, Error = false, Value = "12.5".
                            EvviRel.AppBase.Log.Logger.error("Measurement: Measure finished");
                        }
                        else if (string.CompareOrdinal(resStr, MeasureFailedMsg) == 0)
                        {
                            // Status replies DC4 0, DC4 2 and DC4 5 replace any earlier value with
                            // a translated message and set Error.
                            isControlled = true;
                            resString = MApplication.Translate("Measurement_MeasureFailed", "Measurement: Measure failed");
                            EvviRel.AppBase.Log.Logger.error("Measurement: Measure failed");
                        }
                        else if (string.CompareOrdinal(resStr, MeasurementAbortedMsg) == 0)
                        {
                            isControlled = true;
                            resString = MApplication.Translate("Measurement_MeasureAborted", "Measurement: Measurement aborted");
                            EvviRel.AppBase.Log.Logger.error("Measurement: Measurement aborted");
                        }
                        else
                        {
                            // Any other text is taken as the measurement itself. The watchdog is
                            // stopped and the loop keeps reading for the DC4 1 that ends it.
                            resString = resStr;
                            EvviRel.AppBase.Log.Logger.error("Measurement: Received a measurement: {0}", resStr);
                            watchdog.Stop();
                            continue;
                        }
                        watchdog.Stop();
                        break;
                    }
                }
            }
            // Valid is false only when the watchdog fired; Value then holds whatever was last
            // received, possibly null.
            result.Valid = !failed;
            result.Value = resString;
            result.Error = isControlled;
            return result;
        }

        private static void Dump(byte[] buff, int offset, int length)
        {
            // Writes the bytes as space-separated two-digit hex, so { 0x02, 0x0A } logs as "02
            // 0A".
            var list = string.Join(" ", buff.Skip(offset).Take(length).Select(b => b.ToString("X2")));
            EvviRel.AppBase.Log.Logger.info("{0}", list);
        }

        private static void Dump(byte[] buff)
        {
            Dump(buff, 0, buff.Length);
        }
    }

    /// <summary>
    /// Holds the same five values Discovery takes, with parity and stop bits as plain ints that
    /// Discovery casts to SerialPortParity and SerialPortStop.
    /// </summary>
    class SerialConfiguration
    {
        public string PortNumber { get; set; }
        public int BaudRate { get; set; }
        public int DataBits { get; set; }
        public int Parity { get; set; }
        public int StopBits { get; set; }
    }

}
