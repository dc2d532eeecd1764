/*
 * Carries a named parameter as three strings, Description, Name and Value, each stored through
 * SetProperty with its property name as a literal string, and reports a fixed class name through
 * IBean.
 */
using System.ComponentModel;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Resource
{
	public class MResourceParameter : BindableBase, IBean
	{
		#region IBean Member

		/// <summary>
		/// Returns a fixed dotted class name; it does not follow renames or moves of this C# class.
		/// </summary>
		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.resource.MResourceParameter";
		}
		#endregion IBean Member

		#region Public properties

		private string _Description;
		public string Description
		{
			get
			{
				return _Description;
			}
			set
			{
				SetProperty(ref _Description, value, "Description");
			}
		}
		
		private string _Name;
		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				SetProperty(ref _Name, value, "Name");
			}
		}
		
		private string _Value;
		public string Value
		{
			get
			{
				return _Value;
			}
			set
			{
				SetProperty(ref _Value, value, "Value");
			}
		}
		#endregion Public Properties
	}
}
