/*
 * Text form field value; the object constructor converts its argument with ToStringValue.
 */
using EvviRel.AppBase.Model;

namespace MOT.Communication.Datatypes.Form.Value
{
	public class MFormFieldStringValue : MFormFieldValue
	{
		private string _Value;
		public MFormFieldStringValue()
		{
		}

		public MFormFieldStringValue(object value)
		{
			Value = ToStringValue(value);
		}

		/// <summary>
		/// Null stays null, a string is kept as it is, and any other object goes through its own
		/// ToString, so a boxed 42 becomes "42".
		/// </summary>
		private string ToStringValue(object o)
		{
			if (o == null)
			{
				return null;
			}
			if (o is string)
			{
				return (string)o;
			}
			return o.ToString();
		}

		public override string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.value.MFormFieldStringValue";
		}

		public string Value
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
