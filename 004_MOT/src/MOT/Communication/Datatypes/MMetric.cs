/*
 * Records one metric: an id, a start time and an optional end time, two numeric values and a text.
 * The six stored values go through SetProperty, while ValidIfNotEnded and Key are plain
 * auto-properties that skip it.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;

namespace MOT.Communication.Datatypes
{
    public class MMetric : BindableBase, IBean
    {
        //MMetric attributes
        private DateTime? _EndDt;
        private int _MetricId;
        private DateTime? _StartDt;
        private string _Text;
        private double _Val;
        private double _Val2;

        public bool ValidIfNotEnded
        {
            get;
            set;
        }

        /// <summary>
        /// Only Key carries the Transient attribute with CommTransient set, which sets it apart
        /// from every other property here.
        /// </summary>
        [Transient(CommTransient = true)]
        public string Key
        {
            get;
            set;
        }

        /// <summary>
        /// Declaring the three-argument constructor removes the implicit parameterless one. This
        /// empty body keeps new MMetric() available, with all values at their defaults.
        /// </summary>
        public MMetric()
        {

        }
        /// <summary>
        /// Example: new MMetric(7, start, true) sets MetricId to 7, StartDt to start and
        /// ValidIfNotEnded to true. EndDt stays null, Val and Val2 stay 0, and Text stays null.
        /// </summary>
        public MMetric(int metricId, DateTime start, bool validIfNotEnded)
        {
            MetricId = metricId;
            StartDt = start;
            ValidIfNotEnded = validIfNotEnded;
        }

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MMetric";
        }

        public DateTime? EndDt
        {
            get { return _EndDt; }
            set { SetProperty(ref _EndDt, value); }
        }
        public int MetricId
        {
            get { return _MetricId; }
            set { SetProperty(ref _MetricId, value); }
        }
        public DateTime? StartDt
        {
            get { return _StartDt; }
            set { SetProperty(ref _StartDt, value); }
        }
        public string Text
        {
            get { return _Text; }
            set { SetProperty(ref _Text, value); }
        }
        public double Val
        {
            get { return _Val; }
            set { SetProperty(ref _Val, value); }
        }
        public double Val2
        {
            get { return _Val2; }
            set { SetProperty(ref _Val2, value); }
        }
    }
}
