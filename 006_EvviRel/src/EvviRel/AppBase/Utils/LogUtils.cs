/*
 * Writes diagnostic snapshots of the current UI culture and the local time zone to the info log,
 * and maps message types to translated titles. Settings runs the culture report and then the time
 * report; each builds its text in a StringBuilder and logs it as one entry.
 */
using System;
using System.Globalization;
using System.Text;

namespace EvviRel.AppBase.Utils
{
    public class LogUtils
    {
        public static void Settings()
        {
            CultureSettings();
            TimeSettings();
        }

        public static void CultureSettings()
        {
            var sb = new StringBuilder();

            sb.AppendLine("Culture Settings:");

            // CurrentUICulture, not CurrentCulture, is reported, so the separators and patterns
            // shown can differ from those used for formatting when the two cultures differ.
            var usedCulture = CultureInfo.CurrentUICulture;
            sb.AppendLine("Culture.EnglishName:       " + usedCulture.EnglishName);
            sb.AppendLine("Culture.DecimalSeparator:  " + usedCulture.NumberFormat.NumberDecimalSeparator);

            sb.AppendLine("");
            sb.AppendLine("ShortDatePattern:          " + usedCulture.DateTimeFormat.ShortDatePattern + "  LongTimePattern: " + usedCulture.DateTimeFormat.LongTimePattern + "  " + usedCulture.Calendar.ToString());
            sb.AppendLine("");

            Log.Logger.info(sb.ToString());
        }

        public static void TimeSettings()
        {
            var sb = new StringBuilder();

            var culture = System.Globalization.CultureInfo.CurrentUICulture;
            var tzi = TimeZoneInfo.Local;
            sb.AppendLine("Time Settings:");

            sb.AppendLine("Timezone: " + tzi.DisplayName);
            sb.AppendLine("StandardName: " + tzi.StandardName);
            sb.AppendLine($"Supports Daylight Saving: {tzi.SupportsDaylightSavingTime}, Currently Active: {tzi.IsDaylightSavingTime(DateTime.Now)}");
            sb.AppendLine("");
            sb.AppendLine("Now: " + DateTime.Now.ToString(@"yyyy-MM-dd HH:mm:ss (\U\T\Cz\:\z\z)"));
            // Repeats the culture's date and time patterns so the time report can be read on its
            // own in the log.
            sb.AppendLine($"Format: {culture.DateTimeFormat.ShortDatePattern}  {culture.DateTimeFormat.LongTimePattern}  {culture.Calendar.ToString()}");
            sb.AppendLine("");

            Log.Logger.info(sb.ToString());
        }

        /// <summary>
        /// Each case passes the same text as both arguments to Translate; unknown message types
        /// fall back to the Info title.
        /// </summary>
        public static string getMsgTitleByType(MessageType type)
        {
            switch (type)
            {
                case MessageType.Info:
                    return MApplication.Translate("Fennetia App", "Fennetia App");
                case MessageType.Error:
                    return MApplication.Translate("Fennetia App (Error)", "Fennetia App (Error)");
                case MessageType.Warn:
                    return MApplication.Translate("Fennetia App (Warning)", "Fennetia App (Warning)");
                default:
                    return MApplication.Translate("Fennetia App", "Fennetia App");
            }
        }
    }
}
