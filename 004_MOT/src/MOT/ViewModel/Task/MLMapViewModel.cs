/*
 * Builds map markers for a list of tasks, keeps a map centre as the mean of their coordinates, and
 * routes task selection either to the details screen or back to the task list. The constructor and
 * SetSelectedTask both call RebuildMarkers. RebuildMarkers clears Markers, fills them through
 * GetMarkerForTask and the two text helpers, logs each marker and then recomputes CenterPosition.
 * Markers and CenterPosition therefore match the selection and ShowNotSelectedTasksMarker as they
 * were at the last rebuild, so changing that flag alone takes effect only at the next rebuild.
 * StartNavigation hands a coordinate pair to the platform browser as a directions address.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Task;
using MOT.Storage;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MOT.ViewModel.Task
{
    public class MLMapViewModel : XViewModel
    {
        public const string MarkerTypeExecLoc = "ExecLoc";
        public const string MarkerTypeCurrentPos = "CurrentPos";

        public MTask SelectedTask { get; private set; } 

        public string LoBrowserLayers
        {
            get; set;
        }

        public IEnumerable<MTask> Tasks { get; private set; }

        public  List<Marker> Markers { get; private set; }

        public CenterPosition CenterPosition { get; private set; }

        public bool HighlighteSelctedMarker { get; set; } = false;

        public bool ShowNotSelectedTasksMarker { get; set; } = true;

        public MLMapViewModel(IEnumerable<MTask> tasks)
        {
            // The layer setting is read once, at construction, from the stored parameters.
            LoBrowserLayers = ParametersStorage.Instance.Get("MAP_LAYERS"); ;

            // A null task list becomes an empty list, so later loops over Tasks need no null
            // check. With no selection yet, the first rebuild shows markers for every task.
            Tasks = tasks == null ? new List<MTask>() : tasks;
            Markers = new List<Marker>();
            RebuildMarkers();
        }
        /// <summary>
        /// Appends a marker with no TaskId and does not recompute CenterPosition. The next
        /// RebuildMarkers clears it along with every other marker.
        /// </summary>
        public void AddMarker(String mark, double latitude, double longitude)
        {
            Markers.Add(new Marker()
            {
                Text = mark,
                Latitude = latitude,
                Longitude = longitude,
                Type = MarkerTypeExecLoc
            });
        }
        /// <summary>
        /// Passing null drops the selection, so the rebuild falls back to markers for all tasks.
        /// </summary>
        public virtual void SetSelectedTask(MTask t)
        {
            SelectedTask = t;
            RebuildMarkers();
        }

        /// <summary>
        /// With a selection and ShowNotSelectedTasksMarker true, the selected task's markers are
        /// added once, alongside those of the other tasks, and so count once in the centre average.
        /// </summary>
        public void RebuildMarkers()
        {
            // Clearing first stops markers from an earlier selection from piling up across
            // rebuilds.
            this.Markers.Clear();
            bool selectedTaskFound = false;
            if (SelectedTask != null)
            {
                foreach (MTask t in this.Tasks)
                {
                    // With ShowNotSelectedTasksMarker false, only the selected task contributes
                    // markers, and the centre is then the mean of its markers alone.
                    if (this.ShowNotSelectedTasksMarker == true && SelectedTask.Id != t.Id)
                    {
                        this.Markers.AddRange(GetMarkerForTask(t));
                    }
                    
                    if (SelectedTask.Id == t.Id)
                    {
                        this.Markers.AddRange(GetMarkerForTask(t));
                        selectedTaskFound = true;
                    }
                }
                // A selected task that is not in Tasks (matched by Id) still gets its markers,
                // appended after all others.
                if (!selectedTaskFound)
                {
                    Markers.AddRange(GetMarkerForTask(SelectedTask));
                }
            }
            else
            {
                foreach (MTask t in this.Tasks)                
                    this.Markers.AddRange(GetMarkerForTask(t));                
            }

            Logger.info("MLMapViewModel: Marker's coords: ------------");
            foreach (var item in Markers)
            {
                Logger.info("Task: {0} \t Lat: {1} \t Lon: {2} \t Text: '{3}'", item.TaskId, item.Latitude, item.Longitude, item.Text);
            }
            Logger.info("-------------------------------------------");

            // The centre is computed last, once the marker list is final.
            CalculateCenterPosition();
        }

        /// <summary>
        /// A task with IsFather true yields one marker per child, placed at the child's execution
        /// location and tagged with the child's Id; the parent's own location is not used, and a
        /// parent with no children yields none. Any other task yields exactly one marker. For
        /// example, a parent with three children gives three markers, none of them carrying the
        /// parent's Id.
        /// </summary>
        protected virtual List<Marker> GetMarkerForTask(MTask t)
        {
            List<Marker> newMarkers = new List<Marker>();

            if(t.IsFather == true)
            {
                foreach (var child in t.Children)
                {
                    string line1 = GetMarkerTextLine1(child);
                    string line2 = GetMarkerTextLine2(child);
                    double lat = child.ExecutionLocation.Location.Latitude;
                    double lon = child.ExecutionLocation.Location.Longitude;

                    newMarkers.Add(CreateMarker(child.Id, lat, lon, line1, line2, MarkerTypeExecLoc));
                }
            }
            else
            {
                string line1 = GetMarkerTextLine1(t);
                string line2 = GetMarkerTextLine2(t);
                double lat = t.ExecutionLocation.Location.Latitude;
                double lon = t.ExecutionLocation.Location.Longitude;

                newMarkers.Add(CreateMarker(t.Id, lat, lon, line1, line2, MarkerTypeExecLoc));
            }

            return newMarkers;
        }

        /// <summary>
        /// An empty location name gives an empty string, which leaves the bold first line of the
        /// marker text blank.
        /// </summary>
        protected virtual string GetMarkerTextLine1(MTask task)
        {
            if(string.IsNullOrEmpty(task.ExecutionLocation.LocationName) == false)
            {
                return task.ExecutionLocation.LocationName;
            }
            else
            {
                return String.Empty;
            }
        }
       
        /// <summary>
        /// A task without a planned date gets an empty second line; otherwise the date is formatted
        /// by DateTimeUtils.
        /// </summary>
        protected virtual string GetMarkerTextLine2(MTask task)
        {
            if (task.PlanDt.HasValue == false)
            {
                return String.Empty;
            }
            else
            {
                return DateTimeUtils.ToDateTime(task.PlanDt.Value);
            }
        }

        /// <summary>
        /// Takes the plain arithmetic mean, weighting every marker equally: markers at (10, 20) and
        /// (20, 40) give a centre of (15, 30). With no markers the division is skipped, which
        /// avoids dividing by zero, and the new CenterPosition keeps its constructed values.
        /// </summary>
        public void CalculateCenterPosition()
        {
            int count = 0;
            double latAccumulator = 0.0;
            double lonAccumulator = 0.0;

            CenterPosition cp = new CenterPosition();

            foreach (Marker mk in this.Markers)
            {
                latAccumulator += mk.Latitude;
                lonAccumulator += mk.Longitude;
                count++;
            }
            if (count!=0)
            {
                cp.Latitude = latAccumulator / count;
                cp.Longitude = lonAccumulator / count;
            }
            
            this.CenterPosition = cp;
        }

        /// <summary>
        /// The marker text is HTML: line1 in bold, a line break, then line2. A name of Depot with
        /// an empty date gives "&lt;b&gt;Depot&lt;/b&gt;&lt;br&gt;".
        /// </summary>
        protected Marker CreateMarker(int id, double lat, double lng, string line1, string line2, string type = MarkerTypeExecLoc)
        {
            return new Marker()
            {
                TaskId = id,
                Latitude = lat,
                Longitude = lng,
                Text = "<b>" + line1 + "</b><br>" + line2,
                Type = type
            };
        }

        /// <summary>
        /// Returns the tasks planned on the same calendar day as t, or on today when t is null, by
        /// comparing start-of-day values. PlanDt.Value is read for t and for every task, so each
        /// one needs a planned date.
        /// </summary>
        public List<MTask> ScheduledSameDay(MTask t)
        {
            DateTime dt = (t == null) ? DateTimeUtils.RoundToBeginOfDay(DateTime.Now) : DateTimeUtils.RoundToBeginOfDay(t.PlanDt.Value);
            return Tasks.Where(task => DateTimeUtils.RoundToBeginOfDay(task.PlanDt.Value) == dt).ToList();
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
        }

        /// <summary>
        /// An Id that is not in Tasks gives null, which sends the user back to the task list
        /// screen.
        /// </summary>
        public void SetSelectedTaskById(int taskId)
        {
            MTask selectedMTask =  Tasks.FirstOrDefault(t => t.Id == taskId);
            TaskListSelectionChanged(selectedMTask);
        }

        /// <summary>
        /// Both branches end at the MLTaskList marker. A task is shown by UpdateTaskScreen, which
        /// returns to that marker before opening the details; null returns there directly.
        /// </summary>
        public void TaskListSelectionChanged(MTask selectedMTask)
        {
            UpdateTaskScreen(selectedMTask);
            if (selectedMTask == null)
            {
                XApplication.Instance.BackToPreviousMarker("MLTaskList", true, null, true);
            }
        }

        public void StartNavigation(double  lat, double lon)
        {
            string gmap_url = ParametersStorage.Instance.Get("GMAP_URL");
            // A missing host setting shows a warning and logs an error, and no browser is opened.
            if (gmap_url.IsNullOrEmpty())
            {
                MApplication.Instance.ShowMessage("Warning", "Not possible to open gmaps", MessageType.Warn);
                Logger.error("Parameter GMAP_URL not set");
                return;
            }
            // The coordinates are formatted with the invariant culture so the decimal separator is
            // a dot whatever the device locale. They are appended as "lat,lon" after the
            // /maps/dir// path on the configured host.
            var uriPath = "https://" + gmap_url + "/maps/dir//" + lat.ToString("0.00000000", CultureInfo.InvariantCulture) + "," + lon.ToString("0.000000000", CultureInfo.InvariantCulture);
            MApplication.Instance.Platform.OpenUrlInBrowser(uriPath);
        }

        /// <summary>
        /// Going back to the MLTaskList marker before NavigateTo means each selection opens its
        /// details screen from the task list, not on top of an earlier details screen.
        /// </summary>
        private void UpdateTaskScreen(MTask selectedMTask)
        {
            if (selectedMTask == null)
            {
                return;
            }

            XApplication.Instance.BackToPreviousMarker("MLTaskList", true, null, true);

            MLTaskDetailsViewModel taskDetailsViewModel = MLApplication.MLInstance.MLViewModelFactory.CreateTaskDetailsViewModel(selectedMTask);
            XScreen taskDetialsScreen = MLApplication.MLInstance.XViewFatory.CreateTaskOverviewView(taskDetailsViewModel);
            XApplication.Instance.NavigateTo(taskDetialsScreen, EvviRel.AppBase.Gui.NavigationType.Back);
        }
    }
}
