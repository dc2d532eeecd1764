/*
 * Bindable context attached to a form: a base context, two string-keyed entity maps and a template
 * flag. Each is stored through SetProperty with its property name given as a literal string, so
 * renaming a property means updating that string too.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Ctx;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Form.Ctx
{
	public class MFormContext : BindableBase, IBean
	{
		private MFormBaseContext _BaseContext;
		/// <summary>
		/// Maps a string key to a string value, kept apart from EntityMap, whose values are
		/// numeric.
		/// </summary>
		private Dictionary<string, string> _EntityHidMap;
		/// <summary>
		/// Values are nullable, so a key can be present without an id.
		/// </summary>
		private Dictionary<string, long?> _EntityMap;
		private bool _Template;
		public MFormBaseContext BaseContext
		{
			get
			{
				return _BaseContext;
			}
			set
			{
				SetProperty(ref _BaseContext, value, "BaseContext");
			}
		}

		public Dictionary<string, string> EntityHidMap
		{
			get
			{
				return _EntityHidMap;
			}
			set
			{
				SetProperty(ref _EntityHidMap, value, "EntityHidMap");
			}
		}

		public Dictionary<string, long?> EntityMap
		{
			get
			{
				return _EntityMap;
			}
			set
			{
				SetProperty(ref _EntityMap, value, "EntityMap");
			}
		}

		public bool Template
		{
			get
			{
				return _Template;
			}
			set
			{
				SetProperty(ref _Template, value, "Template");
			}
		}

		/// <summary>
		/// Returns a fixed Java class name string for this type.
		/// </summary>
		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.ctx.MFormContext";
		}
	}
}
