namespace MOT.DB
{
    /// <summary>
    /// Helpers for ids that the device gives to locally created rows.
    /// </summary>
    public static class DatabaseUtility
    {
        /// <summary>
        /// The local id (MotId) of a row the device creates, from the next value of the table's
        /// sequence. Rows known to the server only keep the MotId "-1".
        /// </summary>
        public static long BuildMotId(long sequenceValue)
        {
            return sequenceValue;
        }
    }
}
