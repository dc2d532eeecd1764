/*
 * Result for one recall order line: its line number and the list of MRecallOrderLineElementResult
 * items for that line, forming the middle level under MRecallOrderResult.
 */
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Warehousing.Recallorder
{
    public class MRecallOrderLineResult : BindableBase, IBean
    {

		public virtual string getJavaEntityClassName(){
	        return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.recallorder.MRecallOrderLineResult";
        }

		/// <summary>
		/// Null until assigned; the setter replaces the whole list reference.
		/// </summary>
		private List<MRecallOrderLineElementResult> _Elements;
		private int _LineNr;

		public List<MRecallOrderLineElementResult> Elements
		{
			get { return _Elements; }
			set { SetProperty(ref _Elements, value); }
		}

		public int LineNr
		{
			get { return _LineNr; }
			set { SetProperty(ref _LineNr, value); }
		}
	}
}
