/*
 * Bean for one element of a recall order line: material id and key, quantity, serial and batch
 * numbers, tag and tracking codes, a split value and a scrapped flag. Valid, TmpId and the
 * RecallOrderLine back-reference are marked [Transient], and RecallOrderLine is also excluded from
 * JSON serialization. Equality and hashing combine TmpId with the stored element values.
 */
using System.Collections.Generic;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Xml;
using MOT.Storage.OM;
using Newtonsoft.Json;

namespace MOT.Communication.Datatypes.Warehousing.Recallorder
{
	public class MRecallOrderLineElementResult : BindableBase, IBean
	{

		public virtual string getJavaEntityClassName(){
	        return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.recallorder.MRecallOrderLineElementResult";
        }

		private string _BackFlowTrackingBarCode;
		private string _BatchNumber;
		private int _MaterialId;
		private string _MaterialKey;
		/// <summary>
		/// Nullable, so an element may carry no quantity; Equals treats two null quantities as
		/// equal, and the hash of null is 0.
		/// </summary>
		private int? _Quantity;
		private bool _Scrapped;
		private string _SerialNumber;
		private string _SplitValue;
		private string _TagNumber;
		private bool _Valid;
		private int _TmpId;

		public string BackFlowTrackingBarCode
		{
			get { return _BackFlowTrackingBarCode; }
			set { SetProperty(ref _BackFlowTrackingBarCode, value); }
		}

		public string BatchNumber
		{
			get { return _BatchNumber; }
			set { SetProperty(ref _BatchNumber, value); }
		}

		public int MaterialId
		{
			get { return _MaterialId; }
			set { SetProperty(ref _MaterialId, value); }
		}

		public string MaterialKey
		{
			get { return _MaterialKey; }
			set { SetProperty(ref _MaterialKey, value); }
		}

		public int? Quantity
		{
			get { return _Quantity; }
			set { SetProperty(ref _Quantity, value); }
		}

		public bool Scrapped
		{
			get { return _Scrapped; }
			set { SetProperty(ref _Scrapped, value); }
		}

		public string SerialNumber
		{
			get { return _SerialNumber; }
			set { SetProperty(ref _SerialNumber, value); }
		}

		public string SplitValue
		{
			get { return _SplitValue; }
			set { SetProperty(ref _SplitValue, value); }
		}

		public string TagNumber
		{
			get { return _TagNumber; }
			set { SetProperty(ref _TagNumber, value); }
		}

		[Transient]
		public bool Valid
		{
			get { return _Valid; }
			set { SetProperty(ref _Valid, value); }
		}

		/// <summary>
		/// Link to the owning line, set by callers. [JsonIgnore] keeps Newtonsoft.Json from
		/// serializing it, and it takes no part in Equals or GetHashCode.
		/// </summary>
		[DoNotCloneProperty][JsonIgnore][Transient]
		public RecallOrderLine RecallOrderLine { get; set; }

		/// <summary>
		/// The setter assigns the field directly and bypasses SetProperty, unlike the other
		/// field-backed properties here.
		/// </summary>
		[Transient]
		public int TmpId
		{
			get { return _TmpId; }
			set { _TmpId = value; }
		}

		#region Equals und GetHashcode

		public override bool Equals(object obj)
		{
			// Compares TmpId and eight stored values, but not MaterialKey, Valid or
			// RecallOrderLine. For example, two elements with identical values but TmpId 1 and 2
			// are unequal, while two that differ only in MaterialKey are equal.
			return obj is MRecallOrderLineElementResult lvr && TmpId == lvr.TmpId && BackFlowTrackingBarCode == lvr.BackFlowTrackingBarCode 
			                                               && BatchNumber == lvr.BatchNumber && MaterialId == lvr.MaterialId 
			                                               && Quantity == lvr.Quantity && Scrapped == lvr.Scrapped && SerialNumber == lvr.SerialNumber 
			                                               && SplitValue == lvr.SplitValue && TagNumber == lvr.TagNumber;
		}

		public override int GetHashCode()
		{
			// Uses exactly the nine values that Equals compares, so equal elements hash alike. All
			// of them are settable, so changing one while the element is a key in a hash set or
			// dictionary strands it under its old hash.
			var hashCode = 515223104;
			hashCode = hashCode * -1521134295 + TmpId.GetHashCode();
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(BackFlowTrackingBarCode);
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(BatchNumber);
			hashCode = hashCode * -1521134295 + MaterialId.GetHashCode();
			hashCode = hashCode * -1521134295 + Quantity.GetHashCode();
			hashCode = hashCode * -1521134295 + Scrapped.GetHashCode();
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(SerialNumber);
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(SplitValue);
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(TagNumber);
			return hashCode;
		}

		#endregion
	}
}
