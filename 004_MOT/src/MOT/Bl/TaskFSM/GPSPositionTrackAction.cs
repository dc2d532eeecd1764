/*
 * Task state machine action that attaches the device's last GPS position to the current event. It
 * needs the position-tracking grant and a GPS locator, reads age, timeout and accuracy limits from
 * stored parameters, and accepts the last position only if it is younger than the maximum age.
 * Without an acceptable position it starts an asynchronous single-position request. In blocking
 * mode it also shows a warning and throws an FSMActionException, so the position is never set.
 * Non-blocking mode goes on and stores the stale or missing position.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils.GPS;
using MOT.Bl.TaskFSM.Exceptions;
using MOT.Communication.Datatypes;
using MOT.Storage;
using Log = EvviRel.AppBase.Log;

namespace MOT.Bl.TaskFSM
{
    public class GPSPositionTrackAction : TaskFsmAction
    {
        protected const string GPS_PROCESSED = "GPS_POSITION_TRACK_ACTION_PROCESSED";

        /// <summary>
        /// Blocking enables a position, deny immidate state transition. (e.g. problem is on customer specific env. to keep synchro use sync manager or sync task)
        /// </summary>
        public bool Blocking = true;

        /// <summary>
        /// Defaults only; Execute overwrites all three from stored parameters, and a missing or
        /// unparsable value keeps the current value.
        /// </summary>
        public int LocationMaxAge = 10;
        public int LocationSearchTimeout = 15;
        public int DesiredAccuracy = 50;
             
        public override void Execute(TaskFsmContext context)
        {
            // A missing grant is logged and tracking is skipped.
            if (MLApplication.MLInstance?.UserGrants == null ||
                !MLApplication.MLInstance.UserGrants.CanTASK_POSITION_TRACKING_ENABLED(false))
            {
                Log.Logger.info($"{this} - Task Position Tracking GPS disabled for current user (missed grant MonoMOT.TASK_POSITION_TRACKING_ENABLED)");
                return;
            }

            // TryParse fails on a missing or non-numeric parameter, so the field keeps its earlier
            // value; a parsed value also stays on this instance for later runs.
            if (Int32.TryParse(ParametersStorage.Instance.Get("GPS_LOCATION_MAX_AGE"), out int maxAge)) LocationMaxAge = maxAge;
            if (Int32.TryParse(ParametersStorage.Instance.Get("GPS_LOCATION_TIMEOUT"), out int searchTimeout)) LocationSearchTimeout = searchTimeout;
            if (Int32.TryParse(ParametersStorage.Instance.Get("GPS_ACCURACY"), out int accuracy)) DesiredAccuracy = accuracy;
            Log.Logger.info($"GET GPS Position maxAge:{LocationMaxAge} SearchTimeOut:{LocationSearchTimeout} Accurancy:{DesiredAccuracy} Is Blocking Request:{Blocking} Mandatory:{MLApplication.MLInstance.Platform.GPSLocator?.GPSMandatory}");

            if(MLApplication.MLInstance.Platform.GPSLocator == null)
            {
                Log.Logger.error($"{this} Missing GPSLocator !!");
                return;
            }
            // Blocking mode sets the locator's GPSMandatory flag to true; non-blocking mode leaves
            // it unchanged.
            if (Blocking) MLApplication.MLInstance.Platform.GPSLocator.GPSMandatory = true;

            Position pos = MLApplication.MLInstance.Platform.GPSLocator.LastPosition;
            if (pos == null || !AcceptPosition(pos))
            {
                if (Blocking)
                {
                    Log.Logger.info("Get BLOCKING single position start: " + DateTime.Now);
                    ExecBlockingGetSinglePosition(pos);
                }
                else
                {
                    _getSinglePosition();
                }
            }
            // Reached in non-blocking mode or with an accepted position; a rejected position is
            // still set, and a null one clears the event's position.
            SetPosition(pos, context);
        }
        
        protected void _getSinglePosition()
        {
            // The request's result is only logged here and is not written to the event.
            MLApplication.MLInstance.Platform.GPSLocator.GetSinglePositionUpdateAsync(this.LocationSearchTimeout, this.DesiredAccuracy)
                .ContinueWith(x =>
                {
                    Log.Logger.info($"{this}.GetSinglePositionUpdateAsync {x?.Result.Item1}");
                });
        }

        /// <summary>
        /// Overridable blocking path: it starts the async request, tells the user to retry, then
        /// throws, so Execute never reaches SetPosition.
        /// </summary>
        protected virtual void ExecBlockingGetSinglePosition(Position lastPosition)
        {
            _getSinglePosition();

            MLApplication.MLInstance.ShowMessage(MApplication.Translate("Warning", "Warning"),
                MApplication.Translate("GPNNeededButPositionNotAvailable",
                    "No valid position available... retriving it. Please try again in a few seconds"), MessageType.Info);
            
            throw new FSMActionException("waiting for location update", false, true);
        }

        protected void SetPosition(Position pos, TaskFsmContext context)
        {
            var geoPos = pos != null ? new MGeoPosition(pos) : null;
            context.CurrentEvent.Position = geoPos;
            Log.Logger.info("GPSPositionTrackAction set  " + (geoPos != null ? $"{geoPos})" : "Not available}") + " position into event " + context.CurrentEvent.Name);
        }

        /// <summary>
        /// Filter positions  if they are older then LocationMaxAge
        /// </summary>
        /// <param name="pos"></param>
        protected bool AcceptPosition(Position pos)
        {
            // Example: with LocationMaxAge 10, a fix taken 12 seconds ago gives timestamp plus 10
            // s, which is earlier than now, so it is rejected; a fix 5 seconds old is accepted.
            var acceptPosition = pos.Timestamp.ToUniversalTime()
                .AddSeconds(LocationMaxAge) > DateTime.Now.ToUniversalTime();
            Log.Logger.info("GPSPositionTrackAction: position {0} accepted, postion timestamp: {1}", acceptPosition ? "" : "not", pos.Timestamp.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss"));
            return acceptPosition;
        }
    }
}
