/*
 * Binds one property and hands the rest of a path to a child bind. While a child is set, event
 * subscriptions, value reads and writes all go to the child. When Model is set, or when the
 * watched property changes, the property's current value is pushed down as the child's Model.
 * Disposal disposes this bind and then the child.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;

namespace EvviRel.AppBase.HtmlBinding
{
	/// <summary>
	/// 有子绑定的绑定父类
	/// </summary>
	public class FatherPropertyBind : PropertyBind
	{
		private Bind childBind;

		public Bind ChildBind => childBind;

		/// <summary>
		/// Subscribers are attached to the child, so notifications come from the end of the path,
		/// not from this property.
		/// </summary>
		public override event EventHandler<PropertyChangedEventArgs> PropertyChanged
		{
			add
			{
				ChildBind.AddPropertyChangedHandler(value);
			}
			remove
			{
				ChildBind.RemovePropertyChangedHandler(value);
			}
		}

		public override event EventHandler<NotifyCollectionChangedEventArgs> CollectionChanged
		{
			add
			{
				ChildBind.AddCollectionChangedHandler(value);
			}
			remove
			{
				ChildBind.RemoveCollectionChangedHandler(value);
			}
		}

		public override void AddPropertyChangedHandler(EventHandler<PropertyChangedEventArgs> value)
		{
			ChildBind.AddPropertyChangedHandler(value);
		}

		public override void RemovePropertyChangedHandler(EventHandler<PropertyChangedEventArgs> value)
		{
			ChildBind.RemovePropertyChangedHandler(value);
		}

		public override void AddCollectionChangedHandler(EventHandler<NotifyCollectionChangedEventArgs> value)
		{
			ChildBind.AddCollectionChangedHandler(value);
		}

		public override void RemoveCollectionChangedHandler(EventHandler<NotifyCollectionChangedEventArgs> value)
		{
			ChildBind.RemoveCollectionChangedHandler(value);
		}

		public FatherPropertyBind(object root, IPropertyInfo pi, object[] pars) : base(root, pi, pars)
		{

		}

		public void SetChildBind(string subPath, Bind childBind)
		{
			// Only stores the child; it receives a Model on the next Model set or watched-property
			// change.
			this.childBind = childBind;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			childBind?.Dispose();
		}

		protected override void LogPropertyChanged()
		{
		}

		protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Ignores change events for other properties of the same model.
			if (e.PropertyName != pi.Name)
			{
				return;
			}

			LogPropertyChanged();

			/// 当更改时，自动向下方更新
			if (childBind != null)
			{
				// For path a.b, a change to a hands the new value of a to the child bound to b.
				ChildBind.Model = GetPropertyValue();
			}

			NotifyPropertyChanged(sender, e);
		}

		public override object Model
		{
			get
			{
				return base.Model;
			}
			set
			{
				// Base is set first so that GetPropertyValue reads from the new model.
				base.Model = value;

				if (childBind != null)
				{
					ChildBind.Model = GetPropertyValue();
				}
			}
		}

		public override object Value
		{
			get
			{
				if (childBind == null)
				{
					return base.Value;
				}

				return childBind.Value;
			}
		}

		public override void SetValue(string newvalue)
		{
			if (childBind != null)
			{
				// Writes go to the leaf of the path, whatever kind of bind it is.
				childBind.SetValue(newvalue);
				return;
			}

			base.SetValue(newvalue);
		}
	}
}
