/*
 * Builds the server-side markup for a stock movement page whose elements are tied by KO bindings
 * to MLVanstockMovementViewModelNew. The fixed header holds a collapsible material panel with the
 * selected stock's description and quantity, a numeric quantity input, movement type selects and a
 * filter field whose search icon calls Search. The main panel lists the available storage
 * locations, and clicking a row calls the root model's SetSelectedStorageLocationId. Subclasses
 * can change the row contents and the selects by overriding the two protected virtual builders.
 */
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
namespace MOT.ViewModel.Vanstock.New
{
    using System.Collections.Generic;
    using System.Linq;
    using AppBase.UIXView.Elements.Base;
    using AppBase.UIXView.KOBinding;
    using AppBase.UIXView.KOBinding.JS;
    using EvviRel.AppBase.UIXView;
    using EvviRel.AppBase.UIXView.Elements.Base;
    using EvviRel.AppBase.UIXView.Elements.Composed;
    using EvviRel.AppBase.UIXView.KOBinding;
    using EvviRel.AppBase.UIXView.Panels;
    using EvviRel.AppBase.UIXView.Panels.FlexPanel;
    using EvviRel.AppBase.UIXView.Renderers.standard;
    using MOT.Sql.warehousing;

    public class MLVanstockMovementViewNew : BasePage
    {
        public const string HtmlViewConst = "/logistics/new/StockMovement.html";

        public MLVanstockMovementViewNew()
            : base()
        {
        }

        public override void SetJSFilePath()
        {
            // The script name is built from nameof parts, giving
            // "MOT.ViewModel.Vanstock.New.MLVanstockMovementViewNew.js", so renaming these
            // namespaces or the class also changes the file the page loads.
            this.AddJSFilePath(nameof(MOT) + "." + nameof(ViewModel) + "." + nameof(Vanstock) + "." + nameof(New) + "." + nameof(MLVanstockMovementViewNew) + ".js");
        }

        public override string SetPageTitle()
        {
            // Returns a key, "UIX.Vanstock.New.MLVanstockMovementViewNew", rather than display
            // text.
            return "UIX." + nameof(Vanstock) + "." + nameof(New) + "." + nameof(MLVanstockMovementViewNew);
        }

        protected override void Build(MainPanel mainPanel)
        {
            // The list renders only when AvailableStorageLocations has at least one entry. The
            // one-way foreach repeats the child template for each location, and the rows never
            // write back to the collection.
            var list = new List(ListStyle.Navigation, true)
            {
                Hoverable = true,
                Condition = new PValue(KOHelpers.Any<MLVanstockMovementViewModelNew>(x => x.AvailableStorageLocations))
                    .Evaluate(),
                KOBind = KOBuilder.Foreach<MLVanstockMovementViewModelNew>(
                    x => x.AvailableStorageLocations,
                    KOBindmodeType.oneway),
            };

            // This single item is the template repeated by the foreach binding; its click calls
            // the root view model's SetSelectedStorageLocationId, because inside the loop the binding
            // context is the row itself.
            list.Children.Add(
                new ListItem()
                {
                    KOBind = KOBuilder.MarkingClick(KOHelpers.Root(
                        nameof(MLVanstockMovementViewModelNew.SetSelectedStorageLocationId))),
                    Children = this._listItemBuild().ToList(),
                }
            );

            mainPanel.AddChild(list);
        }

