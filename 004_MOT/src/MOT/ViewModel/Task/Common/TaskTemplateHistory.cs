/*
 * Loads the result rows of one named task template query for a task and shows them as a list in an
 * HTML screen, from which a row can be opened in a detail screen. The constructor works out a
 * title and starts the query at once. The query runs as a platform event: the first handler calls
 * the service with the task id and the query name, which travels in the event's additional data,
 * and the second handler gets that result back and loads it into QueryResultList.
 */
using System;
using EvviRel.AppBase;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Sql.warehousing;
using MOT.Storage;
using MOT.ViewModel.Vanstock.New;

namespace MOT.ViewModel.Task.Common
{
    public class TaskTemplateHistory : XViewModel
    {
        /// <summary>
        /// Used both as this view's HTML path and as the navigation marker that OnOpenTaskDetail
        /// returns to before it opens a detail screen.
        /// </summary>
        public const string STACKMARK = "/task/common/TaskTemplateHistory_QueryResult.html";

        private string _queryName;
        private readonly MTask _task;
        public string ViewHtml { get { return STACKMARK; } }

        public string Title { get; set; }

        public ObservableRangeCollection<MTaskTemplateHistory> QueryResultList { get; set; }

        public TaskTemplateHistory(MTask task, string queryName)
        {
            _task = task;
            _queryName = queryName;

            // try to get a better title
            var lst = task.FieldMap["TASK_TEMPLATE_QUERIES"] as List<Dictionary<String, String>>;
            // Takes the DESCRIPTION of the first entry whose NAME equals the query name. A missing
            // list or no match gives null, so the title falls back to the raw query name.
            string t = lst?.FirstOrDefault(e => e["NAME"] == queryName)?["DESCRIPTION"];

            Title = t ?? queryName;

            QueryResultList = new ObservableRangeCollection<MTaskTemplateHistory>();
            TaskTemplateSqlQuery();
        }

        public void TaskTemplateSqlQuery()
        {
            // The query name is passed as the event's additional data, and TaskTemplateSqlBack
            // reads it back from ev.Additional.
            MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(TaskTemplateSqlBack, TaskTemplateSqlPost), _queryName);
        }

        private EventResult TaskTemplateSqlBack(MEvent ev, EventResult param)
        {
            var queryName = (string)ev.Additional;
            // The rows are wrapped in EventResult.OK, so TaskTemplateSqlPost finds them in
            // ResultValue.
            return EventResult.OK(MonoService.Instance.ExecuteTaskTemplateSqlQuery(_task.Id, queryName));
        }

        private void TaskTemplateSqlPost(MEvent ev, EventResult param)
        {
            // The as cast turns a result of any other type into null before it is passed to Set.
            var execResult = param.ResultValue as List<MTaskTemplateHistory>;
            QueryResultList.Set(execResult);
        }

        public void OnOpenTaskDetail(int idx)
        {
            // The index comes from the HTML page; an index at or past the end of the list is
            // logged and the call does nothing.
            if (idx >= QueryResultList.Count)
            {
                Logger.error("TaskTemplateHistory.OnOpenTaskDetail() Invalid index from html !!!!");
                return;
            }

            TaskTemplateHistoryDetails ttHistory = new TaskTemplateHistoryDetails(this.QueryResultList[idx].Row);

            XScreen xcs = MLApplication.MLInstance.XViewFatory.
                CreateWebViewScreen(ttHistory.ViewHtml, ttHistory, null, "/task/common/TaskTemplateHistory_Details.html");

            // Unwinds the navigation stack to this list's marker first, so the detail screen is
            // pushed directly above the list.
            XApplication.Instance.BackToPreviousMarker(STACKMARK, true);
            XApplication.Instance.NavigateTo(xcs, NavigationType.Back);
        }

        public override void AssignMenuCommands(XScreen screen)
        {
        }
    }
}
