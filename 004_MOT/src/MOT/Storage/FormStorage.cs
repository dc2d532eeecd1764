/*
 * Persists task forms and form templates in two database tables through the framework's object
 * mapping. Each row carries its object as a serialized blob next to a few key columns. Every
 * lookup loads and deserializes the whole table and filters it in memory: forms are matched by
 * MFormIns.Equals against the stored form's instance, templates by template id. FormStorage runs
 * its read-then-write steps under one lock, and each store creates its table when its single
 * instance is first requested.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Db;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Template;

namespace MOT.Storage
{
    /// <summary>
    /// The forms of the tasks, one row a form instance. A form is found by its MFormIns, which
    /// decides itself what counts as the same instance.
    /// </summary>
    public class FormStorage
    {
        private static FormStorage _instance;
        /// <summary>
        /// Created on first use; MLApplication.MLInstance.DB must be ready by then, because the
        /// constructor uses it.
        /// </summary>
        public static FormStorage Instance => _instance ?? (_instance = new FormStorage());

        /// <summary>
        /// Holds Find-then-Store and Find-then-Delete together, so two callers cannot both insert a
        /// row for the same instance through this class.
        /// </summary>
        private readonly object _lock = new object();

        protected FormStorage()
        {
            MLApplication.MLInstance.DB.CreateTable(typeof(TBFormStorageEntry), 1);
        }

        private List<TBFormStorageEntry> All()
        {
            // Reads every row and deserializes every form blob; callers filter the returned list.
            return MLApplication.MLInstance.DB.ExecuteQuery<TBFormStorageEntry>("select * from " + TBFormStorageEntry.TableName, null);
        }

        private TBFormStorageEntry FindEntry(MFormIns formIns)
        {
            // A null instance finds nothing, and rows whose stored form has no instance never
            // match.
            return formIns == null ? null : All().FirstOrDefault(e => formIns.Equals(e.Value?.FormInstance));
        }

        public MForm Find(MFormIns formIns)
        {
            lock (_lock)
            {
                return FindEntry(formIns)?.Value;
            }
        }

        public List<MForm> FindAllByTaskId(int taskId)
        {
            lock (_lock)
            {
                return All().Where(e => e.TaskId == taskId).Select(e => e.Value).ToList();
            }
        }

        public List<MForm> FindByTaskTypeSubType(int taskId, string type, string subType)
        {
            lock (_lock)
            {
                // A null subType matches every subtype; type is compared exactly, so a null type
                // matches only rows stored with a null type.
                return All().Where(e => e.TaskId == taskId && e.Type == type && (subType == null || e.SubType == subType))
                    .Select(e => e.Value).ToList();
            }
        }

        /// <summary>
        /// Stores the form, replacing the stored copy of the same instance.
        /// </summary>
        public void Update(MForm form)
        {
            if (form == null) return;
            lock (_lock)
            {
                var entry = FindEntry(form.FormInstance);
                // The task id comes from the form's own instance, else from the stored row, else
                // 0. A form without an instance finds no row, so it is always inserted anew under
                // task 0.
                int taskId = form.FormInstance?.TaskId ?? entry?.TaskId ?? 0;
                Store(entry, taskId, form);
            }
        }

        /// <summary>
        /// The task's forms become the given ones.
        /// </summary>
        public void UpdateAllForTaskId(int taskId, IEnumerable<MForm> forms)
        {
            lock (_lock)
            {
                // Old rows go first, so the task ends up with exactly the given forms; a null list
                // just clears it. DeleteAllByTaskId takes the same lock again, which the owning
                // thread may do.
                DeleteAllByTaskId(taskId);
                foreach (var form in forms ?? Enumerable.Empty<MForm>())
                {
                    Store(null, taskId, form);
                }
            }
        }

        private static void Store(TBFormStorageEntry entry, int taskId, MForm form)
        {
            var db = MLApplication.MLInstance.DB;
            // No row yet: a new one is inserted and gets its id from the auto-increment.
            if (entry == null)
            {
                db.Create(new TBFormStorageEntry { TaskId = taskId, Type = form.Type, SubType = form.SubType, Value = form });
                return;
            }
            // Type and SubType are copied from the form into their own columns, which the
            // task/type filter reads.
            entry.TaskId = taskId;
            entry.Type = form.Type;
            entry.SubType = form.SubType;
            entry.Value = form;
            db.Update(entry);
        }

        public void Delete(MFormIns formIns)
        {
            lock (_lock)
            {
                var entry = FindEntry(formIns);
                // Deleting an instance that is not stored does nothing.
                if (entry != null)
                {
                    MLApplication.MLInstance.DB.Delete(typeof(TBFormStorageEntry), entry.Id);
                }
            }
        }

        public void DeleteAllByTaskId(int taskId)
        {
            lock (_lock)
            {
                // All() has already returned a complete list, so deleting rows while iterating
                // does not disturb the loop.
                foreach (var entry in All().Where(e => e.TaskId == taskId))
                {
                    MLApplication.MLInstance.DB.Delete(typeof(TBFormStorageEntry), entry.Id);
                }
            }
        }
    }

    [TableName(TBFormStorageEntry.TableName)]
    [AutoIncrementalId(true)]
    public class TBFormStorageEntry
    {
        public const string TableName = "tbformstorage";

        /// <summary>
        /// Filled by the database through AutoIncrementalId; Update and Delete address the row by
        /// it.
        /// </summary>
        public int Id { get; set; }
        public int TaskId { get; set; }
        public string Type { get; set; }
        public string SubType { get; set; }

        /// <summary>
        /// The whole form, serialized into one column by the framework.
        /// </summary>
        [BlobSerialized]
        public MForm Value { get; set; }
    }

    /// <summary>
    /// The form templates the server sent, one row a template.
    /// </summary>
    public class FormTemplateStorage
    {
        private static FormTemplateStorage _instance;
        public static FormTemplateStorage Instance => _instance ?? (_instance = new FormTemplateStorage());

        protected FormTemplateStorage()
        {
            MLApplication.MLInstance.DB.CreateTable(typeof(TBFormTemplateStorageEntry), 1);
        }

        private List<TBFormTemplateStorageEntry> All()
        {
            return MLApplication.MLInstance.DB.ExecuteQuery<TBFormTemplateStorageEntry>("select * from " + TBFormTemplateStorageEntry.TableName, null);
        }

        public MFormTemplate Find(long formTemplateId)
        {
            // Without a matching row the result is null; if several rows share the id, the first
            // one is used.
            return All().FirstOrDefault(e => e.TemplateId == formTemplateId)?.Value;
        }

        /// <summary>
        /// Version ids of the stored templates, so the server sends only newer ones.
        /// </summary>
        public List<long> GetVersonIds()
        {
            // One id for each stored row, in the order the query returns them; empty when nothing
            // is stored.
            return All().Select(e => e.VersionId).ToList();
        }

        public void Update(MFormTemplate template)
        {
            // Templates without a Form carry no ids and are ignored.
            if (template?.Form == null) return;
            var db = MLApplication.MLInstance.DB;
            var entry = All().FirstOrDefault(e => e.TemplateId == template.Form.FormTemplateId);
            if (entry == null)
            {
                db.Create(new TBFormTemplateStorageEntry { TemplateId = template.Form.FormTemplateId, VersionId = template.Form.VersionId, Value = template });
                return;
            }
            // An existing template keeps its row and id; only its version and content are
            // replaced.
            entry.VersionId = template.Form.VersionId;
            entry.Value = template;
            db.Update(entry);
        }
    }

    [TableName(TBFormTemplateStorageEntry.TableName)]
    [AutoIncrementalId(true)]
    public class TBFormTemplateStorageEntry
    {
        public const string TableName = "tbformtemplatestorage";

        public int Id { get; set; }
        public long TemplateId { get; set; }
        public long VersionId { get; set; }

        [BlobSerialized]
        public MFormTemplate Value { get; set; }
    }
}
