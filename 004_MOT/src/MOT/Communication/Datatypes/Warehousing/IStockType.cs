/*
 * Contract for a stock type flagged as defective, returned or used, which also redeclares Equals.
 */
namespace MOT.Communication.Datatypes.Warehousing
{
    public interface IStockType
    {
        bool Defective { get; set; }
        string Discriminator { get; set; }
        string Qualifier { get; set; }
        bool Returned { get; set; }
        bool Used { get; set; }

        bool Equals(object obj);
    }
}
