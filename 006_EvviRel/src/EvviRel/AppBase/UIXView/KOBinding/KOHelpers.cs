/*
 * Builds Knockout binding expressions as JavaScript source text for generated view markup. Each
 * helper takes either a path already written as JavaScript or a C# lambda such as x =>
 * x.Address.City, which NameOf, NameOfW or NameOfN turns into a path string by walking the
 * expression tree from the last member back to the parameter. The path is then wrapped in
 * ko.unwrap, prefixed with a Knockout context name such as $root or $parent, or placed inside
 * tests, formatters and joins. Many helpers nest the output of others, and no state is kept
 * between calls.
 */
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace EvviRel.AppBase.UIXView.KOBinding;

public static class KOHelpers
{
    /// <summary>
    /// Knockout binding-context names that helpers put at the start of a path, so the binding
    /// resolves against the parent view model, the parent context, the root view model, the current
    /// item or the current loop index.
    /// </summary>
    public const string ParentKey = "$parent";
    public const string ParentContextKey = "$parentContext";
    public const string RootKey = "$root";
    public const string DataKey = "$data";
    public const string IndexKey = "$index";

    /// <summary>
    /// Placeholder shown in place of missing values. The validity tests below treat a value equal
    /// to it as empty, so a value already filled with it is still classed as empty.
    /// </summary>
    public const string TextIfEmpty = "--";

    /// <summary>
    /// Does not unwrap, so Root("Name") gives "$root.Name" and the binding receives the observable
    /// itself, whereas RootUnwrap("Name") gives "ko.unwrap($root.Name)".
    /// </summary>
    public static string Root(string property) => $"{RootKey}.{property}";

    public static string Root<TRoot>(Expression<Func<TRoot, object>> pathExpression) => Root(NameOf(pathExpression));
    public static string RootUnwrap(string property) => KoUnwrap($"{RootKey}.{property}");
    public static string RootUnwrap<TRoot>(Expression<Func<TRoot, object>> pathExpression) => RootUnwrap(NameOf(pathExpression));
    public static string ParentUnwrap(string property) => KoUnwrap($"{ParentKey}.{property}");
    public static string ParentUnwrap<TRoot>(Expression<Func<TRoot, object>> pathExpression) => ParentUnwrap(NameOf(pathExpression));
    public static string Data(string property) => KoUnwrap($"{DataKey}.{property}");
    /// <summary>
    /// Calls $data as a function before indexing, so the current item must be callable.
    /// DataIndexOf("key") yields "ko.unwrap($data()['key'])".
    /// </summary>
    public static string DataIndexOf(string index) => KoUnwrap($"{DataKey}()['{index}']");
    public static string ParentContext(string property) => KoUnwrap($"{ParentContextKey}.{property}");
    public static string Parent(string property) => KoUnwrap($"{ParentKey}.{property}");
    public static string Parent<TRoot>(Expression<Func<TRoot, object>> pathExpression) => Parent(NameOf(pathExpression));

    public static string AddQuotes(string constant) => $"\'{constant}\'";

    /// <summary>
    /// Any falsy value (null, undefined, '', 0, false) becomes '--' and so tests false, as does the
    /// placeholder itself. For "" the result is ('' || '--') !== '--', which is false. The
    /// expression is tested as given and is not unwrapped.
    /// </summary>
    public static string IsValidValue(string property) => $"({property} || '--') !== '--'";

    /// <summary>
    /// Same test as the string overload, but the lambda path is prefixed with $root.
    /// </summary>
    public static string IsValidValue<TRoot>(Expression<Func<TRoot, object>> pathExpression) => $"({RootKey}.{NameOf(pathExpression)} || '{TextIfEmpty}') !== '{TextIfEmpty}'";
    /// <summary>
    /// Uses NameOfW, so the path starts with the root type's name rather than $root.
    /// </summary>
    public static string IsValidValueW<TRoot>(Expression<Func<TRoot, object>> pathExpression)
    => $"({NameOfW(pathExpression)} || '{TextIfEmpty}') !== '{TextIfEmpty}'";


