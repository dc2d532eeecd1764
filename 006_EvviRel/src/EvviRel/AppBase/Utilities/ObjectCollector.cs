/*
 * Walks an object graph and collects every reached object that is a T into a list. CollectTypes
 * installs a fresh thread-static identity set of visited objects, saving any earlier set and
 * restoring it afterwards, then hands off to the recursive collectTypes. The recursion stops at
 * null, value types, strings and byte arrays. Field maps and dictionaries are searched through
 * their values, other enumerables through their items, and all remaining objects through their
 * public parameterless properties. Reference objects met a second time are skipped, so cycles end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Serialization;
using EvviRel.AppBase.Utils;

namespace EvviRel.AppBase.Utilities
{
    public static class ObjectCollector
    {
        /// <summary>
        /// Thread-static, so calls on different threads never share a set; it is null on a thread
        /// outside CollectTypes, which turns the repeat check off.
        /// </summary>
        [ThreadStatic]
        private static HashSet<object> visited;

        /// <summary>
        /// Identity equality and the runtime identity hash, so objects whose overridden Equals says
        /// they are equal are still tracked as separate visits, and no user Equals or GetHashCode
        /// code runs.
        /// </summary>
        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(object obj) { return RuntimeHelpers.GetHashCode(obj); }
        }
        public static List<T> CollectTypes<T>(object obj)
        {
            List<T> list = new List<T>();
            // Kept so that a nested call on the same thread, for example from a property getter,
            // gets its own set and the outer walk resumes with its set intact.
            HashSet<object> previous = visited;
            visited = new HashSet<object>(new ReferenceComparer());
            try
            {
                collectTypes(obj, list);
            }
            finally
            {
                visited = previous;
            }
            return list;
        }
        private static void collectTypes<T>(object o, List<T> resultList)
        {
            // list is enumerable, array is enumerable & list
            if (o == null)
            {
                return;
            }

            // Value types and strings are leaves and are never tracked, so each occurrence still
            // reaches the T check, even the same interned string met twice.
            if (visited != null && !(o is ValueType) && !(o is string) && !visited.Add(o))
            {
                return;
            }

            // The T check comes before the leaf checks, so a value type or string that is a T is
            // still collected.
            if (o is T)
            {
                resultList.Add((T)o);
            }

            // is this a simple value type - then return
            Type oType = o.GetType();
            if (oType.IsValueType())
            {
                return;
            }

            if (oType == typeof(string) || oType == typeof(byte[]))
            {
                return;
            }

            // if enumerable the get the items
            if (o is IFieldMap)
            {
                o = ((IFieldMap)o).FieldMap.Values;
            }
            else if (o is IDictionary)
            {
                o = ((IDictionary)o).Values;
            }

            // Arrays, lists and other enumerables are walked item by item, and their own
            // properties are ignored.
            if (o is IEnumerable)
            {
                IEnumerator enumerator = ((IEnumerable)o).GetEnumerator();
                while (enumerator.MoveNext())
                {
                    collectTypes(enumerator.Current, resultList);
                }
                return;
            }

            var pis = oType.GetProperties();
            foreach (var pi in pis)
            {
                object pvalue;
                ParameterInfo[] piParameters;
                piParameters = pi.GetMethod.GetParameters();
                // Indexers take parameters, so they are logged and skipped.
                if (piParameters == null || !piParameters.Any())
                {
                    pvalue = pi.GetValue(o, null);
                }
                else
                {
                    Logger.warn("Rethink this ! {0} can not be resolved because of parameters", pi.Name);
                    continue;
                }

                if (pvalue == null)
                {
                    continue;
                }
                // Generic lists have their items walked here directly. Other lists fall through to
                // the recursive call, where they are checked against T and handled as enumerables.
                if (pvalue is IList)
                {
                    if (pvalue.GetType().IsGenericType())
                    {
                        // proceed only with T collection (no comparison because of T is generic type)
                        if (pvalue.GetType().GetGenericArguments().Length == 0)
                        {
                            continue;
                        }

                        IEnumerator enumerator = ((IList)pvalue).GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            collectTypes(enumerator.Current, resultList);
                        }
                        continue;
                    }
                }
                collectTypes(pvalue, resultList);
            }
        }
    }
}
