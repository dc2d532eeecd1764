/*
 * Helpers for form view models. They resolve a dotted field path to the object and property it
 * names, convert between hex strings, HSV-style components and System.Drawing colors, and load
 * value-list entries for a form field. LoadLOV picks one of two list managers based on the field's
 * Lovtype. The methods share no state other than the precompiled color regex.
 */
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Lov;
using MOT.Managers;
using MOT.Sql;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;


namespace MOT.ViewModel.Forms
{
    public class FormUtils
    {
        public static readonly char SEPARATOR_PATTERN = '|';






        /// <summary>
        /// Finds the Object to be linked to Field
        /// </summary>
        /// <param name="srcObj">Source Object</param>
        /// <param name="fieldName">Field name</param>
        /// <param name="destObj">Object where the fields are valid</param>
        /// <param name="propertyName">Field name in the destination Object</param>
        public static void GetObjectForField(BaseClass srcObj, string fieldName, out BaseClass destObj, out string propertyName)
        {
            // A direct field on the source object wins, and the name is used unchanged, without
            // camel-casing.
            if (srcObj.GetField(fieldName) != null)
            {
                destObj = srcObj;
                propertyName = fieldName;
                return;
            }

            // Only the text after the last ':' is used as the path. For example, "X:Address.City"
            // gives ["Address", "City"]; a name without '.' gives one segment.
            string[] arr = fieldName.Split(':').Last().Split('.');

            BaseClass obj = srcObj;
            if (srcObj != null)
            {
                // Each segment except the last is camel-cased and followed as a nested BaseClass.
                // With one segment the loop does not run, so destObj stays srcObj.
                for (int i = 0; i < arr.Length - 1; i++)
                {
                    fieldName = arr[i].ToCamelCase();

                    obj = obj.GetField(fieldName) as BaseClass;
                    if (obj == null)
                        break;
                }
            }

            // The logged name is the last segment tried, which is the one that failed to resolve.
            if (obj == null)
                Logger.error("Editable not found: " + fieldName);

            destObj = obj;
            // The property name is always the camel-cased last segment, even when destObj is null,
            // so callers must check destObj.
            propertyName = arr.Last().ToCamelCase();
        }

        static Regex COLOR_REGEX = new Regex("^#?([0-9a-fA-F]{3,6})$"); //#RGB, #RRGGBB

