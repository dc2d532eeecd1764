/*
 * Wires the LordaTia variant into the shared application framework. It registers itself as the
 * static instance, builds the task model with its own task sync and four data managers, and
 * supplies its own logistics manager, view-model factory and task-materials storage through
 * factory overrides. CreateContext runs the base setup before loading this variant's task state
 * machine. After login the managers are initialized, two of them are registered with
 * synchronization, and the first screen is either the active task's overview or the task list.
 */
using MOT.Bl.TaskFSM;
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using MOT.Storage;
using MOT.Synchronization;
using MOT.ViewModel;
using MOT.ViewModel.Task;
using MOT.ViewModel.TaskList;
using System.Linq;
using EvveTra;
using EvveTra.Communication.Datatypes.Task;
using EvveTra.Storage;
using EvveTra.Synchronization;
using EvveTra.ViewModel.TaskList;
using LordaTia.Manager;
using LordaTia.Model;
using LordaTia.Synchronization.Task;
using LordaTia.ViewModel;
using LordaTia.ViewModel.TaskList;
using MLApplication = MOT.MLApplication;

namespace LordaTia
{
	public class LordaTiaApplication : EvveTraApplication
	{
		private int? _lastCurrentResourceCalIdNotified;

		public static LordaTiaApplication LordaTiaInstance { get; private set; }

		public WcSeReturnSpareMasterManager ReturnSpareMasterManager { get; private set; }

		public WcSeP2CPriceListManager P2CPriceListManager { get; private set; }

		public WcSEOfferP2CManager OfferP2CManager { get; private set; }

		public WcSEBillingAddressManager BillingAddressManager { get; private set; }

		public LordaTiaApplication()
		{
			// Set in the constructor so the object is reachable through LordaTiaInstance;
			// constructing a second instance would replace it.
			LordaTiaInstance = this;
			base.WebViewTag = "SE";
		}

		protected override void InitializeMOTModel()
		{
			base.MOTModel = new MOT.Model.MOTModel()
			{
				TaskModel = new WCSETasksModel()
			};
			base.MOTModel.TaskModel.TaskSync = new LordaTiaTaskSync();
			// The managers are only created here; they are initialized later, in
			// InitializeAfterLogin.
			ReturnSpareMasterManager = new WcSeReturnSpareMasterManager();
			P2CPriceListManager = new WcSeP2CPriceListManager();
			OfferP2CManager = new WcSEOfferP2CManager();
			BillingAddressManager = new WcSEBillingAddressManager();
			SmallStuffStorage.Instance.SmallStuffSync = new WCSmallStuffSync();
			base.LogisticsManager.UserCanCreateInventoryTask = true;
			MaterialMasterStorage.minLengthFilterForLocalSearch = 3;
		}

		public override void CreateContext()
		{
			base.CreateContext();
			// The task model's FSM is filled with this variant's states and transitions only after
			// the base context has been created.
			new LordaTiaTaskFSMConfig().InitializeTaskFSM(base.MOTModel.TaskModel.TaskFSM);
		}

		protected override MOT.Managers.LogisticsManager CreateLogisticsManager()
		{
			return new LordaTiaLogisticsManager();
		}

		protected override MOT.MLViewModelFactory CreateViewModelFactory()
		{
			return new LordaTiaViewModelFactory();
		}

		public override TaskMaterialsStorage NewTaskMaterialsStorage()
		{
			return new EvveTraTaskMaterialsStorage();
		}

		public override void NavigateToInitialScreenAfterLogin()
		{
			if (MOT.MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask != null)
			{
				MLTaskDetailsViewModel details = MOT.MLApplication.MLInstance.MLViewModelFactory.CreateTaskDetailsViewModel(MOT.MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask);
				EvviRel.AppBase.X.XScreen screen = MOT.MLApplication.MLInstance.XViewFatory.CreateTaskOverviewView(details);
				EvviRel.AppBase.X.XApplication.Instance.NavigateTo(screen, EvviRel.AppBase.Gui.NavigationType.Set);
			}

			else
			{
				MOT.ViewModel.TaskList.MLTaskListType taskListType = new MOT.ViewModel.TaskList.MLTaskListType(2);
				LordaTiaTaskListViewModel taskList = new LordaTiaTaskListViewModel(taskListType);
				// The list's data is rebuilt before its view is created from it.
				taskList.RebuildData();
				EvviRel.AppBase.X.XScreen screen = MOT.MLApplication.MLInstance.XViewFatory.CrateTaskListView(taskList);
				EvviRel.AppBase.X.XApplication.Instance.NavigateTo(screen, EvviRel.AppBase.Gui.NavigationType.Set);
			}
		}

		public override void InitializeAfterLogin()
		{
			base.InitializeAfterLogin();
			base.MOTModel.SynchronizationManager.SyncQuery = true;
			// Only the return-spare and price-list managers are registered as sync handlers; the
			// offer and billing-address managers are just initialized.
			base.MOTModel.SynchronizationManager.RegisterHandler(ReturnSpareMasterManager);
			base.MOTModel.SynchronizationManager.RegisterHandler(P2CPriceListManager);
			ReturnSpareMasterManager.Initialize();
			P2CPriceListManager.Initialize();
			OfferP2CManager.Initialize();
			BillingAddressManager.Initialize();
		}

		/// <summary>
		/// Billing addresses are loaded on demand, on the first lookup that finds none loaded.
		/// </summary>
		public MWCTaskContact GetBillingAddress(string code)
		{
			if (BillingAddressManager.BillingAddresses == null)
			{
				BillingAddressManager.GetBillingAddress();
			}

			// Covers the case where loading still left no list: null is returned instead of
			// searching a null collection.
			if (BillingAddressManager.BillingAddresses == null)
			{
				return null;
			}

			// Returns the first address whose AccountNumber equals code, or null when none
			// matches.
			return BillingAddressManager.BillingAddresses
					.FirstOrDefault(x => x.AccountNumber == code);
		}
	}
}
