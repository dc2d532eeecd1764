/*
 * Attachment record bound to an owner through OwnerId plus OwnerCid. It also holds name, type code
 * and type name, comments, creator, file extension, path, printable flag, size and a client query
 * stream reference.
 */
namespace MOT.Sql.Attachment
{
    public interface IAttachment
    {
        long Id { get; set; }

        long OwnerId { get; set; }

        int OwnerCid { get; set; }

        string Name { get; set; }

        int AttachmentType { get; set; }

        string AttachmentTypeName { get; set; }

        string Comments { get; set; }

        string CreateUser { get; set; }

        string FileExtension { get; set; }

        string PathURL { get; set; }

        bool Printable { get; set; }

        int Size { get; set; }

        int ClientQueryStreamCid { get; set; }

        string CLIENTQUERYSTREAMHID { get; set; }
    }
}
