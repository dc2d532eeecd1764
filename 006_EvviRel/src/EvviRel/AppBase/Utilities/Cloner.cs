/*
 * Makes deep copies of object graphs by reflection, and logs the property-by-property differences
 * between two objects. The public Clone extension passes every value to a private dispatcher that
 * picks a strategy from the runtime type. Primitives, strings and other structs come back as they
 * are. Arrays, lists, dictionaries and field maps are rebuilt with each element cloned
 * recursively. Other objects are built through a default constructor and filled by
 * CloneProperties. CompareProperties walks the same set of properties, recursing into sorted
 * lists, and prints objects with SimplePropertiesToString.
 */
using System;
using EvviRel.AppBase.Serialization;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace EvviRel.AppBase.Utilities;

public static class Cloner
{
    #region Создание полной копии объекта (Deep Copy)

    public static T Clone<T>(this T ser)
    {
        // Boxes the argument so the untyped dispatcher can choose a branch by runtime type; a null
        // reference argument comes back as null.
        return (T)Clone((object?)ser);
    }

    private static object? Clone(object? source)
    {
        if (source == null)
        {
            return null;
        }

        object? result;
        var t = source.GetType();
        // The branch order matters: IList is tested before IFieldMap and IDictionary, and
        // IFieldMap before IBindableBaseClonable. An object implementing several of these takes
        // the first matching branch.
        if (!t.IsPrimitive)
        {
            if (source is string)
            {
                result = source.ToString();
            }
            else if (t.IsArray)
            {
                // Массив
                var src = (Array)source;
                Array dst;
                // The new array has the source's element type and length, so the element loop in
                // Clone(Array, Array) fills every slot.
                result = dst = Array.CreateInstance(t.GetElementType()!, src.Length);
                Clone(src, dst);
            }
            else if (source is IList)
            {
                // Список
                var src = (IList)source;
                // Resolves the concrete list type again from its assembly-qualified name, so the
                // copy has the same generic type as the source.
                var dstType = Type.GetType(t.AssemblyQualifiedName!);
                IList dst;
                // A public constructor taking one int is used to preset the capacity to the source
                // count; a list type without one must have a parameterless constructor.
                if (dstType.GetConstructor(new[] { typeof(int) }) != null)
                {
                    // Список емкостью
                    result = dst = (IList)Activator.CreateInstance(dstType, src.Count)!;
                }
                else
                {
                    // Простой список
                    result = dst = (IList)Activator.CreateInstance(dstType)!;
                }

                Clone(src, dst);
            }
            else if (source is IFieldMap)
            {
                // Карта полей
                result = (IFieldMap)Activator.CreateInstance(t)!;
                Clone((IFieldMap)source, (IFieldMap)result);
            }
            else if (source is IDictionary)
            {
                // Словарь
                result = (IDictionary)Activator.CreateInstance(t)!;
                Clone((IDictionary)source, (IDictionary)result);
            }
            else if (t == typeof(decimal))
            {
                // decimal is not primitive by IsPrimitive, so it needs its own branch; it is
                // returned by value.
                result = (decimal)source;
            }
            else if (source is IBindableBaseClonable bindable)
            {
                // The type builds its own empty copy, and its content is then filled by field map
                // or by properties.
                result = bindable.CloneField();
                if (source is IFieldMap)
                {
                    Clone((IFieldMap)source, (IFieldMap)result);
                }
                else
                {
                    CloneProperties(source, result);
                }
            }
            else if (t.IsValueType)
            {
                // Other structs, enums and dates among them, are copied by value, keeping their
                // own type and a date's full precision and Kind.
                result = source;
            }
            else
            {
                // Любой объект
                var constructor = t.GetDefaultConstructor();
                // Without a parameterless constructor the object cannot be cloned; the error is
                // logged and then thrown, stopping the whole copy.
                if (constructor == null)
                {
                    Log.Logger.error("Не определен конструктор по умолчането для " + t.FullName + ". Нет возможности скопировать объект.");
                    throw new Exception("Не определен конструктор по умолчането для " + t.FullName + ". Нет возможности скопировать объект.");
                }

                result = constructor.Invoke(null);
                if (source is IFieldMap)
                {
                    Clone((IFieldMap)source, (IFieldMap)result);
                }
                else
                {
                    CloneProperties(source, result);
                }
            }
        }
        else
        {
            // Примитив
            result = source;
        }

        return result;
    }

