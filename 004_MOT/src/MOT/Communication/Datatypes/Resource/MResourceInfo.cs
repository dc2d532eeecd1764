/*
 * Bindable bean with a single nullable integer, TechResId, plus the fixed Java-style class name.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;

namespace MOT.Communication.Datatypes.Resource {

	public class MResourceInfo : BindableBase, IBean {
		/// <summary>
		/// Nullable, so an unset id stays null instead of 0.
		/// </summary>
		Nullable<Int32> _TechResId;

		public virtual System.String getJavaEntityClassName () { return "ch.evvirel.mlogistics.monomot.comm.datatypes.resource.MResourceInfo"; } 

		public Nullable<Int32> TechResId {
			get { return this._TechResId; }
			set { SetProperty(ref this._TechResId, value); }
		}

	}
}
