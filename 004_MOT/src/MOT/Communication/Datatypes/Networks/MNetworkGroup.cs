/*
 * Describes a network group as a type string, a parameter map and a list of node ids whose entries
 * may be null, each stored through SetProperty.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Networks
{
	public class MNetworkGroup: BindableBase, IBean, INetworkGroup
	{		
		/// <summary>
		/// No constructor sets these fields, so Nodes and Parameters stay null until they are
		/// assigned.
		/// </summary>
		private List<int?> _Nodes;
		private Dictionary<string, string> _Parameters;
		private string _Type;
		
		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.networks.MNetworkGroup";
		}



		public List<int?> Nodes
		{
		   get { return _Nodes; }
		   set { SetProperty(ref _Nodes, value); }
		}


		public Dictionary<string, string> Parameters
		{
		   get { return _Parameters; }
		   set { SetProperty(ref _Parameters, value); }
		}


		public string Type
		{
		   get { return _Type; }
		   set { SetProperty(ref _Type, value); }
		}
	}
}
