/*
 * Contract for one node parameter, held as a name and a string value.
 */
namespace MOT.Communication.Datatypes.Networks
{
    public interface INodeParameter
    {
        string Name { get; set; }
        string Value { get; set; }
    }
}
