/*
 * String list form field value; the object constructor converts its argument with ToStringList.
 */
using EvviRel.AppBase.Model;
using MOT.ViewModel.Forms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MOT.Communication.Datatypes.Form.Value
{
	public class MFormFieldStringsValue : MFormFieldValue
	{
		private List<string> _Value;
		public MFormFieldStringsValue()
		{
		}

		public MFormFieldStringsValue(object value)
		{
			Value = ToStringList(value);
		}

		/// <summary>
		/// A List&lt;string&gt; is returned as the same instance, not a copy. A string is split on
		/// the literal FormUtils.SEPARATOR_PATTERN with empty entries kept, so an empty string
		/// gives a list with one empty entry. Arrays and other types give null.
		/// </summary>
		private List<string> ToStringList(object o)
		{
			if (o == null)
			{
				return null;
			}
			if (o is List<string>)
			{
				return (List<string>)o;
			}
			if (o is string)
			{
				return ((string)o).Split(new[] { FormUtils.SEPARATOR_PATTERN }, StringSplitOptions.None).ToList();
			}
			return null;
		}

		public override string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.value.MFormFieldStringsValue";
		}

		public List<string> Value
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
