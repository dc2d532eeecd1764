/*
 * Records one work entry on a task: the user, an activity text, optional start and end times,
 * three integer durations (work, travel and overhead) and the materials used. Each property is a
 * plain bindable value set through SetProperty. No logic links the times to the durations or
 * checks their ranges.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Task
{
    public class MTaskHistory : BindableBase, IBean
    {
        /// <summary>
        /// Null until a list is assigned, because no constructor creates it, so callers must check
        /// it before iterating.
        /// </summary>
        private List<MTaskUsedMaterial> _UsedMaterials;
        private string _ActivityText;
        private DateTime? _EndWorkTime;
        /// <summary>
        /// The integer durations are stored apart from StartWorkTime and EndWorkTime. Nothing here
        /// computes WorkTime from the two times, so the values can disagree.
        /// </summary>
        private int _OverheadTime;
        private DateTime? _StartWorkTime;
        private int _TravelTime;
        private string _Username;
        private int _WorkTime;
        
        
        public virtual string getJavaEntityClassName()
        {
            return
                "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskHistory";
        }
        public string ActivityText { get { return _ActivityText; } set { SetProperty(ref _ActivityText, value); } }
        public DateTime? EndWorkTime { get { return _EndWorkTime; } set { SetProperty(ref _EndWorkTime, value); } }
        public int OverheadTime { get { return _OverheadTime; } set { SetProperty(ref _OverheadTime, value); } }
        public DateTime? StartWorkTime { get { return _StartWorkTime; } set { SetProperty(ref _StartWorkTime, value); } }
        public int TravelTime { get { return _TravelTime; } set { SetProperty(ref _TravelTime, value); } }
        public List<MTaskUsedMaterial> UsedMaterials { get { return _UsedMaterials; } set { SetProperty(ref _UsedMaterials, value); } }
        public string Username { get { return _Username; } set { SetProperty(ref _Username, value); } }
        public int WorkTime { get { return _WorkTime; } set { SetProperty(ref _WorkTime, value); } }
    }
}
