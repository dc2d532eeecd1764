/*
 * Keeps device GPS tracking in step with the resource's work status and reports each position fix
 * to the server. The constructor subscribes to the resource status event and Dispose removes that
 * subscription, so Dispose must be called to detach an instance. A status of OutOfTask calls
 * StartContinuousTracking and any other status stops tracking. Starting is queued onto the UI
 * thread and attaches OnPositionChanged to the locator. Each fix received while the resource is in
 * work or busy is sent through SaveResourcePosition with the active task id, and send errors are
 * only logged.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Utils.GPS;
using MOT;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.ViewModel.Task;

namespace MOT.Utils
{
    public class GeoPositionTracking : IDisposable
    {
        /// <summary>
        /// Passed unchanged to StartListening together with _minDistance; the defaults are 300 and
        /// 100.
        /// </summary>
        private readonly int _minTime;
        private readonly double _minDistance;
        /// <summary>
        /// Keeps the constructor's value so subclasses can restore GpsMandatory after changing it.
        /// </summary>
        protected readonly bool _initialGpsMandatory;
        protected bool GpsMandatory;

        public GeoPositionTracking(int minTime = 300, double minDistance = 100, bool gpsMandatory = false)
        {
            _minTime = minTime;
            _minDistance = minDistance;
            _initialGpsMandatory = gpsMandatory;
            GpsMandatory = _initialGpsMandatory;

            MLApplication.MLInstance.ResourceModel.StorageResourceStausEventNotification += OnResourceStausChange;
        }

        public void Dispose()
        {
            MLApplication.MLInstance.ResourceModel.StorageResourceStausEventNotification -= OnResourceStausChange;
        }

        protected virtual void OnResourceStausChange(object sender, EventArgs eventArgs)
        {
            // Only OutOfTask starts tracking, and StartContinuousTracking still returns early
            // unless the resource is in work or busy.
            if (MLApplication.MLInstance.ResourceModel.Status == ResourceStatus.OutOfTask)
            {
                StartContinuousTracking();
            }
            else
            {
                StopTracking();
            }
        }

        public void StartContinuousTracking()
        {
            // Without this guard, starting while the resource is neither in work nor busy would
            // report positions nobody needs.
            if (!MLApplication.MLInstance.ResourceModel.IsInWork() && !MLApplication.MLInstance.ResourceModel.IsBusy())
            {
                return;
            }

            try
            {
                MApplication.Instance.PostponeExecuteInUI(() => {
                    var gps = MLApplication.MLInstance.Platform.GPSLocator;
                    // Returns early only when both flags hold. A locator that is listening but has
                    // geolocation disabled falls through and is restarted.
                    if (gps.IsListening && gps.IsGeolocationEnabled)
                    {
                        Logger.info($"Gps tracking already started Sample:{_minTime} accurancy:{_minDistance}");
                        return;
                    }
                    Logger.info($"Start Gps tracking listening {gps.IsListening}  enabled:{gps.IsGeolocationEnabled}");
                    // Removing the handler before adding it keeps exactly one subscription, even
                    // when this path runs repeatedly.
                    gps.PositionChanged -= OnPositionChanged;
                    gps.PositionChanged += OnPositionChanged;
                    gps.StartListening(_minTime, _minDistance);
                });
            }
            catch (Exception e)
            {
                Logger.error("Platform does not support position tracking: " + e.Message);
            }
        }

        public void StopTracking()
        {
            try
            {
                Logger.info($"Stop Gps tracking");
                var gps = MLApplication.MLInstance.Platform.GPSLocator;
                // Detaching the handler before StopListening means no late fix reaches
                // OnPositionChanged after a stop.
                gps.PositionChanged -= OnPositionChanged;
                gps.StopListening();
            }
            catch (Exception e)
            {
                Logger.error("Platform does not support position tracking: " + e.Message);
            }
        }

        protected virtual void OnPositionChanged(object sender, PositionEventArgs args)
        {
            // Rechecks the status because fixes can still arrive after the resource has left work.
            if (!MLApplication.MLInstance.ResourceModel.IsInWork() && !MLApplication.MLInstance.ResourceModel.IsBusy())
            {
                return;
            }

            var pos = args.Position;

            // ActiveTask may be null, in which case the position is saved with a null task id.
            var task = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;

            MonoService.Instance.SaveResourcePosition(new PositionChangedAsyncHandler(),
                pos.Latitude, pos.Longitude, pos.Accuracy, task?.Id, pos.Timestamp.LocalDateTime);
        }

        /// <summary>
        /// The result of the save call is ignored. A failure is logged at info level and is not
        /// retried.
        /// </summary>
        protected class PositionChangedAsyncHandler : IAsyncResultHandler<object>
        {
            public void AsyncResultHandler(MRpcMessage msg, object result, Exception exception)
            {
                if (exception != null)
                {
                    Logger.info("Error sending GPS position! Ignored: " +
                                       exception.Message);
                }
            }
        }
    }
}
