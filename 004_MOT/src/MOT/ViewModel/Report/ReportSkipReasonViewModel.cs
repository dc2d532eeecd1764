/*
 * Lets the user pick a skip reason from the "SIGNATURE_SKIP_REASON" list and enter comments. OK
 * first validates in its pre handler. Its post handler then passes the code, text and comments to
 * OnReasonConfirmed. Cancel returns to the previous screen. Setting SelectedCode also resolves
 * SelectedReasonLov, which the OK handlers rely on.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Renderers;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.X;
using static EvviRel.AppBase.Utils.Extentions;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Task;
using EvviRel.AppBase.Gui;
using MOT.Communication.Datatypes.Report;


namespace MOT.ViewModel.Report
{
    public class ReportSkipReasonViewModel : XViewModel
    {
        public const string Stackmark = "/task/report/ReportSkipReason.html";
        /// <summary>
        /// Invoked with reason code, reason text and comments after a successful OK. Nothing is
        /// called when it is unset.
        /// </summary>
        public Action<string, string, string> OnReasonConfirmed;

        private string _comments;
        public string Comments
        {
            get
            {
                return _comments;
            }
            set
            {
                SetProperty(ref _comments, value);
            }
        }
        /// <summary>
        /// Kept in step with SelectedCode by SetSelectedCode, and null when the code matches no
        /// list entry.
        /// </summary>
        public MLOVEntry SelectedReasonLov { get; set; }
        protected string _selectedCode;

        public string SelectedCode
        {
            get
            {
                return _selectedCode;
            }
            set
            {
                SetSelectedCode(value);
            }
        }
        public List<MLOVEntry> SkipReasonList { get; set; }

        protected MMenuCommand MiOk = new MMenuCommand(EvviRel.AppBase.MApplication.GuiTranslate("ReportSkipReasonViewModel_Ok", "Ok"));
        protected MMenuCommand MiCancel = new MMenuCommand(EvviRel.AppBase.MApplication.GuiTranslate("ReportSkipReasonViewModel_Cancel", "Cancel"));


        public ReportSkipReasonViewModel(SignatureViewModel signatureViewModel)
        {   
            SkipReasonList = new List<MLOVEntry>();
            // Loads the list once, at construction.
            SkipReasonList = MLApplication.MLInstance.LOVManager.GetLov("MONO_MOT", "SIGNATURE_SKIP_REASON", new MOT.Managers.LovParameters(true));
            MiOk.OnEvent.OnEventPre = OnOkPre;
            MiOk.OnEvent.OnEventPost= OnOkPost;
            MiCancel.OnEvent.OnEventPost = OnCancelPost;

        }

        /// <summary>
        /// Resolves the matching entry before storing the code. It then raises a change for
        /// Comments, so bindings that depend on both values are evaluated again.
        /// </summary>
        protected virtual void SetSelectedCode(String value)
        {
            SelectedReasonLov = SkipReasonList.FirstOrDefault(s => s.Code == value);
            SetProperty(ref _selectedCode, value);
            OnPropertyChanged("Comments");
        }

        void OnCancelPost(EvviRel.AppBase.MEvent ev, EvviRel.AppBase.EventResult backresult)
        {
            EvviRel.AppBase.X.XApplication.Instance.BackToPreviousScreen();
        }

        /// <summary>
        /// Cancels with a warning when no reason is resolved, or when reason code "50" has empty
        /// comments. Otherwise it returns OK, which lets the post handler run.
        /// </summary>
        protected virtual EvviRel.AppBase.EventResult OnOkPre(EvviRel.AppBase.MEvent ev)
        {
            if (SelectedReasonLov == null)
            {
                MLApplication.MLInstance.ShowMessage(EvviRel.AppBase.MApplication.Translate("ReportSkipReason_Info", "Info"),
                    EvviRel.AppBase.MApplication.Translate("ReportSkipReason_PleaseSelectaReason", "Please select a reason"), EvviRel.AppBase.MessageType.Warn);
                return EvviRel.AppBase.EventResult.Canceled();
            }
            if (SelectedReasonLov.Code == "50" && Comments.IsNullOrEmpty())
            {
                MLApplication.MLInstance.ShowMessage(EvviRel.AppBase.MApplication.Translate("ReportSkipReason_Info", "Info"),
                    EvviRel.AppBase.MApplication.Translate("ReportSkipReason_PleaseInsertAComment", "Please insert a comment"), EvviRel.AppBase.MessageType.Warn);
                return EvviRel.AppBase.EventResult.Canceled();
            }

            return EvviRel.AppBase.EventResult.OK(null);
        }

        /// <summary>
        /// SelectedReasonLov is non-null here because the pre handler cancels otherwise.
        /// </summary>
        void OnOkPost(EvviRel.AppBase.MEvent ev, EvviRel.AppBase.EventResult backresult)
        {
            if (OnReasonConfirmed != null)
                OnReasonConfirmed(SelectedReasonLov.Code, SelectedReasonLov.Text, Comments);
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.Menus.Add(MiOk);
            xcs.Menus.Add(MiCancel);
        }
    }
}
