/*
 * Trip phase codes: None, To and Back, stored as 0, 10 and 20.
 */
namespace MOT.Model
{
    public enum ResourceTripStatusEnum
    {
        None           = 0,
        To             = 10,
        Back           = 20
    }
}
