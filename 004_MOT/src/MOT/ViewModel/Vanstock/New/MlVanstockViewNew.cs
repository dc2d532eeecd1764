/*
 * Builds the stock page of a vehicle from UI elements bound to MlVanstockViewModelNew, and to each
 * IStock row, through KOBuilder and KOHelpers expressions. The header shows a translated title
 * with the license plate as subtitle. The fixed header holds a barcode input and three selects,
 * and the main panel holds a lazily loaded stock list followed by an error text. List items call
 * the script functions SelectStock, GetMaterialQty and OpenAdditionalMaterialInfos. Scripts reach
 * the page through HeaderExt and the resource registered in SetJSFilePath.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using MOT.Communication.Datatypes.Lov;
using MOT.Storage.OM;
using MOT.Sql.warehousing;
using MOT.ViewModel.Report;

namespace MOT.ViewModel.Vanstock.New;

/// <summary>
/// The Main View Logic Class (actual View) only contains the definition of the visual UI elements
/// </summary>
public class MlVanstockViewNew : BasePage
{
    public MlVanstockViewNew()
    {
        // Adds two extra script includes to the page head, next to the resource that SetJSFilePath
        // registers.
        HeaderExt = "<script src=\"http://this.is.fake/js/matdesc.js\"></script> <script src=\"http://this.is.fake/js/barcode.js\"></script>";
    }

    /// <inheritdoc />
    public override void SetJSFilePath()
    {
        base.AddJSFilePath("FENTEVEX.ViewModel.Vanstock.New.MlVanstockViewNew.js");
    }

    /// <inheritdoc />
    public override string SetPageTitle()
    {
        return "UIX.Vanstock.New";
    }

    /// <inheritdoc />
    protected override void BuildHeader()
    {
        // The title is translated under the key VanStockNew_Title, with "Stock" as fallback text.
        var header = UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("VanStockNew_Title", "Stock"), Html.Body);
        var subTextField = new TextField
        {
            KOBind = KOBuilder.Text<MOT.Storage.OM.Vanstock>(x => x.LicensePlateNr, null, default(KOBindmodeType)),

            Condition = And.from("!" + KOHelpers.KoUnwrap<MlVanstockViewModelNew>(x => x.ShowStorageLocations), KOHelpers.IsValidValue<MOT.Storage.OM.Vanstock>(x => x.LicensePlateNr) ?? "").Evaluate()
        };
        header.SetSubTitle(subTextField);
    }

    /// <inheritdoc />
    protected override void BuildMainPanelFixedHeader(ref VerticalPanel fixedHeader)
    {
        // The barcode input binds to Filter and ScanSuffix. The fixed header then shows the
        // qualification select, the ordering select and the location select, in that order.
        var scanInputBox = UIXBuilder.BarcodeLabelInput("Filter", "ScanSuffix", "Search");
        fixedHeader.AddChild(scanInputBox);
        AddMaterialQualificationsSelect(fixedHeader);
        AddOrderingListSelect(fixedHeader);
        AddStorageLocationsSelect(fixedHeader);
    }

    /// <inheritdoc />
    protected override void Build(MainPanel mainPanel)
    {
        AddMaterialsList(mainPanel);
        // Placed after the list, so errors show below the stock entries.
        mainPanel.AddChild(new TextField { KOBind = KOBuilder.Text<MlVanstockViewModelNew>(x => x.ErrorMsg) });
    }

    private void AddMaterialsList(IPanel mainPanel)
    {
        // Loads lazily and repeats one ListItem for each entry in the view model's Stock.
        var list = new List(ListStyle.None, lazyLoading: true)
        {
            Hoverable = true,
            KOBind = KOBuilder.Foreach<MlVanstockViewModelNew>(x => x.Stock)
        };
        list.Children.Add(new ListItem
        {
            KOBind = KOBuilder.MarkingClick("SelectStock($data)")
                .AddCSS("activerow", "$root.SelectedStockId() == Id()"),
            Children =
            {
                UIXBuilder.InfosAndActionPanel(
                    new VerticalPanel
                    {
                        Children =
                        {
                            UIXBuilder.TextualElementsRow(
                                new TextField
                                {
                                    Style = TypographyUtility.TypographyStyle.Paragraph,
                                    KOBind = KOBuilder.Text<IStock>(x => x.MaterialMaster.MaterialKey)
                                },
                                new TextField
                                {
                                    Condition = KOHelpers.IsValidValue<IStock>(x => x.SerialNumber),
                                    KOBind = KOBuilder.Text<IStock>(x => x.SerialNumber)
                                },
                                new TextField
                                {
                                    Condition = KOHelpers.IsValidValue<IStock>(x => x.FixedPlaceLayout),
                                    KOBind = KOBuilder.Text<IStock>(x => x.FixedPlaceLayout)
                                }
                            ),
                            new TextField
                            {
                                KOBind = KOBuilder.Text<IStock>(x => x.MaterialMaster.Description)
                            }
                        }
                    },
                    new HorizontalPanel
                    {
                        Children =
                        {
                            new Badge(BadgeVariant.defaultBadge,
                                      new TextField { KOBind = KOBuilder.Text("GetMaterialQty($data)", default(KOBindmodeType)) }, null),
                            new Icon(IconType.Info)
                                   {KOBind = KOBuilder.Click("OpenAdditionalMaterialInfos($data)").AddStopBubble()}
                        }
                    },
                    null)
            }
        });
        mainPanel.AddChild(list);
    }

    /// <summary>
    /// Adds the storage location select, shown only when storage locations are to be shown
    /// </summary>
    /// <param name="mainPanel"></param>
    private void AddStorageLocationsSelect(IPanel mainPanel)
    {
        // Shown only while ShowStorageLocations is true. Each location's Id is stored in
        // SelectedLocationId, and Name1 is the visible text.
        mainPanel.AddChild(new Select
        {
            Condition = KOHelpers.KoUnwrap<MlVanstockViewModelNew>(x => x.ShowStorageLocations),
            KOBind = KOBuilder.Select<MlVanstockViewModelNew, StorageLocation>(x => x.SelectedLocationId,
                x => x.StorageLocations, y => y.Id, y => y.Name1)
        });
    }

    /// <summary>
    /// Adds the ordering dropdown
    /// </summary>
    /// <param name="mainPanel"></param>
    private void AddOrderingListSelect(IPanel mainPanel)
    {
        // Always shown. The option value is Ordering.Key, which goes into SelectedOrdering, and
        // Description is the visible label.
        mainPanel.AddChild(new Select
        {
            KOBind = KOBuilder.Select<MlVanstockViewModelNew, Ordering>(x => x.SelectedOrdering, x => x.OrderingsList,
                x => x.Key, y => y.Description)
        });
    }

    /// <summary>
    /// Hidden while MaterialQualificationsList is empty. The entry's Code is stored in
    /// SelectedMaterialQualification and Text is displayed.
    /// </summary>
    private void AddMaterialQualificationsSelect(IPanel mainPanel)
    {
        mainPanel.AddChild(new Select
        {
            Condition = KOHelpers.IsNotEmptyArray<MlVanstockViewModelNew>(x => x.MaterialQualificationsList),
            KOBind = KOBuilder.Select<MlVanstockViewModelNew, MLOVEntry>(x => x.SelectedMaterialQualification,
                x => x.MaterialQualificationsList, y => y.Code, y => y.Text)
        });
    }
}
