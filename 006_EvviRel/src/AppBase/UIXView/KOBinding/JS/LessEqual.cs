/*
 * Same shape as the less-than operator but emits <=. The second from overload wraps string
 * operands in PValue.
 */
namespace AppBase.UIXView.KOBinding.JS;

public class LessEqual : BinaryOperator
{
    public const string LESS_EQUAL = "<=";

    public LessEqual()
    {
    }

    public LessEqual(IPredicate p1, IPredicate p2) : base(p1, p2)
    {
    }

    public override string Evaluate()
    {
        // Each operand renders itself recursively, so nested operators compose into one
        // parenthesized expression.
        return $"({Operand1.Evaluate()} <= {Operand2.Evaluate()})";
    }

    public static IPredicate from(IPredicate p1, IPredicate p2)
    {
        return new LessEqual(p1, p2);
    }

    public static IPredicate from(string p1, string p2)
    {
        return new LessEqual(PValue.from(p1), PValue.from(p2));
    }
}
