/*
 * Builds the material list page. It sets the page title and the script resource, adds a translated
 * "Material List" header, then fills the main panel with an error text bound to the view model's
 * ErrorMsg. Below that comes a rounded, hoverable list bound through a foreach to
 * TaskMaterialInfoList. Each row shows the material key, the description and an informational
 * badge with the entry's DisplayMessage. A click on a row is routed to SelectMaterialInfo on the
 * root view model.
 */
using System.Collections.Generic;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace MOT.ViewModel.Task.Materials.Revisited
{
    public class MLTaskMaterialsView : BasePage
    {
        /// <summary>
        /// The title is the full type name string, matching the script resource name below.
        /// </summary>
        public override string SetPageTitle() { return "MOT.ViewModel.Task.Materials.Revisited.MLTaskMaterialsView"; }


        public override void SetJSFilePath()
        {
            AddJSFilePath("MOT.ViewModel.Task.Materials.Revisited.MLTaskMaterialsView.js");
        }

       protected override void BuildHeader()
       {
          UIXViewUtility.BuildKonomaHeader(
            NlsStringUIX.Translate("TaskMaterialsView_Title", "Material List"),
            Html.Body);
        }

        protected override void Build(MainPanel mainPanel)
        {
           // Bound against the page's view model, not a list item, so it shows one error message
           // above the list.
           mainPanel.AddChild(new TextField(
              KOHelpers.KoUnwrap<ViewModel.Task.MLTaskMaterialsViewModel>(x => x.ErrorMsg),
              TypographyUtility.TypographyStyle.Meta));

           // The single ListItem is a template that is repeated for each bound entry, and bindings
           // inside it resolve against TaskMaterialInfo.
           List materialList = new List(
  ListStyle.RoundedSearchResult)
              {
                 KOBind =
                    KOBuilder.Foreach<
                       TaskMaterialsList>(x => x.TaskMaterialInfoList),
                 Hoverable = true,
                 Children =
                 {
                    new ListItem(
                       UIXBuilder.InfosAndActionPanel(
                          new VerticalPanel(Gap.None)
                          {
                             Children =
                             {
                                new TextField(
                                   KOHelpers.KoUnwrap<
                                      TaskMaterialInfo>(
                                      x => x.MaterialMaster.MaterialKey),
                                   TypographyUtility
                                      .TypographyStyle
                                      .HeaderMedium),
                                new TextField(
                                   KOHelpers.KoUnwrap<
                                      TaskMaterialInfo>(
                                      x => x.MaterialMaster
                                         .Description),
                                   TypographyUtility
                                      .TypographyStyle
                                      .Meta)
                             }
                          },
                          new Badge(new TextField(KOHelpers.KoUnwrap<TaskMaterialInfo>(x => x.DisplayMessage), TypographyUtility.TypographyStyle.Meta))
                          {
                             // Informational variant only; the badge text comes entirely from
                             // DisplayMessage.
                             Variant = BadgeVariant.informational
                          }
                       )
                    )
                    {
                       // The click handler is looked up on the root view model, so
                       // SelectMaterialInfo lives there rather than on each material entry.
                       KOBind = KOBuilder.MarkingClick(
                          KOHelpers.Root(
                             "SelectMaterialInfo"))
                    }
                 }
              };

           mainPanel.AddChild(materialList);
        }

        public MLTaskMaterialsView()
        {

        }
    }
}
