/*
 * Field value holding one attachment as an MBlobTo; it extends MFormFieldValue so that
 * MFormFieldData can carry it.
 */
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Form.Value;

namespace MOT.Communication.Datatypes.Form.Value
{
	public class MFormFieldBlobValue : MFormFieldValue
	{
		private MBlobTo _Value;
		public MBlobTo Value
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

		/// <summary>
		/// Replaces the base name so this value type reports itself.
		/// </summary>
		public override string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.value.MFormFieldBlobValue";
		}
	}
}
