/*
 * Resolves a binding path against an object graph by reflection and returns a Bind chain.
 * ResolveBindingsCore takes the first segment of the path, looks it up with ResolveMemberInfo, and
 * recurses on that member's current value with the rest, wrapping each level in a
 * FatherPropertyBind. The last segment becomes a PropertyBind, a MethodBind or a DictionaryBind.
 * FindFuncCallParenthesesMatch does the bracket and quote matching for both the path splitter and
 * ParseFunCallInfo.
 */
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.HtmlBinding.Converters;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using EvviRel.AppBase.Log;
using System.Diagnostics.CodeAnalysis;

namespace EvviRel.AppBase.HtmlBinding
{
    public class SyntaxResolver
    {
        /// <summary>
        /// These are the characters that open a nested span; a double quote maps to itself in
        /// parenthesesMap, so a quoted run is matched like a bracket pair.
        /// </summary>
        private static Set<char> parenthesesStart;
        private static Dictionary<char, char> parenthesesMap;

        private Dictionary<object, HtmlChangeHandler> changeHandlers = new Dictionary<object, HtmlChangeHandler>();

        static SyntaxResolver()
        {
            parenthesesStart = new Set<char>();
            parenthesesMap = new Dictionary<char, char>();

            parenthesesStart.Add('{');
            parenthesesStart.Add('(');
            parenthesesStart.Add('[');
            parenthesesStart.Add('"');
            parenthesesMap.Add('{', '}');
            parenthesesMap.Add('(', ')');
            parenthesesMap.Add('[', ']');
            parenthesesMap.Add('"', '"');
        }

        /// <summary>
        /// For "f(a,[1])" from index 1, the '[' at 4 is skipped to its ']' at 6 by recursion and 7
        /// is returned. When str[startIdx] is not an opener or no closer exists, the method returns
        /// startIdx itself.
        /// </summary>
        public static int FindFuncCallParenthesesMatch(string str, int startIdx)
        {
            char startCh = str[startIdx];
            if (!parenthesesStart.Contains(startCh))
                return startIdx;//error
            char closeCh = parenthesesMap[str[startIdx]];

            int i = startIdx + 1;
            for (; i < str.Length; i++)
            {
                // After a recursive call, i sits on the nested closer and the loop's i++ resumes
                // after it, so inner closers never end this span.
                if (str[i] == closeCh)
                    return i;
                else if (!parenthesesStart.Contains(str[i]))
                    continue;
                else
                    i = FindFuncCallParenthesesMatch(str, i);
            }

            if (i == str.Length)
                return startIdx;//error

            return i;
        }

        /// <summary>
        /// ignoreCase affects only the property lookup, because method names are compared exactly.
        /// With vh, leaf property binds are shared through BindingManager.
        /// </summary>
        public static Bind ResolveBindings(string fieldPath, object root, WebViewHandler vh = null, bool ignoreCase = false)
        {
            // Dots outside square brackets go through WordScrambler before parsing, which keeps
            // them since this pattern captures no member name; the lookahead leaves dots inside an
            // index such as "[a.b]" untouched. The timeout bounds
            // the regex on long paths.
            fieldPath = Regex.Replace(fieldPath, @"\.(?![^\[]*\])", new WordScrambler(fieldPath).OnDotToSquareBracketsMatch, RegexOptions.IgnorePatternWhitespace, TimeSpan.FromMilliseconds(250));


            return ResolveBindingsCore(fieldPath, root, vh, ignoreCase);
        }

