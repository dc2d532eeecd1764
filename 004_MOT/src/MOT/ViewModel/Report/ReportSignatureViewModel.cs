/*
 * Drives the signature capture step of a report for one signer subject: customer (20), SE (10) or
 * other (0). The constructor picks the mandatory flag, builds the signature form, loads existing
 * strokes from the report slot that matches the subject, and hooks up the Pending command.
 * Confirm, skip and pending all end in SignatureConfirm with a ReportSignatureConfirmEventArgs
 * that carries a signature, skip reason data or the Pending flag. When the screen is deactivated,
 * Store writes the signature type, signer and email choices back into the report entries. PlugIn
 * must be assigned before SetMenusVisibilities runs, because that method calls it.
 */
using System;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase;

using EvviRel.AppBase.X;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.Gui.Command;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Lov;

namespace MOT.ViewModel.Report
{
    public class ReportSignatureViewModel : SignatureViewModel
    {   
        protected readonly MReport _report;
        protected MSignature _signature;
        protected readonly MReportTemplate _reportTemplate;
        /// <summary>
        /// When true, the skip command stays visible even for a mandatory signature.
        /// </summary>
        public bool CanSkipWithReason;

        /// <summary>
        /// Subject codes choose which template mandatory flag applies and which report slot is
        /// loaded: Signature2 for SE, Signature for customer, Signature3 for other.
        /// </summary>
        public const int SIGNATURE_SE = 10;
        public const int SIGNATURE_CUSTOMER = 20;
        public const int SIGNATURE_OTHER = 0;
        /// <summary>
        /// Stamped onto the confirmed signature as SignatorySubjectType.
        /// </summary>
        private int signatureSubjectType;

        public MSignature MSignature
        {
            get
            {
                return _signature;
            }
            set
            {
                SetProperty(ref _signature, value);
            }
        }
        public ReportBasePlugin PlugIn { get; set; }

        /// <summary>
        /// Its pre-event handler is wired in the constructor, and AssignMenuCommands adds it to the
        /// screen after the base menus.
        /// </summary>
        protected MMenuCommand PendingMi = new MMenuCommand(MApplication.GuiTranslate("Pending", "Pending"), 5035);

        /// <summary>
        /// The base receives the resolved mandatory flag and a form from the view model factory.
        /// Fields are assigned before LoadFromReport because it reads _report, _signature and
        /// SignatureForm.
        /// </summary>
        public ReportSignatureViewModel(int signatureSubject, ReportContext ctx, MSignature signature, MReportTemplate reportTemplate, int? signatureFormTemplateId = null, bool? signatureMandatory = null, bool canSkipWithReason = true) : base(GetSignatureMandatoryFlag(reportTemplate, signatureSubject, signatureMandatory), MLApplication.MLInstance.MLViewModelFactory.CreateSignatureForm(signatureSubject, ctx, signature))
        {
            signatureSubjectType = signatureSubject;
            // CheckSignatureTypes and GetSelectedSignatureTypeLov only demand a choice when this
            // list has more than one entry.
            SignatureTypes = MLApplication.MLInstance.LOVManager.GetLov(reportTemplate.ReportName, "SIGNATURE_TYPE", true);
            _report = ctx.Report;
            _signature = signature;
            _reportTemplate = reportTemplate;
            Language = _report.DocLang;
            CanSkipWithReason = canSkipWithReason;
            LoadFromReport();

            Title = MApplication.TranslateToLanguage("SignatureViewTitle", "Signature", _report.DocLang);
            PendingMi.OnEvent.OnEventPre = OnPendingMiPre;
            // Email is off by default, so Store writes no SEND_EMAIL or EMAIL_ADDRESS entries
            // unless EnableSendEmail is later set to true.
            EnableSendEmail = false;
            SendEmailValid = false;
        }


