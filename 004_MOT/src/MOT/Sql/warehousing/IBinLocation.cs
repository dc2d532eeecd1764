/*
 * A bin location reduced to an id and a name, listed by IVanstock.
 */
namespace MOT.Sql.warehousing
{
    public interface IBinLocation
    {
        int Id { get; set;}
        string Name { get; set;}
    }
}