    /// <summary>
    /// Falsy values become '', and both '' and the placeholder are in the two-entry list, so
    /// indexOf finds them and the test is false. Any other value gives -1, and the test is true.
    /// </summary>
    public static string IsValidNotEmptyValue(string property) =>
    $"['--', ''].indexOf({property} || '') < 0";

    public static string IsValidNotEmptyValue<TRoot>(Expression<Func<TRoot, object>> pathExpression) =>
        $"['{TextIfEmpty}', ''].indexOf({RootKey}.{NameOf(pathExpression)} || '') < 0";

    public static string IsValidNotEmptyValueW<TRoot>(Expression<Func<TRoot, object>> pathExpression) =>
        $"['{TextIfEmpty}', ''].indexOf({NameOfW(pathExpression)} || '') < 0";

    /// <summary>
    /// The path is not prefixed. For x =&gt; x.Notes the output is "(Notes || '--') !== '--' ?
    /// ko.unwrap(Notes) : '--'".
    /// </summary>
    public static string ToMultipleLines<TRoot>(Expression<Func<TRoot, object>> pathExpression) =>
    IsValidValue(NameOf(pathExpression)) +
        $" ? {KoUnwrap(NameOf(pathExpression))} : '{TextIfEmpty}'";


    /// <summary>
    /// Strict equality, so there is no type coercion: '1' and 1 compare unequal.
    /// </summary>
    public static string Compare(string pathExpression1, string pathExpression2) => pathExpression1 + " === " + pathExpression2;
    public static string Compare<TRoot>(Expression<Func<TRoot, object>> pathExpression1, Expression<Func<TRoot, object>> pathExpression2) =>
        Compare(KoUnwrap(pathExpression1), KoUnwrap(pathExpression2));

    /// <summary>
    /// The token is placed in single quotes. includes works on both strings and arrays, so the
    /// unwrapped value may be either.
    /// </summary>
    public static string Contains(string property, string token) => $"{KoUnwrap(property)}.includes('{token}')";

    public static string Contains<TRoot>(Expression<Func<TRoot, object>> pathExpression, string token) => KoUnwrap(pathExpression) + $".includes('{token}')";
    public static string ContainsW<TRoot>(Expression<Func<TRoot, object>> pathExpression, string token) => KoUnwrapW(pathExpression) + $".includes('{token}')";


    /// <summary>
    /// The truthiness test before .length keeps a null or undefined value from throwing inside the
    /// binding.
    /// </summary>
    public static string IsOnlyOne(string property) => $"{KoUnwrap(property)} && {KoUnwrap(property)}.length === 1";

    /// <summary>
    /// Inside a foreach binding $index is an observable, so it is unwrapped before the comparison.
    /// </summary>
    public static string IsFirst() => $"{KoUnwrap(IndexKey)} === 0";

    /// <summary>
    /// The list is unwrapped to read its length. An empty list gives -1, which no index matches.
    /// </summary>
    public static string IsLast(string propertyListName) => $"{KoUnwrap(IndexKey)} === {KoUnwrap(propertyListName)}.length - 1";

    public static string Any<TRoot>(Expression<Func<TRoot, object>> pathExpression) => $"{KoUnwrap(pathExpression)} && {KoUnwrap(pathExpression)}.length > 0";

    public static string Any(string property) => $"{KoUnwrap(property)} && {KoUnwrap(property)}.length > 0";

    public static string Length<TRoot>(Expression<Func<TRoot, object>> pathExpression) => Length(NameOf(pathExpression));

    public static string Length(string property) => $"{KoUnwrap(property)}.length";

    public static string MoreThanOne<TRoot>(Expression<Func<TRoot, object>> pathExpression) => $"{KoUnwrap(pathExpression)} && {KoUnwrap(pathExpression)}.length > 1";
    public static string MoreThanOne(string property) => $"{KoUnwrap(property)} && {KoUnwrap(property)}.length > 1";

