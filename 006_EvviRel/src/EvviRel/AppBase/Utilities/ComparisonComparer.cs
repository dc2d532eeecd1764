/*
 * Orders any two objects by comparing, with CompareTo, what Cloner.SimplePropertiesToString
 * returns for x and for y.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using EvviRel.AppBase.Utils;

namespace EvviRel.AppBase.Utilities
{
    public class ComparisonComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return Cloner.SimplePropertiesToString(x).CompareTo(Cloner.SimplePropertiesToString(y));
        }
    }
}
