/*
 * Declares two attribute types that carry no behaviour themselves, one holding a settable Prefix
 * string. It also adds a ToLOString extension that turns a LINQ expression into text through
 * LOExpressionStringBuilder.
 */
using System.Text;
using EvviRel.AppBase.UIXView.KOBinding;
using System;
using System.Linq.Expressions;

namespace AppBase.UIXView.KOBinding.JS
{
    public class JSLibMirrorAttribute : Attribute
    {
        private string _prefix;

        public string Prefix
        {
            get { return _prefix; }
            set { _prefix = value; }
        }
    }

    public class JSLibKeepLambdaParamAttribute: Attribute
    {
    }

    /// <summary>
    /// Extend to be able to easily convert expressions to JS 'expressions'
    /// </summary>
    public static class ExpressionExtensions
    {
        public static string ToLOString(this Expression expression)
        {
            // Every double quote in the built text becomes a single quote, so "a" comes back as
            // 'a'.
            return LOExpressionStringBuilder.ExpressionToString(expression).Replace("\"", "'");
        }
    }
}
