using EvveTra.Communication.Datatypes.OfferP2C;

namespace LordaTia.Communication.Datatypes.OfferP2C
{
    /// <summary>
    /// Enumerations of the P2C offer. The status values are the stored offer statuses of
    /// <see cref="MWCP2CConstants"/> (WcSeOfferP2C.Status).
    /// </summary>
    public static class EnumsOfferP2C
    {
        public enum OfferP2CStatus : byte
        {
            NEW = MWCP2CConstants.OFFER_STATUS_NEW,
            WAITING_FOR_APPROVAL = MWCP2CConstants.OFFER_STATUS_CUSTOMER_WAIT,
            FINISH = MWCP2CConstants.OFFER_STATUS_EXCHANGE_ACCEPTED,
            CLOSED = MWCP2CConstants.OFFER_STATUS_REJECT_OFFER,
            ERROR = MWCP2CConstants.OFFER_STATUS_INVALID
        }
    }
}
