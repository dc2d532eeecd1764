using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EvviRel.AppBase.PluginManager;

public static class PluginUtility
{
  public static string ExtractPluginJsProxy(Type type)
  {
    var methods = type.ExtractType()!.GetMethods().Concat(typeof(IPlugin).GetMethods());
    var pluginAttribute = FindPluginAttribute(type)!;
    var pluginName = pluginAttribute.Name;
    var methodEntries = string.Join(",", methods.Select(a => a.BuildJsData(pluginName)));
    var exports = BuildInjectableExports(type, pluginName);
    return $$"""
             {
                 {{pluginName}}:injectable("{{pluginName}}"),
                 info:{name:"{{pluginName}}"},
                 init:false,
                 methods:{{{methodEntries}}}
             }
             {{string.Join("\n", exports)}}
             """;
  }

  /// <inheritdoc cref="ExtractPluginJsProxy(System.Type)"/>
  public static string ExtractPluginJsProxy<TPlugin>() where TPlugin : IPlugin =>
    ExtractPluginJsProxy(typeof(TPlugin));

  /// <inheritdoc cref="BuildInjectableExports(System.Type,string)"/>
  public static IEnumerable<string> BuildInjectableExports<TPlugin>(string pluginName) where TPlugin : IPlugin =>
    BuildInjectableExports(typeof(TPlugin), pluginName);

  /// <summary>Forms JS parts that marks some types being injectable into plugin's method calls.</summary>
  public static IEnumerable<string> BuildInjectableExports(Type type, string pluginName)
  {
    var exports = type.ExtractExports();
    var exportEnumsInfo = exports.Where(a => a.IsEnum)
      .Select(a => (a.Name, InitValues: JsInitValueForEnumType(a)));
    var exportEnums = exportEnumsInfo
      .Select(
        a =>
          $"{pluginName}.{a.Name}={{{a.InitValues}}};"
      );
    return exportEnums;
  }

  /// <summary>Extracts attribute marked into a plugin's class.</summary>
  /// <remarks>
  /// Plugin's info are stored as a <see cref="PluginAttribute"/> attribute
  /// used along the plugin's class.
  /// </remarks>
  public static PluginAttribute? FindPluginAttribute<TPlugin>() where TPlugin : IPlugin =>
    FindPluginAttribute(typeof(TPlugin));

  /// <inheritdoc cref="FindPluginAttribute{TPlugin}"/>
  public static PluginAttribute? FindPluginAttribute(Type forType) =>
    forType.ExtractType()?.GetCustomAttribute<PluginAttribute>();

  private static string JsInitValueForEnumType(Type a) =>
    string.Join(",", Enum.GetNames(a).Select(name => $"{name}:{(int)Enum.Parse(a, name)}"));

  private static string BuildJsData(this MethodInfo a, string pluginName)
  {
    var names = a.GetParameters().Select(a => a.Name!.ToCamelCase()).ToArray();
    return BuildJsData(pluginName, a, names);
  }

  private static string BuildJsData(string pluginName, MethodInfo a, string[] names)
  {
    var jsArgs = string.Join(",", names);
    var callArgs = string.Join(",", new[] { "\"" + pluginName + "\"", "\"" + a.Name + "\"" }.Concat(names));
    var callable = $$$"""{name:"{{{a.Name.ToCamelCase()}}}",invoke({{{jsArgs}}}){return callPlugin({{{callArgs}}})}}""";
    return callable;
  }

  private static IEnumerable<Type> TypeExportsFilter<TPlugin>() where TPlugin : IPlugin =>
    typeof(TPlugin).ExtractExports();

  private static IEnumerable<Type> ExtractExports(this Type a) =>
    a.ExtractType()!.Assembly.ExportedTypes.Where(a => a.GetCustomAttribute<ExportAttribute>() is not null);

  private static Type? ExtractType<TPlugin>() where TPlugin : IPlugin =>
    typeof(TPlugin).ExtractType();

  private static Type? ExtractType(this Type a)
  {
    var result = a.ExtractInterfaces().Distinct()
      .FirstOrDefault(a => a.GetCustomAttribute<PluginAttribute>() is not null);
    return result;
  }

  private static IEnumerable<Type> ExtractInterfaces(this Type a)
  {
    if (a == typeof(object))
      yield break;

    yield return a;
    var interfaces = a.GetInterfaces();
    foreach (var interfaceType in interfaces)
    {
      yield return interfaceType;
    }

    foreach (var baseType in ExtractBaseTypes(a.BaseType))
    {
      yield return baseType;
    }
  }

  internal static IEnumerable<Type> ExtractBaseTypes(Type? a)
  {
    var current = a;
    while (current != null && current != typeof(object))
    {
      yield return current;
      current = current.BaseType;
    }
  }

  private static string ToCamelCase(this string name)
  {
    if (name.Length < 1)
      return string.Empty;
    return $"{char.ToLower(name[0])}{(name.Length == 1 ? string.Empty : name.Substring(1))}";
  }
}