    /// <summary>
    /// The destination must be an instance of the source's type, or derived from it, because the
    /// source's PropertyInfo objects are used to write into it. Only public properties that can be
    /// both read and written, and that are not marked DoNotCloneProperty, are copied.
    /// </summary>
    public static void CloneProperties(object src, object dst)
    {
        var propertyList = src.GetType().GetProperties();

        for (var i = 0; i < propertyList.Length; i++)
        {
            var property = propertyList[i];
            if (!property.CanRead)
            {
                continue;
            }

            if (!property.CanWrite)
            {
                continue;
            }

            var doNotClonePropertyAttribute = property.GetCustomAttributes<DoNotClonePropertyAttribute>(true);
            if (doNotClonePropertyAttribute?.Any() ?? false)
            {
                continue;
            }

            ClonerProperty(src, dst, property);
        }
    }

    //set property of the destination object
    private static void ClonerProperty(object source, object target, PropertyInfo clnProperty)
    {
        // A null value skips all the cases below and is still written, so the target's property
        // ends up null.
        object? value = clnProperty.GetValue(source, null);
        if (value != null)
        {
            if (value.GetType().IsArray)
            {
                // Массив
                var src = (Array)value;
                // An array already present on the target is reused only when its length matches
                // the source array; otherwise a new array is created.
                var dstList = (Array?)clnProperty.GetValue(target, null);
                if (dstList == null || dstList.Length != src.Length)
                {
                    dstList = Array.CreateInstance(clnProperty.PropertyType.GetElementType()!, src.Length);
                }

                Clone((Array)value, dstList);
                value = dstList;
            }
            else if (value is IList)
            {
                // Список
                var dstList = (IList?)clnProperty.GetValue(target, null);
                // A list already on the target is cleared and reused; otherwise a new list of the
                // value's own type is created. The copy then appends to it, so old items are not
                // kept.
                if (dstList == null)
                {
                    dstList = (IList)Activator.CreateInstance(Type.GetType(value.GetType().AssemblyQualifiedName!)!)!;
                }
                else
                {
                    dstList.Clear();
                }

                Clone((IList)value, dstList);
                value = dstList;
            }
            else if (value is IFieldMap)
            {
                // Карта полей
                var dstFieldMap = (IFieldMap?)clnProperty.GetValue(target, null);
                // A field map or dictionary already on the target is reused without clearing;
                // entries with the same key are overwritten, and other target entries stay.
                if (dstFieldMap == null)
                {
                    dstFieldMap = (IFieldMap)Activator.CreateInstance(value.GetType())!;
                }

                Clone((IFieldMap)value, dstFieldMap);
                value = dstFieldMap;
            }
            else if (value is IDictionary)
            {
                // Словарь
                var dstDictionary = (IDictionary?)clnProperty.GetValue(target, null);
                if (dstDictionary == null)
                {
                    dstDictionary = (IDictionary)Activator.CreateInstance(value.GetType())!;
                }

                Clone((IDictionary)value, dstDictionary);
                value = dstDictionary;
            }

            // Values of any other reference type are assigned as the same instance, a shallow
            // copy. Only IBean or ILoCloneable values are passed through the full recursive Clone
            // here.
            if (value is IBean or ILoCloneable)
            {
                value = Clone(value);
            }
        }

        clnProperty.SetValue(target, value, null);
    }

    private static void Clone(Array source, Array target)
    {
        // The target must be at least as long as the source; each element is deep-cloned into the
        // same index.
        for (var i = 0; i < source.Length; i++)
        {
            var item = Clone(source.GetValue(i));
            target.SetValue(item, i);
        }
    }

    private static void Clone(IList source, IList target)
    {
        // Items are appended, so the target list should be empty beforehand.
        foreach (var obj in source)
        {
            var item = Clone(obj);
            target.Add(item);
        }
    }

    private static void Clone(IDictionary source, IDictionary target)
    {
        // Only values are cloned; keys are shared with the source dictionary.
        foreach (var key in source.Keys)
        {
            var value = Clone(source[key]);
            target[key] = value;
        }
    }

    private static void Clone(IFieldMap source, IFieldMap target)
    {
        // The whole field map content is cloned through the dispatcher and assigned to the target
        // in one step.
        target.FieldMap = Clone(source.FieldMap);
    }

    #endregion

    #region Сравнение объектов    

    /// <summary>
    /// The output goes to the info log, and nothing is returned. When either side is null, both
    /// sides are printed on one line by SimplePropertiesToString.
    /// </summary>
    public static void CompareProperties(object? src, object? dst, string spaces = "")
    {
        if (src == null || dst == null)
        {
            Log.Logger.info($"{spaces}--------------------{SimplePropertiesToString(src)}--------------------{SimplePropertiesToString(dst)}");
            return;
        }

        PropertyInfo[] propertyList = src.GetType().GetProperties();

        for (int i = 0; i < propertyList.Length; i++)
        {
            var property = propertyList[i];
            if (!property.CanRead)
            {
                continue;
            }

            if (!property.CanWrite)
            {
                continue;
            }

            var doNotClonePropertyAttribute = property.GetCustomAttributes<DoNotClonePropertyAttribute>(true);
            if (doNotClonePropertyAttribute?.Any() ?? false)
            {
                continue;
            }

            CompareProperty(src, dst, property, spaces);
        }
    }

