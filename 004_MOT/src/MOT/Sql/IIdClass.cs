namespace MOT.Sql
{
    /// <summary>
    /// Represents an abstract id enpoint.
    /// </summary>
    public interface IIdClass
    {
        /// <summary>
        /// An id needs to be typed as int.
        /// </summary>
        int Id
        {
            // Both read and write access are required of implementers.
            get;
            set;
        }
    }
}
