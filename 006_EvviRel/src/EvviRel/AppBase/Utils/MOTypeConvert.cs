/*
 * Converts a value to type T, or to a collection shaped like T. It tries a direct type match
 * first, then Convert.ChangeType for strings and scalars, then copies elements one by one for
 * arrays and generic lists.
 */
namespace EvviRel.AppBase.Utils
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class MOTypeConvert
    {
        public static Object ConvertToValidResult<T>(object value)
        {
            if (value == null)
                return null;

            Type source = typeof(T);

            if (value is T)
            {
                return (T)value;
            }

            // Strings are checked first because string is IEnumerable; e.g. T int with value "42"
            // yields 42, while a value that cannot be converted throws from ChangeType.
            if (source == typeof(string) || (!source.IsArray && !typeof(IEnumerable).IsAssignableFrom(source)))
            {
                return Convert.ChangeType(value, typeof(T), null);
            }

            if (source.IsArray)
            {
                // Casting value to Array throws if it is not an array; each element must be
                // assignable to the element type of T, or SetValue throws.
                int len = ((Array)value).Length;
                var arr = Array.CreateInstance(source.GetElementType(), len);
                for (int i = 0; i < len; i++)
                {
                    arr.SetValue(((Array)value).GetValue(i), i);
                }
                return arr;
            }
            else
            {

                var lilist = value as IList;
                if (lilist != null)
                {
                    // The first generic argument sets the element type, e.g. T IEnumerable<int>
                    // builds a List<int> by calling Add for each item.
                    if (source.GetGenericArguments().Length > 0)
                    {
                        var genType = source.GetGenericArguments()[0];

                        var listt = typeof(List<>);

                        Type listType = listt.MakeGenericType(genType);
                        var ctor = listType.GetConstructor(new Type[0]);
                        if (ctor != null)
                        {
                            var yyi = ctor.Invoke(new object[0]);
                            var addit = listType.GetMethod("Add", new Type[] { genType });
                            foreach (var ele in lilist)
                            {
                                addit.Invoke(yyi, new[] { ele });
                            }

                            return yyi;
                        }
                    }
                }

                // Values that are not lists, and collection targets with no generic argument, are
                // returned unchanged.
                return value;
            }
        }
    }
}
