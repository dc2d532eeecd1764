/*
 * Adds a nested SyncMode enum to the partial TaskSync class. Its two values, partialMode and
 * fullMode, default to 0 and 1, and this file contains no logic that reads them.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.WeakEvents;
using EvviRel.AppBase.X;
using ch.evvirel.mlogistics.core;
using MOT.Communication;
using MOT.Communication.Datatypes.Calendar;
using MOT.Extensions;
using MOT.Query;
using MOT.Storage;
using MOT.ViewModel.ResourceCalendar;
using System.Collections.Concurrent;

namespace MOT.Synchronization
{
    public partial class TaskSync
    {
        public enum SyncMode
        {
            partialMode,
            fullMode
        }
    }
}
