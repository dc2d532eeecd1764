/*
 * Converts a nullable integer to text and back for binding. Any value that is not an int is shown
 * as empty text, and on the way back text becomes an int or null.
 */
using System;
using System.Globalization;
using EvviRel.AppBase.Utils;

namespace EvviRel.PlatformAndroid.Converters
{
    public class NullableIntToStringConverter : BaseValueConverter
    {
        #region Methods

        public override object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            // A boxed int? holding a value matches here, while null falls through to empty text.
            if (value is int myinteger)
                return System.Convert.ToString(myinteger);
            else
                return string.Empty;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            if (value is string input)
            {
                if (string.IsNullOrEmpty(input))
                    return null;
                else if (int.TryParse(input, out int parsed))
                    return parsed;
                else
                    return null;
            }
            else
            {
                // Non-string input gives null.
                return null;
            }
        }
        #endregion
    }
}
