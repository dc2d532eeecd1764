using EvviRel.AppBase.Utilities;
using MOT.Storage.OM;
using System.Linq;

namespace MOT.Managers
{
    /// <summary>
    /// make the hash on a delivery.
    /// null deliveryLines are managed
    /// deliveryLines and deliveryLine are manage by ID order to be certain they are alwas in the same order
    /// Filtered DeliveryLine before make stable ordering
    /// </summary>
    public class DeliveryHasher
    {
        /// <summary>
        /// One writer is reused and cleared at the start of each call, so two calls on the same
        /// instance must not overlap.
        /// </summary>
        JavaCompatibleCrc32Writer crc32 = new JavaCompatibleCrc32Writer();
        public long calculateHash(Delivery d)
        {
            crc32.Clear();
            crc32.Update(d.Id);

            int splitValueAvailable = 2;
            crc32.Update(splitValueAvailable); //old off line exception do not have splitvalue

            crc32.Update(d.MDelivery.ExternalId);
            crc32.Update(d.MDelivery.ExternalId2);
            crc32.Update(d.MDelivery.Barcode);
            crc32.Update(d.MDelivery.SourceStoragaLocName);

            // With no lines, only the delivery header fields go into the hash.
            if (d.DeliveryLines == null)
                return (long)crc32.Value;
            // Lines with negative ids are skipped. The rest are sorted by id, so the same lines
            // give the same hash whatever their list order.
            foreach (var dl in d.DeliveryLines.Where(dl => dl.Id >= 0).OrderBy(dl => dl.Id))
            {
                crc32.Update(dl.Id);
                crc32.Update(dl.MaterialMasterId);
                crc32.Update(dl.ExpectedQuantity);
                crc32.Update(dl.ExpectedSN);
                // A null split value adds nothing, so it hashes the same as a line written without
                // one.
                if (dl.ExpectedSplitValue != null)
                    crc32.Update(dl.ExpectedSplitValue);
            }
            return (long)crc32.Value;
        }
    }
}
