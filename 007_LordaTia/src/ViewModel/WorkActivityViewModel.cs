/*
 * Loads the user's work activities from the server and presents them grouped by day, newest first,
 * with only today's group marked editable. Loading starts from the constructor on the UI thread,
 * fetches on a worker thread and rebuilds the groups back on the UI thread. Changing an activity's
 * time sends the change to the server in the background, patches the cached list and regroups it
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Log;
using MOT;
using MOT.Communication;
using MOT.Communication.Datatypes;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes;

namespace LordaTia.ViewModel
{
    public class WorkActivityViewModel : XViewModel
    {
        /// <summary>
        /// Cached server list. RefreshList and UpdateWorkActivity both read it, so it must be
        /// loaded before either runs.
        /// </summary>
        private List<MWCWorkActivity> _workActivities;
        private IEnumerable<WorkActivityGroup> _activityGroups;

        public IEnumerable<WorkActivityGroup> ActivityGroups
        {
            get => _activityGroups;
            private set => SetProperty(ref _activityGroups, value);
        }

        public WorkActivityViewModel()
        {
            // Starts empty so bindings have a sequence before the server answers.
            _activityGroups = Enumerable.Empty<WorkActivityGroup>();
            LoadData();
        }

        private void LoadData()
        {
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                var ct = MApplication.Instance.Platform.ShowActivityScreen(true);
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        _workActivities = MonoServiceEvveTra.EvveTraInstance.GetWorkActivities(ct);
                        MApplication.Instance.PostponeExecuteInUI(RefreshList);
                    }
                    catch (Exception e)
                    {
                        EvviRel.AppBase.Log.Logger.error(e);
                        // A returned message marks failure and the continuation shows it as a
                        // warning; null means success.
                        return MApplication.Translate("WorkActivity_FailedRetrieveList", "Error in comminucation to server.");
                    }
                    return null;
                }).ContinueWith(t =>
                {
                    MLApplication.MLInstance.PostponeExecuteInUI(() =>
                    {
                        if (t.Result != null)
                        {
                            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), t.Result, MessageType.Warn);
                        }
                        // The activity screen is hidden after both success and failure.
                        MApplication.Instance.Platform.HideActivityScreen();   //Stop activity screen
                    });
                });
            });
        }

        private void RefreshList()
        {
            var today = DateTime.Now.Date;
            // Sorting newest first before grouping keeps groups in first-seen order, so days come
            // newest first and each day's activities run in descending time. For today at 14:00
            // and 09:00 and yesterday at 17:00, this gives today (14:00, 09:00, editable), then
            // yesterday (17:00, not editable). Each activity needs a Time, because Value is read
            // unguarded. The query is deferred and reruns on each enumeration.
            ActivityGroups = _workActivities
                .OrderByDescending(wa => wa.Time.Value)
                .GroupBy(wa => wa.Time.Value.Date)
                .Select(g => new WorkActivityGroup
                {
                    Date = g.Key,
                    Editable = g.Key == today,
                    Activities = g
                });
        }

        public void UpdateWorkActivity(int id, DateTime newTime)
        {
            MEventHandler eventHandler = new MEventHandler()
            {
                OnEventBackground = (ev, result) =>
                {
                    // The server call comes first, then the cached entry is changed in place.
                    // SingleOrDefault throws if two activities share the id.
                    MonoServiceEvveTra.EvveTraInstance.UpdateWorkActivity(id, newTime);
                    var workActictity = _workActivities.SingleOrDefault(wa => wa.Id == id);
                    if (workActictity != null)
                    {
                        workActictity.Time = newTime;
                    }
                    return EventResult.OK();
                },
                OnEventPost = (ev, result) =>
                {
                    // Regrouping after the change moves the activity to its new day and recomputes
                    // editability.
                    RefreshList();
                }
            };

            MLApplication.MLInstance.Platform.ExecuteEvent(eventHandler);
        }

        public class WorkActivityGroup
        {
            public bool Editable { get; set; }
            public DateTime Date { get; set; }
            public IEnumerable<MWCWorkActivity> Activities { get; set; }
        }
    }
}
