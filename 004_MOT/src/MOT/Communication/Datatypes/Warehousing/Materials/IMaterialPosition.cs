/*
 * Exposes only a settable Defective flag for the position that IStock refers to.
 */
namespace MOT.Communication.Datatypes.Warehousing.Materials
{
    public interface IMaterialPosition
    {
        bool Defective { get; set; }
    }
}
