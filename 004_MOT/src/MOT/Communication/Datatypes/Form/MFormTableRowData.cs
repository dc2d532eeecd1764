/*
 * One table row sent with a form: its column values, row flags, a sequence number and a data
 * version. Two queries scan the columns for pending edits.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Form;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace MOT.Communication.Datatypes.Form
{
	public class MFormTableRowData : BindableBase, IBean
	{
		private List<MFormColumnData> _Data;
		private string _DataVersion;
		/// <summary>
		/// Nullable, so a row can leave the favorite state unset rather than false.
		/// </summary>
		private bool? _Favorite;
		private bool _HistoryEnabled;
		private bool _NewRow;
		private bool _ReadOnly;
		private long _Seq;
		/// <summary>
		/// Computed from the columns and kept out of JSON. It is true as soon as one column reports
		/// a change, false for an empty list, and it throws if Data is null.
		/// </summary>
		[JsonIgnore]
		[Transient]
		public bool IsDataChanged
		{
			get
			{
				return Data.Any((MFormColumnData d) => d.IsDataChanged);
			}
		}

		public List<MFormColumnData> Data
		{
			get
			{
				return _Data;
			}
			set
			{
				SetProperty(ref _Data, value, "Data");
			}
		}

		public string DataVersion
		{
			get
			{
				return _DataVersion;
			}
			set
			{
				SetProperty(ref _DataVersion, value, "DataVersion");
			}
		}

		public bool? Favorite
		{
			get
			{
				return _Favorite;
			}
			set
			{
				SetProperty(ref _Favorite, value, "Favorite");
			}
		}

		public bool HistoryEnabled
		{
			get
			{
				return _HistoryEnabled;
			}
			set
			{
				SetProperty(ref _HistoryEnabled, value, "HistoryEnabled");
			}
		}

		public bool NewRow
		{
			get
			{
				return _NewRow;
			}
			set
			{
				SetProperty(ref _NewRow, value, "NewRow");
			}
		}

		public bool ReadOnly
		{
			get
			{
				return _ReadOnly;
			}
			set
			{
				SetProperty(ref _ReadOnly, value, "ReadOnly");
			}
		}

		public long Seq
		{
			get
			{
				return _Seq;
			}
			set
			{
				SetProperty(ref _Seq, value, "Seq");
			}
		}

		/// <summary>
		/// True when at least one column is valid, changed, editable in table t and not marked
		/// TransientValue. t.Column is looked up by ColumnName only for entries that are already
		/// valid and changed. Example: a changed column that is not editable, plus an unchanged
		/// editable column, gives false.
		/// </summary>
		public bool IsToStore(MFormTable t)
		{
			return Data.Any((MFormColumnData d) => d.Valid && d.IsDataChanged && t.Column(d.ColumnName).IsEditable && !t.Column(d.ColumnName).TransientValue);
		}

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.MFormTableRowData";
		}
	}
}
