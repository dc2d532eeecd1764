using System;
using System.Threading;
using EvviRel.AppBase.Db;
using MOT.Communication.Datatypes;

namespace MOT.Communication
{
    /// <summary>
    /// An RPC message in the queue of the CommunicationManager: the request, how it is sent
    /// (synchronously, persisted, with default authentication) and, once sent, the server's
    /// response or the exception. Persisted messages are stored as a blob; the wait event, the
    /// result handler and the outcome live only in memory.
    /// </summary>
    public class CommMessage : IDisposable
    {
        public MRpcMessage Request { get; set; }

        /// <summary>
        /// The caller waits for the response (ResponseEvent is set when it arrives).
        /// </summary>
        public bool Synchronous { get; set; }

        /// <summary>
        /// The message is kept in the pending messages table until it is sent.
        /// </summary>
        public bool MotPersit { get; set; }

        /// <summary>
        /// Sent without a session (login requests).
        /// </summary>
        public bool DefaultAuth { get; set; }

        public bool Cancellable { get; set; }

        /// <summary>
        /// Timeout of the transmission in seconds.
        /// </summary>
        public int TxTimeout { get; set; }

        public int RetryCount { get; set; }

        public int TimeJumpsCount { get; set; }

        /// <summary>
        /// Row id of the message in the pending messages table.
        /// </summary>
        [Transient]
        public long CacheRecordId { get; set; }

        [Transient]
        public AutoResetEvent ResponseEvent { get; set; }

        [Transient]
        public CommunicationManager.AsyncResultHandler AsyncResultHandler { get; set; }

        [Transient]
        public MCommunicationResult Response { get; set; }

        [Transient]
        public Exception Exception { get; set; }

        /// <summary>
        /// A persisted message whose caller does not wait: it is sent again until it goes through.
        /// </summary>
        public bool IsPersistentAsynchronous()
        {
            return MotPersit && !Synchronous;
        }

        /// <summary>
        /// Releases the wait event of a message that leaves the queue unsent.
        /// </summary>
        public void Dispose()
        {
            ResponseEvent?.Dispose();
        }
    }
}
