/*
 * Builds the stocks list page for StocksListViewModel, binding each control by name to a
 * view-model property through Knockout expressions. The fixed header holds the barcode search
 * input and three selects for qualification, ordering and storage location. The main panel repeats
 * one row per stock in List and shows ErrorMsg below. Clicking a row calls the view model's
 * SelectListItem with the row index, which leads to its selection callback.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Lov;
using MOT.Sql.warehousing;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.Utils;
using static EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility;

namespace MOT.ViewModel.Report.StocksListView {
/// <summary>
/// Ties the page to its HTML file, its script bundle and StocksListViewModel as the bound view
/// model.
/// </summary>
[HtmlView(Html = "/logistics/StocksList.html")]
[View(Path = $"/{nameof(MOT)}/{nameof(ViewModel)}/{nameof(Report)}/{nameof(StocksListView)}/{nameof(StocksListView)}")]
[HeaderExt("<script src=\"http://this.is.fake/js/matdesc.js\"></script> <script src=\"http://this.is.fake/js/barcode.js\"></script>")]
[JSFilesPath("MOT.ViewModel.Report.StocksListView.js")]
[ViewModel(Type = typeof(StocksListViewModel))]
public class StocksListView : BasePage
{
    /// <summary>
    /// The HTML file which is representing this view.
    /// </summary>
    [KOBindable(baseVM = typeof(StocksListViewModel))]
    public const string HtmlViewConst = StocksListViewModel.Html;

    public override string SetPageTitle()
    {
        // Yields the dotted name 'MOT.ViewModel.Report.StocksListView'.
        return nameof(MOT) + '.' + nameof(ViewModel) + '.' + nameof(Report) + '.' + nameof(StocksListView);
    }

    protected override void BuildHeader()
    {
        UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("StocksList_Title", "Materials"), this.Html.Body);
    }

    protected override void BuildMainPanelFixedHeader(ref VerticalPanel fixedHeader)
    {
        // The input writes to SearchFilter and is given ScanSuffix, the suffix the view model
        // strips from the filter before looking up materials.
        fixedHeader.AddChild(new AppBase.UIXView.Elements.Composed.BarcodeLabelInput(
            nameof(StocksListViewModel.SearchFilter),
            nameof(StocksListViewModel.ScanSuffix),
            "Search"
        ));

        // Shown only when the And of a validity check on SelectedMaterialQualification and a
        // GreatThan comparison of the unwrapped MaterialQualificationsList against 1 holds.
        fixedHeader.AddChild(new Select(KOBuilder.LOVSelect<StocksListViewModel>(x => x.SelectedMaterialQualification, x => x.MaterialQualificationsList)) {
          Condition = AppBase.UIXView.KOBinding.JS.And.from(
            KOHelpers.IsValidValue<StocksListViewModel>(x => x.SelectedMaterialQualification),
            new AppBase.UIXView.KOBinding.JS.PValue(KOHelpers.KoUnwrap<StocksListViewModel>(x => x.MaterialQualificationsList)).GreatThan(new AppBase.UIXView.KOBinding.JS.PValue("1")).Evaluate()
          ).Evaluate()
        });

        // Options come from OrderingsList, with Key as the bound value and Description as the
        // label.
        fixedHeader.AddChild(new Select(KOBuilder.Select<StocksListViewModel>(x => x.SelectedOrdering, x => x.OrderingsList, "Key", "Description")));

        // Hidden while ShowStorageLocations is false, which the view model sets for a van stock
        // qualification.
        fixedHeader.AddChild(new Select(KOBuilder.Select<StocksListViewModel>(x => x.SelectedLocationId, x => x.StorageLocations, "Id", "Name1")) {
          Condition = KOHelpers.NameOf<StocksListViewModel>(x => x.ShowStorageLocations)
        });

    }

    protected override void Build(MainPanel mainPanel)
    {
        // Each row shows the key and serial line from GetMaterialKeyAndSerialNr and the
        // description, with quantity and unit of measure in the badge.
        mainPanel.AddChild(
        new List(ListStyle.Navigation, withBorder: false) {
          KOBind = KOBuilder.Foreach<StocksListViewModel>(x => x.List,KOBindmodeType.none),
            Hoverable = true,
            Children = {
              new ListItem(UIXBuilder.InfosAndActionPanel(infos: new VerticalPanel {
                          Children = {
                              new TextField(KOHelpers.Root("GetMaterialKeyAndSerialNr($data)"), TypographyStyle.Label),
                              new TextField(text: KOHelpers.KoUnwrap<IStock>(x => x.MaterialMaster.Description),TypographyStyle.Label)
                          }
                }, action: new Badge(
                  text: new TextField(text: KOHelpers.KoUnwrap<IStock>(x => x.Quantity),TypographyStyle.Label),
                  text2: new TextField(text: KOHelpers.KoUnwrap<IStock>(x => x.MaterialMaster.UnitOfMeasure),TypographyStyle.Label)
                  ) {
                  Variant = BadgeVariant.defaultBadge,
                }
              )) {
                // $index is the row's position in List, which SelectListItem uses to pick the
                // stock.
                KOBind = KOBuilder.MarkingClick(KOHelpers.Root("SelectListItem($index)"))
              }
            }
          }
        );

        // Shows the not-found text the view model sets when List becomes empty.
        mainPanel.AddChild(new TextField(text: KOHelpers.KoUnwrap<StocksListViewModel>(x => x.ErrorMsg)));
    }
}
}