        /// <summary>
        /// Returns null when root is null, when an intermediate value is null, or when no property,
        /// method, list index or dictionary applies.
        /// </summary>
        private static Bind ResolveBindingsCore(string fieldPath, object root, WebViewHandler vh, bool ignoreCase = false)
        {
            if (root == null)
                return null;
            string call = "", last = "";
            object[] parameters = null;
            int? index = null;

            // A missing separator becomes int.MaxValue, so Math.Min picks the earliest one
            // present; with none present the whole path is one member name.
            var iLast = fieldPath.IndexOf('(');
            if (iLast < 0)
                iLast = int.MaxValue;
            var iLastF = fieldPath.IndexOf('.');
            if (iLastF < 0)
                iLastF = int.MaxValue;
            var iLastA = fieldPath.IndexOf('[');
            if (iLastA < 0)
                iLastA = int.MaxValue;
            var iLastB = Math.Min(iLast, iLastF);
            iLastB = Math.Min(iLastB, iLastA);
            if (iLastB == int.MaxValue)
                call = fieldPath;
            else if (iLastB == iLastA)
            {
                // For "items[0].name" iA is 7, call is "items" and last keeps "[0].name", so the
                // index is applied on the child list. In that recursive call the path starts with
                // '[', so last skips past ']' to ".name" and the index 0 becomes the only
                // parameter.
                var iA = FindFuncCallParenthesesMatch(fieldPath, iLastB);
                call = fieldPath.Substring(0, iLastB);
                var strIndex = fieldPath.Substring(iLastB + 1, iA - iLastB - 1);
                if (iLastB == 0)//e.g.: "[0]"
                    iLastB = iA + 1;
                last = fieldPath.Substring(iLastB);
                int indexV = -1;
                if (int.TryParse(strIndex, out indexV))
                {
                    index = indexV;
                    if (string.IsNullOrEmpty(call))
                        parameters = new object[] { index };
                }
            }
            else if (iLastB == iLastF)
            {
                call = fieldPath.Substring(0, iLastB);
                last = fieldPath.Substring(iLastB + 1);
            }
            else
            {
                // For format("x").Length the matcher steps over the quoted "x" to the ')' at 10,
                // giving call format("x") and last .Length; ParseFunCallInfo then yields name
                // format and arguments ["x"].
                var iF = FindFuncCallParenthesesMatch(fieldPath, iLastB);
                call = fieldPath.Substring(0, iF + 1);
                last = fieldPath.Substring(iF + 1);

                var callInfo = ParseFunCallInfo(call);
                if (callInfo != null)
                {
                    call = callInfo.Item1;
                    parameters = callInfo.Item2;
                }
            }
            // The bracket and call branches leave the dot after ']' or ')' at the start of last;
            // without this step the recursive call would see an empty first segment.
            if (last.StartsWith("."))
                last = last.Substring(1);//hate extra dots!!!

            var info = ResolveMemberInfo(root, call, index, parameters, ignoreCase);


            if (info != null)
            {
                if (!string.IsNullOrEmpty(last))
                {
                    // A non-empty remainder makes this member an intermediate step whose current
                    // value is read here and resolved further. A null value or an unresolvable
                    // remainder discards the whole chain.
                    var bind = new FatherPropertyBind(root, info, parameters);
                    object v = bind.Value;
                    Bind childBind = null;
                    if (v != null)
                        childBind = ResolveBindingsCore(last, v, vh, ignoreCase);
                    if (childBind != null)
                    {
                        bind.SetChildBind(last, childBind);
                        return bind;
                    }
                    else
                        return null;
                }

                Bind bind2 = null;
                if (vh != null)
                {
                    // With a view handler, an existing bind for the same root and member name is
                    // reused. Otherwise a new one is created and registered, which also happens
                    // when the found bind is not a PropertyBind.
                    bind2 = BindingManager.Instance.FindPropertyBind(vh, root, info.Name) as PropertyBind;
                    if (bind2 == null)
                    {
                        bind2 = new PropertyBind(root, info, parameters);
                        BindingManager.Instance.ManagePropertyBind(vh, root, bind2);
                    }
                }
                else
                    bind2 = new PropertyBind(root, info, parameters);

                if (bind2 is PropertyBind propBind)
                {
                    // Only these four value types get a converter for incoming strings, nullable
                    // or not; Nullable is set only on the DateTime and TimeSpan converters.
                    if (info.PropertyType == typeof(DateTime) || info.PropertyType == typeof(DateTime?))
                        propBind.JS2CSConverter = new JS2CSDateTimeConverter() { Nullable = info.PropertyType == typeof(DateTime?) };
                    else if (info.PropertyType == typeof(TimeSpan) || info.PropertyType == typeof(TimeSpan?))
                        propBind.JS2CSConverter = new JS2CSTimeSpanConverter() { Nullable = info.PropertyType == typeof(TimeSpan?) };
                    else if (info.PropertyType == typeof(decimal) || info.PropertyType == typeof(decimal?))
                        propBind.JS2CSConverter = new JS2CSDecimalConverter();
                    else if (info.PropertyType == typeof(double) || info.PropertyType == typeof(double?))
                        propBind.JS2CSConverter = new JS2CSDoubleConverter();
                }

                return bind2;
            }
            {
                var methodInfo = root.GetType().GetInterfaces().Select(t => t.GetMethod(call)).Append(root.GetType().GetMethod(call)).FirstOrDefault(a => a != null);
                if (methodInfo != null)
                    return new MethodBind(methodInfo, root);
            }
            // Dictionary<TKey,TValue> implements IDictionary, so it takes the first branch; the
            // second catches IDictionary<string, object> types without the non-generic interface.
            if (root is IDictionary collection)
                return new DictionaryBind(collection, call);
            else if (root is IDictionary<string, object> dict)
                return new DictionaryBind(dict, call);
            else
                Logger.error($"Incorrect binding call '{call}' for object {root.GetType().FullName}");

            return null;
        }

