using System.Collections.Generic;

namespace MOT.Communication.Datatypes
{
	/// <summary>
	/// Generic Property Container for any kind of name-value objects
	/// </summary>
	public class PropertyContainer : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean
	{
		/// <summary>
		/// Add the given property and its value to the container.
		/// </summary>
		public void AddField(string name, object value)
		{
			// FieldMap starts out null and can also be set back to null, so it is created on first
			// use here.
			if (FieldMap == null)
			{
				//This initialisation is preventing to throw a System.NullReference exception object.
				FieldMap = new Dictionary<string, object>();
			}

			// An existing name is overwritten, so each name is held at most once and the last
			// value wins.
			if (FieldMap.ContainsKey(name))
			{
				FieldMap[name] = value;
			}
			else
			{
				FieldMap.Add(name, value);
			}
			// The notification carries the field name, not "FieldMap", so bindings on that name
			// refresh. It is raised even when the value is unchanged.
			OnPropertyChanged(name);
		}

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.PropertyContainer";
		}

		private Dictionary<string, object> _FieldMap;

		public Dictionary<string, object> FieldMap {
			get { 
				return this._FieldMap; 
			}
			set{ 
				base.SetProperty(ref  this._FieldMap, value, "FieldMap"); 
			}
		}
	}

}
