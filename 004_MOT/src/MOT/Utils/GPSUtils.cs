using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils.GPS;
using EvviRel.AppBase;
using System.Threading.Tasks;

namespace MOT.Utils
{
    /// <summary>
    /// Helpers for reading the device position.
    /// </summary>
    public class GPSUtils
    {        
        /// <summary>
        /// Returns last GPS position the device has detected. Can start a background position update if there have not been any positions yet (eg app just started)
        /// The GPS tracker must be initialized and started to be able to return coordinates (which is always the case for task apps).
        /// </summary>
        /// <param name="showMsgIfNull">Shows a message to tell the users that the position cannot be determined.</param>
        /// <param name="startThreadIfNull">If no position is known, start background process to wait for the next update.</param>
        /// <returns></returns>
        public static Position GetLastGPSPosition(bool showMsgIfNull = false, bool startThreadIfNull = false)
        {
            // The null-conditional covers a platform that has no locator. In that case the method
            // logs, may show a message, and returns null.
            var lastPosition = MLApplication.MLInstance.Platform.GPSLocator?.LastPosition;
            
            if (lastPosition != null)
            {
                Logger.info($"GPSUtils.GetLastGPSPosition: {lastPosition}");
                return lastPosition;
            }
            else
            {
                Logger.warn("GPSUtils.GetLastGPSPosition: Current position unknown, cannot search for nearby addresses.");
            }
            
            if (showMsgIfNull)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("GPSUtils.GetLastGPSPosition.NoLocationAvailable.TryLater", "The current position could not be determined, please try again later."));
            }
            
            // Starts a fire-and-forget single update with arguments 45 and 50. Its result is not
            // returned here, so a caller has to call again later to see it.
            if (startThreadIfNull)
            {
                // Unlike the read above, this uses MApplication's locator and does not check it
                // for null.
                Task.Run(() => MApplication.Instance.Platform.GPSLocator.GetSinglePositionUpdateAsync(45, 50));
            }
            
            return null;
        }
    }
}
