/*
 * Builds the page where a material is picked to report as returned. A fixed header holds a search
 * input bound to SearchFilter, and a hoverable result list repeats one row per entry of Materials.
 * Each row's click goes to the view model's SelectMaterial. The bindings are typed against
 * MLTaskMaterialsAddReturnedViewModel, so renaming its members must be matched here.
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
    /// <summary>
    /// Searchable list page for picking a material to report as returned; its bindings target
    /// MLTaskMaterialsAddReturnedViewModel.
    /// </summary>
    public class MLTaskMaterialsAddReturnedView : BasePage
    {
        /// <summary>
        /// Same path as MLTaskMaterialsAddReturnedViewModel.Html returns.
        /// </summary>
        public const string HtmlPage = "/task/logistics/TaskMaterialsAddReturned.html";

        #region HTML
        public override void SetJSFilePath()
        {
            AddJSFilePath("MOT.ViewModel.Task.MLTaskMaterialsAddReturnedView.js");
        }

        public override string SetPageTitle()
        {
            return "MOT.ViewModel.Task.MLTaskMaterialsAddReturnedView";
        }
        protected override void BuildMainPanelFixedHeader(ref VerticalPanel fixedHeader)
        {
            // Typing here sets SearchFilter, whose setter reruns the material master query (at
            // most MAX_RESULT, 50, hits) and replaces Materials, so the list below refreshes.
            fixedHeader.AddChild(new LabelInput(new Label(NlsStringUIX.Translate("TaskMaterialsAddReturned.Search", "Search")),
                KOBuilder.Input<MLTaskMaterialsAddReturnedViewModel>(x => x.SearchFilter))
            {
                FloatingLabel = true,
                Icon = new Icon(IconType.Search)
            });
        }

        protected override void Build(MainPanel mainPanel)
        {
            // One list row per entry of Materials, showing its key and description; a click returns it.
            mainPanel.AddChild(new List(ListStyle.SearchResult)
            {
                KOBind = KOBuilder.Foreach<MLTaskMaterialsAddReturnedViewModel>(x => x.Materials),
                Hoverable = true,
                Children =
                {
                    new ListItem()
                    {
                        // Inside the foreach the binding context is the row's MaterialMaster, so
                        // the handler is looked up on the root view model rather than the row.
                        KOBind = KOBuilder.MarkingClick(KOHelpers.Root("SelectMaterial")),
                        Children =
                        {
                            new TextField() { KOBind = KOBuilder.Text<MOT.Storage.OM.MaterialMaster>(x => x.MaterialKey) },
                            new TextField() { KOBind = KOBuilder.Text<MOT.Storage.OM.MaterialMaster>(x => x.Description) }
                        }
                    }
                }
            });
        }
        protected override void BuildHeader()
        {
            // The header carries only the translated title; the search input lives in the fixed
            // header above.
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("TaskMaterialsAddReturned_Title", "Add Returned Material"),Html.Body);
        }
        #endregion
    }
}
