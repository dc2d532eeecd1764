/*
 * Keeps a local copy of P2C price list elements in a table on the shared MLInstance.DB. Fields
 * such as model, color and norm are stored as columns, and the full entry is stored as a
 * serialized blob. Elements are stored in batches, read back all at once, and pruned either by
 * explicit ids or by dropping every id below a threshold. The delete methods roll back and swallow
 * exceptions, while Store rolls back and passes them on.
 */
using EvviRel.AppBase.Db;
using System;
using System.Collections.Generic;
using EvveTra.Communication.Datatypes.Sync;
using static MOT.MLApplication;

namespace LordaTia.Storage
{
    public class WcSeP2CPricelistStorage
    {
        public WcSeP2CPricelistStorage()
        {
            MLInstance.DB.CreateTable(typeof(WcSeP2CPriceListElement), 5);
        }

        /// <summary>
        /// Uses one compiled statement, clearing and rebinding :id for each element, inside a
        /// single transaction. An exception rolls back every delete in the batch and is not
        /// rethrown.
        /// </summary>
        public void Remove(IEnumerable<int> ids)
        {
            var ml = MLInstance.DB;
            var query = $"DELETE FROM {WcSeP2CPriceListElement.TableName} WHERE id = :id";
            using (var cs = ml.CompileSql(query))
            {
                ml.StartTransaction();
                try
                {
                    foreach (var id in ids)
                    {
                        cs.ClearBindings();
                        cs.BindInt("id", id);
                        cs.ExecuteNonQuery();
                    }
                    ml.CommitTransaction();
                }
                catch (Exception)
                {
                    ml.RollbackTransaction();
                }
            }
        }
        /// <summary>
        /// Saves all entries in one transaction. Any failure rolls back the whole batch and is
        /// thrown on to the caller.
        /// </summary>
        public void Store(IEnumerable<WcSeP2CPriceListElement> ple)
        {
            var ml = MLInstance.DB;
            ml.StartTransaction();
            try
            {
                foreach (var p in ple)
                    ml.Save(p);

                ml.CommitTransaction();
            }
            catch (Exception)
            {
                ml.RollbackTransaction();
                throw;
            }
        }

        public List<WcSeP2CPriceListElement> GetAll()
        {
            var ml = MLInstance.DB;
            var query = $"SELECT * FROM {WcSeP2CPriceListElement.TableName}";
            // Reads the whole table with no filter or ordering. The two numeric arguments are
            // passed to ExecuteQuery as given.
            return ml.ExecuteQuery<WcSeP2CPriceListElement>(query, 1000, 0);
        }

        /// <summary>
        /// Removes every element whose id is below the threshold and keeps the rest. For example,
        /// with minIdInPricelist 500, ids 1 to 499 are deleted and ids from 500 upward stay. The
        /// statement has no parameters, so it is compiled and run once.
        /// </summary>
        public void RemoveOldId(long minIdInPricelist)
        {
            var ml = MLInstance.DB;
            var query = $"DELETE FROM {WcSeP2CPriceListElement.TableName} WHERE id < {minIdInPricelist} ";
            using (var cs = ml.CompileSql(query))
            {
                ml.StartTransaction();
                try
                {
                    cs.ExecuteNonQuery();
                    ml.CommitTransaction();
                }
                catch (Exception)
                {
                    ml.RollbackTransaction();
                }
            }
        }
    }

    [TableNameAttribute(TableName)]
    [AutoIncrementalId(false)]
    public class WcSeP2CPriceListElement
    {
        public const string TableName = "tbp2cpricelistelements";
        /// <summary>
        /// Id is the key that both Remove and RemoveOldId match against.
        /// </summary>
        public int Id { get; set; } //primary key

        public string Model12NC { get; set; }
        public string ProdFamily { get; set; }
        public string Model { get; set; }
        public string Color { get; set; }
        public string Dimension { get; set; }
        public string Norm { get; set; }
        /// <summary>
        /// The complete price list entry is kept as a blob, and the string properties above sit
        /// beside it as plain columns.
        /// </summary>
        [BlobSerialized]
        public MP2CPriceListElement P2CPriceListEntry { get; set; }
    }
}
