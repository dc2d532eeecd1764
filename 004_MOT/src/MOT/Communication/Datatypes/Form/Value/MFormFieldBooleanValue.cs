/*
 * Boolean form field value; the object constructor converts its argument with ToBool.
 */
using EvviRel.AppBase.Model;
using System;

namespace MOT.Communication.Datatypes.Form.Value
{
	public class MFormFieldBooleanValue : MFormFieldValue
	{
		private bool? _Value;
		public MFormFieldBooleanValue()
		{
		}

		public MFormFieldBooleanValue(object value)
		{
			Value = ToBool(value);
		}

		/// <summary>
		/// Null gives null, and a bool is kept. A string is upper-cased invariantly and gives true
		/// only for TRUE or 1, so "yes", "" and " 1" give false. Any other type, even an int 1,
		/// gives null.
		/// </summary>
		private bool? ToBool(object o)
		{
			if (o == null)
			{
				return null;
			}
			if (o is bool)
			{
				return (bool)o;
			}
			if (o is string)
			{
				string text = ((string)o).ToUpperInvariant();
				if ((text == "TRUE") || (text == "1"))
				{
					return true;
				}
				return false;
			}
			return null;
		}

		public override string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.value.MFormFieldBooleanValue";
		}

		public bool? Value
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
	}
}
