/*
 * Extends MSyncResult with one extra member, CustomLovList, a list of MLOVGroup objects that is
 * null until set. The override below gives this subclass its own Java-style class name.
 */
using MOT.Communication.Datatypes.Lov;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Sync
{
    public class MSyncFormResult : MSyncResult
    {
        public override string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.MSyncFormResult";
        }

        public List<MLOVGroup> CustomLovList
        {
            get
            {
                return _CustomLovList;
            }
            set
            {
                SetProperty(ref _CustomLovList, value, "CustomLovList");
            }
        }

        #region
        private List<MLOVGroup> _CustomLovList;

        #endregion
    }
}
