/*
 * Keeps one pending incident message: its text in tbpxincidentmessage, its attachment list in
 * tbpxincidentmsgattach and each attachment's body in a temporary file named after the attachment.
 * Store replaces the message inside a transaction, drops attachments that are no longer listed and
 * writes only those whose file does not exist yet. GetAllMessageData rebuilds the message from the
 * first stored row, the attachment rows and their files. The lazily created singleton creates both
 * tables when it is built and again after each DBCleared event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using MOT.Om.Incident;
using Log = EvviRel.AppBase.Log;

namespace MOT.Storage
{
    public class CreateIncidentMsg
    {
        private static CreateIncidentMsg _Instance;
        public static CreateIncidentMsg Instance => _Instance ?? (_Instance = new CreateIncidentMsg());

        protected CreateIncidentMsg()
        {
            Initialize();
            MLApplication.MLInstance.DB.DatabaseEventNotification += OnDbNotification;
        }

        private void OnDbNotification(object sender, DB.DatabaseEvent e)
        {
            if (e.EventType != DB.DatabaseEventType.DBCleared)
                return;
            Initialize();
            
        }

        public void Initialize()
        {
            MLApplication.MLInstance.DB.CreateTable(typeof(PXIncidentMessageEntry), 1);

            var att = "CREATE TABLE tbpxincidentmsgattach (id integer, name VARCHAR(128), type integer)";

            MLApplication.MLInstance.DB.CreateTable("tbpxincidentmsgattach", att, 1);
                       
        }


        public MOT.Sql.task.sync.incident.IIncidentMessage GetAllMessageData()
        {
            // Only the first message row is read; Store deletes all message rows before it saves a
            // new one.
            var msgEntry = MLApplication.MLInstance.DB.ExecuteQuery<PXIncidentMessageEntry>().FirstOrDefault();

            if (msgEntry == null)
                return null;

            MOTIncidentMessage m = new MOTIncidentMessage();

            // The stored Id is a long and is narrowed to int here.
            m.Id = (int)msgEntry.Id;
            m.Message = msgEntry.message;
            var db = MLApplication.MLInstance.DB;
            m.Attachments = new List<IIncidentMessageAttach>();

            // Every attachment row is read, with no link to the message id.
            using (var att = db.ExecuteQuery("select * from tbpxincidentmsgattach"))
            {
                while (att.Next())
                {

                   var a = new MOTIncidentMessageAttach
                    {
                        Id = att. GetInt("ID"),
                        Type = att.GetInt("TYPE"),
                        Name = att.GetString("name")
                    };
                    
                    // The body is read from the temporary file named after the attachment, where
                    // Store wrote it.
                    var body =  MApplication.Instance.Platform.FileSystemService.ReadTmpFile(a.Name);
                    
                    a.Body = body;
                                        
                    m.Attachments.Add(a);

                }
            }

            return m;
        }



        public void Store(MOT.Sql.task.sync.incident.IIncidentMessage message)
        {
            var db = MLApplication.MLInstance.DB;
            // The whole replacement runs in one transaction; RemoveOldValues sees it active and
            // neither starts nor commits its own.
            db.StartTransaction();
            bool rolledBack = false;

            try
            {
                // Worked case: with a.jpg and b.jpg stored and b.jpg and c.jpg in the new list,
                // this deletes a.jpg's row and file and keeps b.jpg. GetNewFilesNames then returns
                // only c.jpg, which is inserted and written.
                RemoveOldValues(message.Attachments);

                MLApplication.MLInstance.DB.Save(new PXIncidentMessageEntry() { message = message.Message });

                // With no attachment list the method returns after saving the message text, and
                // the finally block still commits.
                if (message.Attachments == null)
                    return;
                var l = GetNewFilesNames(message.Attachments);



                foreach (var a in message.Attachments)
                {
                    // An attachment whose temporary file already exists keeps its stored row and
                    // file unchanged.
                    if (!l.Contains(a.Name))
                        continue;


                    db.ExecSql($"insert into tbpxincidentmsgattach (id,type,name) values ({a.Id},{a.Type},'{a.Name?.Replace("'", "''")}')");
                    MApplication.Instance.Platform.FileSystemService.WriteTpmFile(a.Name, a.Body);



                }
            }
            catch (Exception ex)
            {
                db.RollbackTransaction();
                // The flag keeps the finally block from committing after the rollback, and the
                // error is rethrown as DatabaseException.
                rolledBack = true;
                throw new DatabaseException(ex.Message, ex);
            }
            finally
            {
                if (!rolledBack)
                    db.CommitTransaction();
            }

        }


        /// <summary>
        /// Returns the names of attachments that have no temporary file yet; the list must not be
        /// null.
        /// </summary>
        public List<string> GetNewFilesNames(List<IIncidentMessageAttach> attachments)
        {
            var ll = new List<string>();

            foreach (var a in attachments)
            {
                if (!MApplication.Instance.Platform.FileSystemService.ExistsTmpFile(a.Name))
                    ll.Add(a.Name);

            }

            return ll;
        }
        public void RemoveOldValues(List<IIncidentMessageAttach> attachments)
        {
            var db = MLApplication.MLInstance.DB;

            // True only when no transaction is active; in that case this method owns the
            // transaction and commits or rolls it back itself.
            bool transactionStarted = !db.InTransaction();

            if (transactionStarted)
                db.StartTransaction();

            try
            {
                Log.Logger.info("delete from tbpxincidentmessage");
                // All message rows are deleted here, while attachment rows are removed selectively
                // below.
                db.ExecSql("delete from tbpxincidentmessage");

                Log.Logger.info("delete from tbpxincidentmsgattach");

                using (var att = db.ExecuteQuery("select * from tbpxincidentmsgattach"))
                {
                    while (att.Next())
                    {
                        string name = att.GetString("name");

                        // A null list removes every attachment; otherwise a row is kept only when
                        // its name appears in the new list.
                        if (attachments == null || attachments.FirstOrDefault(x => x.Name == name) == null)
                        {
                            MApplication.Instance.Platform.FileSystemService.RemoveTmpFile(name);
                            db.ExecSql("delete from tbpxincidentmsgattach where name='" + name?.Replace("'", "''") + "'");                        
                        }   
                    }
                }
 
                if(transactionStarted)
                    db.CommitTransaction();
 

            }
            catch (Exception ex)
            {
                if (transactionStarted)
                    db.RollbackTransaction();

                throw new DatabaseException(ex.Message, ex);
            }



        }



    }

    /// <summary>
    /// Row type for the message text; the database assigns Id.
    /// </summary>
    [TableName(TableName)]
    [AutoIncrementalId(true)]
    public class PXIncidentMessageEntry : BindableBase
    {
        public const string TableName = "tbpxincidentmessage";

        public long Id { get; set; }

        public string message { get; set; }



    }
}
