using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections;
using System.Collections.Specialized;

namespace EvviRel.AppBase.Utils
{
    /// <summary> An observable range collection.</summary>
    ///
    /// <typeparam name="T">    Generic type parameter. </typeparam>
    #if TIZEN
	[Tizen.Applications.Preserve (AllMembers = true)]
	#endif
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        /// <summary> The event queue </summary>
        private List<NotifyCollectionChangedEventArgs> eventQueue = new List<NotifyCollectionChangedEventArgs>();
        /// <summary> True to collection changed delayd. </summary>
        private bool _collectionChangedDelayd = true;
        /// <summary> True to collection changed active. </summary>
        private bool _collectionChangedActive = true;

        /// <summary> Gets or sets a value indicating whether the collection changed delayed. </summary>
        ///
        /// <value> True if collection changed delayed, false if not. </value>
        public bool CollectionChangedDelayed {
            get {
                return _collectionChangedDelayd;
            }

            set {
                _collectionChangedDelayd = value;
                if (value)
                {
                    if (HasPendingEvents)
                    {
                        if (!MApplication.Instance.Platform.IsUIThread())
                        {
                            MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(null,null, (a,b)=> { SendPendingNotificationEvents(); }) { EventType = "CollectionChanged" + GetHashCode().ToString() }, value);
                            return;
                        }

                        SendPendingNotificationEvents();
                    }
                }

            }
        }


        /// <summary> Gets or sets a value indicating whether the collection changed active. </summary>
        ///
        /// <value> True if collection changed active, false if not. </value>
        public bool CollectionChangedActive
        {
            get
            {
                return _collectionChangedActive;
            }

            set
            {
                var last = _collectionChangedActive;
                _collectionChangedActive = value;
            }
        }


        /// <summary> Gets a value indicating whether this ObservableRangeCollection has pending
        /// events. </summary>
        ///
        /// <value> True if this ObservableRangeCollection has pending events, false if not. </value>
        public bool HasPendingEvents
        {
            get {
                return _collectionChangedActive && eventQueue.Any();
            }
        }

        /// <summary> Sends pending notification events. </summary>
        void SendPendingNotificationEvents()
        {

            if (!_collectionChangedActive)
                return;

            List<NotifyCollectionChangedEventArgs> x = new List<NotifyCollectionChangedEventArgs>(eventQueue);
            eventQueue.Clear();

            foreach (var e in x)
            {
                OnCollectionChanged(e);
                eventQueue.Remove(e);
            }


        }

        /// <summary> Executes the collection changed. </summary>
        ///
        /// <param name="e">    Notify collection changed event information. </param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            
            if (!_collectionChangedActive)
                return;

            if (!_collectionChangedDelayd)
            {
                eventQueue.Add(e);
                return;
            }

            base.OnCollectionChanged(e);

        }



        /// <summary> Constructor. </summary>
        public ObservableRangeCollection() : base()
        {
        }

        /// <summary> Constructor. </summary>
        ///
        /// <param name="collection">   The collection. </param>
        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
        {
        }


        /// <summary> Notify collection changed. </summary>
        public void NotifyCollectionChanged()
        {
            
            if (!_collectionChangedActive)
                return;
            
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary> Adds a range to 'collection'. </summary>
        ///
        /// <param name="collection">   The collection to add. </param>
        public void AddRange(IEnumerable<T> collection)
        {

            if (collection == null)
                throw new ArgumentNullException("collection");

            foreach (var i in collection)
                Items.Add(i);


            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary> Sets the given collection. </summary>
        ///
        /// <param name="collection">   The collection. </param>
        public void Set(IEnumerable<T> collection)
        {

            try {
                Items.Clear();

                if (collection == null)
                    return;

                foreach (var i in collection)
                    Items.Add(i);
            }

            finally {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

        }

        /// <summary> Inserts a range. </summary>
        ///
        /// <exception cref="ArgumentNullException">    Thrown when one or more required arguments are
        ///                                             null. </exception>
        ///
        /// <param name="index">        Zero-based index of the. </param>
        /// <param name="collection">   The collection. </param>
        public void InsertRange(int index, IEnumerable<T> collection)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");

            var i = index;
            var asList = new List<T>();
            foreach (var e in collection)
            {
                Items.Insert(i, e);
                asList.Add(e);
                i++; 
            }

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, asList, index));
        }

        /// <summary> Removes a range. </summary>
        ///
        /// <exception cref="ArgumentNullException">    Thrown when one or more required arguments are
        ///                                             null. </exception>
        ///
        /// <param name="collection">   The collection. </param>
        public void RemoveRange(IEnumerable<T> collection)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");

            foreach (var item in collection)
                Items.Remove(item);
            

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary> Replaces. </summary>
        ///
        /// <param name="item"> The item. </param>
        public void Replace(T item)
        {
            ReplaceRange(new T[] { item });
        }


        public void ReplaceElement(T oldItem, T newItem)
        {
            var i = IndexOf(oldItem);
            if (i < 0)
                return;
            ReplaceAt(i, newItem);
        }

        /// <summary> Replaces a range. </summary>
        ///
        /// <exception cref="ArgumentNullException">    Thrown when one or more required arguments are
        ///                                             null. </exception>
        ///
        /// <param name="collection">   The collection. </param>
        public void ReplaceRange(IEnumerable<T> collection)
        {

            if (collection == null)
                throw new ArgumentNullException("collection");

            Items.Clear();

            foreach (var e in collection)
            {
                Items.Add(e);
            }
            
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

        }

        /// <summary> Replaces at. </summary>
        ///
        /// <param name="index">    Zero-based index of the. </param>
        /// <param name="item">     The item. </param>
        public void ReplaceAt(int index, T item)
        {
            var oldItem = Items[index];
            Items[index] = item;

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index));

        }
        /// <summary> Replace range without notify. </summary>
        ///
        /// <exception cref="ArgumentNullException">    Thrown when one or more required arguments are
        ///                                             null. </exception>
        ///
        /// <param name="collection">   The collection. </param>
        public void ReplaceRangeWithoutNotify(IEnumerable<T> collection)
        {

            if (collection == null)
                throw new ArgumentNullException("collection");

            Items.Clear();

            foreach (var e in collection)
            {
                Items.Add(e);
            }

        }


        /// <summary> Removes the given item. </summary>
        ///
        /// <param name="item"> The item. </param>
        ///
        /// <returns>   True if it succeeds, false if it fails. </returns>
        public new bool Remove(T item)
        {
            return base.Remove(item);
        }

        /// <summary> Removes at. </summary>
        ///
        /// <param name="index">    Zero-based index of the. </param>
        public new void RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        /// <summary> Executes the 'changed' action. </summary>
        public void Changed() {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary> Searches this object. </summary>
        ///
        /// <param name="predicate">    The predicate. </param>
        ///
        /// <returns>   The found. </returns>
        public T Find(Func<T, bool> predicate)
        {
            return this.Items.FirstOrDefault(a => predicate(a));
        }



        /// <summary> Removes the all described by predicate. </summary>
        ///
        /// <param name="predicate">    The predicate. </param>
        ///
        /// <returns>   True if it succeeds, false if it fails. </returns>
        public bool RemoveAll(Func<T, bool> predicate)
        {

            var items = new List<T>();

            foreach (var a in Items) { 
                if (predicate(a))
                    items.Add(a);
            }
                

            var res = false;
            foreach (var item in items)
                res |= Items.Remove(item);
            

            if (res) {
                Changed();
            }
            return res;
        }

        /// <summary> Sorts the given comparer. </summary>
        ///
        /// <param name="comparer"> The comparer. </param>
        public void Sort(IComparer<T> comparer)
        {
            if (Count == 0)
                return;

            for(int i=0; i < Count; i++)
            {
                var item1 = this[i];
                for(int a=(i+1); a < Count; a++)
                {
                    var item2 = this[a];
                    if (comparer.Compare(item1, item2) > 0) {
                        Swap(i, a);
                        item1 = item2;
                    }
                }
            }

        }

        /// <summary> Sorts the given comparison. </summary>
        ///
        /// <param name="comparison"> The comparison. </param>
        public void Sort(Comparison<T> comparison)
        {
            if (Count == 0)
                return;

            for (int i = 0; i < Count; i++)
            {
                var item1 = this[i];
                for (int a = (i + 1); a < Count; a++)
                {
                    var item2 = this[a];
                    if (comparison(item1, item2) > 0)
                    {
                        Swap(i, a);
                        item1 = item2;
                    }
                }
            }

        }


        /// <summary> Swaps the given a. </summary>
        ///
        /// <param name="a">    An int to process. </param>
        /// <param name="b">    The b. </param>
        private void Swap(int a, int b)
        {
            var item1 = this.Items[a];
            var t = this.Items[b];
            base[a] = t;
            base[b] = item1;
        }

    }



}
