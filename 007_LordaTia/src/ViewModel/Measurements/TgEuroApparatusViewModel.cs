/*
 * Runs a dialog that finds a measuring apparatus on a serial port, takes one measurement and hands
 * the confirmed result back to its caller. Discover runs DiscoverImpl on a background task, which
 * releases any earlier port and searches with the saved serial settings. When the device is found,
 * it saves the settings that worked, reads the device language and only then allows measuring.
 * StartMeasurement switches the device to the chosen language for the run, then splits the
 * semicolon-separated result into labelled rows and enables Confirm. Confirm and Cancel both
 * release the port and close the dialog, but only Confirm raises MeasureConfirmed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Gui.Command;

using MOT.Managers;
using MOT.Synchronization;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Communication.Datatypes;
using MOT.ViewModel.Utility;
using System.Threading;
using MOT.Storage;
using MOT;
using MOT.Communication.Datatypes.Lov;

namespace LordaTia.ViewModel.Measurements
{
    internal class TgEuroApparatusViewModel : XViewModel, IXDialogMenuCommandProvider
    {
        /// <summary>
        /// Labels matched by position to the semicolon-separated fields of a result; Zip stops at
        /// the shorter sequence, so unmatched values or labels produce no row.
        /// </summary>
        public static readonly string[] MeasureResultKeys = new[]
        {
            "Ger. Var.", "Ger.-ID", "Ger. Bez.", "VDE", "SKL",
            "Iso-Messung", "Messverf.", "Typ Anw.-Teil", "Gehäuse OK", "Anschlussl. OK",
            "Aufschriften OK", "sonst. Teile OK", "Messung1", "Messwert1", "Messwert1 zus.",
            "Grenzwert MW1", "Messung2", "Messwert2", "Messwert2 zus.", "Grenzwert MW2",
            "Messung3", "Messwert3", "Messwert3\tzus.", "Grenzwert MW3", "Messung4",
            "Messwert4", "Messwert4 zus.", "Grenzwert MW4", "Messung5", "Messwert5",
            "Messwert5 zus.", "Grenzwert MW5", "Messung6", "Messwert6", "Messwert6 zus.",
            "Grenzwert MW6", "Messung7", "Messwert7", "Messwert7 zus.", "Grenzwert MW7",
            "Netzspannung", "Strom", "Wirkleistung", "Scheinleistung", "Blindleistung",
            "Leistungsfaktor", "Netzfrequenz", "Funtiontest OK", "Kundennummer", "Prüfergebnis OK",
            "Prüfdatum", "Prüfer", "Seriennr. Prüfgerät", "Steuerkode", "Option"
        };
        private readonly TgEuroApparatusMonitor _tgEuroApparatus = new TgEuroApparatusMonitor();
        private readonly string _configuration;
        private readonly MMenuCommand _okCmd;
        private readonly MMenuCommand _cancelCmd;
        /// <summary>
        /// Open connection from a successful discovery; null before that and after Free.
        /// </summary>
        private SerialPortDriver _driver;
        private bool _searching;
        private bool _found;
        private string _discoveryStatus;
        private bool _measureAllowed;
        private bool _measuring;
        private string _measureStatus;
        /// <summary>
        /// Raw result string of the last valid measurement, passed to MeasureConfirmed on Confirm.
        /// </summary>
        private string _validMeasure;
        /// <summary>
        /// Lets Free cancel a discovery still running; a new one is created for each discovery.
        /// </summary>
        private CancellationTokenSource _ctSource;

        private IEnumerable<KeyValuePair<string, string>> _measureResultRows = new List<KeyValuePair<string, string>>();

        public TgEuroApparatusViewModel(string configuration)
        {
            // The setting holds four semicolon-separated parts; when it is missing, ";;;" splits
            // into four empty strings so indexes 0 to 3 still exist.
            var parameters = (ParametersStorage.Instance.Get("SERIAL_PORT_PARAMETERS") ?? ";;;").Split(';');
            _tgEuroApparatus.SetParameterRanges(parameters[0], parameters[1], parameters[2], parameters[3]);
            _configuration = configuration;
            // The first entry is a prompt; the codes are what StartMeasurement compares with the
            // device language and sends to it.
            Languages = new ComboInfo
            {
                ListLOV =
                {
                    new DefaultMLOVEntry(MApplication.Translate("MeasureApparatus_SelectLanguage", "Select a language")),
                    new MLOVEntry { Code = "de", Text = "Deutsch"},
                    new MLOVEntry { Code = "fr", Text = "Français"},
                    new MLOVEntry { Code = "it", Text = "Italiano"},
                    new MLOVEntry { Code = "en", Text = "English"}
                }
            };
            _okCmd = new MMenuCommand(MApplication.GuiTranslate("Confirm", "Confirm"), null);
            // Stays disabled until StartMeasurement receives a valid result.
            _okCmd.IsEnabled = false;
            _okCmd.OnEvent.OnEventPre = OnOkPre;
            _cancelCmd = new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"), null);
            _cancelCmd.OnEvent.OnEventPre = OnCancelPre;
        }

        public event Action<string> MeasureConfirmed;

        private EventResult OnOkPre(MEvent ev)
        {
            // Cancels any search and closes the port before subscribers run and the dialog closes.
            Free();
            MeasureConfirmed?.Invoke(_validMeasure);
            XApplication.Instance.CloseDialog(this, false);
            return EventResult.Canceled();
        }

        private EventResult OnCancelPre(MEvent ev)
        {
            Free();
            XApplication.Instance.CloseDialog(this, false);
            return EventResult.Canceled();
        }

        /// <summary>
        /// Nulling each field after releasing it makes repeated calls harmless: a second call finds
        /// nothing to cancel or close.
        /// </summary>
        protected void Free()
        {
            if (_ctSource != null)
            {
                _ctSource.Cancel();
                _ctSource = null;
            }
            if (_driver != null)
            {
                _driver.Close();
                _driver = null;
            }
        }

        public bool Searching
        {
            get { return _searching; }
            private set { SetProperty(ref _searching, value); }
        }

        public bool Found
        {
            get { return _found; }
            private set { SetProperty(ref _found, value); }
        }

        public bool MeasureAllowed
        {
            get { return _measureAllowed; }
            private set { SetProperty(ref _measureAllowed, value); }
        }

        public bool Measuring
        {
            get { return _measuring; }
            private set { SetProperty(ref _measuring, value); }
        }

        public IEnumerable<KeyValuePair<string, string>> MeasureResultRows
        {
            get { return _measureResultRows; }
            private set { SetProperty(ref _measureResultRows, value); }
        }

        public string DiscoveryStatus
        {
            get { return _discoveryStatus; }
            private set { SetProperty(ref _discoveryStatus, value); }
        }

        public string MeasureStatus
        {
            get { return _measureStatus; }
            private set { SetProperty(ref _measureStatus, value); }
        }

        public ComboInfo Languages
        {
            get;
            private set;
        }

        public void Discover()
        {
            // Runs on the thread pool so the blocking Discovery call does not hold up the UI.
            System.Threading.Tasks.Task.Run(DiscoverImpl);
        }

        private async void DiscoverImpl()
        {
            // Releases the previous port and search first, so calling Discover again does not
            // leave an earlier connection open.
            Free();

            // Without a saved configuration, PortNumber is null and is passed to Discovery
            // unchanged.
            SerialConfiguration portInfo =
                SmallStuffStorage.Instance.Get<SerialConfiguration>("MeasurementSerialConfiguration")
                ?? new SerialConfiguration { PortNumber = null };

            // Property changes from this background task are posted to the UI thread.
            MApplication.Instance.PostponeExecuteInUI(() =>
            {
                Searching = true;
                DiscoveryStatus =
                    MApplication.Translate("MeasureApparatus_Searching", "Looking for the apparatus");
            });

            _ctSource = new CancellationTokenSource();
            // Returns null when no device answers; the token lets Free stop the search.
            _driver = _tgEuroApparatus.Discovery(portInfo.PortNumber, portInfo.BaudRate, portInfo.DataBits,
                portInfo.Parity, portInfo.StopBits, _ctSource.Token);

            MApplication.Instance.PostponeExecuteInUI(() =>
            {
                Searching = false;
                Found = _driver != null;
                if (_driver == null)
                {
                    DiscoveryStatus = MApplication.Translate("MeasureApparatus_ApparatusNotFound",
                        "Cannot find the apparatus; make sure it is connected to the computer and powered on");
                }
                else
                {
                    // Shows the port and the serial settings actually used.
                    DiscoveryStatus = $"{_driver.Port}@{_driver.BaudRate} ({_driver.DataBits}, {_driver.Parity}, {_driver.StopBits})";
                }
            });

            if (_driver == null)
            {
                return;
            }

            // Saves the settings that worked so the next discovery starts from them; Parity and
            // StopBits are stored as integers.
            portInfo = new SerialConfiguration
            {
                PortNumber = _driver.Port,
                BaudRate = _driver.BaudRate,
                DataBits = _driver.DataBits,
                Parity = (int)_driver.Parity,
                StopBits = (int)_driver.StopBits
            };
            SmallStuffStorage.Instance.Store("MeasurementSerialConfiguration", 0, portInfo);

            // MeasureAllowed is set only after the language is read, so measuring cannot start
            // before discovery has finished.
            string language = await _tgEuroApparatus.GetLanguage(_driver);

            MApplication.Instance.PostponeExecuteInUI(() =>
            {
                Languages.SelectedEntry = language;
                MeasureAllowed = true;
            });
        }

        /// <summary>
        /// Needs the _driver from a successful Discover. Unlike DiscoverImpl, it sets properties
        /// directly without posting them to the UI thread.
        /// </summary>
        public async void StartMeasurement()
        {
            MeasureAllowed = false;
            Measuring = true;
            MeasureStatus = MApplication.Translate("MeasureApparatus_Measuring", "Measuring... please wait");

            string language = await _tgEuroApparatus.GetLanguage(_driver);

            // If the user picked a different language, the device is switched for this measurement
            // and switched back at the end.
            bool sameLanguage = language == Languages.GetSelectedEntryCode();
            if (!sameLanguage)
            {
                await _tgEuroApparatus.SetLanguage(_driver, Languages.GetSelectedEntryCode());
            }

            // For example, configuration "A", ExternalId2 "42" and user "u1" give "A,42-u1,".
            string measureConfig = $"{_configuration},{MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask.ExternalId2}-{MLApplication.MLInstance.ResourceModel.UserInfo.Username},";
            MeasurementResult result = await _tgEuroApparatus.Measure(_driver, measureConfig);

            Measuring = false;
            // On failure, Value holds the message shown as the status; measuring is allowed again
            // and Confirm stays disabled.
            if (!result.Valid || result.Error)
            {
                MeasureAllowed = true;
                MeasureStatus = result.Value;
            }
            else
            {
                _validMeasure = result.Value;
                // For example, "x;y" gives the rows ("Ger. Var.", "x") and ("Ger.-ID", "y").
                MeasureResultRows = result.Value.Split(';').Zip(MeasureResultKeys, (v, k) => new KeyValuePair<string, string>(k, v));
                _okCmd.IsEnabled = true;
            }
            // Restores the device's original language after both successful and failed
            // measurements.
            if (!sameLanguage)
            {
                await _tgEuroApparatus.SetLanguage(_driver, language);
            }
        }

        /// <summary>
        /// Adds Confirm first, then Cancel, to the dialog menu.
        /// </summary>
        public void AssignMenuCommands(XDialog xcs)
        {
            xcs.AddMenuElement(_okCmd);
            xcs.AddMenuElement(_cancelCmd);
        }
    }
}
