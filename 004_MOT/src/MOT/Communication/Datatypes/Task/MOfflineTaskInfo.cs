/*
 * Records per-task timing, status and report data, keyed by TaskId, as bindable properties with no
 * logic of their own. Timestamps are nullable DateTime values, so an unset moment stays null,
 * while the durations and Execution are Int32 and read 0 when unset. Setters do no validation, so
 * this class does not enforce any order between timestamps such as EnterField and LeaveField.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Report;
using System;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Task
{
    public class MOfflineTaskInfo : BindableBase, IBean
    {
        /// <summary>
        /// Each nullable timestamp tells "not recorded" (null) apart from a real time, so readers
        /// need a HasValue or null check before using the value.
        /// </summary>
        private DateTime? _EnterField;
        private Int32 _Execution;
        /// <summary>
        /// Nothing here compares these with earlier values or updates them, so any first-or-last
        /// meaning in the names of FirstPreparationStarted, FirstTripStarted, FirstWorkStarted and
        /// LastEndWork depends entirely on the code that assigns them.
        /// </summary>
        private DateTime? _FirstPreparationStarted;
        private DateTime? _FirstTripStarted;
        private DateTime? _FirstWorkStarted;
        /// <summary>
        /// The duration fields carry no unit in this class, and a value of 0 cannot be told apart
        /// from a value that was never set.
        /// </summary>
        private Int32 _HomeTravelTime;
        private Boolean _InWorkbasket;
        private DateTime? _LastEndWork;
        private DateTime? _LeaveField;
        private Int32 _PostWorkTime;
        private Int32 _PreparationTime;
        /// <summary>
        /// Reports starts as null rather than an empty list, so callers that iterate it must handle
        /// null.
        /// </summary>
        private List<MTaskReport> _Reports;
        private Int32 _TaskId;
        private Int32 _TravelTime;
        private Int32 _WorkTime;

        public virtual String getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MOfflineTaskInfo";
        }

        public DateTime? EnterField
        {
            get { return _EnterField; }
            set { SetProperty(ref _EnterField, value, "EnterField"); }

        }

        public Int32 Execution
        {
            get { return _Execution; }
            set { SetProperty(ref _Execution, value, "Execution"); }

        }

        public DateTime? FirstPreparationStarted
        {
            get { return _FirstPreparationStarted; }
            set { SetProperty(ref _FirstPreparationStarted, value, "FirstPreparationStarted"); }

        }

        public DateTime? FirstTripStarted
        {
            get { return _FirstTripStarted; }
            set { SetProperty(ref _FirstTripStarted, value, "FirstTripStarted"); }

        }

        public DateTime? FirstWorkStarted
        {
            get { return _FirstWorkStarted; }
            set { SetProperty(ref _FirstWorkStarted, value, "FirstWorkStarted"); }

        }

        public Int32 HomeTravelTime
        {
            get { return _HomeTravelTime; }
            set { SetProperty(ref _HomeTravelTime, value, "HomeTravelTime"); }
        }

        public Boolean InWorkbasket
        {
            get { return _InWorkbasket; }
            set { SetProperty(ref _InWorkbasket, value, "InWorkbasket"); }

        }

        public DateTime? LastEndWork
        {
            get { return _LastEndWork; }
            set { SetProperty(ref _LastEndWork, value, "LastEndWork"); }

        }

        public DateTime? LeaveField
        {
            get { return _LeaveField; }
            set { SetProperty(ref _LeaveField, value, "LeaveField"); }

        }

        public Int32 PostWorkTime
        {
            get { return _PostWorkTime; }
            set { SetProperty(ref _PostWorkTime, value, "PostWorkTime"); }

        }

        public Int32 PreparationTime
        {
            get { return _PreparationTime; }
            set { SetProperty(ref _PreparationTime, value, "PreparationTime"); }

        }

        public List<MTaskReport> Reports
        {
            get { return _Reports; }
            set { SetProperty(ref _Reports, value, "Reports"); }
        }

        public Int32 TaskId
        {
            get { return _TaskId; }
            set { SetProperty(ref _TaskId, value, "TaskId"); }

        }

        public Int32 TravelTime
        {
            get { return _TravelTime; }
            set { SetProperty(ref _TravelTime, value, "TravelTime"); }

        }

        public Int32 WorkTime
        {
            get { return _WorkTime; }
            set { SetProperty(ref _WorkTime, value, "WorkTime"); }
        }
    }

}
