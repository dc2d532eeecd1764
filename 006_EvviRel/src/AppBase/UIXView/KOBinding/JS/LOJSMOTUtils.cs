/*
 * Builds script boolean expressions as strings from a tree of predicate objects, next to two
 * JSLibMirror-attributed classes whose methods return null or default. PValue holds raw expression
 * text at the leaves. Operator subclasses hold child predicates, and their Evaluate asks each
 * child for its text and wraps the result in parentheses around an operator token. The fluent
 * instance methods and static from builders only create new nodes. No text is produced until
 * Evaluate runs on the root, so operands may be set after construction but must be non-null by
 * then.
 */
using AppBase.Utils;
using EvviRel.AppBase.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AppBase.UIXView.KOBinding.JS
{
    //@LOJS
    [JSLibMirror(Prefix="mot.utils")]
    public class LOJSMOTUtils
    {
        /// <summary>
        /// Returns null whatever the input; the overload taking a DateTime does the same.
        /// </summary>
        public static string toDateString(String date)
        {
            return null;
        }
        public static string toDateString(DateTime date)
        {
            return null;
        }

        /// <summary>
        /// Never calls func or reads source; the result is always default(T), which is null for
        /// reference types.
        /// </summary>
        public static T search<T>(ICollection<T> source, Func<T, bool> func)
        {
            return default(T);
        }

    }

    /// <summary>
    /// A null Prefix is passed here, unlike the "mot.utils" prefix on the class above.
    /// </summary>
    [JSLibMirror(Prefix=null)]
    public static class Extensions
    {
        /// <summary>
        /// find behaves like search: it returns default(T) without invoking func.
        /// </summary>
        [JSLibKeepLambdaParam]
        public static T find<T>(this ICollection<T> source, Func<T, Boolean> func)
        {
            return default(T);
        }
    }
}

namespace AppBase.UIXView.KOBinding.JS
{
    /// <summary>
    /// Leaf of the predicate tree: Value is emitted verbatim, with no quoting or escaping, so it
    /// must already be valid script text.
    /// </summary>
    public class PValue : IPredicate
    {
        /// <summary>
        /// Virtual, so a subclass can compute the text instead of storing it; Evaluate reads it on
        /// every call.
        /// </summary>
        public virtual string Value { get; set; }

        public PValue() { }
        public PValue(String value)
        {
            this.Value = value;
        }

        /// <summary>
        /// A call with no arguments binds here rather than to the optional-parameter overload,
        /// because C# prefers the candidate that needs no default filled in.
        /// </summary>
        public string Evaluate()
        {
            return this.Value;
        }

        //@LOJS
        public string Evaluate(bool negate = false)
        {
            // With negate true, a Not node is built around this and evaluated, so Value "x.ok"
            // gives "!(x.ok)"; otherwise Value is returned unchanged.
            return negate ? Negate().Evaluate() : this.Value;
        }

        /// <summary>
        /// A null p gives a PValue whose Value is null; string concatenation in a parent then
        /// contributes nothing for it.
        /// </summary>
        public static IPredicate from(String p)
        {
            return new PValue(p);
        }

        /// <summary>
        /// Returns a new node and leaves this PValue unchanged, so the same leaf can appear in
        /// several trees.
        /// </summary>
        public IPredicate Negate()
        {
            return new Not(this);
        }

        public IPredicate And(IPredicate p)
        {
            return new And(this, p);
        }

        public IPredicate Or(IPredicate p)
        {
            return new Or(this, p);
        }

        /// <summary>
        /// Each comparison builder puts this on the left and p on the right; p is not checked here
        /// and is only read when Evaluate runs.
        /// </summary>
        public IPredicate GreatThan(IPredicate p)
        {
            return new Great(this, p);
        }

        public IPredicate GreatEqualThan(IPredicate p)
        {
            return new GreatEqual(this, p);
        }

        public IPredicate EqualTo(IPredicate p)
        {
            return new Equal(this, p);
        }

