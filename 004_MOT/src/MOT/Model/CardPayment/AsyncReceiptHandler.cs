/*
 * Callback that receives a result as an XML string.
 */
namespace MOT.Model.CardPayment
{
    public delegate void AsyncReceiptHandler(string resultXml);
}
