using System.Collections.Generic;

namespace EvviRel.AppBase.Utilities;

/// <summary>
/// Generic comparer that hands the comparison of two elements to an assignable delegate.
///
/// How to:
/// ListComparer&lt;string> comparer = new ListComparer&lt;string>(delegate(string s1, string s2) {
///     return s1.CompareTo(s2);
/// });
/// int result = comparer.Compare("a", "b");
/// </summary>
public class ListComparer<T> : IComparer<T>
{
    /// <summary>
    /// Return a negative number, zero or a positive number as IComparer requires.
    /// </summary>
    public delegate int OnCompareDelegate(T o1, T o2);

    private OnCompareDelegate _peOnCompare;

    public OnCompareDelegate OnCompare
    {
        get { return _peOnCompare; }
        // The delegate can be replaced after construction; later Compare calls use the new one.
        set { _peOnCompare = value; }
    }

    public ListComparer(OnCompareDelegate OnCompare)
    {
        this.OnCompare = OnCompare;
    }

    public int Compare(T x, T y)
    {
        // A null delegate makes this throw NullReferenceException.
        return OnCompare(x, y);
    }
}
