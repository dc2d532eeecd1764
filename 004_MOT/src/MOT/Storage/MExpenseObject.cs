using EvviRel.AppBase;
using MOT.Communication.Datatypes;

namespace MOT.Storage
{
    /// <summary>
    /// Containes a MExpense as mObject.
    /// </summary>
    public class MExpenseObject
    {
        /// <summary>
        /// Copied from the stored row; true means the expense still waits for upload.
        /// </summary>
        public bool Modified { get; set; }

        public MExpense MExpense { get; set; }

        public MExpenseObject()
        {

        }

    }

}
