/*
 * Builds an additional-information page with two collapsible sections bound to
 * AdditionalMaterialInfosViewModel. The first section is shown only when the view model's
 * OrderInfo passes KOHelpers.IsValidValue, and it renders an InfoLines collection with a foreach
 * binding, one label/value row per element. The second section uses a with-binding on
 * MaterialMaster, so the field expressions built in _buildMatInfos and _buildUnitPrice resolve
 * against an IMaterialMaster. Both builder methods are virtual, so a subclass can change the
 * material rows or the price line without rebuilding the panels.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using MOT.Communication.Datatypes.Warehousing.Materials;

namespace MOT.ViewModel.Vanstock.New
{
    public class AdditionalMaterialInfosView : EvviRel.AppBase.UIXView.BasePage
    {
        /// <summary>
        /// Same path string as the view model's STACKMARK.
        /// </summary>
        public const string HtmlConst = "/logistics/new/AdditionalMaterialInfo.html";
        
        public override void SetJSFilePath()
        {
            // The script name comes from the type's full name plus ".js", so renaming the class or
            // moving it to another namespace changes which script file is requested.
            AddJSFilePath(typeof(AdditionalMaterialInfosView).FullName + ".js");
        }

        public override string SetPageTitle()
        {
            // The title is the raw full type name, not a translated text; the visible heading is
            // set separately in BuildHeader.
            return typeof(AdditionalMaterialInfosView).FullName;
        }

        protected override void Build(MainPanel mainPanel)
        {
            mainPanel.AddChild(
                new CollapsablePanel(new Label(NlsStringUIX.Translate("AdditionalMaterialInfo_OrderInfo", "Order Info"), TypographyUtility.TypographyStyle.Heading2), false, false)
                {
                    // Only the IStock constructor of the view model sets OrderInfo, so a view
                    // model built from a material master alone leaves it unset.
                    Condition = KOHelpers.IsValidValue<AdditionalMaterialInfosViewModel>(x => x.OrderInfo),
                    Children =
                    {
                        new List()
                        {
                            // Each InfoLines element is bound as $data and indexed by position:
                            // $data[0] supplies the heading label and $data[1] the value, with
                            // "--" shown when the value is empty.
                            KOBind = KOBuilder.Foreach("InfoLines"),
                            Children =
                            {
                                new ListItem(new LabelText(new Label("$data[0]", TypographyUtility.TypographyStyle.Heading2), 
                                    new TextField(KOHelpers.FillIfEmptyTxt("$data[1]", "--"), TypographyUtility.TypographyStyle.Paragraph)))
                            }
                        }
                    }
                });
            
            
            mainPanel.AddChild(
                new CollapsablePanel(new Label(NlsStringUIX.Translate("AdditionalMaterialInfo_MaterialMasterInfo", "Material Master Info"), TypographyUtility.TypographyStyle.Heading2), false, false) 
                { 
                    // The with-binding makes MaterialMaster the binding context, so the
                    // IMaterialMaster lambdas inside _buildMatInfos refer to its members rather
                    // than to the view model root.
                    KOBind = KOBuilder.With<AdditionalMaterialInfosViewModel>(x => x.MaterialMaster), 
                    Children = 
                    { 
                        _buildMatInfos()
                    }
                }); 
        }

        /// <summary>
        /// Each row pairs a translated heading with a bound value that falls back to "--" when
        /// empty; StockOnly is a flag rendered as yes/no text, and the unit price row is appended
        /// last.
        /// </summary>
        protected virtual List _buildMatInfos()
        {
            return new List()
                .AddChild(new LabelText(
                    new Label(NlsStringUIX.Translate("AdditionalMaterialInfo_MaterialKey", "Material Key"), TypographyUtility.TypographyStyle.Heading2), 
                    new TextField(KOHelpers.FillIfEmptyTxt<IMaterialMaster>(x => x.MaterialKey, "--"), TypographyUtility.TypographyStyle.Paragraph)
                    ))
                .AddChild(new LabelText(new Label(NlsStringUIX.Translate("AdditionalMaterialInfo_Description", "Description"), TypographyUtility.TypographyStyle.Heading2), 
                    new TextField(KOHelpers.FillIfEmptyTxt<IMaterialMaster>(x => x.Description, "--"), TypographyUtility.TypographyStyle.Paragraph)
                    ))
                .AddChild(new LabelText(new Label(NlsStringUIX.Translate("AdditionalMaterialInfo_UnitOfMeasure", "Unit of Measure"), TypographyUtility.TypographyStyle.Heading2), 
                    new TextField(KOHelpers.FillIfEmptyTxt<IMaterialMaster>(x => x.UnitOfMeasure, "--"), TypographyUtility.TypographyStyle.Paragraph)
                    ))
                .AddChild(new LabelText(new Label(NlsStringUIX.Translate("AdditionalMaterialInfo_ExternalId2", "ExternalId2"), TypographyUtility.TypographyStyle.Heading2), 
                    new TextField(KOHelpers.FillIfEmptyTxt<IMaterialMaster>(x => x.ExternalId2, "--"), TypographyUtility.TypographyStyle.Paragraph)
                    ))
                .AddChild(new LabelText(new Label(NlsStringUIX.Translate("AdditionalMaterialInfo_StockOnly", "Stock only"), TypographyUtility.TypographyStyle.Heading2), 
                    new TextField(KOHelpers.ToYesOrNot<IMaterialMaster>(x => x.StockOnly), TypographyUtility.TypographyStyle.Paragraph)
                    ))
                .AddChild(_buildUnitPrice());
        }

        /// <summary>
        /// The price is formatted to two decimals and joined to the currency with a space, so
        /// Unitprice 12.5 with PriceCurrency "EUR" displays as "12.50 EUR".
        /// </summary>
        protected virtual LabelText _buildUnitPrice()
        {
            return new LabelText(
                new Label(NlsStringUIX.Translate("AdditionalMaterialInfo_Unitprice", "Unitprice"), TypographyUtility.TypographyStyle.Heading2), 
                new TextField(
                    KOHelpers.TryJoin(" ", new string[]
                    {
                        KOHelpers.ToFixed<IMaterialMaster>(2, x => x.Unitprice),
                        KOHelpers.KoUnwrap<IMaterialMaster>(x => x.PriceCurrency)
                    }),
                    TypographyUtility.TypographyStyle.Paragraph)
                );
        }

        protected override void BuildHeader()
        {
            // The translated title is rendered into the page body as the header.
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("AdditionalMaterialInfo_Title", "Additional Information"), base.Html.Body);
        }
    
    }
}
