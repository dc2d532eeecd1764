/*
 * Store payload for one named table: the rows to save plus the ids of rows to delete.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Form.Store;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Form.Store
{
	public class MFormTableData : BindableBase, IBean
	{
		/// <summary>
		/// Ids of removed rows, sent as a plain array separate from RowsData.
		/// </summary>
		private long[] _DeletedRowIds;
		/// <summary>
		/// Each row carries its own flags, such as NewRow, and its column data; see
		/// MFormTableRowData.
		/// </summary>
		private List<MFormTableRowData> _RowsData;
		private string _TableName;
		public long[] DeletedRowIds
		{
			get
			{
				return _DeletedRowIds;
			}
			set
			{
				SetProperty(ref _DeletedRowIds, value, "DeletedRowIds");
			}
		}

		public List<MFormTableRowData> RowsData
		{
			get
			{
				return _RowsData;
			}
			set
			{
				SetProperty(ref _RowsData, value, "RowsData");
			}
		}

		public string TableName
		{
			get
			{
				return _TableName;
			}
			set
			{
				SetProperty(ref _TableName, value, "TableName");
			}
		}

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.store.MFormTableData";
		}
	}
}
