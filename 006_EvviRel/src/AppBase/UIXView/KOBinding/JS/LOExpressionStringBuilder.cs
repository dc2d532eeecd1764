/*
 * Turns an expression tree into script text through a recursive walk. Write dispatches on the node
 * kind and sends member access to WriteMember and calls to WriteCall; WriteCall passes each
 * argument to WriteArgument, and Operator and Literal supply operators and constant text. One set
 * of context parameters is shared across the walk: every lambda written through Write adds its
 * parameters, and a parameter in the set writes as empty text, so the member after it stands
 * alone. Captured C# values are read at conversion time and embedded as literals. Nodes or
 * operators with no mapping throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace AppBase.UIXView.KOBinding.JS
{
    /// <summary>
    /// Writes a C# expression as the script expression of a Knockout binding. The parameters of the
    /// outer lambda stand for the binding context, so x => x.Name gives "Name". Static calls to a
    /// class marked [JSLibMirror] are written with its prefix (LOJSKnockout.unwrap(a) gives
    /// "ko.unwrap(a)"); extension methods of a class with a null prefix are written as method calls
    /// on their first argument. Lambda arguments of a method marked [JSLibKeepLambdaParam] stay
    /// script lambdas with their parameter; other lambdas are written as their body.
    /// </summary>
    public static class LOExpressionStringBuilder
    {
        public static string ExpressionToString(Expression expression)
        {
            // Each call starts with an empty context, so parameters from one expression never
            // affect the next.
            return Write(expression, new HashSet<ParameterExpression>());
        }

        private static string Write(Expression e, HashSet<ParameterExpression> context)
        {
            switch (e)
            {
                case null:
                    return "";
                case LambdaExpression l:
                    // Parameters of nested lambdas join the same set and are never removed, so x
                    // => y => y.A also gives "A".
                    foreach (var p in l.Parameters) context.Add(p);
                    return Write(l.Body, context);
                case ParameterExpression p:
                    // For x => x.Name, x is in the context and writes as "", so WriteMember emits
                    // just "Name".
                    return context.Contains(p) ? "" : p.Name;
                case ConstantExpression c:
                    return Literal(c.Value);
                case MemberExpression m:
                    return WriteMember(m, context);
                case UnaryExpression u:
                    switch (u.NodeType)
                    {
                        case ExpressionType.Not: return "!" + Write(u.Operand, context);
                        case ExpressionType.Negate: return "-" + Write(u.Operand, context);
                        // Other unary nodes, such as Convert, add nothing, and only their operand
                        // is written.
                        default: return Write(u.Operand, context);
                    }
                case BinaryExpression b:
                    // Every binary node is put in parentheses so grouping survives: a + b * c
                    // gives "(a + (b * c))".
                    return "(" + Write(b.Left, context) + " " + Operator(b.NodeType) + " " + Write(b.Right, context) + ")";
                case ConditionalExpression c:
                    return "(" + Write(c.Test, context) + " ? " + Write(c.IfTrue, context) + " : " + Write(c.IfFalse, context) + ")";
                case MethodCallExpression call:
                    return WriteCall(call, context);
                default:
                    throw new NotSupportedException("Expression not supported in a binding: " + e.NodeType);
            }
        }

        private static string WriteMember(MemberExpression m, HashSet<ParameterExpression> context)
        {
            // A captured local or a static member has a value in C#: it is written as a literal.
            if (m.Expression == null || m.Expression is ConstantExpression)
            {
                // A static member has no target, so null goes to GetValue; a captured local is a
                // field on the closure constant. For example, x => x.Count > limit with limit 5
                // gives "(Count > 5)".
                object target = (m.Expression as ConstantExpression)?.Value;
                object value = m.Member is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)m.Member).GetValue(target);
                return Literal(value);
            }
            string owner = Write(m.Expression, context);
            // An empty owner means a context parameter, so only the member name is written.
            return owner.Length == 0 ? m.Member.Name : owner + "." + m.Member.Name;
        }

        private static string WriteCall(MethodCallExpression call, HashSet<ParameterExpression> context)
        {
            MethodInfo method = call.Method;
            // The mirror attribute is read from the class that declares the method, not from the
            // method itself.
            var mirror = method.DeclaringType.GetCustomAttribute<JSLibMirrorAttribute>();
            bool keepLambda = method.GetCustomAttribute<JSLibKeepLambdaParamAttribute>() != null;
            // Arguments are written before the call form is chosen, so the lambda rule applies to
            // all three forms below.
            var args = call.Arguments.Select(a => WriteArgument(a, keepLambda, context)).ToList();

            if (mirror != null && mirror.Prefix == null && method.IsDefined(typeof(ExtensionAttribute), false))
            {
                // The first argument becomes the receiver: an extension call Foo(a, b) gives
                // "a.Foo(b)".
                return args[0] + "." + method.Name + "(" + string.Join(", ", args.Skip(1)) + ")";
            }
            if (mirror != null)
            {
                // A mirror whose prefix is null still writes non-extension methods as plain
                // function calls, with no owner.
                string prefix = mirror.Prefix == null ? "" : mirror.Prefix + ".";
                return prefix + method.Name + "(" + string.Join(", ", args) + ")";
            }
            // An ordinary static call is written with the short C# type name; an instance call on
            // a context parameter has an empty owner, so x => x.Get(1) gives "Get(1)".
            string owner = call.Object == null ? method.DeclaringType.Name : Write(call.Object, context);
            return (owner.Length == 0 ? "" : owner + ".") + method.Name + "(" + string.Join(", ", args) + ")";
        }

        private static string WriteArgument(Expression a, bool keepLambda, HashSet<ParameterExpression> context)
        {
            // Quoted lambdas are unwrapped first, so they are treated like plain lambda arguments.
            if (a is UnaryExpression q && q.NodeType == ExpressionType.Quote) a = q.Operand;
            if (keepLambda && a is LambdaExpression l)
            {
                // A kept lambda's parameters are not added to the context, so its body names them:
                // a => a.Id gives "(a) => a.Id".
                return "(" + string.Join(", ", l.Parameters.Select(p => p.Name)) + ") => " + Write(l.Body, context);
            }
            return Write(a, context);
        }

        private static string Operator(ExpressionType t)
        {
            switch (t)
            {
                case ExpressionType.Equal: return "==";
                case ExpressionType.NotEqual: return "!=";
                case ExpressionType.AndAlso: return "&&";
                case ExpressionType.OrElse: return "||";
                case ExpressionType.LessThan: return "<";
                case ExpressionType.LessThanOrEqual: return "<=";
                case ExpressionType.GreaterThan: return ">";
                case ExpressionType.GreaterThanOrEqual: return ">=";
                case ExpressionType.Add: return "+";
                case ExpressionType.Subtract: return "-";
                case ExpressionType.Multiply: return "*";
                case ExpressionType.Divide: return "/";
                case ExpressionType.Modulo: return "%";
                case ExpressionType.Coalesce: return "||";
                default: throw new NotSupportedException("Operator not supported in a binding: " + t);
            }
        }

        private static string Literal(object value)
        {
            switch (value)
            {
                case null: return "null";
                case bool b: return b ? "true" : "false";
                // Single quotes inside a string are escaped with a backslash: O'Neil gives
                // 'O\'Neil'.
                case string s: return "'" + s.Replace("'", "\\'") + "'";
                // Enum values are written as their name in quotes, not as their number.
                case Enum en: return "'" + en + "'";
                // Numbers and other formattable values use the invariant culture, so 1.5 is
                // written as 1.5 and never as 1,5.
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                // Any other value is written as its ToString text in quotes.
                default: return "'" + value + "'";
            }
        }
    }
}
