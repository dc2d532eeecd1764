/*
 * Restricts ObservableRangeCollection to items implementing IObservableCollectionItem, passing
 * empty or initial-collection construction to the base.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using System.Collections.Generic;

namespace AppBase.Utils;

public class MOTObservableCollection<T> : ObservableRangeCollection<T>
    where T : IObservableCollectionItem
{
    public MOTObservableCollection() : base() { }
    public MOTObservableCollection(IEnumerable<T> collection) : base(collection) { }
}
