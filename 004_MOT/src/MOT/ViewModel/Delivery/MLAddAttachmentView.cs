/*
 * Builds the attachment-details page as a vertical form bound to the attachment view model through
 * knockout expressions. The page has three dropdowns for type, task type name and owner, an
 * editable name, a read-only file name and size, and a multi-line comments field. Each dropdown's
 * Condition is built from its own list, so a choice is offered only when there is more than one
 * option. Title, script path and header are supplied through the BasePage overrides.
 */
using AppBase.UIXView.Elements.Composed;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using static EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility;
using static EvviRel.AppBase.UIXView.KOBinding.KOHelpers;
using static EvviRel.AppBase.UIXView.KOBinding.KOBuilder;

namespace MOT.ViewModel.Delivery
{
	/// <summary>
	/// The fields are bound to ViewModel.Attachment.MLAddAttachmentViewModel, not to a delivery
	/// view model.
	/// </summary>
	public class MLAddAttachmentView : BasePage
	{
		/// <summary>
		/// Page path kept as a constant so other code can refer to this view by it.
		/// </summary>
		public const string HtmlViewConst = "/task/AddAttachmentDetails.html";

		public MLAddAttachmentView()
		{
		}

		public override string SetPageTitle()
		{
			// Returns a resource-style key rather than display text. The visible header text comes
			// from BuildHeader.
			return "UIX.mLogistics.MLAddAttachmentView";
		}

		public override void SetJSFilePath()
		{
			// The script comes from the Attachment namespace, matching the view model the bindings
			// use.
			AddJSFilePath("MOT.ViewModel.Attachment.MLAddAttachmentView.js");
		}

		protected override void BuildHeader()
		{
			UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("AddAttachmentDetails_Title", "Attachment Details"), Html.Body);
		}

		/// <summary>
		/// Fields are added in display order, so the order of the Add calls is the order on screen.
		/// </summary>
		protected override void Build(MainPanel mainPanel)
		{
			var v = new VerticalPanel
			{
				Gap = Gap.Normal
			};
			// The Condition combines a validity check with a ".length > 1" test on the list. For
			// example, with one attachment type the select is not offered and that single type
			// stays selected.
			v.Children.Add(new LabelSelect(new Label(NlsStringUIX.Translate("AddAttachmentDetails_Type", "Type"), TypographyStyle.Label), new Select(LOVSelect<ViewModel.Attachment.MLAddAttachmentViewModel>(x => x.SelectedAttachmentType, x => x.AttachmentTypeList))
			{
				Condition = And.from(IsValidValue<ViewModel.Attachment.MLAddAttachmentViewModel>(x => x.AttachmentTypeList), KoUnwrap<ViewModel.Attachment.MLAddAttachmentViewModel>(x => x.AttachmentTypeList) + ".length > 1").Evaluate()
			}));
			v.Children.Add(new LabelSelect(new Label(NlsStringUIX.Translate("AddAttachmentDetails_AttachNameType", "Attachment Task Type Name"), TypographyStyle.Label), new Select(LOVSelect<ViewModel.Attachment.MLAddAttachmentViewModel>(x => x.SelectedAttachmentNameType, x => x.AttachmentTypeNameList))
			{
				Condition = And.from(IsValidValue<ViewModel.Attachment.MLAddAttachmentViewModel>(x => x.AttachmentTypeNameList), KoUnwrap<ViewModel.Attachment.MLAddAttachmentViewModel>(x => x.AttachmentTypeNameList) + ".length > 1").Evaluate()
			}));
			// This select is built from names as strings: "AttachmentOwnerSelected" is the bound
			// value and "AttachmentTitle" is the option text. Renaming either property therefore
			// breaks it without any compile error.
			v.Children.Add(new LabelSelect(new Label(NlsStringUIX.Translate("AddAttachmentDetails_AddTo", "Add to"), TypographyStyle.Label), new Select(KOBuilder.Select("AttachmentOwnerSelected", Root<ViewModel.Attachment.MLAddAttachmentViewModel>(x => x.AttachmentOwners), null, "AttachmentTitle"))
			{
				Condition = And.from(IsValidValue<ViewModel.Attachment.MLAddAttachmentViewModel>(x => x.AttachmentOwners), KoUnwrap<ViewModel.Attachment.MLAddAttachmentViewModel>(x => x.AttachmentOwners) + ".length > 1").Evaluate()
			}));
			v.Children.Add(new LabelInput(new Label(NlsStringUIX.Translate("AddAttachmentDetails_Name", "Name"), TypographyStyle.Label), Input(KoUnwrap<ViewModel.Attachment.MLAddAttachmentViewModel>(x => x.Attachment.Name)), isTextArea: false));
			// Shows "--" when the attachment has no file name.
			v.Children.Add(new LabelText(new Label(NlsStringUIX.Translate("AddAttachmentDetails_FileName", "File Name"), TypographyStyle.Label), new TextField(FillIfEmptyTxt<ViewModel.Attachment.MLAddAttachmentViewModel>(x => x.Attachment.Filename, "--"))));
			// The raw Size is shown in readable form, not as a plain byte count.
			v.Children.Add(new LabelText(new Label(NlsStringUIX.Translate("AddAttachmentDetails_FileSize", "Size"), TypographyStyle.Label), new TextField(ToReadableFileSize<ViewModel.Attachment.MLAddAttachmentViewModel>(x => x.Attachment.Size))));
			// Same binding style as Name, but isTextArea: true gives a multi-line box for
			// comments.
			v.Children.Add(new LabelInput(new Label(NlsStringUIX.Translate("AddAttachmentDetails_Comments", "Comments"), TypographyStyle.Label), Input(KoUnwrap<ViewModel.Attachment.MLAddAttachmentViewModel>(x => x.Attachment.Comments)), isTextArea: true));
			mainPanel.AddChild(v);
		}
	}
}
