/*
 * Exposes a replaceable dictionary of string keys to untyped values.
 */
using System;
using System.Collections.Generic;

namespace EvviRel.AppBase.Serialization
{
    public interface IFieldMap
    {
	    Dictionary<String, Object> FieldMap { get; set; }
    }
}
