using System.Linq;

namespace MOT.Managers
{
    class PurchaseOrderHasher
    {
        /// <summary>
        /// One writer is reused by every call, so each hash depends on it being reset first.
        /// </summary>
        private readonly EvviRel.AppBase.Utilities.JavaCompatibleCrc32Writer _crc32 = 
            new EvviRel.AppBase.Utilities.JavaCompatibleCrc32Writer();

        public ulong CalculateHash(Storage.OM.PurchaseOrder po)
        {
            // Without this reset, the previous order's fields would leak into this order's
            // checksum.
            _crc32.Clear();
            _crc32.Update(po.Id).Update(po.City).Update(po.CustomerName).Update(po.DateOfIssue).Update(po.ExpectedFulfilTime).Update(po.PoRemark)
                .Update(po.State).Update(po.SubType).Update(po.TaskExtId1).Update(po.TaskExtId2).Update(po.TaskId).Update(po.TaskType)
                .Update(po.Type).Update(po.WareHouseId).Update(po.ZipCode);
            // Sorting by LineNr makes the result independent of the order in which the collection
            // holds its lines.
            foreach (var pol in po.PurchaseOrderLines.OrderBy(pol => pol.LineNr))
                _crc32.Update(pol.Id).Update(pol.BatchNr).Update(pol.LineNr).Update(pol.MaterialMasterId).Update(pol.Quantity)
                    .Update(pol.SerialNr).Update(pol.SplitValue).Update(pol.TagNr);
            return _crc32.Value;
        }
    }
}
