/*
 * Builds a static tree of UIX layout elements that shows a form view model in the browser through
 * Knockout-style data bindings. Build lays out the form heading, the loading indicator and a
 * foreach over the form's screens. Each screen's field rows go through _screenBuilder, which adds
 * two branches keyed on the row's IsTable flag. The plain-field branch and every table cell both
 * use FormFieldTemplateFactory.BuildFormField(false), so a field looks the same inside and outside
 * a table. _buildTable lays out a table's header, row-count warnings, rows and Add button, and
 * _buildTableRowHeader gives each row its number and action icons. No state is kept between calls,
 * and the binding context (screen, field row, table row) comes from the enclosing foreach bindings
 * rather than from parameters.
 */
using MOT.ViewModel.Forms.Components;
using MOT.ViewModel.Forms.UIX.Templates.Form;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using AppBase.UIXView.KOBinding.JS;
using AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;

using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;

namespace MOT.ViewModel.Report.FormReport
{
    /// <summary>
    /// Every member is static and nothing is stored in fields, so each call returns a new,
    /// independent element tree.
    /// </summary>
    public class UIXFormTemplate
    {
        /// <summary>
        /// Loading indicator starts hidden through a constant visible:false binding, even though
        /// Visible is true on the element; showing it depends on code outside this layout changing
        /// the binding or style.
        /// </summary>
        /// <summary>
        /// The whole form, bound to the view model's property formProperty (a UIForm): the form's
        /// title while titleVisible holds, the loading indicator while loading holds, then each
        /// screen as a collapsible panel titled by the screen with its field rows, each built by
        /// _screenBuilder (a field, or a table).
        /// </summary>
        public static VerticalPanel Build(string formProperty, PValue titleVisible, PValue loading)
        {
            // The indicator is built on its own so that its Condition can be set from the loading
            // argument before it becomes the second child of the form panel.
            var spin = BuildLoadingSpin();
            spin.Condition = loading.Evaluate();
            return new VerticalPanel()
            {
                Fit = true,
                Children = new List<IElement>()
                {
                    new TextField(KOBuilder.Text($"{formProperty}.Form.FormLabel"), TypographyUtility.TypographyStyle.Heading2)
                    {
                        Condition = titleVisible.Evaluate()
                    },
                    spin,
                    new List(ListStyle.None, false)
                    {
                        Fit = true,
                        KOBind = KOBuilder.Foreach($"{formProperty}.Screens"),
                        Children = {
                            new ListItem() {
                                // Each screen gets one list item holding a collapsible panel whose
                                // header is the screen's Title in Heading3 style.
                                Fit = true,
                                Children = {
                                    new CollapsablePanel(new TextField(KOBuilder.Text<UIScreen>(x => x.Title), TypographyUtility.TypographyStyle.Heading3))
                                    {
                                        Fit = true,
                                        Children = {
                                            new List(ListStyle.None, false)
                                            {
                                                // Inside this foreach the binding context is a
                                                // single field row of the screen. That is why the
                                                // one template from _screenBuilder is written
                                                // against UIFieldBase and UITable members.
                                                Fit = true,
                                                KOBind = KOBuilder.Foreach<UIScreen>(x => x.FieldRows),
                                                Children = { _screenBuilder() }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Returns a new panel on each call, and Build sets the loading condition on it afterwards.
        /// The fixed height of 5 and the start alignment keep the single icon in a thin strip above
        /// the screens.
        /// </summary>
        public static HorizontalPanel BuildLoadingSpin()
        {
            return new HorizontalPanel()
            {

                Fit = true,
                Height = new ElementLength(5),
                Visible = true,
                KOBind = KOBuilder.Visible("false"),
                XAlignment = LayoutAlignment.Start,
                Children = new List<IElement>()
                {
                  new Icon(IconType.Edit2)
                }
            };
        }
        /// <summary>
        /// Returns the single template that is repeated for every field row of a screen. The
        /// lo-field-base-container class is applied to the item whatever kind of field it holds.
        /// </summary>
        private static ListItem _screenBuilder()
        {
            ListItem screen;
            screen = new ListItem()
            {
                CSS = { "lo-field-base-container" }
            };


            // Both branches are always added, but only one appears for a given row: the table
            // panel's Condition is IsTable, and the wrapper below uses its negation.
            var node = _buildTable();
            var cond = new ConditionalElement(new PValue(KOHelpers.KoUnwrap<UIFieldBase>(x => x.IsTable)).Negate().Evaluate())
            {
                // The collection expression copies every element returned by BuildFormField into
                // the wrapper. This is the same template _buildTable uses for each table cell.
                Children = [.. new FormFieldTemplateFactory().BuildFormField(false)],
            };
            // Assigned after the initializer has run. The table branch goes first and the
            // plain-field branch second.
            screen.Children = new List<IElement>
                    {
                        node,
                        cond,
                    };


            return screen;
        }
        private static IPanel _buildTable()
        {
            // Because the Condition is IsTable, this whole panel is absent for ordinary fields. It
            // shows only when the row is a table.
            return new VerticalPanel()
            {
                Fit = true,
                Condition = new PValue(KOHelpers.KoUnwrap<UIFieldBase>(x => x.IsTable)).Evaluate(),
                Children = new List<IElement>()
                {
                    new HorizontalPanel()
                    {
                        // SpaceBetween pushes the label to the left edge and the warnings and
                        // row-count text to the right. The label falls back to "--" when it is
                        // empty.
                        XAlignment = LayoutAlignment.SpaceBetween  ,
                        Children = {
                            new Label(KOHelpers.FillIfEmptyTxt<UIFieldBase>(x => x.Label, "--"), TypographyUtility.TypographyStyle.Subheading)
                            ,new HorizontalPanel(){
                                Children =
                                {
                                    new TextField(NlsStringUIX.Translate("Form.AddRow.TooFewRows","Missing Rows")) {
                                        // Each warning appears only while its own flag holds and
                                        // is shown in the critical state. The count text after
                                        // them is bound two-way to VisibleRowsCountText.
                                        Condition = new PValue(KOHelpers.KoUnwrap<UITable>(x => x.MinRowsExceeded)).Evaluate(),
                                        KOBind = KOBuilder.Bindmode<UITable>(x => x.MinRowsExceeded ,KOBindmodeType.oneway),
                                        State = new ElementState(ElementStatesEnum.critical)
                                    },
                                    new TextField(NlsStringUIX.Translate("Form.AddRow.TooManyRows","Too Many Rows")) {
                                        Condition = new PValue(KOHelpers.KoUnwrap<UITable>(x => x.MaxRowsExceeded)).Evaluate(),
                                        KOBind = KOBuilder.Bindmode<UITable>(x => x.MaxRowsExceeded ,KOBindmodeType.oneway),
                                        State = new ElementState(ElementStatesEnum.critical)
                                    },
                                    new TextField(KOBuilder.Text<UITable>(x=> x.VisibleRowsCountText).AddBindmode<UITable>(x=> x.VisibleRowsCountText ,KOBindmodeType.twoway) )
                                }
                            },
                        }
                    },
                    new TextField(NlsStringUIX.Translate("UIX.EmptyTable.NoDataToShown","No data to shown"),TypographyUtility.TypographyStyle.Paragraph)
                    { Condition = new PValue(KOHelpers.IsEmptyArray<UITable>(x => x.Rows)).Evaluate() },
                    new HorizontalPanel()
                    {
                        KOBind = KOBuilder.Bindmode<UITable>(x=>x.Rows ,KOBindmodeType.oneway),
                        Children = {
                            new List(ListStyle.None, false)
                            {
                                // The list appears only when Rows has at least one entry, while
                                // the message above covers the empty case. One list item is
                                // repeated per row in writeonly mode.
                                Fit = true,
                                Condition = new PValue(KOHelpers.Any<UITable>(x => x.Rows)).Evaluate(),
                                KOBind = KOBuilder.Foreach<UITable>(x => x.Rows ,KOBindmodeType.writeonly),
                                Children = {
                                    new ListItem() {
                                        Fit = true,
                                        Children = {
                                            new CollapsablePanel(_buildTableRowHeader(),false) {
                                                // Whether a row can collapse is read from that row's
                                                // CollapsibleRows flag.
                                                CollapsingCondition = new PValue(KOHelpers.KoUnwrap<UITableRow>(x=>x.CollapsibleRows)) ,
                                                Fit = true,
                                                Children =  {

                                                    new HorizontalPanel()
                                                    {
                                                        Children = {
                                                            new VerticalPanel(){
                                                                // Repeats the field template once for each entry of
                                                                // ColumnValues, so each cell is rendered as a
                                                                // regular form field. The extra read-only binding
                                                                // makes the cells read-only whenever the row's
                                                                // CanEditInplace is false.
                                                                Fit = true,
                                                                KOBind = KOBuilder.Foreach<UITableRow>(x => x.ColumnValues,KOBindmodeType.writeonly).AddReadOnly($"!{KOHelpers.KoUnwrap<UITableRow>(x=>x.CanEditInplace)}"),
                                                                Children = [.. new FormFieldTemplateFactory().BuildFormField(false)]
                                                            },
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    },
                    new HorizontalPanel()
                    {
                        XAlignment = LayoutAlignment.End,
                        Children =
                        {
                            new Button( NlsStringUIX.Translate("Add","Add")) {
                                // A click calls the client handler onTableAdd. The warning CSS
                                // follows MinRowsExceeded, and the button appears only while
                                // CanAddRow holds.
                                KOBind = KOBuilder.CssWarning(new PValue(KOHelpers.KoUnwrap<UITable>(x=>x.MinRowsExceeded)).Or(new PValue(KOHelpers.KoUnwrap<UITable>(x=>x.MinRowsExceeded))).Evaluate()).AddClick("onTableAdd") ,
                                Condition = new PValue(KOHelpers.KoUnwrap<UITable>(x=>x.CanAddRow)).Evaluate(),
                            }
                        }
                    }
                }
            };
        }
        /// <summary>
        /// Rendered inside each table row, so KoUnwrap reads the UITableRow while ParentUnwrap
        /// reads the enclosing UITable.
        /// </summary>
        private static IElement _buildTableRowHeader()
        {
            // The row label is 1-based because Knockout's $index() counts from zero. The first row
            // shows '#1' and the fifth shows '#5'.
            return new HorizontalPanel()
            {
                XAlignment = LayoutAlignment.SpaceBetween,
                Fit = true,
                Children =
                {
                    new TextField(KOBuilder.Text("'#' + ($index()+1)", KOBindmodeType.writeonly) ,TypographyUtility.TypographyStyle.Meta),
                    new HorizontalPanel()
                    {
                        AlignSelf = LayoutAlignment.Center  ,
                        Gap = Gap.Small,
                        Condition = new PValue(KOHelpers.KoUnwrap<UITableRow>(x=>x.IsReadOnly)).Negate().Evaluate(),
                        Children = {
                            new Icon(IconType.Trash){
                                // Each icon passes the parent table and the row index to its
                                // handler; for example, the third row's first icon calls
                                // onCloneRow($parent,2). The whole icon group is hidden for rows
                                // whose IsReadOnly is set. The middle icon (onEditRow) shows only
                                // for rows not editable in place, and only when the table allows
                                // editing or the row is new.
                                Condition = new PValue(KOHelpers.ParentUnwrap<UITable>(x=>x.CanCloneRow)).Evaluate(),
                                KOBind = KOBuilder.Click($"onCloneRow($parent,$index())")
                            },
                            new Icon(IconType.Visible){
                                Condition = new PValue(KOHelpers.KoUnwrap<UITableRow>(x=>x.CanEditInplace)).Negate().And(
                                    Or.from(
                                        new PValue(KOHelpers.ParentUnwrap<UITable>(x=>x.CanEditRow)),
                                        new PValue(KOHelpers.KoUnwrap<UITableRow>(x => x.IsNew)) )).Evaluate() ,
                                KOBind = KOBuilder.Click($"onEditRow($parent,$index())")
                            },
                            new Icon(IconType.Edit2){
                                Condition = new PValue(KOHelpers.ParentUnwrap<UITable>(x=>x.CanDeleteRow)).Evaluate(),
                                KOBind = KOBuilder.Click($"onDeleteRow($parent,$index())")
                            }
                        }
                    }
                }

            };
        }
    }
}