        /// <summary>
        /// Returns null when '(' is missing or is the first character, so a function name is
        /// required. Quoted arguments are cut out between their quotes and the search jumps to the
        /// next quote, so f("a","b") gives ["a","b"]. Without quotes the text splits at commas, so
        /// f(1,2) gives ["1","2"]. An empty list gives null arguments.
        /// </summary>
        private static Tuple<string, string[]> ParseFunCallInfo(string str)
        {
            //whether there is a parentheses after the first string
            int i = str.IndexOf('(');
            if (i > 0)
            {
                string funcName = null, strParams = null;
                int j = FindFuncCallParenthesesMatch(str, i);
                funcName = str.Substring(0, i);
                strParams = str.Substring(i + 1, j - i - 1);
                if (string.IsNullOrEmpty(strParams))
                    return new Tuple<string, string[]>(funcName, null);
                var items = new List<string>();
                int startix = 0, endix;
                if (startix < 0)
                    return new Tuple<string, string[]>(funcName, null);
                do
                {
                    // The next quoted argument; without one, the rest splits at its commas.
                    startix = strParams.IndexOf('"', startix);
                    if (startix < 0)//not exist anymore
                    {
                        items.AddRange(strParams.Split(','));
                        startix = strParams.Length;
                    }
                    else if ((endix = FindFuncCallParenthesesMatch(strParams, startix)) >= 0)
                    {
                        var count = endix - startix - 1;
                        var str2 = strParams.Substring(startix + 1, count);
                        items.Add(str2);
                        startix = endix + 1;
                    }
                } while (startix < strParams.Length);
                var p = items.ToArray();
                for (var ix = 0; ix < p.Length; ix++)
                {
                    // Quotes are already stripped here, so both a bare and a quoted undefined
                    // become null.
                    if (p[ix] == "undefined")
                        p[ix] = null;
                }

                return new Tuple<string, string[]>(funcName, p);
            }
            else
                return null;
        }

        /// <summary>
        /// The property lookup comes first. Next is a method whose trimmed name matches and whose
        /// parameter count equals the argument count, so f(1,2) picks a two-parameter overload.
        /// Last is any method named name, whatever its count. Interface methods come before the
        /// class's own.
        /// </summary>
        private static IPropertyInfo ResolveMemberInfo(object obj, string name, int? index, object[] funcParams, bool ignoreCase)
        {
            var propInfo = obj.GetType().GetProperty(name, ignoreCase);
            if (propInfo != null)
                return new ObjectPropertyInfo(propInfo);

            {
                var methodInfo = obj.GetType().GetInterfaces()
                    .SelectMany(t => t.GetMethods().Where(a => { var testStr = a.Name.Trim(); var thisStr = name?.Trim(); return testStr == thisStr; }))
                    .Concat(obj.GetType().GetMethods().Where(a => { var testStr = a.Name.Trim(); var thisStr = name?.Trim(); return testStr == thisStr; }).OrEmptyIfNull());
                foreach (var method in methodInfo)
                {
                    if (method.GetParameters().OrEmptyIfNull().Count() == funcParams.OrEmptyIfNull().Count())
                        return new ObjectMethodPropertyInfo(method, funcParams);
                }
            }
            {
                var methodInfo = obj.GetType().GetInterfaces().Select(t => t.GetMethod(name)).Append(obj.GetType().GetMethod(name)).Where(a => a != null).FirstOrDefault();
                if (methodInfo != null)
                    return new ObjectMethodPropertyInfo(methodInfo, funcParams);
            }
            if (obj is IList)
            {
                if (index.HasValue)
                {
                    // For int[] the element type is int, for List<string> it is string, and a
                    // non-generic list has no generic arguments, so it falls back to object.
                    var strIndex = $"Item[{index.Value}]";
                    // The property type is the element type, which the page's text is converted to.
                    var itemType = obj.GetType().IsArray ? obj.GetType().GetElementType() : obj.GetType().GetGenericArguments().FirstOrDefault();
                    return new IndexedPropertyInfo(strIndex, itemType ?? typeof(object), index.Value);
                }
            }

            return null;
        }
    }
}
