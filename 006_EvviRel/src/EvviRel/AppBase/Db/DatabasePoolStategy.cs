namespace EvviRel.AppBase.Db
{
    public enum DatabasePoolStategy
    {
        /// <summary>
        /// Shared is the first member and so the default strategy.
        /// </summary>
        Shared,
        ThreadSafe,

        /// <summary>
        /// Other names of Shared: one connection for every thread.
        /// </summary>
        NonThreadSafe = Shared,
        Single = Shared
    }
}