        public IPredicate NotEqualTo(IPredicate p)
        {
            return new NotEqual(this, p);
        }

        public IPredicate LessThan(IPredicate p)
        {
            return new Less(this, p);
        }

        public IPredicate LessEqualThan(IPredicate p)
        {
            return new LessEqual(this, p);
        }
    }
}

namespace AppBase.UIXView.KOBinding.JS
{
    /// <summary>
    /// Shared base of every composite node; the builders let composites chain, for example
    /// a.And(b).Or("c") evaluates to "((a &amp;&amp; b) || c)".
    /// </summary>
    public abstract class Operator : IPredicate
    {
        public abstract string Evaluate();

        public IPredicate Negate()
        {
            return new Not(this);
        }

        public IPredicate And(IPredicate p)
        {
            return new And(this, p);
        }

        /// <summary>
        /// The string overloads turn raw text into a PValue leaf first; only And and Or have them
        /// on this class.
        /// </summary>
        public IPredicate And(String p)
        {
            return new And(this, PValue.from(p));
        }

        public IPredicate Or(IPredicate p)
        {
            return new Or(this, p);
        }

        public IPredicate Or(String p)
        {
            return new Or(this, PValue.from(p));
        }

        public IPredicate GreatThan(IPredicate p)
        {
            return new Great(this, p);
        }

        public IPredicate GreatEqualThan(IPredicate p)
        {
            return new GreatEqual(this, p);
        }

        public IPredicate EqualTo(IPredicate p)
        {
            return new Equal(this, p);
        }

        public IPredicate NotEqualTo(IPredicate p)
        {
            return new NotEqual(this, p);
        }

        public IPredicate LessThan(IPredicate p)
        {
            return new Less(this, p);
        }

        public IPredicate LessEqualThan(IPredicate p)
        {
            return new LessEqual(this, p);
        }
    }
}

namespace AppBase.UIXView.KOBinding.JS
{
    /// <summary>
    /// Unary node; the parameterless constructor leaves Operand null, so it must be set before
    /// Evaluate.
    /// </summary>
    public class Not : Operator
    {
        public IPredicate Operand { get; set; }

        public Not() { }

        public Not(IPredicate operand)
        {
            this.Operand = operand;
        }

        public override string Evaluate()
        {
            // Always adds its own parentheses, so an Operand giving "(a && b)" yields "!((a &&
            // b))".
            return "!(" + this.Operand.Evaluate() + ")";
        }

        public static IPredicate from(IPredicate p)
        {
            return new Not(p);
        }

        public static IPredicate from(String p)
        {
            return new Not(PValue.from(p));
        }
    }
}

namespace AppBase.UIXView.KOBinding.JS
{
    /// <summary>
    /// Holds either a pair (Operand1, Operand2) or a list (Operands); each subclass decides in
    /// Evaluate which form it reads.
    /// </summary>
    public abstract class BinaryOperator : Operator
    {

        public IPredicate Operand1 { get; set; }
        public IPredicate Operand2 { get; set; }
        /// <summary>
        /// Stores the caller's list reference, so later changes to that list show up in the text.
        /// </summary>
        public List<IPredicate> Operands { get; set; }

        public BinaryOperator() { }

        public BinaryOperator(IPredicate operand1, IPredicate operand2)
        {
            this.Operand1 = operand1;
            this.Operand2 = operand2;
        }

        public BinaryOperator(List<IPredicate> operands)
        {
            this.Operands = operands;
        }

        /// <summary>
        /// Joins the list with the operator inside surrounding parentheses, so ["a","b","c"]
        /// with "&amp;&amp;" gives "(a &amp;&amp; b &amp;&amp; c)"; when nested, the list keeps
        /// its own grouping.
        /// </summary>
        public string ConcatOperands(String op)
        {
            string _operands = "";
            // An empty list yields "()" and a single item yields "(a)", with no operator.
            for (int i = 0; i < Operands.Count; i++)
            {
                _operands += Operands[i].Evaluate();
                if (i < Operands.Count - 1)
                {
                    _operands += " " + op + " ";
                }
            }
            return "(" + _operands + ")";
        }
    }
}

