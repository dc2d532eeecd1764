/*
 * Delivery note row with source and destination storage locations, each given by id and name. It
 * also holds a barcode, two external ids, an optional expected delivery date and an integer state.
 */
using System;


namespace MOT.Sql.logistics.delivery
{
    public interface IQrDeliveryNote
    {
        string barcode { get; set; }

        int deststlocid { get; set; }

        string deststlocname { get; set; }

        DateTime? expecteddeliverydate { get; set; }

        string externalid { get; set; }

        string externalid2 { get; set; }

        int id { get; set; }

        int srcstlocid { get; set; }

        string srcstlocname { get; set; }

        int state { get; set; }
    }
}
