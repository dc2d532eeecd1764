/*
 * A concrete IGrouping that holds a key and a mutable List, and enumeration reads that List
 * directly, so items added to List after construction appear in the group.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EvviRel.AppBase.Utils
{
    public class LinqGrouping<K, T> : IGrouping<K, T>
    {
        public List<T> List { get; private set; }
        public LinqGrouping(K dt)
        {
            Key = dt;
            List = new List<T>();
        }
        /// <summary>
        /// Values are copied into a new list, so later changes to the source sequence do not affect
        /// the group.
        /// </summary>
        public LinqGrouping(K dt, IEnumerable<T> values)
        {
            Key = dt;
            List = new List<T>();
            List.AddRange(values);
        }
        public IEnumerator<T> GetEnumerator()
        {
            return List.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        public K Key { get; private set; }
    }
}
