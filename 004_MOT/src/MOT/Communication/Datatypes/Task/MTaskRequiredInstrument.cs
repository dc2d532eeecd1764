/*
 * Describes an instrument that a task requires: article number and description, an integer
 * quantity and the owning task's TaskId. All four are bindable values set through SetProperty.
 */
using System.Xml.Serialization;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Task
{
    public class MTaskRequiredInstrument : BindableBase, IBean
    {
       
        public virtual string getJavaEntityClassName()
        {
            return
                "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskRequiredInstrument";
        }
        private string _ArticleDesc;
        private string _ArticleNumber;
        /// <summary>
        /// Qty is a plain int with no range check here.
        /// </summary>
        private int _Qty;
        /// <summary>
        /// The task is referenced only by its int number, not by an object, and the int type
        /// differs from the long Id in MTaskId.
        /// </summary>
        private int _TaskId;
        public string ArticleDesc { get { return _ArticleDesc; } set { SetProperty(ref _ArticleDesc, value); } }
        public string ArticleNumber { get { return _ArticleNumber; } set { SetProperty(ref _ArticleNumber, value); } }
        public int Qty { get { return _Qty; } set { SetProperty(ref _Qty, value); } }
        public int TaskId { get { return _TaskId; } set { SetProperty(ref _TaskId, value); } }
    }
}
