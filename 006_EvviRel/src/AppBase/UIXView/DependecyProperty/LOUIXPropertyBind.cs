/*
 * Describes how one dependency property binds to a source, given either as a property path or as a
 * LINQ expression, with a bind mode and an optional transform. Static factories build each form,
 * because the constructors are protected. GetPropertyValue picks the source text in a fixed order:
 * expression, then transformed path, then raw path. The generic subclass adds typed expression
 * bindings.
 */
using System;
using EvviRel.AppBase.UIXView.KOBinding;
using AppBase.UIXView.KOBinding.JS;
using System.Linq.Expressions;
using AppBase.UIXView.DependecyProperty.Transform;

namespace AppBase.UIXView.DependecyProperty
{
    
	
	public class LOUIXPropertyBind
	{
        public string PropertyPath { get; set; }
        /// <summary>
        /// FromExpression assigns its mode argument directly, so calling it without a mode leaves
        /// this null instead of None.
        /// </summary>
        public LOBindMode BindMode { get; set; } = LOBindMode.None;
        public LOUIXDependencyProperty DependencyProperty { get; set; }
        public Expression DependencyExpression { get; set; }
        public LOUIXPropertyBindTransform Transform { get; set; }

        public override int GetHashCode()
        {
            // If DependencyProperty is null, the lifted XOR gives null and the hash becomes 1.
            // Otherwise it is the reference hash XOR the property's hash.
            return (base.GetHashCode() ^ DependencyProperty?.GetHashCode()) ?? 1;
        }

        protected LOUIXPropertyBind() { }

		[Obsolete]
		public LOUIXPropertyBind(string proprtyPath)
		{
			this.PropertyPath = proprtyPath;
		}
		
		protected LOUIXPropertyBind(LOUIXDependencyProperty dependencyProperty, string proprtyPath, LOBindMode mode, LOUIXPropertyBindTransform transform)
		{
			this.PropertyPath = proprtyPath;
			this.BindMode = mode;
			this.DependencyProperty = dependencyProperty;
			this.Transform = transform;
		}

        /// <summary>
        /// Bindings built this way keep a null PropertyPath, so GetPropertyValue must reach the
        /// expression branch.
        /// </summary>
        protected LOUIXPropertyBind(LOUIXDependencyProperty dependencyProperty, Expression expr)
        {
            DependencyExpression = expr;
            DependencyProperty = dependencyProperty;
        }

        public static LOUIXPropertyBind From(LOUIXDependencyProperty dependencyProperty, string proprtyPath)
		{
			return new LOUIXPropertyBind(dependencyProperty, proprtyPath, LOBindMode.None, null);
		}
		
		/// <summary>
		/// A call with exactly three arguments binds to this overload, not the one with an optional
		/// transform.
		/// </summary>
		public static LOUIXPropertyBind From(LOUIXDependencyProperty dependencyProperty, string proprtyPath, LOBindMode mode)
		{
			return new LOUIXPropertyBind(dependencyProperty, proprtyPath, mode, null);
		}
		
		public static LOUIXPropertyBind From(LOUIXDependencyProperty dependencyProperty, string proprtyPath, LOBindMode mode, LOUIXPropertyBindTransform transform = null)
		{
			return new LOUIXPropertyBind(dependencyProperty, proprtyPath, mode, transform);
		}

        /// <summary>
        /// The expression takes precedence, so a path set alongside it is never returned. The
        /// transform applies only when there is no expression, and it receives the unwrapped path.
        /// </summary>
        public string GetPropertyValue()
        {
            if (DependencyExpression != null)
            {
                return DependencyExpression.ToLOString();
            }
            if (Transform != null)
            {
                return Transform.Execute(PValue.from(this.PropertyPath.KoUnwrap()));
            }
            return this.PropertyPath;
        }
    }

    public class LOUIXPropertyBind<PT> : LOUIXPropertyBind
    {
        protected LOUIXPropertyBind() : base() { }

        /// <summary>
        /// The expression's result type must match PT, the type of the dependency property it
        /// binds.
        /// </summary>
        public static LOUIXPropertyBind<PT> FromExpression<T>(LOUIXDependencyProperty<PT> dependencyProperty, string proprtyPath, Expression<Func<T, PT>> expr, LOBindMode mode = null)
        {
            return new LOUIXPropertyBind<PT>
            {
                DependencyProperty = dependencyProperty,
                PropertyPath = proprtyPath,
                DependencyExpression = expr,
                BindMode = mode
            };
        }
    }
}
