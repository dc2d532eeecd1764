using System;
using System.Globalization;

namespace MOT.ViewModel.Forms.Components
{
    /// <summary>
    /// Numeric field: the value must read as a number (point or comma) within the defined
    /// minimum and maximum; it is written back as a decimal.
    /// </summary>
    public class UINumericField : UIFieldBase
    {
        public decimal? NumericValue
        {
            get
            {
                var s = ValueStr?.Trim().Replace(',', '.');
                if (string.IsNullOrEmpty(s))
                    return null;
                return decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : null;
            }
        }

        public override bool IsValid()
        {
            if (!base.IsValid())
                return false;
            if (IsNullOrEmpty)
                return true;
            var number = NumericValue;
            if (number == null)
                return false;
            if (Field?.NumericMin != null && number < Field.NumericMin)
                return false;
            if (Field?.NumericMax != null && number > Field.NumericMax)
                return false;
            return true;
        }

        protected override object CastValueForWriteBackToObjF()
        {
            return IsNullOrEmpty ? null : (object)NumericValue;
        }
    }
}
