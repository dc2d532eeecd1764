/*
 * Builds the expense edit page as a tree of UI elements whose binding expressions point into the
 * page's client-side view model. Build stacks a type select, the amount input from
 * getAmountSection, a Begin date picker whose calendar starts from now, and a mandatory comment
 * field. Every one of these inputs is disabled when the expense's Editable() is false. A row of
 * photo and upload buttons shows only while the expense is editable. An attachments panel shows
 * only when the expense has attachments, and it lists each one as a thumbnail image or a generic
 * icon, followed by its name.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using static EvviRel.AppBase.UIXView.KOBinding.KOBuilder;
using static EvviRel.AppBase.UIXView.KOBinding.KOHelpers;
using static EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX;
using static EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility;
using LabelSelect = AppBase.UIXView.Elements.Composed.LabelSelect;

namespace MOT.ViewModel.Expenses
{
    /// <summary>
    /// Subclasses can override getAmountSection to change how the amount field is built, while the
    /// rest of the layout stays in Build.
    /// </summary>
    public class EditExpenseView : BasePage
    {
        public const string HtmlViewConst = "/resource/ExpenseEdit.html";
        /// <summary>
        /// Binding expression read from the root view model. Inputs use its negation as their
        /// disable condition, and the button row uses it directly as its visibility condition. It
        /// is protected so subclass overrides can reuse it.
        /// </summary>
        protected PValue isEditable = new PValue("$root.Expense.Editable()");
        
        public EditExpenseView()
        {
            // Set in the constructor, so every instance of this page and of any subclass carries
            // this script include in its header.
            HeaderExt = "<script src=\"http://this.is.fake/loMobiscroll/src/js/loMobiscroll.js\"></script>";
        }

        public override string SetPageTitle()
        {
            // Returns a key-style string as the title, not translated text; the visible header
            // text is built separately in BuildHeader.
            return "UIX.mLogistics.EdiExpenseView";
        }

        public override void SetJSFilePath()
        {
            // Registers the page script by its dotted resource name. Root calls below such as
            // TakePhoto, AddAttachment, ShowAttachment and GetAttachment resolve against the view
            // model at runtime.
            AddJSFilePath("MOT.ViewModel.Expenses.EditExpenseView.js");
        }

        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(Translate("ExpenseEdit_Title", "Edit Expense"), Html.Body);
        }

        protected virtual IElement getAmountSection()
        {
            // The amount is disabled when any predicate holds: not editable, ApprovalStatus()
            // equal to the string "20", or AdditionalinfoIsPresent() true. For example, an
            // editable expense with status "10" and no additional info keeps the amount enabled,
            // while the same expense with status "20" disables it.
            IPredicate disableAmount = Or.from(new List<IPredicate>{isEditable.Negate(), Equal.from("Expense.ApprovalStatus()", "20"), new PValue("AdditionalinfoIsPresent()")});
            // Number input bound to Expense.Amount and not mandatory, with the bound Expense.Unit
            // text shown as a trailing badge.
            var amountInputLabel = new LabelInput(new Label(Translate("ExpenseEdit_Amount", "Amount")),
                Input("Expense.Amount")
                    .AddDisable(disableAmount.Evaluate()),
                mandatory: false, inputType: InputType.Number)
            {
                Badge = new Badge(new TextField { KOBind = Text("Expense.Unit") }),
                BadgePosition = PositionEnum.trailing,
            };
            return amountInputLabel;
        }

        protected override void Build(MainPanel mainPanel)
        {
            // Children are laid out top to bottom in the order listed here.
            VerticalPanel verticalPanel = new VerticalPanel
            {
                Children =
                {
                    new LabelSelect(
                        new Label(Translate("ExpenseEdit_Type", "Type")),
                        new Select
                        {
                            KOBind = LOVSelect<EditExpenseViewModel>(x => x.SelectedExpenseType, x => x.ExpenseTypeList)
                                .AddDisable(isEditable.Negate().Evaluate())
                        }),
                    getAmountSection(),
                    new LabelInput(new Label(Translate("ExpenseEdit_Begin", "Begin")),
                        LoMobiscroll("Expense.Begin",
                                new MobiscollConfig { Types = { MobiscrollTypes.Calendar }, MinDate = "now" })
                            .AddDisable(isEditable.Negate().Evaluate()),
                        mandatory: false, inputType: InputType.LoDate),
                    new LabelInput(new Label(Translate("ExpenseEdit_Comment", "Comment")),
                        Input("Expense.Comment")
                            .AddDisable(isEditable.Negate().Evaluate()),
                        mandatory: true),
                    new HorizontalPanel
                    {
                        Padding = StylesBuilder.PaddingY(ElementLength.SpacingUnit.normal),
                        Condition = isEditable.Evaluate(),
                        Children =
                        {
                            new Button(Translate("TaskAttachmentsView_TakePhoto", "Take Photo"))
                            {
                                // Each button also needs the unwrapped Expense to be truthy, on
                                // top of the panel's editable condition.
                                KOBind =
                                    Click(Root(nameof(EditExpenseViewModel.TakePhoto)))
                                        .AddVisible(KOHelpers.KoUnwrap(nameof(EditExpenseViewModel.Expense))),
                                Icon = new Icon(IconType.Camera)
                            },
                            new Button(Translate("TaskAttachmentsView_Upload", "Upload"))
                            {
                                KOBind = Click(Root(nameof(EditExpenseViewModel.AddAttachment)))
                                    .AddVisible(KOHelpers.KoUnwrap(nameof(EditExpenseViewModel.Expense))),
                                Icon = new Icon(IconType.CloudSync)
                            }
                        }
                    },
                    new CollapsablePanel(Translate("ExpenseEdit_Attachments", "Attachments"))
                    {
                        Condition = Any("Expense.Attachments"),
                        Children =
                        {
                            new List
                            {
                                // Repeats the item for each attachment, so Name, BodyBase64 and
                                // $data inside it refer to the current attachment.
                                KOBind = Foreach("Expense.Attachments"),
                                Gap = Gap.Small,
                                Children =
                                {
                                    new ListItem(new HorizontalPanel
                                    {
                                        Fit = true, 
                                        Wrap = true,
                                        Padding = new ElementPadding(ElementLength.SpacingUnit.small),
                                        YAlignment = LayoutAlignment.Center,
                                        Gap = Gap.Small,
                                        Children =
                                        {
                                            new ConditionalElement
                                            {
                                                // Exactly one of the image and the icon shows. The
                                                // image shows when BodyBase64 has content, and the
                                                // icon uses the same test without negation. Clicking
                                                // the image calls ShowAttachment and clicking the
                                                // icon calls GetAttachment, each with the item's Id.
                                                Condition = new PValue(StringEmptyOrWhitespace("BodyBase64")).Negate().Evaluate(),
                                                Children =
                                                {
                                                    new Image(null)
                                                    {
                                                        // BodyBase64 is bound straight to src, so it has to
                                                        // hold a complete data URL for the image to render.
                                                        MaxHeight = new ElementLength(4),
                                                        Styles = StylesBuilder.Border(true),
                                                        KOBind = Click(Root("ShowAttachment($data.Id)")).AddAttr("src", "BodyBase64")
                                                    }
                                                }
                                            },
                                            new Icon(IconType.Attachment)
                                            {
                                                Padding = StylesBuilder.PaddingXY(ElementLength.SpacingUnit.large, ElementLength.SpacingUnit.large),
                                                Styles = StylesBuilder.Border(true),
                                                Condition = new PValue(StringEmptyOrWhitespace("BodyBase64")).Evaluate(),
                                                KOBind = Click(Root("GetAttachment($data.Id)"))
                                            },
                                            new TextField
                                            {
                                                Style = TypographyStyle.Meta,
                                                Flex = new FlexLength(true, false),
                                                KOBind = Text("Name")
                                            }
                                        }
                                    })
                                }
                            }
                        }
                    }
                }
            };
            // The whole form goes into the main panel as a single child.
            mainPanel.AddChild(verticalPanel);
        }
    }
}
