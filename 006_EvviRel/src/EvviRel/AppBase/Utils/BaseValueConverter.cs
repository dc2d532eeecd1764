/*
 * Abstract converter base: subclasses must implement Convert, while ConvertBack returns null
 * unless a subclass overrides it.
 */
using System;
using System.Globalization;

namespace EvviRel.AppBase.Utils
{
    public abstract class BaseValueConverter : ICommonValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
