/*
 * Wraps a single item as a one-element sequence and filters a sequence down to the first element
 * for each combination of several key selectors, using a comparer that matches key arrays element
 * by element.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MOT.Extensions
{

    public static class EnumerableHelper
    {
        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }

        // distinct by multiple attributes
        public static IEnumerable<TSource> DistinctBy<TSource>(this IEnumerable<TSource> source, params Func<TSource, object>[] keySelectors)
        {
            var seenKeysTable = new HashSet<object[]>(new KeyComparer());

            foreach (var e in source)
            {
                // With no selectors every element passes. Otherwise Add returns false for a key
                // array already seen, so later repeats are skipped.
                var add = keySelectors.Length == 0 || seenKeysTable.Add(keySelectors.Select(k => k(e)).ToArray());

                if (add) yield return e;
            }
        }

        private sealed class KeyComparer : IEqualityComparer<object[]>
        {
            public bool Equals(object[] x, object[] y)
            {
                return x.SequenceEqual(y);
            }

            public int GetHashCode(object[] obj)
            {
                // Null keys hash as 0, and unchecked lets the running product wrap on overflow.
                return obj.Aggregate(17, (h, k) => unchecked(h * 31 + (k == null ? 0 : k.GetHashCode())));
            }
        }
    }
}
