/*
 * Lets form scripts read and change one form field through get/set methods and matching lower-case
 * properties, most of which forward to the wrapped field or its Field data. Values come in through
 * setValue and go out through getValue, which turns numeric fields into decimals with toNumber so
 * that scripts see an exact number. find resolves another field or table of the same form by name
 * and wraps it in a new adapter, so scripts can move from one field to another.
 */
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Form;
using MOT.ViewModel.Forms.Components;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MOT.ViewModel.Forms.Script
{
    public class FieldJsAdapter
    {
        /// <summary>
        /// The wrapped field; subclasses reach it directly.
        /// </summary>
        protected UIFieldBase _field;

        public UIFieldBase Field => _field;

        public FieldJsAdapter(UIFieldBase field) 
        {
            _field = field;
        }

        /// <summary>
        /// A non-null DateTime on a date-time field is passed through the UIDateTimeField
        /// reference, so that type's SetCustomValue is called; null fails the `is` test and goes to
        /// the base field like any other value. Always returns true.
        /// </summary>
        public bool setValue(object o) 
        {
            if (o is DateTime? && _field is UIDateTimeField date)
            {
                date.SetCustomValue(o); // Allow null value for Dateime
            }
            else
            {
                _field.SetCustomValue(o);
            }
            return true;
        }

        /// <summary>
        /// Fields whose FieldType is "Numeric" come back as decimal? from toNumber; all other types
        /// return JSValue unchanged.
        /// </summary>
        public object getValue() 
        {
            object jsValue = _field.JSValue;
            // A new Jint parser version ignores decimal, and returns 'double' by default. Use own method if numeric.
            if (_field.FieldType == "Numeric")
            {
                return toNumber(jsValue);
            }

            return jsValue;
        }

        /// <summary>
        /// Null, empty strings and values that cannot be converted give null, and failures are
        /// logged rather than thrown. Commas become dots before the invariant parse, so "1,5" gives
        /// 1.5m, while "1,234.5" becomes "1.234.5" and fails with a FormatException, so the result
        /// is null. A double such as 0.1 converts to 0.1m.
        /// </summary>
        private decimal? toNumber(object o)
        {
            if (o == null)
            {
                return null;
            }

            if (o is decimal)
            { 
                return (decimal)o;
            }

            // Convert (optional) decimal comma to dot
            if (o is string s)
            {
                if (s.IsNullOrEmpty())
                {
                    return null;
                }

                o = s.Replace(',', '.'); 
            }

            try 
            {
                return Convert.ToDecimal(o, CultureInfo.InvariantCulture);
            }
            catch (OverflowException e)
            {
                Logger.error("The {0} value {1} is out of range of the Decimal type.", o.GetType().Name, o);
                Logger.error(e);
            }
            catch (FormatException e)
            {
                Logger.error("The {0} value {1} is not recognized as a valid Decimal value.", o.GetType().Name, o);
                Logger.error(e);
            }
            catch (InvalidCastException e)
            {
                Logger.error("Conversion of the {0} value {1} to a Decimal is not supported.", o.GetType().Name, o);
                Logger.error(e);
            }

            return null;
        }

        /// <summary>
        /// Property form of setValue/getValue, so a script can assign or read `value` directly.
        /// </summary>
        public object value 
        {
            set => setValue(value);
            get => getValue();
        }

        /// <summary>
        /// Date fields are skipped. Otherwise the value goes through Convert.ToInt32, which rounds
        /// doubles to the nearest even integer (2.5 gives 2) and throws on text that isn't a
        /// number. ValidateInUI runs afterwards so the new limit shows at once.
        /// </summary>
        public void setMax(object max)
        {
            if (_field is not UIDateField)
            {
                _field.Field.NumericMax = ConvertToInt(max);
                _field.ValidateInUI(); // Update the UI
            }
        }

        public void setVisible(bool value) 
        {
            _field.Hidden = !value;
        }

        public object getVisible() 
        {
            // Returns the flag as a boxed bool: true when the field is not hidden.
            return _field.Hidden == false;
        }

        public string getLabel()
        { 
            return _field.Label;
        }

        public bool visible 
        {
            get => _field.Field.Hidden == false;
            set => _field.Hidden = !value;
        }

        public string type 
        {
            get => _field.Field.FieldType;
        }

        public void setMandatory(bool value) 
        {
            _field.Mandatory = value;
        }

        public object getMandatory() 
        {
            return _field.Field.Mandatory;
        }

        public bool mandatory 
        {
            get => _field.Field.Mandatory;
            set => setMandatory(value);
        }

        public void setReadonlyValue(bool value) 
        {
            _field.ReadOnly = value;
        }

        public object getReadonlyValue() 
        {
            return _field.Field.ReadOnly;
        }

        public bool readonlyValue 
        {
            get => _field.Field.ReadOnly;
            set => _field.Field.ReadOnly = value;
        }

        public void setLovType(String value) 
        {
            lovtype = value;
        }

        public object getLovType() 
        {
            return lovtype;
        }

        /// <summary>
        /// Returns null here; subclasses may override it.
        /// </summary>
        public virtual object getSeq() 
        {
            return null;
        }

        /// <summary>
        /// Always reads as "Code".
        /// </summary>
        public String lovtype 
        {
            get => "Code";
            set { }
        }

        public void setCodetype(string value) 
        {
            _field.Codetype = value;
	    }

        public string gettCodetype() 
        {
            return _field.Codetype;
	    }

        public string getCaption() 
        {
            return _field.GetCaption();
        }

        public string codetype 
        {
            get => _field.Field.Codetype;
            set => _field.Field.Codetype = value;
        }

        public void setMastertype(string value) 
        {
            _field.Mastertype = value;
	    }

        public string getMastertype() {
            return _field.Mastertype;
        }

        public string mastertype 
        {
            get => _field.Field.Mastertype;
            set => _field.Field.Mastertype = value;
        }

        public void setMastervalue(string value) 
        {
            masterValue = value;
	    }

        public string getMastervalue() {
            return masterValue;
        }

        /// <summary>
        /// Works only for fields that implement IUIDetail. Reading from any other field gives null,
        /// and assigning to one throws.
        /// </summary>
        public string masterValue 
        {
            get => ((_field as IUIDetail)?.MasterValue);
            set => (_field as IUIDetail ?? throw new Exception("mastervalue only supported for IUIDetailList")).MasterValue = value;
        }

        /// <summary>
        /// Stores the colour text in upper case, so "red" is kept as "RED"; null stays null.
        /// </summary>
        public void setTextHighlight(string value) 
        {
            string result = value?.ToUpper();
            _field.TextColor = result;
        }

        public string getTextHighlight() 
        {
            return _field.TextColor;
        }

        public void setInvalid(bool value) 
        {
            _field.ForceInvalid = value;
        }

        public object getInvalid() 
        {
            return _field.ForceInvalid;
        }

        /// <summary>
        /// Fields that do not implement IUILOVField ignore the call.
        /// </summary>
        public void setCustomLOV(Dictionary<string, string>[] lov) 
        {
            if (_field is IUILOVField field)
            {
                field.setCustomLOV(lov);
            }
        }

        /// <summary>
        /// Find other field, or table. Name can be form, table or fielname.
        /// </summary>
        public virtual FieldJsAdapter find(String name) 
        {
            // The lookup order is this field's own name, then form fields, then tables, so a field
            // wins over a table with the same name. Each match is wrapped in a new adapter, so two
            // lookups of the same name return different objects.
            if (_field.Field.FieldName == name)
            {
                return this;
            }

            UIFieldBase field = _field.Form.FieldByName(name);
            if (field != null)
            {
                return new FieldJsAdapter(field);
            }

            UITable table = _field.Form.FindTable(name);
            if (table != null)
            {
                return new TableRowJSAdapter(table);
            }

            // A name with no match is logged and gives null, not an exception.
            Logger.info("Field.find(" + name + ") fails. No data found");
            return null;
        }

        /// <summary>
        /// Null gives null; any other value goes through Convert.ToInt32 and may throw.
        /// </summary>
        protected static int? ConvertToInt(object o)
        {
            if (o == null)
            {
                return null;
            }
            return Convert.ToInt32(o);
        }

        protected static String ConvertToString(object o) 
        {
            return o?.ToString();
        }

        /// <summary>
        /// Any value that is not a DateTime gives null instead of an error.
        /// </summary>
        protected static DateTime? ConvertToDateTime(object o) 
        {
            return o as DateTime?;
        }

        /// <summary>
        /// Unlike toNumber, this uses the current culture for strings and lets conversion errors
        /// propagate.
        /// </summary>
        protected static decimal? ConvertToDecimal(object o) 
        {
            if (o == null)
            {
                return null;
            }
            return Convert.ToDecimal(o);
        }

        protected static bool? ConvertToBool(object o) 
        {
            if (o == null) {
                return null;
            }
		    // Accepts "true"/"false" strings and numbers, where any non-zero number is true; other
		    // input throws.
		    return Convert.ToBoolean(o);
	    }
    }
}
