/*
 * Builds the layout of a checklist form field: a collapsible block whose header holds the field
 * label and a "Select All" checkbox, and whose body lists one checkbox per entry of the bound
 * UICheckListField. The header checkbox is bound two-way to CheckedAll and each row checkbox
 * two-way to its CheckboxItem.Checked. Nothing in this template links the two, so any link between
 * them is kept outside it. Every checkbox is disabled while the field's ReadOnly is true. When
 * Entries is empty, a "No data to shown" message appears instead of rows.
 */
using System.Linq.Expressions;
using AppBase.UIXView.Elements.Base;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using static EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility;
using MOT.ViewModel.Forms.Components;

namespace MOT.ViewModel.Forms.UIX.Templates.Form
{
    /// <summary>
    /// Subclass of BaseFormFieldTemplate that supplies only the control tree; the label element
    /// comes from the inherited BuildFormLabel.
    /// </summary>
    public class CheckListTemplate : BaseFormFieldTemplate
    {
        /// <summary>
        /// The key defaults to "Checklist" and is passed unchanged to the base constructor, so the
        /// same layout can be built under a different key by passing one.
        /// </summary>
        public CheckListTemplate(string key = "Checklist") : base(key)
        {
        }

        /// <summary>
        /// Returns a single root element; uiwithDebugIfos is only forwarded to BuildFormLabel and
        /// does not change the rest of the tree.
        /// </summary>
        protected override BaseElement[] BuildFormControl(bool uiwithDebugIfos)
        {
            return
            [
                new VerticalPanel
                {
                    Fit = true,
                    Children =
                    [
                        new List(ListStyle.None)
                        {
                            Fit = true,
                            Children =
                            [
                                new ListItem
                                {
                                    // This item holds the collapsible panel, whose first
                                    // constructor argument is its header: an end-aligned row with
                                    // the form label, the "Select All" text and a checkbox. That
                                    // checkbox binds CheckedAll two-way and is disabled by
                                    // ReadOnly. Both are read from the UICheckListField itself
                                    // rather than from an entry, because the header sits outside
                                    // the per-entry loop.
                                    Fit = true,
                                    Children =
                                    [
                                        new CollapsablePanel
                                        (
                                            new HorizontalPanel
                                            {
                                                Fit = true,
                                                XAlignment = LayoutAlignment.End,
                                                Children =
                                                [
                                                    BuildFormLabel(uiwithDebugIfos),
                                                    new HorizontalPanel
                                                    {
                                                        Children =
                                                        [
                                                            new TextField
                                                            (
                                                                NlsStringUIX.Translate("SelectAll", "Select All"),
                                                                TypographyStyle.Label
                                                            ),
                                                            new Checkbox
                                                            {
                                                               KOBind = KOBuilder
                                                                        .Checked<UICheckListField>(x => x.CheckedAll, KOBindmodeType.twoway)
                                                                        .AddBindmode<UICheckListField>(x => x.CheckedAll, KOBindmodeType.twoway, valueAsUI: true)
                                                                        .AddDisable<UIFieldBase>(x => x.ReadOnly)
                                                                        .AddBindmode<UIFieldBase>(x => x.ReadOnly, KOBindmodeType.oneway, valueAsUI: true)
                                                            }
                                                        ]
                                                    }
                                                ]
                                            },
                                            false,
                                            false
                                        )
                                        {
                                            // The panel's Children form its body, separate from
                                            // the header passed to the constructor, so the Select
                                            // All row stays outside the list of entries.
                                            Fit = true,
                                            Children =
                                            [
                                                new List(ListStyle.None)
                                                {
                                                    Fit = true,
                                                    Children =
                                                    [
                                                        new ListItem
                                                        {
                                                            Fit = true,
                                                            Children =
                                                            [
                                                                new TextField
                                                                (
                                                                    NlsStringUIX.Translate("UIX.EmptyTable.NoDataToShown", "No data to shown"),
                                                                    TypographyStyle.Paragraph
                                                                )
                                                                {
                                                                    // Shows the message only while Entries is an empty
                                                                    // array. The foreach list below renders no rows in
                                                                    // that case, so an empty field shows just this text.
                                                                    // With three entries the condition is false and
                                                                    // three checkbox rows appear instead.
                                                                    Condition = new PValue(KOHelpers.IsEmptyArray<UICheckListField>(x => x.Entries)).Evaluate()
                                                                },
                                                                new List(ListStyle.None)
                                                                {
                                                                    KOBind = KOBuilder.Foreach<UICheckListField>(x => x.Entries),
                                                                    Children =
                                                                    [
                                                                        new ListItem
                                                                        {
                                                                            // The foreach binding on the enclosing list produces
                                                                            // one ListItem per element of Entries, so inside it
                                                                            // the bindings are evaluated against that entry,
                                                                            // typed here as CheckboxItem.
                                                                            Children =
                                                                            [
                                                                                new Checkbox()
                                                                                {
                                                                                    // The label text is read from the entry's Text and
                                                                                    // the check state from its Checked, both relative to
                                                                                    // the entry. ReadOnly belongs to the field, not the
                                                                                    // entry, so it is reached through KOHelpers.Parent.
                                                                                    // Binding it directly would look for ReadOnly on the
                                                                                    // CheckboxItem.
                                                                                    Label = new Label
                                                                                    {
                                                                                        TextFieldKOBind = KOBuilder.Text("Text")
                                                                                    },
                                                                                    KOBind = KOBuilder
                                                                                            .Checked<CheckboxItem>(x => x.Checked, KOBindmodeType.twoway)
                                                                                            .AddBindmode<CheckboxItem>(x => x.Checked, KOBindmodeType.twoway, valueAsUI: true)
                                                                                            .AddDisable(KOHelpers.Parent<UIFieldBase>(x => x.ReadOnly))
                                                                                            .AddBindmode(KOHelpers.Parent<UIFieldBase>(x => x.ReadOnly), KOBindmodeType.oneway, valueAsUI: true)
                                                                                }
                                                                            ]
                                                                        }
                                                                    ]
                                                                }
                                                            ]
                                                        }
                                                    ]
                                                }
                                            ]
                                        }
                                    ]
                                }
                            ]
                        }
                    ]
                }
            ];
        }
    }
}
