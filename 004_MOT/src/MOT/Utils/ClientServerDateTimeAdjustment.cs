using MOT.Communication;
using MOT.Communication.Datatypes;
using System;

namespace MOT.Utils
{
    /// <summary>
    /// Adjustment of the datestamps of all offline operations on the mobile device - to move them have jet the correct time stamp on the server
    /// </summary>
    public static class ClientServerDateTimeAdjustment
    {
        /// <summary>
        /// Adjustment value, that has to be added to all local Timestamps to get the Server value
        /// </summary>
        public static TimeSpan ClientServerDiff { get; set; }

        /// <summary>
        /// Actual Round-Trip-Time of the last time synchronization with backend server
        /// </summary>
        public static double RTT { get; set; }

        /// <summary>
        /// Convert internal server datetime (DateTime ticks of client in UTC)
        /// to client local time (DateTime ticks of client in UTC)
        /// </summary>
        /// <param name="serverTime"></param>
        /// <returns>Client datetime ot the server time</returns>
        public static DateTime ServerToLocal(this DateTime serverTime)
        {
            // Subtracts the offset that LocalToServer adds, so the two calls undo each other. For
            // example, with a diff of 2000 ms, a server time of 12:00:02 becomes local 12:00:00.
            return serverTime.AddMilliseconds(-ClientServerDiff.TotalMilliseconds);
        }

        /// <summary>
        /// Convert internal client datetime (DateTime ticks of client in UTC)
        /// to server time (DateTime ticks of client in UTC)
        /// </summary>
        /// <param name="localTime"></param>
        /// <returns>Server datetime of the client time</returns>
        public static DateTime LocalToServer(this DateTime localTime)
        {
            // The copy is built from Ticks alone, so the result's Kind is Unspecified whatever the
            // input's Kind was.
            var localTimeCopy = new DateTime(localTime.Ticks);
            return localTimeCopy.AddMilliseconds(ClientServerDiff.TotalMilliseconds);
        }

        /// <summary>
        /// Check whether the nice adjustment value is present or not
        /// </summary>
        /// <returns></returns>
        public static bool HasValue()
        {
            // Zero counts as "no value". A negative offset means the server clock is behind the
            // device and is a valid adjustment.
            return ClientServerDiff != TimeSpan.Zero;
        }

        /// <summary>
        /// Sets the offset and RTT back to zero, after which HasValue returns false.
        /// </summary>
        public static void Reset()
        {
            ClientServerDiff = TimeSpan.Zero;
            RTT = 0;
        }
    }
}
