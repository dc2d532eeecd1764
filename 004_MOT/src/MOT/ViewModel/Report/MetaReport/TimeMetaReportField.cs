/*
 * Backs a time entry that takes either "h:mm" or plain minutes and always stores minutes. Until
 * the user edits it, the shown value is recomputed from the field's defaults or from the task's
 * time info for the field's Type. The edited flag is saved as a second "_EDITED" report entry next
 * to the minutes and restored on load, so an edited value is not replaced by recomputation later.
 * Validation normalizes the text to minutes, then checks it against a pattern and a minute range
 * taken from the field's Range.
 */
using System;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;

namespace MOT.ViewModel.Report.MetaReport
{
    /// <summary>
    ///     This is a text entry that supports a time with an optional time format in minutes.
    ///     If the time is just given in minutes it can be automatically converted to the correct time format.
    /// </summary>
    internal class TimeMetaReportField : MetaReportFieldBase
    {
        /// <summary>
        /// Matches "h:mm" with one or two hour digits and minutes 00 to 59, or up to five digits of
        /// plain minutes; IsValidFormat applies it through ExactMatch to the normalized minutes.
        /// </summary>
        private static readonly Regex TimeRegex = new Regex("^[0-9]{1,2}:[0-5][0-9]|[0-9]{1,5}$");
        /// <summary>
        /// Bounds in minutes; InitData sets them to 0 and 99999, and the field's Range can override
        /// each side.
        /// </summary>
        private int? _min;
        private int? _max;

        [Newtonsoft.Json.JsonIgnoreAttribute]
        public MTask Task;

        /// <summary>
        /// Stays false until the user sets TextValue, or a saved "_EDITED" entry says true. While
        /// false, every read of TextValue recomputes the value from defaults and task times.
        /// </summary>
        private bool edited = false;
        private string _textValue;

        /// <summary>
        ///     Textual representation of the time.
        ///     Setting the value by the user will eventually trigger a revalidation.
        /// </summary>
        public string TextValue
        {
            // An unedited value is recomputed, and a result above 60 minutes is shown as h:mm.
            // Example: 135 gives 135/60 = 2 and 135%60 = 15, so "2:15", while 65 gives "1:05".
            // Values of 60 or less stay plain, so 45 shows "45".
            get
            {
                if (edited)
                {
                    return _textValue;
                }
                else
                {
                    _textValue = (getRealTimeValue().ToString()) ?? "";
                    try
                    {
                        if (_textValue != null && _textValue.IndexOf(":") < 0)
                        {
                            var internalValue = int.Parse(_textValue);
                            if (internalValue > 60) _textValue = (internalValue / 60) + ":" + (internalValue % 60).ToString().PadLeft(2, '0');
                        }
                    }
                    catch
                    {
                        /* ignored */
                    }

                    return _textValue;
                }
            }

            set
            {
                edited = true;
                SetTextValue(value);
            }
        }

        /// <summary>
        /// Revalidation is posted to the UI only when a previous value existed and the text
        /// changed; the first assignment, with the old value null, never triggers it.
        /// </summary>
        private void SetTextValue(string textValue)
        {
            var oldTextValue = _textValue;
            SetProperty(ref _textValue, textValue);
            if (oldTextValue != null && (textValue == null || !textValue.Equals(oldTextValue)))
            {
                MApplication.Instance.PostponeExecuteInUI(() => TriggerRevalidate());
            }
        }

        /// <summary>
        /// DefaultSqlValue wins if it converts to minutes. Next comes DefaultValue: "ADD ACCEPT
        /// TIME" (any case) starts from the preparation time, and a value that converts is returned
        /// directly. Otherwise the task time for the field's Type is added. Example: "ADD ACCEPT
        /// TIME" with Type TRAVEL_TIME gives preparation plus travel minutes. An unknown Type with
        /// no defaults gives 0.
        /// </summary>
        private int getRealTimeValue()
        {
            int currentValue;

            if (!string.IsNullOrEmpty(this.MMetaReportField.DefaultSqlValue))
            {
                var defaultSqlMinutes = ToMinutes(this.MMetaReportField.DefaultSqlValue);
                if (defaultSqlMinutes.HasValue) return defaultSqlMinutes.Value;
            }

            currentValue = 0;

            if (!string.IsNullOrEmpty(this.MMetaReportField.DefaultValue))
            {
                if ("ADD ACCEPT TIME".Equals(this.MMetaReportField.DefaultValue.ToUpperInvariant()))
                {
                    currentValue = Task.TimeInfo.CurrentPreparationTimeMin(
                        MTaskTimeInfo.TimeRoundingType.Nearest);
                }
                else
                {
                    var defaultValueMinutes = ToMinutes(this.MMetaReportField.DefaultValue);
                    currentValue = defaultValueMinutes ?? 0;
                    if (defaultValueMinutes.HasValue)
                        return currentValue;
                }
            }

            switch (this.MMetaReportField.Type)
            {
                    case "WORK_TIME": currentValue += Task.TimeInfo.CurrentOnSiteAndRemoteWorkTimeMin();
                        break;
                    case "WORK_TIME_ONSITE": currentValue += Task.TimeInfo.CurrentOnSiteWorkTimeMin();
                        break;
                    case "WORK_TIME_REMOTE": currentValue += Task.TimeInfo.CurrentRemoteWorkTimeMin();
                        break;
                    case "TRAVEL_TIME": currentValue += Task.TimeInfo.CurrentTravelTimeMin(
                        MTaskTimeInfo.TimeRoundingType.Nearest);
                        break;
                    case "PREPARATION_TIME": currentValue += Task.TimeInfo.CurrentPreparationTimeMin(
                        MTaskTimeInfo.TimeRoundingType.Nearest);
                        break;
                    
            }
            return currentValue;
        }

