/*
 * Builds the markup for a task-list page bound to MLTasksListViewModel and to helper functions in
 * script. Build adds an outer list that repeats over ItemsSource. Each entry is a collapsible
 * group with its own heading and an inner list over that group's TaskInfos. Each task row is a
 * clickable item, and its text lines, background colour and priority icon come from script
 * functions called with the current task. The fixed header adds a sort selector guarded by an Any
 * condition on SortingList, and the page header shows ViewListTitle. The builder methods are
 * virtual, so subclasses can change headings, rows or icons.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using static EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility;
using MOT.ViewModel.TaskList;
using System;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;

namespace MOT.ViewModel.TaskList
{
    public class MLTasksListView : BasePage
    {
        /// <summary>
        /// The bindings below call script functions such as getRow0, getStatusCol and
        /// getPriorityCol by name, so they depend on this header script being loaded.
        /// </summary>
        public MLTasksListView() : base()
        {
            // Include the converters (i.e. getRow1(), getRow2(), SelectTask(), etc.)
            HeaderExt = "<script src='https://static.example/js/converters.js'></script>";
        }

        public override void SetJSFilePath()
        {
            // The script name mirrors this class's namespace and type name.
            AddJSFilePath("MOT.ViewModel.TaskList.MLTasksListView.js");
        }

        public override String SetPageTitle()
        {
            return "MLTasksListView";
        }



        // The main entrypoint of the UI. Define your layout here.
        protected override void Build(MainPanel mainPanel)
        {
            mainPanel.AddChild(TaskListBuilder(mainPanel));
        }

        protected override void BuildMainPanelFixedHeader(ref VerticalPanel fixedHeader)
        {
            var sortingElement = new Select();
            fixedHeader.AddChild(sortingElement);

            sortingElement.Condition = KOHelpers.Any<MLTasksListViewModel>(x => x.SortingList);
            // The chosen entry goes into SortingSelected, with Code as each option's value and
            // Text as its label.
            sortingElement.KOBind = KOBuilder.Select<MLTasksListViewModel, MOT.Communication.Datatypes.Lov.MLOVEntry>(x => x.SortingSelected, x => x.SortingList, l => l.Code, l => l.Text);
        }

        // This will generate markup for the list
        protected virtual List TaskListBuilder(MainPanel mainPanel)
        {
            var list = new List(ListStyle.SearchResult);
            // Inside each repetition the binding context is one grouping, which is why the inner
            // list binds against TaskListGrouping.
            list.KOBind = KOBuilder.Foreach<MLTasksListViewModel>(x => x.ItemsSource, KOBindmodeType.none);
            list.Gap = Gap.Normal;

            // Groups start collapsed, and the heading shows "--" when the key expression yields an
            // empty value.
            var groupPanel = new CollapsablePanel(
                new TextField(KOHelpers.FillIfEmptyTxt(KeyString(), "--"), TypographyStyle.Heading3),
                defaultCollapsed: true
            ) { Fit = true };

            // The inner list repeats once per ITaskInfo in the grouping, and each task gets one
            // item from TaskListItemBuilder.
            var taskList = new List(ListStyle.SearchResult) { KOBind = KOBuilder.Foreach<TaskListGrouping>(x => x.TaskInfos, KOBindmodeType.none) };
            taskList.Children.Add(TaskListItemBuilder());
            groupPanel.Children.Add(taskList);

            list.Children.Add(new ListItem(groupPanel));
            return list;
        }

        /// <MethodIntention>
        /// Makes string value for Grouping non-empty rows
        /// </MethodIntention>
        protected virtual string KeyString()
        {
            // TaskListBuilder passes this value to FillIfEmptyTxt as every group's heading, so an
            // override changes all group titles at once.
            return "KeyStringValue";
        }


        private ListItem TaskListItemBuilder()
        {
            var item = new ListItem();
            item.Styles = EvviRel.AppBase.UIXView.Elements.Styles.StylesBuilder.BorderLeft(ElementLength.SpacingUnit.large);
            // A click calls SelectTask on the root view model, and the background takes whatever
            // colour getStatusCol returns for this task.
            item.KOBind = KOBuilder.MarkingClick(KOHelpers.Root("SelectTask"))
                .AddStyle(KOStyleProperty.backgroundColor, $"getStatusCol($data)");

            // The text rows sit on the left and the icons from TaskRowIconBuilder on the right.
            item.Children.Add(UIXBuilder.LeftRightInfoPanel(new IElement[] { TaskRowsBuilder() }, TaskRowIconBuilder()));

            return item;
        }

        protected virtual VerticalPanel TaskRowsBuilder()
        {
            var layout = new VerticalPanel();
            layout.Width = ElementLength.FitContent();

            layout.Children.Add(new TextField() { Style = TypographyStyle.Paragraph, KOBind = KOBuilder.Text<ITaskInfo>(t => t.Id, null, KOBindmodeType.none), });
            layout.Children.Add(new TextField() { Style = TypographyStyle.SubTitle1, KOBind = KOBuilder.Text($"getRow0($data)") });
            layout.Children.Add(new TextField() { Style = TypographyStyle.SubTitle1, KOBind = KOBuilder.Text($"getRow1($data)") });

            layout.Children.Add(new LabelText(new Label(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("TaskList.NodeStatus", "Node status"), TypographyStyle.SubTitle1)
            {
            },
            new TextField()
            {
                KOBind = KOBuilder.Text($"$data.TaskNode.StateTranslated")
            }
            )
            {
                // The node-status line appears only when the task's TaskNode is a valid value, so
                // StateTranslated is never read for tasks without a node.
                Condition = KOHelpers.IsValidValue(KOHelpers.Data("TaskNode"))
            });

            // getRow3 is placed before getRow2, so the last two lines appear in that order.
            layout.Children.Add(new TextField() { Style = TypographyStyle.Smallest, KOBind = KOBuilder.Text($"getRow3($data)") });
            layout.Children.Add(new TextField() { Style = TypographyStyle.Smallest, KOBind = KOBuilder.Text($"getRow2($data)") });
            return layout;
        }
        protected virtual IElement[] TaskRowIconBuilder()
        {
            return new IElement[] { StatusPrioIconBuilder() };
        }

        protected virtual IElement StatusPrioIconBuilder()
        {
            // The flash is hidden when getPriorityCol returns '#FFF'; any other result, for
            // example '#F00', is shown and used as the icon's colour.
            return new Icon(IconType.Flash) { Condition = KOHelpers.KoUnwrap(@"getPriorityCol($data) !== '#FFF'"), KOBind = KOBuilder.Style(KOStyleProperty.color, $"getPriorityCol($data)") };
        }

        protected override void BuildHeader()
        {
            // The title is bound to ViewListTitle and written into the page body.
            UIXViewUtility.BuildKonomaHeader(KOBuilder.Text<MLTasksListViewModel>(x => x.ViewListTitle, null, KOBindmodeType.none), Html.Body);
        }
    }
}