        // priority: 1. overrideValue, 2. the template flag for the signature subject
        private static bool GetSignatureMandatoryFlag(MReportTemplate reportTemplate, int signatureSubject, bool? overrideValue)
        {
            // An explicit override wins even against the template. For example, an override of
            // false makes the signature optional even if SignatureSEMandatory is true.
            if (overrideValue != null)
                return (bool)overrideValue;

            switch (signatureSubject)
            {
                case SIGNATURE_SE:
                    return reportTemplate.SignatureSEMandatory;
                case SIGNATURE_CUSTOMER:
                    return reportTemplate.SignatureMandatory;
                // SIGNATURE_OTHER and any unknown subject are never mandatory unless an override
                // says so.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Confirm and clear are always shown. Skip is disabled while the report is in the report
        /// list, and is visible when the signature is optional or skipping with a reason is
        /// allowed. For example, mandatory with CanSkipWithReason false hides skip. PlugIn must be
        /// non-null here.
        /// </summary>
        public virtual void SetMenusVisibilities()
        {
            ConfirmMi.Visible = true;
            ConfirmMi.IsEnabled = true;
            ClearMi.Visible = true;
            ClearMi.IsEnabled = true;
            SkipMi.IsEnabled = _report.ServerStatus != MReport.ServerStatuses.InReportList;
            SkipMi.Visible = !SignatureMandatory || CanSkipWithReason;
            // Pending needs both a report outside the report list and the user grant for pending
            // reports.
            PendingMi.Visible = _report.ServerStatus != MReport.ServerStatuses.InReportList && MLApplication.MLInstance.UserGrants.CanPENDING_REPORT();
			IntoWorkbasket();
            PendingMi.IsEnabled = PlugIn.IsPendingEnabled();
        }

        /// <summary>
        /// Reads the template's "IntoWorkbasket" additional info, and treats a missing value as
        /// false. A present value is unboxed as bool.
        /// </summary>
        protected virtual bool IntoWorkbasket()
        {
            bool edwPending = false;
            var edwPendingRule = _reportTemplate.GetAdditionalInfo("IntoWorkbasket");
            if (edwPendingRule != null)
                edwPending = (bool)edwPendingRule;
            return edwPending;
        }

        /// <summary>
        /// A skip confirms with no signature or signer, and passes the reason code, reason text and
        /// comments with Skip set.
        /// </summary>
        protected override void SkipConfirmed(string reasonCode = null, string reasonText = null, string comments = null)
        {
            SignatureConfirm(new ReportSignatureConfirmEventArgs() { Signature = null, Signer = null, SkipComments=comments, SkipReasonCode=reasonCode, SkipReasonValue=reasonText, Skip=true });
        }

        /// <summary>
        /// Form fields are submitted first, so the committed form is what gets attached to the
        /// signature. A null signature is still confirmed, with only the signer name.
        /// </summary>
        protected override void SignatureConfirmed(MSignature signature)
        {
            if (SignatureForm != null)
                SignatureForm.SubmitFields();
            if (signature != null)
            {
                signature.SignatureForm = SignatureForm?.Form;
                signature.SignatorySubjectType = signatureSubjectType;
            }
            SignatureConfirm(new ReportSignatureConfirmEventArgs() { Signature = signature, Signer = SignatorName});
        }

        /// <summary>
        /// Marks the report as pending, confirms with no signature, then closes this dialog. It
        /// returns Canceled to the event pipeline once that work is done.
        /// </summary>
        private EventResult OnPendingMiPre(MEvent ev)
        {
            _report.Pending = true;
            SignatureConfirm(new ReportSignatureConfirmEventArgs() { Signature = null, Signer = null, Pending = true });
            EvviRel.AppBase.X.XApplication.Instance.CloseDialog(this);
            return EventResult.Canceled();
        }

		/// <summary>
		/// Each field is replaced rather than appended: RemoveAll then Add leaves exactly one entry
		/// with that name. An empty SignatureType or SignatorName leaves any existing entry
		/// untouched.
		/// </summary>
		public virtual void Store()
        {
            if (!SignatureType.IsNullOrEmpty())
            {
                _report.Entries.RemoveAll(re => re.Fieldname == "SIGNATURE_TYPE");
                _report.Entries.Add(new MReportEntry()
                {
                    Fieldname = "SIGNATURE_TYPE",
                    Fieldvalue = SignatureType
                });
            }
            if (!SignatorName.IsNullOrEmpty())
            {
                _report.Entries.RemoveAll(re => re.Fieldname == "SIGNER");
                _report.Entries.Add(new MReportEntry()
                {
                    Fieldname = "SIGNER",
                    Fieldvalue = SignatorName
                });
            }

            // Both email entries are written together, and SEND_EMAIL holds the bool's text,
            // "True" or "False".
            if (EnableSendEmail)
            {
                _report.Entries.RemoveAll(re => re.Fieldname == "SEND_EMAIL");
                _report.Entries.RemoveAll(re => re.Fieldname == "EMAIL_ADDRESS");

                _report.Entries.Add(new MReportEntry()
                {
                    Fieldname = "SEND_EMAIL",
                    Fieldvalue = SendEmail.ToString()
                });
                _report.Entries.Add(new MReportEntry()
                {
                    Fieldname = "EMAIL_ADDRESS",
                    Fieldvalue = SendEmailAddress
                });
            }
        }

        /// <summary>
        /// Starts from the constructor's signature. When a form exists, a stored signature in the
        /// subject's report slot takes precedence. The stroke points are then replayed through Add
        /// pairwise, using the X length as the count for both X and Y.
        /// </summary>
        void LoadFromReport()
        {
            MSignature sig = _signature;

            if (SignatureForm != null)
            {
                switch (signatureSubjectType)
                {
                    case SIGNATURE_SE:
                        if (_report?.Signature2 != null) sig = _report.Signature2;
                        break;
                    case SIGNATURE_OTHER:
                        if (_report?.Signature3 != null) sig = _report.Signature3;
                        break;
                    case SIGNATURE_CUSTOMER:
                        if (_report?.Signature != null) sig = _report.Signature;
                    break;
                }
            }

            if (sig != null && sig.X != null)
            {
                for (int i = 0; i < sig.X.Length; i++)
                {
                    int x = sig.X[i];
                    int y = sig.Y[i];
                    Add(x, y);
                }
            }
        }

        /// <summary>
        /// Checks run in order: form validity, then base validation, then the signature type. The
        /// first failure stops the others.
        /// </summary>
        protected override bool ValidateSignature(MSignature signature)
        {
            if (SignatureForm != null && !SignatureForm.IsValid())
                return false;
            if (!base.ValidateSignature(signature))
                return false;
            return CheckSignatureTypes();
        }

        /// <summary>
        /// With zero or one signature type there is nothing to choose, so this passes. With two or
        /// more, an empty selection shows an error and fails.
        /// </summary>
        public bool CheckSignatureTypes()
        {
            if (SignatureTypes != null && SignatureTypes.Count > 1)
            {
                if (SignatureType.IsNullOrEmpty())
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("EmptySignatureType", "Please enter the signature type"), MessageType.Error);
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Store failures are logged instead of thrown, so leaving the screen is not blocked by a
        /// write error.
        /// </summary>
        public override void Deactivated(EvviRel.AppBase.X.XScreen screen)
        {
            try
            {
                Store();
            }
            catch (Exception ex)
            {
                EvviRel.AppBase.Log.Logger.error(ex);
            }
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            base.AssignMenuCommands(xcs);
            xcs.AddMenuElement(PendingMi);
        }

        /// <summary>
        /// Returns null when there are fewer than two types or none is selected. Otherwise it
        /// returns the entry whose Code equals SignatureType, or null if no entry matches.
        /// </summary>
        public MLOVEntry GetSelectedSignatureTypeLov()
        {
            MLOVEntry retVal = null;
            if (SignatureTypes != null && SignatureTypes.Count > 1)
            {
                if (SignatureType.IsNullOrEmpty())
                {
                    return null;
                }
                else
                {
                    retVal = SignatureType != null && SignatureTypes != null ? SignatureTypes.Find(e => e.Code == SignatureType) : null;
                }
            }
            return retVal;
        }
    }
}