        /// <summary>
        /// Anything other than a 3- or 6-digit hex string, with or without '#', yields null. This
        /// includes non-string objects.
        /// </summary>
        public static Color? ToColor(object o)
        {
            if (o == null)
                return null;
            else if (o is string)
            {
                string s = (string)o;
                Match colorMatch = COLOR_REGEX.Match(s);
                if (colorMatch.Success)
                {
                    string stringValue = colorMatch.Groups[1].Value;

                    // The regex also admits 4 or 5 digits, but neither branch handles them, so
                    // they fall through to null.
                    if (stringValue.Length == 3)
                    {
                        // Multiplying by 17 repeats the digit, so "F" becomes 0xFF = 255 and "8"
                        // becomes 0x88 = 136.
                        int r = int.Parse(stringValue.Substring(0, 1), System.Globalization.NumberStyles.HexNumber) * 17;
                        int g = int.Parse(stringValue.Substring(1, 1), System.Globalization.NumberStyles.HexNumber) * 17;
                        int b = int.Parse(stringValue.Substring(2, 1), System.Globalization.NumberStyles.HexNumber) * 17;

                        return Color.FromArgb(r, g, b);
                    }
                    else if (stringValue.Length == 6)
                    {
                        int r = int.Parse(stringValue.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                        int g = int.Parse(stringValue.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                        int b = int.Parse(stringValue.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);

                        return Color.FromArgb(r, g, b);
                    }
                }
            }
            return null;
        }

        public static string ToHtml(Color c)
        {

            // Alpha is dropped and the hex is uppercase. For example, (255, 136, 0) gives
            // "#FF8800".
            return "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");

        }

        /// <summary>
        /// Builds an opaque-by-default color from hue in degrees, saturation and brightness in
        /// 0..1, using the sextant formula below. Out-of-range s, b and a are clamped, not
        /// rejected.
        /// </summary>
        public static Color ColorFromHSL(double h, double s, double b, int a = 255)
        {
            double delta = 0.000000000000001;
            // C# % keeps the sign, so -30 stays -30 here and becomes 330 after the check below.
            h = h % 360.0;
            s = Math.Max(0, Math.Min(1, s));
            b = Math.Max(0, Math.Min(1, b));
            a = Math.Max(0, Math.Min(255, a));
            //Ensure the Hue is in the range 0 to 360
            if (h < 0)
            {
                h = h + 360;
            }
            double R = 0;
            double G = 0;
            double B = 0;
            //if there is no Saturation (i.e. Greyscale)

            if (Math.Abs(s) < delta)
            {
                R = G = B = b;
            }
            else
            {
                // i picks one of six 60-degree sectors, and f is the position inside it. For
                // example, h=90, s=1, b=1 gives i=1 and f=0.5, so p=0, q=0.5 and t=0.5. Case 1
                // then yields R=0.5, G=1, B=0.
                double h1 = h / 60.0;
                int i = (int)Math.Floor(h1);
                double f = h1 - i;
                double p = b * (1.0 - s);
                double q = b * (1.0 - (s * f));
                double t = b * (1.0 - (s * (1.0 - f)));
                switch (i)
                {
                    case 0:
                        R = b;
                        G = t;
                        B = p;
                        break;
                    case 1:
                        R = q;
                        G = b;
                        B = p;
                        break;
                    case 2:
                        R = p;
                        G = b;
                        B = t;
                        break;
                    case 3:
                        R = p;
                        G = q;
                        B = b;
                        break;
                    case 4:
                        R = t;
                        G = p;
                        B = b;
                        break;
                    case 5:
                        R = b;
                        G = p;
                        B = q;
                        break;
                }
            }
            // Each channel is scaled to 0..255, rounded to two decimals via a string round trip,
            // converted with Convert.ToInt32 (round-half-to-even), and clamped. In the example,
            // 127.5 becomes 128, giving (128, 255, 0).
            return System.Drawing.Color.FromArgb(a, Math.Max(0, Math.Min(255, Convert.ToInt32(Double.Parse((R * 255.0).ToString("0.00"))))), Math.Max(0, Math.Min(255, Convert.ToInt32(Double.Parse((G * 255.0).ToString("0.00"))))), Math.Max(0, Math.Min(255, Convert.ToInt32(Double.Parse((B * 255.0).ToString("0.00"))))));
        }

        /// <summary>
        /// Helper method to retrieve the lov list for a given field and lov parameter.
        /// </summary>
        /// <param name="field">the field, that requires the lov list</param>
        /// <param name="lovParameters">the lov parameter, that are necessary to load the lov list</param>
        /// <returns>the loaded lov list</returns>
        public static List<MLOVEntry> LoadLOV(IFormField field, LovParameters lovParameters)
        {
            // A fresh list is always returned, so a null field yields an empty list rather than
            // null.
            List<MLOVEntry> entries = new List<MLOVEntry>();
            if (field == null)
                return entries;

            var f = field as MFormField;

            // Only MFormField instances with Lovtype "EnvCode" use the environment list. All other
            // fields go to the application LOVManager, which receives lovParameters itself.
            if (f != null && f.Lovtype == "EnvCode")
            {
                // When requested, the default entry is added first, ahead of the loaded entries.
                if (lovParameters.defaultFirstValue)
                    entries.Add(new DefaultMLOVEntry());

                entries.AddRange(LOVManagerNew.Instance.GetEnvLov(field.Mastertype, field.Codetype, false));
            }
            else
            {
                entries.AddRange(MLApplication.MLInstance.LOVManager.GetLov(field.Mastertype, field.Codetype, lovParameters));
            }

            return entries;
        }
    }
}
