/*
 * Storage for return-spare master rows in the application database. The constructor creates the
 * table. Remove and Store each compile one parameterised statement and run it once per item inside
 * a single transaction, so each batch is committed whole or rolled back. Store upserts with INSERT
 * OR REPLACE, and Remove deletes by id.
 */
using MOT;
using System.Collections.Generic;

namespace LordaTia.Storage
{
    class WcSeReturnSpareMasterStorage
    {
        public WcSeReturnSpareMasterStorage() { MLApplication.MLInstance.DB.CreateTable(typeof(WcSeReturnSpareMaster), 1); }

        public void Remove(IEnumerable<int> ids)
        {
            MOT.DB.MLDatabase db = MLApplication.MLInstance.DB;
            var sql = string.Format("DELETE FROM {0} WHERE id = :id", WcSeReturnSpareMaster.TableName);
            using (var statement = db.CompileSql(sql))
            {
                db.StartTransaction();
                try
                {
                    foreach (var id in ids)
                    {
                        // Bindings are cleared before each id, so no value from the previous row
                        // carries over.
                        statement.ClearBindings();
                        statement.BindInt("id", id);

                        statement.ExecuteNonQuery();
                    }
                    db.CommitTransaction();
                }
                catch
                {
                    db.RollbackTransaction();
                }
            }
        }

        public void Store(IEnumerable<WcSeReturnSpareMaster> rsm)
        {
            MOT.DB.MLDatabase db = MLApplication.MLInstance.DB;

            // INSERT OR REPLACE replaces any row that conflicts on a unique key instead of
            // failing, so a re-sent record overwrites the stored one.
            var sql = string.Format("INSERT OR REPLACE INTO {0} (id, materialmasterid, productionfrom, productionto) values (:id, :mmid, :pf, :pt)", WcSeReturnSpareMaster.TableName);
            using (var statement = db.CompileSql(sql))
            {
                db.StartTransaction();
                try
                {
                    foreach(var rsp in rsm)
                    {
                        statement.ClearBindings();
                        statement.BindInt("id", rsp.Id);
                        statement.BindInt("mmid", rsp.MaterialMasterid);
                        statement.BindString("pf", rsp.ProductionFrom);
                        statement.BindString("pt", rsp.ProductionTo);

                        statement.ExecuteNonQuery();
                    }
                    db.CommitTransaction();
                }
                catch
                {
                    db.RollbackTransaction();
                    // Rethrows after the rollback, so Accept stops before refreshing the sync date
                    // and the batch is requested again.
                    throw;
                }
            }
        }
        public List<WcSeReturnSpareMaster> GetAll()
        {
            MOT.DB.MLDatabase db = MLApplication.MLInstance.DB;

            var sql = string.Format("SELECT * FROM {0}", WcSeReturnSpareMaster.TableName);
            // Returns every row. The query has no ORDER BY, so the row order is not fixed.
            return db.ExecuteQuery<WcSeReturnSpareMaster>(sql);
        }
    }
}
