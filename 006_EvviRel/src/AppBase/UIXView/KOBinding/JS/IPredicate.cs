/*
 * Predicate whose combinators each return an IPredicate, so calls can be chained, while Evaluate
 * renders the resulting expression as a string.
 */
namespace AppBase.UIXView.KOBinding.JS;

public interface IPredicate
{
	string Evaluate();

	IPredicate Negate();

	IPredicate And(IPredicate p);

	IPredicate Or(IPredicate p);

	IPredicate GreatThan(IPredicate p);

	IPredicate GreatEqualThan(IPredicate p);

	IPredicate EqualTo(IPredicate p);

	IPredicate NotEqualTo(IPredicate p);

	IPredicate LessThan(IPredicate p);

	IPredicate LessEqualThan(IPredicate p);
}
