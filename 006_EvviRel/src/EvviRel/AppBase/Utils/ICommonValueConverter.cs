/*
 * Two-way conversion contract; Convert and ConvertBack each take a value, target type, parameter
 * and culture.
 */
using System;
using System.Globalization;

namespace EvviRel.AppBase.Utils
{
	public interface ICommonValueConverter
	{
		Object Convert(Object value, Type targetType,
		               Object parameter, CultureInfo culture);

		Object ConvertBack(Object value, Type targetType,
		                   Object parameter, System.Globalization.CultureInfo culture);
	}
}
