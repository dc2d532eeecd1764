/*
 * Builds the signature-capture page: a header bound to the view model's title, an optional advice
 * text, a canvas inside a container that fills the panel, and a list of signer fields. Each
 * optional element carries a knockout condition on a SignatureViewModel observable, so visibility
 * is decided in the page at run time rather than when the page is built. The constructor puts
 * script tags into the page header, and SetJSFilePath adds a script named after this class.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using MOT.ViewModel.Report;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using MOT.Communication.Datatypes.Report;
using AppBase.UIXView.Elements.Composed;
using AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace MOT.ViewModel.Report
{
    public class SignatureView : BasePage
    {
        /// <summary>
        /// Page path returned by SignatureViewModel.GetHtml when the view model has no form
        /// attached.
        /// </summary>
        public const string HtmlViewConst = "/task/report/Signature.html";

        /// <summary>
        /// HeaderExt is written once here, so each page built from this view carries both script
        /// tags in its header.
        /// </summary>
        public SignatureView()
        {
            // inject <script src="http://this.is.fake/js/signature.js"></script> from server: injection is needed as webview might be unable to load js file from the binary
            HeaderExt = "<script src='http://this.is.fake/js/signature.js'></script>" + "<script src='http://this.is.fake/js/jquery-1.10.2.js'></script>";
        }

        public override string SetPageTitle()
        {
            // Returns a key string rather than a translated title; the visible header text comes
            // from the bound Title in BuildHeader.
            return "UIX.mLogistics.SignatureView";
        }

        public override void SetJSFilePath()
        {
            // The path is derived from the full type name, so moving or renaming this class
            // changes which script file is requested.
            AddJSFilePath(typeof(SignatureView).FullName + ".js");
        }

        protected override void BuildHeader()
        {
            // The header text is bound to the Title observable, so it follows whatever the view
            // model holds rather than a fixed string.
            UIXViewUtility.BuildKonomaHeader(KOBuilder.Text<SignatureViewModel>(x => x.Title), Html.Body);
        }

        protected override void Build(MainPanel mainPanel)
        {
            // The advice text
            mainPanel
                .AddChild(new LabelText(new Label(NlsStringUIX.Translate("Signature_Advice", "Advice"),
                            TypographyUtility.TypographyStyle.Paragraph),
                        new TextField(KOHelpers.NameOf<SignatureViewModel>(x => x.SignAdvice),
                            TypographyUtility.TypographyStyle.Paragraph))
                    { Condition = KOHelpers.KoUnwrap<SignatureViewModel>(x => x.SignAdviceVisible) });

            // The container and canvas use fixed ids, so anything that looks them up by id depends
            // on these strings staying unchanged.
            mainPanel
                .AddChild(new VerticalPanel
                {
                    Id = "canvas-container",
                    Fit = true,
                    Children =
                    {
                        new Canvas
                        {
                            Id = "newSignature"
                        }
                    }
                });

            // In this implementation the validation is made at app level(using the ValidateSignature wherever the Signature element is declared

            var signatorNameVisible = KOHelpers.KoUnwrap<SignatureViewModel>(x => x.SignatorNameVisible);
            // Both flags are unwrapped once and shared by the two signer-name items below, which
            // keeps their conditions consistent.
            var signatorReadOnly = KOHelpers.KoUnwrap<SignatureViewModel>(x => x.SignatorReadOnly);
            // The two signer-name items are mutually exclusive: read-only text when
            // SignatorNameVisible and SignatorReadOnly are both true, an editable input when
            // SignatorNameVisible is true and SignatorReadOnly is false, and neither when
            // SignatorNameVisible is false.
            mainPanel
                .AddChild(new List(ListStyle.None, false)
                    {
                        // When SignatorNameVisible = true (= defined in configuration) and SignatorReadOnly = false ===> hide Signer Name list element
                        Children =
                        {
                            new ListItem(new LabelText(new Label(NlsStringUIX.Translate("Signature_Name", "Signer Name"),
                                    TypographyUtility.TypographyStyle.Paragraph),
                                new TextField(KOHelpers.NameOf<SignatureViewModel>(x => x.SignatorName),
                                    TypographyUtility.TypographyStyle.Paragraph))
                            ) { Condition = And.from(signatorNameVisible, signatorReadOnly).Evaluate()},

                            // When SignatorNameVisible = true (= defined in configuration) and SignatorReadOnly = false ===> show input field for signer name
                            new ListItem(new LabelInput(
                                    new Label(NlsStringUIX.Translate("Signature_Name", "Signer Name"), TypographyUtility.TypographyStyle.Paragraph),
                                    new InputField(KOBuilder.Input<SignatureViewModel>(x => x.SignatorName), false, InputType.Text)))
                            {
                                // The read-only flag is negated here, which is the only difference
                                // from the text item's condition above.
                                Condition = And.from(new PValue(signatorNameVisible), new PValue(signatorReadOnly).Negate()).Evaluate()
                            },
                            new ListItem(new LabelSelect(
                                    new Label(NlsStringUIX.Translate("Signature_Type", "Signer Type"), TypographyUtility.TypographyStyle.Paragraph) { LabelKOBind = KOBuilder.CssCritical(KOHelpers.StringNullOrEmpty<SignatureViewModel>(x => x.SignatureType)) }, 
                                    new Select(KOBuilder.LOVSelect<SignatureViewModel>(x => x.SignatureType, x => x.SignatureTypes)))

                            ) { Condition = new PValue(KOHelpers.KoUnwrap<SignatureViewModel>(x => x.SignatureTypes)).GreatThan(new PValue("1")).Evaluate() },
                            new ListItem(new Checkbox(
                                new Label(NlsStringUIX.Translate("Signature_Email", "Email"), TypographyUtility.TypographyStyle.Paragraph),
                                KOHelpers.NameOf<SignatureViewModel>(x => x.SendEmail)))
                            { Condition = KOHelpers.KoUnwrap<SignatureViewModel>(x => x.EnableSendEmail) },
                            new ListItem(new LabelInput(
                                    new Label(NlsStringUIX.Translate("Signature_Email", "Email Address"), TypographyUtility.TypographyStyle.Paragraph) { LabelKOBind = KOBuilder.CssCritical(KOHelpers.StringNullOrEmpty<SignatureViewModel>(x => x.SendEmailValid)) },
                                    new InputField(KOBuilder.Input<SignatureViewModel>(x => x.SendEmailAddress), false, InputType.Text)))
                            {
                                // The address field is shown only while the email checkbox is
                                // ticked, and its label's critical styling is bound to
                                // SendEmailValid.
                                Condition = KOHelpers.KoUnwrap<SignatureViewModel>(x => x.SendEmail)
                            }
                        }
                    }
                );
        }
    }
}
