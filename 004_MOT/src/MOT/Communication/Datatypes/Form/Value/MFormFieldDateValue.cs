/*
 * Date form field value; the object constructor converts its argument with ToDateTime.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utilities;
using System;

namespace MOT.Communication.Datatypes.Form.Value
{
	public class MFormFieldDateValue : MFormFieldValue
	{
		private DateTime? _Value;
		public MFormFieldDateValue()
		{
		}

		public MFormFieldDateValue(object value)
		{
			Value = ToDateTime(value);
		}

		/// <summary>
		/// A DateTime is kept. A string must parse as a long and is then passed to
		/// DateTimeUtils.FromJavaMillis, so "1500" converts, while "12.5" or a date text gives
		/// null. A boxed long, like every other non-string type, also gives null.
		/// </summary>
		private DateTime? ToDateTime(object o)
		{
			if (o == null)
			{
				return null;
			}
			if (o is DateTime)
			{
				return (DateTime?)(DateTime)o;
			}
			if (o is string)
			{
				if (long.TryParse((string)o, out long result))
				{
					return DateTimeUtils.FromJavaMillis(result);
				}
				return null;
			}
			return null;
		}

		public override string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.value.MFormFieldDateValue";
		}

		public DateTime? Value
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
