using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel.Task.Materials;
using MOT.ViewModel.Vanstock.New;
using MOT.ViewModel.InventoryCounting;

namespace MOT.ViewModel.Task
{
	/// <summary>
	/// ML task materials view model.
	/// </summary>
	public class MLTaskMaterialsViewModel: MLAbstractTaskMaterialsViewModel
	{
		/// <summary>
		/// The task.
		/// </summary>
		protected MTask _task;

		/// <summary>
		/// The error message.
		/// </summary>
		private string _errorMsg = "";

		/// <summary>
		/// task materials list
		/// </summary>
		/// <value>
		/// The task materials list.
		/// </value>
		public TaskMaterialsList TaskMaterialsList  { get; set; }

		/// <summary>
		/// The task
		/// </summary>
		/// <value>The Task</value>
		public MTask Task
		{
			get
			{
				return _task;
			}
		}

		/// <summary>
		/// Add used materials command
		/// </summary>
		public RelayCommand AddUsedMaterial {  get; private set; }

		/// <summary>
		/// Add missing materials command
		/// </summary>
		public RelayCommand AddMissingMaterial { get; private set; }

		/// <summary>
		/// Add returned materials command
		/// </summary>
		public RelayCommand AddReturnedMaterial {  get; private set; }

		/// <summary>
		/// Gets or sets the barcode service.
		/// </summary>
		/// <value>The barcode service.</value>
		public BarcodeService BarcodeService { get; set; }

		/// <summary>
		/// A common error collector.
		/// </summary>
		/// <value>The error message.</value>
		public string ErrorMsg
		{
			get
			{
				return _errorMsg; 
			}
			set
			{
				SetProperty(ref _errorMsg, value, "ErrorMsg");
			}
		}

		/// <summary>
		/// The scan command
		/// </summary>
		private MMenuCommand _scanCommand;

		/// <summary>
		/// Initializes a new instance of the <see cref="MOT.ViewModel.Task.MLTaskMaterialsViewModel"/> class.
		/// </summary>
		/// <param name="task">Material for present Task.</param>
		/// <param name="taskMaterialsList">List of all task materials.</param>
		public MLTaskMaterialsViewModel(MTask task, TaskMaterialsList taskMaterialsList):base()
		{
			// The service is created before any command so that scans arriving via
			// CountingNotification always find a configured suffix; the stored preference
			// "BARCODESCANNER_SUFFIX" falls back to "#" when unset.
			BarcodeService = MLApplication.MLInstance.CreateBarcodeService();
			BarcodeService.ScanSuffix = MLApplication.MLInstance.Preferences.GetStoredValue("BARCODESCANNER_SUFFIX", "#");
			// Subscribing here means every constructed view model keeps receiving scan
			// notifications for the lifetime of the service.
			BarcodeService.CountingNotification += BarcodeProcessed;

			AddUsedMaterial = new RelayCommand(OnAddUsedMaterial)
			{
				IsVisible = MLApplication.MLInstance.UserGrants.CanUSE_TASK_MATERIALS(false)
				,IsEnabled = task.Status == TaskStatusExtensions.ToInt(TaskStatus.InWork) || task.Status == TaskStatusExtensions.ToInt(TaskStatus.Completed)
			};

			AddMissingMaterial = new RelayCommand(OnAddMissingMaterial)
			{
				IsVisible = MLApplication.MLInstance.UserGrants.CanMISSING_TASK_MATERIALS(false)
			};

			AddReturnedMaterial = new RelayCommand(OnAddReturnedMaterial)
			{
				IsVisible = MLApplication.MLInstance.UserGrants.CanRETURN_TASK_MATERIALS(false)
			};

			// Material masters are loaded in one batch keyed by id so each list entry can be
			// swapped for the full record below; entries whose id is not returned keep their
			// original master.
			Dictionary<int, MaterialMaster> matMasters = MLApplication.MLInstance.MaterialMasterManager.FindAsDictionary(taskMaterialsList.TaskMaterialInfoList.ToArray().Select(m => m.MaterialMaster.Id).ToArray(), 200);
			foreach (var mat in taskMaterialsList.TaskMaterialInfoList)
			{
				MaterialMaster fMat = null;
				// An entry with a null MaterialMaster skips the swap but still reaches the
				// warning, which reads its Id.
				if(mat.MaterialMaster != null && matMasters.TryGetValue(mat.MaterialMaster.Id, out fMat))
				{
					mat.MaterialMaster = fMat;
				}
				else
				{
					EvviRel.AppBase.Log.Logger.warn($"{this}: MaterialMasterId: {mat.MaterialMaster.Id} not found!!");
				}
			}

			// Sorting by MaterialKey uses string.Compare, so a null key sorts before any other
			// key.
			taskMaterialsList.TaskMaterialInfoList.Sort(delegate (MOT.ViewModel.Task.Materials.TaskMaterialInfo x, TaskMaterialInfo y)
			{
				return string.Compare(x.MaterialMaster.MaterialKey, y.MaterialMaster.MaterialKey);
			});

			TaskMaterialsList = taskMaterialsList;
			_task = task;
			// The scan menu entry only shows when the platform has a camera and the user holds the
			// barcode grant.
			_scanCommand = new MMenuCommand(MApplication.GuiTranslate("TaskContactsView_Scan", "Scan"), null)
			{
				OnEvent = new MEventHandler(OnScanPre),
				IsVisible = MApplication.Instance.Platform.IsCameraAvailable() && MLApplication.MLInstance.UserGrants.CanBARCODE_SCANNING(false)
				
			};
		}

