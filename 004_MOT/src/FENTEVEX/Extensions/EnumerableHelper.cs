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
            var seenKeysTable = keySelectors.ToDictionary(x => x, x => new HashSet<object>());

            foreach (var e in source)
            {
                var add = true;
                foreach (var p in seenKeysTable)
                    add = add && p.Value.Add(p.Key(e));

                if (add) yield return e;
            }
        }
    }
}
