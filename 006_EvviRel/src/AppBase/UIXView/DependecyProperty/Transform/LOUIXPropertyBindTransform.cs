/*
 * Turns a binding predicate into expression text, with room for one chained follow-up step.
 * Execute runs this transform's Apply, wraps the text it returns with PValue.from, and passes that
 * to the concatenated transform's Apply. The subclasses negate the predicate, OR two unwrapped
 * property paths, or return the predicate's text unchanged.
 */
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.KOBinding;

namespace AppBase.UIXView.DependecyProperty.Transform
{
    /// <summary>
    /// Implement to transform a property in a binding expression.
    /// </summary>
    public abstract class LOUIXPropertyBindTransform
    {
        private LOUIXPropertyBindTransform? _concatenatedTranform;
        public abstract string Apply(IPredicate p);

        protected LOUIXPropertyBindTransform? ConcatenatedTranform
        {
            get => _concatenatedTranform;
            set => _concatenatedTranform = value;
        }

        /// <summary>
        /// Only one successor is kept, so a second call replaces the first. The method returns this
        /// so calls can be chained.
        /// </summary>
        public LOUIXPropertyBindTransform Concatenate(LOUIXPropertyBindTransform t)
        {
            ConcatenatedTranform = t;
            return this;
        }

        public string Execute(IPredicate p)
        {
            var rs = Apply(p);
            if (ConcatenatedTranform != null)
            {
                // The successor's Apply is called rather than its Execute, so any transform
                // concatenated onto the successor never runs. A chain therefore stops after two
                // steps.
                rs = ConcatenatedTranform.Apply(PValue.from(rs));
            }

            return rs;
        }
    }


    public class NegateTransform : LOUIXPropertyBindTransform
    {
        public override string Apply(IPredicate p)
        {
            return p.Negate().Evaluate();
        }
    }

    public class PropertyOrTransform : LOUIXPropertyBindTransform
    {
        private string _propertyPath1;
        private string _propertyPath2;

        protected string PropertyPath1
        {
            get => _propertyPath1;
            set => _propertyPath1 = value;
        }

        protected string PropertyPath2
        {
            get => _propertyPath2;
            set => _propertyPath2 = value;
        }


        public PropertyOrTransform(string propertyPath1, string propertyPath2)
        {
            PropertyPath1 = propertyPath1;
            PropertyPath2 = propertyPath2;
        }

        public override string Apply(IPredicate p)
        {
            // Ignores p completely: the result depends only on the two paths given to the
            // constructor.
            return PValue.from(KOHelpers.KoUnwrap(PropertyPath1))
                .Or(PValue.from(KOHelpers.KoUnwrap(PropertyPath2)))
                .Evaluate();
        }
    }

    public class NopTransform : LOUIXPropertyBindTransform
    {
        public override string Apply(IPredicate p)
        {
            // Returns the predicate's own evaluation with no change.
            return p.Evaluate();
        }
    }
}