		/// <summary>
		/// Ons the scan pre.
		/// </summary>
		/// <returns>The scan pre.</returns>
		/// <param name="ev">M event.</param>
		protected virtual EventResult OnScanPre(MEvent ev)
		{
			MApplication.Instance.Platform.ScanBarcode(ProcessBarcode, BarcodeService.ScanPrefix, BarcodeService.ScanSuffix);
			// Canceled is returned because the scan result arrives later through ProcessBarcode,
			// not through this event.
			return EventResult.Canceled();
		}

		private void BarcodeProcessed(object source, BarcodeEvent barcodeEvent)
		{
			// Scan notifications come from the barcode service, so handling is posted to the UI
			// thread before ErrorMsg or the list is touched.
			MLApplication.MLInstance.PostponeExecuteInUI(() => ProcessBarcodeEvent(barcodeEvent));
		}

		/// <summary>
		/// Processes the barcode event  in the user interface thread.
		/// </summary>
		/// <param name="barcodeEvent">Barcode event.</param>
		protected virtual void ProcessBarcodeEvent(BarcodeEvent barcodeEvent)
		{
			switch (barcodeEvent.EventType)
			{
				case BarcodeEventType.Scan:
					MaterialMaster[] matMasters = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialKeyOrExternalKey(barcodeEvent.Message, -1).ToArray();
					// Only a barcode that matches exactly one material key or external key is
					// booked; several matches and no match each set their own message.
					if(matMasters != null && matMasters.Count() == 1)
					{
						// One unit is booked per scan; zero affected rows means there was no stock
						// to draw from and the list is left unchanged.
						var affectedRows = TaskMaterialsStorage.Instance.TryUseMaterial(matMasters.ElementAt(0).MaterialKey, _task, 1);
						if (affectedRows == 0)
						{
							ErrorMsg = MApplication.Translate("NoStock", "No Stock found");
							break;
						}

						TaskMaterialsList.Update(_task);

						// A successful booking clears any message left by an earlier scan.
						ErrorMsg = "";
					}
					else if(matMasters != null && matMasters.Count() > 1)
					{
						ErrorMsg = MApplication.Translate("BarcodeNotUnique", "Barcode {0} is not unique", barcodeEvent.Message);
					}
					else
					{
						ErrorMsg = MApplication.Translate("MaterialNotFound", "No material found for barcode {0}", barcodeEvent.Message);
					}
					break;
				// Error events are ignored, so ErrorMsg keeps its previous text.
				case BarcodeEventType.Error:
					break;
			}
		}

		/// <summary>
		/// Processes the barcode.
		/// </summary>
		/// <param name="barcode">barcode string.</param>
		public void ProcessBarcode(string barcode)
        {
			BarcodeService.ProcessBarcode(barcode);
        }

		/// <summary>
		/// Assigns the menu commands.
		/// </summary>
		/// <param name="xcs">Xcs.</param>
		public override void AssignMenuCommands(XScreen xcs)
		{
			xcs.AddMenuElement(_scanCommand);
		}

		/// <summary>
		/// Ons the add used material.
		/// </summary>
		/// <param name="userdata">Userdata.</param>
		protected virtual void OnAddUsedMaterial(object userdata)
		{
			// Screens opened above this one are closed first so the modal dialog sits directly on
			// the materials screen.
			XApplication.Instance.BackToFirstScreenModel(this);

			MLTaskMaterialsAddUsedViewModel addUsedMaterialVM = MLApplication.MLInstance.MLViewModelFactory.CreateTaskMaterialsAddUserViewModel(_task);
			addUsedMaterialVM.NewMaterialAdded += OnNewMaterialAdded;

			XScreen xScreen = MLApplication.MLInstance.XViewFatory.CreateTaskMaterialsAddUsedScreen(addUsedMaterialVM);
			XApplication.Instance.NavigateTo(xScreen, NavigationType.Back);
		}

		/// <summary>
		/// Ons the add missing material.
		/// </summary>
		/// <param name="userdata">Userdata.</param>
		private void OnAddMissingMaterial(object userdata)
		{
			var addMissingMaterialVM = MLApplication.MLInstance.MLViewModelFactory.CreateTaskMaterialsAddMissingViewModel(Task.Id);
			addMissingMaterialVM.NewMaterialAdded += OnNewMissingMaterialAdded;

			//Close any opend Used Material dialog
			XApplication.Instance.BackToPreviousMarker(StackMark);
			XScreen xScreen = MLApplication.MLInstance.XViewFatory.CreateTaskMaterialsAddMissingScreen(addMissingMaterialVM);
			XApplication.Instance.NavigateTo(xScreen, NavigationType.Back);
		}

