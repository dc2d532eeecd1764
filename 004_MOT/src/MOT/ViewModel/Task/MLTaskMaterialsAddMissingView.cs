/*
 * Lays out the page for choosing a material to record as missing on a task. A fixed header holds a
 * search input bound to the view model's SearchFilter. The main panel repeats one list item per
 * entry of the view model's Materials, showing its MaterialKey and Description. Clicking an item
 * is bound to the root view model's SelectMaterial.
 */
using System.Linq.Expressions;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.X;
using AppBase.UIXView.Elements.Base;
using static EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility;

namespace MOT.ViewModel.Task
{
    public class MLTaskMaterialsAddMissingView : BasePage
    {
        /// <summary>
        /// Path of the HTML page this view renders into.
        /// </summary>
        public const string HtmlPage = "/task/logistics/TaskMaterialsAddMissing.html";

        #region HTML
        public override void SetJSFilePath()
        {
            // The script resource name matches the full type name of this class.
            AddJSFilePath("MOT.ViewModel.Task.MLTaskMaterialsAddMissingView.js");
        }

        public override string SetPageTitle()
        {
            return "MOT.ViewModel.Task.MLTaskMaterialsAddMissingView";
        }
        protected override void BuildMainPanelFixedHeader(ref VerticalPanel fixedHeader)
        {
            // The label floats over the input, and the search icon sits at the leading edge of the
            // field.
            fixedHeader.AddChild(new LabelInput(new Label(NlsStringUIX.Translate("TaskMaterialsAddMissing.Search", "Search"), TypographyStyle.SubTitle2),
                new InputField(KOBuilder.Input<MLTaskMaterialsAddMissingViewModel>(x => x.SearchFilter, KOBindmodeType.oneway))
                {
                    IconPosition = PositionEnum.leading,
                    Icon = new Icon(IconType.Search)
                }
            ) { FloatingLabel = true });
        }

        protected override void Build(MainPanel mainPanel)
        {
            var customerPanel = mainPanel;
            // The list is a hoverable search-result list whose items are generated from the
            // Materials collection.
            customerPanel.AddChild
            (
                new List(ListStyle.SearchResult, false)
                        {
                    KOBind = KOBuilder.Foreach<MLTaskMaterialsAddMissingViewModel>(x => x.Materials)
                    , Hoverable = true
                }.AddChild
                (
                    new ListItem(new VerticalPanel().AddChild(new TextField(KOHelpers.KoUnwrap<MOT.Storage.OM.MaterialMaster>(x => x.MaterialKey), TypographyStyle.SubTitle2))
                               .AddChild(new TextField(KOHelpers.KoUnwrap<MOT.Storage.OM.MaterialMaster>(x => x.Description), TypographyStyle.SubTitle1)))
                    { KOBind = KOBuilder.MarkingClick(KOHelpers.Root("SelectMaterial")) }
                )
            );

        }
        protected override void BuildHeader()
        {
            // Builds the standard header with the translated title inside the page body.
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("TaskMaterialsAddMissing_Title", "Add Missing Material"),Html.Body);
        }
        #endregion
    }
}
