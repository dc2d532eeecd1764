/*
 * Date field kept both as a nullable DateTime and as short date text in the fixed de-CH culture,
 * so the stored text reads back the same whatever the device culture. Setting DateValue always
 * refreshes Value, and the text form is what gets saved and parsed back.
 */
using System;
using System.Globalization;
using EvviRel.AppBase.Log;
using MOT.Communication.Datatypes.Report;

namespace MOT.ViewModel.Report.MetaReport
{
    internal class DateMetaReportField : MetaReportFieldBase
    {
		private static readonly CultureInfo CultureInfo = new CultureInfo("de-CH");

		private DateTime? _dateValue;

        public DateTime? DateValue
        {
            get => _dateValue;
            set
            {
                SetProperty(ref _dateValue, value);
                Value = GetFieldValue();
            }
        }

        protected override void InitData()
        {
            // support for Default="Today"
            if ("TODAY".Equals(MMetaReportField.DefaultValue))
            {
                // With "TODAY", the conversion in the next block fails and the FormatException is
                // swallowed, so today's date stays.
                DateValue = DateTime.Today;
            }
            if (!string.IsNullOrEmpty(MMetaReportField.DefaultValue))
            {
                try
                {
                    // Other defaults are parsed with the current culture; defaults that cannot be
                    // parsed leave the date unset.
                    DateValue = Convert.ToDateTime(MMetaReportField.DefaultValue);
                }
                catch (FormatException) { }
            }
        }

        public override string GetFieldValue()
        {
            if(!DateValue.HasValue)
            { 
                return string.Empty;
            }
			return FormatDateDay(DateValue.Value, CultureInfo);
		}

		public string FormatDateDay(DateTime dt, CultureInfo culture = null)
		{
			if (culture == null)
				culture = CultureInfo.CurrentCulture;
			// DateTime's default value gives an empty string, which IsEmpty treats as empty.
			if (dt != default(DateTime))
				return dt.ToString("d", culture);
			return string.Empty;
		}

		public override bool IsEmpty()
		{
			return string.IsNullOrWhiteSpace(GetFieldValue());
		}
   
        public override void SaveReportEntries(MReport report)
        {
            report.Entries.Add(
                new MReportEntry
                {
                    Fieldname = MMetaReportField.InternalName,
                    Fieldvalue = GetFieldValue(),
                    FieldId=MMetaReportField.Id
                });
        }
        
        public override void InitializeFromReport(System.Collections.Generic.Dictionary<string, MReportEntry> reportDictionary, System.Collections.Generic.Dictionary<string, Object> prefill)
        {
			object initialValue = GetInitialValue(reportDictionary, prefill);
			if (initialValue == null)
				return;
			// An empty stored text clears the date; text that is not in the de-CH short date
			// format is logged and also clears it.
			if (initialValue.ToString() == string.Empty)
            {
                DateValue = null;
            }
            else
            {
                try
                {
					// Parsed with the same culture and "d" pattern that GetFieldValue uses when
					// saving.
					DateValue = DateTime.ParseExact(initialValue.ToString(), "d", CultureInfo);
                }
                catch (FormatException)
                {
                    Logger.error("Metareport field Id {0} has not correct date format: {1}", MMetaReportField.Id, initialValue);
                    DateValue = null;
                }
            }
        }
    }

}
