/*
 * Dialog view model that fetches the last measurement from the apparatus and lets the user confirm
 * it. DoMeasure runs discovery and the read on a worker thread and parses the reply as JSON into
 * name/value rows. It enables Confirm only when a stored measurement is present. Confirm raises
 * MeasureConfirmed with the raw reply text, and both commands call Free before closing the dialog.
 * Status properties are written through the UI thread, so background code can set them.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.X;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LordaTia.ViewModel.Measurements;

class SafetyTestApparatusViewModel : XViewModel, IXDialogMenuCommandProvider {
    private readonly MMenuCommand _okCmd;
    private readonly MMenuCommand _cancelCmd;
    /// <summary>
    /// Its token is passed into discovery; Free cancels and clears it, so DoMeasure must not be
    /// called after Free.
    /// </summary>
    private CancellationTokenSource? _ctSource;
    private SerialPortDriver? _driver;
    /// <summary>
    /// Raw reply text from the apparatus, passed unchanged to MeasureConfirmed.
    /// </summary>
    private string? _validMeasure;
    public event Action<string>? MeasureConfirmed;

    private string? _statusMessage;
    public string? StatusMessage {
        get => _statusMessage;
        set {
            // The change is posted to the UI thread, so reading the property right after setting
            // it may still return the old value.
            MApplication.Instance.PostponeExecuteInUI(() => SetProperty(ref _statusMessage, value));
        }
    }

    private bool _statusError = false;
    public bool StatusError {
        get => _statusError;
        set {
            MApplication.Instance.PostponeExecuteInUI(() => SetProperty(ref _statusError, value));
        }
    }

    public List<KeyValuePair<string, string>> MeasureResultRows { get; set; } = new();

    public SafetyTestApparatusViewModel() {
        // Stays disabled until a stored measurement has been parsed.
        _okCmd = new MMenuCommand(MApplication.Translate("Confirm", "Confirm")) {
            IsEnabled = false,
            OnEvent = {
                OnEventPre = OnOkPre
            }
        };
        _cancelCmd = new MMenuCommand(MApplication.Translate("Cancel", "Cancel")) {
            OnEvent = {
                OnEventPre = OnCancelPre
            }
        };

        _ctSource = new CancellationTokenSource();
    }

    private EventResult OnOkPre(EvviRel.AppBase.MEvent ev) {
        Free();
        // Free runs first, so the port is closed before listeners receive the measurement.
        MeasureConfirmed?.Invoke(_validMeasure!);
        XApplication.Instance.CloseDialog(this, false);

        return EventResult.Canceled();
    }

    private EventResult OnCancelPre(EvviRel.AppBase.MEvent ev) {
        Free();
        XApplication.Instance.CloseDialog(this, false);

        return EventResult.Canceled();
    }

    /// <summary>
    /// Both fields are cleared, so a second call does nothing.
    /// </summary>
    protected void Free() {
        if (_ctSource != null) {
            _ctSource.Cancel();
            _ctSource = null;
        }

        if (_driver != null) {
            _driver.Close();
            _driver = null;
        }
    }

    public async void DoMeasure() {
        // Moves the blocking discovery and serial reads off the calling thread.
        await System.Threading.Tasks.Task.Run(() => DoMeasureImpl(_ctSource!.Token));
    }


    private async void DoMeasureImpl(CancellationToken ct) {
        StatusError = false;
        StatusMessage = MApplication.Translate("SafetyTestApparatus_Discovering", "Looking for the apparatus");


        // Blocks this worker thread while ports are probed; null means no port answered the
        // handshake.
        _driver = SafetyTestApparatusMonitor.Discover(ct);
        if (_driver == null) {
            StatusError = true;
            StatusMessage = MApplication.Translate("SafetyTestApparatus_ApparatusNotFound", "Apparatus not found");
            return;
        }

        try {
            _validMeasure = await SafetyTestApparatusMonitor.GetLastMeasurement(_driver);
        }
        catch (Exception ex) {
            EvviRel.AppBase.Log.Logger.error("Failed to read the last measurement from the apparatus: " + ex.Message);
            _validMeasure = null;
        }
        if (_validMeasure == null) {
            StatusError = true;
            StatusMessage = MApplication.Translate("SafetyTestApparatus_MeasurementFailed", "Cannot retrieve the last measurement (maybe has been deleted)");
            return;
        }

        // Bare nan values are quoted so that JObject.Parse accepts them, e.g. {"R": nan} becomes
        // {"R": "nan"}.
        var cleanedMeasure = _validMeasure.Replace(": nan", ": \"nan\"");
        try {
            // Each top-level property becomes one row, with its value turned into text.
            var measureResultRows = JObject.Parse(cleanedMeasure).Properties()
                .Select(p => new KeyValuePair<string, string>(p.Name, p.Value.ToString()))
                .ToList();

            MApplication.Instance.PostponeExecuteInUI(() => {
                // A missing key gives a default pair whose Value is null, and that is treated like
                // -1 as no stored measurement.
                var kvp = measureResultRows.FirstOrDefault(kvp => kvp.Key == "VisualCheckPassed");
                if (kvp.Value == null || kvp.Value == "-1") {
                    StatusError = true;
                    StatusMessage = MApplication.Translate("SafetyTestApparatus_MissingMeasurement", "There is no measurement stored in the apparatus");
                    return;
                }

                StatusMessage = MApplication.Translate("SafetyTestApparatus_MeasurementRetrieved", "Successful measurement retrieved");
                // The list is replaced whole, so the change is announced explicitly.
                MeasureResultRows = measureResultRows;
                OnPropertyChanged(nameof(MeasureResultRows));
                _okCmd.IsEnabled = true;
            });

            // The UI work is only posted here, not finished, and the driver is closed whether or
            // not a measurement was found.
            _driver.Close();
            _driver = null;
        }
        catch {
            EvviRel.AppBase.Log.Logger.error("Failed to parse the apparatus response:\n\t" + cleanedMeasure);
            StatusError = true;
            StatusMessage = MApplication.Translate("SafetyTestApparatus_WrongMeasurement", "The measurement seems to be not well-formed");
        }
    }


    public void AssignMenuCommands(XDialog xcs) {
        xcs.AddMenuElement(_okCmd);
        xcs.AddMenuElement(_cancelCmd);
    }
}