    private static void CompareProperty(object? source, object? target, PropertyInfo clnProperty, string spaces)
    {
        if (clnProperty == null)
        {
            return;
        }

        var av = clnProperty.GetValue(source, null);
        // The property is looked up on the target by name, so the target may have another type; a
        // missing property compares as null.
        var bv = target?.GetType().GetProperties().FirstOrDefault(a => a.Name == clnProperty.Name)?.GetValue(target, null);

        if (av is IList)
        {
            var al = av as IList;
            var bl = bv as IList;
            // A missing target list counts as length 0. For example, lengths 3 and 2 log the
            // mismatch, and the loop below still runs i = 0..2, comparing the third item against
            // null.
            if (al.Count != (bl is not null ? bl.Count : 0))
            {
                Log.Logger.info($"{spaces}Разная длина у списка: " + clnProperty.Name + ": " + al.Count + " != " + (bl is not null ? bl.Count : 0));
            }

            if (al.Count != 0)
            {
                if (al is not null)
                {
                    // Both lists are copied into ArrayLists and sorted with ComparisonComparer, so
                    // items are paired by sort order rather than by original position, and the
                    // source lists are not reordered.
                    al = new ArrayList(al);
                    ((ArrayList)al).Sort(new ComparisonComparer());
                }

                if (bl is not null)
                {
                    bl = new ArrayList(bl);
                    ((ArrayList)bl).Sort(new ComparisonComparer());
                }

                // The indentation grows by six spaces for each list level: three for the list
                // header and three more for its items.
                spaces = spaces + "   ";
                Log.Logger.info(spaces + "Список: " + clnProperty.Name);
                spaces = spaces + "   ";

                for (int i = 0; i < Math.Max((al is not null ? al.Count : 0), (bl is not null ? bl.Count : 0)); i++)
                {
                    Log.Logger.info($"{spaces}---{i}");

                    CompareProperties(i < (al is not null? al.Count : 0) ? al[i] : null, i < (bl is not null ? bl.Count : 0) ? bl[i] : null, spaces);
                }
            }

            return;
        }

        // Values that are not lists are compared only by their ToString text. Two distinct objects
        // with the same text count as equal.
        if (!((av is not null? av.ToString() : null) == (bv is not null ? bv.ToString() : null)))
        {
            // The log-line prefix depends only on whether the source value's text is null or
            // empty. Empty text is replaced by the object's property dump, so the line still shows
            // content.
            string classNameStr = (av?.ToString()).IsNullOrEmpty() ? "KO" : "D2C";
            Log.Logger.info(spaces + classNameStr + " ~~ " +
                           clnProperty.DeclaringType.FullName + ":" +
                           clnProperty.Name + ": " +
                           ((av?.ToString()).IsNullOrEmpty() ? SimplePropertiesToString(av) : av) + " != " +
                           ((bv?.ToString()).IsNullOrEmpty() ? SimplePropertiesToString(bv) : bv) +
                           " ~~ ");
        }
    }

    public static string SimplePropertiesToString(object? src)
    {
        if (src == null)
        {
            return "NULL";
        }

        var type = src.GetType();

        var result = "";

        // OrderBy on a bool puts false first, so properties whose uppercase name contains "XXX"
        // are listed before the rest. Each group is then sorted by uppercase name.
        var propertyList = type.GetProperties()
            .OrderBy(a => a.Name.ToUpper().IndexOf("XXX") < 0)
            .ThenBy(a => a.Name.ToUpper())
            .ToList();

        foreach (var property in propertyList)
        {
            if (!property.CanRead)
            {
                continue;
            }

            if (!property.CanWrite)
            {
                continue;
            }

            var doNotClonePropertyAttribute = property.GetCustomAttributes<DoNotClonePropertyAttribute>(true);
            if (doNotClonePropertyAttribute?.Any() ?? false)
            {
                continue;
            }

            var val = property?.GetValue(src, null)?.ToString();
            val ??= "";
            if (property is not null)
            {
                // IndexOf > 0 matches "DATE" only after the first character. For example,
                // StartDate becomes "StartDate - " plus StringUtils.LastChars("- " + value, 10),
                // while a name starting with Date is left unchanged.
                if (property.Name.ToUpper().IndexOf("DATE") > 0)
                {
                    val = "- " + val;
                    val = property.Name + " - " + StringUtils.LastChars(val, 10);
                }
            }

            // Each value, or an empty string for null, is followed by "; ", so the result ends
            // with a trailing separator.
            result = result + val + "; ";
        }

        return result;
    }

    #endregion
}
