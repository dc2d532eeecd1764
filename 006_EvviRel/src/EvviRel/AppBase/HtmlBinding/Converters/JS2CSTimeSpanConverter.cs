/*
 * Converts a JavaScript string to a nullable TimeSpan, reading a plain integer as minutes and
 * anything else as h:mm.
 */
namespace EvviRel.AppBase.HtmlBinding.Converters
{
    using System;
    using System.Globalization;

    public class JS2CSTimeSpanConverter : JS2CSConverter<TimeSpan?>
    {
        bool nullable;

        public bool Nullable
        {
            get
            {
                return nullable;
            }
            set
            {
                nullable = value;
            }
        }

        public override TimeSpan? ConvertTo(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                // Nullable matters only for empty input. A parse failure below returns null either
                // way.
                return Nullable ? null : new TimeSpan();
            }

            TimeSpan? result = null;
            try
            {
                int nMin = 0;
                // "90" is read as 90 minutes, giving 1:30:00, and "1:30" parses to the same value.
                // "-15" gives a negative span.
                result = int.TryParse(source, out nMin) ?
                    new TimeSpan(0, nMin, 0) : TimeSpan.ParseExact(source, @"h\:mm", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                Log.Logger.error(@"TimeSpa Parse Fail! Format is h:mm");
            }

            return result;
        }
    }
}
