/*
 * Delivery note line that refers to its note, demand line and material by id, with expected
 * quantity, expected serial and a nullable received quantity.
 */
namespace MOT.Sql.logistics.delivery
{
    public interface IQrDeliveryNoteLine
    {
        string comment { get; set; }

        int deliverynoteid { get; set; }

        int demandlineid { get; set; }

        bool dmdcancelled { get; set; }

        int expectedqty { get; set; }

        string expectedsn { get; set; }

        int id { get; set; }

        int linenr { get; set; }

        int material_id { get; set; }
   
        int? receivedqty { get; set; }
    }
}
