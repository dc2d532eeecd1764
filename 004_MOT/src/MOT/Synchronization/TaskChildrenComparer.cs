/*
 * Sorts tasks by DeadlineDt with the earliest first, and places tasks without a deadline after all
 * dated ones. Two undated tasks compare equal, so a stable sort keeps their order.
 */
using System;
using System.Collections.Generic;
using MOT.Communication.Datatypes.Task;

namespace MOT.Synchronization
{
    public class TaskChildrenComparer : Comparer<MTask>
    {
        public override int Compare(MTask tx, MTask ty)
        {
            if (tx.DeadlineDt == null && ty.DeadlineDt == null)
            {
                return 0;
            }

            if (tx.DeadlineDt == null)
            {
                return 1;
            }

            if (ty.DeadlineDt == null)
            {
                return -1;
            }

            return tx.DeadlineDt.Value.CompareTo(ty.DeadlineDt.Value);
        }
    }
}
