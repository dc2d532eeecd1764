/*
 * Shows tasks on a map with an optional navigate menu command. For MWCTask items it builds one
 * marker at the execution location, with the main contact's HTML-encoded full name in bold and
 * PlanDt on a second line; other tasks use the base markers. The navigate command opens the
 * platform navigator at the selected task's location.
 */
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Task;
using MOT.ViewModel.Task;
using EvveTra.Communication.Datatypes.Task;

namespace EvveTra.ViewModel.Task {
    public class EvveTraMapViewModel : MLMapViewModel {
        protected MMenuCommand MapNavigateCommand = new MMenuCommand(MApplication.GuiTranslate("Navigate to", "Navigate to"), null);

        /// <param name="tasks">Tasks to show</param>
        /// <param name="showNavigation">Show navigation button</param>
        public EvveTraMapViewModel(IEnumerable<MTask> tasks, bool showNavigation = false): base(tasks) {
            MapNavigateCommand.MenuIndex = 10;
            MapNavigateCommand.IconName = EvveTraIconNameConstants.GpsNav;
            MapNavigateCommand.OnEvent.OnEventPre = OnMapNavigate;
            // showNavigation defaults to false, so callers must pass true for the command to be
            // visible.
            MapNavigateCommand.IsVisible = showNavigation;
        }

        protected override List<Marker> GetMarkerForTask(MTask t) {
            if (t is MWCTask wCTask) {
                // A null or empty name becomes string.Empty, giving "<b></b><br>" followed by
                // PlanDt; PlanDt is appended without encoding.
                var planedStart = string.IsNullOrEmpty(wCTask.MainContact.ContactInformation.FullName)
                    ? string.Empty
                    : wCTask.MainContact.ContactInformation.FullName;
                var info = wCTask.PlanDt;
                var marker = new Marker() {
                    TaskId = wCTask.Id,
                    Latitude = wCTask.ExecutionLocation.Location.Latitude,
                    Longitude = wCTask.ExecutionLocation.Location.Longitude,
                    Text = "<b>" + System.Net.WebUtility.HtmlEncode(planedStart) + "</b><br>" + info
                };
                return new List<Marker>() {marker};
            }

            return base.GetMarkerForTask(t);
        }

        public override void AssignMenuCommands(XScreen xcs) {
            // Only this command is added; its visibility was fixed in the constructor.
            xcs.AddMenuElement(MapNavigateCommand);
        }

        protected EventResult OnMapNavigate(MEvent ev) {
            // Dereferences SelectedTask, so a task must be selected when the command fires.
            MApplication.Instance.Platform.OpenNavigatorToDestination(SelectedTask.ExecutionLocation.Location.Latitude, SelectedTask.ExecutionLocation.Location.Longitude);
            return EventResult.Canceled();
        }       
    }
}
