/*
 * Finds the safety test apparatus over a Bluetooth serial port and exchanges line-based text
 * commands with it. Discover first tries the port stored in settings. If that fails, it probes the
 * platform's ports in order, stops at the first whose handshake gives the expected reply, and
 * stores that port for next time. Each connection attempt checks Bluetooth permission, opens the
 * port, starts a driver and sends the handshake, and a failed attempt closes the port. Requests
 * end with CR LF, and replies are read with LineMessageParser, which returns the bytes before CR
 * LF.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Communication;
using MOT;
using MOT.Synchronization;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Log = EvviRel.AppBase.Log.Logger;

namespace LordaTia.ViewModel.Measurements;

internal class SafetyTestApparatusMonitor {

    public static readonly char CStx = (char)0x02;

    private static readonly byte[] HandshakeReq = PackMessage("12345678REM");

    /// <summary>
    /// The whole reply line is compared ordinally to this value, so any extra or missing byte fails
    /// the handshake.
    /// </summary>
    private static readonly string HandshakeRes = "REM" + CStx;

    private static readonly byte[] GetInfosReq = PackMessage("IDN?");

    private static readonly byte[] GetMeasurementReq = PackMessage("12345678MSE");

    private static readonly byte[] DeleteMeasurementReq = PackMessage("12345678MSD");

    public const string MeasurementSerialConfigurationKey = "SafetyTestMeasurementSerialConfiguration";

    /// <summary>
    /// Every request ends with CR LF, the same terminator LineMessageParser looks for in replies.
    /// </summary>
    private static byte[] PackMessage(string payload) => Encoding.UTF8.GetBytes(payload + "\r\n");

    public static SerialPortDriver? Discover(CancellationToken? ct = null) {
        var serialConfiguration = SmallStuffStorage.Instance.Get<SerialConfiguration>(MeasurementSerialConfigurationKey);
        Log.info("SafetyTest : Discover start");
        if (serialConfiguration != null) {
            var driver = Connect(serialConfiguration.PortNumber, 19200, SerialPortParity.None, 8, SerialPortStop.One, ct);
            if (driver != null) {
                DumpApparatusInfos(driver);
                Log.info("SafetyTest : Discover end with config connection");
                return driver;
            }
        }

        // Select is lazy, so ports are probed one at a time and probing stops at the first
        // successful handshake; .Result blocks the calling thread until the port list is ready.
        var validDriver = MApplication.Instance.Platform.GetPortNames().Result
            .Select(port => Connect(port, 19200, SerialPortParity.None, 8, SerialPortStop.One, ct))
            .FirstOrDefault(driver => driver != null);

        if (validDriver == null) {
            Log.info("SafetyTest : Discover end withour connection found");
            return null;
        }

        serialConfiguration = new SerialConfiguration {
            PortNumber = validDriver.Port,
            BaudRate = 19200,
            DataBits = 8,
            Parity = (int)SerialPortParity.None,
            StopBits = (int)SerialPortStop.One
        };

        // Saved so that the next Discover connects straight to this port without probing.
        SmallStuffStorage.Instance.Store(MeasurementSerialConfigurationKey, 0, serialConfiguration, false);
        DumpApparatusInfos(validDriver);
        Log.info("SafetyTest : Discover end with discovered connection");
        return validDriver;
    }

    private static SerialPortDriver? Connect(string portName, int baudRates, SerialPortParity serialPortParity, int stopBits, SerialPortStop serialPortStop, CancellationToken? ct) {
        Log.info("Trying with port: {0}@{1} ({2}, {3}, {4})", portName, baudRates, serialPortParity, stopBits, serialPortStop);
        // Blocks until the permission request is answered; on refusal the message is posted to the
        // UI thread and this port attempt ends.
        if (MApplication.Instance.Platform.EnsureBluetoothPermission().GetAwaiter().GetResult() == false) {
            MLApplication.MLInstance.PostponeExecuteInUI(() => {
                MLApplication.MLInstance.ShowMessage("Error", "You must grant permissions", MessageType.Error);
            });
            return null;
        }

        ISerialPort port;
        try {
            port = (MLApplication.MLInstance.Platform.CreateBluetoothSerialPort(portName, baudRates, serialPortParity, stopBits, serialPortStop))!;
            // A null port ends this attempt without logging anything.
            if (port == null) {
                return null;
            }
        }
        catch (Exception ex) {
            Log.error(ex);
            return null;
        }

        // From here the port is open, so every failure path closes it before returning null.
        try {
            var driver = Handshake(port, ct);
            if (driver == null) {
                port.Close();
            }
            return driver;
        }
        catch (Exception ex) {
            Log.error(ex);
            port.Close();
        }

        return null;
    }

    private static SerialPortDriver? Handshake(ISerialPort port, CancellationToken? ct) {
        Log.info("Handshake: ");
        var driver = new SerialPortDriver(port);
        Log.info("Driver is created");
        driver.StartService();
        Log.info("Sending handshake");
        // The send is bounded to 2000 ms, but its result is not checked; the bounded read below
        // decides the outcome.
        driver.Send(HandshakeReq, ct).Wait(2000);
        Log.info("Handshake sent");

        var messageParser = new LineMessageParser();
        byte[]? resBuf = null;
        // The read completes when the parser reports a full line; if that takes longer than 2500
        // ms, the driver is stopped and this port is rejected.
        var withoutTimeout = driver.Read(messageParser.Parse).ContinueWith(t => resBuf = t.Result).Wait(2500);
        Log.info($"Responde received {withoutTimeout}");
        if (withoutTimeout == false) {
            driver.StopService();
            return null;
        }

        // resBuf holds the line without its CR LF, so a reply of REM followed by STX matches.
        if (string.CompareOrdinal(Encoding.UTF8.GetString(resBuf!, 0, resBuf!.Length), HandshakeRes) != 0) {
            driver.StopService();
            return null;
        }

        return driver;
    }

    /// <summary>
    /// Logs the identification reply; it pauses one second after sending, and the read wait has no
    /// timeout.
    /// </summary>
    private static void DumpApparatusInfos(SerialPortDriver driver) {
        driver.Send(GetInfosReq).Wait();
        System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(1)).Wait();
        var messageParser = new LineMessageParser();
        byte[]? resBuf = null;
        driver.Read(messageParser.Parse).ContinueWith(t => resBuf = t.Result).Wait();

        Log.info("SafetyTest infos:\n\t" + Encoding.UTF8.GetString(resBuf!, 0, resBuf!.Length));
    }

    /// <summary>
    /// The read is waited on synchronously with no timeout, so an apparatus that never sends CR LF
    /// blocks this call.
    /// </summary>
    public static async Task<string> GetLastMeasurement(SerialPortDriver driver) {
        Log.info("GetLastMeasurement");
        await driver.Send(GetMeasurementReq);
        var messageParser = new LineMessageParser();
        byte[]? resBuf = null;
        driver.Read(messageParser.Parse).ContinueWith(t => resBuf = t.Result).Wait();
        return Encoding.UTF8.GetString(resBuf!, 0, resBuf!.Length);
    }

    /// <summary>
    /// Sends the delete request without reading any reply; a null driver is skipped.
    /// </summary>
    public static async System.Threading.Tasks.Task RemoveLastMeasurement(SerialPortDriver driver) {
        Log.info("RemoveLastMeasurement");
        if (driver != null) {
            await driver.Send(DeleteMeasurementReq);
        }
    }
}
