/*
 * Drives the measurement step of a service task. The constructor builds the choice lists:
 * no-measure reasons, cable lengths, generic models and discard actions. The cable and model
 * entries are filled from a matrix lookup for the task's appliance model. DoMeasureTgEuro or
 * DoMeasureSafetyTest opens a web-view dialog, and its confirmation callback stores the raw
 * payload in _measurePayload and turns it into display rows. The save, no-measure, customer and
 * discard paths all end in RegisterMeasurementToTask, which sends a semicolon-separated attachment
 * through the service and may mark the local task as measured. Most paths then unwind navigation
 * to the "TaskOverview" marker.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Proxy;
using MOT;
using MOT.Communication;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Task;
using MOT.Managers;
using MOT.ViewModel.Utility;
using MOT.Storage;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using EvveTra.Communication.Datatypes.Task;
using LordaTia.Model;
using EvveTra.Communication.Datatypes.MeasureDevice;

namespace LordaTia.ViewModel.Measurements
{
    public class MeasurementViewModel : XViewModel
    {
        /// <summary>
        /// Navigation marker that OnShowHistoryPost unwinds to before it pushes the history screen.
        /// </summary>
        public static readonly string StackMark = "Measurement";

        /// <summary>
        /// Status values written into the STATUS field of the attachment; ResNoMeasure is also the
        /// substring that turns the cost charge off.
        /// </summary>
        public static readonly string ResNoMeasure = "NO_MEASURE";
        public static readonly string ResManualMeasure = "MANUAL_MEASURE";
        public static readonly string ResStatus1 = "NO_STATUS_1";
        public static readonly string ResStatus2 = "NO_STATUS_2";
        public static readonly string ResStatus3 = "NO_STATUS_3";

        public static readonly string ResMeasure = "MEASURE OK";

        /// <summary>
        /// Static, so every constructor call overwrites it with the parameter value and all
        /// instances share the value read last.
        /// </summary>
        protected static string ONLY_MANUAL_POSSIBLE_REASON_CODE = "40";

        /// <summary>
        /// Values for the SAR_TEXT field of the attachment.
        /// </summary>
        public static readonly string SarText1 = "SAR1";
        public static readonly string SarText2 = "SAR2";
        public static readonly string SarText3 = "SAR3";
        public static readonly string SarText4 = "SAR4";

        protected readonly MWCTaskSe _task;
        private string _measureAvailable;
        private string _measureType;
        private string _specificConfiguration;
        private bool _discarded;
        private string _rpeError;
        private string _customerIo;
        /// <summary>
        /// Starts as an empty list so bound views show no rows before a measurement; the restart
        /// discard action sets it to null.
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> _measureResultRows = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Raw payload of the last confirmed measurement, null until a confirmation callback runs;
        /// the save, customer and discard paths copy it as-is into MEASURE_PAYLOAD.
        /// </summary>
        private string _measurePayload;
        private readonly MMenuCommand _historyCmd;

        protected readonly string SavingMeasureSuccess = MApplication.Translate("Measurement_SaveMeasureSuccess", "Measure successfully saved");

        /// <summary>
        /// These translated texts are passed as measurementReasonCode, so the REASON_CODE field
        /// carries text rather than a code.
        /// </summary>
        protected readonly string Msg1 = MApplication.Translate("Measurement_Msg1", "Attach the sticker \"bauseitige Ursache\" to the device");
        protected readonly string Msg2 = MApplication.Translate("Measurement_Msg2", "Attach the sticker \"2nd Visit\" to the device");
        protected readonly string Msg3 = MApplication.Translate("Measurement_Msg3", "Attach the sticker \"device error\" to the device");

        /// <summary>
        /// Virtual, so a subclass can change whether the constructor makes the matrix lookup and
        /// fills the cable and model lists.
        /// </summary>
        protected virtual bool MatrixRequired
        {
            get { return WCUserGrantsSE.hasGrant("MonoMOT.DOWNLOAD_TGEURO_MATRIX", false); }
        }

        public MeasurementViewModel(MWCTaskSe task)
        {
            _task = task;
            ONLY_MANUAL_POSSIBLE_REASON_CODE = ParametersStorage.Instance.Get("MonoMOT", "ACTIVATIONCODE_MANUALMEASUREMENT");
            // A placeholder entry heads the list, followed by the MEASUREMENT/REASON LOV entries.
            NoMeasureReason = new ComboInfo
            {
                ListLOV = { new DefaultMLOVEntry(MApplication.Translate("Measure_SelectReason", "Select a reason")) }
            };
            NoMeasureReason.ListLOV.AddRange(MLApplication.MLInstance.LOVManager.GetLov("MEASUREMENT", "REASON",
                new LovParameters(false)));
            // Start empty and stay empty unless MatrixRequired is true.
            FixedCables = new ComboInfo
            {
                ListLOV = new List<MLOVEntry>()
            };
            GenericConfigurations = new ComboInfo
            {
                ListLOV = new List<MLOVEntry>()
            };

            if (MatrixRequired)
            {
                // Synchronous service call made during construction, keyed by the task's appliance
                // model number.
                MWCMeasureMatrixInfo lwcMeasureMatrixInfoAN =
                    LordaTiaApplication.LordaTiaInstance.MonoServiceEvveTra.RetrieveMatrixInformation(_task.ApplianceModelNumber);

                // SpecificConfiguration is set only for models inside the matrix; once set,
                // DoMeasureTgEuro uses it instead of the generic model selection.
                if (lwcMeasureMatrixInfoAN.InsideMatrix)
                    SpecificConfiguration = lwcMeasureMatrixInfoAN.pSpecificValue;

                // Each cable entry carries its matrix value in Additionalinfo, and DoMeasureTgEuro
                // passes that value as the measure configuration.
                FixedCables.ListLOV.Add(new DefaultMLOVEntry(MApplication.Translate("Measure_SelectCable", "Select a cable")));
                FixedCables.ListLOV.Add(new MLOVEntry { Code = "5", Text = MApplication.Translate("Measure_5m", "5m"), Additionalinfo = lwcMeasureMatrixInfoAN.pFixInstalledTo5 });
                FixedCables.ListLOV.Add(new MLOVEntry { Code = "20", Text = MApplication.Translate("Measure_20m", "20m"), Additionalinfo = lwcMeasureMatrixInfoAN.pFixInstalledTo20 });
                FixedCables.ListLOV.Add(new MLOVEntry { Code = "35", Text = MApplication.Translate("Measure_35m", "35m"), Additionalinfo = lwcMeasureMatrixInfoAN.pFixInstalledTo35 });
                FixedCables.ListLOV.Add(new MLOVEntry { Code = "1000", Text = MApplication.Translate("Measure_gt35m", ">35m"), Additionalinfo = lwcMeasureMatrixInfoAN.pFixInstalledOver35 });

                GenericConfigurations.ListLOV.Add(new DefaultMLOVEntry(MApplication.Translate("Measure_SelectGeneric", "Select a model")));
                GenericConfigurations.ListLOV.Add(new MLOVEntry { Code = "10", Text = MApplication.Translate("Measure_SKIwH", "SK-I w/ Heater"), Additionalinfo = lwcMeasureMatrixInfoAN.pSKIwithHE });
                GenericConfigurations.ListLOV.Add(new MLOVEntry { Code = "20", Text = MApplication.Translate("Measure_SKIwoH", "SK-I w/o Heater"), Additionalinfo = lwcMeasureMatrixInfoAN.pSKIwithoutHE });
                GenericConfigurations.ListLOV.Add(new MLOVEntry { Code = "30", Text = MApplication.Translate("Measure_SKII", "SK-II"), Additionalinfo = lwcMeasureMatrixInfoAN.pSKII });
            }

            // The codes 10, 20 and 30 are the cases matched by the switch in ConfirmDiscardAction.
            DiscardActions = new ComboInfo
            {
                ListLOV =
                {
                    new DefaultMLOVEntry(MApplication.Translate("Measure_SelectAction", "Select an action")),
                    new MLOVEntry { Code = "10", Text = MApplication.Translate("Measure_RestartMeasure", "Restart") },
                    new MLOVEntry { Code = "20", Text = MApplication.Translate("Measure_NoAction", "No action") },
                    new MLOVEntry { Code = "30", Text = MApplication.Translate("Measure_OrderSparePart", "Order spare part") }
                }
            };

            // The background step builds the MeasurementHistory and the post step shows it.
            _historyCmd = new MMenuCommand(MApplication.GuiTranslate("Measure_ShowHistory", "Show history"), null)
            {
                OnEvent =
                {
                    OnEventBackground = OnShowHistoryBack,
                    OnEventPost = OnShowHistoryPost
                }
            };
        }

        public virtual bool DisableManualMeasurement => true;

        public string MeasureAvailable
        {
            get { return _measureAvailable; }
            // The ActivatingManualMeasurement hook runs after every assignment, whatever
            // SetProperty did with the value.
            set 
            { 
                SetProperty(ref _measureAvailable, value);
                ActivatingManualMeasurement();
            }
        }

        /// <summary>
        /// "F" selects the fixed-cable configuration in DoMeasureTgEuro and the Msg2 reason in the
        /// spare-part discard action.
        /// </summary>
        public string MeasureType
        {
            get { return _measureType; }
            set { SetProperty(ref _measureType, value); }
        }

        public ComboInfo NoMeasureReason { get; }

        public ComboInfo FixedCables { get; }

        public ComboInfo GenericConfigurations { get; }

        public ComboInfo DiscardActions { get; }

        public IEnumerable<KeyValuePair<string, string>> MeasureResultRows
        {
            get { return _measureResultRows; }
            private set { SetProperty(ref _measureResultRows, value); }
        }

        public string SpecificConfiguration
        {
            get { return _specificConfiguration; }
            private set { SetProperty(ref _specificConfiguration, value); }
        }

        /// <summary>
        /// DiscardMeasure sets this; the restart discard action clears it.
        /// </summary>
        public bool Discarded
        {
            get { return _discarded; }
            private set { SetProperty(ref _discarded, value); }
        }

        public string RpeError
        {
            get { return _rpeError; }
            set { SetProperty(ref _rpeError, value); }
        }

        /// <summary>
        /// A plain auto-property with no change notification, which is why the disabled-device
        /// paths raise OnPropertyChanged themselves; "ST" turns on device cleanup after saving or
        /// discarding.
        /// </summary>
        public string ApparatusModel { get; set; }

        public string CustomerIo
        {
            get { return _customerIo; }
            set 
            { 
                SetProperty(ref _customerIo, value);
                // "N" records ResStatus1 with the current payload and Msg1 right away, then leaves
                // the screen; the restart action's null does not trigger this.
                if ("N".Equals(_customerIo))
                {
                    RegisterMeasurementToTask(ResStatus1, SarText3, _measurePayload, true, measurementReasonCode: Msg1);
                    XApplication.Instance.BackToPreviousMarker("TaskOverview", true, null, true);
                }
            }
        }

        /// <summary>
        /// Empty hook that subclasses fill in; it runs on every MeasureAvailable assignment.
        /// </summary>
        protected virtual void ActivatingManualMeasurement()
        {
        }

        public void DoMeasureTgEuro()
        {
            // Anything other than exactly "1", null included, shows the warning and clears the
            // apparatus choice.
            if (ParametersStorage.Instance.Get("ENABLE_TGEURO") != "1")
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("DeviceNotEnabled", "The usage of the device is not enabled"));
                ApparatusModel = "";
                OnPropertyChanged("ApparatusModel");
                return;
            }
            string measureConfig;
            // Choice of configuration: for "F" it is the selected cable's matrix value; otherwise
            // SpecificConfiguration, or, when that is null or empty, the selected generic model's
            // value.
            if (MeasureType == "F")
            {
                measureConfig = FixedCables.GetSelectedEntryAdditionalInfo();
            }
            else
            {
                measureConfig = String.IsNullOrEmpty(SpecificConfiguration) 
                                ? GenericConfigurations.GetSelectedEntryAdditionalInfo() 
                                : SpecificConfiguration;
            }

            TgEuroApparatusViewModel vmodel = new TgEuroApparatusViewModel(measureConfig);
            // The dialog's view model raises this with the payload when the user confirms.
            vmodel.MeasureConfirmed += OnMeasureConfirmed;
            IXDialogProxy dialog = MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy(
                "/task/Measurement/MeasureApparatus.html", vmodel);
            XApplication.Instance.NavigateToDialog(new XDialog(dialog, vmodel), vmodel);
        }

        public void DoMeasureSafetyTest()
        {
            // Same enable gate as DoMeasureTgEuro, with its own parameter.
            if (ParametersStorage.Instance.Get("ENABLE_SAFETYTEST") != "1")
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("DeviceNotEnabled", "The usage of the device is not enabled"));
                ApparatusModel = "";
                OnPropertyChanged("ApparatusModel");
                return;
            }

            SafetyTestApparatusViewModel vmodel = new SafetyTestApparatusViewModel();
            vmodel.MeasureConfirmed += OnSafetyTestMeasureConfirmed;
            IXDialogProxy dialog = MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy(
                "/task/Measurement/SafetyTestMeasurement.html", vmodel);
            XApplication.Instance.NavigateToDialog(new XDialog(dialog, vmodel), vmodel);
        }

        private void OnMeasureConfirmed(string measurePayload)
        {
            _measurePayload = measurePayload;
            // Values are paired with keys by position, and Zip stops at the shorter sequence; e.g.
            // "1.2;3.4" with keys A, B, C gives (A,1.2) and (B,3.4).
            MeasureResultRows = measurePayload.Split(';').Zip(TgEuroApparatusViewModel.MeasureResultKeys,
                (v, k) => new KeyValuePair<string, string>(k, v));
        }

        private void OnSafetyTestMeasureConfirmed(string measurePayload)
        {
            // Quotes bare nan values so the JSON parses; e.g. {"r": nan} becomes {"r": "nan"}. The
            // patched text is also what gets saved.
            _measurePayload = measurePayload.Replace(": nan", ": \"nan\"");
            MeasureResultRows = JObject.Parse(_measurePayload).Properties().Select(p => new KeyValuePair<string, string>(p.Name, p.Value.ToString())).ToList();
        }

        /// <summary>
        /// The selected reason code goes into MEASURE_PAYLOAD and its text into REASON_CODE.
        /// Because the status is ResNoMeasure, ChargeMeasurementCost comes out false.
        /// </summary>
        public virtual void SaveNoMeasure()
        {
            string reasonCode = NoMeasureReason.GetSelectedEntryCode();
            RegisterMeasurementToTask(ResNoMeasure, SarText4, reasonCode, true, NoMeasureReason.GetSelectedEntryText(), SavingMeasureSuccess);
            EvviRel.AppBase.Log.Logger.info("SaveNoMeasure");
            XApplication.Instance.BackToPreviousMarker("TaskOverview", true, null, true);
        }

        public void SaveMeasure()
        {
            // Three-step event: the first step logs, the second registers the measurement and
            // clears the device, and the third logs and navigates back.
            MEventHandler eh1 = new MEventHandler
            (
                ev =>
                {
                    EvviRel.AppBase.Log.Logger.info("SaveMeasure Pre");
                    return EventResult.OK();
                },
                (ev, res) =>
                {
                    RegisterMeasurementToTask(ResMeasure, SarText1, _measurePayload, true, messageNotification: SavingMeasureSuccess);
                    if (ApparatusModel == "ST")
                    {
                        // For the safety-test apparatus, the measurement just saved is also
                        // removed from the device.
                        RemoveLastMeasurement();
                    }
                    return EventResult.OK();
                },
                (ev, res) =>
                {
                    EvviRel.AppBase.Log.Logger.info("SaveMeasure Post");
                    XApplication.Instance.BackToPreviousMarker("TaskOverview", true, null, true);
                }
            );
            MApplication.Instance.ExecuteEvent(eh1, null);
        }

        protected virtual void RemoveLastMeasurement()
        {
            // Blocks until the device call finishes.
            SafetyTestApparatusMonitor.RemoveLastMeasurement(SafetyTestApparatusMonitor.Discover()).Wait();
        }

        public void DiscardMeasure()
        {
            // Only flags the discard; the follow-up is chosen later through DiscardActions and
            // ConfirmDiscardAction.
            Discarded = true;
        }

        public void ConfirmDiscardAction()
        {
            MEventHandler eh1 = new MEventHandler
            (
                ev =>
                {
                    EvviRel.AppBase.Log.Logger.info("ConfirmDiscardAction Pre");
                    return EventResult.OK();
                },
                (ev, res) =>
                {
                    switch (DiscardActions.GetSelectedEntryCode())
                    {
                        // Resets the screen for a new measurement and returns early, so nothing is
                        // registered and the device cleanup below does not run.
                        case "10": // Restart
                            MeasureResultRows = null;
                            Discarded = false;
                            DiscardActions.SelectedEntry = null;
                            RpeError = null;
                            CustomerIo = null;
                            return EventResult.OK();

                        case "20": // No action
                            // Records ResStatus3 with Msg3 and marks the task as measured.
                            RegisterMeasurementToTask(ResStatus3, SarText2, _measurePayload, true, measurementReasonCode: Msg3);
                            break;

                        case "30": // Order spare part
                            // Msg2 is attached only for fixed-cable measurements; updateTask is
                            // false, so neither this method nor the async handler updates the
                            // task. Any code other than 10, 20 or 30 registers nothing and goes
                            // straight to the device cleanup.
                            string measurementReasonCode = MeasureType == "F" ? Msg2 : null;
                            RegisterMeasurementToTask(ResStatus2, string.Empty, _measurePayload, false, measurementReasonCode: measurementReasonCode);
                            break;
                    }

                    // Cleanup is skipped when no safety-test port is discovered; otherwise the
                    // last measurement is removed and the port closed.
                    if (ApparatusModel == "ST")
                    {
                        SerialPortDriver serialPort = SafetyTestApparatusMonitor.Discover();
                        if (serialPort != null)
                        {
                            SafetyTestApparatusMonitor.RemoveLastMeasurement(serialPort).Wait();
                            serialPort.Close();
                        }
                    }

                    return EventResult.OK();
                },
                (ev, res) =>
                {
                    EvviRel.AppBase.Log.Logger.info("ConfirmDiscardAction Post");
                    XApplication.Instance.BackToPreviousMarker("TaskOverview", true, null, true);
                }
            );
            MApplication.Instance.ExecuteEvent(eh1, null);
        }

        protected void RegisterMeasurementToTask(string status, string sarText, string measurementPayload, bool updateTask,
            string measurementReasonCode = null, string messageNotification = null, string extraData = null)
        {
            // e.g. status "MEASURE OK", SAR "SAR1", payload "1.2;3.4" and no reason give
            // "STATUS=MEASURE OK;SAR_TEXT=SAR1;MEASURE_PAYLOAD=1.2;3.4;REASON_CODE=". The payload
            // itself can contain semicolons.
            string attachment = string.Format("STATUS={0};SAR_TEXT={1};MEASURE_PAYLOAD={2};REASON_CODE={3}", 
                status, sarText, measurementPayload, string.IsNullOrEmpty(measurementReasonCode) ? "" : measurementReasonCode);

            if (!string.IsNullOrEmpty(extraData))
                attachment += ";EXTRA_DATA=" + extraData;

            // The handler receives the same attachment and updateTask so it can repeat the task
            // update when the service replies.
            LordaTiaApplication.LordaTiaInstance.MonoServiceEvveTra.SaveMeasurementTaskAttachment(
                new SaveMeasurementTaskAttachmentAsyncHandler(attachment, updateTask), _task.Id, attachment, DateTime.Now);

            // Shown as an info message under the "Warning" title.
            if (messageNotification != null)
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Warning", "Warning"), messageNotification, MessageType.Info);

            // The local task is updated at once as well as in the async handler, with the same
            // charging rule.
            if (updateTask)
            {
                _task.MeasurementAlreadyExists = true;
                _task.ChargeMeasurementCost = _ComputeChargingMeasureCost(attachment);
                MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(_task);
            }
        }

        /// <summary>
        /// Charges unless "NO_MEASURE" appears anywhere in the attachment, including inside the
        /// payload or reason text.
        /// </summary>
        private bool _ComputeChargingMeasureCost(string messagePayload)
        {
            return !messagePayload.Contains(ResNoMeasure);
        }
        
        /// <summary>
        /// Background step: builds the history for this task's id, and the post step receives it as
        /// ResultValue.
        /// </summary>
        private EventResult OnShowHistoryBack(MEvent ev, EventResult param)
        {
            return EventResult.OK(new MeasurementHistory(_task.Id));
        }

        private void OnShowHistoryPost(MEvent ev, EventResult eventResult)
        {
            XScreen xScreenHistory = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/Measurement/MeasurementHistory.html", eventResult.ResultValue as MeasurementHistory);
            // Unwinds to the measurement marker first so the history screen opens directly above
            // the measurement screen.
            XApplication.Instance.BackToPreviousMarker(StackMark, true, null, true);
            XApplication.Instance.NavigateTo(xScreenHistory);
        }

        /// <summary>
        /// Adds the history command to the screen's menu.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(_historyCmd);
        }
    }
}
