/*
 * Runs the task details screen for this variant on top of the shared task details view model,
 * adding its own menu entries, URL commands and checks. The constructor builds the relay commands,
 * wires the stages of each menu command's event and subscribes to task storage events; the handler
 * for those events reloads the task by id. Before the base step runs, completing or holding a task
 * first asks about a PSI document when the task has a PSI URL, and completion also checks for a
 * required measurement. Service docs go through pre, background and post stages that fetch a link
 * and then open it or show it as a QR code. The other commands open web view screens or dialogs
 * built around the current task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.WebView;
using EvveTra.ViewModel.Task;
using EvveTra.ViewModel;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase;
using MOT.ViewModel;
using EvviRel.AppBase.Gui;
using me = EvveTra.Communication.MonoServiceEvveTra;
using MOT.Communication;
using MOT.Communication.Datatypes.Task;
using MOT;
using MOT.ViewModel.Task.Materials;
using EvveTra.Communication.Datatypes;
using EvveTra.Communication.Datatypes.Task;
using MOT.Model;
using EvviRel.AppBase.X;
using EvveTra.Communication;
using LordaTia.ViewModel.Task.Materials;
using MOT.Utils;
using EvviRel.AppBase.Utils;
using LordaTia.Model;
using LordaTia.ViewModel.Measurements;
using LordaTia.ViewModel.OfferP2C;
using LordaTia.Storage;
using LordaTia.ViewModel.Report;
using MOT.Communication.Datatypes;
using WcSe = EvveTra.Communication.Datatypes;
using P2COfferEnums = LordaTia.Communication.Datatypes.OfferP2C.EnumsOfferP2C;


namespace LordaTia.ViewModel.Task
{
    public class LordaTiaTaskDetailsViewModel : EvveTraTaskDetailsViewModel
    {
        /// <summary>
        /// Typed view of the base task; it is null when MTask is not an MWCTaskSe, and most members
        /// below read it without a null check.
        /// </summary>
        public MWCTaskSe WCSeTask
        {
            get { return MTask as MWCTaskSe; }
        }

        /// <summary>
        /// The offer is looked up by this task's id. Hold stays possible when the base allows it
        /// and there is either no offer or an offer whose status is none of CLOSED, ERROR, FINISH
        /// and WAITING_FOR_APPROVAL. For example, an offer in WAITING_FOR_APPROVAL hides hold even
        /// when the base would show it.
        /// </summary>
        protected override bool IsOnHoldVisible()
        {
            WcSeOfferP2C offerP2C = LordaTiaApplication.LordaTiaInstance.OfferP2CManager.Read(WCSeTask.Id);
            return base.IsOnHoldVisible() && (offerP2C is null
                || (offerP2C.Status != (byte)P2COfferEnums.OfferP2CStatus.CLOSED
                && offerP2C.Status != (byte)P2COfferEnums.OfferP2CStatus.ERROR
                && offerP2C.Status != (byte)P2COfferEnums.OfferP2CStatus.FINISH
                && offerP2C.Status != (byte)P2COfferEnums.OfferP2CStatus.WAITING_FOR_APPROVAL)
            );
        }

        /// <summary>
        /// Maps the first two characters of ExternalId2 to an organization name. For example,
        /// "4912345" gives "49", which gives "Peltaren DE". A null or empty value, or an unlisted
        /// prefix, gives null.
        /// </summary>
        protected string GetBusinessOrganizationStringFromTask()
        {
            string symNumber = WCSeTask.ExternalId2;
            if (String.IsNullOrEmpty(symNumber))
                return null;

            switch (symNumber.Substring(0, 2))
            {
                case "31": return "Peltaren NL";
                case "33": return "Peltaren FR";
                case "41": return "Peltaren CH";
                case "49": return "Peltaren DE";
                default:
                    return null;
            }
        }

        /// <summary>
        /// A contract counts only for the "Peltaren CH" organization. For any other prefix the
        /// contract number is ignored.
        /// </summary>
        public bool ContractPresent
        {
            get
            {
                return "Peltaren CH".Equals(GetBusinessOrganizationStringFromTask()) 
                    && !String.IsNullOrEmpty(WCSeTask.ContractData.ContractNumber);
            }
        }

        /// <summary>
        /// Reads a user grant; a missing grant counts as false. The constructor reads this once, so
        /// the DHL command exists only if the grant was present then.
        /// </summary>
        public bool isDhlUrlVisible
        {
            get { return WCUserGrants.hasGrant("MonoMOT.WC.DHL_RETURN_URL", false); }
        }
        
        public RelayCommand ChangeModelSerialCommand { get; private set; }

        public RelayCommand OpenHistoryUrlCommand { get; private set; }

        public RelayCommand OpenServiceUrlCommand { get; private set; }

        public RelayCommand OpenPSIUrlCommand { get; private set; }

        public RelayCommand AddNoteForNextVisitCommand { get; private set; }
        public RelayCommand OpenDHLReturnURLCommand { get; private set; }

        public RelayCommand CreateSalesServiceReportCommand { get; private set; }

        public RelayCommand OpenTaskLogisticsCommand { get; private set; }

        /// <summary>
        /// Raised with null event args after an early activation is confirmed and sent.
        /// </summary>
        public event EventHandler EarlyActivated;

        /// <summary>
        /// Yields "" without the grant or when the task is not an MWCTaskSe, so the binding shows
        /// an empty text rather than null.
        /// </summary>
        public string NoteSecondVisitDisplayed
        {
            get
            {
                if (!MOT.Model.MLUserGrants.hasGrant("MonoMOT.NOTE_SECOND_VISIT_ALLOWED", false))
                    return "";
                if (WcTask is MWCTaskSe)
                    return (WcTask as MWCTaskSe).NoteSecondVisit;
                return "";
            }
        }
        
        /// <summary>
        /// Same rule as NoteSecondVisitDisplayed, but gated by the on-hold note grant and reading
        /// the on-hold note.
        /// </summary>
        public string NoteSecondVisitOnHoldDisplayed
        {
            get
            {
                if (!MOT.Model.MLUserGrants.hasGrant("MonoMOT.NOTE_SECOND_VISIT_ONHOLD_ALLOWED", false))
                    return "";
                if (WcTask is MWCTaskSe)
                    return (WcTask as MWCTaskSe).NoteSecondVisitOnHold;
                return "";
            }
        }

        /// <summary>
        /// These menu entries are created with no handler; the constructor fills in their event
        /// stages before AssignMenuCommands adds them to a screen.
        /// </summary>
        protected MMenuCommand MiResetTask = new MMenuCommand(MApplication.GuiTranslate("LordaTiaTaskDetailsViewModel_ResetTask", "Reset task"), null);
        protected MMenuCommand MiEarlyAcknowledgeTask = new MMenuCommand(MApplication.GuiTranslate("LordaTiaTaskDetailsViewModel_EarlyAcknowledge", "Early Acknowledge"), null);
        protected MMenuCommand MiEarlyActivateTask = new MMenuCommand(MApplication.GuiTranslate("LordaTiaTaskDetailsViewModel_EarlyActivate", "Early activate"), null);
        protected MMenuCommand MiP2COfferCreation = new MMenuCommand(MApplication.GuiTranslate("LordaTiaTaskDetailsViewModel_P2COfferCreation", "P2C Offer"), null);
        protected MMenuCommand MiMeasurement = new MMenuCommand(MApplication.GuiTranslate("LordaTiaTaskDetailsViewModel_Measurement", "Measurement"), null);
        /// <summary>
        /// Holds the service docs link between the post stage and the yes/no handlers that open it
        /// later, so it must be set before the dialog is shown.
        /// </summary>
        protected MMenuCommand MiServiceDocs = new MMenuCommand(MApplication.Translate("LordaTiaTaskDetailsViewModel_ServiceDocs", "ServiceDocs"), null);

        private String urlServiceDoc = "";

        public LordaTiaTaskDetailsViewModel() : base()
        {
            // Replaces the base materials list with this variant's list before any screen can read
            // it.
            TaskMaterialsList = new LordaTiaTaskMaterialsList();
            ChangeModelSerialCommand = new RelayCommand(OnChangeModelSerial);

            // The subscription lives on the shared task model, so this view model keeps receiving
            // storage events for as long as that model holds the handler.
            MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification += OnStorageNotification;

            CreateSalesServiceReportCommand = new RelayCommand(OnCreateSalesServiceReport);

            OpenHistoryUrlCommand = new RelayCommand(this.OpenHistoryUrl);

            // To know if the the link to ServiceNet while be available
            OpenServiceUrlCommand = MLUserGrants.hasGrant("MonoMOT.SERVICENET_LINK", false) ? new RelayCommand(this.OpenServiceNetUrl) : null;

            OpenPSIUrlCommand = new RelayCommand(this.OpenPSIUrl);
            // A command left null here leaves nothing to run for that control when the grant is
            // missing at construction time.
            AddNoteForNextVisitCommand = MLUserGrants.hasGrant("MonoMOT.NOTE_SECOND_VISIT_ALLOWED", false) ? new RelayCommand(this.AddNoteForNextVisit) : null;
            OpenDHLReturnURLCommand = isDhlUrlVisible ? new RelayCommand(this.OpenDhlReturnUrl) : null;

            // Only pre stages are set for these entries; the reset, acknowledge and activate pre
            // stages just open a confirmation whose handler does the real work.
            MiResetTask.OnEvent.OnEventPre = OnResetTaskPre;
            MiEarlyActivateTask.OnEvent.OnEventPre = OnEarlyActivateTaskPre;
            MiEarlyAcknowledgeTask.OnEvent.OnEventPre = OnEarlyAcknowledgePre;
            MiP2COfferCreation.OnEvent.OnEventPre = OnP2COfferCreationPre;
            MiMeasurement.OnEvent.OnEventPre = OnMeasurementPre;
            MiServiceDocs.OnEvent.OnEventPre = OnServiceDocsPre;
            // Service docs use all three stages: the pre stage passes straight through, the
            // background stage asks the server for the link, and the post stage gets that reply as
            // its result value.
            MiServiceDocs.OnEvent.OnEventBackground = OnServiceDocsBack;
            MiServiceDocs.OnEvent.OnEventPost = OnServiceDocsPost;

            OpenTaskLogisticsCommand = new RelayCommand(this.OpenTaskLogistics);

            // The report history entry from the base is hidden on this screen.
            OpenReportHistory.IsVisible = false;
        }

        private void OnServiceDocsPost(MEvent ev, EventResult param)
        {
            MWCServiceDocsInfoResponse resp = param.ResultValue as MWCServiceDocsInfoResponse;
            if (resp.Status == MWCServiceDocsInfoResponse.STATUS_OK)
            {
                urlServiceDoc = resp.LinkUrl.StartsWith("http:") || resp.LinkUrl.StartsWith("https:") ? resp.LinkUrl : "https://" + resp.LinkUrl;
                // With the QR grant the user chooses: Yes shows a QR code dialog and No opens the
                // browser. Both handlers read urlServiceDoc.
                if (WCUserGrants.hasGrant("MonoMOT.WC_SERVICEDOCS_QR_ENABLED", false))
                {
                    MEventHandler yesHandler = new MEventHandler(openQRCodeHandler);
                    MEventHandler noHandler = new MEventHandler(openURLHandler);
                    MLApplication.MLInstance.ShowYesNoCancelMessage(MApplication.Translate("RemoveFromWb", "Return Task"),
                        MApplication.Translate("ServiceDoc_QRCode", "Do you prefer to have a QR Code to access ServiceDocs"),
                        yesHandler, noHandler);
                }
                else
                {
                    MApplication.Instance.Platform.OpenUrlInBrowser(urlServiceDoc);
                }
            }
            else
            {
                // Any status other than STATUS_OK shows the server's error text and opens nothing.
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), resp.ErrorMsg, MessageType.Error);
            }
        }

        private EventResult openURLHandler(MEvent ev)
        {
            MApplication.Instance.Platform.OpenUrlInBrowser(urlServiceDoc);

            return EventResult.OK();
        }

        /// <summary>
        /// Builds a QR view model from the stored link and shows it in a web view dialog.
        /// </summary>
        private EventResult openQRCodeHandler(MEvent ev)
        {
            LordaTiarviceDocsQRWM wm = new LordaTiarviceDocsQRWM(urlServiceDoc);
            XDialog dialog = new XDialog(MLApplication.MLInstance.XViewFatory
                .CreateWebViewDialogProxy("/task/ServiceDocsQR.html",
                wm), wm);

            XApplication.Instance.NavigateToDialog(dialog, wm);

            return EventResult.OK();
        }

        /// <summary>
        /// Runs in the background stage. It sends the task id, the country preference and the app
        /// language, and returns the reply wrapped in OK so the post stage can read it from
        /// ResultValue.
        /// </summary>
        private EventResult OnServiceDocsBack(MEvent ev, EventResult preResult)
        {
            return EventResult.OK(me.EvveTraInstance.ServiceDocsUrlInquire(MTask.Id,
                MLApplication.MLInstance.Preferences.Country, MApplication.Instance.GetLanguage()));
        }

        private EventResult OnServiceDocsPre(MEvent ev)
        {
            return EventResult.OK();
        }

        /// <summary>
        /// Does nothing when the task has no ServiceNet URL; the command exists only with the
        /// ServiceNet grant.
        /// </summary>
        private void OpenServiceNetUrl(object userData)
        {
            if (!String.IsNullOrEmpty(WCSeTask.ServiceNetUrl))
                MApplication.Instance.Platform.OpenUrlInBrowser(WCSeTask.ServiceNetUrl);
        }

        protected override void NotifyPropertiesChanged()
        {
            base.NotifyPropertiesChanged();
            // Also announces the typed task property so bindings on WCSeTask refresh together with
            // the base properties.
            OnPropertyChanged("WCSeTask");
        }

        protected override void SetMenusVisibilities()
        {
            base.SetMenusVisibilities();
            // The &= keeps the base's decision and can only turn the in-work report off, here for
            // prepaid orders.
            MiInWorkReport.IsEnabled &= !isPrepaidOrder();
            MiResetTask.IsEnabled = true;

            // Reset is shown only for tasks that are OnHold or Canceled.
            MiResetTask.Visible = MTask != null && (MTask.Status ==  TaskStatus.OnHold.ToInt() || MTask.Status == TaskStatus.Canceled.ToInt());

            // This is the app's active task, which may differ from the task shown on this screen.
            MTask currentTask = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;

            if (MLUserGrants.hasGrant("MonoMOT.EARLY_ACTIVATE_ALLOWED", false))
            {
                int? calendarId = MLApplication.MLInstance.ResourceModel.CurrentResourceCalendarId;
                // -1 stands for a task without a schedule or calendar. It can only equal
                // calendarId when that is also -1, and a missing resource calendar (null) equals no
                // task calendar.
                int calendarIdTask = WCSeTask.ScheduleInfo?.ResourceCalendar?.Id ?? -1;
                
                // Early activate and early acknowledge are mutually exclusive, because one needs
                // the calendars to differ and the other needs them equal. Both need an Assigned
                // task that is not the active one. For example, if the resource calendar is 7 and
                // the task calendar is 7, acknowledge shows; if the task calendar is 9, activate
                // shows.
                MiEarlyActivateTask.Visible = (currentTask == null || currentTask.Id != WcTask.Id) &&
                    !(calendarIdTask == calendarId) &&
                    WcTask.Status == TaskStatus.Assigned.ToInt();
                // Even when shown, either entry is enabled only if there is no active task or the
                // active task is still Accepted.
                MiEarlyActivateTask.IsEnabled = MiEarlyActivateTask.Visible &&
                    (currentTask == null || currentTask.Status == TaskStatus.Accepted.ToInt());

                MiEarlyAcknowledgeTask.Visible = (currentTask == null || currentTask.Id != WcTask.Id) &&
                    (calendarIdTask == calendarId) &&
                    WcTask.Status == TaskStatus.Assigned.ToInt();
                MiEarlyAcknowledgeTask.IsEnabled = MiEarlyAcknowledgeTask.Visible 
                    && (currentTask == null || currentTask.Status == TaskStatus.Accepted.ToInt());

            }
            else
            {
                // Only visibility is reset here; IsEnabled keeps its earlier value.
                MiEarlyAcknowledgeTask.Visible = false;
                MiEarlyActivateTask.Visible = false;
            }

            MiP2COfferCreation.Visible = MLUserGrants.hasGrant("MonoMOT.P2C_OFFER_CREATION_ALLOWED",false);
            // Enabled only while the app's active task is InWork; this task's own status is not
            // checked.
            MiP2COfferCreation.IsEnabled = currentTask != null && currentTask.Status == TaskStatus.InWork.ToInt();

            // Measurement needs the grant, a task flagged as needing a measurement, and this task
            // in InWork.
            MiMeasurement.Visible = MLUserGrants.hasGrant("MonoMOT.MEASUREMENT_ALLOWED", false) && WCSeTask.MeasurementNeeded && WCSeTask.Status == (int)TaskStatus.InWork;
        }

        private bool isPrepaidOrder()
        {
            return WCSeTask.Prepaid;
        }

        protected override bool IsCompleteActualLocationVisible()
        {
            return false;
        }

        /// <summary>
        /// Start work is not offered for CANCELED tasks, on top of the base condition.
        /// </summary>
        protected override bool IsStartWorkVisible()
        {
            return base.IsStartWorkVisible() && MTask.Status != TaskStatus.Canceled.ToInt();
        }

        protected override bool IsAddReportAllowed(MTask t)
        {
            return false;
        }

        public override bool IsSelfDispatchForSharedTaskAllowed()
        {
            return false;
        }

        /// <summary>
        /// With a PSI URL, the original completion is always canceled and the dialog takes over:
        /// Yes runs the measurement check and completion, No cancels. Without a PSI URL the check
        /// and completion run at once.
        /// </summary>
        protected override EventResult OnTaskCompletePre(MEvent ev)
        {
            if (!WCSeTask.PsiUrl.IsNullOrEmpty())
            {
                MEventHandler yesHandler = new MEventHandler() { OnEventPre = OnPSINotNecessaryOrDone };
                MEventHandler noHandler = new MEventHandler() { OnEventPre = OnPSINecessaryNotDone };
                MLApplication.MLInstance.ShowYesNoCancelMessage(MApplication.Translate("Confirmation", "Confirmation"),
                    MApplication.Translate("PSINeeded", "The order need a PSI document. Have you filled?"),
                    MApplication.Translate("Yes", "Yes"),
                    MApplication.Translate("No", "No"),
                    null,
                    yesHandler, noHandler);
                return EventResult.Canceled();
            }

            return OnPSINotNecessaryOrDone(ev);
        }

        /// <summary>
        /// Same PSI question as completion, but Yes calls the base hold step from the dialog
        /// handler instead.
        /// </summary>
        protected override EventResult OnTaskHoldPre(MEvent ev)
        {
            if (!WCSeTask.PsiUrl.IsNullOrEmpty())
            {
                MEventHandler yesHandler = new MEventHandler() { OnEventPre = this.OnPSINotNecessaryForOnHoldPre };
                MEventHandler noHandler = new MEventHandler() { OnEventPre = OnPSINecessaryNotDone };
                MLApplication.MLInstance.ShowYesNoCancelMessage(MApplication.Translate("Confirmation", "Confirmation"),
                    MApplication.Translate("PSINeeded", "The order need a PSI document. Have you filled?"),
                    MApplication.Translate("Yes", "Yes"),
                    MApplication.Translate("No", "No"),
                    null,
                    yesHandler, noHandler);
                return EventResult.Canceled();
            }

            return base.OnTaskHoldPre(ev);
        }

        /// <summary>
        /// PSI question in front of hold with an appointment slot; Yes calls the matching base
        /// step.
        /// </summary>
        protected override EventResult OnTaskHoldAndSetAppointmentSlotPre(MEvent ev)
        {
            if (!WCSeTask.PsiUrl.IsNullOrEmpty())
            {
                MEventHandler yesHandler = new MEventHandler() { OnEventPre = this.OnPSINotNecessaryForOnHoldSetAppointmentSlotPre };
                MEventHandler noHandler = new MEventHandler() { OnEventPre = OnPSINecessaryNotDone };
                MLApplication.MLInstance.ShowYesNoCancelMessage(MApplication.Translate("Confirmation", "Confirmation"),
                    MApplication.Translate("PSINeeded", "The order need a PSI document. Have you filled?"),
                    MApplication.Translate("Yes", "Yes"),
                    MApplication.Translate("No", "No"),
                    null,
                    yesHandler, noHandler);
                return EventResult.Canceled();
            }

            return base.OnTaskHoldAndSetAppointmentSlotPre(ev);
        }

        /// <summary>
        /// PSI question in front of hold with an appointment; Yes calls the matching base step.
        /// </summary>
        protected override EventResult OnTaskHoldAndSetAppointmentPre(MEvent ev)
        {
            if (!WCSeTask.PsiUrl.IsNullOrEmpty())
            {
                MEventHandler yesHandler = new MEventHandler() { OnEventPre = this.OnPSINotNecessaryForOnHoldSetAppointmentPre };
                MEventHandler noHandler = new MEventHandler() { OnEventPre = OnPSINecessaryNotDone };
                MLApplication.MLInstance.ShowYesNoCancelMessage(MApplication.Translate("Confirmation", "Confirmation"),
                    MApplication.Translate("PSINeeded", "The order need a PSI document. Have you filled?"),
                    MApplication.Translate("Yes", "Yes"),
                    MApplication.Translate("No", "No"),
                    null,
                    yesHandler, noHandler);
                return EventResult.Canceled();
            }

            return base.OnTaskHoldAndSetAppointmentPre(ev);
        }

        private EventResult OnPSINecessaryNotDone(MEvent ev)
        {
            return EventResult.Canceled();
        }

        /// <summary>
        /// Calls the base hold step directly and drops its result; the Canceled return stops the
        /// dialog's own event from going further.
        /// </summary>
        private EventResult OnPSINotNecessaryForOnHoldPre(MEvent ev)
        {
            base.OnTaskHoldPre(ev);
            return EventResult.Canceled();
        }

        private EventResult OnPSINotNecessaryForOnHoldSetAppointmentSlotPre(MEvent ev)
        {
            base.OnTaskHoldAndSetAppointmentSlotPre(ev);
            return EventResult.Canceled();
        }

        private EventResult OnPSINotNecessaryForOnHoldSetAppointmentPre(MEvent ev)
        {
            base.OnTaskHoldAndSetAppointmentPre(ev);
            return EventResult.Canceled();
        }

        /// <summary>
        /// When measurements are allowed and needed but none exists yet, a warning is shown and
        /// completion is canceled. Otherwise the base background completion step is called directly
        /// with an OK pre-result, and its result is returned.
        /// </summary>
        private EventResult OnPSINotNecessaryOrDone(MEvent ev)
        {
            if (MLUserGrants.hasGrant("MonoMOT.MEASUREMENT_ALLOWED", false) && WCSeTask.MeasurementNeeded && !WCSeTask.MeasurementAlreadyExists)
            {
                String title = MApplication.Translate("Error", "Error");
                String excMsg = MApplication.Translate("LordaTiaTaskDetailsViewModel_MeasurementMandatory", "The order requires a measurement for the appliance before completing it.");

                MLApplication.MLInstance.ShowMessage(title, excMsg, MessageType.Warn);

                return EventResult.Canceled();
            }
            return base.OnTaskCompleteBack(ev, EventResult.OK());
        }

        /// <summary>
        /// Any storage event reloads this task from the model by id, so the view follows
        /// synchronization changes. A null task or an id of -1 or less is skipped. The events come
        /// from other threads; the task is set on the UI thread, so that it does not change while
        /// the menus are set from it there.
        /// </summary>
        private void OnStorageNotification(Object sender, TaskStorageEvent e)
        {
            MLApplication.MLInstance.ExecuteInUI(() =>
            {
                // Runs on the UI thread, after the event thread has moved on, so the task is
                // checked again here.
                if (WCSeTask == null || WCSeTask.Id <= -1)
                    return;
                // Replaces the task with the model's current copy of the same id, which may differ
                // after synchronization.
                SetTask(MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(WCSeTask.Id));
                OnPropertyChanged("MWCSeTask");
            });
        }

        /// <summary>
        /// Moves back to the "TaskOverview" marker first and then sets the logistics screen, so it
        /// sits directly above the overview.
        /// </summary>
        protected void OpenTaskLogistics(Object userdata)
        {
            LordaTiaOrderLogisticsViewModel svm = new LordaTiaOrderLogisticsViewModel(WCSeTask);
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("task/TaskLogistics.html", svm);
            XApplication.Instance.BackToPreviousMarker("TaskOverview", true);
            XApplication.Instance.NavigateTo(screen, NavigationType.Set);
        }

        protected override void OnOpenTaskMaterials(Object userdata)
        {
            // Without minimal info the base materials screen is used unchanged.
            if (!WCSeTask.MinimalInfo)
            {
                base.OnOpenTaskMaterials(userdata);
                return;
            }

            // Parses a comma-separated id list with each entry trimmed. For example, "12, 7,3"
            // gives 12, 7 and 3, and null or empty gives no ids. An empty or non-numeric entry, as
            // in "1,2,", makes int.Parse throw a FormatException.
            LordaTiaMinimalMaterialInfo tmivm = new LordaTiaMinimalMaterialInfo(
                String.IsNullOrEmpty(WCSeTask.RequiredMatInMinimalInfo) ? Enumerable.Empty<int>() : WCSeTask.RequiredMatInMinimalInfo.Split(',').Select(m => int.Parse(m.Trim()))
             );
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("task/MinimalMaterialList.html", tmivm);
            XApplication.Instance.BackToPreviousMarker("TaskOverview", true);
            XApplication.Instance.NavigateTo(screen, NavigationType.Set);
        }

        /// <summary>
        /// With minimal info the indicator counts comma-separated pieces without parsing them. For
        /// example, "12, 7,3" gives "(3)", empty gives "(0)", and "1,2," gives "(3)", since the
        /// empty last piece is counted.
        /// </summary>
        public override string TaskMaterialsIndicator
        {
            get
            {
                return WCSeTask.MinimalInfo
                    ? $"({(String.IsNullOrEmpty(WCSeTask.RequiredMatInMinimalInfo) ? "0" : WCSeTask.RequiredMatInMinimalInfo.Split(',').Length.ToString())})"
                    : base.TaskMaterialsIndicator;
            }
        }

        private EventResult OnMeasurementPre(MEvent ev)
        {
            // Both factories are cast to this variant's types; the cast gives null if the
            // application uses other factory types.
            MeasurementViewModel vm = (LordaTiaApplication.LordaTiaInstance.EvveTraViewModelFactory as LordaTiaViewModelFactory).CreateMeasurementViewModel(WCSeTask);
            XScreen screen = (LordaTiaApplication.LordaTiaInstance.EvveTraViewFactory as LordaTiaViewFactory).CreateMeasurementView(vm, MeasurementViewModel.StackMark);
            XApplication.Instance.BackToPreviousMarker("TaskOverview", true);
            // Pushed onto the task overview, to which every end of the measurement goes back.
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
            // Canceled here ends the menu event after navigation, because the measurement screen
            // does the work.
            return EventResult.Canceled();
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            // The base entries are added first, so this variant's entries follow them in this
            // order.
            base.AssignMenuCommands(xcs);

            xcs.AddMenuElement(MiResetTask);
            xcs.AddMenuElement(MiEarlyActivateTask);
            xcs.AddMenuElement(MiEarlyAcknowledgeTask);
            xcs.AddMenuElement(MiP2COfferCreation);
            xcs.AddMenuElement(MiMeasurement);
            xcs.AddMenuElement(MiServiceDocs);
        }

        /// <summary>
        /// Opens the next-visit note dialog for this task; the command exists only with the note
        /// grant.
        /// </summary>
        public void AddNoteForNextVisit(Object userdata)
        {
            LordaTiaAddNoteNextVisitViewModel nwm = new LordaTiaAddNoteNextVisitViewModel(WCSeTask);
            WebViewHandler whandler = new WebViewHandler(nwm);
            XDialog dialog = new XDialog(MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy("/task/NoteSecondVisit.html", nwm, whandler), nwm);
            XApplication.Instance.NavigateToDialog(dialog, nwm);
        }

        /// <summary>
        /// Opens the PSI link in the browser, or shows an error-type message when the task has
        /// none.
        /// </summary>
        public void OpenPSIUrl(object param)
        {
            if (!String.IsNullOrEmpty(WCSeTask.PsiUrl))
            {
                MApplication.Instance.Platform.OpenUrlInBrowser(WCSeTask.PsiUrl);
                return;
            }
            else
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("LordaTiaTaskDetailsViewModel_NoPSI", "There is not PSI to be displayed."), MessageType.Error);
            }
        }

        /// <summary>
        /// Opens the history link in the browser, or shows an error-type message when the task has
        /// none.
        /// </summary>
        public void OpenHistoryUrl(object param)
        {
            if (!String.IsNullOrEmpty(WCSeTask.HistoryUrl))
            {
                MApplication.Instance.Platform.OpenUrlInBrowser(WCSeTask.HistoryUrl);
                return;
            }
            else
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("LordaTiaTaskDetailsViewModel_NoHistory", "There is not history to be displayed."), MessageType.Error);
            }
        }

        /// <summary>
        /// Opens the DHL return link in the browser, or shows an error-type message when the task
        /// has none.
        /// </summary>
        public void OpenDhlReturnUrl(object param)
        {
            if (!String.IsNullOrEmpty(WCSeTask.DhlReturnUrl))
            {
                MApplication.Instance.Platform.OpenUrlInBrowser(WCSeTask.DhlReturnUrl);
                return;
            }
            else
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("LordaTiaTaskDetailsViewModel_NoDHLUrl", "There is not DHL Url to be displayed."), MessageType.Error);
            }
        }

        private EventResult OnResetTaskPre(MEvent ev)
        {
            // The confirmed handler goes in the second slot, whose signature takes the pre-result,
            // as OnResetTaskConfirmed does.
            MEventHandler handler = new MEventHandler(null, OnResetTaskConfirmed, null);
            MApplication.Instance.ShowConfirmMessage(MApplication.Translate("Confirmation", "Confirmation"), 
                MApplication.Translate("LordaTiaTaskDetailsViewModel_ResetTaskConfirm", "Are you sure to reset the task?"), 
                handler);


            return EventResult.Canceled();
        }
        /// <summary>
        /// Sends a reset request stamped with local time and then forces a synchronization, so the
        /// model picks up the server's new state for this task.
        /// </summary>
        private EventResult OnResetTaskConfirmed(MEvent ev, EventResult preResult)
        {
            MWCResetTaskRequest request = new MWCResetTaskRequest();
            request.TaskId = MTask.Id;
            request.WhenOccur = DateTime.Now;
            me.EvveTraInstance.ResetTask(request);
            
            MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();

            return null;
        }


        private EventResult OnEarlyAcknowledgePre(MEvent ev)
        {
            // The acknowledge handler goes in the first slot and takes only the event.
            MEventHandler handler = new MEventHandler(OnEarlyAcknowledgeConfirmed, null, null);
            MApplication.Instance.ShowConfirmMessage(MApplication.Translate("Confirmation", "Confirmation"),
                MApplication.Translate("LordaTiaTaskDetailsViewModel_EarlyAckownledge", "Are you sure to activate the task?"),
                handler);


            return EventResult.Canceled();
        }
        /// <summary>
        /// Acknowledges with the current local time and starts an asynchronous sync of all data so
        /// the new status comes back into the model.
        /// </summary>
        private EventResult OnEarlyAcknowledgeConfirmed(MEvent ev)
        {
            me.EvveTraInstance.AcknowledgeTask(MTask.Id, DateTime.Now);

            MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsyncAll();

            return null;
        }


        private EventResult OnEarlyActivateTaskPre(MEvent ev)
        {
            // A null calendar or activity does not equal true, so activation is then allowed; only
            // a flagged absence blocks it.
            if (MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar?.CalendarActivity?.Absence == true)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("Impossible_EarlyActivation", "EarlyActivation is not possible while you are in an absence-calendar"), MessageType.Error);
                return EventResult.Canceled();
            }
            
            // The background stage sends the activation and starts syncing, and the post stage
            // then raises EarlyActivated and navigates.
            MEventHandler handler = new MEventHandler(this.OnEarlyActivationConfirmedBack, this.OnEarlyActivationConfirmedPost);
            MApplication.Instance.ShowConfirmMessage(MApplication.Translate("Confirmation", "Confirmation"),
                MApplication.Translate("LordaTiaTaskDetailsViewModel_EarlyActivation", "Are you sure to activate the task?"),
                handler);

            return EventResult.Canceled();
        }

        private EventResult OnEarlyActivationConfirmedBack(MEvent ev, EventResult eventResult)
        {
            
            me.EvveTraInstance.EarlyActivateTask(MTask.Id);

            MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsyncAll();

            return EventResult.OK();
        }

        private void OnEarlyActivationConfirmedPost(MEvent ev, EventResult param)
        {
            if (this.EarlyActivated != null)
                EarlyActivated(this, null);
            // Goes back to the task list marker, since this task is now the active one.
            XApplication.Instance.BackToPreviousMarker("MLTaskList", true);
        }


        /// <summary>
        /// The appliance model number must be set before an offer can be created. Both branches
        /// return null rather than an EventResult.
        /// </summary>
        private EventResult OnP2COfferCreationPre(MEvent ev)
        {
            if (String.IsNullOrEmpty(WCSeTask.ApplianceModelNumber))
            {
                String title = MApplication.Translate("Error", "Error");
                String excMsg = MApplication.Translate("P2C_CHECKREPORT_ApplianceMissing", "The ApplianceModel is missing. Please enter it before you create a offer");

                MApplication.Instance.ShowMessage(title, excMsg, MessageType.Error);
            
                return null;
            }

            EvveTraP2COfferViewModel p2cvm = new EvveTraP2COfferViewModel(WcTask as MWCTaskSe);
            WebViewHandler whandler = new WebViewHandler(p2cvm);
            XScreen offerP2CView = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/offer/OfferP2C.html", p2cvm, whandler, "EvveTraP2COffer");
            XApplication.Instance.NavigateTo(offerP2CView, NavigationType.Back);
            return null;
        }

        private void OnChangeModelSerial(Object userData)
        {
            // The two null arguments are passed as they are to the change-model dialog view model.
            LordaTiaChangeModelAndSerialViewModel svm = new LordaTiaChangeModelAndSerialViewModel(WCSeTask, null, null);
            WebViewHandler whandler = new WebViewHandler(svm);
            XDialog dialog = new XDialog(MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy("/task/ChangeApplianceModelAndSerial.html", svm, whandler), svm);
            XApplication.Instance.NavigateToDialog(dialog, svm);
        }

        /// <summary>
        /// Returns to the "TaskDetails" marker and then sets the sales service report screen; the
        /// true flag is passed to the report view model as is.
        /// </summary>
        private void OnCreateSalesServiceReport(Object userdata)
        {
            LordaTiaSSRViewModel seSSRVM = new LordaTiaSSRViewModel(WCSeTask, true);
            XScreen seSSRView = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/report/SsrReport.html", seSSRVM, null, "LordaTiaSSRViewModel");

            XApplication.Instance.BackToPreviousMarker("TaskDetails", true);
            XApplication.Instance.NavigateTo(seSSRView, NavigationType.Set);
        }
    }
}
