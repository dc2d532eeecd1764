/*
 * Marker attribute for properties: at most one per property, inherited by overriding properties,
 * carrying no data.
 */
using System;

namespace EvviRel.AppBase.Utilities
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class DoNotClonePropertyAttribute : Attribute
    {
        public DoNotClonePropertyAttribute() : base()
        {

        }
    }
}
