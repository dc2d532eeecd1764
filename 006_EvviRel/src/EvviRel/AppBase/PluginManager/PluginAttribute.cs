/*
 * Attribute that names a plugin interface or class; GetName<T> reads it from the type T and
 * returns null when T has no such attribute.
 */
using System;
using System.Reflection;

namespace EvviRel.AppBase.PluginManager
{
	[AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class PluginAttribute : Attribute
	{
		private string name;

		public PluginAttribute(string name)
		{
			Name = name;
		}

		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		public static string GetName<T>() where T : IPlugin
		{
			PluginAttribute attribute = typeof(T).GetCustomAttribute<PluginAttribute>();
			if(attribute == null)
			{
				return null;
			}
			return attribute.Name;
		}
	}
}
