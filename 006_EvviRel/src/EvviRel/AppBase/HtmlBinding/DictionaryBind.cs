/*
 * Binds one key of either a non-generic IDictionary or an IDictionary<string, object>, chosen by
 * which constructor ran. Reading returns null when neither dictionary is set or the lookup throws.
 * Writing stores the string under the key and logs any exception.
 */
using EvviRel.AppBase.Log;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace EvviRel.AppBase.HtmlBinding
{
	public class DictionaryBind : Bind
	{
		/// <summary>
		/// The four handler methods discard what they receive, so this bind never raises change
		/// notifications.
		/// </summary>
		public override void AddPropertyChangedHandler(EventHandler<PropertyChangedEventArgs> value)
		{

		}

		public override void RemovePropertyChangedHandler(EventHandler<PropertyChangedEventArgs> value)
		{

		}

		public override void AddCollectionChangedHandler(EventHandler<NotifyCollectionChangedEventArgs> value)
		{

		}

		public override void RemoveCollectionChangedHandler(EventHandler<NotifyCollectionChangedEventArgs> value)
		{

		}

		private IDictionary dic;
		private IDictionary<string, object> dic1;
		private string propertyName;

		public DictionaryBind(IDictionary d, string propertyName)
		{
			dic = d;
			this.propertyName = propertyName;
		}

		public DictionaryBind(IDictionary<string, object> d, string propertyName)
		{
			dic1 = d;
			this.propertyName = propertyName;
		}

		public override object Value
		{
			get
			{
				try
				{
					if (dic != null)
					{
						return dic[propertyName];
					}

					if (dic1 != null)
					{
						return dic1[propertyName];
					}

					return null;
				}
				catch (Exception)
				{
					// A throwing lookup, such as a missing key in a generic dictionary, reads as
					// null.
					return null;
				}
			}
		}

		public override string BindName => propertyName;

		public override void SetValue(string newvalue)
		{
			try
			{
				if (dic != null)
				{
					dic[propertyName] = newvalue;
				}

				if (dic1 != null)
				{
					dic1[propertyName] = newvalue;
				}
			}
			catch (Exception e)
			{
				Logger.error(e);
			}
		}
	}
}
