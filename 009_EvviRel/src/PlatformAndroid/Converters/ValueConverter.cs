/*
 * Shows "---" in place of null or an empty string, and passes every other value through unchanged.
 */
using System;
using System.Globalization;
using EvviRel.AppBase.Utils;


namespace EvviRel.PlatformAndroid.Converters
{
    public class ValueConverter : BaseValueConverter
    {

        #region Methods

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string && (string)value == "")
                return "---";
            // A value such as 0 is returned as is.
            return value ?? "---";
        }

        #endregion

    }
}
