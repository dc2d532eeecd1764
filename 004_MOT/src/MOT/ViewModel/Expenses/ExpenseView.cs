/*
 * Describes the layout of an expenses overview page as a tree of panels, buttons, badges and text
 * fields, each tied by a data binding to a client-side view model rather than filled with values
 * here. The base page calls the override methods, and each one adds one region: title, script
 * path, header, fixed header with month navigation, main list and footer total. Each user action
 * is bound by its function name as a string. These names are resolved only when the page runs, so
 * a typo or rename compiles without error.
 */
using System.Collections.Generic;
using AppBase.UIXView.Elements.Base;
using AppBase.UIXView.KOBinding;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using MOT.Communication.Datatypes;

namespace MOT.ViewModel.Expenses
{
    /// <summary>
    /// Each member overrides a hook of the base page. The class holds no state of its own besides
    /// the constant, so every build method depends only on its arguments and the bindings it
    /// creates.
    /// </summary>
    public class ExpenseView : EvviRel.AppBase.UIXView.BasePage
    {
        public const string HtmlViewConst = "/resource/ExpensesOverview.html";

        public ExpenseView() : base() { }

        public override string SetPageTitle() => "UIX.mLogistics.ExpenseView";

        /// <summary>
        /// Registers one script for the page. The bindings below call functions by name, so the
        /// functions they name must be defined where the page can reach them at run time.
        /// </summary>
        public override void SetJSFilePath()
            => AddJSFilePath("FENTEVEX.ViewModel.Expenses.ExpenseView.js");

