/*
 * Maps a boolean to an Android view visibility for data binding, and the parameter "Reverse"
 * inverts it.
 */
using System;

namespace EvviRel.Converters
{
    using System.Globalization;

    using Android.Views;
    using EvviRel.AppBase.Utils;

    public class BooleanToVisibilityConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {

            // With "Reverse", true gives Gone. Any other parameter, including null, leaves the
            // value as is.
            return (((string)parameter == "Reverse") ? !(bool)value : (bool)value) ? ViewStates.Visible : ViewStates.Gone;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            // The parameter is not read here, so only Visible maps back to true. Gone and
            // Invisible both give false.
            return (ViewStates)value == ViewStates.Visible;
        }
    }
}
