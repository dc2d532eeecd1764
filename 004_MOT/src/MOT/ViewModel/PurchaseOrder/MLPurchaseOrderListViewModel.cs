/*
 * Lists stored purchase orders, new ones first, and offers menu commands to create an order and to
 * fetch an expected delivery date. The list is loaded in the constructor and reloaded on every
 * storage change reported by the purchase order manager. Each reload raises PurchaseOrders and
 * recomputes whether Create is visible. Opening an order first rewinds navigation to the list's
 * stack marker and then shows that order's screen.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Warehousing.Purchaseorder;
using MOT.Managers;
using MOT.Storage;
using System.Collections.Generic;
using System.Linq;

namespace MOT.ViewModel.PurchaseOrder
{
	public class MLPurchaseOrderListViewModel : XViewModel
	{
		protected readonly MMenuCommand _createCmd;
		protected readonly MMenuCommand _getDeliveryDate;

		/// <summary>
		/// The list is replaced as a whole on each reload, so bindings see changes only through the
		/// PurchaseOrders notification.
		/// </summary>
		public List<MPurchaseOrder> PurchaseOrders { get; private set; }

		public const string StackMark = "PurchaseOrderList";

		public MLPurchaseOrderListViewModel()
		{
			PurchaseOrders = RetrievePurchaseOrders();

			PurchaseOrderManager.StorageChanged += (sender, args) =>
			{
				PurchaseOrders = RetrievePurchaseOrders();
				OnPropertyChanged("PurchaseOrders");
				UpdateMenuStatus();
			};

			_createCmd = new MMenuCommand(MApplication.GuiTranslate("PurchaseOrdersView_Create", "Create"), null)
			{
				OnEvent = new MEventHandler(OnCreatePre)
			};

			// The delivery date command is created only when the manager is not forced online, and
			// AssignMenuCommands checks for null to match.
			if (!PurchaseOrderManager.IsOnlineForced())
			{
				_getDeliveryDate = new MMenuCommand(MApplication.GuiTranslate("PurchaseOrdersView_GetDeliveryDate", "Get Delivery Date"), null)
				                   {
					                   OnEvent = {OnEventBackground = OnGetDeliveryDate}
				                   };
			}

			UpdateMenuStatus();
		}

		protected virtual void UpdateMenuStatus()
		{
			MLApplication.MLInstance.PostponeExecuteInUI(() =>
			{
				// Create is hidden while any new order exists; with no orders at all, All returns
				// true and Create shows.
				_createCmd.Visible = PurchaseOrders.All(po => !po.IsNew);
			});
		}

		private EventResult OnCreatePre(MEvent ev)
		{
			PurchaseOrderManager.CreatePurchaseOrder(0);

			return EventResult.Canceled();
		}

		protected virtual IEnumerable<Storage.OM.PurchaseOrder> GetAll()
		{
			return PurchaseOrderStorage.GetAll();
		}

		private List<MPurchaseOrder> RetrievePurchaseOrders()
		{
			// False sorts before true, so new orders come first, each group by descending Id: new
			// 5 with stored 3 and 7 gives 5, 7, 3.
			return GetAll()
			  .Select(po => po.ToMPurchaseOrder())
			  .OrderBy(po => !po.IsNew)
			  .ThenByDescending(po => po.Id).ToList();
		}

		public void OpenPurchaseOrder(int id)
		{
			// An unknown id returns quietly; SingleOrDefault throws if two orders share the id.
			MPurchaseOrder po = PurchaseOrders.SingleOrDefault(p => p.Id == id);

			if (po == null)
			{
				return;
			}

			XApplication.Instance.BackToPreviousMarker(StackMark);

			MLPurchaseOrderViewModel model = MLApplication.MLInstance.MLViewModelFactory.CreatePurchaseOrderViewModel(po, false);
			XScreen screen = MLApplication.MLInstance.XViewFatory.CreatePurchaseOrderView(model);

			XApplication.Instance.NavigateTo(screen, NavigationType.Back);
		}

		public override void AssignMenuCommands(XScreen xcs)
		{

			xcs.AddMenuElement(_createCmd);
			if (_getDeliveryDate != null)
			{
				xcs.AddMenuElement(_getDeliveryDate);
			}
		}

		private EventResult OnGetDeliveryDate(MEvent ev, EventResult preresult)
		{
			GetDeliveryExpectedDateResponse response = MLApplication.MLInstance.MonoService.GetPurchaseOrderDeliveryExpectedDate();
			// Only orders with a negative Id get the fetched date, and each is written back
			// through the manager.
			foreach (MPurchaseOrder po in PurchaseOrders.Where(p => p.Id < 0))
			{
				po.ExpectedFulfilTime = response.Value;
				PurchaseOrderManager.UpdatePurchaseOrder(po, false);
			}

			return EventResult.Canceled();
		}
	}
}
