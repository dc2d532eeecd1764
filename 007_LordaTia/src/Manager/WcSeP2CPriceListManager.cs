/*
 * Synchronization handler for the P2C price list held in table tbp2cpricelistelements. Initialize
 * registers the key and creates the storage. CreateSyncRequest sends the last sync date. Accept
 * removes the ids listed under DELETED, stores the converted entries, removes the inactive ones
 * again and, when given, prunes below MIN_ID_INLIST. The lookup methods query the table directly
 * through SQL built with string.Format.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using MOT;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Storage;
using MOT.Synchronization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LordaTia.Storage;

namespace LordaTia.Manager
{
    public class WcSeP2CPriceListManager : ISynchronizationHandler
    {
        private WcSeP2CPricelistStorage _storage;

        public void Initialize()
        {
            MLApplication.MLInstance.MOTModel.SynchronizationManager.RegisterSynchronizationKey(GetKey());
            _storage = new WcSeP2CPricelistStorage();
        }

        public string GetKey()
        {
            return "WC-SE-P2CPRICELIST";
        }

        public MSyncRequest CreateSyncRequest()
        {
            return new MSyncRequest
            {
                Key = GetKey(),
                LastSyncDate = MLApplication.MLInstance.MOTModel.SynchronizationManager.GetSynchronizationDate(GetKey())
            };
        }

        public MSyncRequest Accept(MSyncResult value)
        {
            // Deleted objects keyed DELETED carry a collection of ids in Value. These are
            // flattened and cast to int, which throws if an element is not a boxed int.
            var deleted = from so in value.SyncList
                          where so.Deleted && so.Key == "DELETED"
                          from o in so.Value as IEnumerable<object>
                          select o;
            var removed = deleted.Cast<int>();

            // Each non-deleted sync object holds a collection of MP2CPriceListElement. Convert
            // turns every element into a row, so one object can yield many rows.
            var updated = from so in value.SyncList
                          where !so.Deleted
                          from o in Convert(so.Id, so.Value as IEnumerable)
                          select o;
            // Ids of rows whose source entry is not Active. This query enumerates updated again,
            // so Convert runs a second time.
            IEnumerable<int> hello = from elem in updated where !elem.P2CPriceListEntry.Active select elem.Id;

            // The order matters: deletions first, then upserts, then removal of inactive ids.
            // Without the last step, inactive entries just stored would stay. All three queries
            // are deferred and run when the storage enumerates them.
            _storage.Remove(removed);
            _storage.Store(updated);
            _storage.Remove(hello);

            // When present, MIN_ID_INLIST carries a single long in Value. The first match is
            // passed to RemoveOldId.
            if (value.SyncList.Any(so => so.Deleted && so.Key == "MIN_ID_INLIST"))
            {
                var minid = (from so in value.SyncList
                             where so.Deleted && so.Key == "MIN_ID_INLIST"
                             select so.Value)
                        .Cast<long>().First();

                _storage.RemoveOldId(minid);
            }

            // The sync date is stamped with local DateTime.Now only after every storage call above
            // has returned.
            MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(GetKey(), DateTime.Now);

            return (null);
        }

        public int Frequency()
        {
            return 2;
        }

        public IEnumerable<WcSeP2CPriceListElement> GetP2CPriceList()
        {
            return _storage.GetAll().AsEnumerable();
        }
        public WcSeP2CPriceListElement FindById(int id)
        {
            MOT.DB.MLDatabase db = MLApplication.MLInstance.DB;
            // id is an int, so the formatted literal holds only digits and an optional sign.
            var sqlcount = string.Format("select * from {0} mm where id='{1}'",
                "tbp2cpricelistelements",
                id);

            return db.ExecuteQuerySingle<WcSeP2CPriceListElement>(sqlcount);
        }

        //Getproduct's family list from p2c_price_list table
        public List<MLOVEntry> GetP2CProductFamilyList()
        {
            MOT.DB.MLDatabase db = MLApplication.MLInstance.DB;
            // Only ProdFamily is selected, so the other properties of each returned element keep
            // their defaults. Each family becomes an entry with Code and Text both set to the
            // family name.
            var sqlcount = string.Format("select distinct ProdFamily from {0} pl ",
                "tbp2cpricelistelements");
            var rs = db.ExecuteQuery<WcSeP2CPriceListElement>(sqlcount);
            return rs.Select(entry => new MLOVEntry() { Code = entry.ProdFamily, Text = entry.ProdFamily }).ToList();
        }


        /// <summary>
        /// Each row's Id comes from the element itself. The full source element is kept in
        /// P2CPriceListEntry, which Accept reads for Active.
        /// </summary>
        private IEnumerable<WcSeP2CPriceListElement> Convert(int id, IEnumerable plElements)
        {
            return (from element in plElements.Cast<EvveTra.Communication.Datatypes.Sync.MP2CPriceListElement>()
                   select new WcSeP2CPriceListElement
                   {
                       Id = element.Id,
                       Model12NC = element.Model12NC,
                       P2CPriceListEntry = element,
                       Model = element.Model,
                       Color = element.Color,
                       ProdFamily = element.ProdFamily,
                       Dimension = element.Dimension,
                       Norm = element.Norm

                   }).ToList();
        }

        //Get p2cpricelist by search params
        public WcSeP2CPriceListElement GetByKeyColorDimensionNorm(string key, string color, string dimension, string norm)
        {
            MOT.DB.MLDatabase db = MLApplication.MLInstance.DB;
            // An empty filter value matches rows where that column is NULL; otherwise the column
            // must equal the value. A null argument formats as empty, so it behaves like "". For
            // example, color "" finds rows with no Color. Every value goes through
            // EscapeSqlLiteral first.
            var sqlcount = string.Format(@"select * from {0} mm 
                                           where Model12NC='{1}'
                                               and (('{2}'='' and Color is null) or Color = '{2}')
                                               and (('{3}'='' and Dimension is null) or Dimension = '{3}')
                                               and (('{4}'='' and Norm is null) or Norm = '{4}')", "tbp2cpricelistelements",
                EscapeSqlLiteral(key), EscapeSqlLiteral(color), EscapeSqlLiteral(dimension), EscapeSqlLiteral(norm));

            List<WcSeP2CPriceListElement> result = db.ExecuteQuery<WcSeP2CPriceListElement>(sqlcount);
            // When several rows match, the first is returned. The query has no ORDER BY, so which
            // row comes first is up to the database.
            if (result.Count > 0)
            {
                return result.First();
            }
            else
            {
                return null;
            }
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Doubles each single quote so it stays inside the quoted literal: a'b becomes a''b.
            // Null stays null.
            return value?.Replace("'", "''");
        }

        public string GetDisplayLabel()
        {
            return EvviRel.AppBase.MApplication.Translate("Synchronization.Info.PriceList", "Price list");
        }
    }
}
