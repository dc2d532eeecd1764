/*
 * Builds the suspend-work page by placing a translated header in the body and one input whose
 * knockout binding writes to the view model's Comment.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;

namespace MOT.ViewModel.ResourceStatus
{
    /// <summary>
    /// Suspend work dialog page (ResourceSuspendWorkViewModel): the comment for the suspension; the
    /// confirm and cancel commands are in the menu.
    /// </summary>
    public class ResourceSuspendWorkView : BasePage
    {
        public override void SetJSFilePath() { }

        /// <summary>
        /// The title is the fully qualified type name as a fixed string, not translated text.
        /// </summary>
        public override string SetPageTitle() => "MOT.ViewModel.ResourceStatus.ResourceSuspendWorkView";

        protected override void BuildHeader()
        {
            // Uses the same translation key as the suspend view model's confirm command.
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("ResourceStatus_SuspendWork", "Suspend work"), Html.Body);
        }

        protected override void Build(MainPanel mainPanel)
        {
            // Comment is sent as the notice when the confirm command runs.
            mainPanel.AddChild(new LabelInput(new Label(NlsStringUIX.Translate("ResourceSuspendWork_Comment", "Comment")),
                KOBuilder.Input<ResourceSuspendWorkViewModel>(x => x.Comment), true));
        }
    }
}
