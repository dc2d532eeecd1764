/*
 * Builds a read-only page that lists the service contracts attached to a task, one block of
 * labelled values per contract. The base page calls the overrides here to get the title key,
 * script file, footer settings, header and body content. Build creates a single item template and
 * binds it to the ServiceContracts collection, so the template is repeated once for each entry.
 * Each value field reads a property of QrTaskCustomerApplianceContract from the current entry. The
 * bound model must therefore hold objects with those property names.
 */
using MOT.Sql.task.sync;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using static EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility;
using EvviRel.AppBase.UIXView.Renderers.standard;
using System.Collections.Generic;
using System.Web;


namespace MOT.ViewModel.Task
{
    public class MLServiceContractView : BasePage
    {
        public const string HtmlViewConst = "/task/ServiceContract.html";

        public MLServiceContractView() : base()
        {
        }
        public override string SetPageTitle()
        {
            // Returns a dotted key rather than display text.
            return "UIX.mLogistics.MLServiceContractView";
        }
        public override void SetJSFilePath()
        {
            AddJSFilePath("FENTEVEX.ViewModel.Task.MLServiceContractView.js");
        }
        public override FooterConfig SetFooterConfig()
        {
            // Setting NoFooter makes the page render without a footer.
            return new()
            {
                NoFooter = true
            };
        }

        protected override void BuildHeader()
        {
            // The second argument of Translate is the default text for the key, and the translated
            // title is written into the page body as a header.
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("ServiceContract", "Service Contract"), Html.Body);
        }

        /// <summary>
        /// Each label uses a key prefixed ServiceContract_ with a default text. The defaults mix
        /// English and German, so the shown wording depends on the translation tables.
        /// </summary>
        protected override void Build(MainPanel mainPanel)
        {
            mainPanel.Gap = Gap.Normal;
            // The foreach binding repeats the one ListItem for every entry of ServiceContracts, so
            // an empty collection shows no rows. To add a field, add one more LabelText to the
            // row. Date fields go through ToDateString on the unwrapped value. Durations and the
            // amount go through TryJoin with a space and a quoted unit, which is passed as a
            // literal next to the field expression. For example, a ReactionTime of 4 joins to "4
            // h" and an InsuranceAmount of 500 to "500 CHF".
            var innerPanel = new List
            {
                KOBind = KOBuilder.Foreach("ServiceContracts"),
                Gap = Gap.Normal,
                Children =
                {
                    new ListItem(child:
                        UIXBuilder.TextualElementsRow(
                            new LabelText(
                                new Label(NlsStringUIX.Translate("ServiceContract_ContractType", "Product Family"), TypographyColors.BLACK),
                                new TextField(KOHelpers.KoUnwrap<QrTaskCustomerApplianceContract>(x => x.ContractType), color: TypographyColors.DARKGREY)
                            ),
                            new LabelText(
                                new Label(NlsStringUIX.Translate("ServiceContract_ContractNum", "Vertragsnummer"), TypographyColors.BLACK),
                                new TextField(KOHelpers.KoUnwrap<QrTaskCustomerApplianceContract>(x => x.ContractNo), color: TypographyColors.DARKGREY)
                            ),
                            new LabelText(
                                new Label(NlsStringUIX.Translate("ServiceContract_ContractDetails", "Details"), TypographyColors.BLACK),
                                new TextField(KOHelpers.KoUnwrap<QrTaskCustomerApplianceContract>(x => x.Description), color: TypographyColors.DARKGREY)
                            ),
                            new LabelText(
                                new Label(NlsStringUIX.Translate("ServiceContract_ContractRemarks", "Bemerkungen"), TypographyColors.BLACK),
                                new TextField(KOHelpers.KoUnwrap<QrTaskCustomerApplianceContract>(x => x.Remarks), color: TypographyColors.DARKGREY)
                            ),
                            new LabelText(
                                new Label(NlsStringUIX.Translate("ServiceContract_StartOfContract", "Vertrag von"), TypographyColors.BLACK),
                                new TextField(KOHelpers.ToDateString(KOHelpers.KoUnwrap<QrTaskCustomerApplianceContract>(x => x.ContractStart)), color: TypographyColors.DARKGREY)
                            ),
                            new LabelText(
                                new Label(NlsStringUIX.Translate("ServiceContract_EndOfContract", "Vertrag bis"), TypographyColors.BLACK),
                                new TextField(KOHelpers.ToDateString(KOHelpers.KoUnwrap<QrTaskCustomerApplianceContract>(x => x.ContractEnd)), color: TypographyColors.DARKGREY)
                            ),
                            new LabelText(
                                new Label(NlsStringUIX.Translate("ServiceContract_ReactionTime", "Reaktionszeit"), TypographyColors.BLACK),
                                new TextField(KOHelpers.TryJoin(" ", KOHelpers.KoUnwrap<QrTaskCustomerApplianceContract>(x => x.ReactionTime), "'h'"), color: TypographyColors.DARKGREY)
                            ),
                            new LabelText(
                                new Label(NlsStringUIX.Translate("ServiceContract_RecoverTime", "Lösungszeit"), TypographyColors.BLACK),
                                new TextField(KOHelpers.TryJoin(" ", KOHelpers.KoUnwrap<QrTaskCustomerApplianceContract>(x => x.RecoverTime), "'h'"), color: TypographyColors.DARKGREY)
                            ),
                             new LabelText(
                                new Label(NlsStringUIX.Translate("ServiceContract_InsuranceAmount", "Versicherter Betrag"), TypographyColors.BLACK),
                                new TextField(KOHelpers.TryJoin(" ", KOHelpers.KoUnwrap<QrTaskCustomerApplianceContract>(x => x.InsuranceAmount), "'CHF'"), color: TypographyColors.DARKGREY)
                            )
                        )
                    )
                }
            };

            // The list is attached only after all its children are set. Without this call the list
            // is built but never placed on the page.
            mainPanel.AddChild(innerPanel);
        }
    }
}
