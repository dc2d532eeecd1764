/*
 * Handles user actions on the task details screen: it opens the forward and split, substate,
 * package, form and template-history web views, posts task notices, starts and ends the trip home,
 * and reacts when a transaction network is finished, ignored or reset. Most handlers build a
 * web-view screen around a view model, unwind the navigation stack to a marker or to the first
 * screen showing this view model, and then navigate. When a network ends with a milestone status,
 * the matching event goes to the task state machine with OnTransitionDone as its callback. The
 * position handlers look a position up by id in MTask.Positions, resolve its form and save the
 * whole task through UpdateTask. Two small result handlers report failed server calls to the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;

using MOT.Bl.TaskFSM;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Networks;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Taskstatus;
using MOT.Communication.Datatypes.Transactionnetwork;
using MOT.Managers.Form;
using MOT.Model;
using MOT.Model.Network;
using MOT.Sql.task.sync;
using MOT.Storage;
using MOT.ViewModel.Forms;
using MOT.ViewModel.Forms.Components;
using MOT.ViewModel.Networks.TransactionNetwork;
using MOT.ViewModel.Report;
using MOT.ViewModel.Task.Common;
using MOT.ViewModel.Task.Package;
using EvviRel.AppBase.Log;
using Log = EvviRel.AppBase.Log;

namespace MOT.ViewModel.Task
{


    public partial class MLTaskDetailsViewModel: XViewModel, IDebugReport
    {
        #region events

        /// <summary>
        /// param.ResultValue must hold a ForwardTaskViewModel, or the cast throws. The stack is
        /// unwound to the overview marker, or to the root if that marker is missing, before the
        /// forward screen is pushed, so the new screen sits directly above the overview.
        /// </summary>
        protected virtual void OnForwardSePost(MEvent ev, EventResult param)
        {
            var s = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(@"/task/ForwardSplitTask.html", (ForwardTaskViewModel) param.ResultValue
                , stackMarker: ForwardTaskViewModel.StackMarker
                );
            XApplication.Instance.BackToPreviousMarker(STACKMARK_OVERVIEW, backRootIfNotFound: true);
            XApplication.Instance.NavigateTo(s, NavigationType.Back);
        }


        /// <summary>
        /// Returns a new SplitTaskViewModel for the current task as the OK result value. This is
        /// the type that OnSplitTaskPost casts param.ResultValue to.
        /// </summary>
        protected virtual EventResult OnSplitTaskBack(MEvent ev, EventResult param)
        {
            return EventResult.OK(MLApplication.MLInstance.MLViewModelFactory.CreateSplitTaskViewModel(MTask));
        }

        protected virtual void OnSplitTaskPost(MEvent ev, EventResult param)
        {
            // The forward and split flows use the same ForwardSplitTask.html page. Only the view
            // model and the stack marker differ.
            var s = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(@"/task/ForwardSplitTask.html", (SplitTaskViewModel)param.ResultValue
                , stackMarker: SplitTaskViewModel.StackMarker
                );
            XApplication.Instance.BackToPreviousMarker(STACKMARK_OVERVIEW, backRootIfNotFound: true);
            XApplication.Instance.NavigateTo(s, NavigationType.Back);
        }

   
        /// <summary>
        /// Text that is null, empty or only whitespace is dropped. In every case the internal flag
        /// is then reset to false, so the next notice defaults to the complaining type. The notice
        /// is sent to the server asynchronously and added to the local list without waiting for the
        /// reply. If the server call fails, AsyncHandler shows a message, but the local copy stays
        /// in the list.
        /// </summary>
        public virtual void OnSubmitTaskNotice(string userData)
        {
            if (ValidateInputs(userData))
            {
                MTaskNotice notice = CreateNotce(userData);

                MonoService.Instance.AddTaskNotice(new AsyncHandler(), this.MTask.Id, notice);

                // The list can be null on a task that has never held a notice, so it is created on
                // first use.
                if (MTask.TaskNotices == null)
                {
                    MTask.TaskNotices = new List<ITaskNotice>();
                }
                // Inserting at index 0 keeps the newest notice first.
                MTask.TaskNotices.Insert(0, notice);
                MTask.OnPropertyChanged("TaskNotices");
                // We must notice the properties because it's changed internally and tag {#if notEmpty(...)}
                // does not listen, it only listen for a change in the view model property
                this.NotifyPropertiesChanged();
            }
            // This runs after CreateNotce has read IsTaskNoticeInternal, so the current notice
            // keeps the type the user chose. Only later notices start from false again.
            SetProperty(ref _isTaskNoticeinternal, false, "IsTaskNoticeInternal");
        }

        protected virtual bool ValidateInputs(string userData)
        {
            // Examples: "  " trims to "" and returns false, null returns false, and " ok " returns
            // true.
            return userData != null && userData.Trim() != "";
        }

        protected virtual MTaskNotice CreateNotce(string userData)
        {
            // User joins the first and last name with no separator, so "Ann" and "Lee" become
            // "AnnLee". NoticeDate uses local time. The notice type reflects IsTaskNoticeInternal
            // at the moment of the call.
            return new MTaskNotice
            {
                User = MLApplication.MLInstance.ResourceModel.User.FirstName + MLApplication.MLInstance.ResourceModel.User.LastName,
                NoticeDate = DateTime.Now,
                Text = userData.Trim(),
                NoticeType = IsTaskNoticeInternal ? Communication.Datatypes.Task.NoticeType.TaskInternal : Communication.Datatypes.Task.NoticeType.TaskComplaining
            };
        }

        private EventResult OnStartTripToHomePre(MEvent ev)
        {
            // The outcome is handled later by TripToHomeAsyncHandler. The menus below are
            // recomputed right away, from whatever trip status the resource model holds after this
            // call.
            MLApplication.MLInstance.ResourceModel.StartTripToHome(new TripToHomeAsyncHandler());
            // The trip commands follow the trip status just set.
            SetMenusVisibilities();

            return null;
        }

        protected virtual EventResult OnEndTripToHomePre(MEvent ev)
        {
            // Passes the overview stack marker and false to the resource model. As with the start
            // of the trip, the menus refresh right after the call and do not wait for the async
            // result.
            MLApplication.MLInstance.ResourceModel.EndTripToHome(new TripToHomeAsyncHandler(), STACKMARK_OVERVIEW, false);
            SetMenusVisibilities();

            return null;
        }
        private void OnOpenTaskSubState(object userData)
        {
            // The substate screen is pushed on top of the current one without unwinding. Its
            // handler carries STACKMARK_OVERVIEW as its stack mark.
            var taskSubstateViewModel = new MLTaskSubstateViewModel(MTask);
            WebViewHandler webViewHanlder = new WebViewHandler(taskSubstateViewModel);
            webViewHanlder.StackMark = STACKMARK_OVERVIEW;
            var targetScreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(@"/task/TaskSubstate.html", taskSubstateViewModel, webViewHanlder);

            XApplication.Instance.NavigateTo(targetScreen, NavigationType.Back);
        }

        public void OnOpenPackageDetails()
        {
            var targetScreen = MLApplication.MLInstance.XViewFatory.CreateTaskOverviewView(this);

            // Unwinds to the earliest screen that shows this view model, skipping the current one,
            // and then pushes the package overview view.
            XApplication.Instance.BackToFirstScreenModel(this, skipCurrent: true);
            XApplication.Instance.NavigateTo(targetScreen, NavigationType.Back);
        }

        public void OnOpenPackageDetailsScreen()
        {
            // The page is pushed under STACKMARK_PACKAGE_DETAILS. OnOpenPackageInfoMotDetails and
            // OnOpenPackageTaskFromDetails unwind back to this marker.
            var targetScreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(
                @"/task/package/PackageDetails.html",
                this,
                null,
                MLLocationsAndPacketDetailsVM.STACKMARK_PACKAGE_DETAILS
            );

            XApplication.Instance.BackToFirstScreenModel(this, skipCurrent: true);
            XApplication.Instance.NavigateTo(targetScreen, NavigationType.Back);
        }

        public void OnOpenPackageInfoMotDetails()
        {
            var targetScreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(
                @"/task/package/PackageInfoMotDetails.html",
                this
            );
            // Unwinding to the package-details marker first keeps the info page directly above the
            // details page.
            XApplication.Instance.BackToPreviousMarker(MLLocationsAndPacketDetailsVM.STACKMARK_PACKAGE_DETAILS, skipCurrent: true);
            XApplication.Instance.NavigateTo(targetScreen, NavigationType.Back);
        }

        public void OnOpenPackageTask(int taskId)
        {
            OpenPackageTask(taskId);
        }
        public void OnOpenPackageTaskFromDetails(int taskId)
        {
            OpenPackageTask(taskId, MLLocationsAndPacketDetailsVM.STACKMARK_PACKAGE_DETAILS);
        }
        /// <summary>
        /// The stackmark is the package-details marker when the call comes from the details screen,
        /// and the default null otherwise. If LocationsAndPacketDetailsVM is null, the call only
        /// logs an error. For an active-task overview, the chosen id is stored in temporary storage
        /// and in ActualTask before the package task opens.
        /// </summary>
        private void OpenPackageTask(int taskId, string stackmark = default)
        {
            if (LocationsAndPacketDetailsVM == null)
            {
                Logger.error($"MLTaskDetailsViewModel.OnOpenPackageTask: LocationsAndPacketDetailsVM is null! taskId: {taskId}");
                return;
            }
            // stackmark: if packaged inside a task, where it was opened from the details screen, it is: STACKMARK_PACKAGE_DETAILS
            if (TaskOverviewType == TaskOverviewType.ActiveTask)
            {
                TempEntityStorage.Set(TASK_EXECUTION, ACTUAL_TASK, taskId);
                ActualTask = taskId;
                OnPropertyChanged(nameof(ActualTask));
            }
            LocationsAndPacketDetailsVM.OnOpenPackageTask(taskId, stackmark);

        }
        public virtual EventResult OnExecuteNetwork(MEvent ev, EventResult preResult)
        {
            // The network view model is built with OnNetworkDone and OnNetworkIgnored as its
            // completion callbacks. The menu refresh is queued on the UI thread, and the event
            // result is Canceled.
            var vm = new TransactionNetworkVM(MTask, MTask.Status, OnNetworkDone, OnNetworkIgnored, true, true, false);
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                SetMenusVisibilities();
            });
            return EventResult.Canceled();
        }

        /// <summary>
        /// If the task no longer has an active network, SetTask rebuilds the whole view. Otherwise
        /// only the menus and the MTask binding refresh, and any milestone other than Any becomes a
        /// state-machine event. refreshNetworkMenu only queues its work on the UI thread.
        /// </summary>
        protected void OnNetworkDone(TaskStatus milestone)
        {
            refreshNetworkMenu();
            XApplication.Instance.BackToPreviousMarker(STACKMARK_OVERVIEW, backRootIfNotFound: true);

            if (!MTask.HasActiveNetwork)
            {
                SetTask(MTask);
            }
            else
            {
                SetMenusVisibilities();
                OnPropertyChanged("MTask");

                if (milestone != TaskStatus.Any)
                {
                    // For example, milestone Completed dispatches a CompleteEvent and OnHold
                    // dispatches a HoldEvent. Any status not listed here, apart from Any,
                    // dispatches nothing.
                    switch (milestone)
                    {
                        case TaskStatus.TripStarted:
                            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new StartTripEvent(), this.MTask, OnTransitionDone);
                            break;
                        case TaskStatus.Rejected:
                            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new RejectEvent(), this.MTask, OnTransitionDone);
                            break;
                        case TaskStatus.OnHold:
                            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new HoldEvent(), this.MTask, OnTransitionDone);
                            break;
                        case TaskStatus.InWork:
                            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new InWorkEvent(), this.MTask, OnTransitionDone);
                            break;
                        case TaskStatus.Completed:
                            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new CompleteEvent(), this.MTask, OnTransitionDone);
                            break;
                    }
                }

            }

        }       

        protected void OnNetworkIgnored(int nId)
        {
            // Ignoring a network only queues a menu refresh. The task itself is left untouched.
            refreshNetworkMenu();
        }
     

        /*
         * this event is triggered Multi processor safe
         */
        protected virtual void OnNetworkReset(MEvent ev, EventResult eventResult)
        {
            refreshNetworkMenu();
        }

        /// <summary>
        /// The queued UI work unwinds to the first screen of this view model, then recomputes the
        /// menus and raises a change for MTask, so bindings on the task repaint.
        /// </summary>
        private void refreshNetworkMenu()
        {
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                XApplication.Instance.BackToFirstScreenModel(this);

                SetMenusVisibilities();
                OnPropertyChanged("MTask");
            });
        }

        /*
         * called multi processor safe
         */
        protected virtual EventResult OnNetworkResetBackground(MEvent ev, EventResult param)
        {

            Logger.info("!!!!!!!!!!!!!!!!  NETWORK RESET BY USER  !!!!!!!!!!!!!!!");


            // Item2 of the current-network tuple is the network. If there is none, nw is null and
            // both delete calls receive null ids. The network is read before anything is deleted
            // because its ids are needed afterwards.
            var nw = NetworkPersistency.Instance.GetCurrentNetwork(MTask)?.Item2;
            DeletePlugInData(nw?.Id);


            NetworkPersistency.Instance.DeleteCurrentNetworkData(nw?.NetworkStateId);

            // Querying again after the delete makes TaskStatusNetwork reflect what is stored now.
            TaskStatusNetwork = NetworkPersistency.Instance.GetCurrentNetwork(MTask);

            return EventResult.OK(null);

        }

        /// <summary>
        /// An empty hook. Subclasses override it to remove their own data for a network id, which
        /// may be null.
        /// </summary>
        public virtual void DeletePlugInData(int? id) { }

        /// <summary>
        /// Follows the same path as OnNetworkDone, except that the menu refresh is not queued
        /// first. nId is not read.
        /// </summary>
        protected virtual void OnEndNetwork(int nId, TaskStatus milestone)
        {
            XApplication.Instance.BackToPreviousMarker(STACKMARK_OVERVIEW, backRootIfNotFound: true);

            if (!MTask.HasActiveNetwork)
            {
                // repaint
                SetTask(MTask);
            }
            else
            {
                // paint only network menu
                SetMenusVisibilities();
                OnPropertyChanged("MTask");

                if (milestone != TaskStatus.Any)
                {
                    switch (milestone)
                    {
                        case TaskStatus.TripStarted:
                            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new StartTripEvent(), this.MTask, OnTransitionDone);
                            break;
                        case TaskStatus.Rejected:
                            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new RejectEvent(), this.MTask, OnTransitionDone);
                            break;
                        case TaskStatus.OnHold:
                            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new HoldEvent(), this.MTask, OnTransitionDone);
                            break;
                        case TaskStatus.InWork:
                            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new InWorkEvent(), this.MTask, OnTransitionDone);

                            break;
                        case TaskStatus.Completed:
                            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new CompleteEvent(), this.MTask, OnTransitionDone);
                            break;
                    }
                }
            }
        }

        protected virtual void OnIgnoredNetwork(int nId, TaskStatus milestone)
        {
            // An ignored network always leads to a full repaint through SetTask, whatever the
            // milestone.
            SetTask(MTask);
        }

        /// <summary>
        /// Updates one position locally and then saves the whole task. Status NEW also resets the
        /// position's form, while other statuses leave the form alone. A missing position list or
        /// an unknown id only logs, and nothing is saved.
        /// </summary>
        public virtual void SetTaskPositionStatus(int positionId, int status)
        {

            //locally update positions of this task:

            Logger.info("Set task position status. PosId=" + positionId + ", Status=" + status);

            if (MTask.Positions == null)
            {
                Logger.info("Visible positions is null!!");
                return;
            }

            var pos = MTask.Positions.FirstOrDefault(p => p.Id == positionId);

            if (pos == null)
            {
                Logger.info("Position not found!!");
                return;
            }
            // FormInfo holds the form id. A position without one, or whose form is not found,
            // still gets its new state.
            var f = pos.FormInfo == null ? null : MTask.GetFormById(pos.FormInfo);
            if (f != null)
            {
                switch (status)
                {
                    case MTaskPositionStateConstants.NEW: //Untouched
                        f.Reset();
                        break;
                    default:
                        break;
                }
            }
            // The state is set only after any form reset, and UpdateTask saves both changes
            // together.
            pos.State = status;

            MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(MTask);
        }

        /// <summary>
        /// Opens the form that belongs to a position, using a handler built from the form's type,
        /// the task and the position. Save stores the task and stays on the form. Confirm stores
        /// the task and unwinds to this screen. Reset unwinds without saving. If the position has
        /// no form, the call only logs.
        /// </summary>
        public virtual void OpenTaskPositionForm(int positionId)
        {

            Logger.info($"Open position form. PosId={positionId}");

            if (MTask.Positions == null)
            {
                Logger.info("Visible positions is null!!");
                return;
            }

            var pos = MTask.Positions.FirstOrDefault(p => p.Id == positionId);

            if (pos == null)
            {
                Logger.info("Position not found!!");
                return;
            }
            var f = pos.FormInfo == null ? null : MTask.GetFormById(pos.FormInfo);
            if (f != null)
            {

                var formHandler = MLApplication.MLInstance.FormManager.CreateFormHandler(new FormType(f), MTask, pos);

                var vm = new UIFormModel(MTask, formHandler);
                vm.SetForm(f);

                // The form is editable only while the task is InWork. A Completed task, for
                // example, gets a read-only form.
                if (MTask.Status != TaskStatus.InWork.ToInt())
                    vm.MakeReadOnly();

                vm.SaveCallback = () =>
                {
                    MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(MTask, null, false);
                }; 

                vm.ConfirmedCallback = () =>
                {

                    MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(MTask, null, false);

                    XApplication.Instance.BackToFirstScreenModel(this);
                };

                vm.ResetCallback = () =>
                {
                    XApplication.Instance.BackToFirstScreenModel(this);
                };

                var targetScreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(@"/forms/Form.html", vm);
                // Unwinding to the first screen of this view model before the push keeps the form
                // directly above it.
                XApplication.Instance.BackToFirstScreenModel(this);
                XApplication.Instance.NavigateTo(targetScreen, NavigationType.Back);
            }
        }

        protected virtual bool IsPositionExecutable(MTaskPosition pos)
        {
            // A position can be executed only if it is not read-only and the task is InWork.
            return !pos.ReadOnly && MTask.Status == TaskStatus.InWork.ToInt();
        }

        public void OpenForm(string iFormId, string configId, string ownerId, string formType)
        {

            // Each id string goes through Convert, so a non-numeric or null value becomes null in
            // the MFormIns key used to find the form.
            var formId = new MFormIns(MTask.Id, Convert(iFormId), Convert(configId), Convert(ownerId), formType);

            Logger.info($"OpenForm formId={formId}");
            MForm form = MTask.Forms.Find(formId);

            var vm = new UIFormModel(MTask);
            vm.SetUIForm(new UIForm(FormContext.New(MTask), form));
            // Forms opened this way are always read-only, unlike position forms.
            vm.MakeReadOnly();

            vm.SaveCallback = () =>
            {
                MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(MTask, null, false);
                // Saves both the task and the form record. Then it queues a call-style property
                // notification so that bound web-form lists recompute.
                FormStorage.Instance.Update(form);

                // after WebForms/getFormsByType in EST-Form we should update task status (task---->EST-Forms)
                lock (UIForms)
                {
                    // For a form of type A and subtype B, the entry is "GetWebFormsByType(A,B)".
                    // The lock on UIForms serialises additions to the shared notification list.
                    FuncCallPropertyNotifications.Add($"GetWebFormsByType({form.Type},{form.SubType})");
                }

            };
            // Reset does exactly what Save does, so it saves too.
            vm.ResetCallback = vm.SaveCallback;

            var targetScreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(@"/forms/Form.html", vm);
            XApplication.Instance.BackToFirstScreenModel(this);
            XApplication.Instance.NavigateTo(targetScreen, NavigationType.Back);
        }

        /// <summary>
        /// Examples: "12" gives 12, " 12 " gives 12 because TryParse accepts surrounding whitespace
        /// by default, "x" and "" give null, and null gives null.
        /// </summary>
        static private int? Convert(string s)
        {
            if (s == null)
            {
                return null;
            }

            if (!int.TryParse(s, out var v))
            {
                return null;
            }

            return v;
        }

        public void OnTaskTemplateQuery(string queryName)
        {
            TaskTemplateHistory vm = new TaskTemplateHistory(MTask, queryName);

            // TaskTemplateHistory supplies the HTML page itself, and the query-result page is
            // passed as an extra argument. The stack is unwound to the last screen of this view
            // model before the push.
            var targetScreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(vm.ViewHtml, vm
                                                                                        , null, "/task/common/TaskTemplateHistory_QueryResult.html"
                                                                                        );
            XApplication.Instance.BackToLastScreenModel(this);
            XApplication.Instance.NavigateTo(targetScreen, NavigationType.Back);
        }

        /// <summary>
        /// True iff resource is not ready for work
        /// </summary>
        public bool ResourceSuspended =>
            MLApplication.MLInstance.ResourceModel.Status == Communication.Datatypes.ResourceStatus.GOING_TO_HOME;

        #endregion


        /// <summary>
        /// Writes the status straight onto the task, and onto each child first if the task is a
        /// father. There is no state-machine transition and no save. The Debug methods below use it
        /// to set the source status and then dispatch one event. For example, DebugCompleteToClose
        /// sets Completed and then sends CloseEvent.
        /// </summary>
        private void forceStatus(int state)
        {
            if (MTask.IsFather)
            {
                foreach (var t in MTask.Children)
                {
                    t.Status = state;
                }
            }

            MTask.Status = state;

        }

        public void DebugInWorkCompleteReport()
        {
            forceStatus(TaskStatus.InWork.ToInt());
            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new CompleteEvent(), this.MTask, OnTransitionDone);
        }


        public void DebugInWorkOnHoldReport()
        {
            forceStatus(TaskStatus.InWork.ToInt());
            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new HoldEvent(), this.MTask, OnTransitionDone);
        }

        public void DebugCompleteToClose()
        {
            forceStatus(TaskStatus.Completed.ToInt());
            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new CloseEvent(), this.MTask, OnTransitionDone);
        }

        public void DebugInWorkInWork()
        {
            forceStatus(TaskStatus.InWork.ToInt());
            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new InWorkEvent(), this.MTask, OnTransitionDone);

        }


    }

    public class AckTaskInWbHandler : IAsyncResultHandler<AcknowledgeTaskResult>
    {
        /// <summary>
        /// On failure it shows the exception text, logs it and forces an immediate synchronisation.
        /// A successful result does nothing.
        /// </summary>
        public void AsyncResultHandler(MRpcMessage msg, AcknowledgeTaskResult result, Exception exception)
        {
            if (exception != null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Info);
                Log.Logger.error(exception);

                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
                return;
            }
        }        
    }

    public class AsyncHandler : IAsyncResultHandler<MTaskNotice>
    {
        /// <summary>
        /// On failure the translated message is shown with the exception text on its own line. The
        /// notice already added to the local list is not removed.
        /// </summary>
        public void AsyncResultHandler(MRpcMessage msg, MTaskNotice mAttachment, Exception exception)
        {
            if (exception != null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("TaldavexTaskDetailViewModel_ProblemSendingComment", "The notice has not been stored on the server. Please try again.") + "\n" + exception.Message, MessageType.Info);
            }
        }
    }

}
