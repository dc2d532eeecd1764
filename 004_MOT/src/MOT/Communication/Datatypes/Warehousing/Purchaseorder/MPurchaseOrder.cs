/*
 * Bean for a purchase order header: customer and address fields, dates, task references, a
 * warehouse id, integer state and type codes, and an ObservableRangeCollection of
 * MPurchaseOrderLine items. Besides the stored properties, it offers read-only helpers marked
 * [Transient]. These compare State and Type with PurchaseOrderManager constants and look up the
 * warehouse name through WarehouseCacheStorage, and they are recalculated on every read.
 */
using System;
using System.Linq;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;
using MOT.Managers;
using MOT.Storage;

namespace MOT.Communication.Datatypes.Warehousing.Purchaseorder
{
	public class MPurchaseOrder : BindableBase, IBean
	{

		public virtual string getJavaEntityClassName(){
	        return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.purchaseorder.MPurchaseOrder";
        }

		private string _City;
		private string _CustomerName;
		private DateTime? _DateOfIssue;
		private DateTime? _ExpectedFulfilTime;
		private int _Id;
		private string _PoRemark;
		/// <summary>
		/// Null until a caller assigns a collection; none of the computed helpers look at the
		/// lines.
		/// </summary>
		private ObservableRangeCollection<MPurchaseOrderLine> _PurchaseOrderLines;
		/// <summary>
		/// Compared only with PurchaseOrderManager.StateNew in this class; other values are not
		/// interpreted here.
		/// </summary>
		private int _State;
		private string _SubType;
		private string _TaskExtId1;
		private string _TaskExtId2;
		private int _TaskId;
		private string _TaskType;
		private int _Type;
		private int _WareHouseId;
		private string _ZipCode;

		#region Transient
		/// <summary>
		/// The helpers read the backing fields directly, so each one reflects the current State or
		/// Type at the moment it is read.
		/// </summary>
		[Transient]
		public bool IsNew => _State == PurchaseOrderManager.StateNew;

		[Transient]
		public bool IsTaskRelated => _Type == PurchaseOrderManager.TypeTask;

		[Transient]
		public bool IsPreventive => _Type == PurchaseOrderManager.TypePreventive;

		/// <summary>
		/// Looks up this single id in the warehouse cache and returns the first match's ExternalId.
		/// If the id is not cached or that ExternalId is null, it yields "--"; for example,
		/// WareHouseId 0 with no cached warehouse 0 gives "--".
		/// </summary>
		[Transient]
		public string WarehouseName => WarehouseCacheStorage.Instance.Find(new[] { _WareHouseId }).Select(wh => wh.ExternalId).FirstOrDefault() ?? "--";
		#endregion
		public string City
		{
			get { return _City; }
			set { SetProperty(ref _City, value); }
		}

		public string CustomerName
		{
			get { return _CustomerName; }
			set { SetProperty(ref _CustomerName, value); }
		}

		public DateTime? DateOfIssue
		{
			get { return _DateOfIssue; }
			set { SetProperty(ref _DateOfIssue, value); }
		}

		public DateTime? ExpectedFulfilTime
		{
			get { return _ExpectedFulfilTime; }
			set { SetProperty(ref _ExpectedFulfilTime, value); }
		}

		public int Id
		{
			get { return _Id; }
			set { SetProperty(ref _Id, value); }
		}

		public string PoRemark
		{
			get { return _PoRemark; }
			set { SetProperty(ref _PoRemark, value); }
		}

		public ObservableRangeCollection<MPurchaseOrderLine> PurchaseOrderLines
		{
			get { return _PurchaseOrderLines; }
			set { SetProperty(ref _PurchaseOrderLines, value); }
		}

		public int State
		{
			get { return _State; }
			set { SetProperty(ref _State, value); }
		}
		
		public string SubType
		{
			get { return _SubType; }
			set { SetProperty(ref _SubType, value); }
		}

		public string TaskExtId1
		{
			get { return _TaskExtId1; }
			set { SetProperty(ref _TaskExtId1, value); }
		}

		public string TaskExtId2
		{
			get { return _TaskExtId2; }
			set { SetProperty(ref _TaskExtId2, value); }
		}

		public int TaskId
		{
			get { return _TaskId; }
			set { SetProperty(ref _TaskId, value); }
		}

		public string TaskType
		{
			get { return _TaskType; }
			set { SetProperty(ref _TaskType, value); }
		}

		public int Type
		{
			get { return _Type; }
			set { SetProperty(ref _Type, value); }
		}

		public int WareHouseId
		{
			get { return _WareHouseId; }
			set { SetProperty(ref _WareHouseId, value); }
		}

		public string ZipCode
		{
			get { return _ZipCode; }
			set { SetProperty(ref _ZipCode, value); }
		}
	}
}
