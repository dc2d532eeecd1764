/*
 * A form field that keeps a date as a nullable DateTime and mirrors it into Value as a string of
 * Java epoch milliseconds. Strings, numbers, prefill dictionaries, bound objects and the form
 * handler all go through one parser. It reads a count of milliseconds, and text beginning with
 * "CurrentDate" means the current time. The first read of DateValue pulls the stored value from
 * the form handler once. Writing DateValue updates Value and the dirty state together.
 */
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Form;
using MOT.Sql;
using System;
using System.Collections.Generic;
using MOT.Managers.Form;

namespace MOT.ViewModel.Forms.Components
{
    public class UIDateTimeField : UIFieldBase
    {
        private bool initialized = false;

        private DateTime? _dateValue;
        public DateTime? DateValue
        {
            get
            {
                // The flag is set before the handler is asked, so the load happens once even when
                // it returns nothing.
                if (!initialized && FormHandler != null)
                {
                    initialized = true;
                    var result = FormHandler.FieldValue(this);

                    if (result != null)
                    {
                        var value = result.Value as DateTime?;

                        // A non-DateTime result is treated as text, either milliseconds or a
                        // "CurrentDate" value.
                        if (!value.HasValue && result.Value != null)
                        {
                            value = ValueFromString(result.Value as string);
                        }

                        if(value.HasValue)
                        {
                            // The field is dirty when the loaded date differs from the date held
                            // before loading.
                            Dirty = (_dateValue != value);
                            _dateValue = value;
                            Value = _toJavaMillisStr(_dateValue);
                            return value;
                        }
                        else
                        {
                            // An unparseable stored value is returned as null without replacing
                            // the held date.
                            return value;
                        }
                    }
                }
                return _dateValue;
            }
            set
            {
                SetProperty(ref _dateValue, value);
                // Value receives the millisecond string, or null when the date is cleared, and
                // dirtiness is then recomputed against it.
                SetValue(_toJavaMillisStr(value));
                Dirty = IsDirty();
            }
        }

        protected override void SetField(IFormField field)
        {
            base.SetField(field);
            // Rebuilds the date from the raw value so that it matches the new field.
            _dateValue = _convertToDateTime(this._value);
        }

        public override void SetCustomValue(object value)
        {
            DateValue = _convertToDateTime(value);
        }

        public override void InitializeFromDictionary(Dictionary<string, object> prefill)
        {
            //prefill
            var value = Value;
            base.InitializeFromDictionary(prefill);
            // The date is parsed again only when the prefill actually changed Value and left it
            // non-empty.
            if (value == Value) return;/*previous value is the same, nothing to do here*/
            if (ValueStr.IsNullOrEmpty()) return;

            DateValue = ValueFromString(ValueStr);
        }

        public override void InitWithObject(BaseClass obj, bool partiallyInitialized)
        {
            base.InitWithObject(obj, partiallyInitialized);
            _dateValue = _convertToDateTime(Value);
        }

        protected override object CastValueForInitWithObjF(object val)
        {
            // A date becomes its millisecond string. Any other value gets a null string and a
            // logged error, and is passed through unchanged.
            var str = _toJavaMillisStr(val);
            if (string.IsNullOrEmpty(str) == false)
            {
                return str;
            }
            return val;
        }

        protected override object CastValueForWriteBackToObjF()
        {
            // The submit value is read as milliseconds. When it is missing or not numeric, the
            // base conversion is used instead.
            var m = _fromJavaMillis(Field.SubmitValue?.ToString() ?? "");
            if (m != null)
            {
                return m;
            }
            return base.CastValueForWriteBackToObjF();
        }

        private static DateTime? ValueFromString(string value)
        {
            var result = _fromJavaMillis(value);
            if (result != null)
            {
                return result;
            }
            else if (!String.IsNullOrEmpty(value) && value.StartsWith("CurrentDate"))
            {
                result = DateTime.Now;
            }
            return result;
        }

        static DateTime? _convertToDateTime(object value)
        {
            if (value is string text) return ValueFromString(text);
            // Whole numbers are read as milliseconds by way of their string form.
            if (value is Int64 || value is int) return ValueFromString((value ?? "").ToString());
            if (value is DateTime time) return time;
            if (value is DateTime?) return value as DateTime?;
            return null;
        }

        static string _toJavaMillisStr(object val)
        {
            if (val == null) return null;
            if (val is DateTime t)
            {
                return DateTimeUtils.ToJavaMillis(t).ToString() ?? "";
            }
            else if (val is DateTime?)
            {
                var t1 = val as DateTime?;
                return t1 != null ? DateTimeUtils.ToJavaMillis(t1.Value).ToString() ?? "" : null;
            }
            else
            {
                Logger.error($"{nameof(UIDateTimeField)}: NOT EXPECTED OBJ.. {nameof(val)} - {val}");
                return null;
            }
        }

        static DateTime? _fromJavaMillis(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                // Empty or non-integer text such as "abc" gives null rather than an exception.
                if (Int64.TryParse(str, out Int64 time))
                {
                    return DateTimeUtils.FromJavaMillis(time);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }


    }
}
