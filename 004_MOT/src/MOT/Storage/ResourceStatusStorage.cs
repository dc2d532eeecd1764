using MOT.Communication.Datatypes;
using MOT.DB;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Serialization;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.WeakEvents;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using MOT.Communication.Datatypes;
namespace MOT.Storage
{
    /// <summary>
    /// Stores the status of the ML user
    /// </summary>
    public class ResourceStatusStorage
    {
        /// <summary>
        /// Private backing variable
        /// </summary>
        int _Status;
        /// <summary>
        /// Private backing variable
        /// </summary>
        int _SubStatus;
        /// <summary>
        /// Private backing variable
        /// </summary>
        int _TripStatus;
        /// <summary>
        /// Private backing variable
        /// </summary>
        int? _CurrentCalendarId;
        /// <summary>
        /// Private backing variable
        /// </summary>
        string _FullName;

        private int? _Credits;
        /// <summary>
        /// Private backing variable
        /// </summary>
        long _Hash;
        /// <summary>
        /// Private backing variable
        /// </summary>
        MUserInfo _UserInfo;
        /// <summary>
        /// User info perhaps saved from the login process
        /// </summary>
        public MUserInfo UserInfo
        {
            get
            {
                return _UserInfo;
            }
        }
        /// <summary>
        /// Return current status of the logged user
        /// </summary>
        public int Status
        {
            get
            {
                return _Status;
            }
        }
        /// <summary>
        /// Return current sub status of the logged user
        /// </summary>
        public int SubStatus
        {
            get
            {
                return _SubStatus;
            }
        }
        /// <summary>
        /// Return current trip status of the logged user
        /// </summary>
        public int TripStatus
        {
            get
            {
                return _TripStatus;
            }
        }
        /// <summary>
        /// Return current full name of the logged user
        /// </summary>
        public string FullName
        {
            get
            {
                return _FullName;
            }
        }
        /// <summary>
        /// Return current hash of the current resource calendar
        /// </summary>
        public long Hash
        {
            get
            {
                return _Hash;
            }
        }
        /// <summary>
        /// Return current calendar ID
        /// </summary>
        public int? CurrentCalendarId
        {
            get
            {
                return _CurrentCalendarId;
            }
        }

        public int? Credits
        {
            get { return _Credits; }
        }

        #region Events
        /// <summary>
        /// Add and remove forward to the same object that StorageResourceStausEventNotification
        /// exposes.
        /// </summary>
        public event EventHandler<EventArgs> StorageResourceStausEvent
        {
            add { _storageResourceStausEventNotification.Add(value); }
            remove { _storageResourceStausEventNotification.Remove(value); }
        }

        public SmartWeakEvent<EventArgs> StorageResourceStausEventNotification
        {
            get
            {
                return _storageResourceStausEventNotification;
            }
        }
        private readonly SmartWeakEvent<EventArgs> _storageResourceStausEventNotification = new SmartWeakEvent<EventArgs>();

        #endregion

        /// <summary>
        /// Class constructor
        /// </summary>
        public ResourceStatusStorage()
        {
            // Defaults are set first, so a missing row leaves the unknown values. The table must
            // exist before Load reads it.
            InitPrivateVar();
            InitializeDBTable();
            Load();
            MLApplication.MLInstance.DB.DatabaseEventNotification += OnDatabaseEvent;
        }

        /// <summary>
        /// Initializes private member variables
        /// </summary>
        private void InitPrivateVar()
        {
            // A hash of -1 and unknown statuses mean that nothing has been loaded or set yet.
            _Status = ResourceStatus.unknown;
            _SubStatus = ResourceSubStatus.unknown;
            _TripStatus = Communication.Datatypes.TripStatus.unknown;
            _CurrentCalendarId = null;
            _FullName = null;
            _Credits = null;
            _Hash = -1;
        }



        private void OnDatabaseEvent(object sender, DatabaseEvent e)
        {
            if (e.EventType == DatabaseEventType.DBCleared)
            {
                // After a clear, the fields go back to their defaults before the reload. If the
                // table is empty, they stay that way.
                InitPrivateVar();
                InitializeDBTable();
                Load();
            }
        }

