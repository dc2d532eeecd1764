/*
 * Keeps the translation dictionary inherited from BaseNls in step with a local cache and with
 * server updates. Construction runs initialize, which copies the dictionary stored under "NLS" in
 * TempEntityStorage into dict. If nothing is stored there, or loading fails, it resets the "NLS"
 * synchronization date instead. UpdateDictionary merges entries sent by the server into dict and
 * writes the whole dictionary back under the same "NLS" key, so the next construction starts from
 * the merged set. It then reapplies the locale from the current language and country preferences.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Nls;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes;
using MOT.Storage;
using MOT.Synchronization;

namespace MOT.NLS
{
    internal class MlNls : BaseNls
    {
        public MlNls()
        {
            initialize();
        }

        protected override void checkNLS()
        {
            if (dict.IsNullOrEmpty())
            {
                Logger.warn($"NLS Dictionary is empty!");
            }
        }

        private void initialize()
        {
            try
            {
                Logger.error("??? Initializing nls from cache: ");
                
                var tempStorage = new TempEntityStorage();
                // A stored object that is not a Dictionary<string, string> throws
                // InvalidCastException here, so the catch below resets the sync date.
                var cacheNls = (Dictionary<string, string>)tempStorage.Get("NLS");
                if (cacheNls != null)
                {
                    Logger.error($"??? Initializing nls Found {cacheNls.Count} entryes.");
                    foreach (var pair in cacheNls)
                    {
                        // Add throws on a key dict already holds, which also ends in the catch
                        // branch.
                        dict.Add(pair.Key, pair.Value);
                    }
                }
                else
                {
                    Logger.warn($"??? NLS Dictionary in DB is empty! {MLApplication.MLInstance?.MOTModel?.SynchronizationManager?.GetSynchronizationDate("NLS")}");
                	SynchronizationManager.ResetSynchronizationDate("NLS");
                    Logger.warn($"??? NLS Synch date reset to: {MLApplication.MLInstance?.MOTModel?.SynchronizationManager?.GetSynchronizationDate("NLS")}");
                }
            }
            catch (Exception e)
            {
                Logger.error("??? Problem initializing nls from cache: " + e.Message);
                SynchronizationManager.ResetSynchronizationDate("NLS");
            }
        }

        public override void UpdateDictionary(List<object> values)
        {
            Logger.info($"??? UpdateDictionary: Server sent {values?.Count} entries. Available entries are {dict.Count}");
            int updateCount = 0;
            int updateWithChangedValue = 0;
            // The foreach casts every element to MNlsEntry, so another element type throws
            // InvalidCastException.
            foreach (MNlsEntry entry in values)
            {
                // An existing key is replaced by removing it and adding it again. Example: dict
                // holds "A"→"x" and the entry is "A"→"y", so updateCount becomes 1,
                // updateWithChangedValue becomes 1, and dict then holds "A"→"y".
                if (dict.ContainsKey(entry.Key))
                {
                    ++updateCount;
                    try
                    {
                        updateWithChangedValue += (dict[entry.Key] != entry.Value ? 1 : 0);
                    }
                    catch
                    {
                    }
                    dict.Remove(entry.Key);
                }
                dict.Add(entry.Key, entry.Value);
            }

            var tempStorage = new TempEntityStorage();
            tempStorage.Store($"NLS", dict);

            Logger.info($"??? UpdateDictionary: Update {updateCount} entries, really changed {updateWithChangedValue}. Available entries are {dict.Count}");
            // Applying the locale again lets the merged entries take effect.
            SetLocale(MLApplication.MLInstance.Preferences.Language, MLApplication.MLInstance.Preferences.Country);
        }
    }
}
