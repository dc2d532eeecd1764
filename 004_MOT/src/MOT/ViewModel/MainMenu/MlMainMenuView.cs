/*
 * Builds the main menu page as a tree of UI elements. Build sets up the main panel, adds one Menu,
 * fills it with five collapsible sections in a fixed order, then appends a footer below it. Each
 * section method pairs a translated title and icon with the list from its matching Add...Commands
 * method and hands them to MenuSectionBuilder, which wraps the items in a collapsed panel. Menu
 * items refer to view-model commands only by name strings through KOBuilder.MarkingMenu. The
 * footer binds through lambda expressions on MlMainMenuViewModel. Almost every step is virtual, so
 * a subclass can replace a section, its item list or the footer.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase;
using EvviRel.AppBase.UIXView.Elements.Styles;
using System.Timers;
using System.Linq.Expressions;
using AppBase.UIXView.Elements.Base;


#pragma warning disable IDE1006
namespace MOT.ViewModel.MainMenu
{
    public class MlMainMenuView : BasePage
    {


        public const string HtmlViewConst = "/MainMenu.html";

        public MlMainMenuView() : base()
        {

        }

        /// <summary>
        /// Returns a fixed key-like string as the title. Unlike the section titles, it is not
        /// passed through NlsStringUIX.Translate here.
        /// </summary>
        public override string SetPageTitle()
        {
            return "UIX.MOT.MainMenu";
        }

        /// <summary>
        /// The script name is a literal string, so renaming or moving this class does not update
        /// it.
        /// </summary>
        public override void SetJSFilePath()
        {
            base.AddJSFilePath("MOT.ViewModel.MainMenu.MLMainMenuView.js");
        }

        /// <summary>
        /// Turns off the base page footer. Build adds the page's own footer from GetFooter inside
        /// the main panel instead.
        /// </summary>
        public override FooterConfig SetFooterConfig()
        {
            var footer = new FooterConfig();

            footer.NoFooter = true;

            return footer;
        }
        /// <summary>
        /// Left empty so the page is built without the base header.
        /// </summary>
        protected override void BuildHeader()
        {

        }

        protected override void Build(MainPanel mainPanel)
        {
            // Adds a page-specific CSS class to the main panel, next to the layout settings set in
            // code below.
            mainPanel.CSS.Add("lo-main-panel--main-menu");

            mainPanel.Fit = true;
            // Centers the menu column horizontally and starts it at the top, so a long list of
            // expanded sections grows downward.
            mainPanel.XAlignment = LayoutAlignment.Center;
            mainPanel.YAlignment = LayoutAlignment.Start;

            // One outer Menu holds all sections. Each section gets its own inner Menu from
            // MenuSectionBuilder.
            var menu = new Menu()
            {
                Hoverable = false,
                Gap = Gap.Small
            };
            mainPanel.AddChild(menu);
            // The order of these calls is the on-screen order of the sections. The footer is added
            // after the menu, so it always sits below the last section.
            AddCalendarCommandsSection(menu);
            AddOrdersCommandsSection(menu);
            AddLogisticsCommandsSection(menu);
            AddUserCommandsSection(menu);
            AddSystemMenuSection(menu);

            mainPanel.AddChild(GetFooter());

        }

        protected virtual void AddUserCommandsSection(Menu mainMenu)
        {
            mainMenu.AddChild(MenuSectionBuilder(NlsStringUIX.Translate("MainMenu_User", "User"), IconType.User, AddUserCommands()));
        }

        protected virtual void AddLogisticsCommandsSection(Menu mainMenu)
        {
            // Only this section passes a condition, KoUnwrap("LogisticsEnabled"), which becomes
            // the panel's Condition. The other sections leave Condition null.
            mainMenu.AddChild(MenuSectionBuilder(NlsStringUIX.Translate("MainMenu_Logistics", "Logistics"), IconType.Truck, AddLogisticsCommands(), KOHelpers.KoUnwrap("LogisticsEnabled")));
        }

        protected virtual void AddOrdersCommandsSection(Menu mainMenu)
        {
            mainMenu.AddChild(MenuSectionBuilder(NlsStringUIX.Translate("MainMenu_Orders", "Orders"), IconType.Document, AddOrdersCommands()));
        }

        protected virtual void AddCalendarCommandsSection(Menu mainMenu)
        {
            mainMenu.AddChild(MenuSectionBuilder(NlsStringUIX.Translate("MainMenu_TimeClock", "Time Clock"), IconType.Clock, AddCalendarCommands()));
        }

        protected virtual void AddSystemMenuSection(Menu mainMenu)
        {
            mainMenu.AddChild(MenuSectionBuilder(NlsStringUIX.Translate("MainMenu_System", "System"), IconType.Settings, AddSystemCommands()));
        }

        protected virtual IElement GetSectionTitle(NlsStringUIX nlsStr, IconType icon)
        {
            return new ListItem(new Title(nlsStr, TypographyUtility.TypographyStyle.Heading2)
            {
                Icon = new Icon(icon)
            });
        }


        protected virtual VerticalPanel GetFooter()
        {
            // The footer has a top border and top padding to separate it from the sections, and
            // its width is fitted to its content.
            var footer = new VerticalPanel
            {
                Padding = StylesBuilder.PaddingTop(ElementLength.SpacingUnit.larger),
                Styles = StylesBuilder.BorderTop(ElementLength.SpacingUnit.smaller),
                XAlignment = LayoutAlignment.None,
                Width = ElementLength.Fit()
            };

            // Each switch has two bindings. Condition uses the *Enabled flag to decide whether the
            // switch applies, and Checked binds its state to the setting itself. Because these use
            // typed lambdas, renaming a view-model property is caught at compile time, unlike the
            // string command names used elsewhere.
            footer.AddChild(new Switch { Condition = KOHelpers.KoUnwrap((MlMainMenuViewModel x) => x.LegacyViewEnabled), KOBind = KOBuilder.Checked((MlMainMenuViewModel x) => x.LegacyView), Label = new Label(NlsStringUIX.Translate("LegacyView", "Legacy View")) });
            footer.AddChild(new Switch { Condition = KOHelpers.KoUnwrap((MlMainMenuViewModel x) => x.DarkModeEnabled), KOBind = KOBuilder.Checked((MlMainMenuViewModel x) => x.DarkMode), Label = new Label(NlsStringUIX.Translate("DarkMode", "Dark Mode")) });
            footer.AddChild(new Button
            {
                KOBind = KOBuilder.MarkingMenu("LogoutCommand"),
                Icon = new Icon(IconType.Logout),
                Style = ButtonStyle.Primary,
                Label = new Label(NlsStringUIX.Translate("MainMenu_Logout", "Logout"), TypographyUtility.TypographyStyle.ParagraphBold),
                Width = ElementLength.Fit()
            });

            return footer;
        }

        /// <summary>
        /// Every MarkingMenu string has to match a command name exactly. A typo here still
        /// compiles, but the button has no matching command.
        /// </summary>
        protected virtual List<MainMenuItem> AddCalendarCommands()
        {
            return new List<MainMenuItem>
            {
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("OpenTimeClockCommand"),NlsStringUIX.Translate("MainMenu_TimeManagement", "Time Management")),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("OpenResourceCalendarCommand"),NlsStringUIX.Translate("MainMenu_ResourceCalendar", "Resource Calendar")),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("OpenResourceAgendaCommand"),NlsStringUIX.Translate("MainMenu_ResourceAgenda", "Work Time")),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("OpenResourceWorkHistoryOverviewCommand"),NlsStringUIX.Translate("MainMenu_ResourceWorkHistoryOverview", "Work History")),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("OpenGanttCommand"),NlsStringUIX.Translate("MainMenu_ResourcePlanning", "Resource Planning")),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("OpenSynchronizedResourceAgendaCommand"),NlsStringUIX.Translate("MainMenu_SynchronizedResourceAgenda", "Agenda"))
            };
        }


        protected virtual List<MainMenuItem> AddOrdersCommands()
        {
            var orders = new List<MainMenuItem>();

            // The nested initializer `Label = { TextField = { ... } }` does not create new
            // objects. It sets Style on the Label and TextField that the constructor already
            // created, so both must be non-null after construction. The result makes Active Task
            // the only bold entry.
            orders.Add(new MainMenuItem(MenuItemType.standardBtn, KOBuilder.MarkingMenu("OpenActiveTaskCommand"), NlsStringUIX.Translate("MainMenu_ActiveTask", "Active Task")) { Label = { TextField = { Style = TypographyUtility.TypographyStyle.ParagraphBold } } });
            // AddMetaInfo returns the item itself, so it can be chained inside Add. Its string
            // names the count value attached to this entry. Entries without it carry no count.
            orders.Add(new MainMenuItem(MenuItemType.standardBtn, KOBuilder.MarkingMenu("OpenScheduledTaskListCommand"), NlsStringUIX.Translate("MainMenu_PlannedTasks", "Planned Tasks")).AddMetaInfo("ScheduledTasksCount"));
            orders.Add(new MainMenuItem(MenuItemType.standardBtn, KOBuilder.MarkingMenu("OpenWorkbasketTaskListCommand"), NlsStringUIX.Translate("MainMenu_WorkbasketTasks", "Workbasket")).AddMetaInfo("WorkbasketOrdersCount"));
            orders.Add(new MainMenuItem(MenuItemType.standardBtn, KOBuilder.MarkingMenu("OpenPlannableTaskListCommand"), NlsStringUIX.Translate("MainMenu_PlanningTasks", "Planning Tasks")));
            orders.Add(new MainMenuItem(MenuItemType.standardBtn, KOBuilder.MarkingMenu("OpenPulledTaskListCommand"), NlsStringUIX.Translate("MainMenu_PulledTasks", "Pulled Tasks")));
            orders.Add(new MainMenuItem(MenuItemType.standardBtn, KOBuilder.MarkingMenu("OpenClosedTaskListCommand"), NlsStringUIX.Translate("MainMenu_ClosedTasks", "Closed Tasks")).AddMetaInfo("ClosedOrdersCount"));
            orders.Add(new MainMenuItem(MenuItemType.standardBtn, KOBuilder.MarkingMenu("OpenTaskWorkListCommand"), NlsStringUIX.Translate("MainMenu_WorkTasks", "Work Tasks")));
            orders.Add(new MainMenuItem(MenuItemType.standardBtn, KOBuilder.MarkingMenu("OpenProjectTaskListCommand"), NlsStringUIX.Translate("MainMenu_ProjectTasks", "Project Tasks")).AddMetaInfo("ProjectOrdersCount"));
            orders.Add(new MainMenuItem(MenuItemType.standardBtn, KOBuilder.MarkingMenu("OpenRequiredInstrumentsCommand"), NlsStringUIX.Translate("MainMenu_RequiredInstruments", "Required Instruments")).AddMetaInfo("NumRequiredInstruments"));

            return orders;

        }


        protected virtual List<MainMenuItem> AddLogisticsCommands()
        {
            // Eight logistics entries. Three of them, Deliveries, Inventory and Purchase Orders,
            // carry a count name. This whole list is shown only under the LogisticsEnabled
            // condition set on the section.
            return new List<MainMenuItem> {
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("OpenVanstockCommand"),NlsStringUIX.Translate("MainMenu_Vanstock", "Vanstock")),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("ChangeVanstockCommand"),NlsStringUIX.Translate("MainMenu_ChangeVanstock", "Change Vanstock")),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("OpenDeliveriesCommand"),NlsStringUIX.Translate("MainMenu_Deliveries", "Deliveries")).AddMetaInfo("DeliveriesCount"),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("OpenAvailabilityCheckCommand"),NlsStringUIX.Translate("MainMenu_AvailabilityCheck", "Availability Check")),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("OpenPackagingMaterialCommand"),NlsStringUIX.Translate("MainMenu_PackagingMaterial", "Return Materials")),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("OpenInventoryCountCommand"),NlsStringUIX.Translate("MainMenu_Inventory", "Inventory")).AddMetaInfo("InventoryTaskCount"),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("OpenMaterialsDayListCommand"),NlsStringUIX.Translate("MainMenu_MaterialsDayList", "Materials Day List")),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("OpenPurchaseOrderListCommand"),NlsStringUIX.Translate("MainMenu_PurchaseOrderList", "Purchase Orders")).AddMetaInfo("PurchaseOrdersCount") };
        }


        protected virtual List<MainMenuItem> AddUserCommands()
        {
            return new List<MainMenuItem>
            {

                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("ExpensesCommand"),NlsStringUIX.Translate("MainMenu_Expenses", "Expenses")),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("OpenAbsenceRequestCommand"),NlsStringUIX.Translate("MainMenu_AbsenceRequest", "Absence Request")),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("SwitchUserCommand"),NlsStringUIX.Translate("MainMenu_SwitchUserCommand", "Switch User")),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("SwitchProfileCommand"),NlsStringUIX.Translate("MainMenu_SwitchProfileCommand", "Switch Profile")),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("OpenMlogisticsAlertsCommand"),NlsStringUIX.Translate("MainMenu_MlogisticsAlerts", "Info")),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("ForceSynchronizeActiveTaskCommand"),NlsStringUIX.Translate("MainMenu_SynchronizeActiveTask", "Syncronize Order")),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("OpenPersonalTextCommand"),NlsStringUIX.Translate("MainMenu_PersonalText", "Personal Text")),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("MessagesCommand"),NlsStringUIX.Translate("MainMenu_NewNotification", "Notifications")).AddMetaInfo("NotificationMessageCount"),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("ConfigurationCommand"),NlsStringUIX.Translate("MainMenu_Configuration", "Configuration")),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("EnableOfflineModeCommand"),NlsStringUIX.Translate("MainMenu_EnableOfflineMode", "Go Offline")),
                new MainMenuItem(MenuItemType.standardBtn,KOBuilder.MarkingMenu("DisableOfflineModeCommand"),NlsStringUIX.Translate("MainMenu_DisableOfflineMode", "Go Online"))
            };
        }

        protected virtual List<MainMenuItem> AddSystemCommands()
        {
            // The list is empty, so the System section is still added but holds no entries unless
            // a subclass overrides this method.
            return new List<MainMenuItem> { };
        }

        /// <summary>
        /// A null commandList gives a section with an empty inner Menu, not an error. A null
        /// iconType gives a panel with no icon. With the default condition of null, the panel gets
        /// no condition.
        /// </summary>
        protected IElement MenuSectionBuilder(NlsStringUIX nlsStringUIX, IconType? iconType, List<MainMenuItem> commandList, string condition = null)
        {
            // Gap.None keeps the items of one section tight. Spacing between sections comes from
            // the outer Menu's Gap.Small.
            var commandListPanel = new Menu { Gap = Gap.None };
            if (commandList != null)
            {
                foreach (var command in commandList)
                {
                    commandListPanel.AddChild(command);
                }
            }
            // Every section starts collapsed each time the page is built.
            var sectionPanel = new CollapsablePanel(nlsStringUIX, iconType != null ? new Icon(iconType.Value) : null, defaultCollapsed: true) { Fit = true };
            // Assigned even when null, which leaves the section without a condition.
            sectionPanel.Condition = condition;
            // The inner Menu goes into the panel's Children, so it is hidden while the panel is
            // collapsed.
            sectionPanel.Children.Add(commandListPanel);
            return sectionPanel;
        }

    }
}