        /// <summary>
        /// Example: Range "10,120" gives 10 to 120 minutes, and ",500" keeps the minimum at 0 and
        /// sets the maximum to 500.
        /// </summary>
        protected override void InitData()
        {
            _min = 0;
            _max = 99999;

            var rangeValues = ComputeRange(MMetaReportField.Range);

            if (rangeValues != null)
            {
                _min = rangeValues[0] ?? _min;
                _max = rangeValues[1] ?? _max;
            }
            Value = (getRealTimeValue().ToString()) ?? "";
        }

        /// <summary>
        /// Normalizes the text to minutes: "1:30" gives "90" and "45" stays "45". Text that gives
        /// no minutes yields an empty string, because a null int? prints as "".
        /// </summary>
        public override string GetFieldValue()
        {
            return (ToMinutes(TextValue)).ToString() ?? "";
        }

        public override bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(GetFieldValue());
        }

        public override bool IsValidFormat()
        {
            var v = GetFieldValue();

            // Empty text counts as valid here, requiredness is left to other checks; text that gives
            // no minutes is not.
            if (string.IsNullOrEmpty(v))
                return string.IsNullOrWhiteSpace(TextValue);

            if (!base.IsValidFormat()) return false;

            // The pattern is checked against the normalized minutes, not against the raw text.
            if (!ExactMatch(v, TimeRegex))
                return false;

            int? minutes = ToMinutes(v);

            // The range is checked in minutes: "2:15" is checked as 135 against _min and _max.
            if (!IsValidRange(Convert.ToString(minutes), _min, _max)) return false;

            return true;
        }

        /// <summary>
        /// Returns [min, max] with null for a blank side. A side that is not a number throws
        /// ArgumentException naming the field, and that exception leaves InitData.
        /// </summary>
        [CanBeNull]
        private int?[] ComputeRange(string range)
        {
            if (string.IsNullOrWhiteSpace(range))
            {
                return null;
            }

            try
            {
                var arr = range.Split(',');
                var rangeValues = new int?[2];
                if (arr.Length >= 1 && !string.IsNullOrWhiteSpace(arr[0]))
                {
                    rangeValues[0] = Convert.ToInt32(arr[0].Trim());
                }

                if (arr.Length > 1 && !string.IsNullOrWhiteSpace(arr[1]))
                {
                    rangeValues[1] = Convert.ToInt32(arr[1].Trim());
                }
                return rangeValues;
            }
            catch (FormatException e)
            {
                throw new ArgumentException(
                    "One or more range values does not have the expected format! FieldName: " + this.MMetaReportField.Name, e);
            }
        }

        /// <summary>
        /// "h:mm" gives h*60+m, so "2:15" gives 135 and "1:75" also gives 135. Plain numbers are
        /// taken as minutes. More than one colon, or any part that does not parse, gives null.
        /// </summary>
        private static int? ToMinutes(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
                return null;

            var arr = s.Split(':');

            if (arr.Length == 2)
            {
                try
                {
                    int h = int.Parse(arr[0].Trim());
                    int m = int.Parse(arr[1].Trim());
                    return h * 60 + m;
                }
                catch
                {
                    return null;
                }
            }

            if (arr.Length == 1)
            {
                try
                {
                    return Convert.ToInt32(arr[0].Trim());
                }
                catch (FormatException)
                {
                    return null;
                }
                catch (OverflowException)
                {
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Turns stored minutes into h:mm with two-digit minutes: 135 gives "2:15" and 5 gives
        /// "0:05". Values above 5999 (99:59) come back as plain minutes, and negative or
        /// non-numeric input gives null.
        /// </summary>
        public static string ToTimeFormat(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
                return null;

            try
            {
                var minutes = Convert.ToInt32(s.Trim());
                if (minutes < 0)
                    return null;

                if (minutes > 99 * 60 + 59)
                    return Convert.ToString(minutes);

                int h = minutes / 60;
                string m = (minutes % 60 >= 10) ? ((minutes % 60).ToString() ?? "") : "0" + (minutes % 60);

                return $"{h}:{m}";
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes two entries with the same FieldId: the minutes under InternalName, and the edited
        /// flag as "True" or "False" under InternalName plus "_EDITED".
        /// </summary>
        public override void SaveReportEntries(MReport report)
        {
            int? minutes = ToMinutes(GetFieldValue());

            report.Entries.Add(new MReportEntry { Fieldname = MMetaReportField.InternalName, Fieldvalue = Convert.ToString(minutes), FieldId = MMetaReportField.Id });
            report.Entries.Add(new MReportEntry { Fieldname = this.MMetaReportField.InternalName + "_EDITED", Fieldvalue = edited.ToString(), FieldId = MMetaReportField.Id });
        }

        /// <summary>
        /// The edited flag is restored first, matching "True" in any case. The stored minutes are
        /// then shown as h:mm through SetTextValue, not through the TextValue setter, so loading
        /// does not itself mark the value as edited. A missing or empty entry leaves the current
        /// text.
        /// </summary>
        public override void InitializeFromReport(System.Collections.Generic.Dictionary<string, MReportEntry> reportDictionary, System.Collections.Generic.Dictionary<string, object> prefill)
        {
            var entryValue = GetInitialValue(reportDictionary, prefill);
            this.edited = false;
            var entryValueEdited = GetInitialValue(reportDictionary, prefill, "_EDITED");
            if (entryValueEdited != null)
            {
                this.edited = string.Equals(bool.TrueString, entryValueEdited.ToString(), StringComparison.OrdinalIgnoreCase);
            }
            if (entryValue == null) 
                return;

            if (string.IsNullOrEmpty(entryValue.ToString()))
                return;

            SetTextValue(ToTimeFormat(entryValue.ToString()));
        }
    }
}
