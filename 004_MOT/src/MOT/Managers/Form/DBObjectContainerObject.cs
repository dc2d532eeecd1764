/*
 * Maps one output container onto a row of its table: the copying constructor spreads the
 * container's storage id and object-id parts over queryable columns, while the container itself
 * goes into a blob-serialized column.
 */
using EvviRel.AppBase.Db;
using System;

namespace MOT.Managers.Form
{
    [AutoIncrementalId(true)]
    [TableName(TableName)]
    public class DBObjectContainerObject
    {
        public const string TableName = "TBFORM_OUTPUTCONTAINER";

        public int Id { get; set; }
        public int TaskId { get; set; }
        public int EntityId { get; set; }
        public string FormType { get; set; }
        public string FormObjectType { get; set; }
        public string Identifier { get; set; }

        [BlobSerialized]
        public Object Container { get; set; }

        public DBObjectContainerObject() { }

        /// <summary>
        /// Id is taken from the container's StorageId, which Store fills from this row after
        /// saving.
        /// </summary>
        public DBObjectContainerObject(BaseFieldsOutputContainer foc)
        {
            Id = foc.StorageId;
            TaskId = foc.ObjectId.TaskId;
            EntityId = foc.ObjectId.Id;
            FormType = foc.ObjectId.Type;
            FormObjectType = foc.ObjectId.ObjectType;
            Identifier = foc.ObjectId.Identifier;
            Container = foc;
        }

    }
}
