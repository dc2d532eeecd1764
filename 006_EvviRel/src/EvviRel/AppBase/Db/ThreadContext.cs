using AppBase.Utils;
using System.Collections.Generic;
using System.Threading;

namespace EvviRel.AppBase.Db
{
    /// <summary>
    /// Provides access to the current local storage context.
    /// To be able to have a synchron access to things like the database context we need to
    /// know where in the local storage tree we are located / from where we want to access the database context.
    /// </summary>
    public class ThreadContext
    {
        private static Dictionary<int, string> threadIdentifiers = new Dictionary<int, string>();

        /// <summary>
        /// Stores a text-based identifier for the current <see cref="Thread"/>.
        /// An identifier already stored for this thread is replaced.
        /// </summary>
        /// <param name="identifier"></param>
        public static void AddCurrentThread(string identifier)
        {
            // The dictionary is shared across threads and not thread-safe, so every read and write
            // must hold this lock.
            lock (threadIdentifiers)
            {
                int threadId = MApplication.Instance.Platform.CurrentThreadId;
                if (ThreadContext.threadIdentifiers.ContainsKey(threadId))
                {
                    // Removing first lets Add succeed, since Add throws on a duplicate key.
                    ThreadContext.threadIdentifiers.Remove(threadId);
                }
                ThreadContext.threadIdentifiers.Add(threadId, identifier);
            }
        }

        /// <summary>
        /// Removes the identifier of the current thread from the dictionary.
        /// </summary>
        public static void RemoveCurrentThread()
        {
            lock (threadIdentifiers)
            {
                int threadId = MApplication.Instance.Platform.CurrentThreadId;
                // Removing an unknown thread is a no-op, so calling this twice is harmless.
                if (ThreadContext.threadIdentifiers.ContainsKey(threadId))
                {
                    ThreadContext.threadIdentifiers.Remove(threadId);
                }
            }
        }

        /// <summary>
        /// Returns the identifier of the current thread. On the UI thread a default identifier is stored if none is set already.
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentThreadIdentifier()
        {
            // Checked before any lock or platform access so a call made before the application
            // exists returns a fixed marker instead of throwing.
            if (MApplication.Instance == null) return "_EvviRel_ErrorIdentifier";
            int threadId = MApplication.Instance.Platform.CurrentThreadId;
            string identifier = null;
            lock (threadIdentifiers)
            {
                // A thread without a stored identifier that is not the UI thread gets null back.
                if (
                    !ThreadContext.threadIdentifiers.TryGetValue(threadId, out identifier) // First try the classic way
                    && MApplication.Instance.Platform.IsUIThread()
                )
                {
                    identifier = "MainModuleSetting";
                    // The lock is reentrant for the same thread, so the nested lock in
                    // AddCurrentThread cannot deadlock; storing the default means later calls find
                    // it by lookup.
                    AddCurrentThread(identifier);
                }
            }
            return identifier;
        }
    }
}
