/*
 * Field value holding a list of MAttachTo entries; MFormFieldPicturesValue extends it with an
 * attachment type name.
 */
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Form.Value;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Form.Value
{
	public class MFormFieldBlobsValue : MFormFieldValue
	{
		/// <summary>
		/// Null until set.
		/// </summary>
		private List<MAttachTo> _Value;
		public List<MAttachTo> Value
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

		public override string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.value.MFormFieldBlobsValue";
		}
	}
}