namespace AppBase.UIXView.KOBinding.JS
{
    /// <summary>
    /// Logical conjunction; both the pair form and the list form are supported.
    /// </summary>
    public class And : BinaryOperator
    {
        public const String AND = "&&";

        public And() { }

        public And(IPredicate p1, IPredicate p2) : base(p1, p2)
        {
        }

        public And(List<IPredicate> predicates) : base(predicates)
        {
        }

        public override string Evaluate()
        {
            // The list form wins only when Operands passes the IsNullOrEmpty check and also has at
            // least one item; otherwise the pair is used.
            if (!Operands.IsNullOrEmpty())
            {
                if (this.Operands.Any())
                {
                    return ConcatOperands(AND);
                }
            }

            // Pair form: Operand1 "a" and Operand2 "b" give "(a && b)"; both must be non-null.
            return $"({Operand1.Evaluate()} {AND} {Operand2.Evaluate()})";
        }

        #region static predicate builder
        //@LOJS
        public static IPredicate from(List<IPredicate> predicates)
        {
            // With a three-item list, Evaluate gives "(a && b && c)" through ConcatOperands.
            return new And(predicates);
        }
        //@LOJS
        public static IPredicate from(IPredicate p1, IPredicate p2)
        {
            return new And(p1, p2);
        }
        //@LOJS
        public static IPredicate from(String p1, String p2)
        {
            // Both strings become PValue leaves, so from("x > 1", "y") gives "(x > 1 && y)".
            return new And(PValue.from(p1), PValue.from(p2));
        }
        #endregion
    }
}

namespace AppBase.UIXView.KOBinding.JS
{
    /// <summary>
    /// Logical disjunction, built and evaluated in the same way as And but with the "||" token.
    /// </summary>
    public class Or : BinaryOperator
    {
        public const String OR = "||";

        public Or() { }

        public Or(IPredicate p1, IPredicate p2) : base(p1, p2) { }

        public Or(List<IPredicate> predicates) : base(predicates) { }

        public override string Evaluate()
        {
            // As in And, a non-empty Operands list takes priority over Operand1 and Operand2.
            if (!Operands.IsNullOrEmpty())
            {
                if (this.Operands.Any())
                {
                    return ConcatOperands(OR);
                }
            }

            // Pair form: "a" and "b" give "(a || b)".
            return $"({Operand1.Evaluate()} {OR} {Operand2.Evaluate()})";
        }

        #region static predicate builder
        //@LOJS
        public static IPredicate from(List<IPredicate> predicates)
        {
            return new Or(predicates);
        }
        //@LOJS
        public static IPredicate from(IPredicate p1, IPredicate p2)
        {
            return new Or(p1, p2);
        }
        //@LOJS
        public static IPredicate from(String p1, String p2)
        {
            // Example: from("p", "q") evaluates to "(p || q)".
            return new Or(PValue.from(p1), PValue.from(p2));
        }
        #endregion
    }
}

namespace AppBase.UIXView.KOBinding.JS
{
    /// <summary>
    /// Has no list constructor, and Evaluate reads only the pair, so any Operands set through the
    /// property is ignored.
    /// </summary>
    public class Great : BinaryOperator
    {
        public const String GREAT = ">";

        public Great() { }

        public Great(IPredicate p1, IPredicate p2) : base(p1, p2) { }

        public override string Evaluate()
        {
            // Operand1 "x" and Operand2 "5" give "(x > 5)".
            return $"({Operand1.Evaluate()} {GREAT} {Operand2.Evaluate()})";
        }

        #region static predicate builder
        //@LOJS
        public static IPredicate from(IPredicate p1, IPredicate p2)
        {
            return new Great(p1, p2);
        }
        //@LOJS
        public static IPredicate from(String p1, String p2)
        {
            return new Great(PValue.from(p1), PValue.from(p2));
        }
        #endregion
    }
}

