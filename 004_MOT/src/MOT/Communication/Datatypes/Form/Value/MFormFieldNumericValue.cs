/*
 * Decimal form field value; the object constructor converts its argument with ToDecimal.
 */
using EvviRel.AppBase.Model;
using System;
using System.Globalization;

namespace MOT.Communication.Datatypes.Form.Value
{
	public class MFormFieldNumericValue : MFormFieldValue
	{
		private decimal? _Value;
		public MFormFieldNumericValue()
		{
		}

		public MFormFieldNumericValue(object value)
		{
			Value = ToDecimal(value);
		}

		/// <summary>
		/// A decimal is kept. A non-empty string has every comma turned into a dot and is parsed
		/// with the invariant culture, so "3,5" gives 3.5, but "1,234.5" becomes "1.234.5" and
		/// gives null. Empty strings, failed parses and other types, even a boxed int or double,
		/// give null.
		/// </summary>
		private decimal? ToDecimal(object o)
		{
			if (o == null)
			{
				return null;
			}
			if (o is decimal)
			{
				return (decimal)o;
			}
			if (o is string)
			{
				string text = (string)o;
				if (string.IsNullOrEmpty(text))
				{
					return null;
				}
				if (decimal.TryParse(text.Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out decimal result))
				{
					return result;
				}
			}
			return null;
		}

		public override string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.value.MFormFieldNumericValue";
		}

		public decimal? Value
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