        /// <summary>
        /// Each element built here is evaluated against a single location row, so property paths
        /// such as LicensePlateNr resolve on that row and not on the page view model.
        /// </summary>
        protected virtual List<IElement> _listItemBuild()
        {
            // The condition is a client-side expression that checks whether the current row
            // defines LicensePlateNr.
            PValue c = new PValue("typeof LicensePlateNr !== 'undefined'");

            return new List<IElement>()
            {
                new VerticalPanel()
                {
                    Children =
                    {
                        new TextField(KOHelpers.KoUnwrap<QrVanStock>(x => x.LicensePlateNr),
                            TypographyUtility.TypographyStyle.Paragraph)
                        {
                            // With the negated condition on the next field, exactly one label
                            // shows: the license plate when the row has one, otherwise Name1.
                            // AttachedResourceName has no condition and always shows.
                            Condition = c.Evaluate(),
                        },
                        new TextField(KOHelpers.KoUnwrap<QrVanStock>(x => x.Name1),
                            TypographyUtility.TypographyStyle.Paragraph)
                        {
                            Condition = c.Negate().Evaluate(),
                        },
                        new TextField(KOHelpers.KoUnwrap<QrVanStock>(x => x.AttachedResourceName),
                            TypographyUtility.TypographyStyle.Paragraph),
                    },
                },
            };
        }

        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(
                NlsStringUIX.Translate("StockMovement_Title", "Move Stock"),
                this.Html.Body);
        }

        protected override void BuildMainPanelFixedHeader(ref VerticalPanel fixedHeader)
        {
            // The material details go into the fixed header rather than the main panel, so they
            // stay separate from the location list.
            fixedHeader.AddChild(this._itemBuilder());
        }

        private CollapsablePanel _itemBuilder()
        {
            CollapsablePanel panel = new CollapsablePanel(
                NlsStringUIX.Translate("StockMovement_MaterialDetails", "Material Details"),
                null, false, false);

            // Both sides read through SelectedStock, so they show values only once the view model
            // has a selected stock. The description goes on the left and the quantity, inside a
            // warning badge, on the right.
            panel.Children.Add(
                UIXBuilder.LeftRightInfoPanel(
                    new IElement[]
                    {
                        new LabelText(
                            new Label(NlsStringUIX.Translate("StockMovement_SelectedMaterial", "Selected Material"), TypographyUtility.TypographyStyle.Paragraph),
                            new TextField()
                            {
                                KOBind = KOBuilder.Text<MLVanstockMovementViewModelNew>(
                                    x => x.SelectedStock.MaterialMaster.Description)
                            }),
                    },
                    new IElement[]
                    {
                        new Badge(
                            BadgeVariant.warning,
                            new TextField(
                                NlsStringUIX.Translate("StockMovement_ActualQuantity", "Actual Quantity"),
                                TypographyUtility.TypographyStyle.Paragraph),
                            new TextField()
                            {
                                KOBind = KOBuilder.Text<MLVanstockMovementViewModelNew>(x => x.SelectedStock.Quantity)
                            }),
                    }
                    ));
            // The number input type makes the browser offer numeric entry; the value binds two-way
            // to QuantityToMove.
            panel.Children.Add(new LabelInput(
                new Label(NlsStringUIX.Translate("StockMovement_QuantityToMove", "Quantity to Move"), TypographyUtility.TypographyStyle.Paragraph),
                KOBuilder.Input<MLVanstockMovementViewModelNew>(x => x.QuantityToMove), false, InputType.Number)
            {
                FloatingLabel = true,
            });

            panel.AddChildren(this._addingSelects());

            // Filter and Search are bound by plain string names instead of lambdas, so a rename on
            // the view model is not caught at compile time.
            panel.AddChild(
                new InputField(KOBuilder.Input("Filter"), false)
                {
                    Icon = new Icon(IconType.Search)
                        {
                            KOBind = KOBuilder.Click("Search"),
                        },
                    IconPosition = PositionEnum.trailing,
                }
            );

            return panel;
        }

        protected virtual List<Select> _addingSelects()
        {
            return new List<Select>()
            {
                new Select()
                {
                    // The select is shown only when MovementTypes is a valid value and also has at
                    // least one entry. Its options come from MovementTypes, and the chosen one is
                    // stored in SelectedMovementType.
                    Condition = And.@from(
                        new PValue(KOHelpers.IsValidValue<MLVanstockMovementViewModelNew>(x => x.MovementTypes))
                        , new PValue(KOHelpers.Any<MLVanstockMovementViewModelNew>(x => x.MovementTypes))
                    ).Evaluate(),
                    KOBind = KOBuilder.LOVSelect<MLVanstockMovementViewModelNew>(x => x.SelectedMovementType, x => x.MovementTypes),
                },
            };
        }
    }
}
