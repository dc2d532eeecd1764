using Newtonsoft.Json;

namespace MOT.Managers.Form
{
    /// <summary>
    /// Output values of a form for one object (task, entity, form type). Stored as a blob in
    /// DBObjectContainerObject; StorageId is that row's id, zero while it is not stored.
    /// </summary>
    public abstract class BaseFieldsOutputContainer
    {
        [EvviRel.AppBase.Db.Transient]
        [JsonIgnore]
        public int StorageId { get; set; }

        [EvviRel.AppBase.Db.Transient]
        [JsonIgnore]
        public OutputContainerObjectId ObjectId { get; set; }

        public abstract bool HasProperty(string key);

        public abstract T Get<T>(string key);

        public abstract void Set(string key, object value);
    }
}
