/*
 * Value of one named form field sent for storage, together with a validity flag.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Value;

namespace MOT.Communication.Datatypes.Form.Store
{
	public class MFormFieldData : BindableBase, IBean
	{
		private string _FieldName;
		private bool _Valid;
		/// <summary>
		/// Declared as the MFormFieldValue base type, so it can hold any of the typed value
		/// subclasses, such as string, numeric, date or blob values.
		/// </summary>
		private MFormFieldValue _Value;
		public string FieldName
		{
			get
			{
				return _FieldName;
			}
			set
			{
				SetProperty(ref _FieldName, value, "FieldName");
			}
		}

		public bool Valid
		{
			get
			{
				return _Valid;
			}
			set
			{
				SetProperty(ref _Valid, value, "Valid");
			}
		}

		public MFormFieldValue Value
		{
			get
			{
				return _Value;
			}
			set
			{
				SetProperty(ref _Value, value, "Value");
			}
		}

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.store.MFormFieldData";
		}
	}
}
