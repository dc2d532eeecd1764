/*
 * Top level of the recall order result tree: an order id and its MRecallOrderLineResult lines,
 * each of which holds its own element results. Both setters go through BindableBase.SetProperty.
 */
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Warehousing.Recallorder
{
	public class MRecallOrderResult : BindableBase, IBean
	{
		public virtual string getJavaEntityClassName(){
	        return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.recallorder.MRecallOrderResult";
        }

		private int _Id;
		private List<MRecallOrderLineResult> _Lines;
		
		public int Id
		{
			get { return _Id; }
			set { SetProperty(ref _Id, value); }
		}

		public List<MRecallOrderLineResult> Lines
		{
			get { return _Lines; }
			set { SetProperty(ref _Lines, value); }
		}
	}
}