		/// <summary>
		/// Ons the add returned material.
		/// </summary>
		/// <param name="userdata">Userdata.</param>
		private void OnAddReturnedMaterial(object userdata)
		{
			XApplication.Instance.BackToFirstScreenModel(this);

			MLTaskMaterialsAddReturnedViewModel addReturnedMaterialVM = MLApplication.MLInstance.MLViewModelFactory.CreateTaskMaterialsAddReturnedViewModel(_task);
			addReturnedMaterialVM.NewMaterialAdded += OnNewReturnedMaterialAdded;

			XScreen xScreen = MLApplication.MLInstance.XViewFatory.CreateTaskMaterialsAddReturnedScreen(addReturnedMaterialVM);
			XApplication.Instance.NavigateTo(xScreen, NavigationType.Back);
		}

		/// <summary>
		/// Called when select used material by index.
		/// </summary>
		/// <param name="index">Index.</param>
		public void OnSelectUsedMaterialByIndex(int index)
		{
			// Selection can come from a non-UI thread; navigation is then run through the platform
			// event queue so it happens on the UI thread.
			if (!MApplication.Instance.Platform.IsUIThread())
			{
				MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(delegate (MEvent ev)
				{
					// The index is read when the event runs, so the list must not change between
					// the call and execution.
					OnSelectUsedMaterial(TaskMaterialsList.TaskMaterialInfoList[index]);
					return EventResult.Canceled();
				}), null);
			}
			else
			{
				OnSelectUsedMaterial(TaskMaterialsList.TaskMaterialInfoList[index]);
			}
		}

		/// <summary>
		/// Called when select used material is invoked.
		/// Navigate the app to a new Material info screen.
		/// </summary>
		/// <param name="selectedTaskMaterial">Selected task material.</param>
		public virtual void OnSelectUsedMaterial(TaskMaterialInfo selectedTaskMaterial)
		{
			if (selectedTaskMaterial == null)
			{
				return;
			}

			var taskMatInfoViewModel = MLApplication.MLInstance.MLViewModelFactory.CreateMlTaskMaterialInfoViewModel(_task, selectedTaskMaterial);
			taskMatInfoViewModel.MaterialChanged += OnMaterialChanged;

			XScreen xScreen = MLApplication.MLInstance.XViewFatory.CreateTaskMaterialInfoView(taskMatInfoViewModel);

			// Unwinding to StackMark keeps at most one info dialog stacked over the materials
			// list.
			XApplication.Instance.BackToPreviousMarker(StackMark);
			XApplication.Instance.NavigateTo(xScreen, NavigationType.Back);
		}

        /// <summary>
        /// Opens the additional material infos.
        /// </summary>
        /// <param name="index">Index.</param>
        public virtual void OpenAdditionalMaterialInfos(int index)
        {
            // Index is a position in the sorted TaskMaterialInfoList, matching the order the view
            // was given.
            var material = TaskMaterialsList.TaskMaterialInfoList.ElementAt(index).MaterialMaster.Value;
			AdditionalMaterialInfosViewModel vm = MLApplication.MLInstance.MLViewModelFactory
                .CreateAdditionalMaterialInfosViewModel(material);
            var xScreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/new/AdditionalMaterialInfo.html", vm);
            XApplication.Instance.BackToPreviousMarker(StackMark);
            XApplication.Instance.NavigateTo(xScreen, NavigationType.Back);
        }

		/// <summary>
		/// Raises the new material added event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="args">Arguments.</param>
		protected virtual void OnNewMaterialAdded(object sender, MaterialAddArgs args)
		{
			// Each add handler reloads the list from storage for this task and closes the add
			// dialog.
			TaskMaterialsList.Update(_task);
			XApplication.Instance.BackToPreviousScreen();
		}
		

		/// <summary>
		/// Raises the new missing material added event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="args">Arguments.</param>
		protected virtual void OnNewMissingMaterialAdded(object sender, MaterialAddMissingArgs args)
		{
			TaskMaterialsList.Update(_task);
			XApplication.Instance.BackToPreviousScreen();
		}

		/// <summary>
		/// Raises the new returned material added event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="args">Arguments.</param>
		protected virtual void OnNewReturnedMaterialAdded(object sender, MaterialAddReturnedArgs args)
		{
			TaskMaterialsList.Update(_task);
			XApplication.Instance.BackToPreviousScreen();
		}


		/// <summary>
		/// Raises the material changed event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="args">Arguments.</param>
		protected void OnMaterialChanged(object sender, EventArgs args)
		{
		}
	}
}
