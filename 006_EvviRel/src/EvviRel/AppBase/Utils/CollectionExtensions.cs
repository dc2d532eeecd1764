using System.Collections.Generic;
using System.Linq;

namespace EvviRel.AppBase.Utils
{
	/// <summary>
	/// Extensions methods for collections,
	/// </summary>
	public static class CollectionExtensions
	{
		/// <summary>
		/// Returns an enumeration that is guaranteed not to be <see langword="null"/>.
		/// </summary>
		/// <typeparam name="T">The element type of <paramref name="source"/>.</typeparam>
		/// <param name="source">The source. Can be <see langword="null"/>.</param>
		/// <returns>An enumeration with at least 0 items.</returns>
		public static IEnumerable<T> OrEmptyIfNull<T>(this IEnumerable<T> source)
		{
			return source ?? Enumerable.Empty<T>();
		}

        /// <summary>
        /// Determines whether this instance is null or empty.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>
        ///   <c>true</c> if the specified source is null or empty; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }

        /// <summary>
        /// Splits the given list of values into subitems based on -1 values.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>Splitted values.</returns>
        public static IEnumerable<IEnumerable<int>> Split(this IEnumerable<int> values)
        {
            // A null source yields no groups. A -1 ends a group and is never part of one, and
            // empty groups are skipped, so {1, 2, -1, -1, 3, -1} gives {1, 2} and {3}.
            IEnumerable<int> sublist = new List<int>();
            foreach (int value in values.OrEmptyIfNull())
            {
                if (value == -1)
                {
                    if (!sublist.IsNullOrEmpty())
                    {
                        yield return sublist;
                    }
                    // Each group gets a new list because the one just yielded has been handed to
                    // the caller and must not change.
                    sublist = new List<int>();
                    continue;
                }
                ((List<int>)sublist).Add(value);
            }
            // The last group needs no closing -1.
            if (!sublist.IsNullOrEmpty())
            {
                yield return sublist;
            }
        }
    }
}
