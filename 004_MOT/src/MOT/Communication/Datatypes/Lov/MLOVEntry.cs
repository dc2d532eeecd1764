using System;
using System.Collections.Generic;
using System.Globalization;

namespace MOT.Communication.Datatypes.Lov
{
	/// <summary>
	/// One entry of a list of values: a code with its text (and the text per language), an
	/// optional additional info, a restriction code (see MLOVEntryRestriction) and the entries
	/// below it in SubLOVList.
	/// </summary>
	public class MLOVEntry : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean
	{
		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.lov.MLOVEntry";
		}

		private int _Id;
		private string _Code;
		private string _Text;
		private string _Text_it;
		private string _Text_en;
		private string _Text_fr;
		private string _Text_de;
		private string _Additionalinfo;
		private int _Restrictioncode;
		private int _ShowSequence;
		private List<MLOVEntry> _SubLOVList;

		public int Id {
			get { return this._Id; }
			set { base.SetProperty(ref this._Id, value, "Id"); }
		}

		public string Code {
			get { return this._Code; }
			set { base.SetProperty(ref this._Code, value, "Code"); }
		}

		/// <summary>
		/// Language of the report being written ("it", "en", "fr" or "de"); while it is set, Text
		/// gives the entry's text in that language when there is one. Null gives Text as received.
		/// </summary>
		public static string NLSLanguage { get; set; }

		public string Text {
			get {
				string text = null;
				switch (NLSLanguage)
				{
					case "it": text = this._Text_it; break;
					case "en": text = this._Text_en; break;
					case "fr": text = this._Text_fr; break;
					case "de": text = this._Text_de; break;
				}
				return string.IsNullOrEmpty(text) ? this._Text : text;
			}
			set { base.SetProperty(ref this._Text, value, "Text"); }
		}

		/// <summary>
		/// The text of the code, as a report stores it under its "_CODETEXT" entry.
		/// </summary>
		public string CodeText {
			get { return Text; }
		}

		public string Text_it {
			get { return this._Text_it; }
			set { base.SetProperty(ref this._Text_it, value, "Text_it"); }
		}

		public string Text_en {
			get { return this._Text_en; }
			set { base.SetProperty(ref this._Text_en, value, "Text_en"); }
		}

		public string Text_fr {
			get { return this._Text_fr; }
			set { base.SetProperty(ref this._Text_fr, value, "Text_fr"); }
		}

		public string Text_de {
			get { return this._Text_de; }
			set { base.SetProperty(ref this._Text_de, value, "Text_de"); }
		}

		public string Additionalinfo {
			get { return this._Additionalinfo; }
			set { base.SetProperty(ref this._Additionalinfo, value, "Additionalinfo"); }
		}

		/// <summary>
		/// One of the MLOVEntryRestriction codes; 0 (None) when the entry restricts nothing.
		/// </summary>
		public int Restrictioncode {
			get { return this._Restrictioncode; }
			set { base.SetProperty(ref this._Restrictioncode, value, "Restrictioncode"); }
		}

		public int ShowSequence {
			get { return this._ShowSequence; }
			set { base.SetProperty(ref this._ShowSequence, value, "ShowSequence"); }
		}

		public List<MLOVEntry> SubLOVList {
			get { return this._SubLOVList; }
			set { base.SetProperty(ref this._SubLOVList, value, "SubLOVList"); }
		}

		/// <summary>
		/// Whether the value (a quantity, a date or a text) may be used with this entry: numeric
		/// restrictions check the sign (and Integer a whole number), Date a date. None, FreeText and
		/// unknown codes accept any value.
		/// </summary>
		public virtual bool IsRestrictionConformant(object value)
		{
			switch ((MLOVEntryRestriction)Restrictioncode)
			{
				case MLOVEntryRestriction.Integer:
				case MLOVEntryRestriction.PositiveOnly:
				case MLOVEntryRestriction.NegativeOnly:
				case MLOVEntryRestriction.ZeroPositiveOnly:
				case MLOVEntryRestriction.ZeroNegativeOnly:
					decimal number;
					try
					{
						number = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
						return false;
					}
					switch ((MLOVEntryRestriction)Restrictioncode)
					{
						case MLOVEntryRestriction.PositiveOnly: return number > 0;
						case MLOVEntryRestriction.NegativeOnly: return number < 0;
						case MLOVEntryRestriction.ZeroPositiveOnly: return number >= 0;
						case MLOVEntryRestriction.ZeroNegativeOnly: return number <= 0;
						default: return decimal.Truncate(number) == number;
					}
				case MLOVEntryRestriction.Date:
					DateTime date;
					return value is DateTime || DateTime.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
				default:
					return true;
			}
		}
	}
}
