/*
 * Keeps a two-way lookup between bean types and the entity class names their instances report. A
 * static constructor fills it once by scanning the application's assembly and those of its base
 * classes, and AddAssembly can add more later. Both lookups return null for anything never
 * registered.
 */
namespace EvviRel.AppBase.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;

public class JavaBeanMapping
{
	private static readonly Dictionary<string, System.Type> type2className;
	
	private static readonly Dictionary<Type, string> className2type;


	public static string CS2JavaType(System.Type type)  
	{
		
		if (className2type.TryGetValue(type, out var className))
		{
			return className;
		}
		return null;
	}

	public static System.Type Java2CSType(string javaClass)
	{
		if (type2className.TryGetValue(javaClass, out var type))
		{
			return type;
		}
		return null;
	}
	
	/// <summary>
	/// Runs before any static member is first used, so both lookups see the scanned assemblies; an
	/// exception is logged and rethrown, which leaves the type unusable.
	/// </summary>
	static JavaBeanMapping()
	{
		JavaBeanMapping.type2className = new Dictionary<string, System.Type>();
		JavaBeanMapping.className2type = new Dictionary<Type, string>();
		lock (type2className)
		{
			if (type2className.Count == 0)
			{
				try
				{
					// Starts from the running application's concrete type when an instance exists,
					// otherwise from MApplication itself, then climbs base types up to object and
					// scans each assembly once.
					var appClass = MApplication.Instance != null ? MApplication.Instance.GetType()  :  (typeof(MApplication));
					var usedAssemblies = new List<Assembly>();
					AddBeansin(appClass.GetAssembly());
					usedAssemblies.Add(appClass.GetAssembly());
					while (appClass.GetBaseType() != null && (appClass.GetBaseType() != typeof(object)))
					{
						appClass = appClass.GetBaseType();
						var assembler = appClass.GetAssembly();
						if (!usedAssemblies.Contains(assembler))
						{
							AddBeansin(assembler);
							usedAssemblies.Add(assembler);
						}
					} 
				}
				catch (Exception e)
				{
					Logger.error(e);
					throw;
				}
			}
		}
	}

	private static void AddBeansin(Assembly a)
	{
		try
		{
			// Touching ExportedTypes first lets an assembly that cannot list its types be logged
			// and skipped as a whole.
			var dummy = a.ExportedTypes;
		}
		catch (Exception e)
		{
			Logger.error("Cannot export types of assembly {A}", [a.GetName()]);
			Logger.error(e);
			return;
		}
		foreach (var type in a.ExportedTypes)
			if (typeof(IBean).IsAssignableFrom(type) &&
			    type.GetCustomAttribute<IgnoreAsBeanAttribute>() == null && type.IsClass && !type.IsAbstract)
				try
				{
					// The type needs a parameterless constructor so an instance can report its
					// name; if construction fails, the type is logged and skipped.
					var javaBeanClass = (IBean)Activator.CreateInstance(type);
					var className = javaBeanClass.getJavaEntityClassName();
					if (className == null)
						continue;
					if (type2className.TryGetValue(className, out var colidingType))
						Logger.info("adding use! ent:" + javaBeanClass.getJavaEntityClassName() + "; coliding Type:" + colidingType.FullName + "; type:" + javaBeanClass.GetType().FullName);
					// When two types report the same name, the first one registered is kept and
					// the later one is only logged.
					if (!type2className.ContainsKey(javaBeanClass.getJavaEntityClassName()))
					{
						type2className.Add(javaBeanClass.getJavaEntityClassName(), type);
						className2type.Add(type, javaBeanClass.getJavaEntityClassName());
					}
				}
				catch (Exception e)
				{
					Logger.error("Cannot add " + (type == null ? null : type.ToString()));
					Logger.error(e);
				}
	}

	public static void AddAssembly(Assembly assembly)
	{
		AddBeansin(assembly);
	}
}
