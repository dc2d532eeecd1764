/*
 * Holds a handwritten signature as two parallel integer lists, drives the Confirm, Clear and Skip
 * menu commands, and reports the outcome through OnSignatureConfirmed. Confirm does not read the
 * points directly: it asks the page script to call back into SetSignature, which may arrive in
 * several chunks, clearing on the first and validating and raising the event on the last. Skip
 * either opens a skip-reason screen or reports a skip at once, depending on ReasonMandatory, then
 * closes this dialog. Clear empties the lists, raises OnSignatureCleared and clears the page
 * canvas through the web view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Log;
using MOT.Communication.Datatypes.Lov;
using MOT.ViewModel.Forms.Components;
using Newtonsoft.Json;
using MOT.Communication.Datatypes.Report;

namespace MOT.ViewModel.Report
{
    /// <summary>
    /// Carries either a confirmed signature or a skip. On a skip, Signature and Signer are null and
    /// Skip is true; on a confirm, the skip fields stay unset.
    /// </summary>
    public class SignatureConfirmEventArgs : EventArgs
    {
        public MSignature Signature { get; set; }
        public string Signer { get; set; }
        public string SkipReasonCode { get; set; }
        public string SkipReasonValue { get; set; }
        public string SkipComments { get; set; }
        public bool Skip { get; set; }
        public DateTime SignatureConfirmationTime { get; set; }
    }

    public class SignatureViewModel : XViewModel
    {
        /// <summary>
        /// X and Y are kept index-aligned: Add and SetSignature always append to both together, and
        /// every clear empties both.
        /// </summary>
        public List<int> X { get; set; } = new List<int>();
        public List<int> Y { get; set; } = new List<int>();
        public UIForm SignatureForm { get; }

        #region Menus
        public MMenuCommand ConfirmMi = new MMenuCommand(MApplication.GuiTranslate("Confirm", "Confirm"), 10, null);
        public MMenuCommand SkipMi = new MMenuCommand(MApplication.GuiTranslate("SignatureViewModel_Skip", "Skip"), 20, null);
        public MMenuCommand ClearMi = new MMenuCommand(MApplication.GuiTranslate("ClearSignature", "Clear"), 30, null);
        #endregion

        #region Private members
        private string _signatorName;
        private bool _sendEmail;
        private string _sendEmailAddress;
        private bool _sendEmailValid;
        /// <summary>
        /// Drives both whether Skip is enabled and the default answer of ReasonMandatory.
        /// </summary>
        protected readonly bool SignatureMandatory;
        #endregion

        /// <summary>
        /// The menu handlers are attached before SetMenusVisibilities runs, so the commands are
        /// enabled with their handlers already in place.
        /// </summary>
        public SignatureViewModel(bool signatureMandatory, UIForm form)
        {
            SignatureForm = form;
            // Signature capture settings
            SignatureMandatory = signatureMandatory;

            // Initialize HTML view model properties
            Title = MApplication.Translate("SignatureViewTitle", "Signature");
            // Set Menu events
            ConfirmMi.OnEvent.OnEventPre = OnConfirmMiPre;
            ClearMi.OnEvent.OnEventPre = OnClearMiPre;
            SkipMi.OnEvent.OnEventPre = OnSkipMiPre;
            EnableSendEmail = false;
            SendEmailValid = false;
            SetMenusVisibilities();
        }

        public event EventHandler<SignatureConfirmEventArgs> OnSignatureConfirmed;
        public event OnSignatureClearedDelegate OnSignatureCleared;

        #region Observables

        public string Title { get; set; }
        public string SubTitle { get; set; }
        public bool SignatorNameVisible { get; set; }
        public bool SignAdviceVisible { get; set; }
        public bool SignatorReadOnly { get; set; }

        /// <summary>
        /// Assigning a non-empty name makes the name field visible; this setter only ever sets
        /// SignatorNameVisible to true, never back to false.
        /// </summary>
        public string SignatorName
        {
            get { return _signatorName; }
            set
            {
                _signatorName = value;
                if (!_signatorName.IsNullOrEmpty())
                    SignatorNameVisible = true;
            }
        }

        private string _signAdvice;

        public string SignAdvice
        {
            get { return _signAdvice; }
            set
            {
                _signAdvice = value;
                // Visibility is recomputed on every assignment, so clearing the advice hides it
                // again.
                SignAdviceVisible = !string.IsNullOrEmpty(_signAdvice);
            }
        }

        /// <summary>
        /// Excluded from JSON serialization of the view model.
        /// </summary>
        [JsonIgnore]
        public WebViewHandler WebView { get; set; }
        #endregion

        public bool EnableSendEmail { get; set; }

        public bool SendEmail
        {
            get { return _sendEmail; }
            set => SetProperty(ref _sendEmail, value, nameof(SendEmail));
        }

        public string SendEmailAddress
        {
            get
            {
                return _sendEmailAddress;
            }
            set
            {
                SetProperty(ref _sendEmailAddress, value, nameof(SendEmailAddress));

                // Validity is recomputed on every address assignment, and null yields false. The
                // pattern needs a local part, an @, and at least one dot-terminated label before
                // the final label, so an address with no dot after the @ fails.
                SendEmailValid = value != null && Regex.IsMatch(value,
                    @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z",
                    RegexOptions.IgnoreCase);
            }
        }

        public bool SendEmailValid
        {
            get
            {
                return _sendEmailValid;
            }
            set
            {
                SetProperty(ref _sendEmailValid, value, nameof(SendEmailValid));
            }
        }

        public bool SignatorNameMandatory
        {
            get { return _signatorNameMandatory; }
            set { SetProperty(ref _signatorNameMandatory, value, nameof(SignatorNameMandatory));}
        }

        private bool _signatorNameMandatory;

        #region Signature Types

        public List<MLOVEntry> SignatureTypes { get; protected set; }
        private string _signatureType;

        #endregion

        public string SignatureType
        {
            get { return _signatureType; }
            set { SetProperty(ref _signatureType, value, nameof(SignatureType)); }
        }

        #region Methods

        private void SetMenusVisibilities()
        {
            ConfirmMi.Visible = true;
            ConfirmMi.IsEnabled = true;
            ClearMi.Visible = true;
            ClearMi.IsEnabled = true;
            // Skip is disabled when a signature is mandatory; its Visible flag is left as it is.
            SkipMi.IsEnabled = !SignatureMandatory;
        }

        public bool IsSignatureInserted()
        {
            MSignature sig = ExtractSignature();
            // Counts as inserted if either coordinate list has any entry, including negative
            // values.
            return sig.X.Length != 0 || sig.Y.Length != 0;
        }

        public bool IsSignatorNameInserted()
        {
            // Returns true when the name field is hidden, so a hidden name never blocks
            // validation; otherwise the name must contain a non-whitespace character.
            return !SignatorNameVisible || (!string.IsNullOrWhiteSpace(SignatorName) && !string.IsNullOrEmpty(SignatorName));
        }
        
        /// <summary>
        /// Override this to return the requirement of entering a skip reason.
        /// </summary>
        /// <returns>if true, skip reason is mandatory</returns>
        protected virtual bool ReasonMandatory()
        {
            return SignatureMandatory;
        }

        /// <summary>
        /// With a mandatory reason, closing is left to the reason screen's callback. Otherwise the
        /// skip is reported with null reason fields and the dialog is closed here.
        /// </summary>
        protected virtual EventResult OnSkipMiPre(MEvent ev)
        {
            // if skip reason is mandatory: open dialog
            if (ReasonMandatory())
            {
                Skip();
            }
            else // otherwise  just close
            {
                SkipConfirmed();
                XApplication.Instance.CloseDialog(this, false);
            }
            return EventResult.Canceled();
        }

        /// <summary>
        /// The callback reports the skip before closing this dialog, so OnSignatureConfirmed
        /// subscribers run while the signature view is still open. The view model's Language is
        /// copied so the reason screen uses the same language.
        /// </summary>
        public void Skip()
        {
            var signatureVm = MLApplication.MLInstance.MLViewModelFactory.CreateReportSkipReasonViewModel(this);
            signatureVm.Language = Language;
            signatureVm.OnReasonConfirmed = (reasonCode, reasonText, comments) =>
            {
                SkipConfirmed(reasonCode, reasonText, comments);
                // close parent view (=SignatureView)
                XApplication.Instance.CloseDialog(this, false);
            };
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/report/ReportSkipReason.html", signatureVm);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        /// <summary>
        /// The timestamp is local time taken when the skip is reported, not when the Skip command
        /// was pressed.
        /// </summary>
        protected virtual void SkipConfirmed(string reasonCode=null, string reasonText=null, string comments=null)
        {
            SignatureConfirm(new SignatureConfirmEventArgs
            {
                Signature = null,
                Signer = null,
                SkipComments=comments,
                SkipReasonCode = reasonCode,
                SkipReasonValue = reasonText,
                Skip = true,
                SignatureConfirmationTime = DateTime.Now
            });
         }

        /// <summary>
        /// The change notification for "Confirmed" is raised first, then both lists are emptied,
        /// and subscribers receive a null sender and null args. The page canvas is cleared only
        /// when a web view is attached.
        /// </summary>
        private EventResult OnClearMiPre(MEvent ev)
        {

            OnPropertyChanged("Confirmed");
            X.Clear();
            Y.Clear();

            OnSignatureCleared?.Invoke(null, null);

            if (WebView != null)
                WebView.ExecuteScript("Clear()");
            return EventResult.Canceled();
        }
        
        protected virtual void SignatureConfirm(SignatureConfirmEventArgs args)
        {
            OnSignatureConfirmed?.Invoke(this, args);
        }

        /// <summary>
        /// Checks if signature is valid to be submitted
        /// Returns false and displays a message if invalid
        /// </summary>
        protected virtual bool ValidateSignature(MSignature signature)
        {
            // Checks run in a fixed order (form validity, form save script, point count, signer
            // name presence, signer name length, email) and stop at the first failure. Each
            // failure except the save script shows an error through PostponeExecuteInUI and
            // returns false.
            int minValidPoints = 5;
            int minValidCoordinates = 20;

            if (SignatureForm != null)
            {
                if (!SignatureForm.CheckIsValid())
                {
                    MApplication.Instance.PostponeExecuteInUI(() =>
                        MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                            MApplication.Translate("FormConsistency", "Please check form fields"),
                            MessageType.Error), null);
                    return false;
                }

                if (!SignatureForm.FormCtx.js.ExecuteSaveScript())
                {
                    Logger.info(this + ".UIForm " + SignatureForm.Form.FormName + ", " + SignatureForm.Form.SaveScript +
                     " avoid Save!");
                    return false;
                }
            }

            // Negative values are not counted. A signature is rejected only if both counts are at
            // most 5 and their sum is under 20. For example, 5 and 5 (sum 10) is rejected, but 6
            // and 0 passes because countX exceeds 5.
            int countX = signature.X.Where(x => x >= 0).Count();
            int countY = signature.Y.Where(y => y >= 0).Count();
            if (countX <= minValidPoints && countY <= minValidPoints && countX + countY < minValidCoordinates)
            {
                MApplication.Instance.PostponeExecuteInUI(() =>
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                        MApplication.Translate("EmptySignature",
                            "Please enter the signature"), MessageType.Error), null);
                return false;
            }

            // Check mandatory SignatorName
            if (SignatorNameMandatory && !IsSignatorNameInserted())
            {
                MApplication.Instance.PostponeExecuteInUI(() =>
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                        MApplication.Translate("EmptySignatorName",
                            "Please enter e valid signator name"), MessageType.Error), null);
                return false;
            }
            
            // Check max lenght of SignatorName
            if (SignatorNameVisible && IsSignatorNameInserted())
            {
                // Names longer than 63 characters are rejected; the check runs only when the name
                // field is visible and a name is present.
                if (SignatorName?.Length > 63)
                {
                    MApplication.Instance.PostponeExecuteInUI(() =>
                        MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                            MApplication.Translate("SignatureViewModel.SignatorNameTooLong",
                                "The entered value for signer name exceeds the maximum size of 64 characters! Please shorten your input!"), MessageType.Error), null);
                    return false;
                }
            }

            // Check valid email
            if (EnableSendEmail && SendEmail && !SendEmailValid)
            {
                // Runs only when sending is enabled and requested, so an invalid address is
                // ignored while the checkbox is off.
                MApplication.Instance.PostponeExecuteInUI(() =>
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                        MApplication.Translate("EmptyEmail", "Please enter a valid email address"), MessageType.Error), null);
                return false;
            }
            
            return true;
        }

        protected virtual EventResult OnConfirmMiPre(MEvent ev)
        {
            // Relies on WebView having been assigned. The points arrive later through
            // SetSignature, which performs the validation and confirmation.
            WebView.ExecuteScript("storeInViewModel('SetSignature')");
            return EventResult.Canceled();
        }

        protected virtual void SignatureConfirmed(MSignature signature)
        {
            // Form fields are submitted before subscribers are notified, and only after
            // ValidateSignature has passed.
            SignatureForm?.SubmitFields();
            SignatureConfirm(new SignatureConfirmEventArgs
                             {
                                Signature = signature,
                                Signer = SignatorName,
                                SignatureConfirmationTime = DateTime.Now
                             });
        }

        /// <summary>
        /// The menu commands are added in the order Confirm, Clear, Skip.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(ConfirmMi);
            xcs.AddMenuElement(ClearMi);
            xcs.AddMenuElement(SkipMi);
        }

        /// <summary>
        /// Accepts a JSON array of rows with string x and y. start clears previous points and end
        /// triggers validation and confirmation, so a signature sent in chunks uses start on the
        /// first call and end on the last. Rows where either value fails to parse are dropped as a
        /// pair, which keeps X and Y aligned. Convert.ToInt32 rounds half to even, so 2.5 becomes 2
        /// and 3.5 becomes 4.
        /// </summary>
        public void SetSignature(string jsonSignature, bool start, bool end)
        {
            var signature = JsonConvert.DeserializeObject<List<HtmlSignatureResponseRow>>(jsonSignature);

            if (start)
            {
                X.Clear();
                Y.Clear();
            }

            foreach (var se in signature)
            {
                float x, y;
                if (float.TryParse(se.x, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out x) &&
                    float.TryParse(se.y, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out y))
                {
                    X.Add(Convert.ToInt32(x));
                    Y.Add(Convert.ToInt32(y));
                }
            }

            if (end)
            {
                MSignature signatureToSend = ExtractSignature();
                if(!ValidateSignature(signatureToSend))
                    return;

                SignatureConfirmed(signatureToSend);
            }
        }

        /// <summary>
        /// Copies the lists into new arrays, so later changes to X and Y do not affect a signature
        /// already extracted.
        /// </summary>
        protected virtual MSignature ExtractSignature()
        {
            return new MSignature
            {
                X = X.ToArray(),
                Y = Y.ToArray()
            };
        }

        /// <summary>
        /// A pair with both values negative is skipped only while both lists are empty. For
        /// example, Add(-1, -1) as the first call is ignored, but the same call after any point is
        /// appended.
        /// </summary>
        public void Add(int x, int y)
        {
            if (x < 0 && X.Count == 0 && y < 0 && Y.Count == 0)
                return;
            X.Add(x);
            Y.Add(y);
        }

        // Subclasses may overrdie the GetHtml method in order to use a different way to show the SignatureView
        public virtual string GetHtml =>
            SignatureForm == null
                ? SignatureView.HtmlViewConst
                : "/task/report/SignatureWithForm.html";

        /// <summary>
        /// Both coordinates are held as strings and parsed with the invariant culture in
        /// SetSignature.
        /// </summary>
        protected class HtmlSignatureResponseRow
        {
            public string x { get; set; }
            public string y { get; set; }
        }

        #endregion
    }
}
