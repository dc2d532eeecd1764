/*
 * Extends BinaryDeserialization so that instances can be taken from pools the caller fills instead
 * of being newly created, and so that a callback hears about selected objects as they are
 * produced. Pools are keyed by the same name the base class later passes to CreateInstance, and
 * the types to report are kept in typeMap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using EvviRel.AppBase.Xml;
using System.Linq;

namespace EvviRel.AppBase.Serialization
{
	public class LowMemoryBinaryDeserialization : BinaryDeserialization
	{
		private Action<object> objectCreationCallback;
		public Action<object> ObjectCreationCallback
		{
			get { return objectCreationCallback;}
			set { objectCreationCallback = value;}
		}

		/// <summary>
		/// Only results whose exact runtime type was registered trigger the callback; subclasses of
		/// a registered type do not.
		/// </summary>
		protected override object DeserializeObject(bool readItemType)
		{
			// A null result is returned without notification.
			object result = base.DeserializeObject(readItemType);
			Type notifyType = null;
			if(result != null && typeMap.TryGetValue(result.GetType(), out notifyType))
			{
				if(ObjectCreationCallback != null)
				{
					ObjectCreationCallback(result);
				}
			}
			return result;
		}
		
		public void AddNotificationCallbackType(Type t)
		{
			// Dictionary.Add throws if the same type is registered twice.
			typeMap.Add(t, t);
		}
		
		/// <summary>
		/// The pool key must equal the name given to CreateInstance: the Java entity name for
		/// beans, else the CLR full name. Items are reused in the order they were added.
		/// </summary>
		public void AddPoolItem(object value)
		{
			List<object> itemPool = null;
			string name = null;
			if(value is IBean)
			{
				name = ((IBean) value).getJavaEntityClassName();
			}
			else
			{
				name = value.GetType().FullName;
			}
			if(!poolMap.TryGetValue(name, out itemPool))
			{
				itemPool = new List<object>();
				poolMap.Add(name, itemPool);
			}
			itemPool.Add(value);
		}
		
		/// <summary>
		/// Every created collection is reported, whether or not its type was registered.
		/// </summary>
		protected override IList CreateCollection(int len, int itemsType, PropertyInfo pInfo, string itemTypeName)
		{
			IList result = base.CreateCollection(len, itemsType, pInfo, itemTypeName);
			if(ObjectCreationCallback != null)
			{
				ObjectCreationCallback.Invoke(result);
			}
			return result;
		}
		
		protected override object CreateInstance(string name)
		{
			List<object> itemPool = null;
			if(poolMap.TryGetValue(name, out itemPool))
			{
				if(itemPool != null && itemPool.Count > 0)
				{
					object item = itemPool.First();
					// Removing the item hands each pooled object out at most once; once a pool is
					// empty, creation falls back to the base class.
					itemPool.RemoveAt(0);
					return item;
				}
			}
			return base.CreateInstance(name);
		}

		private Dictionary<string, List<object>> poolMap = new Dictionary<string, List<object>>();
		private Dictionary<Type, Type> typeMap = new Dictionary<Type, Type>();
	}
}