    public static string IsNotEmptyArray<TRoot>(Expression<Func<TRoot, object>> pathExpression) => IsNotEmptyArray(NameOf(pathExpression));

    /// <summary>
    /// The value is not unwrapped, so Array.isArray sees whatever the expression yields. Null,
    /// undefined or any non-array makes the test false.
    /// </summary>
    public static string IsNotEmptyArray(string property) =>
        $"Array.isArray({property}) && {property} !== '--' && {property}.length > 0";


    /// <summary>
    /// Prefixes $root and is true for anything that is not an array, including null and undefined.
    /// </summary>
    public static string IsEmptyArray<TRoot>(Expression<Func<TRoot, object>> pathExpression) =>
    $"!Array.isArray({RootKey}.{NameOf(pathExpression)}) || {RootKey}.{NameOf(pathExpression)} === '--' || {RootKey}.{NameOf(pathExpression)}.length === 0";

    public static string IsEmptyArray(string property) =>
       $"!Array.isArray({property}) || {property} === '--' || {property}.length === 0";

    /// <summary>
    /// GetPropertyFormList("items", "name") yields "ko.unwrap(ko.unwrap(items)[0].name)". The inner
    /// unwrap reads the list and the outer one reads the element's member.
    /// </summary>
    public static string GetPropertyFormList(string listName, string propertyName, int index = 0) => KoUnwrap(GetElemFromList(listName, index) + $".{propertyName}");

    public static string GetElemFromList(string listName, int index) => $"{KoUnwrap(listName)}[{index}]";

    /// <summary>
    /// A single string argument binds here rather than to the params overload. The unwrapped value
    /// must already be an array.
    /// </summary>
    public static string JoinStrings(string property) => $"ko.unwrap({property}).join(' ')";

    /// <summary>
    /// Each argument is placed in an array and unwrapped on its own before the values are joined.
    /// </summary>
    public static string JoinStrings(params string[] strings) => JoinStrings(" ", strings);

    /// <summary>
    /// JoinStrings("-", new[] { "a", "b" }) yields "[a, b].map(s =&gt; ko.unwrap(s)).join('-')".
    /// </summary>
    public static string JoinStrings(string separator, string[] strings) => $"[{string.Join(", ", strings)}].map(s => ko.unwrap(s)).join('{separator}')";

