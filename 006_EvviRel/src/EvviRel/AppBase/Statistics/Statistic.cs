/*
 * Sums the elapsed seconds of one keyed activity. StartDt marks when the open span began, and Val
 * holds the seconds from finished spans. Update(true) opens a span if none is open, and
 * Update(false) adds the open span to Val and clears StartDt. Close adds the open span without
 * clearing it. Clone copies every field, so a snapshot does not change along with the live object.
 */
using System;

namespace EvviRel.AppBase.Statistics
{
    public class Statistic
    {
        private string key;
        private DateTime? endDt;
        private DateTime? startDt;
        private string text;
        private double val;
        private double val2;

        public Statistic(string key)
        {
            this.Key = key;
        }

        public Statistic Clone()
        {
            return new Statistic(this.Key) { EndDt = this.EndDt, StartDt = this.StartDt, Text = this.Text, Val = this.Val, Val2 = this.Val2 };
        }

        public string Key
        {
            get
            {
                return this.key;
            }
            set
            {
                this.key = value;
            }
        }
        public DateTime? EndDt
        {
            get
            {
                return this.endDt;
            }
            set
            {
                this.endDt = value;
            }
        }
        public DateTime? StartDt
        {
            get
            {
                return this.startDt;
            }
            set
            {
                this.startDt = value;
            }
        }
        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
            }
        }
        public double Val
        {
            get
            {
                return this.val;
            }
            set
            {
                this.val = value;
            }
        }
        public double Val2
        {
            get
            {
                return this.val2;
            }
            set
            {
                this.val2 = value;
            }
        }


        /// <summary>
        /// Resets the total to zero and either starts a span now or leaves none open.
        /// </summary>
        public void Initialize(bool set)
        {
            this.StartDt = set ? DateTime.Now : null;
            this.Val = 0.0;
        }
        /// <summary>
        /// Example: Update(true) at time t starts a span, and a second Update(true) keeps the first
        /// start. Update(false) 30 seconds after t adds 30 to Val. Update(false) with no open span
        /// only leaves StartDt null.
        /// </summary>
        public void Update(bool active)
        {
            if (active)
            {
                if (this.StartDt.HasValue)
                {
                    return;
                }
            }
            if (active)
            {
                this.StartDt = DateTime.Now;
                return;
            }
            if (this.StartDt.HasValue)
            {
                this.Val += (DateTime.Now - this.StartDt.Value).TotalSeconds;
            }
            this.StartDt = null;
        }
        /// <summary>
        /// StartDt stays set, so the span is still open after Close.
        /// </summary>
        public void Close()
        {
            if (this.StartDt.HasValue)
            {
                this.Val += (DateTime.Now - this.StartDt.Value).TotalSeconds;
            }
        }
    }
}