namespace AppBase.UIXView.KOBinding.JS
{
    /// <summary>
    /// Pair-only, like Great; the operator token is "&gt;=".
    /// </summary>
    public class GreatEqual : BinaryOperator
    {
        public const String GREAT_EQUAL = ">=";

        public GreatEqual() { }

        public GreatEqual(IPredicate p1, IPredicate p2) : base(p1, p2) { }

        public override string Evaluate()
        {
            // Operand1 "x" and Operand2 "5" give "(x >= 5)".
            return $"({Operand1.Evaluate()} {GREAT_EQUAL} {Operand2.Evaluate()})";
        }

        #region static predicate builder
        //@LOJS
        public static IPredicate from(IPredicate p1, IPredicate p2)
        {
            return new GreatEqual(p1, p2);
        }
        //@LOJS
        public static IPredicate from(String p1, String p2)
        {
            return new GreatEqual(PValue.from(p1), PValue.from(p2));
        }
        #endregion
    }
}

namespace AppBase.UIXView.KOBinding.JS
{
    /// <summary>
    /// Supports both forms; the list form uses only the IsNullOrEmpty check, without And's extra
    /// Any test.
    /// </summary>
    public class Equal : BinaryOperator
    {
        public const String EQUAL = "==";

        public Equal() { }

        public Equal(IPredicate p1, IPredicate p2) : base(p1, p2) { }

        public Equal(List<IPredicate> predicates) : base(predicates) { }

        public override string Evaluate()
        {
            // With a list, the output chains the operator, e.g. "(a == b == c)"; in script that
            // compares the first result with the next operand rather than testing all values for
            // equality.
            if (!this.Operands.IsNullOrEmpty())
            {
                return ConcatOperands(EQUAL);
            }

            // Pair form: "a" and "'b'" give "(a == 'b')"; any quoting must already be present in
            // the leaf text.
            return $"({Operand1.Evaluate()} {EQUAL} {Operand2.Evaluate()})";
        }

        #region static predicate builder
        //@LOJS
        public static IPredicate from(List<IPredicate> predicates)
        {
            return new Equal(predicates);
        }
        //@LOJS
        public static IPredicate from(IPredicate p1, IPredicate p2)
        {
            return new Equal(p1, p2);
        }
        //@LOJS
        public static IPredicate from(String p1, String p2)
        {
            return new Equal(PValue.from(p1), PValue.from(p2));
        }
        #endregion
    }
}

namespace AppBase.UIXView.KOBinding.JS
{
    /// <summary>
    /// Mirrors Equal, using the "!=" token.
    /// </summary>
    public class NotEqual : BinaryOperator
    {
        public const String NOT_EQUAL = "!=";

        public NotEqual() { }

        public NotEqual(IPredicate p1, IPredicate p2) : base(p1, p2) { }

        public NotEqual(List<IPredicate> predicates) : base(predicates) { }

        public override string Evaluate()
        {
            // Same chaining as Equal: "(a != b != c)" compares a boolean with c.
            if (!this.Operands.IsNullOrEmpty())
            {
                return ConcatOperands(NOT_EQUAL);
            }

            // Pair form: "a" and "null" give "(a != null)".
            return $"({Operand1.Evaluate()} {NOT_EQUAL} {Operand2.Evaluate()})";
        }

        #region static predicate builder
        //@LOJS
        public static IPredicate from(List<IPredicate> predicates)
        {
            return new NotEqual(predicates);
        }
        //@LOJS
        public static IPredicate from(IPredicate p1, IPredicate p2)
        {
            return new NotEqual(p1, p2);
        }
        //@LOJS
        public static IPredicate from(String p1, String p2)
        {
            return new NotEqual(PValue.from(p1), PValue.from(p2));
        }
        #endregion
    }
}
