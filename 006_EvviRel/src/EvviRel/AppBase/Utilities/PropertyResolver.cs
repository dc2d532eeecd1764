/*
 * Follows a dot-separated property path through an object by reflection, one public property per
 * segment. The final value is returned as an object, as display text, or as a bool. An unknown
 * segment or a null along the way yields null, which the string and bool forms turn into "" and
 * false.
 */
using System;
using EvviRel.AppBase.Utils;

namespace EvviRel.AppBase.Utilities
{
    public class PropertyResolver
    {
        static readonly char[] dotDelimiter = new char[] { '.' };

        public static object ResolveObjectPropertyAsObject(object obj, string proprtyPath)
        {
            // A null path throws from Split.
            return resolveObjectProperty(obj, proprtyPath.Split(dotDelimiter));
        }

        public static string ResolveObjectPropertyAsString(object obj, string proprtyPath)
        {
            object result = resolveObjectProperty(obj, proprtyPath.Split(dotDelimiter));

            // A default DateTime, with zero ticks, gives "". Any other DateTime is formatted as
            // day.month.year hours:minutes.
            if (result is DateTime)
            {
                DateTime dt = (DateTime)result;
                if (dt.Ticks != 0)
                {
                    return dt.ToString("dd.MM.yyyy HH:mm");
                }
                else
                {
                    return "";
                }
            }
            else if (result != null)
            {
                return result.ToString();
            }
            else
            {
                return "";
            }
        }

        public static bool ResolveObjectPropertyAsBool(object obj, string proprtyPath)
        {
            object result = resolveObjectProperty(obj, proprtyPath.Split(dotDelimiter));

            if (result != null)
            {
                // bool.Parse accepts only "true" or "false" in any case, so a value whose text is,
                // for example, "1" throws FormatException.
                return bool.Parse(result.ToString());
            }
            else
            {
                return false;
            }
        }

        private static object resolveObjectProperty(object obj, string[] parts)
        {
            // A null starting object throws on GetType.
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];
                // The exact name is tried first, then its ToCamelCase form, then its ToCamelBack
                // form; the first property found is used.
                var pi = obj.GetType().GetProperty(part);
                if (pi == null)
                {
                    pi = obj.GetType().GetProperty(part.ToCamelCase());
                    if (pi == null)
                    {
                        pi = obj.GetType().GetProperty(part.ToCamelBack());
                        if (pi == null)
                        {
                            return null;
                        }
                    }
                }

                obj = pi.GetValue(obj, null);
                // A null value ends the walk early, so a null value and a missing property look
                // the same to callers.
                if (obj == null)
                {
                    return null;
                }
            }
            return obj;
        }
    }
}
