/*
 * Builds the attachments page for a task in code, as panels carrying Knockout binding expressions
 * that bind to MLAttachmentsViewModel on the client. The footer holds command buttons, and which
 * ones appear depends on the view model's IsAppTypeIOS flag. The body repeats one collapsible
 * section per attachment owner, and inside it one row per attachment. The outer list's items bind
 * to an IMAttachmentOwner, and the inner list's items bind to each MAttachment. Unqualified names
 * such as Name, Size and getIcon therefore resolve against that item in the client-side binding
 * context. The row icons send clicks back up to root view model commands.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using MOT.Communication.Datatypes;
using MOT.ViewModel.Attachment;
using System.IO;
using System.Linq;

namespace MOT.ViewModel.Task
{
    public class MLAttachmentsView : BasePage
    {
        public const string HtmlViewConst = "/task/Attachments.html";

        #region ViewInformation

        public override string SetPageTitle()
        {
            return "UIX.mLogistics.MLAttachmentsView";
        }

        public override void SetJSFilePath()
        {
            // Registers the script file that the page loads along with its markup.
            AddJSFilePath("MOT.ViewModel.Attachment.MLAttachmentsView.js");
        }

        public override FooterConfig SetFooterConfig()
        {
            FooterConfig config = new FooterConfig();
            // The footer's status panel lays the buttons out in one row with a small gap.
            config.StatusPanel = new HorizontalPanel
            {
                Padding = new ElementPadding(ElementLength.SpacingUnit.normal),
                Gap = Gap.Small,
                Fit = true,
                Children =
                {
                    new Button
                    {
                        // Take Photo has no condition, so it is always shown. Add shows only when
                        // IsAppTypeIOS is false. On iOS it is replaced by two buttons: Add Image,
                        // bound to AddAttachment, and Add Document, bound to
                        // AddDocumentAttachment.
                        Flex = new FlexLength(true, false),
                        KOBind = KOBuilder.Command(nameof(MLAttachmentsViewModel.TakePhoto)),
                        Label = new Label(NlsStringUIX.Translate("AttachmentsView_TakePhoto", "Take Photo"), TypographyUtility.TypographyStyle.Meta)
                    },
                    new Button
                    {
                        Condition = KOHelpers.KoUnwrap<MLAttachmentsViewModel>(x => x.IsAppTypeIOS) + " == false",
                        Flex = new FlexLength(true, false),
                        KOBind = KOBuilder.Command(nameof(MLAttachmentsViewModel.AddAttachment)),
                        Label = new Label(NlsStringUIX.Translate("AttachmentsView_Add", "Add"), TypographyUtility.TypographyStyle.Meta)
                    },
                    new Button
                    {
                        Condition = KOHelpers.KoUnwrap<MLAttachmentsViewModel>(x => x.IsAppTypeIOS),
                        Flex = new FlexLength(true, false),
                        KOBind = KOBuilder.Command(nameof(MLAttachmentsViewModel.AddAttachment)),
                        Label = new Label(NlsStringUIX.Translate("AttachmentsView_AddImage", "Add Image"), TypographyUtility.TypographyStyle.Meta)
                    },
                    new Button
                    {
                        Condition = KOHelpers.KoUnwrap<MLAttachmentsViewModel>(x => x.IsAppTypeIOS),
                        Flex = new FlexLength(true, false),
                        KOBind = KOBuilder.Command(nameof(MLAttachmentsViewModel.AddDocumentAttachment)),
                        Label = new Label(NlsStringUIX.Translate("AttachmentsView_AddDocument", "Add Document"), TypographyUtility.TypographyStyle.Meta)
                    }
                }
            };

            return config;
        }

        #endregion ViewInformation

        protected override void BuildHeader()
        {
            // The header title is translated here and written into the page body.
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("AttachmentsView_Title", "Attachments"), Html.Body);
        }

        protected override void Build(MainPanel mainPanel)
        {
            mainPanel.Gap = Gap.Normal;

            Panel attachmentsPanel;
            // A foreach binding over AttachmentOwners repeats the single child ListItem as a
            // template, once for each owner.
            List attachmentsList = new List(ListStyle.None)
            {
                KOBind = KOBuilder.Foreach<MLAttachmentsViewModel>(x => x.AttachmentOwners)
            };
            // The section heading shows the owner's AttachmentTitle, unwrapped from its
            // observable.
            attachmentsList.Children.Add(new ListItem(new CollapsablePanel(new Label(KOHelpers.KoUnwrap<IMAttachmentOwner>(x => x.AttachmentTitle), TypographyUtility.TypographyStyle.Meta))
            {
                // Owners with an empty Attachments collection are hidden completely, instead of
                // being shown as empty sections.
                Condition = KOHelpers.Any<IMAttachmentOwner>(x => x.Attachments),
                Fit = true,
                Children =
                {
                    new List(ListStyle.SearchResult)
                    {
                        // Inside this foreach the binding context is each attachment, so the
                        // conditions below use bare property names.
                        KOBind = KOBuilder.Foreach<IMAttachmentOwner>(x => x.Attachments),
                        Children =
                        {
                            new ListItem
                            {
                                XAlignment = LayoutAlignment.Start,
                                Children =
                                {
                                    new HorizontalPanel
                                    {
                                        Fit = true,
                                        Wrap = true,
                                        Children =
                                        {
                                            new Icon(IconType.File)
                                            {
                                                // The class attribute is set from getIcon($data) for
                                                // each attachment, which replaces the File icon's
                                                // default class.
                                                KOBind = KOBuilder.Attr("class", "getIcon($data)"),
                                                Styles = { new HtmlStyle(HtmlStyle.HtmlStyleType.fontSize, "1.5rem") }
                                            },
                                            new VerticalPanel
                                            {
                                                Gap = Gap.Smallest,
                                                Children =
                                                {
                                                    new TextField
                                                    {
                                                        // Each text line shows only when its value is valid.
                                                        // PathURL also needs AttachmentType() equal to 10,
                                                        // and Size needs to be above 0, so a zero or missing
                                                        // size hides the readable size line.
                                                        Condition = "ko.evvirel.utils.isValidValue(Name)",
                                                        KOBind = KOBuilder.Text("getName($data)"),
                                                        Style = TypographyUtility.TypographyStyle.Meta
                                                    },
                                                    new TextField
                                                    {
                                                        Condition = "ko.evvirel.utils.isValidValue(PathURL) && (AttachmentType() == 10)",
                                                        KOBind = KOBuilder.Text(KOHelpers.KoUnwrap<MAttachment>(x => x.PathURL))
                                                    },
                                                    new TextField
                                                    {
                                                        Condition = "ko.evvirel.utils.isValidValue(Size) && (Size() > 0)",
                                                        KOBind = KOBuilder.Text(KOHelpers.ToReadableFileSize<MAttachment>(x => x.Size))
                                                    },
                                                }
                                            }
                                        }
                                    },
                                    new HorizontalPanel
                                    {
                                        Gap = Gap.Smallest,
                                        Wrap = true,
                                        Flex = new FlexLength{FlexGrow = false, FlexShrink = true, Auto = true},
                                        XAlignment = LayoutAlignment.End,
                                        Children =
                                        {
                                            new Icon(IconType.Visible)
                                            {
                                                // Clicks call methods on the root view model rather
                                                // than on the attachment. Knockout passes the
                                                // clicked attachment as the first argument, so view
                                                // and delete know which item to use.
                                                KOBind = KOBuilder.Click(KOHelpers.Root(nameof(MLAttachmentsViewModel.ShowAttachment)))
                                            },
                                            new Icon(IconType.Trash)
                                            {
                                                KOBind = KOBuilder.Click(KOHelpers.Root(nameof(MLAttachmentsViewModel.DeleteAttachment)))
                                            }
                                        }
                                    }
                                }
                            }
                        },
                    }
                },
            }
            ));
            // The list is assigned to a Panel variable and then added as the main panel's only
            // child.
            attachmentsPanel = attachmentsList;

            mainPanel.AddChild(attachmentsPanel);
        }
    }
}
