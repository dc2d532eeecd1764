/*
 * Entry with an id, code, text and additional info.
 */
namespace MOT.Sql.lov
{
    public interface ILovEntry
    {
            int Id { get; set; }
            string Code { get; set; }
            string Text { get; set; }
            string Additionalinfo { get; set; }
    }
}
