/*
 * Builds the page for picking a service engineer to hand a task to. The header shows the view
 * model's ViewTitle, and a fixed search field binds to Filter. Its icon fires "Search". The main
 * panel has a Knockout foreach list over Resources. Each row shows the engineer's name and working
 * region, plus a phone link when a mobile number exists. Clicking a row fires "SelectResource". A
 * text block in its place says no engineer was found. All bindings are typed against
 * ForwardSplitTaskBaseViewModel for the page and IActiveServiceEngineer for each row.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.UIXView.Elements.Composed;

namespace MOT.ViewModel.Task
{
    public class ForwardSplitTaskView : BasePage
    {
        /// <summary>
        /// Path of the HTML page that this view renders to.
        /// </summary>
        public const string HtmlViewConst = "/task/ForwardSplitTask.html";

        public ForwardSplitTaskView()
        {
            
        }

        public override void SetJSFilePath()
        {
            // The script resource name is the namespace plus the class name, for example
            // "MOT.ViewModel.Task.ForwardSplitTaskView.js".
            AddJSFilePath($"{GetType().Namespace}.{nameof(ForwardSplitTaskView)}.js");
        }

        public override string SetPageTitle()
        {
            // The title is the literal class name, "ForwardSplitTaskView", and is not translated.
            return nameof(ForwardSplitTaskView);
        }

        protected override void BuildHeader()
        {
            var ko = KOBuilder.Text<ForwardSplitTaskBaseViewModel>(x => x.ViewTitle);
            UIXViewUtility.BuildKonomaHeader(ko, Html.Body);
        }


        protected override void BuildMainPanelFixedHeader(ref VerticalPanel fixedHeader)
        {
            var labelInput =
                new LabelInput(
                    new Label(NlsStringUIX.Translate("ForwardTask_Search", "Name"),
                        TypographyUtility.TypographyStyle.ParagraphBold),
                    new AppBase.UIXView.Elements.Base.InputField(KOBuilder.Input<ForwardSplitTaskBaseViewModel>(x => x.Filter))
                    {
                        IconPosition = PositionEnum.trailing
                    })
                {
                    // The trailing search icon binds a click to the view model's "Search" handler,
                    // so typing into Filter alone does not start a search.
                    Icon = new Icon(IconType.Search)
                    {
                        KOBind = KOBuilder.Click("Search")
                    },
                    FloatingLabel = true
                };

            fixedHeader.AddChild(labelInput);
        }

        protected override void Build(MainPanel mainPanel)
        {

            // This value is true when Resources has any entry, so the list below is rendered only
            // while there is something to show.
            var showIsEmpty = new AppBase.UIXView.KOBinding.JS.PValue(
                KOHelpers.Any<ForwardSplitTaskBaseViewModel>(x => x.Resources));
            
            
            var list = new List(ListStyle.None, false)
            {
                KOBind = KOBuilder.Foreach<ForwardSplitTaskBaseViewModel>(x => x.Resources),
                Condition = showIsEmpty.Evaluate(),
                Hoverable = true,                
                    Children =
                    {
                        // ListItem
                        new ListItem(UIXBuilder.InfosAndActionPanel(
                                new VerticalPanel
                                {
                                    Children =
                                    {
                                        new Label(KOHelpers
                                                .TryJoin<MOT.Sql.task.IActiveServiceEngineer>(" ", x => x.LastName, x => x.FirstName),
                                            TypographyUtility.TypographyStyle.ParagraphBold),
                                        new TextField(KOHelpers.KoUnwrap<MOT.Sql.task.IActiveServiceEngineer>(x => x.WorkingRegion),
                                            TypographyUtility.TypographyStyle.Meta)
                                    }
                                }, new Hyperlink(Hyperlink.HyperlinkType.url, KOHelpers.KoUnwrap<MOT.Sql.task.IActiveServiceEngineer>(x => x.Mobile),
                                    null, IconType.Phone)
                                {
                                    Condition = KOHelpers.KoUnwrap<MOT.Sql.task.IActiveServiceEngineer>(x => x.Mobile)
                                }))
                        {
                            // The click is bound on the whole list item, so tapping anywhere in a
                            // row selects that engineer.
                            KOBind = KOBuilder.Click("SelectResource")
                        }
                    }
            };
            mainPanel.AddChild(list);
            
            
             // This repeats the same Any(Resources) test as above; negating it shows the fallback
             // text exactly when the list is hidden.
             var showIsNotEmpty =
                new AppBase.UIXView.KOBinding.JS.PValue(KOHelpers.Any<ForwardSplitTaskBaseViewModel>(x => x.Resources));
             
             mainPanel.AddChild(new TextField(NlsStringUIX.Translate("ForwardSplitTask_NoResourcesFound", "No service engineer found"),
                        TypographyUtility.TypographyStyle.Subheading)
                { Condition = showIsNotEmpty.Negate().Evaluate() });
        }




    }
}
