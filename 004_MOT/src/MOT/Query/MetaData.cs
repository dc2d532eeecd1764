/*
 * Describes one result column: its id, name and type name.
 */
namespace MOT.Query;

public class MetaData
{
    public int ColId { get; set; }

    public string Name { get; set; }

    public string Type { get; set; }
}
