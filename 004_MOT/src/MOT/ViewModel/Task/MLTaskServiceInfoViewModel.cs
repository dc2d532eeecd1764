/*
 * A screen model for one service of a task. At construction it snapshots the performed quantity
 * into InitialQuantities and hooks the performed record's PropertyChanged. It also hooks the
 * holder's PropertyChanged, which drives the add command's visibility. Each change to the
 * performed record goes through OnServicePropertyChanged to PersistChanges, which writes it to
 * TaskServiceStorage and raises ServiceChanged. Ok runs the OnOkLogic hook and navigates back.
 * Cancel copies the snapshot back into the holder, unhooks and navigates back.
 */
using System;
using System.ComponentModel;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase;
using MOT.Storage.OM;
using MOT.ViewModel.Task.Services;

namespace MOT.ViewModel.Task
{
	public class MLTaskServiceInfoViewModel : XViewModel
	{
		public const string StackMark = "/logistics/TaskServiceInfo.html";

		protected MLTaskServiceInfo InitialQuantities;

		private MLTaskServiceInfo _taskServiceInfo;

		public event EventHandler ServiceChanged;

		protected void NotifyServiceChanged()
		{
			if (this.ServiceChanged != null)
				this.ServiceChanged(this, null);
		}

		public MLTaskServiceInfo TaskServiceInfo
		{
			get { return this._taskServiceInfo; }
			set { this.SetProperty(ref this._taskServiceInfo, value); }
		}

		public MOT.Communication.Datatypes.Task.MTask Task { get; private set; }

		public MMenuCommand AddPerformedCommand { get; private set; }

		protected virtual void PersistChanges()
		{
			try
			{
				// If storing throws, the error is shown and ServiceChanged is not raised.
				MOT.Storage.TaskServiceStorage.Instance.SetTaskService(Task.Id, _taskServiceInfo);
				NotifyServiceChanged();
			}
			catch (Exception ex)
			{
				MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Error);
			}
		}

		protected MMenuCommand _okCommand;

		protected MMenuCommand _cancelCommand;

		public MLTaskServiceInfoViewModel(MOT.Communication.Datatypes.Task.MTask task, MLTaskServiceInfo tsi) : base()
		{
			// The snapshot is taken before any handler is hooked. CopyQuantities copies nothing
			// when tsi has no performed record, so Cancel then restores nothing, and a service
			// added on this screen stays.
			InitialQuantities = new MLTaskServiceInfo();
			CopyQuantities(tsi, InitialQuantities);

			this.AddPerformedCommand = new MMenuCommand(
				MApplication.GuiTranslate("MLTaskServices_AddPerformed", "Add performed"),
				this.OnAddPerformed, null, null);

			this._okCommand = new MMenuCommand(
				MApplication.GuiTranslate("Ok", "Ok"),
				delegate(MEvent ev)
				{
					OnOkLogic();

					XApplication.Instance.BackToPreviousScreen();

					return EventResult.Canceled();
				}, null, null);

			this._cancelCommand = new MMenuCommand(
				MApplication.GuiTranslate("Cancel", "Cancel"),
				delegate(MEvent ev)
				{
					// Restoring happens before unhooking. So if setting Quantity raises
					// PropertyChanged, the restored values are also persisted.
					CopyQuantities(InitialQuantities, tsi);
					UnregisterPropertyChangeEvents();
					XApplication.Instance.BackToPreviousScreen();

					return EventResult.Canceled();
				}, null, null);

			this._taskServiceInfo = tsi;
			// This only hooks a performed record that exists now. One added later is hooked in
			// OnAddPerformed.
			RegisterPropertyChangeEvents();

			this.Task = task;
			// Adding is enabled only for tasks in status InWork, TripStarted or Completed.
			AddPerformedCommand.IsEnabled = this.Task.Status == TaskStatus.InWork.ToInt() || this.Task.Status == TaskStatus.TripStarted.ToInt() ||
											this.Task.Status == TaskStatus.Completed.ToInt();

			_taskServiceInfo.PropertyChanged += OnTaskServiceInfoPropertyChanged;
			// Called with null arguments to set the add command's initial visibility.
			OnTaskServiceInfoPropertyChanged(null, null);
		}

		protected virtual void OnOkLogic()
		{}

		protected override void Dispose(bool disposing)
		{
			UnregisterPropertyChangeEvents();

			base.Dispose(disposing);
		}

		protected void RegisterPropertyChangeEvents()
		{
			if (TaskServiceInfo.Performed == null)
			{
				return;
			}

			TaskServiceInfo.Performed.PropertyChanged += OnServicePropertyChanged;
		}

		protected void UnregisterPropertyChangeEvents()
		{
			if (TaskServiceInfo.Performed == null)
			{
				return;
			}

			TaskServiceInfo.Performed.PropertyChanged -= OnServicePropertyChanged;
		}

		protected virtual void OnServicePropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			PersistChanges();
		}

		/// <summary>
		/// Copies only Quantity and TaskId. When the destination has no performed record, SetUsed
		/// first creates an empty one.
		/// </summary>
		protected void CopyQuantities(MLTaskServiceInfo srcTmi, MLTaskServiceInfo destTmi)
		{
			if (srcTmi.Performed != null)
			{
				if (destTmi.Performed == null)
				{
					destTmi.SetUsed(new PerformedService());
				}

				destTmi.Performed.Quantity = srcTmi.Performed.Quantity;
				destTmi.Performed.TaskId = srcTmi.Performed.TaskId;
			}
		}

		public void OpenAdditionalMaterialInfos(object o)
		{
		}

		protected virtual void OnTaskServiceInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The add command shows only when the user has the task-materials grant and no
			// performed record exists yet. SetUsed raises "Performed", so the command hides once
			// one is added.
			AddPerformedCommand.IsVisible = MLApplication.MLInstance.UserGrants.CanUSE_TASK_MATERIALS(false) && _taskServiceInfo.Performed == null;
		}

		protected virtual EventResult OnAddPerformed(MEvent ev)
		{
			// Reuses the stored record for this task and service key, or builds a new one from the
			// service master. Either way the quantity is set to 1 before storing.
			PerformedService us = MOT.Storage.TaskServiceStorage.Instance.FindByTaskIdAndKey(Task.Id, _taskServiceInfo.ServiceMaster.Key);
			if (us == null)
			{
				us = new PerformedService(_taskServiceInfo.ServiceMaster);
			}

			us.TaskId = Task.Id;
			us.Quantity = 1;

			try
			{
				us = MOT.Storage.TaskServiceStorage.Instance.PerformServiceInTask(us);
			}
			catch (Exception ex)
			{
				MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Error);
				return EventResult.Canceled();
			}

			// SetUsed adopts us if the holder had no performed record. Otherwise it adds
			// us.Quantity to the existing record's quantity.
			_taskServiceInfo.SetUsed(us);
			// Removing before adding keeps the handler from being subscribed twice when an
			// existing record is reused.
			us.PropertyChanged -= OnServicePropertyChanged;
			us.PropertyChanged += OnServicePropertyChanged;
			// Raising Quantity by hand runs OnServicePropertyChanged, which persists the record
			// and raises ServiceChanged.
			us.OnPropertyChanged("Quantity");

			return EventResult.Canceled();
		}

		public override void AssignMenuCommands(XScreen xcs)
		{
			xcs.AddMenuElement(this.AddPerformedCommand);

			xcs.AddMenuElement(this._okCommand);
			xcs.AddMenuElement(this._cancelCommand);
		}
	}
}
