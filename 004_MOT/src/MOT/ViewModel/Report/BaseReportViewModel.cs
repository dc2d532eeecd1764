/*
 * Drives the lifecycle of one report held in a ReportContext: filling it, confirming it (fully,
 * partially or as pending), collecting customer and second signatures, showing summary pages, and
 * storing it. Subclasses supply the entry handling through the abstract fill, initialize, save and
 * check methods. The plugin built from the context decides menu visibility, editability and sign
 * advice, and it uploads attachments. The reportFlow object can take over any confirm step with a
 * signature screen. The constructor wires the menu commands and subscribes to app-suspend and
 * report-storage events, and Dispose unsubscribes them. Saving on suspend is gated by the
 * initialized flag, which Initialize sets on the first forward activation.
 */
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Report;
using MOT.Helpers;
using Newtonsoft.Json;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.Managers;
using MOT.ViewModel.ResourceCalendar;
using MOT.Communication.Datatypes.Lov;
using MOT.ViewModel.Report.FormReport;
using MOT.ViewModel.TaskList;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.Report
{
    public abstract class BaseReportViewModel : XViewModel
    {
        /// <summary>
        /// Status codes compared with Report.Status and Report.ServerStatus. OnEditPre,
        /// SaveAndStoreReport, IsPending and the signature handler branch on them.
        /// </summary>
        private const int ReportStatusOpen = 0;
        private const int ReportStatusConfirmed = 1;
        private const int ReportStatusPending = 8;
        private const int ReportStatusReturned = 20;
        /// <summary>
        /// Passed as the icon argument when PendingMi is constructed.
        /// </summary>
        private const int PendingIconId = 35;
        /// <summary>
        /// AttachmentType stamped on every attachment created by OnAddSketch.
        /// </summary>
        private const int SketchAttachmentType = 11111;
        /// <summary>
        /// Marker passed to CreateReportSignatureViewModel for the customer signature built in
        /// CreateSignatureView. SeSignatureMarker plays the same role in OpenSeSignatureView.
        /// </summary>
        private const int MainSignatureMarker = 20;
        private const int SeSignatureMarker = 10;
        /// <summary>
        /// Task list type used to build the list screen shown after UpdateReport has sent the
        /// report.
        /// </summary>
        private const int TaskListTypeAfterUpdate = 6;

        /// <summary>
        /// Backing field only. Writes go through the virtual SetCurrentViewMode so that subclasses
        /// can react to a mode change.
        /// </summary>
        private ReportViewMode _CurrentViewMode;
        /// <summary>
        /// Created by the factory in the constructor. Its manage methods return true when they take
        /// over a confirm step with a signature screen, and ConfirmAndBack stores it.
        /// </summary>
        private ReportFlow reportFlow;

        /// <summary>
        /// Built from Context in the constructor. IsEditableReport, UpdateMenuVisibility,
        /// GetBaseSignAdvice and SendAttachmentToServer call it without a null check, so they need
        /// a plugin to exist.
        /// </summary>
        protected ReportBasePlugin Plugin { get; set; }

        public ReportViewMode CurrentViewMode
        {
            get { return _CurrentViewMode; }
            protected set { SetCurrentViewMode(value); }
        }

        protected virtual void SetCurrentViewMode(ReportViewMode value)
        {
            _CurrentViewMode = value;
        }

        /// <summary>
        /// Copied from Context.Report.Pending in Initialize, but only when the report has entries.
        /// </summary>
        public bool Pending { get; set; }

        [JsonIgnore]
        public ReportContext Context { get; set; }

        [JsonIgnore]
        public MReport Report => Context?.Report;

        /// <summary>
        /// True only when all three hold: the user has the pending-report grant, a report exists,
        /// and its server status equals ReportStatusPending.
        /// </summary>
        public bool IsPending() { 
        
            return MLApplication.MLInstance.UserGrants.CanPENDING_REPORT() && Report != null && Report.ServerStatus == ReportStatusPending;
        }
        
        /// <summary>
        /// Null whenever Context or its report is null.
        /// </summary>
        public List<MAttachment> Attachments => Report?.Attachments;

        [JsonIgnore]
        public MReportTemplate ReportTemplate
        {
            get
            {
                if (Context != null)
                    return Context.ReportTemplate;
                return null;
            }
        }

        public string ReportTitle => ReportTemplate?.ReportTitle;

        /// <summary>
        /// Stack marker of this report's own screen. OpenInternalSummaryView and OpenSummaryView
        /// pop back to it before pushing a summary page.
        /// </summary>
        public abstract string GetStackmark();

        /// <summary>
        /// Page of the external summary. Null or empty turns the summary off through
        /// IsSummaryVisible. Deactivated also skips saving when this page is the screen that
        /// deactivates.
        /// </summary>
        [JsonIgnore]
        public string SummaryView { get; set; }

        /// <summary>
        /// Page of the internal summary. When it is empty, the internal summary is never shown and
        /// OnConfirmPre goes straight to signature handling.
        /// </summary>
        [JsonIgnore]
        public string InternalSummaryView { get; set; }

        public bool HistoryReport { get; set; }
 	    /// <summary>
 	    /// When nobody subscribes, NotifyReportDone navigates back one screen instead of raising
 	    /// this event.
 	    /// </summary>
 	    public event EventHandler<EventArgs> OnReportDone;

        /// <summary>
        /// Set by CreateSignatureView. While it is non-null, both SaveAndStoreReport and
        /// ConfirmAndBack call its Store.
        /// </summary>
        [JsonIgnore]
        public ReportSignatureViewModel SignatureVm { get; set; }
	
        [JsonIgnore]
        public bool SeSignatureRequired { get; protected set; }

        [JsonIgnore]
        public bool SeSignatureMandatory { get; protected set; }

        [JsonIgnore] public bool EnableSendEmail { get; set; } = false;

        /// <summary>
        /// The constructor wires these menu commands to their handlers and AssignMenuCommands adds
        /// them to the screen. sketchMI receives no handler in this class.
        /// </summary>
        public MMenuCommand confirmMI = new MMenuCommand(MApplication.GuiTranslate("Confirm", "Confirm"), null);
        public MMenuCommand PartialConfirmMI = new MMenuCommand(MApplication.GuiTranslate("Partial", "Partial"), null);
        public MMenuCommand cancelMI = new MMenuCommand(MApplication.GuiTranslate("Abort", "Abort"), null);
        public MMenuCommand summaryConfirmMI = new MMenuCommand(MApplication.GuiTranslate("Sign", "Sign"), null);
        public MMenuCommand summaryEditMI = new MMenuCommand(MApplication.GuiTranslate("EditReport", "Edit"), null);
        public MMenuCommand internalSummaryMI = new MMenuCommand(MApplication.GuiTranslate("InternalSummary", "Internal Summary"), null);
        public MMenuCommand sketchMI = new MMenuCommand(MApplication.GuiTranslate("Sketch","Sketch"), null);
        public MMenuCommand PendingMi = new MMenuCommand(MApplication.GuiTranslate("Pending", "Pending"), PendingIconId, null);
        public MMenuCommand selectLanguage = new MMenuCommand(MApplication.GuiTranslate("selectLanguage", "Select Language"), null);

        /// <summary>
        /// Context must be assigned before CreateReportPlugin because the plugin is built from it.
        /// With a null context, only the confirm and cancel commands are wired and no events are
        /// subscribed. OnConfirmPre then returns straight away.
        /// </summary>
        protected BaseReportViewModel(ReportContext context)
            : base()
        {
            EnableSendEmail = false;
            reportFlow = MLApplication.MLInstance.MLViewModelFactory.CreateReportFlow();
            Context = context;
            Plugin = CreateReportPlugin();
            CurrentViewMode = ReportViewMode.Report;

            // Wired before the null-context return so that the confirm command has a handler in
            // every case.
            confirmMI.Set(null, OnConfirmPre, null, null);
            cancelMI.OnEvent.OnEventPre = OnCancelMiPre;

            if (context == null)
                return;

            // From here on, context.ReportTemplate must be non-null. It is read without a check.
            SeSignatureRequired = context.ReportTemplate.SignatureSE;
            SeSignatureMandatory = context.ReportTemplate.SignatureSEMandatory;

            //[MOT10-8327]
            summaryConfirmMI.OnEvent.OnEventPre = OnSummaryConfirm;
            
            //Summry sign button will have a check , if it dont have signature and signature is not mandatory
            if (!SignatureAvailable && !SignatureMandatory)
            {
                summaryConfirmMI.Text = MApplication.Translate("Confirm", "Confirm");
            }

            summaryEditMI.OnEvent.OnEventPre = OnEditPre;
            // Opens the internal summary as not yet confirmed, so OpenInternalSummaryView does no
            // stack popping.
            internalSummaryMI.OnEvent.OnEventPre = delegate { OpenInternalSummaryView(false); return EventResult.Canceled(); };

            PendingMi.OnEvent.OnEventPre = OnPendingMiPre;
            PartialConfirmMI.OnEvent.OnEventPre = OnPartialMiPre;
            
            // The language command only gets a handler when the template is multilingual.
            if (Context.ReportTemplate.Multilingual)
                selectLanguage.OnEvent.OnEventPre = OnChangeLanguage;

            // Dispose removes both subscriptions. WillActivate and Deactivated also re-add and
            // remove the suspend handler.
            MApplication.Instance.Platform.OnSuspendAppEvents += OnSuspendAppEvents;
            MLApplication.MLInstance.ReportManager.StorageEventNotification += OnStorageEvent;
        }

        private ReportBasePlugin CreateReportPlugin()
        {
            return MLApplication.MLInstance.MLViewModelFactory.CreateReportPlugIn(Context);
        }
        
        
        /// <summary>
        /// Confirms directly unless reportFlow reports that it took over the summary signature
        /// step.
        /// </summary>
        protected virtual EventResult OnSummaryConfirm(MEvent ev)
        {
            if (!reportFlow.manageSummarySignature(this))
            {
                ConfirmAndBack();
            }
            return EventResult.Canceled();
        }

        /// <summary>
        /// Leaves the summary view and reopens the report for editing, after clearing the global
        /// NLS language set by setLanguage. For a report whose server status is not pending, a
        /// report that is confirmed (1) and already saved on the server becomes Returned (20). Any
        /// other report becomes Open (0), and the pending flag is cleared. A report pending on the
        /// server keeps both its status and its pending flag.
        /// </summary>
        protected virtual EventResult OnEditPre(MEvent ev)
        {
            if(MLOVEntry.NLSLanguage != null)
            {
                MLOVEntry.NLSLanguage = null;
            }

            if (Context.Report.ServerStatus != ReportStatusPending)
            {
                // Reset the status of the report to OPEN or RETURNED
                if (Context.Report.Status == ReportStatusConfirmed && Context.Report.SavedOnServer)
                {
                    Context.Report.Status = ReportStatusReturned;
                }
                else
                {
                    Context.Report.Status = ReportStatusOpen;
                }

                Context.Report.Pending = false;
            }

            //We should be here in Summary view and pressing EDIT Icon, so we need to return to the Report view
            UpdateMenuVisibility(false, true);

            CurrentViewMode = ReportViewMode.Report;

            // A fresh report view is created and pushed with Back navigation. The summary page is
            // not reused.
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateReportView(this, Context);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);

            return EventResult.Canceled();
        }

        /// <summary>
        /// Reacts only to Changed events for this report's entity and task allocation, and only
        /// when the synchronized list holds this report's template. In that case, on the UI thread,
        /// it drops Context, returns to the TaskOverview screen if one is on the stack, and tells
        /// the user. Handlers that check Context do nothing once it is null.
        /// </summary>
        void OnStorageEvent(object sender, ReportStorageEvent e)
        {
            if (Context?.Report == null || Context?.ReportTemplate == null)
                return;

            if (e.EventType == ReportStorageEventType.Changed && e.EntityId == Context.Report.EntityID && e.TaskAllocId == Context.TaskAllocId)
            {
                if (e.Synchronized.FirstOrDefault(x => x.EntityTemplReportTemplId == Context.ReportTemplate.EntityTemplReportTemplId) == null)
                    return;

                if (Context.Report != null)
                    Logger.info("Report configuration changed : " + Context.Report.Name);

                MApplication.Instance.PostponeExecuteInUI(() =>
                {
                    Context = null;
                    if (MLApplication.MLInstance.Platform.HasScreenByStackMarker("TaskOverview"))
                    {
                        XApplication.Instance.BackToPreviousMarker("TaskOverview");
                    }

                    MLApplication.MLInstance.ShowMessage(MApplication.Translate("Info", "Info"), MApplication.Translate("BaseReport.ReportUpdated", "Report was externally updated!"));
                });
            }
        }

        /// <summary>
        /// Only asks for confirmation. OnCancel runs only if the user accepts the dialog.
        /// </summary>
        protected virtual EventResult OnCancelMiPre(MEvent ev)
        {
            MEventHandler okHandler = new MEventHandler(OnCancel);
            MLApplication.MLInstance.ShowConfirmMessage(MApplication.Translate("Info", "Info"), MApplication.Translate("BaseReport.AbortSure", "Are you sure you want to abort the report and loosing all filled in data?"), okHandler);
            return EventResult.Canceled();
        }

        /// <summary>
        /// Removes the context from the ReportManager and clears it, then finishes through
        /// NotifyReportDone. No save happens on this path.
        /// </summary>
        protected virtual EventResult OnCancel(MEvent ev)
        {
            if (Context.Report != null)
                Logger.info("User caneled Report: " + Context.Report.Name);
            MLApplication.MLInstance.ReportManager.Remove(Context);
            Context.Clear();
            NotifyReportDone();
            return EventResult.Canceled();
        }

        protected void NotifyReportDone()
        {
            if(OnReportDone == null)
            {
                XApplication.Instance.BackToPreviousScreen();
                return;
            }
            OnReportDone(this, EventArgs.Empty);
        }

        /// <summary>
        /// Hidden when no page is configured or when that page is already on the navigation stack.
        /// OnConfirmPre relies on this so that the internal summary opens only once per confirm.
        /// </summary>
        public virtual bool IsInternalSummaryVisible()
        {
            if (String.IsNullOrEmpty(InternalSummaryView))
                return false;

            if (MLApplication.MLInstance.Platform.HasScreenByStackMarker(InternalSummaryView))
                return false;

            return true;
        }

        public virtual bool IsSummaryVisible()
        {
            if (String.IsNullOrEmpty(SummaryView))
                return false;

            return true;
        }

        /// <summary>
        /// Confirm sequence. It clears Partial, calls Context.Confirm, then stops if the subclass
        /// CheckReport fails. On the first pass it opens the internal summary and stops. Once that
        /// page is on the stack, the internal summary counts as not visible, so a later confirm
        /// goes on to reportFlow. If reportFlow does not take over, the report is confirmed and
        /// closed.
        /// </summary>
        protected virtual EventResult OnConfirmPre(MEvent ev)
        {
            if (Context == null || Context.Report == null)
                return EventResult.Canceled();

            Context.Report.Partial = false;

            Context.Confirm();

            if (!CheckReport())
                return EventResult.Canceled();

            if (IsInternalSummaryVisible() && !MLApplication.MLInstance.Platform.HasScreenByStackMarker(InternalSummaryView))
            {
                OpenInternalSummaryView(true);
                return EventResult.Canceled();
            }

            if (reportFlow.manageConfirmSignature(this))
            {
                return EventResult.Canceled();
            }

            ConfirmAndBack();
            return EventResult.Canceled();
        }

        /// <summary>
        /// These read the template on each access, so Context and ReportTemplate must be set. The
        /// constructor uses both signature values to relabel the summary sign command as Confirm.
        /// </summary>
        public virtual bool SignatureAvailable { get { return Context.ReportTemplate.Signature; } }
        public virtual bool SignatureMandatory { get { return Context.ReportTemplate.SignatureMandatory; } }
        public virtual bool CanSkipWithReason { get { return true; } }

        /// <summary>
        /// Shows the internal summary page and records the InternalSummary mode. When
        /// reportConfirmed is true, the stack is first popped to the report list if one is present,
        /// otherwise to this report's own stack mark when it is not empty. Navigation is always
        /// Back.
        /// </summary>
        public void OpenInternalSummaryView(bool reportConfirmed = false)
        {
            if (string.IsNullOrEmpty(InternalSummaryView))
                return;

            CurrentViewMode = ReportViewMode.InternalSummary;
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(InternalSummaryView, this);
            RegisterView(screen);
            var navType = NavigationType.Back;

            if (reportConfirmed)
            {
                if (MLApplication.MLInstance.Platform.HasScreenByStackMarker(ReportListViewModel.STACKMARK))
                {

                    XApplication.Instance.BackToPreviousMarker(ReportListViewModel.STACKMARK);
                }
                else
                {
                    if (!string.IsNullOrEmpty(GetStackmark()))
                    {
                        XApplication.Instance.BackToPreviousMarker(GetStackmark());
                    }

                    navType = NavigationType.Back;
                }

            }

            // Restores the report menus when the summary page goes away. It skips this only when a
            // context exists but its report has been cleared.
            screen.OnDeactivated += delegate(object sender, EventArgs args)
                    {
                        if (Context != null && Context.Report == null)
                            return;

                        UpdateMenuVisibility(false, true);
                    };

            XApplication.Instance.NavigateTo(screen, navType);
            // Runs after navigation so that the plugin sets the menus for the internal summary
            // screen.
            UpdateMenuVisibility(false, false);
        }

        /// <summary>
        /// Pops the stack to the first marker found, in this order: report list, the two
        /// change-packet report list pages, task work reports overview, then this report's own
        /// mark. Then it pushes the external summary. For a multilingual template with no DocLang
        /// yet, it switches to GetDefaultLanguage when that differs from the user's language.
        /// </summary>
        public virtual void OpenSummaryView()
        {
            if (!IsSummaryVisible())
                return;

            CurrentViewMode = ReportViewMode.ExternalSummary;
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(SummaryView, this, new WebViewHandler(this));
            RegisterView(screen);
            NavigationType navType = NavigationType.Back;

            if (MLApplication.MLInstance.Platform.HasScreenByStackMarker(ReportListViewModel.STACKMARK))
            {
                XApplication.Instance.BackToPreviousMarker(ReportListViewModel.STACKMARK);
            }
            else if (MLApplication.MLInstance.Platform.HasScreenByStackMarker("/task/report/ChangePacketStatusCommonReportList.html"))
            {
                XApplication.Instance.BackToPreviousMarker("/task/report/ChangePacketStatusCommonReportList.html");
            }
            else if (MLApplication.MLInstance.Platform.HasScreenByStackMarker("/task/report/ChangePacketStatusReportList.html"))
            {
                XApplication.Instance.BackToPreviousMarker("/task/report/ChangePacketStatusReportList.html");
            }
            else if (MLApplication.MLInstance.Platform.HasScreenByStackMarker(TaskWorkReportsListOverviewViewModel.STACKMARK))
            {
                XApplication.Instance.BackToPreviousMarker(TaskWorkReportsListOverviewViewModel.STACKMARK);
            }
            else if (XApplication.Instance.HasScreenByStackMarker(GetStackmark()))
            {
                if (!string.IsNullOrEmpty(GetStackmark()))
                {
                    XApplication.Instance.BackToPreviousMarker(GetStackmark());
                }

                navType = NavigationType.Back;
            }

            screen.OnDeactivated += delegate (object sender, EventArgs args)
            {
                UpdateMenuVisibility(false, true);
            };

            XApplication.Instance.NavigateTo(screen, navType);

            UpdateMenuVisibility(true, false);

            //Cambio la cultura per la WEB SUMMARY VIEW
            if (Context.ReportTemplate.Multilingual && Context.Report.DocLang == null)
            {
                var language = GetDefaultLanguage();
                // The contact language wins; the preferences language is used only when the user
                // or contact information is missing.
                var usedLanguage = MLApplication.MLInstance.ResourceModel.User?.ContactInformation?.Language ?? MLApplication.MLInstance.Preferences?.Language;
                Logger.info("User info" + usedLanguage + " - Customer Language " + language);

                if (usedLanguage != language)
                {
                    Logger.info("Summary language is " + language + " Loading translation for Materials");
                    // With the base GetDefaultLanguage returning null, the language is never
                    // changed unless a subclass overrides it.
                    if (language != null)
                    {
                        setLanguage(language);
                    }
                }
            }
        }

        protected virtual string GetDefaultLanguage()
        {
            return null;
        }

        /// <summary>
        /// Marks the report partial and confirms it without calling CheckReport. Because Partial is
        /// true, ConfirmAndBack skips reportFlow's signature step.
        /// </summary>
        EventResult OnPartialMiPre(MEvent ev)
        {
            if (Context == null || Context.Report == null)
                return EventResult.Canceled();

            Logger.info("Report PARTIALLY confirmed");
            Context.Report.Partial = true;

            Context.Confirm();

            ConfirmAndBack();
            return EventResult.Canceled();
        }

        /// <summary>
        /// Sets the pending flag and confirms with no CheckReport and no signature step from this
        /// handler. Context.Report must be non-null here.
        /// </summary>
        EventResult OnPendingMiPre(MEvent ev)
        {
            Context.Report.Pending = true;
            ConfirmAndBack();
            return EventResult.Canceled();
        }

        /// <summary>
        /// Builds the customer signature model from the report's existing signature and the
        /// template's signature form. Signer name, read-only state, visibility, advice and subtitle
        /// come from overridable hooks. On confirmation, the signature and skip details are copied
        /// into the report. When the report was pending on the server and the user cleared pending,
        /// the report is sent with UpdateReport. Otherwise it is confirmed through ConfirmAndBack
        /// on the UI thread.
        /// </summary>
        public void CreateSignatureView()
        {
            SignatureVm = MLApplication.MLInstance.MLViewModelFactory.CreateReportSignatureViewModel(MainSignatureMarker, Context, Context.Report.Signature, Context.ReportTemplate, Context.ReportTemplate.SignatureFormTemplateId, SignatureMandatory, CanSkipWithReason);
            SignatureVm.PlugIn = Plugin;
            SignatureVm.SignatorName = SetSignatorName();
            SignatureVm.SignatorNameMandatory = IsSignatorNameMandatory();
            SignatureVm.SignatorReadOnly = SetSignatorReadonly();
            SignatureVm.SignatorNameVisible = SetSignerVisibility();
            SignatureVm.SignAdvice = GetBaseSignAdvice();
            SignatureVm.SubTitle = SetSignatorType();
            SignatureVm.EnableSendEmail = EnableSendEmail;

            //[MOT10-8327]
            SignatureVm.OnSignatureConfirmed += delegate (object self, SignatureConfirmEventArgs args)
            {
                // Both checks throw ArgumentNullException when the sender or arguments are not the
                // report-specific types, even when they are non-null.
                if (!(args is ReportSignatureConfirmEventArgs confirmArgs))
                {
                    throw new ArgumentNullException(nameof(args));
                }

                if (!(self is ReportSignatureViewModel vm))
                {
                    throw new ArgumentNullException(nameof(self));
                }

                //Aggiorno il modello con le info inserite dall'utente, chiudo la view e torno indietro
                Context.Report.SignatureSkip = args.Skip;
                Context.Report.Signature = confirmArgs.Signature;
                Context.Report.Signer = confirmArgs.Signer;
                Context.Report.SignatureConfirmationTime = args.SignatureConfirmationTime;
                Context.Report.SkipComments = confirmArgs.SkipComments;
                Context.Report.SkipReasonCode = confirmArgs.SkipReasonCode;
                Context.Report.SkipReasonValue = confirmArgs.SkipReasonValue;
                
                CurrentViewMode = ReportViewMode.SignedCustomer;
                Context.Report.SignatureType = vm.GetSelectedSignatureTypeLov();

                // Report and Context.Report are the same object, so all three conditions describe
                // the report being signed.
                if (Report.Pending 
                    && !confirmArgs.Pending 
                    && Context.Report.ServerStatus == ReportStatusPending)
                {
                    UpdateReport();
                    return;
                }
                

                MApplication.Instance.PostponeExecuteInUI(() =>
                {
                    ConfirmAndBack();
                });
            };
            // Called last so that the menus reflect every property set above.
            SignatureVm.SetMenusVisibilities();
        }

        //[MOT10-8327]
        public virtual void OpenSignatureView()
        {
            // Each call builds a new signature model, which replaces SignatureVm.
            CreateSignatureView();
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateSignatureView(SignatureVm);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        //[MOT10-8327]
        public virtual void OpenSeSignatureView(string signAdvice = "")
        {
            var vm = MLApplication.MLInstance.MLViewModelFactory.CreateReportSignatureViewModel(SeSignatureMarker, Context, Context.Report.Signature2, Context.ReportTemplate, Context.ReportTemplate.Signature2FormTemplateId, SeSignatureMandatory, false);
            vm.SignatorName = SetSeSignatorName();
            vm.PlugIn = Plugin;
            vm.SignatorNameMandatory = false;
            vm.SignatorReadOnly = true;
            vm.SignatorNameVisible = SetSignerVisibility();
            vm.SignAdvice = GetBaseSignAdvice();
            vm.SubTitle = MApplication.TranslateToLanguage("ServiceEngineer", "Service Engineer", Language);

            vm.OnSignatureConfirmed += delegate (object self, SignatureConfirmEventArgs args)
            {
                CurrentViewMode = ReportViewMode.SignedSE;

                //Aggiorno il modello con le info inserite dall'utente, chiudo la view e torno indietro
                Context.Report.Signature2 = args.Signature;
                Context.Report.Signer2 = args.Signer;
                Context.Report.SkipComments2 = args.SkipComments;
                Context.Report.SkipReasonCode2 = args.SkipReasonCode;
                Context.Report.SkipReasonValue2 = args.SkipReasonValue;
                Context.Report.SignatureSkip2 = args.Skip;
                Context.Report.SignatureConfirmationTime = args.SignatureConfirmationTime;

                MApplication.Instance.PostponeExecuteInUI(() =>
                {
                    ConfirmAndBack();
                });
            };

            // For form reports, the signature form reuses the main form's handler when it has
            // none, and is then initialized with it.
            if (this is FormReportViewModel vm1 && vm.SignatureForm != null)
            {
                if (vm.SignatureForm.FormHandler == null)
                {
                    vm.SignatureForm.FormHandler = vm1?.Form?.FormHandler;
                }

                vm.SignatureForm.FormHandler.InitForm(vm.SignatureForm);
            }

            vm.SetMenusVisibilities();

            //Torno indietro fino alla pagina di SummaryReport o ReportView ma con MasterDetail are alive
            XApplication.Instance.BackToLastScreenModel(this, true);
            // The stack is first unwound to the last screen using this model, so the signature
            // screen sits directly above the report or summary.
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateSignatureView(vm);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        /// <summary>
        /// Joins the current user's first and last names with one space, for example "First" and
        /// "Last" give "First Last". ResourceModel.User must be non-null.
        /// </summary>
        protected virtual string SetSeSignatorName()
        {
            return MLApplication.MLInstance.ResourceModel.User.FirstName + " " + MLApplication.MLInstance.ResourceModel.User.LastName;
        }

        /// <summary>
        /// Empty when there is no plugin; otherwise the plugin chooses the subtitle.
        /// </summary>
        protected virtual string SetSignatorType()
        {
            if (Plugin != null)
            {
                return Plugin.GetSignatorType(this);
            }
            return "";
        }

        protected virtual string SetSignatorName()
        {
            return "";
        }
        
        protected virtual bool IsSignatorNameMandatory()
        {
            return true;
        }

        protected virtual string GetBaseSignAdvice()
        {
            return Plugin.GetBaseSignAdvice(this);
        }

        protected virtual bool SetSignatorReadonly()
        {
            return false;
        }

        /// <summary>
        /// With the base SetSignatorName returning "", the signer name is hidden unless a subclass
        /// supplies a name.
        /// </summary>
        protected virtual bool SetSignerVisibility()
        {
            return !string.IsNullOrEmpty(SetSignatorName());
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Cleared so that OnSuspendAppEvents no longer saves through this model.
            initialized = false;

            MApplication.Instance.Platform.OnSuspendAppEvents -= OnSuspendAppEvents;
            MLApplication.MLInstance.ReportManager.StorageEventNotification -= OnStorageEvent;
        }

        /// <summary>
        /// Set at the end of Initialize. Gates saving on app suspend and makes WillActivate
        /// initialize only once.
        /// </summary>
        bool initialized = false;
        /// <summary>
        /// Initialize runs on the first forward activation only. Removing the suspend handler
        /// before adding it keeps a single subscription, since the constructor already added one.
        /// </summary>
        public override void WillActivate(XScreen screen, ActivationDirection direction)
        {
            if (ActivationDirection.Forward == direction && !initialized)
            {
                Initialize();
            }

            MApplication.Instance.Platform.OnSuspendAppEvents -= OnSuspendAppEvents;
            MApplication.Instance.Platform.OnSuspendAppEvents += OnSuspendAppEvents;
        }

        /// <summary>
        /// Saves whenever a screen other than a summary page deactivates. Save errors are logged
        /// and not rethrown. The suspend handler is removed in every case and added back by
        /// WillActivate.
        /// </summary>
        public override void Deactivated(XScreen screen)
        {
            try
            {
                if (screen.StackMarker != InternalSummaryView && screen.StackMarker != SummaryView)
                {
                    SaveAndStoreReport();
                }
            }
            catch (Exception e)
            {
                Logger.error("Problem saving taskReport: " + (Context != null ? Context.Report.Name : "???"));
                Logger.error(e);
            }
            finally
            {
                MApplication.Instance.Platform.OnSuspendAppEvents -= OnSuspendAppEvents;
            }
        }

        /// <summary>
        /// Saves only after Initialize has run, so a report that was never shown is not stored on
        /// suspend.
        /// </summary>
        void OnSuspendAppEvents(object sender, EventArgs eventArgs)
        {
            if (initialized)
            {
                if (Report != null)
                    Logger.info("SuspendAppEvent: Save report {0}", Report.Name);
                SaveAndStoreReport();
            }
            else
            {
                if (Report != null)
                    Logger.info("SuspendAppEvent: Report {0} was not initialized.", Report.Name);
            }
                
        }

        /// <summary>
        /// Makes sure the entry and attachment lists exist. Default entries are added only when the
        /// report has none. InitializeFromReport and the Pending copy run only if entries exist
        /// after that step. Finally the summary menus are hidden.
        /// </summary>
        public virtual void Initialize()
        {
            Logger.info($"{this} Initialize report: {Context.Report.Name}");

            if (Context.Report.Entries == null)
                Context.Report.Entries = new List<MReportEntry>();

            if (Context.Report.Attachments == null)
            {
                Context.Report.Attachments = new List<MAttachment>();
            }

            if (!Context.Report.Entries.Any())
            {
                FillDefaultReportEntries(Context.Report);
            }

            if (Context.Report.Entries.Any())
            {
                Pending = Context.Report.Pending;
                InitializeFromReport(Context.Report);
            }
             
            //Nascondo i collegamenti SummaryView e InternalSummaryView
            UpdateMenuVisibility(false, true);
            initialized = true;
        }

        #region LoadReport

        protected abstract void FillDefaultReportEntries(MReport report);

        protected abstract void InitializeFromReport(MReport report);

        /// <summary>
        /// Returns the value of the first entry whose category and field name both match through
        /// StringUtils.ValuesAreEqual, or "" when none match. Entries added by the two-argument
        /// AddEntry have a null category.
        /// </summary>
        protected string GetEntryValue(string category, string fieldName)
        {
            MReportEntry mRepEntry = Context.Report.Entries.FirstOrDefault(re => StringUtils.ValuesAreEqual(re.Category, category) && StringUtils.ValuesAreEqual(re.Fieldname, fieldName));
            if (mRepEntry != null)
                return mRepEntry.Fieldvalue;
            return "";
        }

        #endregion

        #region StoreReport

        public virtual bool IsEditableReport()
        {
            return Plugin.IsEditableReport(this);
        }

        /// <summary>
        /// Flags for the summary and internal summary modes. The plugin decides which menu commands
        /// are shown.
        /// </summary>
        protected virtual void UpdateMenuVisibility(bool summaryView, bool internalSummaryView)
        {
            Plugin.UpdateMenuVisibility(this, summaryView, internalSummaryView);
        }

        /// <summary>
        /// Adds every menu command to the screen. Which ones are visible is left to
        /// UpdateMenuVisibility.
        /// </summary>
        public override void AssignMenuCommands(XScreen result)
        {
            result.AddMenuElement(confirmMI);
            result.AddMenuElement(cancelMI);

            result.AddMenuElement(summaryConfirmMI);
            result.AddMenuElement(summaryEditMI);

            result.AddMenuElement(internalSummaryMI);
            result.AddMenuElement(sketchMI);

            result.AddMenuElement(PendingMi);
            result.AddMenuElement(PartialConfirmMI);

            result.AddMenuElement(selectLanguage);
        }

        /// <summary>
        /// Stores a report that is still being edited. A report whose status is confirmed (1) is
        /// not saved again. The order is: subclass save, then signature, then the context through
        /// the ReportManager.
        /// </summary>
        public virtual void SaveAndStoreReport()
        {
            if (Context == null || Context.Report == null)
                return;

            if (Context.Report.Status == ReportStatusConfirmed)
            {
                Logger.info("Report " + Context.Report.Name + " already Filled. Store Skipped");
                return;
            }

            SaveReport();

            if (SignatureVm != null)
                SignatureVm.Store();

            MLApplication.MLInstance.ReportManager.Store(Context);
        }

        protected abstract void SaveReport();

        protected abstract bool CheckReport();

        /// <summary>
        /// Final confirm. A non-partial report may first be handed to reportFlow, which returns
        /// true when it shows a signature screen. Otherwise the creation time is stamped, the
        /// report, signature and flow are stored, and the ReportManager marks it fulfilled.
        /// Completion is then signalled, and the stack pops to the report list if one exists.
        /// </summary>
        protected virtual void ConfirmAndBack()
        {
            if (!Context.Report.Partial && reportFlow.manageReportConfirmedSignature(this))
            {
                return;
            }

            Context.Report.CreationTimeStamp = DateTime.Now;
            SaveReport();

            if (SignatureVm != null)
                SignatureVm.Store();

            reportFlow?.Store();

            Logger.info("Report " + Context.ReportTemplate.ReportName + " confirmed and view closed.");
            MLApplication.MLInstance.ReportManager.ReportFullFilled(Context);

            NotifyReportDone();

            if (XApplication.Instance.HasScreenByStackMarker(ReportListViewModel.STACKMARK))
            {
                XApplication.Instance.BackToPreviousMarker(ReportListViewModel.STACKMARK);
            }
        }

        #endregion

        #region report update
        /// <summary>
        /// Runs on the background path. It saves, clears Pending, and removes hidden entries before
        /// the report is sent as an MTaskReport. The cast throws InvalidCastException for any other
        /// report type. Navigation then happens back on the UI thread.
        /// </summary>
        protected void UpdateReport()
        {
            MLApplication.MLInstance.PostponeExecuteBack(() =>
            {
                SaveReport();
                Report.Pending = false;

                //MOT10-8921 MOT10-8517, remove hidden report entries before serializing the report
                Report.Entries.RemoveAll(e => e.Hidden);
                MonoService.Instance.UpdateTaskReport<UpdateTaskReportResultHandler>(CreateUpdateTaskReportResultHandler(), (MTaskReport)Report, DateTime.Now);

                MApplication.Instance.PostponeExecuteInUI(() =>
                {
                    NavigateAfterUpdateTaskReport();
                });
            }, true);
        }

        /// <summary>
        /// Builds the task list model at once but creates and pushes its view on a later UI pass.
        /// </summary>
        protected virtual void NavigateAfterUpdateTaskReport()
        {
            MLTasksListViewModel tasksListVm = MLApplication.MLInstance.MLViewModelFactory.CreateTasksListViewModel(new MLTaskListType(TaskListTypeAfterUpdate));
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                XScreen screen = MLApplication.MLInstance.XViewFatory.CrateTaskListView(tasksListVm);
                XApplication.Instance.NavigateTo(screen, NavigationType.Back);
            });
        }

        protected virtual UpdateTaskReportResultHandler CreateUpdateTaskReportResultHandler()
        {
            return new UpdateTaskReportResultHandler();
        }

        #endregion

        /// <summary>
        /// Expects a data URI header before the comma. For example, "data:image/png;base64,AAAA"
        /// gives startIndex just past the comma, the first '/' at index 10 and ';' at index 14.
        /// That makes the extension ".png", and the base64 text after the comma is decoded into the
        /// body. The first '/' must come before the ';' for the extension to be read.
        /// </summary>
        protected virtual void OnAddSketch(string bodyBase64, long id)
        {
            int startIndex = bodyBase64.IndexOf(",",
                                   StringComparison.Ordinal) + 1;
            int endIndex = bodyBase64.IndexOf("/",
                                   StringComparison.Ordinal);
            int endIndexext = bodyBase64.IndexOf(";",
                                   StringComparison.Ordinal);
            string ext = ("." + bodyBase64.Substring(endIndex + 1, endIndexext - endIndex - 1));
            byte[] scratchSketchLocal = Convert.FromBase64String(bodyBase64.Substring(startIndex));
            Context.Report.Attachments.Add(new MAttachment { Body = scratchSketchLocal, AttachmentType = SketchAttachmentType, FileExtension = ext});
        }

        /// <summary>
        /// Category, sequence and subsequence stay null. GetEntryValue matches these entries only
        /// when asked for a null or equal category.
        /// </summary>
        public void AddEntry(String fieldName, String value, bool hidden = false)
        {
            Context.Report.Entries.Add(new MReportEntry { Fieldname = fieldName, Fieldvalue = value, Hidden = hidden});
        }

        public void AddEntry(String fieldCategory, String fieldName, String value, int? seq = null, int? subSeq = null, bool hidden = false)
        {
            Context.Report.Entries.Add(new MReportEntry { Fieldname = fieldName, Fieldvalue = value, Category = fieldCategory, Sequence = seq, Subsequence = subSeq, Hidden = hidden});
        }

        /// <summary>
        /// Closes the language dialog without disposing this model, then applies the language.
        /// </summary>
        public virtual void OnLanguageSelected(string language)
        {
            XApplication.Instance.CloseDialogWithoutVMDispose(this, false);
            setLanguage(language);
        }

        /// <summary>
        /// Setting DocLang stops OpenSummaryView from replacing the language later. NLSLanguage is
        /// a global, which OnEditPre clears.
        /// </summary>
        protected virtual void setLanguage(string language)
        {
            Context.Report.DocLang = language;
            MLOVEntry.NLSLanguage = language;
            Language = language;
        }

        /// <summary>
        /// Opens the language selector page as a dialog. Its handler calls back into this model.
        /// </summary>
        EventResult OnChangeLanguage(MEvent ev)
        {
            XDialog dialog = new XDialog(MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy("/language/LanguageSelector.html", this, new WebViewHandler(this)), null);
            XApplication.Instance.NavigateToDialog(dialog, this);
            return EventResult.Canceled();
        }
    
        //[MOT10-8343]
        public virtual void ChoseAttachmentFromFile(object o = null)
        {
            // The helper calls StoreAttachment for each result. The property change raised here
            // happens immediately, and StoreAttachment raises it again when an attachment is
            // actually added.
            AttachmentHelper.Instance.FromFile(StoreAttachment);
            OnPropertyChanged(nameof(Attachments));
        }

        public virtual void ChoseAttachmentsFromFiles(object o = null)
        {
            AttachmentHelper.Instance.FromFiles(StoreAttachments);
            OnPropertyChanged(nameof(Attachments));
        }

        public virtual  void TakePhoto(object o = null)
        {
            AttachmentHelper.Instance.TakePhoto(StoreAttachment);
            OnPropertyChanged(nameof(Attachments));
        }

        /// <summary>
        /// The order matters. The owner is set, the attachment is sent through the plugin, it is
        /// written to the file system, and a thumbnail is computed if missing. Only then is Body
        /// set to null, so the report's list keeps the attachment without its content.
        /// </summary>
        public virtual void StoreAttachment(MAttachment mAttachment)
        {
            SetAttachmentOwner(mAttachment);

            if (Report.Attachments == null)
                Report.Attachments = new List<MAttachment>();

            SendAttachmentToServer(mAttachment);
            AttachmentHelper.Instance.SaveAttachmentOnFileSystem(mAttachment);

            //Calcolo il path relativo della thumb , senza salvarla su file
            if (mAttachment.ThumbBody == null)
            {
                AttachmentHelper.Instance.ComputeThumbnail(mAttachment);
            }

            mAttachment.Body = null;
            Report.Attachments.Add(mAttachment);
            OnPropertyChanged(nameof(Attachments));
        }

        /// <summary>
        /// Stores each attachment in list order, each through the full StoreAttachment sequence.
        /// </summary>
        protected virtual void StoreAttachments(List<MAttachment> mAttachments)
        {
            foreach (var att in mAttachments)
            {
                StoreAttachment(att);
            }
        }

        /// <summary>
        /// Does nothing when no attachment has that id. Otherwise it removes the attachment locally
        /// before asking the server to delete it.
        /// </summary>
        public virtual void DeleteAttachment(long attId)
        {
            var att = Report.Attachments.FirstOrDefault(x => x.Id == attId);
            if (att != null)
            {
                Report.Attachments.Remove(att);
                MonoService.Instance.DeleteAttachment(new Attachment.DeleteAttachmentResultHandler(), att);
                OnPropertyChanged(nameof(Attachments));
            }
        }

        /// <summary>
        /// Logs an error instead of throwing when the id is not in the report's attachments.
        /// </summary>
        public void ShowAttachment(int attId)
        {
            var att = Report.Attachments.FirstOrDefault(x => x.Id == attId);
            if (att != null)
            {
                AttachmentHelper.Instance.ShowAttachment(att);
            }
            else
            {
                Logger.error("attachment {0} not found", attId);
            }
        }

        //[MOT10-8375]
        protected virtual void SetAttachmentOwner(MAttachment att)
        {
            att.OwnerCid = 10063;
        }

        /// <summary>
        /// Upload is delegated to the plugin, with false passed as its second argument.
        /// </summary>
        protected virtual void SendAttachmentToServer(MAttachment att)
        {
            Plugin.SendAttachmentToServer(att, false);
        }
    }
}
