/*
 * Persists output containers in a database table and keeps the in-memory cache in step. The lazily
 * created singleton subscribes to database notifications and creates the table on first use and
 * again on every ConfigReceived event. Load and the Delete overloads build SQL text from the
 * object id's parts, and Store saves a row and then replaces the matching cache entry.
 */
using MOT.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.DB;

namespace MOT.Managers.Form
{
    public class OutputContainerStorage
    {
        private static OutputContainerStorage _Instance;

        public static OutputContainerStorage Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new OutputContainerStorage();
                    _Instance.InitializeDbTable();
                }

                return _Instance;
            }
        }

        private OutputContainerStorage()
        {
            MLApplication.MLInstance.DB.DatabaseEventNotification += this.OnDBEvent;
        }

        private void InitializeDbTable()
        {
           MLApplication.MLInstance.DB.CreateTable(typeof(DBObjectContainerObject), 3);
        }

        private void OnDBEvent(object sender, DatabaseEvent e)
        {
            switch (e.EventType)
            {
                case DatabaseEventType.ConfigReceived:
                    {
                        InitializeDbTable();
                        break;
                    }
            }
        }

        private static string SqlEscape(string value)
        {
            // Doubles single quotes so a value stays inside its quoted SQL literal, e.g. a'b
            // becomes a''b; null stays null.
            return value?.Replace("'", "''");
        }

        public DBObjectContainerObject Load(OutputContainerObjectId oId)
        {
            var query = MLApplication.MLInstance.DB;

            var sqml = $@"
                select * 
                from {DBObjectContainerObject.TableName}
                where EntityId={oId.Id}";

            // Parts that are null add no condition, so Load matches any value in that column,
            // unlike Delete(OutputContainerObjectId), which demands NULL there.
            if (oId.Identifier != null)
            {
                sqml = sqml + " and identifier='" + SqlEscape(oId.Identifier) + "'";
            }

            if (oId.Type != null)
            {
                sqml += " and FormType='" + SqlEscape(oId.Type) + "'";
            }

            if (oId.ObjectType != null)
            {
                sqml += " and FormObjectType='" + SqlEscape(oId.ObjectType) + "'";
            }

            return query.ExecuteQuerySingle<DBObjectContainerObject>(sqml);
        }

        public void Store(BaseFieldsOutputContainer foc)
        {
            var query = MLApplication.MLInstance.DB;
     
            // After saving, the row's Id is copied back into the container's StorageId.
            var entity = new DBObjectContainerObject(foc);
            query.Save(entity);
            foc.StorageId = entity.Id;

            // Cached entries with the same entity id and identifier are dropped before the add, so
            // the cache holds the freshly stored container.
            MLApplication.MLInstance.FormManager.ObjectTypeOutputContainer.Remove(foc.ObjectId.Id, foc.ObjectId.Identifier);
            MLApplication.MLInstance.FormManager.ObjectTypeOutputContainer.AddOutputContainer(foc);
        }
        
        public void Delete(OutputContainerObjectId oId)
        {
            var query = MLApplication.MLInstance.DB;

            var sqml = $@"
                delete
                from {DBObjectContainerObject.TableName}
                where EntityId={oId.Id}";

            // Every part is matched exactly, null as IS NULL, so only rows whose columns equal
            // this id's parts, nulls included, are deleted.
            if (oId.Identifier != null)
            {
                sqml = sqml + " and identifier='" + SqlEscape(oId.Identifier) + "'";
            }
            else
            {
                sqml = sqml + " and identifier is null";
            }

            if (oId.Type != null)
            {
                sqml = sqml + " and FormType='" + SqlEscape(oId.Type) + "'";
            }
            else
            {
                sqml = sqml + " and FormType is null";
            }

            if (oId.ObjectType != null)
            {
                sqml = sqml + " and FormObjectType='" + SqlEscape(oId.ObjectType) + "'";
            }
            else
            {
                sqml = sqml + " and FormObjectType is null";
            }

            query.ExecSql(sqml);
        }
        
        public void Delete(int entityId, string identifier)
        {
            var query = MLApplication.MLInstance.DB;

            // Form type and object type are not filtered, so rows of every type for this entity
            // and identifier are deleted.
            var sqml = $@"
                delete
                from {DBObjectContainerObject.TableName}
                where EntityId={entityId} and identifier='{SqlEscape(identifier)}'";

            query.ExecSql(sqml);
        }

        public void Delete(int taskId)
        {
            var query = MLApplication.MLInstance.DB;

            // Removes all rows of the task regardless of entity or identifier; the in-memory cache
            // is not touched here.
            var sqml = $@"
                delete
                from {DBObjectContainerObject.TableName}
                where TaskId={taskId}";

            query.ExecSql(sqml);
        }
    }
}
