/*
 * A mutable value type that holds two public integer fields, a and l.
 */
namespace AppBase.Named;

#pragma warning disable 1591

internal struct af
{
    public int a;

    public int l;
}
