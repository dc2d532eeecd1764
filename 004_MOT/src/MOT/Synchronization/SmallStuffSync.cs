/*
 * Runs one combined server query for small reference data (grants, alerts, personal texts,
 * inventory task, last used barcode, calendars, parameters, language, user flag, default
 * warehouse, skills) and stores each result locally. Sync decides whether the five-minute
 * parameter interval has passed, then loads the checksums saved by the previous run into the
 * request. AddMultipleQueries picks the sub-requests and ParseAndStoreResult reads them back in
 * the same request object. Two checksum entries gate the work: entry 1 decides whether the
 * always-sent group is parsed, and entry 2 decides the parameter group. The response checksums are
 * saved at the end, so the next run can skip unchanged data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using MOT;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Query;
using MOT.Sql;
using MOT.Sql.sync;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.Utils;
using MOT.Query;
using Log = EvviRel.AppBase.Log;

namespace MOT.Synchronization
{
	public class SmallStuffSync
    {
        /// <summary>
        /// Key under which the SynchronizationManager keeps the time of the last parameter sync;
        /// Sync reads it and ParseAndStoreResult refreshes it.
        /// </summary>
        public const string QRY_SYNC_PARAMS = "QRY_SYNC_PARAMS";

        /// <summary>
        /// Shared by every instance; it must have the same value while the request is built and
        /// while it is parsed, or the skills list is either never requested or read without having
        /// been requested.
        /// </summary>
        public static bool SkillsSyncEnabled { get; set; }

        /// <summary>
        /// Last skills list received, replaced on each sync while skills sync is enabled and handed
        /// to SkillUtils.Initialize.
        /// </summary>
        public static QueryList<QrSkills> Skills { get; private set; }

        /// <summary>
        /// True when more than syncTimeSpan has passed since the stored date for syncKey, measured
        /// against the local clock. Example: stored 10:00, now 10:06, span 5 min gives true.
        /// </summary>
        public bool SyncTimeExpired(string syncKey, TimeSpan syncTimeSpan)
        {
            DateTime syncSynchronizationDate = MLApplication.MLInstance.MOTModel.SynchronizationManager.GetSynchronizationDate(syncKey);
            return DateTime.Now.Subtract(syncSynchronizationDate) > syncTimeSpan;
        }

        public void UpdateSyncTime(string syncKey, DateTime value)
        {
            MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(syncKey, value);
        }


        /// <summary>
        /// Fills the combined request; ParseAndStoreResult must read the same types back. Grants,
        /// texts, alerts, inventory task, barcode and time intervals are always sent. The calendar
        /// range is sent only with the calendar grant. The parameter group is sent only when
        /// syncExpired is true.
        /// </summary>
        protected virtual void AddMultipleQueries(MultipleQueryRequest mqr, bool syncExpired)
        {
            mqr.AddSubRequest<QrGrant>(QrGrant.GetQueryRequest());
            mqr.AddSubRequest<QrPersonalText>(QrPersonalText.GetQueryRequest());
            // The hook's result is sent to the alert query as 1 or 0; the base class always sends
            // 0.
            mqr.AddSubRequest<QrMlogisticsAlerts>(QrMlogisticsAlerts.GetQueryRequest(filterByUserBo() ? 1 : 0));
            mqr.AddSubRequest<QrMlogisticsAlertsAttachments>(QrMlogisticsAlertsAttachments.GetQueryRequest());
            mqr.AddSubRequest<QrInventoryTask>(QrInventoryTask.GetQueryRequest());
            mqr.AddSubRequest<QrResourceLastUsedBarcode>(QrResourceLastUsedBarcode.GetQueryRequest());
            if (MLApplication.MLInstance.UserGrants.CanSYNCHRONIZE_CALENDARS())
            {
                AddCalendarRangeRequest(mqr);
            }
            AddCalendarTimeIntervalsRequest(mqr);

            if (syncExpired)
            {
                // MParameter / MSchedPartParameter
                mqr.AddSubRequest<QrParameter>(QrParameter.GetQueryRequest());
                // Scheduled part parameters are capped at 2000 rows.
                mqr.AddSubRequest<QrSchedPartParameter>(QrSchedPartParameter.GetQueryRequest(null, null, null, 2000));
                mqr.AddSubRequest<QrParameterOrganization>(QrParameterOrganization.GetQueryRequest());
                mqr.AddSubRequest<QrLanguage>(QrLanguage.GetQueryRequest());
                mqr.AddSubRequest<QrDefaultWarehouse>(QrDefaultWarehouse.GetQueryRequest());
                // ClearCacheRequest flag
                mqr.AddSubRequest<QrUser>(QrUser.GetQueryRequest());
                // Learning Center
                AddCalendarActivityRequest(mqr);
            }

            // skills
            if (SkillsSyncEnabled) {
                // Skills are capped at 100000 rows.
                mqr.AddSubRequest<QrSkills>(QrSkills.GetQueryRequest(null, null, null, 100000));
            }
        }

        /// <summary>
        /// Subclasses override this to switch the alert query filter; by default it is off.
        /// </summary>
        protected virtual bool filterByUserBo() {
            return false;
        }

        protected virtual void AddCalendarActivityRequest(MultipleQueryRequest mqr)
        {
            // int.MaxValue as row limit lets all calendar activities through.
            mqr.AddSubRequest<QrCalendarActivity>(QrCalendarActivity.GetQueryRequest(null, null, null, int.MaxValue));
        }

        protected virtual void AddCalendarRangeRequest(MultipleQueryRequest mqr)
        {
            mqr.AddSubRequest<QrCalendarRange>(QrCalendarRange.GetQueryRequest());
        }

        protected virtual void AddCalendarTimeIntervalsRequest(MultipleQueryRequest mqr)
        {
            mqr.AddSubRequest<QrCalendarTimeInterval>(QrCalendarTimeInterval.GetQueryRequest());
        }

        /// <summary>
        /// Must run on the same request after ExecuteSync, because it reads both CrcRequest (sent)
        /// and CrcResponse (received). A checksum entry missing from either dictionary reads as 0.
        /// If both are missing, the values compare equal and that group is skipped.
        /// </summary>
        protected virtual void ParseAndStoreResult(MultipleQueryRequest mqr, bool syncExpired)
        {
            // Ok, now we've got the result. Check if we can throw away result
            // without parsing
            long reqCrc;
            mqr.CrcRequest.TryGetValue(1, out reqCrc);
            long respCrc;
            mqr.CrcResponse.TryGetValue(1, out respCrc);
            // Equal checksums mean the server data for this group is unchanged, so the stored
            // copies are kept and nothing is parsed.
            if (reqCrc != respCrc)
            {
                QueryList<QrGrant> mQrGrants = mqr.GetQueryList<QrGrant>();
                StoreGrants(mQrGrants);

                QueryList<QrMlogisticsAlerts> mMlogisticsAlert = mqr.GetQueryList<QrMlogisticsAlerts>();
                QueryList<QrMlogisticsAlertsAttachments> mMlogisticsAlertAttach = mqr.GetQueryList<QrMlogisticsAlertsAttachments>();
                StoreMlogisticsAlert(mMlogisticsAlert, mMlogisticsAlertAttach);

                QueryList<QrPersonalText> mPersonalText = mqr.GetQueryList<QrPersonalText>();
                StorePersonalText(mPersonalText);

                StoreActiveInventoryTask(mqr);

                QueryList<QrResourceLastUsedBarcode> mResourceLastUsedBarcode = mqr.GetQueryList<QrResourceLastUsedBarcode>();
                StoreLastUsedBarcode(mResourceLastUsedBarcode);

                StoreCalendarRange(mqr);
                StoreCalendarTimeIntervals(mqr);
            }

            // skills
            if(SkillsSyncEnabled) {
                // Skills are taken from every response regardless of checksums.
                Skills = mqr.GetQueryList<QrSkills>();
                SkillUtils.Initialize(Skills);
            }

            // check if we perform sync of soft-parameters
            mqr.CrcRequest.TryGetValue(2, out reqCrc);
            mqr.CrcResponse.TryGetValue(2, out respCrc);
            // The sync time is refreshed whenever the parameter group was requested, even if its
            // checksum showed no change, so the next request waits another full interval.
            if (syncExpired)
            {
                if (reqCrc != respCrc)
                {
                    QueryList<QrParameter> mQrParameters = mqr.GetQueryList<QrParameter>();
                    QueryList<QrParameterOrganization> mQrParameterOrganization = mqr.GetQueryList<QrParameterOrganization>();
                    Dictionary<string, string> parametersCache = FillParametersCache(mQrParameters, mQrParameterOrganization);
                    StoreParameterResult(parametersCache);

                    QueryList<QrSchedPartParameter> mSchedPartParameter = mqr.GetQueryList<QrSchedPartParameter>();
                    Dictionary<string, string> schedPartParametersCache = FillSchedPartParametersCache(mSchedPartParameter);
                    StoreSchedPartParameterResult(schedPartParametersCache);

                    QueryList<QrLanguage> language = mqr.GetQueryList<QrLanguage>();
                    UpdateLanguage(language);

                    QueryList<QrUser> users = mqr.GetQueryList<QrUser>();
                    var user = MLApplication.MLInstance.ResourceModel.User;
                    // Uses the first user row's flag, or false when the list is null or empty. The
                    // user is assigned back to ResourceModel after the change.
                    user.ClearCacheRequest = users?.FirstOrDefault()?.ClearCacheRequest ?? false;
                    MLApplication.MLInstance.ResourceModel.User = user;

                    QueryList<QrDefaultWarehouse> mDefaultWarehouse = mqr.GetQueryList<QrDefaultWarehouse>();
                    StoreDefaultWarehouse(mDefaultWarehouse);

                    var learningCenterActivityList = GetCalendarActivities(mqr);
                    // ToList is applied with ?., so a null activity list is stored as null.
                    SmallStuffStorage.Instance.Store(SmallStuffStorage.CALENDAR_ACTIVITY, SmallStuffStorage.DEFAULT_PARTITION, learningCenterActivityList?.ToList());
                }

                //Update sync time
                UpdateSyncTime(QRY_SYNC_PARAMS, DateTime.Now);
            }
            else
            {
                //We need to write back always to ensure crc stability
                mqr.CrcResponse[2] = reqCrc;
            }
        }

        /// <summary>
        /// Without the calendar grant nothing is stored and any earlier stored range stays in
        /// place; this matches AddCalendarRangeRequest, which omits the query in that case.
        /// </summary>
        protected virtual void StoreCalendarRange(MultipleQueryRequest mqr)
        {
            if (MLApplication.MLInstance.UserGrants.CanSYNCHRONIZE_CALENDARS())
            {
                var calendarRange = GetCalendarRange(mqr);
                SmallStuffStorage.Instance.Store(SmallStuffStorage.CALENDAR_RANGE, SmallStuffStorage.DEFAULT_PARTITION, calendarRange);
                if (calendarRange != null)
                {
                    Log.Logger.info("SmallStuffSync.ParseAndStoreResult: At {0} has been synchronized the 'SmallStuffStorage.CALENDAR_RANGE': START {1}, END {2}", DateTime.Now, calendarRange.Start, calendarRange.End);
                }
            }
        }

        /// <summary>
        /// Returns the first range row, or null if there is none. When ParamValueByBU holds two day
        /// offsets separated by ';', Start and End are replaced by today's midnight plus those
        /// offsets. Example: "-7;30" gives Start seven days before today at 00:00 and End thirty
        /// days after. Without a ';' the server's Start and End are kept.
        /// </summary>
        protected virtual ICalendarRange GetCalendarRange(MultipleQueryRequest mqr)
        {
            var calendarRange = mqr.GetQueryList<QrCalendarRange>().FirstOrDefault();
            if (calendarRange == null)
            {
                return null;
            }
            DateTime serverDateTime = DateTime.Now;

            // Workaround R2D2-752 Kalender Zeitraum auf dem Smartphone kompliziert.
            // Fetch the Calendar Range from the "Business Unit" configuration attribute.
            if (!calendarRange.ParamValueByBU.IsNullOrEmpty() && calendarRange.ParamValueByBU.Contains(";"))
            {
                string[] calendarRangeDays = calendarRange.ParamValueByBU.Split(';');
                var start = serverDateTime.RoundToBeginOfDay().AddDays(Convert.ToDouble(calendarRangeDays[0]));
                var end = serverDateTime.RoundToBeginOfDay().AddDays(Convert.ToDouble(calendarRangeDays[1]));
                calendarRange.Start = start;
                calendarRange.End = end;
            }

            return calendarRange;
        }

        protected virtual void StoreCalendarTimeIntervals(MultipleQueryRequest mqr)
        {
            var calendarTimeIntervals = mqr.GetQueryList<QrCalendarTimeInterval>();
            SmallStuffStorage.Instance.Store(SmallStuffStorage.CALENDAR_TIME_INTERVAL,
                SmallStuffStorage.DEFAULT_PARTITION, calendarTimeIntervals);
        }

        protected virtual IEnumerable<ICalendarActivity> GetCalendarActivities(MultipleQueryRequest mqr)
        {
            return mqr.GetQueryList<QrCalendarActivity>();
        }

        /// <summary>
        /// Turns the merged parameter map into MParameter rows and stores them. It then
        /// re-initializes ParametersStorage before reading from it, so the prefix lookup sees the
        /// new values.
        /// </summary>
        protected virtual void StoreParameterResult(Dictionary<string, string> cache)
        {
            List<MParameter> parameters = new List<MParameter>(cache.Count);
            parameters.AddRange(cache.Select(entry => new MParameter { Key = entry.Key, Value = entry.Value }));

            SmallStuffStorage.Instance.Store(SmallStuffStorage.PARAMETERS, SmallStuffStorage.DEFAULT_PARTITION, parameters);

            /* Initialize parameters storage */
            ParametersStorage.Instance.Initialize();
            /* M16a-2601: not purchasable material prefix */
            string notPurchaseableMaterialPrefix = ParametersStorage.Instance.Get("NOT_PURCHASEABLE_MAT_PREFIX");
            // A missing prefix parameter becomes an empty string on both material classes rather
            // than null.
            MaterialMaster.NotPurchaseableMaterialPrefix = (notPurchaseableMaterialPrefix == null ? "" : notPurchaseableMaterialPrefix);
            MMaterialMaster.NotPurchaseableMaterialPrefix = (notPurchaseableMaterialPrefix == null ? "" : notPurchaseableMaterialPrefix);
        }

        /// <summary>
        /// Same pattern as StoreParameterResult: store the list first, then re-initialize
        /// SchedPartParametersStorage.
        /// </summary>
        protected virtual void StoreSchedPartParameterResult(Dictionary<string, string> cache)
        {
            List<MSchedPartParameter> parameters = new List<MSchedPartParameter>(cache.Count);
            parameters.AddRange(cache.Select(entry => new MSchedPartParameter { Key = entry.Key, Value = entry.Value}));
            SmallStuffStorage.Instance.Store(SmallStuffStorage.SCHED_PART_PARAMETERS, SmallStuffStorage.DEFAULT_PARTITION, parameters);

            /* Initialize schedPart parameters storage */
            SchedPartParametersStorage.Instance.Initialize();
        }

        /// <summary>
        /// Entry point for one run; forced skips the interval check and always requests the
        /// parameter group.
        /// </summary>
        public void Sync(Boolean forced)
        {
            MSyncResult syncResult = new MSyncResult();
            syncResult.SyncList = new List<MSyncObject>();

            MultipleQueryRequest mqr = new MultipleQueryRequest();
            // The combined request needs a master query; the sub-requests carry the actual data.
            mqr.MasterRequest = FakeMasterQry();

            TimeSpan tsSyncTime = TimeSpan.FromMinutes(GetFrequency());
            Boolean syncExpired = forced || SyncTimeExpired(QRY_SYNC_PARAMS, tsSyncTime);

            // When no checksums are saved yet, CrcRequest keeps its default, so every entry reads
            // as 0.
            Dictionary<Int32, Int64> crc = SmallStuffStorage.Instance.Get<Dictionary<Int32, Int64>>(SmallStuffStorage.SMALL_STUFF_CRC);
            if (crc != null)
                mqr.CrcRequest = crc;

            AddMultipleQueries(mqr, syncExpired);

            mqr.ExecuteSync();
            ParseAndStoreResult(mqr, syncExpired);

            //Store crcs
            SmallStuffStorage.Instance.Store(SmallStuffStorage.SMALL_STUFF_CRC, SmallStuffStorage.DEFAULT_PARTITION, mqr.CrcResponse, true);
        }

        protected virtual QueryRequest FakeMasterQry()
        {
            return MOT.Sql.QrFakeMultipleMaster.sql.QrFakeMultipleMaster.GetQueryRequest();
        }

        protected int GetFrequency()
        {
            // Interval in minutes between parameter syncs, used by Sync through SyncTimeExpired.
            return 5; // 5 Minutes
        }

        /// <summary>
        /// Builds one alert object per alert row and attaches every attachment row with the same
        /// AlertId. Attachments whose alert is not in the list are dropped. The whole list replaces
        /// the stored alerts, and then MlogisticsAlertsStorage is re-initialized.
        /// </summary>
        protected void StoreMlogisticsAlert(QueryList<QrMlogisticsAlerts> mlogisticsAlerts, QueryList<QrMlogisticsAlertsAttachments> mlogisticsAlertsAttachments)
        {
            List<MMlogisticsAlert> mlAlert = new List<MMlogisticsAlert>();

            foreach (var v in mlogisticsAlerts)
            {
                MMlogisticsAlert alert = new MMlogisticsAlert()
                {
                    Id = v.AlertId,
                    AlertMessage = v.AlertMessage,
                    AlertName = v.Name,
                    Read = Convert.ToBoolean(v.Read),
                    Status = Convert.ToBoolean(v.Status),
                    AddInfo1 = v.AddInfo1,
                };

                List<MMlogisticsAlertAttach> malertAttachs = mlogisticsAlertsAttachments.Where(al => al.AlertId == alert.Id).Select(att => new MMlogisticsAlertAttach()
                {
                    Id = att.AttachId,
                    Cid = att.AttachCid,
                    Name = att.AttachName,
                    PathUrl = att.PathUrl,
                    Type = att.Type
                }).ToList();

                alert.MlogisticsAlertAttachments = new List<MMlogisticsAlertAttach>(malertAttachs);

                mlAlert.Add(alert);
            }
            SmallStuffStorage.Instance.Store(SmallStuffStorage.MLOGISTICS_ALERT, SmallStuffStorage.DEFAULT_PARTITION, mlAlert);
            MlogisticsAlertsStorage.Instance.Initialize();
        }

        /// <summary>
        /// Maps every personal text row to a local object and replaces the stored list; an empty
        /// result stores an empty list.
        /// </summary>
        protected void StorePersonalText(QueryList<QrPersonalText> personalTextList)
        {
            List<MPersonalText> mPersonalTexts = personalTextList.Select(pt => new MPersonalText()
            {
                Id = pt.Id,
                Cid = pt.Cid,
                GroupName = pt.GroupName,
                Name = pt.Name,
                Value = pt.Value
            }).ToList();

            SmallStuffStorage.Instance.Store(SmallStuffStorage.PERSONAL_TEXT, SmallStuffStorage.DEFAULT_PARTITION, mPersonalTexts);
        }

        /// <summary>
        /// Does nothing when the query returned no row. If language or country differs from the
        /// preferences, the NLS sync date is reset and the new pair is saved.
        /// </summary>
        protected void UpdateLanguage(QueryList<QrLanguage> language)
        {
            Preferences prefs = MLApplication.MLInstance.Preferences;
            var checkLanguage = language.FirstOrDefault();
            if (checkLanguage == null)
                return;
            if (prefs.Language != checkLanguage.Language || prefs.Country != checkLanguage.Country)
            {
                Log.Logger.info($"QrLanguage return a different language old:{prefs.Language}-{prefs.Country} --> new:{checkLanguage.Language}-{checkLanguage.Country}");

                /* Status synchronization date to not synced. Force NLS to update its resources with new language content */
                SynchronizationManager.ResetSynchronizationDate("NLS");
                /* save UI language locally */
                prefs.UpdateLanguage(checkLanguage.Language, checkLanguage.Country);
            }

        }

        /// <summary>
        /// The first row's warehouse id is stored; 0 is stored when there is no row or the first
        /// row is null.
        /// </summary>
        protected virtual void StoreDefaultWarehouse(QueryList<QrDefaultWarehouse> defaultWarehouse)
        {
            /* M16a-2901 */
            int defaultWarehouseId = (defaultWarehouse.Count == 0 || defaultWarehouse.First() == null) ? 0 : defaultWarehouse.First().DefaultWarehouseId;
            SmallStuffStorage.Instance.Store(SmallStuffStorage.DEFAULT_WAREHOUSE, SmallStuffStorage.DEFAULT_PARTITION, defaultWarehouseId);
        }

        /// <summary>
        /// Reduces grants to one entry per role: "w" if any row for that role has read-write
        /// permission, otherwise "r". Example: role A with rows "R" then "RW" first adds A=r, then
        /// raises it to w. With "RW" then "R" it adds A=w and the later row leaves it. The stored
        /// list contains "A_w".
        /// </summary>
        protected void StoreGrants(QueryList<QrGrant> grants)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            foreach (QrGrant grant in grants)
            {
                bool found = dictionary.ContainsKey(grant.RoleName);
                if (isRoleReadWrite(grant.Permission))
                {
                    if (!found || dictionary[grant.RoleName].Equals("r"))
                    {
                        if (found)
                        {
                            dictionary[grant.RoleName] = "w";
                        }
                        else
                        {
                            dictionary.Add(grant.RoleName, "w");
                        }
                        // Skips the read-only branch, which would otherwise try to add a key that
                        // is now present.
                        continue;
                    }
                }

                if (!found)
                {
                    dictionary.Add(grant.RoleName, "r");
                }
            }

            List<string> grantsList = dictionary.Select(entry => entry.Key + "_" + entry.Value).ToList<string>();

            // UserGrant already stored?
            List<string> oldGrantList = SmallStuffStorage.Instance.Get<List<string>>(SmallStuffStorage.GRANTS);

            // The previous list is read before being overwritten so that ReloadGrants can compare
            // old against new.
            SmallStuffStorage.Instance.Store(SmallStuffStorage.GRANTS, SmallStuffStorage.DEFAULT_PARTITION, grantsList);

            // Notify Changes
            MLApplication.MLInstance.ResourceModel.ReloadGrants(oldGrantList);
        }

        /// <summary>
        /// Case-insensitive; only "RW" and "WR" count as read-write.
        /// </summary>
        protected static bool isRoleReadWrite(string permission)
        {
            permission = permission.ToUpperInvariant();
            return "RW".Equals(permission) || "WR".Equals(permission);
        }

        /// <summary>
        /// Keys are ParamType and ParamName joined without a separator. Rows apply if they are not
        /// remapped or if their AppSubType matches the running application. A row whose ParamType
        /// plus MappedParamName is already present overwrites that entry, so the override works
        /// only if the target row came earlier. Any other row is added, and Add throws on a
        /// duplicate key. Organization rows then add or overwrite, so they win over plain
        /// parameters.
        /// </summary>
        protected virtual Dictionary<string, string> FillParametersCache(QueryList<QrParameter> qrParameters, QueryList<QrParameterOrganization> qrOrganizationParameters)
        {
            Dictionary<string, string> cache = new Dictionary<string, string>();
            foreach (var qrEntry in qrParameters)
            {
                // Null values are stored as empty strings, here and in the organization and
                // scheduled part loops.
                var value = qrEntry.ParamValue ?? "";

                if (qrEntry.Remapped == false || qrEntry.AppSubType == MLApplication.MLInstance.ApplicationSubType)
                {
                    if (qrEntry.MappedParamName != null && cache.ContainsKey(qrEntry.ParamType + qrEntry.MappedParamName))
                    {
                        cache[qrEntry.ParamType + qrEntry.MappedParamName] = value;
                    }
                    else
                    {
                        cache.Add(qrEntry.ParamType + qrEntry.ParamName, value);
                    }
                }
            }
            foreach (var qrEntry in qrOrganizationParameters)
            {
                var key = qrEntry.ParamType + qrEntry.ParamName;
                var value = qrEntry.ParamValue ?? "";
                if (!cache.ContainsKey(key))
                {
                    cache.Add(key, value);
                }
                else
                {
                    cache[key] = value;
                }
            }
            return cache;
        }

        /// <summary>
        /// The key is ParamType, ParamName and PartitionId joined as text. A later row with the
        /// same key overwrites the earlier one.
        /// </summary>
        protected virtual Dictionary<string, string> FillSchedPartParametersCache(QueryList<QrSchedPartParameter> qrSchedPartParameters)
        {
            Dictionary<string, string> cache = new Dictionary<string, string>();
            foreach (var qrEntry in qrSchedPartParameters)
            {
                var key = qrEntry.ParamType + qrEntry.ParamName + qrEntry.PartitionId.ToString();
                var value = qrEntry.ParamValue ?? "";
                if (!cache.ContainsKey(key))
                {
                    cache.Add(key, value);
                }
                else
                {
                    cache[key] = value;
                }
            }
            return cache;
        }

        protected virtual void StoreActiveInventoryTask(MultipleQueryRequest mqr)
        {
            StoreActiveInventoryTaskStatic(mqr.GetQueryList<QrInventoryTask>());
        }

        /// <summary>
        /// Public and static so it can be called without a sync instance. Only the first task row
        /// becomes active; a null or empty list clears the active task.
        /// </summary>
        public static void StoreActiveInventoryTaskStatic(QueryList<QrInventoryTask> queryList)
        {

            if (queryList.IsNullOrEmpty() || ! queryList.Any())
            {
                InventoryCountStorage.Instance.ActiveInventoryTask = null;
                return;
            }

            var qrInventoryTask = queryList.First();
            InventoryCountStorage.Instance.ActiveInventoryTask = qrInventoryTask;
        }

        protected void StoreLastUsedBarcode(QueryList<QrResourceLastUsedBarcode> qrResourceLastUsedBarcode)
        {
            // "0" is stored and passed on when the query returned no row.
            string lastUsedBarcode = qrResourceLastUsedBarcode.FirstOrDefault() != null ? qrResourceLastUsedBarcode.FirstOrDefault().LASTUSEDBARCODE : "0";
            SmallStuffStorage.Instance.Store(SmallStuffStorage.RESOURCE_LAST_USED_BARCODE, SmallStuffStorage.DEFAULT_PARTITION, lastUsedBarcode);
            MLApplication.MLInstance.ResourceModel.SetResourceLastUsedBarcode(lastUsedBarcode);
        }
    }
}
