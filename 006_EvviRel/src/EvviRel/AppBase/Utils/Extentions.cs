/*
 * Provides extension helpers for exception text, reflection and strings, plus a way to detach
 * every handler from an object's delegate and event fields. The ClearRegistrations overloads share
 * ClearDelegateFields, which uses GetFields and GetBaseType from this class to climb the runtime
 * type hierarchy and empty each delegate field. Fields marked with the nested
 * AvoidAutomaticDispose attribute are skipped. Most other members are thin wrappers over TypeInfo
 * and the runtime reflection extension methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Model;

namespace EvviRel.AppBase.Utils
{
    public static class Extentions
    {
        /// <summary>
        /// Shared zero-length array that ParametersMatch substitutes when it is given null, so a
        /// null request is treated as a parameterless signature.
        /// </summary>
        public static readonly Type[] EmptyTypes = new Type[0];

        /// <summary>
        /// Placed on a delegate field so ClearDelegateFields leaves its handlers attached; the
        /// description is only stored and exposed.
        /// </summary>
        [AttributeUsage(AttributeTargets.Field)]
        public class AvoidAutomaticDispose : Attribute
        {
            private readonly string description;

            public string Description => description;

            public AvoidAutomaticDispose(string description)
            {
                this.description = description;
            }
        }

        /// <summary>
        /// Builds text recursively: an AggregateException contributes only its inner exceptions,
        /// while any other exception contributes its message followed by its inner chain, each
        /// piece ending with the ac.a(13802) string. For example, A wrapping B gives A's message,
        /// then B's message with its suffix, then one more suffix.
        /// </summary>
        public static string AggregateMessage(this Exception self)
        {
            string text = "";
            WebException webException = self as WebException;
            // A WebException, whether passed directly or reached through recursion, is thrown
            // rather than turned into text, so the caller receives it as an exception.
            if (webException != null)
            {
                throw webException;
            }
            AggregateException aggregateException = self as AggregateException;
            if (aggregateException != null)
            {
                foreach (Exception innerException in aggregateException.InnerExceptions)
                {
                    text = text + innerException.AggregateMessage() + ac.a(13802);
                }
                return text;
            }
            text = text + self.Message + ac.a(13802);
            if (self.InnerException != null)
            {
                text = text + self.InnerException.AggregateMessage() + ac.a(13802);
            }
            return text;
        }

        public static void ClearRegistrations(this INotifyCollectionChanged self)
        {
            ClearDelegateFields(self);
        }

        public static void ClearRegistrations(this BindableBase self)
        {
            ClearDelegateFields(self);
        }

        /// <summary>
        /// Delegate fields are cleared first; Handler is set to null separately afterwards.
        /// </summary>
        public static void ClearRegistrations(this RelayCommand self)
        {
            ClearDelegateFields(self);
            self.Handler = null;
        }

        /// <summary>
        /// Collects the matching fields from every level of the hierarchy before changing any of
        /// them, then empties each one.
        /// </summary>
        private static void ClearDelegateFields(object target)
        {
            List<FieldInfo> list = new List<FieldInfo>();
            Type type = target.GetType();
            // Starts at the runtime type and moves to each base type until GetBaseType returns
            // null, so fields declared privately in base classes are found too.
            while ((object)type != null)
            {
                // GetFields returns only fields declared on this exact type whose field type is
                // MulticastDelegate or derives from it, such as the backing fields of field-like
                // events.
                IEnumerable<FieldInfo> fields = type.GetFields(typeof(MulticastDelegate));
                if (fields != null)
                {
                    foreach (FieldInfo item in fields)
                    {
                        IEnumerable<AvoidAutomaticDispose> customAttributes = item.GetCustomAttributes<AvoidAutomaticDispose>();
                        // Fields without AvoidAutomaticDispose are queued for clearing.
                        if (customAttributes == null || !customAttributes.Any())
                        {
                            list.Add(item);
                        }
                    }
                }
                type = type.GetBaseType();
            }
            foreach (FieldInfo field in list)
            {
                ClearDelegateField(field, target);
            }
        }

        private static void ClearDelegateField(FieldInfo field, object target)
        {
            // Fields that currently hold null, or hold no MulticastDelegate, are left unchanged.
            if (!(field.GetValue(target) is MulticastDelegate multicastDelegate))
            {
                return;
            }
            Delegate[] invocationList = multicastDelegate.GetInvocationList();
            Delegate remainingDelegate = multicastDelegate;
            // Removes each entry of the invocation list one by one; once all are removed
            // Delegate.Remove yields null, so a field holding three handlers ends up null.
            for (int i = 0; i < invocationList.Length; i++)
            {
                remainingDelegate = Delegate.Remove(remainingDelegate, invocationList[i]);
            }
            field.SetValue(target, remainingDelegate);
            multicastDelegate = (MulticastDelegate)field.GetValue(target);
        }

        /// <summary>
        /// Empty input returns an empty string; otherwise only the first character is upper-cased
        /// with invariant rules, so "name" becomes "Name".
        /// </summary>
        public static string ToCamelCase(this string self)
        {
            if (self.Length == 0)
            {
                return "";
            }
            return char.ToUpperInvariant(self[0]).ToString() + self.Substring(1);
        }

        /// <summary>
        /// Mirror of ToCamelCase that lower-cases the first character, so "Name" becomes "name".
        /// </summary>
        public static string ToCamelBack(this string self)
        {
            if (self.Length == 0)
            {
                return "";
            }
            return char.ToLowerInvariant(self[0]).ToString() + self.Substring(1);
        }

        public static byte[] GetBytes(this string self)
        {
            // Each UTF-16 char takes two bytes, so "ab" yields a four-byte array holding the raw
            // char memory in the machine's byte order.
            byte[] array = new byte[self.Length * 2];
            Buffer.BlockCopy(self.ToCharArray(), 0, array, 0, array.Length);
            return array;
        }

        public static string GetString(this byte[] bytes)
        {
            // Reverses GetBytes: a four-byte array becomes two chars, so a string survives the
            // round trip.
            char[] array = new char[bytes.Length / 2];
            Buffer.BlockCopy(bytes, 0, array, 0, bytes.Length);
            return new string(array);
        }

        public static bool IsNullOrEmpty(this string self)
        {
            if (self == null)
            {
                return true;
            }
            return self == "";
        }

        /// <summary>
        /// Whitespace-only strings count as empty here, unlike IsNullOrEmpty.
        /// </summary>
        public static bool IsNullOrEmptyTrimmed(this string self)
        {
            if (self == null)
            {
                return true;
            }
            return self.Trim() == "";
        }

        public static T GetCustomAttribute<T>(this Type self) where T : Attribute, new()
        {
            // Searches inherited attributes too and returns the first match, or null when none is
            // found.
            return self.GetTypeInfo().GetCustomAttributes(typeof(T), inherit: true).FirstOrDefault() as T;
        }

        public static string Display(this string self, string displayIfNullString = "-")
        {
            if (self == null)
            {
                return displayIfNullString;
            }
            return self;
        }

        public static bool IsValueType(this Type self)
        {
            return self.GetTypeInfo().IsValueType;
        }

        public static bool IsClass(this Type self)
        {
            return self.GetTypeInfo().IsClass;
        }

        public static bool IsAssignableFrom(this Type self, Type otherType)
        {
            return self.GetTypeInfo().IsAssignableFrom(otherType.GetTypeInfo());
        }

        public static bool IsAbstract(this Type type)
        {
            return type.GetTypeInfo().IsAbstract;
        }

        public static PropertyInfo GetProperty(this Type self, string propertyName, bool ignoreCase = false)
        {
            if (ignoreCase)
            {
                // The case-insensitive path compares invariant lower-cased names and takes the
                // first match from GetRuntimeProperties.
                return self.GetRuntimeProperties().FirstOrDefault((PropertyInfo p) => p.Name.ToLowerInvariant() == propertyName.ToLowerInvariant());
            }
            return self.GetRuntimeProperty(propertyName);
        }

        public static PropertyInfo[] GetProperties(this Type self)
        {
            return self.GetRuntimeProperties().ToArray();
        }

        public static MethodInfo GetMethod(this Type type, string methodName, Type[] param)
        {
            return type.GetRuntimeMethod(methodName, param);
        }

        public static MethodInfo GetMethod(this Type type, string methodName)
        {
            // Of possibly several overloads with this name, only the first public one in
            // enumeration order is returned.
            return type.GetRuntimeMethods().FirstOrDefault((MethodInfo m) => m.Name == methodName && m.IsPublic);
        }

        public static IEnumerable<MethodInfo> GetMethods(this Type type)
        {
            return type.GetRuntimeMethods();
        }

        public static MethodInfo Method(this Delegate d)
        {
            return d.GetMethodInfo();
        }

        public static IEnumerable<Type> GetInterfaces(this Type type)
        {
            return type.GetTypeInfo().ImplementedInterfaces;
        }

        public static Type[] GetGenericArguments(this Type type)
        {
            return type.GetTypeInfo().GenericTypeArguments;
        }

        public static EventInfo GetEvent(this Type self, string eventName)
        {
            return self.GetRuntimeEvent(eventName);
        }

        public static MethodInfo GetAddMethod(this EventInfo self)
        {
            return self.AddMethod;
        }

        public static MethodInfo GetRemoveMethod(this EventInfo self)
        {
            return self.RemoveMethod;
        }

        public static Attribute[] GetCustomAttributes(this Type type, Type attrtype, bool inherit)
        {
            return type.GetTypeInfo().GetCustomAttributes(attrtype, inherit).Cast<Attribute>()
                .ToArray();
        }

        public static Attribute[] GetCustomAttributes(this Type type, bool inherit)
        {
            return type.GetTypeInfo().GetCustomAttributes(inherit).Cast<Attribute>()
                .ToArray();
        }

        public static Attribute[] GetCustomAttributesCommon(this PropertyInfo pi, Type attrtype, bool inherit)
        {
            return pi.GetCustomAttributes(attrtype, inherit).Cast<Attribute>()
                .ToArray();
        }

        public static Attribute[] GetCustomAttributesCommon(this MethodInfo mi, Type attrtype, bool inherit)
        {
            return mi.GetCustomAttributes(attrtype, inherit).Cast<Attribute>()
                .ToArray();
        }

        public static Assembly GetAssembly(this Type self)
        {
            return self.GetTypeInfo().Assembly;
        }

        public static Type GetBaseType(this Type self)
        {
            return self.GetTypeInfo().BaseType;
        }

        public static bool IsEnum(this Type self)
        {
            return self.GetTypeInfo().IsEnum;
        }

        public static bool IsPrimitive(this Type type)
        {
            return type.GetTypeInfo().IsPrimitive;
        }

        public static bool IsGenericType(this Type type)
        {
            return type.GetTypeInfo().IsGenericType;
        }

        public static ConstructorInfo GetDefaultConstructor(this Type type)
        {
            // Uses the GetConstructor overload below with an empty type list, so a non-static
            // constructor with no parameters is returned, or null.
            return type.GetConstructor(new Type[0]);
        }

        /// <summary>
        /// Matching needs the same count and exactly equal parameter types in order; a derived or
        /// assignable type does not count as a match.
        /// </summary>
        private static bool ParametersMatch(ParameterInfo[] parameters, Type[] types)
        {
            if (types == null)
            {
                types = EmptyTypes;
            }
            if (parameters.Length != types.Length)
            {
                return false;
            }
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].ParameterType != types[i])
                {
                    return false;
                }
            }
            return true;
        }

        public static ConstructorInfo GetConstructor(this Type type, Type[] parameterTypes)
        {
            foreach (ConstructorInfo declaredConstructor in type.GetTypeInfo().DeclaredConstructors)
            {
                // The IsStatic check matters because a static constructor has no parameters and
                // would otherwise satisfy a request for the parameterless one.
                if (ParametersMatch(declaredConstructor.GetParameters(), parameterTypes) && !declaredConstructor.IsStatic)
                {
                    return declaredConstructor;
                }
            }
            return null;
        }

        public static PropertyInfo[] GetInstanceProperties(this Type self)
        {
            // Returns every property declared on the type itself, static or instance, and none
            // inherited from base classes.
            return self.GetTypeInfo().DeclaredProperties.ToArray();
        }

        public static IEnumerable<FieldInfo> GetFields(this Type self, Type type)
        {
            // Looks only at fields declared on this exact type, any accessibility, keeping those
            // whose field type can be assigned to the given type.
            return from f in self.GetTypeInfo().DeclaredFields
                   where type.IsAssignableFrom(f.FieldType)
                   select f;
        }
    }
}