        /// <summary>
        /// The footer holds one row: a title on the left and a badge on the right. The badge
        /// displays the unwrapped TotalExpenses value of the view model, so it updates whenever
        /// that value changes on the client.
        /// </summary>
        public override FooterConfig SetFooterConfig() {
            return new FooterConfig() {
                StatusPanel = new HorizontalPanel {
                    Padding = new ElementPadding(ElementLength.SpacingUnit.normal),
                    Gap = Gap.Normal,
                    Fit = true,
                    Children = {
                        new HorizontalPanel() {
                            // The flexible title panel takes the row's leftover width. This pushes
                            // the total badge to the far right end of the footer.
                            Flex = FlexLength.FlexFit(),
                            Children = {
                                new Title(NlsStringUIX.Translate("ExpensesOverview_Total_Expenses", "Total Expenses"), TypographyUtility.TypographyStyle.Heading3)
                            }
                        },
                        new Badge(
                            new TextField(KOHelpers.KoUnwrap<ExpenseViewModel>(x => x.TotalExpenses), style: TypographyUtility.TypographyStyle.Paragraph) { Style = TypographyUtility.TypographyStyle.Heading3 }
                        ){
                            // The TextField inside this badge gets a style in its constructor and
                            // again in its initializer. The initializer runs after the
                            // constructor, so Heading3 is the value the Style property is left
                            // with.
                            Variant = BadgeVariant.defaultBadge,
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Adds the translated page heading directly to the HTML body rather than to the main
        /// panel.
        /// </summary>
        protected override void BuildHeader()
            => UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("ExpensesOverview_Title", "Expenses"), Html.Body);

        /// <summary>
        /// Adds a single row to the fixed header passed by reference. On the left is the
        /// current-month button. Next to it is a flexible, centered group: previous chevron, month
        /// badge, next chevron.
        /// </summary>
        protected override void BuildMainPanelFixedHeader(ref VerticalPanel fixedHeader)
        {
            fixedHeader.AddChild(new HorizontalPanel {
                Children = {
                    new Button(NlsStringUIX.Translate("ExpensesOverview_CurrentMonth", "Current Month"), TypographyUtility.TypographyStyle.Paragraph) {
                        // Month navigation and the jump back to the current month are all handled
                        // by root view model functions; this page only binds the clicks.
                        KOBind = KOBuilder.Click(KOHelpers.Root("CurrentMonthExpense()")),
                        Style = ButtonStyle.Secondary
                    },
                    new HorizontalPanel {
                        Flex = FlexLength.FlexFit(),
                        XAlignment = LayoutAlignment.Center,
                        Children = {
                            new Button() {
                                // The chevron buttons carry only an icon and no text, so they are
                                // told apart only by the icon and the root function they call.
                                KOBind = KOBuilder.Click(KOHelpers.Root("PreviousExpense()")),
                                Icon = new Icon(IconType.Chevronleft),
                                Style = ButtonStyle.Secondary
                            },
                            new HorizontalPanel {
                                Width = new ElementLength(5, ElementLength.LengthUnit.Percent),
                                XAlignment = LayoutAlignment.Start,
                                Children = {
                                    new Badge(new TextField { KOBind = KOBuilder.Text<ExpenseViewModel>(x => x.CurrentMonth) })
                                },
                            },
                            new Button() {
                                KOBind = KOBuilder.Click(KOHelpers.Root("NextExpense()")),
                                Icon = new Icon(IconType.Chevronright),
                                Style = ButtonStyle.Secondary
                            },
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Fills the main panel with one card per entry in FilteredExpenses. Each card has a trash
        /// button in the top-right corner, shown only when all three checks pass: the page is not
        /// ReadOnly, the entry is Editable, and isExpenseApproved($data) is false. That click is
        /// marked to stop bubbling, so deleting does not also trigger the card's own SelectExpense
        /// click. The card's background is set per entry by getStatusCol($data), which is evaluated
        /// on the client for each item.
        /// </summary>
        protected override void Build(MainPanel mainPanel)
        {
            // Sets the page background behind the cards. Together with the white card background
            // added below, this gives the contrast that makes entries stand out.
            mainPanel.Styles.Add(new HtmlStyle(HtmlStyle.HtmlStyleType.background, "#DAE1E7"));
            // The left border is built first and the white background is appended to the same
            // list, so each entry shows as a white card with a left edge against the grey page
            // background.
            List<HtmlStyle> listItemStyle = StylesBuilder.BorderLeft(ElementLength.SpacingUnit.normal);
            listItemStyle.Add(new HtmlStyle(HtmlStyle.HtmlStyleType.background, "#FFFFFF"));

            // Each list item is a template repeated once per element of FilteredExpenses, so $data
            // in the bindings below refers to that element, and Root calls go to the page view
            // model rather than the entry.
            mainPanel.AddChild(
                new List(ListStyle.None, false)
                {
                    KOBind = KOBuilder.Foreach("FilteredExpenses"),
                    Gap = Gap.Normal,
                    Children = {
                        new ListItem(
                            new FAB(FABPosition.TopRight)
                            {
                                Styles = { new HtmlStyle(HtmlStyle.HtmlStyleType.fontSize, "1.1rem") },
                                Icon = new Icon(IconType.Trash),
                                KOBind = KOBuilder.Click(KOHelpers.Root("DeleteExpense")).AddStopBubble(true),
                                Condition = And.@from(new PValue(KOHelpers.KoUnwrap(KOHelpers.Root<ExpenseViewModel>(x => x.ReadOnly))).Negate().Evaluate(),
                                    And.@from(new PValue(KOHelpers.KoUnwrap<MExpense>(x => x.Editable)).Evaluate(), new PValue("isExpenseApproved($data)").Negate().Evaluate()).Evaluate()).Evaluate(),
                            },
                            UIXBuilder.LeftRightInfoPanel(new List<IElement>()
                            {
                                new VerticalPanel{
                                    // The date column keeps its content width so the amount badge
                                    // on the right gets the remaining space.
                                    Width = ElementLength.FitContent(),
                                    Children = {
                                        new TextField(KOHelpers.ToDateString<MExpense>(t => t.Begin, true), style : TypographyUtility.TypographyStyle.Paragraph) {
                                            // The Begin date is formatted by a client-side helper
                                            // rather than in C#. The second argument is passed
                                            // through unchanged as true.
                                            Style = TypographyUtility.TypographyStyle.Paragraph,
                                            Flex = FlexLength.FlexFit()
                                        },
                                        new TextField {
                                            Style = TypographyUtility.TypographyStyle.Meta,
                                            KOBind = KOBuilder.Text(KOHelpers.Root($"GetExpensesNameForType({KOHelpers.Data("ExpType")})"))
                                        },
                                        new TextField {
                                            Style = TypographyUtility.TypographyStyle.Meta,
                                            KOBind = KOBuilder.Text<MExpense>(t => t.Comment),
                                            Condition = KOHelpers.IsValidValue<MExpense>(x => x.Comment)
                                        },
                                    }
                                }
                            },new List<IElement>() {
                                new Badge(
                                    new TextField {
                                        Style = TypographyUtility.TypographyStyle.Paragraph,
                                        KOBind = KOBuilder.Text(KOHelpers.TryJoin(" ", KOHelpers.KoUnwrap<MExpense>(x => x.Amount), KOHelpers.KoUnwrap<MExpense>(x => x.Unit)))
                                    }
                                ){
                                    // The badge text joins the entry's Amount and Unit with one
                                    // space. For example, an Amount of 12.5 and a Unit of EUR
                                    // would read "12.5 EUR".
                                    Variant = BadgeVariant.defaultBadge,
                                }
                            }))
                        {
                            // All items share one style list; adding to listItemStyle after this
                            // point changes every entry, not just one.
                            Styles = listItemStyle,
                            Padding = new ElementPadding(ElementLength.SpacingUnit.normal),
                            KOBind = KOBuilder.MarkingClick(KOHelpers.Root("SelectExpense"))
                                .AddStyle(KOStyleProperty.background, "getStatusCol($data)")
                        }
                    }
                }
            );
        }
    }
}
