/*
 * Builds a JavaScript less-than expression from two predicates. The string overload of from wraps
 * plain strings in PValue first.
 */
namespace AppBase.UIXView.KOBinding.JS;

public class Less : BinaryOperator
{
    public const string LESS = "<";

    public Less()
    {
    }

    public Less(IPredicate p1, IPredicate p2) : base(p1, p2)
    {
    }

    public override string Evaluate()
    {
        // Parentheses keep the comparison intact when it is nested inside other operators.
        return $"({Operand1.Evaluate()} < {Operand2.Evaluate()})";
    }

    public static IPredicate from(IPredicate p1, IPredicate p2)
    {
        return new Less(p1, p2);
    }

    public static IPredicate from(string p1, string p2)
    {
        return new Less(PValue.from(p1), PValue.from(p2));
    }
}