        /// <summary>
        /// Create database table if it does not already exist
        /// </summary>
        protected void InitializeDBTable()
        {
            MLDatabase db = MLApplication.MLInstance.DB;
            // The table holds at most one row, because Store deletes everything before it inserts.
            // SQLite int columns hold 64-bit values, so the long hash fits.
            string sql = "create table tbresourcestatusstorage ( id integer primary key autoincrement, status int not null, substatus int not null, tripstatus int not null, hash int not null, user blob, fullname text,currentcalendar_id int,credits int)";
            db.CreateTable("tbresourcestatusstorage", sql, 13);
        }
        /// <summary>
        /// Tells is user info must be stored in the DB
        /// </summary>
        /// <returns></returns>
        private bool IsUserInfoStored()
        {
            // Store the info only if automatic login is allowed
            return MLApplication.MLInstance.AutomaticLoginAllowed;
        }
        /// <summary>
        /// Loads the status from the database storage
        /// </summary>
        public void Load()
        {
            // The table is created here too, so Load also works when called on its own.
            InitializeDBTable();
            MLDatabase db = MLApplication.MLInstance.DB;
            IMCursor c = null;
            try
            {
                c = db.ExecuteQuery("select * from tbresourcestatusstorage");
                // Only the first row is read. With no row, every field keeps its current value.
                if (c.Next())
                {
                    _Status = c.GetInt("status");
                    _SubStatus = c.GetInt("substatus");
                    _TripStatus = c.GetInt("tripstatus");
                    _FullName = c.GetString("fullname");
                    if (c.IsNull("currentcalendar_id"))
                    {
                        _CurrentCalendarId = null;
                    }
                    else
                    {
                        // Store writes a null calendar as 0, so 0 is read back as null. A calendar
                        // id of 0 therefore cannot survive a reload.
                        _CurrentCalendarId = (c.GetInt("currentcalendar_id") == 0) ? null : c.GetInt("currentcalendar_id");
                    }
                    if (c.IsNull("credits"))
                    {
                        _Credits = null;
                    }
                    else
                    {
                        // Credits follow the same rule: credits of 0 are stored and come back as
                        // null.
                        _Credits = (c.GetInt("credits") == 0) ? null : c.GetInt("credits");
                    }
                    // With automatic login not allowed, the user blob is ignored and _UserInfo
                    // keeps its current value.
                    if (IsUserInfoStored())
                    {
                        // Check if for some reason we have a null user info (sigh)
                        if (c.IsNull("user"))
                        {
                            _UserInfo = null;
                            EvviRel.AppBase.Log.Logger.info("1. UserInfo = null!!!\n" + System.Environment.StackTrace);
                        }
                        else
                        {
                            byte[] buffer = null;
                            // Parse or cast errors are swallowed; _UserInfo then keeps its
                            // previous value.
                            try
                            {
                                buffer = c.GetBlob("user");
                                parseAndSetUserInfo(buffer);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    _Hash = c.GetLong("hash");
                }
            }
            finally
            {
                // The cursor is closed on every path, including when a read throws.
                if (c != null)
                    c.Close();
            }
        }
        /// <summary>
        /// Parses an xml byte buffer into an user info object
        /// </summary>
        /// <param name="buffer"></param>
        private void parseAndSetUserInfo(byte[] buffer)
        {
            using (MemoryStream stream = new MemoryStream(buffer))
            {
                // Build user info bean
                MUserInfo info = (MUserInfo)BeanParser.Parse(stream);
                _UserInfo = info;
                // Check if for some reason we have a null user info (sigh)
                if (info == null)
                {
                    EvviRel.AppBase.Log.Logger.info("1bis. UserInfo = null!!!\n" + System.Environment.StackTrace);
                }
            }
        }
        /// <summary>
        /// Stores the status into the database storage
        /// </summary>
        public void Store()
        {
            MLDatabase db = MLApplication.MLInstance.DB;
            try
            {
                db.StartTransaction();
                // Delete and insert share one transaction, so the table keeps exactly one row.
                db.ExecSql("delete from tbresourcestatusstorage");
                // A null calendar is written as 0; Load maps 0 back to null.
                int calendarId = _CurrentCalendarId.HasValue ? _CurrentCalendarId.Value : 0;
                IMCompiledStatement c = db.CompileSql("insert into tbresourcestatusstorage (status,substatus,tripstatus,currentcalendar_id,user,fullname,hash,credits) values (:status,:substatus,:tripstatus,:currentcalendar_id,:user,:fullname,:hash, :credits)");
                try
                {
                    c.BindLong(":hash", _Hash);
                    c.BindInt(":status", _Status);
                    c.BindInt(":substatus", _SubStatus);
                    c.BindInt(":tripstatus", _TripStatus);
                    c.BindInt(":currentcalendar_id", calendarId);
                    // A null name is written as an empty string, so after a reload FullName is ""
                    // rather than null.
                    c.BindString(":fullname", _FullName == null ? "" : _FullName);
                    // The user column is null unless automatic login is allowed and a user info is
                    // set.
                    c.BindNull(":user");
                    // Null credits are written as 0; Load maps 0 back to null.
                    c.BindInt(":credits", _Credits ?? 0);
                    if (IsUserInfoStored())
                    {
                        // Store serialized user info
                        if (_UserInfo == null)
                        {
                            c.BindNull(":user");
                        }
                        else
                        {
                            BeanSerializer s = new BeanSerializer();
                            using(MemoryStream stream = new MemoryStream())
                            {
                                // The user info is stored as the serialized bytes and parsed back
                                // by BeanParser in Load.
                                s.Serialize(_UserInfo,stream, SerlializationDestination.REST);
                                byte[] xml = stream.ToArray();
                                c.BindBlob(":user", xml);
                            }
                        }
                    }
                    c.ExecuteInsert();
                    db.CommitTransaction();
                }
                catch (Exception e)
                {
                    // Insert errors are logged and rolled back but not rethrown, so the caller
                    // cannot tell that nothing was stored.
                    EvviRel.AppBase.Log.Logger.error(e.Message);
                    EvviRel.AppBase.Log.Logger.error(e.StackTrace);
                    db.RollbackTransaction();
                }
                finally
                {
                    if (c != null)
                        c.Close();
                }
            }
            catch (Exception )
            {
                // This catch covers failures before the insert (starting the transaction, the
                // delete, compiling) and rethrows them.
                db.RollbackTransaction();
                throw;
            }
        }
        /// <summary>
        /// Sets the new status of the resource
        /// </summary>
        /// <param name="value">New status to be set</param>
        /// <param name="store">Store in the DB or not</param>
        public void SetStatus(int value, bool store)
        {
            _Status = value;
            if (_storageResourceStausEventNotification != null)
            {
                // The event is raised before storing, so handlers see the new value even if Store
                // fails.
                _storageResourceStausEventNotification.Raise(this, null,false);
            }
            if (store)
            {
                Store();
            }
        }
        /// <summary>
        /// Sets the new sub-status of the resource
        /// </summary>
        /// <param name="value">New status to be set</param>
        /// <param name="store">Store in the DB or not</param>
        public void SetSubStatus(int value, bool store)
        {
            _SubStatus = value;
            if (_storageResourceStausEventNotification != null)
            {
                _storageResourceStausEventNotification.Raise(this, null, false);
            }
            if (store)
            {
                Store();
            }
        }
        /// <summary>
        /// Sets the new full name of the resource
        /// </summary>
        /// <param name="value">New status to be set</param>
        /// <param name="store">Store in the DB or not</param>
        public void SetFullName(string value, bool store)
        {
            // Unlike status, no change event is raised for the name.
            _FullName = value;
            if (store)
            {
                Store();
            }
        }
        /// <summary>
        /// Sets the new trip status of the resource
        /// </summary>
        /// <param name="value">New status to be set</param>
        /// <param name="store">Store in the DB or not</param>
        /// <returns>True if different</returns>
        public bool SetTripStatus(int value, bool store)
        {
            // The comparison is made before the assignment. The result is returned whether or not
            // store is set, and no event is raised.
            bool changed = value != _TripStatus;
            _TripStatus = value;
            if (store)
            {
                Store();
            }
            return changed;
        }
        /// <summary>
        /// Sets the new hash of the resource
        /// </summary>
        /// <param name="value">New status to be set</param>
        /// <param name="store">Store in the DB or not</param>
        public void SetHash(long value, bool store)
        {
            _Hash = value;
            if (store)
            {
                Store();
            }
        }
        /// <summary>
        /// Sets the current calendar ID
        /// </summary>
        /// <param name="value">New value to be set, null if no work in progress</param>
        /// <param name="store">Store in the DB or not</param>
        public void SetCurrentCalendarId(int? value, bool store)
        {
            _CurrentCalendarId = value;
            if (_storageResourceStausEventNotification != null)
            {
                _storageResourceStausEventNotification.Raise(this, null, false);
            }
            if (store)
            {
                Store();
            }
        }
        /// <summary>
        /// Sets the user info bean
        /// </summary>
        /// <param name="value">New value to be set</param>
        /// <param name="store">Store in the DB or not</param>
        public void SetUserInfo(MUserInfo value, bool store)
        {
            // Log when a null user info is set
            if (value == null)
            {
                // A null user info is logged but still accepted and, with store set, written as a
                // null blob.
                EvviRel.AppBase.Log.Logger.info("3. UserInfo = null!!!\n" + System.Environment.StackTrace);
            }
            _UserInfo = value;
            if (store)
            {
                Store();
            }
        }
        /// <summary>
        /// Sets the current Credits
        /// </summary>
        /// <param name="value">New value to be set</param>
        /// <param name="store">Store in the DB or not</param>
        public void SetCredits(int? value, bool store)
        {
            _Credits = value;
            if (_storageResourceStausEventNotification != null)
            {
                _storageResourceStausEventNotification.Raise(this, null, false);
            }
            if (store)
            {
                Store();
            }
        }
    }
}
