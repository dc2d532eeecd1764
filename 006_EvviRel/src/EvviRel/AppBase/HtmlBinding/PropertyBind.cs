/*
 * Ties one property of a model object to the binding layer: it reads and writes the property
 * through an IPropertyInfo and re-raises its change notifications from this binding. Register
 * subscribes to the model's PropertyChanged and, when the property's type is a notifying
 * collection, to the current collection value's CollectionChanged. Unregister undoes both.
 * SetModel calls Unregister before swapping the model and Register after. Property changes for
 * other names are dropped, while matching ones and all collection changes are raised with this
 * binding as sender.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WeakEvents;
using System.Collections.Generic;
using System.Text;
using EvviRel.AppBase.HtmlBinding.Converters;


namespace EvviRel.AppBase.HtmlBinding
{
	public class PropertyBind : Bind
	{
		protected IPropertyInfo pi;
		public IPropertyInfo PropertyInfo { get { return pi; } }
		public override string BindName { get { return PropertyInfo.Name; } }
		JS2CSConverter jsConverter;
		/// <summary>
		/// When set, this replaces StringUtils.Convert in SetValue for turning the incoming string
		/// into the property's value.
		/// </summary>
		public JS2CSConverter JS2CSConverter { get { return jsConverter; } set { jsConverter = value; } }
		/// <summary>
		/// These are the arguments handed to pi.GetValue through GetPropertyParameters on every
		/// read.
		/// </summary>
		object[] parameters;
		public virtual event EventHandler<PropertyChangedEventArgs> PropertyChanged
		{
			add { AddPropertyChangedHandler( value ); }
			remove { RemovePropertyChangedHandler( value ); }
		}

		public override void AddPropertyChangedHandler( EventHandler<PropertyChangedEventArgs> value )
		{
			pc.Add( value );
		}

		public override void RemovePropertyChangedHandler( EventHandler<PropertyChangedEventArgs> value )
		{
			pc.Remove( value );
		}
		public virtual event EventHandler<NotifyCollectionChangedEventArgs> CollectionChanged
		{
			add { AddCollectionChangedHandler( value ); }
			remove { RemoveCollectionChangedHandler( value ); }
		}
		public override void AddCollectionChangedHandler( EventHandler<NotifyCollectionChangedEventArgs> value )
		{
			cc.Add( value );
		}

		public override void RemoveCollectionChangedHandler( EventHandler<NotifyCollectionChangedEventArgs> value )
		{
			cc.Remove( value );
		}
		SmartWeakEvent<PropertyChangedEventArgs> pc = new SmartWeakEvent<PropertyChangedEventArgs>();
		SmartWeakEvent<NotifyCollectionChangedEventArgs> cc = new SmartWeakEvent<NotifyCollectionChangedEventArgs>();
		public PropertyBind( object root, IPropertyInfo pi, object[] pars )
		{
			this.pi = pi;
			this.model = root;
			Register();
			this.parameters = pars;
		}
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
			Unregister();
		}
		/// <summary>
		/// This pairs with Unregister: setting registerFlag false marks the handlers as attached,
		/// so the next Unregister detaches them once and repeated calls do nothing.
		/// </summary>
		protected void Register()
		{
			if ( model is INotifyPropertyChanged npc )
				npc.PropertyChanged += OnPropertyChanged;
			if ( typeof( INotifyCollectionChanged ).IsAssignableFrom( pi.PropertyType ) )
			{
				if ( GetPropertyValue() is INotifyCollectionChanged npc2 )
					npc2.CollectionChanged += OnCollectionChanged;
			}
			registerFlag = false;
		}
		protected void Unregister()
		{
			if ( registerFlag )
				return;
			if ( model is INotifyPropertyChanged npc )
				npc.PropertyChanged -= OnPropertyChanged;
			// This detaches from whatever collection the property returns now, so it relies on
			// that value being the one subscribed in Register.
			if ( typeof( INotifyCollectionChanged ).IsAssignableFrom( pi.PropertyType ) )
			{
				if ( GetPropertyValue() is INotifyCollectionChanged npc2 )
					npc2.CollectionChanged -= OnCollectionChanged;
			}
			registerFlag = true;
		}
		public override void SetValue( string newvalue )
		{
			// Without a converter, the string and pi.PropertyType go to StringUtils.Convert; null
			// is passed as the third argument, unlike reads, which pass parameters.
			pi.SetValue( model, ( JS2CSConverter != null ) ? JS2CSConverter.Convert( newvalue ) : StringUtils.Convert( newvalue, pi.PropertyType
				), null );

		}

		protected virtual void LogPropertyChanged()
		{
		}
		protected virtual void OnPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			// The model raises PropertyChanged for all its properties, so a change to "Title" is
			// ignored by a binding on "Name".
			if ( e.PropertyName != pi.Name )
				return;
			LogPropertyChanged();
			NotifyPropertyChanged( sender, e );
		}
		protected void OnCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
		{
			NotifyCollectionChanged( this, e );
		}
		protected void NotifyPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			// The original sender is discarded, so subscribers always see this binding as the
			// sender.
			pc.Raise( this, e, false );
		}
		protected void NotifyCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
		{
			cc.Raise( this, e, false );
		}
		protected void SetModel( object newModel )
		{
			if ( model == newModel )
				return;
			Unregister();
			model = newModel;
			Register();
		}
		protected object model;
		public override object Model { get { return model; } set { SetModel( value ); } }
		public virtual object GetPropertyValue()
		{
			// This returns null instead of throwing when there is no model or the model is not an
			// instance of the property's declaring type.
			if ( model == null )
				return null;
			if (!pi.DeclaringType.IsAssignableFrom( model.GetType() ))
				return null;
			return pi.GetValue( model, GetPropertyParameters() );
		}
		protected virtual object[] GetPropertyParameters()
		{
			return parameters;
		}
		public override object Value
		{
			get
			{
				return GetPropertyValue();
			}
		}
		/// <summary>
		/// This is true after Unregister and false after Register; it starts false because the
		/// constructor registers.
		/// </summary>
		bool registerFlag = false;
	}
}
