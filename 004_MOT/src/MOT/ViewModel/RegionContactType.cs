/*
 * Region contact roles stored as 0, 10, 20 and 30.
 */
namespace MOT.ViewModel
{
    public enum RegionContactType
    {   
        Undefined = 0,
        Manager = 10,
        OrderHandler = 20,
        Disponent = 30
    }
}
