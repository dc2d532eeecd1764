/*
 * Queues remote procedure calls, keeps the persisted ones in a local database, and runs one
 * background task that sends the head of the queue through the transport. That task moves between
 * Online, Offline and AuthenticationNeeded states, and it is set to Stopped when it exits. In the
 * Offline state it pings with a growing delay, and in the AuthenticationNeeded state it sends only
 * messages that carry their own credentials. A synchronous caller blocks on its message's own
 * event until the task answers it. An asynchronous result is delivered to a wrapped handler on a
 * new task. The lock on _queue guards the queue contents and is also the monitor that enqueuing
 * pulses to wake the task. The constructor restores persisted state, and Start must run before any
 * call is queued unless the application is offline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviRel.AppBase;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Utilities;
using MOT.Communication.Datatypes;
using MOT.Managers;
using MOT.Storage;
using MOT.Utils;

namespace MOT.Communication
{
    /// <summary>
    /// Implements ICommunicationMessageHandler itself, so the sending loop dispatches every message
    /// through its own SendMessage, which then picks either a registered handler or the transport.
    /// Status changes go through the base SetProperty.
    /// </summary>
    public class CommunicationManager : BindableBase, IDisposable, ICommunicationMessageHandler
    {
        /// <summary>
        /// Untyped form of a result callback; the result arrives as object and Wrapper&lt;T&gt;
        /// turns it back into the caller's type.
        /// </summary>
        public delegate void AsyncResultHandler(MRpcMessage msg, Object result, Exception exception);

        /// <summary>
        /// The sending task reads this value on every loop pass to choose whether to send, ping or
        /// wait for authentication.
        /// </summary>
        public enum ConnectionStatus
        {
            Online = 0x00,
            Offline,
            AuthenticationNeeded,
            Stopped,
        }

        /// <summary>
        /// Forced modes cancel the task's token and end the loop at its next check; graceful modes
        /// let it run until the queue is empty.
        /// </summary>
        public enum ShutdownType
        {
            None = 0x00,
            Graceful,
            Forced,
            /// <summary>
            /// Graceful, then the pending messages are dropped.
            /// </summary>
            SoftDestroyQueue,
            /// <summary>
            /// Forced, then the pending messages are dropped.
            /// </summary>
            ForcedDestroyQueue
        }

        /// <summary>
        /// Adapts a typed IAsyncResultHandler&lt;T&gt; to the untyped AsyncResultHandler delegate,
        /// so a CommMessage can hold the callback without knowing T.
        /// </summary>
        public class Wrapper<T>
        {
            public Wrapper() { }
            public Wrapper(IAsyncResultHandler<T> orig) { Original = orig; }

            public IAsyncResultHandler<T> Original { get; set; }
            public void AsyncResultHandler(MRpcMessage msg, Object result, Exception exception)
            {
                // A null result becomes default(T), for example null or zero; a non-null value of
                // another type makes this cast throw before the handler runs.
                T res = (result == null) ? default(T) : (T)result;
                Original.AsyncResultHandler(msg, res, exception);
            }
        }

        public delegate void CommunicationStatusHandler(ConnectionStatus status, int queueSize);
        public delegate void QueueSizeChangedHandler(Object sender, int newSize);

        /// <summary>
        /// The methods registered here bypass the transport in SendMessage. Dictionary.Add throws
        /// if the same method name is registered twice.
        /// </summary>
        public void RegisterMessageHandler(string methodName, ICommunicationMessageHandler mHnd)
        {
            RegisteredMessageHandlers.Add(methodName, mHnd);
        }
        public event QueueSizeChangedHandler QueueSizeChanged;

        /// <summary>
        /// None means no shutdown is pending. StopCommunicationThread sets it, and it is reset to
        /// None when the sending task exits.
        /// </summary>
        private ShutdownType _shutDownType = ShutdownType.None;
        /// <summary>
        /// Server codes that ReAuthenticate treats as a dead long token; either one leads to an
        /// error message and a logout.
        /// </summary>
        public const int MOTLongTokenExpiredExcCode = 20074;
        public const int MOTLongTokenExcCode = 20075;
        /// <summary>
        /// RetryCount is incremented before each send attempt, and a message whose count goes above
        /// this is dropped; counting from zero that allows two attempts.
        /// </summary>
        public const int MaxSendRetry = 2;

        /// <summary>
        /// Status values carried in MCommunicationResult. Cancelled results make synchronous calls
        /// return default(T) instead of throwing.
        /// </summary>
        private const int ResultSuccess = 0;
        private const int ResultNotOk = -1;
        private const int ResultCancelled = -3;
        /// <summary>
        /// A failure with this server code marks an expired session, unless the method is one of
        /// the login calls excluded in SessionExpired.
        /// </summary>
        private const int NotValidSessionServerCode = 2009;
        private const int TimeJumpedServerCode = 20051;
        /// <summary>
        /// Internal code the sending task throws to itself to leave its loop; the catch logs it as
        /// a graceful termination rather than an abnormal one.
        /// </summary>
        private const int ThreadShutDownCode = 8888;
        private const int PingTransactionTimeout = 10;
        private const int ConfirmLongSessionTransactionTimeout = 60;
        /// <summary>
        /// Wait slice in milliseconds for cancellable synchronous calls, so their token is checked
        /// about once a second.
        /// </summary>
        private const int ResponseWaitInterval = 1000;
        /// <summary>
        /// Reconnect delays are kept in seconds and capped at this value. They are multiplied by
        /// ReconnectTimeoutMultiplier to get the milliseconds passed to Monitor.Wait.
        /// </summary>
        private const double MaxReconnectTimeout = 30.0;
        private const int ReconnectTimeoutMultiplier = 1000;
        /// <summary>
        /// A message whose response reports a time jump is kept for resending until its jump count
        /// reaches this value.
        /// </summary>
        private const int TimeJumpsCountMax = 3;
        private const int ReloginWaitAfterUnknownError = 1000;

        /// <summary>
        /// Keyed by RPC method name; SendMessage looks each outgoing request up here before falling
        /// back to the transport.
        /// </summary>
        protected Dictionary<string, ICommunicationMessageHandler> RegisteredMessageHandlers = new Dictionary<string, ICommunicationMessageHandler>();

        // statusInfo must be persisted
        [TableName("tbcommstatus")]
        [AutoIncrementalId(true)]
        private sealed class CommunicationStatus
        {
            public long Id { get; set; }

            /// <summary>
            /// Set to a random value once, when a new status row is created, and then kept for the
            /// life of the row. Every queued request is stamped with it.
            /// </summary>
            [Column("guid")]
            public int LastGuid { get; private set; }
            /// <summary>
            /// Next message number to hand out; it is saved after each enqueue so numbering
            /// continues across restarts.
            /// </summary>
            [Column("msgcount")]
            public int LastMsgCounter { get; set; }

            public CommunicationStatus()
            {
                LastGuid = (new Random()).Next();
                LastMsgCounter = 0;
            }
        }

        /// <summary>
        /// One row per persisted message. It stores the whole CommMessage as a protected blob, and
        /// the row id becomes the message's CacheRecordId, which is later used to delete the row.
        /// </summary>
        [TableName("tbpendingmessages")]
        [AutoIncrementalId(true)]
        private sealed class DbMessage
        {
            public long Id { get; set; }

            [BlobSerialized(Protected = true)]
            public CommMessage Request { get; private set; }

            public DbMessage() { }
            public DbMessage(CommMessage msg) { Request = msg; }
        }

        /// <summary>
        /// Method name of the lightweight ping the sending task sends while Offline.
        /// </summary>
        public const string IsConnectionAvailable = "isConnectionAvailable";
        /// <summary>
        /// Last ping failure; it is compared with the next failure so that a repeated identical
        /// stack trace is logged only as a one-line message.
        /// </summary>
        protected Exception LastException;

        /// <summary>
        /// Ping backoff starts at 10 s and is multiplied by 1.01 after every failed ping, giving
        /// 10, 10.1, 10.201 and so on. It passes the 30 s cap after 111 failures.
        /// </summary>
        protected double BaseReconnectTimeout = 10.0;
        protected double ReconnectTimeoutFactor = 1.01;

        /// <summary>
        /// The head is the next message to send. Messages stay in the list while being sent and are
        /// removed only when handled, so the head is retried after a connection failure.
        /// </summary>
        protected readonly LinkedList<CommMessage> _queue = new LinkedList<CommMessage>();
        /// <summary>
        /// Loaded or created by RestoreFromCache in the constructor; every enqueue reads and
        /// advances it.
        /// </summary>
        private CommunicationStatus _statusInfo;
        /// <summary>
        /// Message persistence is locked on this object in some places; the enqueue path writes to
        /// it while holding the _queue lock.
        /// </summary>
        private readonly Database _commDb = new Database("communicationdb.database", DatabasePoolStategy.Single);

        /// <summary>
        /// Starts at double.MinValue so the first Online loop pass runs the clock measurement.
        /// After that it holds the value Measuring returns, and the check repeats once more than
        /// 600000 ms (10 minutes) have passed.
        /// </summary>
        private double lastTimeCheckJavaUTCMillis = double.MinValue;

        /// <summary>
        /// Once assigned, it is never cleared here, so Start returns early from then on.
        /// </summary>
        protected Task _commThread;
        /// <summary>
        /// Cancelled only by forced shutdowns. The loop checks it with
        /// ThrowIfCancellationRequested, and the resulting OperationCanceledException ends the task
        /// through its general catch.
        /// </summary>
        private CancellationTokenSource _cancelCommunicationToken;
        protected readonly ICommunicationTransport _ct;

        private ConnectionStatus _status = ConnectionStatus.Online;
        public const string StoreTempAttachmentKey = "StoreTempAttachment";

        /// <summary>
        /// Handles StoreTempAttachmentKey requests in place of the transport. Its
        /// UploaderCommunicationException makes handleSentMessage flush the whole queue.
        /// </summary>
        TempAttachmentUploaderHandler fileUploaderHandler = new TempAttachmentUploaderHandler();

        /// <summary>
        /// Messages persisted by an earlier run are already queued when the constructor returns,
        /// but nothing is sent until Start runs. A failure to read the cache propagates out of the
        /// constructor.
        /// </summary>
        public CommunicationManager(ICommunicationTransport ct)
        {
            _ct = ct;

            RegisterMessageHandler(StoreTempAttachmentKey, fileUploaderHandler);
            RestoreFromCache();
        }

        public int QueueSize { get { return _queue.Count; } }

        /// <summary>
        /// While true, the Online loop waits even when messages are queued; Activate clears it.
        /// </summary>
        private bool Suspended { get; set; }

        public ICommunicationTransport CommunicationTransport
        {
            get { return _ct; }
        }

        /// <summary>
        /// Set on every Status assignment, even when the value does not change;
        /// NotifySessionExpired ignores notifications older than this.
        /// </summary>
        private DateTime StatusChangeDT { get; set; }

        /// <summary>
        /// Does nothing when the task already exists, the application is offline, or a shutdown is
        /// pending, so it is safe to call repeatedly.
        /// </summary>
        public void Start(bool startSuspended)
        {
            // Check if the communication thread is already running
            if (_commThread != null)
                return;

            if (MLApplication.MLInstance.OfflineManager.IsOffline())
                return;

            if (IsShutDownInProgress())
                return;

            StartCommunicationThread(startSuspended);
        }

        #region Communication calls
        /// <summary>
        /// Queues through the application's MainCommunicationManager rather than necessarily this
        /// instance. The call is persisted, does not use default authentication, and is handled by
        /// the registered uploader rather than the transport.
        /// </summary>
        public void StoreTmpAttachAsynch<T>(IAsyncResultHandler<T> asyncResultHandler, int timeout, params object[] parameters)
        {
            MLApplication.MLInstance.MainCommunicationManager.ExecRpcAsynch<T>(StoreTempAttachmentKey,
               true, asyncResultHandler, timeout, false, parameters);
        }
        /// <summary>
        /// Returns at once. The typed handler is called later on a separate task with the result,
        /// or with an exception if the call failed.
        /// </summary>
        public void ExecRpcAsynch<T>(string methodName, bool motPersist, IAsyncResultHandler<T> asyncResultHandler, int timeout, bool defaultAuth, params object[] parameters)
        {
            if (asyncResultHandler == null)
                throw new Exception("AsyncErrorHandler must not be null");
            ExecRpc<T>(methodName, false, motPersist, false, asyncResultHandler, null, timeout, defaultAuth, parameters);
        }

        /// <summary>
        /// Waits like the typed overload and throws on failure, but discards the returned value.
        /// </summary>
        public void ExecRpcSynch(string methodName, int timeout, bool queueFirst, bool defaultAuth, params object[] parameters)
        {
            ExecRpc<object>(methodName, true, false, queueFirst, null, null, timeout, defaultAuth, parameters);
        }

        public T ExecRpcSynch<T>(string methodName, int timeout, bool queueFirst, bool defaultAuth, params object[] parameters)
        {
            return ExecRpc<T>(methodName, true, false, queueFirst, null, null, timeout, defaultAuth, parameters);

        }

        /// <summary>
        /// A supplied token both enables polling while waiting and travels with the request to the
        /// transport; cancelling it returns default(T).
        /// </summary>
        public T ExecCancellableRpcSynch<T>(string methodName, CancellationToken? ct, int timeout, bool queueFirst, bool defaultAuth, params object[] parameters)
        {
            return ExecRpc<T>(methodName, true, false, queueFirst, null, ct, timeout, defaultAuth, parameters);
        }

        /// <summary>
        /// Validates the application state, builds the request, and queues it through PushMessage.
        /// For synchronous calls it then blocks until the sending task sets the message's event,
        /// and maps the response to a value or an exception.
        /// </summary>
        private T ExecRpc<T>(String methodName, bool synch, bool motPersist, bool queueFirst, IAsyncResultHandler<T> asyncResultHandler, CancellationToken? ct, int timeout, bool defaultAuth, params object[] parameters)
        {
            // Depends only on whether a token was passed, not on whether it is already cancelled.
            bool cancellable = ct.HasValue;

            CommMessage msgToSend;
            try
            {
                if (MLApplication.MLInstance.ResourceModel == null)
                {
                    throw new CommunicationException("Unexpected null Resource model in MLApplication");
                }

                // Only synchronous calls are refused offline; asynchronous ones are still queued.
                if (synch && MLApplication.MLInstance.OfflineManager.IsOffline())
                    throw new Exception(MApplication.Translate("OfflineMode_SyncMessagesNotAllowed", "Offline mode, message cannot be sent"));

                // Without UserInfo, an asynchronous caller gets the error through its handler on
                // the calling thread and then also receives a SilentException. A synchronous
                // caller just gets default(T) and a log warning.
                if ((!defaultAuth) && (MLApplication.MLInstance.ResourceModel.UserInfo == null))
                {
                    if (asyncResultHandler != null)
                    {
                        AsyncResultHandler wrapper = new Wrapper<T>(asyncResultHandler).AsyncResultHandler;
                        wrapper(null, null, new CommunicationException(MApplication.Translate("UnexpectedUserInfo", "Unexpected null UserInfo in MLApplication")));
                        throw new SilentException(MApplication.Translate("UnexpectedUserInfoLogin", "Unexpected null UserInfo in MLApplication, if problem persist try to login again."));
                    }
                    else
                    {
                        Logger.warn("Unexpected null ResourceInfo in MLApplication");
                        return default(T);
                    }
                }

                // instantiate RpcMessage
                MRpcMessage rpc = new MRpcMessage() { Ui = MLApplication.MLInstance.ResourceModel.UserInfo,
                                            MethodName = methodName,
                                            ParamList = new List<object>(parameters),
                                            CreationDate = DateTime.Now,
                                            Cancellationtoken = ct
                };
                // PushMessage assigns the message number and persists the message before queueing
                // it, so a persistence error surfaces here.
                msgToSend = PushMessage(rpc, synch, motPersist, queueFirst, timeout, defaultAuth, cancellable, asyncResultHandler);
            }
            catch (Exception exc)
            {
                throw;
            }

            if (!synch)
                return default(T);
            if (msgToSend == null || msgToSend.ResponseEvent == null)
                throw new CommunicationException("Internal error: no event created");

            // Wait for response on the callback. 
            if (cancellable)
            {
                // Waking every second lets a cancellation return default(T). The message itself is
                // then removed by CleanSychronousMessages on the task's next pass.
                CancellationToken cancellation = ct.Value;

                while (!msgToSend.ResponseEvent.WaitOne(ResponseWaitInterval))
                {
                    if (cancellation.IsCancellationRequested)
                        return default(T);
                }

            }
            else
                msgToSend.ResponseEvent.WaitOne();

            // The response was set by whoever signalled the event: the sending task, a cleanup
            // routine, or a shutdown.
            MCommunicationResult result = msgToSend.Response;
            if (result == null)
            {
                if (msgToSend.Request != null)
                    Logger.error("Result == null, requested method: " + msgToSend.Request.MethodName);
                throw new CommunicationException("Result not received");
            }

            // Cancellations set by CleanSychronousMessages or SendMessage end here as default(T)
            // rather than as an exception.
            if (result.Status == ResultCancelled)
            {
                return default(T);
            }

            // The error mapping is checked in order. A string value becomes a
            // ServerCommunicationException with the server code, or GeneralErrorCode when the code
            // is 0. An Exception value is rethrown. Next comes the message's stored exception, and
            // last a generic error naming the method.
            if (result.Status != ResultSuccess)
            {
                //Throw exception inside the message
                if (result.Value is String)
                    throw new ServerCommunicationException(result.ServerCode == 0 ? CommunicationException.GeneralErrorCode : result.ServerCode, (String)result.Value);

                if (result.Value is Exception)
                    throw (Exception)result.Value;

                if (msgToSend.Exception != null)
                    throw msgToSend.Exception;

                String methName = "Unknown-unexpected";
                if (msgToSend.Request != null)
                    methName = msgToSend.Request.MethodName;
                throw new CommunicationException("Unknown problem for '" + methName + "'.");
            }

            object valueReturned = result.Value;
            // The raw value is converted before the cast, so the cast succeeds only if the
            // conversion produced a T.
            valueReturned = MOTypeConvert.ConvertToValidResult<T>(valueReturned);
            return (T)valueReturned;
        }

        #endregion

        /// <summary>
        /// Stamps the request with the current counter and guid, then advances the counter; a
        /// counter of 5 gives the request 5 and leaves 6. Callers hold the _queue lock and save
        /// _statusInfo afterwards.
        /// </summary>
        private void SetMessageNumberGuid( MRpcMessage rpc )
        {
            rpc.MsgCounter = _statusInfo.LastMsgCounter;
            rpc.Guid = _statusInfo.LastGuid;
            Logger.info("message counter for {0} set to {1}", rpc.MethodName, rpc.MsgCounter);
            _statusInfo.LastMsgCounter++;                        
        }

        /// <summary>
        /// Builds the CommMessage and, under the _queue lock, numbers it, persists it if asked, and
        /// inserts it at the head or tail. It then saves the counter, raises QueueSizeChanged and
        /// wakes the sending task.
        /// </summary>
        private CommMessage PushMessage<T>(MRpcMessage rpc, bool sync, bool motPersist, bool queueFirst, int timeout, bool defaultAuth, bool Cancellable, IAsyncResultHandler<T> asyncResultHandler)
        {
            Logger.info($":: Communication Manager: enqueue message {rpc.MethodName}" +
                $"  Sync:{sync} Cancellable:{Cancellable} Persist:{motPersist} timeout: {timeout}");

            // Because && binds tighter than ||, this reads: no task, or a task neither Running nor
            // WaitingToRun. In that case it throws unless the application is offline.
            if (_commThread == null || _commThread.Status != TaskStatus.Running && _commThread.Status != TaskStatus.WaitingToRun)
            {
                if (!MLApplication.MLInstance.OfflineManager.IsOffline())
                    throw new CommunicationManagerException(CommunicationManagerException.CommunicationManagerNotRunningExc,
                            MApplication.Translate("CommuicationNotRunning", "Communication Thread is not running."));
            }

            // While authentication is needed, only synchronous calls placed at the head, such as a
            // login, are accepted; all other synchronous calls are refused.
            if (Status == ConnectionStatus.AuthenticationNeeded && sync)
            {
                if (!queueFirst)
                    throw new SilentException(MApplication.Translate("Authentication_needed", "Authentication needed"));
            }

            // Only synchronous messages get a ResponseEvent; asynchronous ones are answered
            // through AsyncResultHandler instead.
            CommMessage msg = new CommMessage()
            {
                Request = rpc,
                Synchronous = sync, MotPersit = motPersist,
                ResponseEvent = (sync ? new AutoResetEvent(false) : null), Response = null,
                TxTimeout = timeout, DefaultAuth = defaultAuth, Cancellable = Cancellable
            };

            if (asyncResultHandler != null)
            {
                msg.AsyncResultHandler = new AsyncResultHandler(new Wrapper<T>(asyncResultHandler).AsyncResultHandler);
            }

            lock (_queue)
            {
                SetMessageNumberGuid(rpc);
                // Persisting happens before insertion, so a database error throws here and the
                // message never enters the queue, although the in-memory counter has already
                // advanced.
                if (motPersist)
                {
                    try
                    {
                        DbMessage dbMsg = new DbMessage(msg);
                        lock (_commDb)
                        {
                            _commDb.Create(dbMsg, false);
                            msg.CacheRecordId = dbMsg.Id;
                        }
                    }
                    catch (Exception exc)
                    {
                        throw new Exception("Problem persisting communication message: " + exc.Message, exc);
                    }
                }

                // The new head takes the current counter and every queued message is renumbered
                // after it in queue order. With #3 and #4 queued and counter 5, the head gets 5
                // and the others become 6 and 7. Persisted rows are rewritten so a restart keeps
                // these numbers.
                if (queueFirst)
                {
                    Logger.info("enqueue {0} first, updating other enqueued messages", rpc.MethodName);
                    foreach (CommMessage msgToUpdate in _queue)
                    {
                        SetMessageNumberGuid(msgToUpdate.Request);
                        DbMessage dbMsg = new DbMessage(msgToUpdate);
                        // Copying the existing row id makes Update overwrite that message's row
                        // instead of targeting a new one.
                        dbMsg.Id = msgToUpdate.CacheRecordId;
                        if (msgToUpdate.MotPersit)
                        {
                            _commDb.Update(dbMsg); //Update queue persisted messages with MSG counter
                        }
                    }

                    _queue.AddFirst(msg);
                }
                else
                    _queue.AddLast(msg);

                // Saving the status row on every enqueue keeps the counter ahead of all numbers
                // already issued if the process restarts.
                _commDb.Update(_statusInfo);

                logQueue();

                if (QueueSizeChanged != null)
                    QueueSizeChanged(this, _queue.Count);

                // Wakes the sending task if it is in Monitor.Wait on _queue, so a new message ends
                // an idle or backoff wait early.
                Monitor.PulseAll(_queue);
            }

            return msg;
        }

        /// <summary>
        /// Writes a single log entry with one indented line per queued message, showing its method,
        /// number, mode, creation date and flags.
        /// </summary>
        void logQueue()
        {
            string queuedMess = $"\n\t\t\t\t" + $":: Communication manager Queue size ({_queue.Count}) ";
            foreach (var msgPend in _queue)
            {
                if (msgPend != null && msgPend.Request != null)
                {
                    queuedMess += $"\n\t\t\t\t" + $":: {msgPend.Request.MethodName} - #{msgPend.Request.MsgCounter}  Sync:{msgPend.Synchronous}  CreationDate:{msgPend.Request.CreationDate} Persist:{msgPend.MotPersit} Cancellable:{msgPend.Cancellable}";
                }
            }
            Logger.info( queuedMess );
        }

        /// <summary>
        /// Makes sure the tables exist, then loads the status row and all pending rows, appending
        /// restored messages to the queue in the order the query returns them. If reading fails,
        /// every pending row is deleted, an error is shown, and the exception is rethrown.
        /// </summary>
        private void RestoreFromCache()
        {
            CreateDb();

            Logger.info(":: Restore communication messages. ThreadID " + MApplication.Instance.Platform.CurrentThreadId);
            List<CommunicationStatus> listCommStatus;
            List<CommMessage> listCommMessage;
            try
            {
                // Up to 100 status rows are read, but only the first is used.
                listCommStatus = _commDb.ExecuteQuery<CommunicationStatus>("select * from tbcommstatus", 100);
                List<DbMessage> dbMessages = _commDb.ExecuteQuery<DbMessage>("select * from tbpendingmessages", int.MaxValue);
                listCommMessage = new List<CommMessage>();
                foreach (DbMessage msg in dbMessages)
                {
                    if (msg == null)
                        Logger.error("error while recovering messages, message is null!!!");
                    else if (msg.Request == null)
                        Logger.error("error while recovering messages, Message request is null, skip message {0}!!!", msg.Id);
                    else
                    {
                        // The row id is written back into the message because handleMessage and
                        // UserInfoUpdated delete persisted rows by CacheRecordId.
                        msg.Request.CacheRecordId = msg.Id;
                        listCommMessage.Add(msg.Request);
                        Logger.info("restored message {0}: {1}", msg.Request.Request?.MsgCounter, msg.Request.Request?.MethodName);
                    }
                }
            }
            catch (Exception exc)
            {
                _commDb.ExecSql("delete from tbpendingmessages");
                Logger.warn("pending messages deleted");
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exc.Message, MessageType.Error);
                throw;
            }

            // With no status row, a new one is created with a random guid and counter 0, so
            // message numbering restarts.
            _statusInfo = listCommStatus != null && listCommStatus.Count > 0 ? listCommStatus[0] : null;
            if (_statusInfo == null)
            {
                _statusInfo = new CommunicationStatus();
                _commDb.Create(_statusInfo, false);
            }

            // With nothing restored, it returns without raising QueueSizeChanged or pulsing the
            // monitor.
            if (!listCommMessage.Any())
                return; 

            lock (_queue)
            {
                foreach (var commMsg in listCommMessage) 
                    _queue.AddLast( commMsg);

                if (QueueSizeChanged != null)
                    QueueSizeChanged(this, _queue.Count);
                Monitor.PulseAll(_queue);
            }
            Logger.info(":: Recover completed");
            logQueue();
        }

        public void Activate()
        {
            Suspended = false;
        }

        public bool IsShutDownInProgress()
        {
            return _shutDownType != ShutdownType.None;
        }

        /// <summary>
        /// Creates the task and its token source and sets the initial Status from the current
        /// session token before starting. The token given to the Task constructor does not stop a
        /// running body; the loop checks the token itself.
        /// </summary>
        private void StartCommunicationThread(bool startSuspended)
        {
            if (IsShutDownInProgress())
                throw new CommunicationException(MApplication.Translate("CommunicationShutDownInProgess", "ShutDown in progress"));

            if (_commThread != null)
                throw new CommunicationException(MApplication.Translate("CommunicationAlreadyRunning", "Communication thread already running"));

            _cancelCommunicationToken = new CancellationTokenSource();
            _commThread = new Task(ThreadProc, _cancelCommunicationToken.Token);

            MUserInfo userInfo = MLApplication.MLInstance.ResourceModel.UserInfo;
            // A missing user or an empty session token starts in AuthenticationNeeded, so only
            // self-authenticating head messages are sent until UserInfoUpdated supplies a token.
            Status = (userInfo == null || String.IsNullOrEmpty(userInfo.SessionToken)) ? ConnectionStatus.AuthenticationNeeded : ConnectionStatus.Online;
            Suspended = startSuspended;
            _commThread.Start();
        }

        /// <summary>
        /// Always records the shutdown type. Only while the task is Running does it cancel the
        /// token for forced types, reset the clock adjustment, and fail every waiting synchronous
        /// call. Graceful types are then completed by the loop once the queue is empty.
        /// </summary>
        public void StopCommunicationThread(ShutdownType type)
        {
            _shutDownType = type;
            if (_commThread != null && _commThread.Status == TaskStatus.Running)
            {
                if (type == ShutdownType.Forced || type == ShutdownType.ForcedDestroyQueue)
                {
                    _cancelCommunicationToken.Cancel();
                }

                ClientServerDateTimeAdjustment.Reset();

                RemoveSychronousMessages("Communication Stopped", null, false);
            }
        }

        /// <summary>
        /// Each pass does the following in order. It drops cancelled synchronous messages, checks
        /// for shutdown, and re-measures the clock when due. Then it pings when Offline, tries head
        /// messages when AuthenticationNeeded, and sends the head when Online. The loop ends only
        /// through an exception, after which the task marks itself Stopped and handles the leftover
        /// queue.
        /// </summary>
        private void ThreadProc()
        {
            Thread.CurrentThread.Name = "CommThread";
            // Kept per task run and reset to the base value after a successful ping.
            double ReconnectTimeout = BaseReconnectTimeout;

            try
            {
                while (true)
                {
                    CleanSychronousMessages();
                    // Forced modes end the loop immediately; graceful modes end it only once the
                    // queue is empty.
                    if (_shutDownType == ShutdownType.Forced || _shutDownType == ShutdownType.ForcedDestroyQueue ||
                        (_queue.Count == 0 && (_shutDownType == ShutdownType.Graceful || _shutDownType == ShutdownType.SoftDestroyQueue)))
                    {
                        // if shut down is in place then throw an exception to handle the graceful closure of the thread.
                        throw new CommunicationException(ThreadShutDownCode, "Shutdown");
                    }

                    if (Status == ConnectionStatus.Online && DateTimeUtils.ToJavaMillis(DateTime.Now) - lastTimeCheckJavaUTCMillis > 600000)
                    {
                        try
                        {
                            lastTimeCheckJavaUTCMillis = ClientTimeManager.Measuring(_ct);
                        }
                        catch (Exception e)
                        {
                            Logger.error(e);
                        }

                    }

                    if (Status == ConnectionStatus.Offline) // Try to ping
                    {
                        try
                        {
                            // The ping goes straight to the transport, not through the queue. A
                            // non-success result is turned into an exception carrying its value as
                            // a string.
                            MCommunicationResult result = (MCommunicationResult)_ct.SendRpcRequest(new MRpcMessage() { MethodName = IsConnectionAvailable }, null, PingTransactionTimeout);
                            if (result.Status != ResultSuccess)
                                throw new Exception((String)result.Value);

                            Logger.info("Ping OK.");

                            LastException = null;
                            ReconnectTimeout = BaseReconnectTimeout;
                            Status = ConnectionStatus.Online;
                        }
                        catch (Exception exc)
                        {
                            if (LastException == null ||
                                LastException.GetType() != exc.GetType() ||
                                !LastException.StackTrace.Equals(exc.StackTrace))
                            {
                                // Show the full exception's stack trace.
                                Logger.error("Ping failed");
                                Logger.error(exc);
                            }
                            else
                            {
                                // Show only the exception's message.
                                Logger.error("Ping failed: " + exc.Message);
                            }

                            LastException = exc;

                            // While the connection is down, synchronous callers are released with
                            // an error after every failed ping; asynchronous messages stay queued.
                            RemoveSychronousMessages(MApplication.Translate("No_connection_available", "No connection available!"), null, false);

                            // CommThreadMustDie is the one ping failure that ends the task instead
                            // of retrying.
                            if (exc is CommunicationException && ((CommunicationException)exc).Code == CommunicationException.CommThreadMustDie)
                            {
                                throw;
                            }

                            // Monitor.Wait releases the lock and returns early if PushMessage
                            // pulses. The cast applies before the multiplication, so a delay of
                            // 10.201 becomes 10 and then 10000 ms.
                            lock (_queue)
                            {
                                if (ReconnectTimeout > MaxReconnectTimeout)
                                    ReconnectTimeout = MaxReconnectTimeout;

                                Monitor.Wait(_queue, (int)ReconnectTimeout * ReconnectTimeoutMultiplier);

                                Logger.error($"Ping failed retry after: {ReconnectTimeout}");

                                _cancelCommunicationToken.Token.ThrowIfCancellationRequested();
                            }

                            // The delay grows only after the wait, so the first retry uses the
                            // base 10 s.
                            ReconnectTimeout *= ReconnectTimeoutFactor;
                        }
                    }

                    // SendMessage runs while the _queue lock is held, so enqueuing callers block
                    // for the whole send.
                    if (Status == ConnectionStatus.AuthenticationNeeded)
                    {
                        lock (_queue)
                        {
                            _cancelCommunicationToken.Token.ThrowIfCancellationRequested();

                        // If the first message of the queue must be run with default authentication (login request)
                        // or if the userinfo is null or has a password then authentication will not be needed in sendmessage.
                        if (_queue.First != null &&
                                (_queue.First.Value.DefaultAuth ||
                                _queue.First.Value.Request.Ui == null ||
                                !String.IsNullOrEmpty(_queue.First.Value.Request.Ui.Password) ||
                                !String.IsNullOrEmpty(_queue.First.Value.Request.Ui.SessionToken)))
                            {
                                var msg = _queue.First();
                                ((ICommunicationMessageHandler)this).SendMessage(msg);
                            }

                            else Monitor.Wait(_queue, 1000);
                        }
                    }

                    // The head is peeked under the lock and sent outside it; it is removed later
                    // by handleMessage.
                    if (Status == ConnectionStatus.Online)
                    {
                        CommMessage msg;
                        lock (_queue)
                        {
                            CleanSychronousMessages();
                            _cancelCommunicationToken.Token.ThrowIfCancellationRequested();

                            // Shutdown exits here whenever the queue is empty or the task is
                            // suspended. Otherwise the task waits up to 1 s at a time for a pulse.
                            while (_queue.Count == 0 || Suspended)
                            {
                                if (Suspended)
                                    Logger.info("COMMUNICATION THREAD IS SUSPENDED!!");
                                if (_shutDownType != ShutdownType.None)
                                {
                                    // If a shut down is requested and there are no pending messages, then the thread is stopped
                                    throw new CommunicationException(ThreadShutDownCode, "Shutdown");
                                }

                                Monitor.Wait(_queue, 1000);
                                _cancelCommunicationToken.Token.ThrowIfCancellationRequested();
                            }

                            // Status can change while waiting in monitor.Wait
                            if (Status != ConnectionStatus.Online)
                                continue;
                            msg = _queue.First();
                        }

                        // Messages for which IsPersistentAsynchronous is true never consume
                        // retries, so they are never dropped by the retry limit.
                        if (!msg.IsPersistentAsynchronous())
                            msg.RetryCount++;

                        // A dropped message gets a ResultNotOk "Too many retries" response. It is
                        // then finished as if answered: its handler runs, its waiter is released
                        // and its row is deleted.
                        if (msg.RetryCount > MaxSendRetry)
                        {
                            msg.Response = new MCommunicationResult() { Status = ResultNotOk, Value = MApplication.Translate("Too_many_retries", "Too many retries") };
                            handleMessage(msg, true);

                            Logger.warn("Too many retries, request '" + msg.Request.MethodName + "' dropped");
                            continue;
                        }

                        ((ICommunicationMessageHandler)this).SendMessage(msg);
                    }

                }
            }
            catch (CommunicationException commExc)
            {
                // Only the internal shutdown code counts as graceful; other communication errors
                // and all other exceptions, cancellation included, are logged as abnormal.
                if (commExc.Code == ThreadShutDownCode)
                {
                    Logger.error("Gracefull Communication Thread termination");
                }
                else
                {
                    Logger.error("Abnormal Communication Thread termination");
                    Logger.error(commExc);
                }
            }
            catch (Exception exc)
            {
                Logger.error("Abnormal Communication Thread termination");
                Logger.error(exc);
            }

            // destroyQueue is read before the shutdown type is reset to None, so it still reflects
            // the requested shutdown.
            Status = ConnectionStatus.Stopped;
            bool destroyQueue = _shutDownType == ShutdownType.SoftDestroyQueue || _shutDownType == ShutdownType.ForcedDestroyQueue;
            _shutDownType = ShutdownType.None;

            if (_queue.Count > 0)
            {
                // Remaining synchronous waiters are released with an error; this also clears the
                // password on every queued request.
                RemoveSychronousMessages("Abnormal communication thread termination");
            }

            // Only the DestroyQueue modes clear the in-memory queue and all persisted rows; other
            // modes keep persisted messages for the next run.
            if (destroyQueue)
            {
                lock (_queue)
                {
                    _queue.Clear();
                    _commDb.ExecSql("delete from tbpendingmessages");
                }
            }
        }

        /// <summary>
        /// Sends one message through its registered handler or the transport, and turns
        /// cancellation and upload failures into responses before handing off to handleSentMessage.
        /// Any other CommunicationException sets Offline and leaves the message queued for another
        /// attempt after a ping.
        /// </summary>
        void ICommunicationMessageHandler.SendMessage(CommMessage msg)
        {
            try
            {
                msg.Request.SendDate = DateTime.Now;

                try
                {
                    ICommunicationMessageHandler handler = this;
                    msg.Exception = null;
                    // TryGetValue sets handler to null on a miss, so the transport branch is used
                    // for every method not registered.
                    if (RegisteredMessageHandlers.TryGetValue(msg.Request.MethodName, out handler))
                    {
                        handler.SendMessage(msg);
                    }
                    else
                    {
                        msg.Response = (MCommunicationResult)_ct.SendRpcRequest(msg.Request, msg.Request.Cancellationtoken, msg.TxTimeout);
                    }


                }
                catch (TaskCanceledException operationCancelled)
                {
                    // A cancelled transport task becomes a ResultCancelled response rather than a
                    // connection failure.
                    msg.Response = new MCommunicationResult();
                    msg.Response.Status = ResultCancelled;
                    msg.Exception = operationCancelled;
                    Logger.error(operationCancelled);
                }
                catch (UploaderCommunicationException uploadCommExc)
                {
                    // Upload failures are answered with ResultNotOk here, and handleSentMessage
                    // then flushes the whole queue.
                    msg.Response = new MCommunicationResult();
                    msg.Response.Status = ResultNotOk;
                    msg.Exception = uploadCommExc;
                    Logger.error(uploadCommExc);
                }
                catch (CommunicationException commExc)
                {
                    // A communication error raised while the request's token is cancelled counts
                    // as a cancellation; otherwise it is rethrown to the outer catch and the
                    // connection is treated as lost.
                    if (msg.Request.Cancellationtoken.HasValue)
                    {
                        if (msg.Request.Cancellationtoken.Value.IsCancellationRequested)
                        {
                            msg.Response = new MCommunicationResult();
                            msg.Response.Status = ResultCancelled;
                            msg.Exception = new TaskCanceledException();
                            Logger.error(commExc);
                        }
                        else
                            throw;
                    }
                    else
                        throw;
                }
                    
                handleSentMessage(msg);
            }
            catch (CommunicationException commExc)
            {
                // The message keeps its place at the head with no response; a synchronous caller
                // is released only when the next ping fails or the message is finished.
                Status = ConnectionStatus.Offline;
                msg.Exception = commExc;
                if (commExc.Code == CommunicationException.CommThreadMustDie)
                {
                    // informs the communication manager that the connection is closed.
                    throw;
                }

                Logger.error(commExc);
            }
        }

        /// <summary>
        /// After an upload failure, every queued message is finished with whatever response it has,
        /// and a full synchronization is posted to the UI thread. Otherwise only this message is
        /// handled. The while loop ends because each call removes the current head.
        /// </summary>
        private void handleSentMessage(CommMessage msg)
        {
            if (msg?.Exception is UploaderCommunicationException)
            {
                lock (_queue)
                {
                    while (_queue.Any())
                    {
                        handleMessage(_queue.First(), true);
                    }
                }

                MApplication.Instance.PostponeExecuteInUI(() => MLApplication.MLInstance.ForceSynchronize(null), null);

                return;
            }
            handleMessage(msg, false);
        }

        /// <summary>
        /// This function clears the given communication message stating the specific code used       
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="remove"></param>
        private void handleMessage(CommMessage msg, bool remove)
        {
            if (!remove)
            {

                // Counting from zero, the first two time jumps keep the message for resending, and
                // the third lets it finish with its error. Decrementing RetryCount keeps those
                // resends from using up MaxSendRetry.
                if (MotTimeJumped(msg))
                {
                    msg.TimeJumpsCount++;
                    if (msg.TimeJumpsCount < TimeJumpsCountMax)
                    {
                        if (msg.RetryCount > 0)
                            msg.RetryCount--;
                        return;
                    }
                }

                // On an expired session the message is kept so it can be resent after
                // re-authentication, which starts only when a session token or a long-token login
                // exists; without one the message ends with its failure.
                if (SessionExpired(msg)
                    && (!string.IsNullOrEmpty(MLApplication.MLInstance.ResourceModel.UserInfo?.SessionToken)
                        || MLApplication.MLInstance.IsResLoggedWithLongToken()))
                {
                    // Undoing the retry increment means a session expiry never uses up retries;
                    // the clamp keeps the count from going below zero.
                    msg.RetryCount--;
                    if (msg.RetryCount < 0)
                        msg.RetryCount = 0;

                    OnSessionExpired();

                    return;
                }
            }

            // The asynchronous handler is scheduled before the waiter is released and before the
            // message leaves the queue.
            if (!msg.Synchronous)
            {
                handleAsynchronous(msg);
            }

            if (msg.ResponseEvent != null)
                msg.ResponseEvent.Set();

            lock (_queue)
            {
                // Removing a message that is no longer in the list, for example one a cleanup
                // already took out, does nothing.
                _queue.Remove(msg);
                if (QueueSizeChanged != null)
                    QueueSizeChanged(this, _queue.Count);
            }

            if (msg.MotPersit)
            {
                lock (_commDb)
                {
                    // Persisted rows are deleted by the id recorded when the message was created
                    // or restored.
                    _commDb.ExecSql("delete from tbpendingmessages where id=" + msg.CacheRecordId);
                }
            }

            // Cleared so a stale exception is not carried into any later use of the message.
            msg.Exception = null;
        }

        /// <summary>
        /// Called when the user info changes. Without a session token it only moves Online to
        /// AuthenticationNeeded. With one, it drops queued messages of a different user, gives the
        /// new token to the rest, and recomputes Status unless the state is Offline or Stopped.
        /// </summary>
        public void UserInfoUpdated()
        {
            MUserInfo userInfo = MLApplication.MLInstance.ResourceModel.UserInfo;
            if (String.IsNullOrEmpty(userInfo?.SessionToken))
            {
                // If it's going to be offline shouldn't change the status.
                if (Status == ConnectionStatus.Online)
                    Status = ConnectionStatus.AuthenticationNeeded;
                return;
            }

            lock (_queue)
            {
                int countBefore = _queue.Count;
                // Walking from the tail by index keeps positions valid as messages are removed;
                // each ElementAt walks the linked list from its start.
                for (int i = countBefore - 1; i >= 0; i--)
                {
                    CommMessage commMsg = _queue.ElementAt(i);
                    // When the new username is empty, no message is dropped and every message just
                    // receives the token.
                    if (!string.IsNullOrEmpty(userInfo.Username))
                    {
                        // Names are compared trimmed and case-insensitively, so a queued name that
                        // differs only in case or surrounding spaces still counts as the same
                        // user.
                        if (!String.Equals(commMsg.Request.Ui.Username?.Trim(), userInfo.Username.Trim(),
                            StringComparison.CurrentCultureIgnoreCase))
                        {
                            Logger.warn("User changed, new username {0}", userInfo.Username);
                            Logger.warn("pending message {0} of user {1} removed", commMsg.Request.MethodName, commMsg.Request.Ui.Username);

                            _queue.Remove(commMsg);
                            if (commMsg.MotPersit)
                            {
                                lock (_commDb)
                                {
                                    _commDb.ExecSql("delete from tbpendingmessages where id=" + commMsg.CacheRecordId);
                                }
                            }
                            // Only dropped messages are disposed; kept messages continue with the
                            // new token.
                            commMsg.Dispose();
                            continue;
                        }
                    }
                    commMsg.Request.Ui.SessionToken = userInfo.SessionToken;
                }

                if (_queue.Count != countBefore && QueueSizeChanged != null)
                    QueueSizeChanged(this, _queue.Count);
            }

            if (Status == ConnectionStatus.AuthenticationNeeded || Status == ConnectionStatus.Online)
                Status = String.IsNullOrEmpty(userInfo.SessionToken) ? ConnectionStatus.AuthenticationNeeded : ConnectionStatus.Online;
        }

        /// <summary>
        /// This function evaluates if the session has been expired 
        /// </summary>
        /// <param name="msg"></param>
        /// <returns><true> if the session has expired, otherwise <false></returns>
        protected virtual bool SessionExpired(CommMessage msg)
        {
            return "switchUser" != msg.Request.MethodName
                   && "getProfiles" != msg.Request.MethodName
                   && "getProfilesAndCreateSession" != msg.Request.MethodName
                   && "doLogin" != msg.Request.MethodName
                   && msg.Response != null
                   && msg.Response.Status == ResultNotOk
                   && msg.Response.ServerCode == NotValidSessionServerCode;
        }

        /// <summary>
        /// True when the server rejected the request with the time-jump code.
        /// </summary>
        private bool MotTimeJumped(CommMessage msg)
        {
            return msg.Response != null
                   && msg.Response.Status == ResultNotOk
                   && msg.Response.ServerCode == TimeJumpedServerCode;
        }


        /// <summary>
        /// This function authenticates the user after the session expired
        /// </summary>
        /// <param name="errorMsg"></param>
        protected virtual void AuthenticateUser(string errorMsg = null)
        {
            MLApplication.MLInstance.AuthenticateUserOnSessionExpired(_queue.Count, errorMsg);
        }

        /// <summary>
        /// This function handles the session expired
        /// </summary>
        private void OnSessionExpired()
        {
            string authNeededString = MApplication.Translate("Authentication_needed", "Authentication needed");

            lock (_queue)
            {
                //Remove synchronous messages, UI is waiting for their response
                RemoveSychronousMessages(authNeededString, new SilentException(authNeededString), true);

                ClientServerDateTimeAdjustment.Reset();

                Status = ConnectionStatus.AuthenticationNeeded;
            }

            AuthenticateUser();
        }

        /// <summary>
        /// Ignored when authentication is already needed, or when the notification predates the
        /// last Status assignment.
        /// </summary>
        public void NotifySessionExpired(DateTime notificationDT)
        {
            if (Status == ConnectionStatus.AuthenticationNeeded)
                return;
            if (notificationDT < StatusChangeDT)
                return; // The notification is out of date.
            OnSessionExpired();
        }

        /// <summary>
        /// Returns to Online without new credentials, first asking the offline manager to recover
        /// if it is mid-transition.
        /// </summary>
        public void PostponeAuthentication()
        {
            if (Status != ConnectionStatus.AuthenticationNeeded)
            {
                Logger.warn("no authentication needed");
                return;
            }

            if (MLApplication.MLInstance.OfflineManager.InTransition)
                MLApplication.MLInstance.OfflineManager.RecoverFromError();

            Status = ConnectionStatus.Online;
        }

        public event CommunicationStatusHandler CommunicationStatusChanged;
        /// <summary>
        /// The setter stamps StatusChangeDT and raises CommunicationStatusChanged on every
        /// assignment, before the stored value changes. Only a real change is logged and stored
        /// through SetProperty.
        /// </summary>
        public ConnectionStatus Status
        {
            get { return _status; }
            set
            {
                StatusChangeDT = System.DateTime.Now;
                if (CommunicationStatusChanged != null)
                    CommunicationStatusChanged(value, _queue.Count);

                if (_status == value)
                    return;

                Logger.info("Communication status changed from :" + _status.ToString() + " to " + value.ToString());

                SetProperty(ref _status, value);
            }
        }

        /// <summary>
        /// True only in the two states where the sending task is working toward sending;
        /// AuthenticationNeeded and Stopped are both inactive.
        /// </summary>
        public bool Active
        {
            get
            {
                return this.Status == ConnectionStatus.Online || this.Status == ConnectionStatus.Offline;
            }
        }

        /// <summary>
        /// Reads _statusInfo, which the constructor always sets.
        /// </summary>
        public int CommunicationGuid
        {
            get { return _statusInfo.LastGuid; }
        }

        /// <summary>
        /// Creates a login request message. In this case, the sessiontoken must not be used.
        /// </summary>
        /// <returns></returns>
        protected virtual MLoginRequest CreateLoginRequest()
        {
            return new MLoginRequest
            {
                Username = MLApplication.MLInstance.ResourceModel.UserInfo.Username,
                MotTime = DateTime.Now,
                Token = LongSessionTokenStorage.Instance.GetLongToken(),
                Guid = MLApplication.MLInstance.DeviceGuid,
                AppInfo = MLApplication.MLInstance.GetApplicationInfo()
            };
        }

        /// <summary>
        /// Re-authenticates the user by sending a prelogin command as if the communication was starting from scratch.
        /// </summary>
        /// <returns>The new session token if it was succesfull; otherwise, null.</returns>
        public virtual string ReAuthenticate()
        {
            MUserInfo userInfo = MLApplication.MLInstance.ResourceModel.UserInfo;
            userInfo.Username = MLApplication.MLInstance.ResourceModel.UserInfo.Username;
            userInfo.SessionToken = null;
            userInfo.Password = null;

            MCommunicationResult result = null;
            try
            {
                MLoginRequest loginRequest = CreateLoginRequest();
                userInfo.Username = loginRequest.Username;

                result = (MCommunicationResult)_ct.SendRpcRequest(new MRpcMessage
                {
                    MethodName = "doPrelogin",
                    ParamList = new List<object> { loginRequest },
                    Ui = userInfo
                }, null, PingTransactionTimeout);
                // A missing result or a failed status is turned into a CommunicationException so
                // that the catch below handles it.
                if (result == null)
                    throw new CommunicationException();

                if (result.Status != ResultSuccess)
                    throw new CommunicationException(result.ServerCode, (String)result.Value);

                MLongLoginInfo loginInfo = (MLongLoginInfo)result.Value;

                MUserInfo uinfo = MLApplication.MLInstance.ResourceModel.UserInfo;
                uinfo.SessionToken = loginInfo.SessionToken;
                // The new session token is written back into the application's user info before
                // the long token is confirmed.
                MLApplication.MLInstance.ResourceModel.SetUserInfo(uinfo, false);

                // Replace long session token
                LongSessionTokenStorage.Instance.ReplaceLongTokenAndExpire(loginInfo.NewLongToken, loginInfo.NewLongTokenExpires.Value);

                // Confirm long session token
                var confirmLongSessionRequest = new MConfirmLongSessionRequest
                {
                    Guid = MLApplication.MLInstance.DeviceGuid,
                };

                MCommunicationResult confirmResult = (MCommunicationResult)_ct.SendRpcRequest(new MRpcMessage
                {
                    MethodName = "confirmLongToken",
                    ParamList = new List<object> { confirmLongSessionRequest },
                    Ui = uinfo
                }, null, ConfirmLongSessionTransactionTimeout);
                if (confirmResult == null)
                    throw new CommunicationException();

                if (confirmResult.Status != ResultSuccess)
                    throw new CommunicationException(confirmResult.ServerCode, (String)confirmResult.Value);

                return loginInfo.SessionToken;
            }
            catch (Exception e)
            {
                CommunicationException commException = e as CommunicationException;
                Logger.error($"ReAuthentication failed: '{e?.Message}' - [CODE: '{commException?.Code}']");

                // Do not change to offline if the message never arrives to the server. 
                if (commException != null && result == null)
                    Status = ConnectionStatus.Offline;

                // If the long token has expired or another problem ocurred, then the user must login again.
                if ((commException?.Code == MOTLongTokenExcCode) || (commException?.Code == MOTLongTokenExpiredExcCode))
                {
                    MLApplication.MLInstance.PostponeExecuteInUI(() =>
                    {
                        // Let's show the message received from the server.
                        MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), e.Message, MessageType.Error);
                        MLApplication.MLInstance.Logout();
                    }, null);
                }
                else
                {
                    if (commException?.Code != ResultNotOk) 
                        Logger.warn($"Unexpected Error Code: '{commException?.Code}'");
                    // Blocks the caller for up to ReloginWaitAfterUnknownError ms, or until the
                    // sending task ends, before null is returned.
                    _commThread.Wait(ReloginWaitAfterUnknownError);
                }
            }

            return null;
        }

        /// <summary>
        /// Does nothing without a response. On failure it passes the stored exception, or a
        /// ServerCommunicationException built from the string value, with the value cleared. The
        /// handler runs on a new Task so it cannot block the sending loop.
        /// </summary>
        private void handleAsynchronous(CommMessage msg)
        {
            Exception ex;

            if (msg.Response == null)
            {
                return;
            }

            try
            {
                ex = null;

                if (msg.Response.Status != ResultSuccess)
                {
                    if (msg.Exception != null)
                    {
                        ex = msg.Exception;
                        msg.Response.Value = null;
                    }
                    else
                    {
                        ex = new ServerCommunicationException((String)msg.Response.Value, msg.Response.ServerCode);
                        msg.Response.Value = null;
                    }
                }

                // Exceptions thrown by the handler occur inside this task, not on the calling
                // thread, so the catch below does not see them.
                Task newComm = new Task(delegate
                {
                    Thread.CurrentThread.Name = "handleAsynchronous";

                    ThreadContext.AddCurrentThread("CommMgr.HandlerAnsynch");

                    msg.AsyncResultHandler(msg.Request, msg.Response.Value, ex);
                });
                newComm.Start();
            }
            catch (Exception exc)
            {
                Logger.error("Exception while trying to handle an async result for call '" + msg.Request.MethodName + "'.");
                Logger.error(exc);
            }
        }

        /// <summary>
        /// Finishes synchronous messages that are cancellable with a cancelled token, and every
        /// synchronous message once a shutdown is pending. Each gets a ResultCancelled response, so
        /// ExecRpc returns default(T).
        /// </summary>
        protected void CleanSychronousMessages()
        {
            lock (_queue)
            {
                bool removed = false;
                for (int i = 0; i < _queue.Count; i++)
                {
                    CommMessage commMessage = this._queue.ElementAt(i);
                    // The conditional operator binds looser than &&, so this yields
                    // IsCancellationRequested only when the message is synchronous, cancellable
                    // and has a token; otherwise it yields false.
                    bool cancelled = commMessage.Synchronous
                                     && commMessage.Cancellable &&
                                     commMessage.Request.Cancellationtoken.HasValue ? commMessage.Request.Cancellationtoken.Value.IsCancellationRequested : false;
                    bool shutdownLimit = commMessage.Synchronous && (this._shutDownType != ShutdownType.None);

                    if (cancelled || shutdownLimit)
                    {
                        commMessage.Response = new MCommunicationResult() { Status = ResultCancelled, Value = null };

                        commMessage.ResponseEvent.Set();

                        this._queue.Remove(commMessage);

                        removed = true;

                        // Removing an element shifts the following ones down, so the index is
                        // stepped back to examine the element that moved into this slot.
                        i--;
                    }
                }

                if (removed && QueueSizeChanged != null)
                    QueueSizeChanged(this, _queue.Count);
            }
        }

        /// <summary>
        /// Clears the password on every queued request and finishes each synchronous one with
        /// ResultNotOk. With removeSessionToken, it also clears the session token of the
        /// asynchronous messages that remain. QueueSizeChanged is raised even when nothing was
        /// removed.
        /// </summary>
        protected void RemoveSychronousMessages(string errorMsg, Exception e = null, bool removeSessionToken = false)
        {
            lock (_queue)
            {
                for (int i = 0; i < _queue.Count; i++)
                {
                    CommMessage commMessage = this._queue.ElementAt(i);
                    // if we reprogram with the session token.. remove it from the password too
                    if (commMessage.Request.Ui != null)
                        commMessage.Request.Ui.Password = null;
                    if (commMessage.Synchronous)
                    {
                        if (e != null) commMessage.Exception = e;
                        // Without an exception, the errorMsg string becomes the value, which
                        // ExecRpc throws as a ServerCommunicationException with GeneralErrorCode
                        // because the server code is 0.
                        commMessage.Response = new MCommunicationResult() { Status = ResultNotOk, Value = (e != null) ? null : errorMsg };
                        commMessage.ResponseEvent.Set();
                        this._queue.Remove(commMessage);
                        i--;
                    }
                    // when session expires.. remove it so it could generate a new one
                    else if (removeSessionToken && commMessage.Request.Ui != null)
                    {
                        commMessage.Request.Ui.SessionToken = null;
                    }
                }

                if (QueueSizeChanged != null)
                    QueueSizeChanged(this, _queue.Count);
            }
        }

        /// <summary>
        /// Releases only the cancellation token source; the task and the database are left as they
        /// are.
        /// </summary>
        public void Dispose()
        {
            if (this._cancelCommunicationToken != null)
            {
                this._cancelCommunicationToken.Dispose();
                this._cancelCommunicationToken = null;
            }
        }

        /// <summary>
        /// Drops and recreates the tables, then reloads them, which creates a new status row with a
        /// new random guid and counter 0. Messages already in the in-memory queue are not removed.
        /// </summary>
        public void ClearAll()
        {
            ClearAll(this._commDb);
            CreateDb();
            RestoreFromCache();
        }

        /// <summary>
        /// Works on its own Database instance for the same file, so tables can be dropped without a
        /// manager instance.
        /// </summary>
        public static void ClearAllStatic()
        {
            ClearAll(new Database("communicationdb.database", DatabasePoolStategy.Single));
        }

        /// <summary>
        /// Drops any of the three tables that exist, including tbmessages, which CreateDb never
        /// recreates.
        /// </summary>
        private static void ClearAll(Database commDb)
        {
            if (commDb.TableExists("tbcommstatus"))
                commDb.ExecSql("drop table tbcommstatus");

            if (commDb.TableExists("tbmessages"))
                commDb.ExecSql("drop table tbmessages");
            if (commDb.TableExists("tbpendingmessages"))
                commDb.ExecSql("drop table tbpendingmessages");
        }

        /// <summary>
        /// Creates the status and pending-message tables only when missing and always drops
        /// tbmessages, so existing pending rows survive a call.
        /// </summary>
        private void CreateDb()
        {
            string sql;

            if (!_commDb.TableExists("tbcommstatus"))
            {
                sql = @"create table tbcommstatus (
                        id integer primary key autoincrement,
                        guid integer not null,
                        msgcount integer)";
                _commDb.ExecSql(sql);
            }

            if (_commDb.TableExists("tbmessages")) _commDb.ExecSql("DROP TABLE tbmessages");

            if (_commDb.TableExists("tbpendingmessages"))
                return;
            sql = @"create table tbpendingmessages (
                    id integer primary key autoincrement,
                    request blob not null)";
            _commDb.ExecSql(sql);
        }
    }

}
