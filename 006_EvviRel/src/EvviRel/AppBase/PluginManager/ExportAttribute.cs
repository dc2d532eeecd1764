/*
 * Marker attribute for enum types, with no data and no logic of its own.
 */
using System;

namespace EvviRel.AppBase.PluginManager
{
	[AttributeUsage(AttributeTargets.Enum)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute()
		{
		}
	}
}
