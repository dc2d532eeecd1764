/*
 * Keeps one Statistic per key and passes calls on to it. Keys are registered with Add; Initialize,
 * Set and Update then act on a single statistic. CloseStatistics closes all of them, and
 * CollectStatistics appends clones so callers get snapshots. Unknown keys are ignored, and only
 * Initialize logs an error for them.
 */
using EvviRel.AppBase.Log;
using System.Collections.Generic;

namespace EvviRel.AppBase.Statistics
{
    public class StatisticsPool
    {
        private Dictionary<string, Statistic> dictionary = new Dictionary<string, Statistic>();

        /// <summary>
        /// Dictionary.Add throws on a duplicate key and on a null key.
        /// </summary>
        public void Add(string key)
        {
            this.dictionary.Add(key, new Statistic(key));
        }
        public void Initialize(string key, bool set)
        {
            Statistic statistic = this.Get(key);
            if (statistic == null)
            {
                Logger.error("Statistic not found for key: " + key + ", cannot be initialized.");
                return;
            }
            statistic.Initialize(set);
        }
        /// <summary>
        /// Returns null for an unknown key instead of throwing.
        /// </summary>
        public Statistic Get(string key)
        {
            Statistic statistic = null;
            if (!this.dictionary.TryGetValue(key, out statistic))
            {
                return null;
            }
            return statistic;
        }
        public void Set(string key, double val)
        {
            Statistic statistic = null;
            if (!this.dictionary.TryGetValue(key, out statistic))
            {
                return;
            }
            statistic.Val = val;
        }
        public void Update(string key, bool active)
        {
            Statistic statistic = null;
            if (!this.dictionary.TryGetValue(key, out statistic))
            {
                return;
            }
            statistic.Update(active);
        }
        public void CloseStatistics()
        {
            foreach (Statistic statistic in this.dictionary.Values)
            {
                statistic.Close();
            }
        }
        /// <summary>
        /// Appends to the caller's list without clearing it first.
        /// </summary>
        public void CollectStatistics(List<Statistic> stats)
        {
            foreach (Statistic current in this.dictionary.Values)
            {
                stats.Add(current.Clone());
            }
        }
    }
}
