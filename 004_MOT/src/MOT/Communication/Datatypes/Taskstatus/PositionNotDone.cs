/*
 * Describes one position that was not completed, identified by an int Id and explained by a
 * ReasonCode and a ReasonText. ChangeTaskStatusRequest carries a list of these in
 * PositionsNotDone.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Taskstatus
{
    public class PositionNotDone : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.taskstatus.PositionNotDone";
        }

        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                SetProperty(ref _Id, value, "Id");
            }
        }
        /// <summary>
        /// ReasonCode and ReasonText are independent strings, and either may be null. Nothing here
        /// derives the text from the code.
        /// </summary>
        public string ReasonCode
        {
            get
            {
                return _ReasonCode;
            }
            set
            {
                SetProperty(ref _ReasonCode, value, "ReasonCode");
            }
        }
        public string ReasonText
        {
            get
            {
                return _ReasonText;
            }
            set
            {
                SetProperty(ref _ReasonText, value, "ReasonText");
            }
        }

        #region
        private int _Id;
        private string _ReasonCode;
        private string _ReasonText;

        #endregion
    }
}
