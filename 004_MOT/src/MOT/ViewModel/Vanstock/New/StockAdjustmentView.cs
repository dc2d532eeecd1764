/*
 * Lays out the stock adjustment page as one list of rows bound to StockAdjustmentViewModel.
 * Read-only rows show the stock's material key, description, current quantity and serial number,
 * along with Difference and a SerialNumber. The available quantity is the only editable input, and
 * a select offers the reason codes. Several rows carry a Condition, so they render only when the
 * bound value passes the helper check. The header title is the script expression getTitle(), and
 * the page's script is registered in SetJSFilePath.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace MOT.ViewModel.Vanstock.New
{
    public class StockAdjustmentView : BasePage
  {
    /// <summary>
    /// Page path with the same /logistics/new/ prefix that PickingViewModel passes to
    /// CreateWebViewScreen.
    /// </summary>
    public const string HtmlViewConst = "/logistics/new/StockAdjustment.html";

    /// <summary>
    /// The script path is a literal string, so it must match the script's actual name; nothing here
    /// checks that it does.
    /// </summary>
    public override void SetJSFilePath() => this.AddJSFilePath("FENTEVEX.ViewModel.Vanstock.New.StockAdjustmentView.js");

    public override string SetPageTitle() => "InventoryAdjustmentView";

    /// <summary>
    /// The title is the binding expression getTitle(), not a fixed string.
    /// </summary>
    protected override void BuildHeader() => UIXViewUtility.BuildKonomaHeader(new Title("getTitle()", TypographyUtility.TypographyStyle.Heading2), this.Html.Body);

    protected override void Build(MainPanel mainPanel)
    {
      EvviRel.AppBase.UIXView.Panels.List list1 = new EvviRel.AppBase.UIXView.Panels.List();
      // Only this first field sets Style explicitly; the TextFields after it keep their default
      // style.
      list1.Children.Add(new ListItem(new LabelText(new EvviRel.AppBase.UIXView.Elements.Base.Label(NlsStringUIX.Translate("InventoryAdjustment_MaterialKey", "Material Key"), TypographyUtility.TypographyStyle.Paragraph), new TextField()
      {
          Style = TypographyUtility.TypographyStyle.Paragraph,
          KOBind = KOBuilder.Text<StockAdjustmentViewModel>(x => x.StockToAdjust.MaterialMaster.MaterialKey)
      }, LabelTextLayout.row)));
      list1.Children.Add(new ListItem(new LabelText(new EvviRel.AppBase.UIXView.Elements.Base.Label(NlsStringUIX.Translate("InventoryAdjustment_Description", "Description"), TypographyUtility.TypographyStyle.Paragraph), new TextField()
      {
          KOBind = KOBuilder.Text<StockAdjustmentViewModel>(x => x.StockToAdjust.MaterialMaster.Description)
      }, LabelTextLayout.row)));
      list1.Children.Add(new ListItem(new LabelText(new EvviRel.AppBase.UIXView.Elements.Base.Label(NlsStringUIX.Translate("InventoryAdjustment_CurrentQuantity", "Current Quantity"), TypographyUtility.TypographyStyle.Paragraph), new TextField()
      {
          KOBind = KOBuilder.Text<StockAdjustmentViewModel>(x => x.StockToAdjust.Quantity)
      }, LabelTextLayout.row))
      {
        // This row is rendered only when the stock's quantity passes KOHelpers.Any.
        Condition = KOHelpers.Any<StockAdjustmentViewModel>(x => x.StockToAdjust.Quantity)
      });
      list1.Children.Add(new ListItem(new LabelText(new EvviRel.AppBase.UIXView.Elements.Base.Label(NlsStringUIX.Translate("InventoryAdjustment_CurrentSerialNumber", "Current Serial Number"), TypographyUtility.TypographyStyle.Paragraph), new TextField()
      {
          KOBind = KOBuilder.Text<StockAdjustmentViewModel>(x => x.StockToAdjust.SerialNumber)
      }, LabelTextLayout.row))
      {
        // This row is rendered only when the stock's serial number passes IsValidValue.
        Condition = KOHelpers.IsValidValue<StockAdjustmentViewModel>(x => x.StockToAdjust.SerialNumber)
      });
      // The only editable field, bound two-way by the string "AvailableQuantity" instead of a
      // lambda, so renaming that view model property is not caught at compile time. The badge
      // shows the material's unit of measure.
      list1.Children.Add(new ListItem(new LabelInput(new EvviRel.AppBase.UIXView.Elements.Base.Label(NlsStringUIX.Translate("InventoryAdjustment_AvailableQty", "Available Quantity"), TypographyUtility.TypographyStyle.Paragraph), new AppBase.UIXView.Elements.Base.InputField(KOBuilder.Input("AvailableQuantity", KOBindmodeType.twoway), false)
      {
          Badge = new Badge(new TextField(KOHelpers.KoUnwrap<StockAdjustmentViewModel>(x => x.StockToAdjust.MaterialMaster.UnitOfMeasure), TypographyUtility.TypographyStyle.Paragraph))
      })));
      // Difference is read from the view model and shown read-only; this page does not compute it.
      list1.Children.Add(new ListItem(new LabelText(new EvviRel.AppBase.UIXView.Elements.Base.Label(NlsStringUIX.Translate("InventoryAdjustment_Difference", "Difference"), TypographyUtility.TypographyStyle.Paragraph), new TextField()
      {
          KOBind = KOBuilder.Text<StockAdjustmentViewModel>(x => x.Difference)
      }, LabelTextLayout.row)));
      // Binds the view model's own SerialNumber, which is separate from StockToAdjust.SerialNumber
      // above and has its own visibility condition.
      list1.Children.Add(new ListItem(new LabelText(new EvviRel.AppBase.UIXView.Elements.Base.Label(NlsStringUIX.Translate("InventoryAdjustment_SerialNumber", "Serial Number"), TypographyUtility.TypographyStyle.Paragraph), new TextField()
      {
          KOBind = KOBuilder.Text<StockAdjustmentViewModel>(x => x.SerialNumber)
      }, LabelTextLayout.row))
      {
        Condition = KOHelpers.IsValidValue<StockAdjustmentViewModel>(x => x.SerialNumber)
      });
      // The options come from ReasonsList, and the chosen value is written to SelectedReasonCode.
      list1.Children.Add(new ListItem(new AppBase.UIXView.Elements.Composed.LabelSelect(new EvviRel.AppBase.UIXView.Elements.Base.Label(NlsStringUIX.Translate("InventoryAdjustment_Reason", "Reason"), TypographyUtility.TypographyStyle.Paragraph), new EvviRel.AppBase.UIXView.Elements.Base.Select(KOBuilder.LOVSelect<StockAdjustmentViewModel>(x => x.SelectedReasonCode, x => x.ReasonsList)))));
      // The list is attached only after all rows have been added, in the order of the Children.Add
      // calls above.
      mainPanel.AddChild(list1);
    }
  }
}
