/*
 * Keeps a local database table of delivery line positions, one row per delivery, delivery line and
 * bin location, holding the material master id and quantity. Initialize creates the table,
 * SaveDeliveryLinePosition writes or overwrites a row, and the three Remove methods delete at
 * position, line or delivery level. GetDeliveryLineAdjustments reads a delivery's rows back as
 * MDeliveryLine objects with one position per bin location. All methods share one database handle
 * taken from the application instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.DB;
using MOT.Storage;

namespace MOT.ViewModel.Delivery
{
    public static class DeliveryLinesLog
    {
        /// <summary>
        /// Assigned once by the static constructor, which runs before any member of the class is
        /// first used.
        /// </summary>
        private static readonly MLDatabase Mldb;

        const string DlLogTableName = "tbdeliverylinelog";

        static DeliveryLinesLog()
        {
            Mldb = MLApplication.MLInstance.DB;
        }

        public static void Initialize()
        {
            // The key (dId, dlId, blId) allows one row per bin location within a delivery line,
            // which the insert-or-replace in SaveDeliveryLinePosition relies on.
            var sqlCmd = String.Format("create table {0} (dId integer, dlId integer, blId integer, mmId integer, qty integer, primary key (dId, dlId, blId))", DlLogTableName);
            Mldb.CreateTable(DlLogTableName, sqlCmd, 2);
        }

        public static IEnumerable<MDeliveryLine> GetDeliveryLineAdjustments(int deliveryId)
        {
            // Rows with a negative bin location id are deleted for every delivery, not just this
            // one, before reading, so they never come back as positions.
            Mldb.ExecSql(string.Format("delete FROM {0} where blId<0 ", DlLogTableName));

            Dictionary<int, MDeliveryLine> lines = new Dictionary<int, MDeliveryLine>();

            // The WHERE fixes dId and the key includes dId, dlId and blId, so each group holds
            // exactly one row and mmId and qty are that row's values.
            var sqlCmd = String.Format(@"SELECT dlId,
                                               mmId,
                                               blId,
                                               qty
                                          FROM {0}
                                         WHERE dId = {1}
                                         GROUP BY dlId,
                                                  blId", DlLogTableName, deliveryId);

            EvviRel.AppBase.Db.IMCursor curTbDeliveryLineLog = Mldb.ExecuteQuery(sqlCmd);
            try
            {
                while (curTbDeliveryLineLog.Next())
                {
                    int dlId = curTbDeliveryLineLog.GetInt("dlId");

                    MDeliveryLine line;
                    if (!lines.TryGetValue(dlId, out line))
                    {
                        int mmId = curTbDeliveryLineLog.GetInt("mmId");
                        // If the lookup returns null, MaterialMaster stays null; otherwise its
                        // Value is used.
                        var materialMaster = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(mmId);
                        line = new MDeliveryLine { Id = curTbDeliveryLineLog.GetInt("dlId"), MaterialMasterId = mmId, MaterialMaster = materialMaster==null?null:materialMaster.Value, Positions = new EvviRel.AppBase.Utils.ObservableRangeCollection<MDeliveryLinePosition>() };
                        lines.Add(dlId, line);
                    }

                    line.Positions.Add(new MDeliveryLinePosition { BinLocationId = curTbDeliveryLineLog.GetInt("blId"), Quantity = curTbDeliveryLineLog.GetInt("qty") });
                }
            }
            finally
            {
                // Closed in finally, so the cursor is released even when a read or material lookup
                // throws.
                curTbDeliveryLineLog.Close();
            }

            // A delivery without logged rows yields an empty sequence.
            return lines.Values.AsEnumerable();
        }

        public static bool SaveDeliveryLinePosition(int deliveryId, int deliveryLineId, int materialMasterId, int binlocationId, int quantity)
        {
            // With the key above, saving the same delivery, line and bin again replaces the
            // earlier material id and quantity. For example, saving qty 2 and then qty 7 for bin 4
            // leaves qty 7.
            var sqlCmd = String.Format("insert or replace into {0} (dId, dlId, mmId, blId, qty) values ({1}, {2}, {3}, {4}, {5})", DlLogTableName, deliveryId, deliveryLineId, materialMasterId, binlocationId, quantity);
            // Inside a caller's transaction the insert joins it; otherwise this method starts and
            // commits its own.
            var wasInTransaction = Mldb.InTransaction();

            try
            {
                if (!wasInTransaction)
                {
                    Mldb.StartTransaction();
                }

                Mldb.ExecSql(sqlCmd);

                if (!wasInTransaction)
                {
                    Mldb.CommitTransaction();
                }
            }
            catch (Exception)
            {
                // A failure rolls back only a transaction started here, leaving the caller's own
                // transaction to the caller; the error is reported only as false.
                if (!wasInTransaction)
                {
                    Mldb.RollbackTransaction();
                }
                return false;
            }

            return true;
        }

        public static bool RemoveDeliveryLinePosition(int deliveryId, int deliveryLineId, int binLocationId)
        {
            // Removes a single bin location position, using the same transaction handling as
            // SaveDeliveryLinePosition.
            var sqlCmd = String.Format("delete from {0} where dId = {1} and dlId = {2} and blId = {3}", DlLogTableName, deliveryId, deliveryLineId, binLocationId);
            var wasInTransaction = Mldb.InTransaction();

            try
            {
                if (!wasInTransaction)
                {
                    Mldb.StartTransaction();
                }

                Mldb.ExecSql(sqlCmd);

                if (!wasInTransaction)
                {
                    Mldb.CommitTransaction();
                }
            }
            catch (Exception)
            {
                if (!wasInTransaction)
                {
                    Mldb.RollbackTransaction();
                }
                return false;
            }

            return true;
        }

        public static bool RemoveDeliveryLine(int deliveryId, int deliveryLineId)
        {
            // Removes every position of one delivery line, with the same transaction handling as
            // SaveDeliveryLinePosition.
            var sqlCmd = String.Format("delete from {0} where dId = {1} and dlId = {2}", DlLogTableName, deliveryId, deliveryLineId);
            var wasInTransaction = Mldb.InTransaction();

            try
            {
                if (!wasInTransaction)
                {
                    Mldb.StartTransaction();
                }

                Mldb.ExecSql(sqlCmd);

                if (!wasInTransaction)
                {
                    Mldb.CommitTransaction();
                }
            }
            catch (Exception)
            {
                if (!wasInTransaction)
                {
                    Mldb.RollbackTransaction();
                }
                return false;
            }

            return true;
        }

        public static bool RemoveDelivery(int deliveryId)
        {
            // Removes all rows of the delivery without transaction handling; true is returned once
            // the delete has run, and an exception from ExecSql reaches the caller.
            var sqlCmd = String.Format("delete from {0} where dId = {1}", DlLogTableName, deliveryId);

            Mldb.ExecSql(sqlCmd);

            return true;
        }
    }
}
