using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Events;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.WeakEvents;
using EvviRel.AppBase.X;
using ch.evvirel.mlogistics.core;
using MOT.Client.ViewModel;
using MOT.Communication;
using MOT.Communication.Datatypes.Base;
using MOT.Communication.Datatypes.Calendar;
using MOT.Communication.Datatypes.Login;
using MOT.Communication.Datatypes.Meta;
using MOT.Communication.Datatypes.Result;
using MOT.Communication.Meta;
using MOT.Communication.Vo;
using MOT.Communication.UserSetting;
using MOT.Extensions;
using MOT.Query;
using MOT.Util;
using MOT.Sql.general;
using MOT.Sql.QrUserNotifications.sql;
using MOT.Sql.QrMLogisticsAlertAttachment.sql;
using MOT.Storage;
using MOT.ViewModel.ResourceCalendar;
using MOT.ViewModel.Tour;
using System.Collections.Concurrent;
using MOT.Communication.Meta.database;

namespace MOT.Synchronization
{
    public partial class TaskSync
    {
        /// <summary>
        /// Selects how much a task synchronization covers; the shown code only declares the two
        /// modes.
        /// </summary>
        public enum SyncMode
        {
            partialMode,
            fullMode
        }
    }
}
