namespace EvviRel.Push
{
    /// <summary>
    /// Generic push-thread interface
    /// </summary>
    public interface IThread
    {
        /// <summary>
        /// Initialize thread
        /// </summary>
        /// <param name="proc">Thread main procedure</param>
        void Initialize(ThreadProc proc);

        /// <summary>
        /// Start thread
        /// </summary>
        /// <param name="userData">User data for thread procedure</param>
        void Start(object userData);

        /// <summary>
        /// Kill thread immediately (suggested ONLY for stalled threads in target platform)
        /// </summary>
        void Kill();

        /// <summary>
        /// Join thread, waiting "timeoutMs" milliseconds for termination
        /// </summary>
        /// <param name="timeoutMs">Time, in milliseconds, to wait for termination (zero for no wait)</param>
        /// <returns>Returns TRUE if terminated, FALSE if not</returns>
        bool Join(int timeoutMs);
    }

    /// <summary>
    /// Algorithm used for hashing
    /// </summary>
    public interface ITopicHasher
    {
        /// <summary>
        /// Create hashed value from topic
        /// </summary>
        /// <param name="topic">String topic to hash</param>
        /// <returns>Hashed value</returns>
        string HashTopic(string topic);
    }

    /// <summary>
    /// Service procedure to run in thread
    /// </summary>
    /// <param name="userData">User-specific data</param>
    public delegate void ThreadProc(object userData);
}
