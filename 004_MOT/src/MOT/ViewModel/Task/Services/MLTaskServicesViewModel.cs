/*
 * Screen model for one task's services. It holds the merged list, offers an add command and opens
 * an info screen for a tapped entry. Adding creates the add view model, subscribes to
 * NewServiceAdded, returns to the TASK_SERVICES stack marker and navigates to the add screen. When
 * a service is added, the list is rebuilt from the task and the app goes back one screen. A
 * selection arriving off the UI thread is posted to it before navigating.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Task;
using MOT.Storage.OM;
using System;

namespace MOT.ViewModel.Task.Services
{
    public class MLTaskServicesViewModel : XViewModel
    {
        public static readonly string StackMark = "TASK_SERVICES";

        public MLTaskServicesList TaskServicesList { get; set; }
        protected MTask _task;
        public MTask Task { get { return _task; } }

        public RelayCommand AddPerformedCommand { get; private set; }

        public MLTaskServicesViewModel(MTask task, MLTaskServicesList taskServicesList)
        {
            // Visibility comes from the user grant, and enabling only from a task that is InWork
            // or Completed. Both are evaluated once here, so later status changes do not update
            // them. A null task throws on Status.
            AddPerformedCommand = new RelayCommand(OnAddPerformedService)
            {
                IsVisible = MLApplication.MLInstance.UserGrants.CanUSE_TASK_MATERIALS(),
                IsEnabled = task.Status == TaskStatus.InWork.ToInt() ||
                            task.Status == TaskStatus.Completed.ToInt()
            };


            // The list is sorted by master key once, at construction; later Update calls refill it
            // through Set without sorting here.
            taskServicesList.TaskServiceInfoList.Sort((x, y) => string.Compare(x.ServiceMaster.Key, y.ServiceMaster.Key));

            TaskServicesList = taskServicesList;
            _task = task;
        }

        protected virtual void OnAddPerformedService(object userdata)
        {
            MLTaskServicesAddPerformedViewModel svVm = MLApplication.MLInstance.MLViewModelFactory.CreateTaskServicesAddParformedViewModel(_task);
            svVm.NewServiceAdded += OnNewServiceAdded;

            // Returning to the marker first makes this screen the top before the add screen is
            // pushed.
            XApplication.Instance.BackToPreviousMarker(StackMark);

            XScreen scrn = MLApplication.MLInstance.XViewFatory.CreateTaskServicesAddPerformedScreen(svVm);

            XApplication.Instance.NavigateTo(scrn, NavigationType.Back);
        }

        /// <summary>
        /// Is called when an entry in the list is selected.
        /// </summary>
        public void OnSelectServiceByIndex(int index)
        {
            // Off the UI thread the list is indexed later, inside the posted event, against its
            // contents at that moment; an out-of-range index throws either way.
            if (!MApplication.Instance.Platform.IsUIThread())
            {
                MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(ev =>
                {
                    OnSelectPerformedService(TaskServicesList.TaskServiceInfoList[index]);
                    return EventResult.Canceled();
                }));
            }
            else
            {
                OnSelectPerformedService(TaskServicesList.TaskServiceInfoList[index]);
            }
        }

        public virtual void OnSelectPerformedService(MLTaskServiceInfo selectedTaskService)
        {
            if (selectedTaskService == null)
                return;

            MLTaskServiceInfoViewModel vm = MLApplication.MLInstance.MLViewModelFactory.CreateMlTaskServiceInfoViewModel(_task, selectedTaskService);
            vm.ServiceChanged += OnServiceChanged;
            XScreen scrn = MLApplication.MLInstance.XViewFatory.CreateTaskServiceInfoView(vm);

            XApplication.Instance.BackToPreviousMarker(StackMark);
            XApplication.Instance.NavigateTo(scrn, NavigationType.Back);
        }

        public virtual void OpenAdditionalServiceInfos(int index)
        {
        }

        protected virtual void OnNewServiceAdded(object sender, ServiceAddArgs args)
        {
            // Rebuilds the merged list, then leaves the add screen, because that model's post step
            // does not navigate when a handler is subscribed.
            TaskServicesList.Update(_task);
            XApplication.Instance.BackToPreviousScreen();
        }

        protected void OnServiceChanged(object sender, EventArgs args)
        {
        }
    }
}
