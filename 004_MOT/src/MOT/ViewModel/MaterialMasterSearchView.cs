/*
 * Builds a material search page as a tree of UI elements whose Knockout bindings point at members
 * of MaterialMasterSearchViewModel and at functions called on $root. The fixed header holds the
 * filter controls: a barcode-capable filter input, a remote-search button, two optional filter
 * checkboxes and an ordering select. The main panel holds a list that repeats one row per entry in
 * Materials. Each row either ticks a material or selects it, depending on AllowAdding. The header
 * title falls back to a translated default when no custom title is set. The file also defines an
 * event-args type that carries a material id and its object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Styles;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using static EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility;

namespace MOT.ViewModel
{
    public class MaterialMasterSearchView : EvviRel.AppBase.UIXView.BasePage
    {
        public const string HtmlConst = "/logistics/MaterialMasterSearchView.html";

        public MaterialMasterSearchView():base()
        {
            // HeaderExt adds two external script tags to the page head, on top of the script
            // registered in SetJSFilePath.
            HeaderExt = "<script src=\"http://this.is.fake/js/barcode.js\"></script><script src=\"http://this.is.fake/js/loMobiscroll.js\"></script>";
        }

        public override void SetJSFilePath()
        {
            // The script is named after this class's namespace and name, and bindings such as
            // CheckMaterialById are called as functions on $root.
            AddJSFilePath("MOT.ViewModel.MaterialMasterSearchView.js");
        }

        public override string SetPageTitle() => "MaterialMasterSearchView";

        protected override void BuildMainPanelFixedHeader(ref VerticalPanel fixedHeader)
        {
            BuildFilteringPanel(fixedHeader);
        }

        protected override void Build(MainPanel mainPanel)
        {
            BuildMaterialsPanel(mainPanel);
        }

        /// <summary>
        /// The list is bound with foreach over Materials, so inside a row $data and xx are a single
        /// material and $root is the page view model.
        /// </summary>
        private void BuildMaterialsPanel(MainPanel mainPanel)
        {
            mainPanel.AddChild(new List
            {
                Hoverable = true,
                KOBind = KOBuilder.Foreach<MaterialMasterSearchViewModel>(x => x.Materials),
                Children =
                {
                    new ListItem
                    {
                        // The row click checks AllowAdding each time it runs. When adding is
                        // allowed, a row tap with Id 42 calls CheckMaterialById(42). Otherwise it
                        // calls SetSelectedMaterialId(42), so one tap either ticks or picks.
                        KOBind = KOBuilder.Click("function (xx){$root.AllowAdding() ? $root.CheckMaterialById(xx.Id()) : $root.SetSelectedMaterialId(xx.Id())}"),
                        Children =
                        {
                            new HorizontalPanel
                            {
                                Fit = true,
                                Children =
                                {
                                    new Checkbox
                                    {
                                        // The checkbox is rendered only when AllowAdding is true.
                                        // It shows as checked when the row's Id is in
                                        // CheckedMaterialsIds. Stop-bubble keeps a tap on the box
                                        // from also firing the row click, which would call
                                        // CheckMaterialById a second time.
                                        Condition = new PValue(KOHelpers.RootUnwrap<MaterialMasterSearchViewModel>(x => x.AllowAdding)).Evaluate(),
                                        KOBind = KOBuilder.Checked("$root.CheckedMaterialsIds().indexOf($data.Id()) >= 0")
                                                          .AddClick("() => $root.CheckMaterialById($data.Id())")
                                                          .AddStopBubble()
                                    },
                                    UIXBuilder.InfosAndActionPanel(
                                        new VerticalPanel
                                        {
                                            Children =
                                            {
                                                BuildMaterialLabel(),
                                                new TextField
                                                {
                                                    KOBind = KOBuilder.Text<MOT.Storage.OM.MaterialMaster>(x => x.Description)
                                                }
                                            }
                                        },
                                        new HorizontalPanel
                                        {
                                            Children =
                                            {
                                                new Icon(IconType.CircleOK)
                                                {
                                                    // The OK icon appears only for materials whose
                                                    // VanstockAvailable is true.
                                                    Condition = new PValue(KOHelpers.KoUnwrap<MOT.Storage.OM.MaterialMaster>(x => x.VanstockAvailable)).Evaluate()
                                                },
                                                new Icon(IconType.Info)
                                                {
                                                    KOBind = KOBuilder.Click(KOHelpers.Root("OpenAdditionalMaterialInfos"))
                                                                      .AddStopBubble()
                                                }
                                            }
                                        },
                                        null)
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// This method is virtual so subclasses can replace the label. The default joins
        /// ExtendedMaterialKey and ExternalId2 with " / ", so a material with "A100" and "X7" shows
        /// as "A100 / X7".
        /// </summary>
        protected virtual TextField BuildMaterialLabel()
        {
            return new TextField
            {
                Style = TypographyStyle.Meta,
                KOBind = KOBuilder.Text(KOHelpers.TryJoin<MOT.Storage.OM.MaterialMaster>(" / ", x => x.ExtendedMaterialKey, x => x.ExternalId2))
            };
        }

        protected virtual void BuildFilteringPanel(Panel panel)
        {
            // The three arguments are member names passed as plain strings, so renaming those view
            // model members is not caught at compile time.
            panel.AddChild(new AppBase.UIXView.Elements.Composed.BarcodeLabelInput("Filter", "ScanSuffix", "ExecuteLocalSearch"));
            panel.AddChild(new HorizontalPanel
            {
                Children = 
                {
                    new Button
                    {
                        // The remote-search button is rendered only when RemoteSearchAllowed is
                        // true.
                        Condition = new PValue(KOHelpers.KoUnwrap<MaterialMasterSearchViewModel>(x => x.RemoteSearchAllowed)).Evaluate(),
                        KOBind = KOBuilder.Click(KOHelpers.Root("ExecuteRemoteSearch")),
                        Label = new Label(NlsStringUIX.Translate("RemoteSearch", "Remote Search"))
                        {
                            Icon = new Icon(IconType.LinkExternal)
                        }
                    },
                    new Checkbox(new Label(NlsStringUIX.Translate("MaterialMasterSearchView_OnlyVan", "Only Vanstock")))
                    {
                        // The checkbox is shown only when FieldSearchMaterialMaster.Stockonly has
                        // no valid value and ShowStockFilter is true. If the search criteria
                        // already carry a stock-only value, the manual toggle is hidden.
                        Condition = And.@from(new PValue(KOHelpers.IsValidValue<MaterialMasterSearchViewModel>(x => x.FieldSearchMaterialMaster.Stockonly)).Negate(), new PValue(KOHelpers.KoUnwrap<MaterialMasterSearchViewModel>(x => x.ShowStockFilter))).Evaluate(),
                        KOBind = KOBuilder.Checked(KOHelpers.NameOf<MaterialMasterSearchViewModel>(x => x.OnlyVanStock))
                    },
                    new Checkbox(new Label(NlsStringUIX.Translate("MaterialMasterSearchView_OnlyPurchasableArticles", "Only Purchasable")))
                    {
                        // This follows the same rule as the stock filter, using
                        // FieldSearchMaterialMaster.Purchasable and ShowPurchaseFilter.
                        Condition = And.@from(new PValue(KOHelpers.IsValidValue<MaterialMasterSearchViewModel>(x => x.FieldSearchMaterialMaster.Purchasable)).Negate(), new PValue(KOHelpers.KoUnwrap<MaterialMasterSearchViewModel>(x => x.ShowPurchaseFilter))).Evaluate(),
                        KOBind = KOBuilder.Checked(KOHelpers.NameOf<MaterialMasterSearchViewModel>(x => x.OnlyPurchasableArticles))
                    },
                    new Select
                    {
                        Flex = FlexLength.FlexFit(),
                        KOBind = KOBuilder.Select<MaterialMasterSearchViewModel, MOT.ViewModel.Report.Ordering>(x => x.SelectedOrdering, x => x.OrderingsList, x => x.Key, x => x.Description)
                    }
                }
            });
        }

        protected override void BuildHeader()
        {
            // The text binding is a JavaScript ternary built as a string. If CustomTitle unwraps
            // to a truthy value it is shown. Otherwise the translated "Material Search" is used,
            // placed inside single quotes as a string literal.
            UIXViewUtility.BuildKonomaHeader(KOBuilder.Text($"{new PValue(KOHelpers.KoUnwrap<MaterialMasterSearchViewModel>(x => x.CustomTitle)).Evaluate()} ? {KOHelpers.KoUnwrap<MaterialMasterSearchViewModel>(x => x.CustomTitle)} : '{NlsStringUIX.Translate("MaterialMasterSearchView_Title", "Material Search")}'"), base.Html.Body);
        }
    }

    public class MaterialMasterEventArgs:EventArgs
    {
        public int MaterialMasterId { get; set; }
        public MOT.Storage.OM.MaterialMaster MaterialMaster { get; set; }
    }
}
