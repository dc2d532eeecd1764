/*
 * Caches scheduling-part parameters in a locked dictionary filled from the SCHED_PART_PARAMETERS
 * entry of SmallStuffStorage. Set only writes that entry, so Initialize must run again before
 * lookups see the new values. Lookups build their key by joining type, parameter name and part id.
 */
using EvviRel.AppBase;
using MOT.Communication.Datatypes;
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.Synchronization;

namespace MOT.Storage
{
    public class SchedPartParametersStorage
    {
        #region Singleton

		private static SchedPartParametersStorage _Instance;

	    public static SchedPartParametersStorage Instance
	    {
		    get
		    {
			    if (_Instance == null)
			    {
				    _Instance = new SchedPartParametersStorage();
			    }
			    return _Instance;
		    }
	    }
		
		#endregion

        /// <summary>
        /// Stored keys are used unchanged; Get looks them up as type + key + partId, for example
        /// "SCHEDULING" + "X" + 5 gives "SCHEDULINGX5".
        /// </summary>
        private Dictionary<string, string> map = new Dictionary<string, string>();

        private SchedPartParametersStorage()
        {
            Initialize();
        }

        public void Initialize()
        {
            var storeParams =
                SmallStuffStorage.Instance.Get<List<MSchedPartParameter>>("SCHED_PART_PARAMETERS");

            // The lock covers both the clear and the refill, so Get never sees a half-filled map;
            // a missing or empty list leaves the map empty.
            lock (map)
            {
                map.Clear();

                if (storeParams == null || !storeParams.Any())
                {
                    return;
                }

                foreach (var param in storeParams)
                {
                    try
                    {
                        // Dictionary.Add throws on a duplicate key, so the first value is kept and
                        // each later duplicate is only logged.
                        map.Add(param.Key, param.Value);
                    }
                    catch (Exception)
                    {
                        EvviRel.AppBase.Log.Logger.error(
            $" ----------------- SCHED PART PARAMETER STORAGE ---------------------\n              Key: {param?.Key} - Value: {param?.Value} - Double entry: SKIPPED!");
                    }
                }
            }
        }

        public string Get(string key, int partId)
        {
            return Get("SCHEDULING", key, partId);
        }

        public string Get(string type, string key, int partId)
        {
            string result;
            lock (map)
            {
                // A missing key leaves result null, which callers receive as is.
                map.TryGetValue(type + key + partId, out result);
            }

            return result;
        }

        public void Set(List<MSchedPartParameter> values)
        {
            SmallStuffStorage.Instance.Store("SCHED_PART_PARAMETERS", 0, values);
        }

        public bool IsSchedPartParameterTrue(string schedPartParamName, int partId)
        {
            var val = Get(schedPartParamName, partId);
            // Returns true for "1" or for "true" in any casing; null, "0" and any other text give
            // false.
            return val != null &&
                   (val == "1" || val.ToLowerInvariant() == true.ToString().ToLowerInvariant());
        }
    }
}