    /// <summary>
    /// Wraps the join in a ko.pureComputed whose function catches any error. On failure it logs to
    /// console.debug and yields ''. Items in this overload are used as given and are not unwrapped.
    /// </summary>
    public static string TryJoin(string separator, params string[] strings)
    {
        string joined = string.Join(", ", strings);
        // The array literal sits inside the function body, so an error raised while evaluating an
        // item expression, such as reading a member of undefined, happens inside the try and is
        // caught.
        return $"ko.pureComputed(function () {{ " +
                                        $@"try {{
                                            return [{joined}].join('{separator}'); 
                                        }} catch(error) {{
                                        console.debug('Error in mapping!')
                                        console.debug(error); 
                                        return '' ;}}" +
                                $@"}})";

    }



    /// <summary>
    /// Each path is unwrapped before joining, so the observables are read during the computed's
    /// evaluation and Knockout tracks them as its dependencies.
    /// </summary>
    public static string TryJoin<TRoot>(string separator, params Expression<Func<TRoot, object>>[] pathExpressions)
    {
        List<string> s = new List<string>();

        foreach (var pathExpression in pathExpressions)
            s.Add(KoUnwrap(pathExpression));

        return TryJoin(separator, s.ToArray());
    }


    /// <param name="property">use as $data.</param>
    [Obsolete("Use FillIfEmptyTxt")]
    public static string CanBeEmptyTxt(string property) => FillIfEmptyTxt(property);

    /// <summary>
    /// Passes the bare path from NameOf, with no $root prefix.
    /// </summary>
    [Obsolete("Use FillIfEmptyTxt")]
    public static string CanBeEmptyTxt<TRoot>(Expression<Func<TRoot, object>> pathExpression) => CanBeEmptyTxt(NameOf(pathExpression));

    public static string FillIfEmptyTxt<TRoot>(Expression<Func<TRoot, object>> pathExpression, string placeholderIfEmpty = TextIfEmpty) =>
    Fill(KoUnwrap(pathExpression), placeholderIfEmpty);

    public static string FillIfEmptyTxt(string property, string placeholderIfEmpty = TextIfEmpty) => Fill(KoUnwrap(property), placeholderIfEmpty);

    /// <summary>
    /// The value text appears twice, so it is evaluated twice. Falsy results, including 0 and '',
    /// show the placeholder. FillIfEmptyTxt("name") yields "ko.unwrap(name) ? ko.unwrap(name) :
    /// '--'".
    /// </summary>
    private static string Fill(string value, string placeholderIfEmpty = TextIfEmpty) => $"{value} ? {value} : '{placeholderIfEmpty}'";

    /// <param name="property">use as $data.</param>
    public static string StringNullOrEmpty(string property) => $"!ko.utils.stringTrim({property} || '')";

    /// <summary>
    /// null and undefined become '', and stringTrim strips whitespace. The negation therefore makes
    /// empty and whitespace-only strings test true.
    /// </summary>
    public static string StringNullOrEmpty<TRoot>(Expression<Func<TRoot, object>> pathExpression) =>
        $"!ko.utils.stringTrim({RootKey}.{NameOf(pathExpression)} || '')";


    /// <param name="property">use as $data.</param>
    public static string StringEmptyOrWhitespace(string property) =>
    $"/^\\s*$/.test({property}())";

    /// <param name="property">use as $data.</param>
    public static string StringNotEmpty(string property) => $"({property} || '').length > 0";



    /// <summary>
    /// Prefixes $root. Unlike StringNullOrEmpty, a whitespace-only string counts as not empty here.
    /// </summary>
    public static string StringNotEmpty<TRoot>(Expression<Func<TRoot, object>> pathExpression) =>
        $"({RootKey}.{NameOf(pathExpression)} || '').length > 0";

    /// <summary>
    /// Hands the expression, not unwrapped, to a client-side formatter under the named JavaScript
    /// namespace.
    /// </summary>
    public static string ToDateString(string property) => $"EvviRel.AppBase.UIXView.KOBinding.KO.kotoDateString({property})";

    public static string ToDateString<TRoot>(Expression<Func<TRoot, object>> pathExpression, bool fillIfEmpty = true) => ToDateString(NameOf(pathExpression));

    public static string ToDateTimeString(string property) => $"EvviRel.AppBase.UIXView.KOBinding.KO.kotoDateTimeString({property})";

    /// <summary>
    /// An immediately invoked arrow function compares the first ten characters of both values'
    /// string forms. When they match, it shows the formatted first value from its thirteenth
    /// character on; otherwise it shows the whole formatted first value. Only the first value is
    /// ever formatted.
    /// </summary>
    public static string ToDateTimeStringWithCollapsedDateIfEquals(string property1, string property2) =>
        $"((first, second) => String(ko.unwrap(first)).substring(0, 10) === String(ko.unwrap(second)).substring(0, 10) ? EvviRel.AppBase.UIXView.KOBinding.KO.kotoDateTimeString(first).substring(12) : EvviRel.AppBase.UIXView.KOBinding.KO.kotoDateTimeString(first))({property1}, {property2})";


    /// <summary>
    /// Unwraps before formatting, unlike ToDateString, which passes the expression as given.
    /// </summary>
    public static string ToHourMinutesString(string property) =>
     $"EvviRel.AppBase.UIXView.KOBinding.KO.kotoHourMinutesString({KoUnwrap(property)})";

    public static string ToHourMinutesString<TRoot>(Expression<Func<TRoot, object>> pathExpression) => ToHourMinutesString(NameOf(pathExpression));

    public static string ToUppercase<TRoot>(Expression<Func<TRoot, object>> pathExpression) => ToUppercase(NameOf(pathExpression));

    public static string ToUppercase(string property) => $"ko.unwrap({property}).toUpperCase()";



    public static string ToDateTimeString<TRoot>(Expression<Func<TRoot, object>> pathExpression) => ToDateTimeString(NameOf(pathExpression));

    public static string ToDateTimeStringWithCollapsedDateIfEquals<TRoot>(Expression<Func<TRoot, object>> pathExpression1, Expression<Func<TRoot, object>> pathExpression2) =>
        ToDateTimeStringWithCollapsedDateIfEquals(NameOf(pathExpression1), NameOf(pathExpression2));

    /// <summary>
    /// The validity test comes from the generic IsValidValue, so it reads $root plus the path. An
    /// invalid value shows the placeholder.
    /// </summary>
    public static string ToDateTimeStringSafe<TRoot>(Expression<Func<TRoot, object>> pathExpression) =>
        $"{IsValidValue(pathExpression)} ? {ToDateTimeString(NameOf(pathExpression))} : '{TextIfEmpty}'";

    public static string ToReadableHourMinutes(string property) =>
      $"EvviRel.AppBase.UIXView.KOBinding.KO.koToReadableHourMinutes({property})";

    public static string ToReadableHourMinutes<TRoot>(Expression<Func<TRoot, object>> pathExpression) => ToReadableHourMinutes(NameOf(pathExpression));

    public static string ToMonthYearString(string property) => $"EvviRel.AppBase.UIXView.KOBinding.KO.koToMonthYearString({property})";
    public static string ToMonthYearString<TRoot>(Expression<Func<TRoot, object>> pathExpression) => ToMonthYearString(NameOf(pathExpression));

    public static string ToReadableFileSize(string property) =>
      $"EvviRel.AppBase.UIXView.KOBinding.KO.kotoReadableFileSize({property})";

    public static string ToReadableFileSize<TRoot>(Expression<Func<TRoot, object>> pathExpression) => ToReadableFileSize(NameOf(pathExpression));

    /// <summary>
    /// Only the boolean true yields true. Truthy values such as 1 or 'true' yield false.
    /// </summary>
    public static string ToYesOrNot(string property) => $"ko.unwrap({property}) === true ? true : false";
    public static string ToYesOrNot<TRoot>(Expression<Func<TRoot, object>> pathExpression) => ToYesOrNot(NameOf(pathExpression));

    /// <summary>
    /// The list lambda is the second parameter but is passed first, matching the string overload's
    /// (lov, selected) order.
    /// </summary>
    public static string ToLOVText<TRoot>(Expression<Func<TRoot, object>> pathExpressionSelect, Expression<Func<TRoot, object>> pathExpressionList) =>
        ToLOVText(NameOf(pathExpressionList), NameOf(pathExpressionSelect));

    public static string ToLOVText(string lov, string selected, bool fillIfEmpty = true)
    {
        // Each item maps to its text when its value equals the selection, and to false otherwise.
        // find returns the first truthy entry, so a missing match or an empty text yields
        // undefined. With fillIfEmpty, the helper wraps that in FillIfEmptyTxt with '' as the
        // placeholder.
        string valueOfSelected = $"({KoUnwrap(lov)} || []).map(item => item.value === {KoUnwrap(selected)} && item['text']).find(s => s)";

        return fillIfEmpty ? FillIfEmptyTxt(valueOfSelected, "") : valueOfSelected;
    }

    /// <summary>
    /// Returns the path with neither a prefix nor an unwrap.
    /// </summary>
    public static string Observable<TRoot>(Expression<Func<TRoot, object>> pathExpression) => $"{NameOf(pathExpression)}";

    /// <summary>
    /// Declared as an extension, so "Name".KoUnwrap() and KoUnwrap("Name") give the same
    /// "ko.unwrap(Name)".
    /// </summary>
    public static string KoUnwrap(this string property) => $"ko.unwrap({property})";

    public static string KoUnwrap<TRoot>(Expression<Func<TRoot, object>> pathExpression) => KoUnwrap(NameOf(pathExpression));

    public static string KoUnwrappedRoot<TRoot>(Expression<Func<TRoot, object>> pathExpression) => RootUnwrap(NameOf(pathExpression));

    public static string KoUnwrapW<TRoot>(Expression<Func<TRoot, object>> pathExpression) => KoUnwrap(NameOfW(pathExpression));
    public static string KoUnwrapN<TRoot>(Expression<Func<TRoot, object>> pathExpression) => KoUnwrap(NameOfN(pathExpression));

    /// <summary>
    /// Strict comparison, so undefined does not count as null.
    /// </summary>
    public static string IsNull<TRoot>(Expression<Func<TRoot, object>> pathExpression) => KoUnwrap(NameOf(pathExpression)) + " === null";


    public static string DateTimeWithSec(string property) => $"EvviRel.AppBase.UIXView.KOBinding.KO.kotoDateTimeWithSec({KoUnwrap(property)});";

    public static string DateTime(string property) => $"EvviRel.AppBase.UIXView.KOBinding.KO.kotoDateTime({KoUnwrap(property)});";

    /// <summary>
    /// parseFloat of a non-numeric value gives NaN, which toFixed renders as "NaN".
    /// </summary>
    public static string ToFixed<TRoot>(int decimalDigits, Expression<Func<TRoot, object>> pathExpression) => $"parseFloat({KoUnwrap(pathExpression)}).toFixed({decimalDigits})";

    public static string CalculateFontColor(string property) =>
    $"EvviRel.AppBase.UIXView.KOBinding.KO.kotoCalculateOwnContrastRGB({property})";

    public static string CalculateFontColor<TRoot>(Expression<Func<TRoot, object>> pathExpression) => CalculateFontColor(NameOf(pathExpression));

    /// <summary>
    /// Turns a lambda path into segment names, evaluating any method call in the path while the
    /// string is built.
    /// </summary>
    public static string NameOf<TRoot>(Expression<Func<TRoot, object>> pathExpression)
    {
        Expression body = pathExpression.Body;

        UnaryExpression? unaryExpression = body as UnaryExpression;

        Stack<string> properties = new Stack<string>();

        // Func<TRoot, object> boxes value-type members inside a Convert node. Stripping it lets
        // the walk start at the member itself.
        if (unaryExpression != null && unaryExpression.NodeType == ExpressionType.Convert)
        {
            body = unaryExpression.Operand;
        }

        // The walk goes from the last member toward the parameter, and the stack reverses it. For
        // x => x.Address.City, City is pushed first, yet Address comes first in the result.
        while (body != null && body.NodeType != ExpressionType.Parameter)
        {
            if (body.NodeType == ExpressionType.Call)
            {
                var methodCallExpression = (MethodCallExpression)body;

                // The call is rebuilt from its method and argument expressions alone, then
                // compiled and run once. Its arguments are therefore evaluated on the server while
                // the string is built, not in the browser.
                var result = Expression.Lambda(Expression.Call(methodCallExpression.Method, methodCallExpression.Arguments))
                    .Compile().DynamicInvoke();

                // A returned expression becomes the new place to continue walking. Any other
                // result is stored as a text segment; since ExtractCallExpression returns null for
                // a call node, the walk then stops.
                if (result is Expression)
                {
                    body = ExtractCallExpression(result as Expression);

                }
                else
                {
                    properties.Push(result.ToString() ?? string.Empty);

                    body = ExtractCallExpression(body);
                }
            }
            else
            {
                string propertyName = ExtractPropertyName(body);
                // An unsupported node ends the walk, keeping the segments gathered so far.
                if (propertyName == null)
                {
                    break;
                }
                properties.Push(propertyName);

                body = ExtractCallExpression(body);
            }
        }

        return string.Join("()()()()", properties);
    }

    /// <summary>
    /// Same member walk as NameOf, but with no method-call handling. TRoot's type name is pushed
    /// last so it leads the result.
    /// </summary>
    public static string NameOfW<TRoot>(Expression<Func<TRoot, object>> pathExpression)
    {
        Expression body = pathExpression.Body;
        UnaryExpression? unaryExpression = body as UnaryExpression;

        Stack<string> properties = new Stack<string>();

        if (unaryExpression != null && unaryExpression.NodeType == ExpressionType.Convert)
        {
            body = unaryExpression.Operand;
        }

        while (body != null && body.NodeType != ExpressionType.Parameter)
        {
            string propertyName = ExtractPropertyName(body);
            if (propertyName == null)
            {
                break;
            }
            properties.Push(propertyName);

            body = ExtractCallExpression(body);
        }

        properties.Push(typeof(TRoot).Name);

        return string.Join("()()()()", properties);
    }

    /// <summary>
    /// Joins with dots and begins with the lambda's parameter name. It does not strip a top-level
    /// Convert itself and relies on the two extract helpers to see through it. For x =&gt; x.Count
    /// with an int Count, it reports "Count", then gets null because the owner is the parameter, so
    /// the result is "x.Count".
    /// </summary>
    public static string NameOfN<TRoot>(Expression<Func<TRoot, object>> pathExpression)
    {
        Stack<string> properties = new Stack<string>();
        Expression body = pathExpression.Body;

        while (body != null && body.NodeType != ExpressionType.Parameter)
        {
            string? propertyName = ExtractPropertyName(body);
            if (propertyName == null)
            {
                break;
            }
            properties.Push(propertyName);

            body = ExtractCallExpression(body);
        }

        properties.Push(pathExpression.Parameters[0].Name);

        return string.Join(".", properties);
    }

    /// <summary>
    /// Returns the next node toward the parameter, or null to end the walk.
    /// </summary>
    private static Expression ExtractCallExpression(Expression expression)
    {
        if (expression is MemberExpression me)
        {
            return me.Expression;
        }

        // A call node ends the walk here. NameOf records a call's result before this is reached.
        if (expression.NodeType == ExpressionType.Parameter || expression.NodeType == ExpressionType.Call)
        {
            return null;
        }

        // When the operand's inner node is also a member, the walk continues at that member. This
        // matches ExtractPropertyName, which reported the wrapped member's own name.
        if (expression.NodeType == ExpressionType.TypeAs || expression.NodeType == ExpressionType.Convert)
        {
            MemberExpression memberExpression = ((UnaryExpression)expression).Operand as MemberExpression;

            if (memberExpression == null || memberExpression.NodeType == ExpressionType.Parameter)
            {
                return null;
            }

            if (memberExpression.NodeType == ExpressionType.MemberAccess)
            {
                if (memberExpression.Expression.NodeType == ExpressionType.Parameter)
                {
                    return null;
                }

                return memberExpression.Expression;
            }
        }

        // Any other node is returned unchanged.
        return expression;
    }

    /// <summary>
    /// Returns null for anything that is neither a member nor a wrapped member, and callers stop on
    /// null.
    /// </summary>
    private static string ExtractPropertyName(Expression expression)
    {
        if (expression is MemberExpression me)
        {
            return me.Member.Name;
        }

        // Through a wrapper, the wrapped member's own name is reported, in step with
        // ExtractCallExpression moving one level at a time.
        if (expression.NodeType == ExpressionType.TypeAs || expression.NodeType == ExpressionType.Convert || expression.NodeType == ExpressionType.Quote)
        {
            MemberExpression memberExpression = ((UnaryExpression)expression).Operand as MemberExpression;

            if (memberExpression == null || memberExpression.NodeType == ExpressionType.Parameter)
            {
                return null;
            }

            if (memberExpression.NodeType == ExpressionType.MemberAccess)
            {
                return memberExpression.Member.Name;
            }
        }

        return null;
    }
}
