using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace EvviRel.AppBase.Utilities
{
    /// <summary>
    /// A Set is a collection that does not permits duplicated objects. This implementation is based
    /// in a Dictionary to allow as key the element added, what it's possible to find
    /// an element inside the Set with order name.
    /// </summary>
    /// <typeparam name="TElement"></typeparam>
    public class Set<TElement> : ICollection<TElement>
    {
        /// <summary>
        /// Elements are keyed by themselves, so two elements are one only when they are equal; two
        /// unequal elements with the same hash code are both kept. An element whose hash code
        /// changes after adding stays under its old key, so Contains and Remove no longer find it.
        /// A null element throws on Add, Contains and Remove. Enumeration follows the dictionary's
        /// value order, which is not specified.
        /// </summary>
        private readonly Dictionary<TElement, TElement> dictionaryHash = new Dictionary<TElement, TElement>();

        #region Construction and acquisition

        /// <summary>
        /// Creates an empty instance of Set<T>.
        /// </summary>
        public Set()
        {
        }

        /// <summary>
        /// Creates a Set<T> with the collection of elements passed.
        /// </summary>
        /// <param name="elements">Collection of elements (or only one or elements)
        ///         to add to the Set</param>
        public Set(params TElement[] elements)
        {
            AddRange(elements);
        }

        /// <summary>
        /// Creates a Set<T> with the collection of elements passed as an IEnumerable<T> interface.
        /// 
        /// This method is useful to do a shallow copy of a set without create a Set object:
        /// Set<int> source = ...
        /// Set<int> newSet = new Set<int>(source);
        /// </summary>
        /// <param name="elements">Collection of elements to add to the Set</param>
        public Set(IEnumerable<TElement> elements)
        {
            AddRange(elements);
        }

        /// <summary>
        /// Adds the elements of a collection inside the Set (if element isn't already seen).
        /// </summary>
        /// <param name="range"></param>
        public void AddRange(IEnumerable<TElement> range)
        {
            foreach (var element in range)
                Add(element);
        }

        /// <summary>
        /// Union the actual Set and the one passed as parameter and return as result.
        /// </summary>
        /// <param name="set"></param>
        /// <returns></returns>
        public Set<TElement> Union(Set<TElement> set)
        {
            Set<TElement> result = new Set<TElement>();
            // This set's elements go in first, so when elements are equal the instance from this set
            // is kept.
            result.AddRange(this);
            result.AddRange(set);
            return result;
        }

        /// <summary>
        /// Intersect the actual Set with the one passed as parameter and return
        /// as the result.
        /// </summary>
        /// <param name="set"></param>
        /// <returns></returns>
        public Set<TElement> Intersect(Set<TElement> set)
        {
            Set<TElement> result = new Set<TElement>();
            // Loops over the argument, so the result holds the argument's instances that are also
            // in this set.
            foreach (TElement element in set)
            {
                if (Contains(element))
                    result.Add(element);
            }
            return result;
        }

        /// <summary>
        /// Compute the difference between the actual Set and the Set passed as parameter and returns
        /// as the result.
        /// </summary>
        /// <param name="set"></param>
        /// <returns></returns>
        public Set<TElement> Difference(Set<TElement> set)
        {
            Set<TElement> result = new Set<TElement>();
            // The result holds elements of this set that are absent from the argument, that is this
            // minus set.
            foreach (TElement element in this)
            {
                if (!set.Contains(element))
                    result.Add(element);
            }
            return result;
        }
        #endregion

        #region Convert

        /// <summary>
        /// Obtain an array of elements in the set.
        /// </summary>
        /// <returns></returns>
        public TElement[] toArray()
        {
            return dictionaryHash.Values.ToArray();
        }
        #endregion

        #region Implementation of ICollection<T>
        /// <summary>
        /// Add an element inside the Set (if element isn't already seen).
        /// </summary>
        /// <param name="item"></param>
        public void Add(TElement item)
        {
            // The check comes first because Dictionary.Add throws ArgumentException on a duplicate
            // key.
            if (!Contains(item))
                dictionaryHash.Add(item, item);
        }

        /// <summary>
        /// Clear all the elements inside the actual Set.
        /// </summary>
        public void Clear()
        {
            dictionaryHash.Clear();
        }

        /// <summary>
        /// Verify if the element is already in the Set.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Contains(TElement item)
        {
            return dictionaryHash.ContainsKey(item);
        }

        /// <summary>
        /// Copy the Set's content for the array passed as parameter from the index 'arrayIndex'
        /// </summary>
        /// <param name="array"></param>
        /// <param name="arrayIndex"></param>
        public void CopyTo(TElement[] array, int arrayIndex)
        {
            dictionaryHash.Values.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Remove the element from the Set.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Remove(TElement item)
        {
            return dictionaryHash.Remove(item);
        }

        /// <summary>
        /// Obtain the number of elements inside the Set.
        /// </summary>
        public int Count
        {
            get { return dictionaryHash.Count; }
        }

        /// <summary>
        /// Return true if the setis empty, else return false.
        /// </summary>
        public bool IsEmpty
        {
            get { return dictionaryHash.Count == 0; }
        }

        /// <summary>
        /// Return false if the Set doesn't support write operations, else return true.
        /// </summary> 
        public bool IsReadOnly
        {
            get { return false; }
        }
        #endregion

        /// <summary>
        /// Operator * will verify if the element passed as parameter will belongs to the Set.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool operator *(Set<TElement> s, TElement e)
        {
            // s * e is shorthand for s.Contains(e); a null s throws.
            return s.Contains(e);
        }


        /// <summary>
        /// Both enumerators walk the same values; adding or removing during enumeration makes the
        /// enumerator throw InvalidOperationException.
        /// </summary>
        IEnumerator<TElement> IEnumerable<TElement>.GetEnumerator()
        {
            return dictionaryHash.Values.GetEnumerator();
        }

        public IEnumerator GetEnumerator()
        {
            return dictionaryHash.Values.GetEnumerator();
        }
    }
}
