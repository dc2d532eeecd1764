/*
 * Builds the availability result page for one material as a knockout-bound layout. The fixed
 * header binds the material key and description from the page view model. Build adds a collapsible
 * panel holding a list repeated over ResultList, with a row per storage location, and a fallback
 * text shown when that list is empty. Row bindings read QrAvailabilityCheck fields. The unit of
 * measure in each row is taken from the page root instead.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;

namespace MOT.ViewModel.AvailabilityCheck
{
    /// <summary>
    /// Shows per storage location availability of one material: location name, place layout, phone,
    /// distance, reserved and available quantity.
    /// </summary>
    public class MlAvailabilityCheckResultView : BasePage
    {
        public override void SetJSFilePath()
        {
            // The script path uses its own prefix, which differs from this class's namespace, so
            // it must be kept in step with the script resource by hand.
            this.AddJSFilePath("FENTEVEX.ViewModel.AvailabilityCheck.MlAvailabilityCheckResultView.js");
        }

        public override string SetPageTitle()
        {
            // Returns a fixed key, not a translated string, unlike the header title built in
            // BuildHeader.
            return "MLAvailabilityCheckView";
        }

        protected override void Build(MainPanel mainPanel)
        {
            // Shared binding expression: true when ResultList has entries. It drives both the list
            // and, negated, the "No Material Available" text, so exactly one of the two is shown.
            string resultHasValues = KOHelpers.Any<MlAvailabilityCheckResultViewModel>(x => x.ResultList);

            MainPanel main = mainPanel;
            // The panel title is translated with "Materials" as fallback. The list and the
            // empty-result text are its only children, and exactly one of them is visible at a
            // time.
            CollapsablePanel collapsable = new(NlsStringUIX.Translate("AvailabilityCheckResponseView_Materials", "Materials"))
            {
                Children =
                {
                    new List()
                    {
                        // The list item is a template repeated per ResultList entry through the
                        // foreach binding, so bindings inside it resolve against a
                        // QrAvailabilityCheck row, not the page view model.
                        Children =
                        {
                            new ListItem()
                            {
                                // The info side stacks the location name, the place layout and the
                                // phone. The layout field appears only when IsValidValue accepts
                                // it. The phone is a tel hyperlink whose text falls back to "--"
                                // when empty. The distance and reserved badges appear only when
                                // their own value passes the PValue evaluation. The quantity badge
                                // has no condition, so it is present in every row. Its unit comes
                                // through KoUnwrappedRoot because the foreach context here is the
                                // row, not the page view model.
                                Children =
                                {
                                    UIXBuilder.InfosAndActionPanel(
                                        new VerticalPanel()
                                        {
                                            Children =
                                            {
                                                new Label( KOHelpers.KoUnwrap<Sql.logistics.QrAvailabilityCheck>(x => x.SlName ), TypographyUtility.TypographyStyle.Smallest),
                                                new TextField() { KOBind = KOBuilder.Text<Sql.logistics.QrAvailabilityCheck>(x => x.FixedPlaceLayout), Condition = KOHelpers.IsValidValue<Sql.logistics.QrAvailabilityCheck>(x => x.FixedPlaceLayout)},
                                                new Hyperlink(Hyperlink.HyperlinkType.tel, KOHelpers.KoUnwrap<Sql.logistics.QrAvailabilityCheck>(x => x.Phone), KOHelpers.FillIfEmptyTxt<Sql.logistics.QrAvailabilityCheck>(x => x.Phone, "--"), iconProperty: IconType.Phone)
                                            }
                                        },
                                        new HorizontalPanel()
                                        {
                                            Children =
                                            {
                                                new Badge(BadgeVariant.informational, new TextField(KOHelpers.KoUnwrap<Sql.logistics.QrAvailabilityCheck>(x => x.Distance), TypographyUtility.TypographyStyle.Paragraph), new TextField( NlsStringUIX.Translate("VanStockNew_KM","KM"), TypographyUtility.TypographyStyle.Paragraph) )
                                                { Condition = new PValue(KOHelpers.KoUnwrap<Sql.logistics.QrAvailabilityCheck>(x => x.Distance)).Evaluate() },
                                                new Badge(BadgeVariant.critical, new TextField( KOHelpers.KoUnwrap<Sql.logistics.QrAvailabilityCheck>(x=>x.ReservedQuantity), TypographyUtility.TypographyStyle.Paragraph), new TextField( NlsStringUIX.Translate("VanStockNew_Reserved", "RES"), TypographyUtility.TypographyStyle.Paragraph) ) 
                                                { Condition = new PValue(KOHelpers.KoUnwrap<Sql.logistics.QrAvailabilityCheck>(x => x.ReservedQuantity)).Evaluate() },
                                                new Badge(BadgeVariant.success, new TextField( KOHelpers.KoUnwrap<Sql.logistics.QrAvailabilityCheck>(x=>x.Quantity) , TypographyUtility.TypographyStyle.Paragraph), new TextField(KOHelpers.KoUnwrappedRoot<MlAvailabilityCheckResultViewModel>(x => x.MaterialMaster!.UnitOfMeasure), TypographyUtility.TypographyStyle.Paragraph) )
                                            }
                                        }
                                    )
                                }
                            }
                        }
                        ,Condition = resultHasValues
                        ,KOBind = KOBuilder.Foreach<MlAvailabilityCheckResultViewModel>(x => x.ResultList)
                    },
                    new TextField(NlsStringUIX.Translate("AvailabilityCheckResponseView_NoMaterialAvailable", "No Material Available"), TypographyUtility.TypographyStyle.Meta)
                        { Condition = new PValue(resultHasValues).Negate().Evaluate() }
                }
            };
            // The panel is added once, after the whole element tree has been built in the
            // initializer.
            main.AddChild(collapsable);
        }

        protected override void BuildHeader()
        {
            // The header title falls back to "Availability Check" and is rendered into the page
            // body.
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("AvailabilityCheckResponseView_Title", "Availability Check"), Html.Body);
        }


        /// <summary>
        /// fixedHeader arrives by ref, but this method only appends children and never replaces the
        /// reference.
        /// </summary>
        protected override void BuildMainPanelFixedHeader(ref VerticalPanel fixedHeader)
        {
            // The header fields read MaterialMaster with a null-forgiving operator; the view
            // expects the view model to have it set before rendering.
            fixedHeader.AddChild(new LabelText(new Label(NlsStringUIX.Translate("AvailabilityCheckResponseView_MaterialKey", "Material"), TypographyUtility.TypographyStyle.Smallest), new TextField(KOHelpers.KoUnwrap<MlAvailabilityCheckResultViewModel>(x => x.MaterialMaster!.MaterialKey), TypographyUtility.TypographyStyle.Paragraph)));
            // This row uses the same LabelText pattern as the key row above it: a smallest-style
            // translated label paired with a paragraph-style value. Both values are bound to the
            // page view model, not to a result row.
            fixedHeader.AddChild(new LabelText(new Label(NlsStringUIX.Translate("AvailabilityCheckResponseView_MaterialDescription", "Description"), TypographyUtility.TypographyStyle.Smallest), new TextField(KOHelpers.KoUnwrap<MlAvailabilityCheckResultViewModel>(x => x.MaterialMaster!.Description), TypographyUtility.TypographyStyle.Paragraph)));

        }
    }
}
