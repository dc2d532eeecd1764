/*
 * Base class for a platform GPS source, whose subclasses start and stop a continuous listener,
 * serve one-shot requests, check whether geolocation is enabled and request permission, reporting
 * back through the protected Fire methods. Continuous listening hooks UpdateLastPosition onto
 * PositionChanged, so LastPosition keeps the most useful recent fix. GetSinglePositionUpdateAsync
 * turns one event-driven request into an awaitable result with a timeout. The UI helpers judge
 * freshness against DateTimeOffset minutes, read LastPosition through
 * MApplication.Instance.Platform.GPSLocator rather than this instance, and show prompts through
 * MApplication.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviRel.AppBase.Log;

namespace EvviRel.AppBase.Utils.GPS {
    public abstract class GPSLocator {
        /// <summary>
        /// Serialises LastPosition updates with the teardown of one-shot request handlers, so a fix
        /// and an error arriving together cannot interleave their unsubscription and result
        /// setting.
        /// </summary>
        private readonly object _lockObject = new object();

        /// <summary>
        /// Passed as the mandatory flag to every RequestSinglePositionUpdate call; setting it
        /// through the property also runs the MandatoryChanged hook.
        /// </summary>
        private bool _gpsMandatory;

        public bool GPSMandatory {
            get => _gpsMandatory;
            set {
                _gpsMandatory = value;
                MandatoryChanged();
            }
        }

        protected virtual void MandatoryChanged() {
        }

        /// <summary>
        /// Freshness window in minutes; it stays -1 until the first UpdateLastPosition replaces it
        /// with 3. While it is -1, any past timestamp counts as stale, since elapsed time is always
        /// at least minus one minute.
        /// </summary>
        private int _DateTimeOffset = -1;

        /// <summary>
        /// Backing lists for the three events. Firing iterates a ToArray snapshot, so a handler may
        /// unsubscribe itself during dispatch, as the one-shot request handlers do.
        /// </summary>
        private readonly List<System.EventHandler<PositionErrorEventArgs>> positionErrorHandlers
            = new System.Collections.Generic.List<System.EventHandler<PositionErrorEventArgs>>();

        private readonly List<EventHandler<PositionEventArgs>> positionChangedHandlers
            = new System.Collections.Generic.List<System.EventHandler<PositionEventArgs>>();

        private readonly List<EventHandler<PositionStatusEventArgs>> positionStatusHandlers
            = new System.Collections.Generic.List<System.EventHandler<PositionStatusEventArgs>>();

        private bool _isListening;

        protected GPSLocator() {
            LastPosition = null;
        }

        protected enum GpsPermission {
            Granted,
            Denied
        }

        public Position LastPosition { get; private set; }

        public int DateTimeOffset {
            get => _DateTimeOffset;
            set => _DateTimeOffset = value;
        }

        /// <summary>
        /// Ignores null positions. It replaces LastPosition when there is none, the new fix is more
        /// accurate, it lies more than twice its own accuracy away, or it is newer by more than
        /// DateTimeOffset minutes. Example: last accuracy 20 m, new accuracy 30 m at 50 m away, 2
        /// minutes later with offset 3; 50 is not over 60 and 2 is not over 3, so the old fix
        /// stays. At 4 minutes later it is replaced.
        /// </summary>
        protected void UpdateLastPosition(object sender, PositionEventArgs positionEv) {
            lock (_lockObject) {
                var newPos = positionEv.Position;
                if (newPos == null)
                    return;
                if (DateTimeOffset < 0)
                    DateTimeOffset = 3;
                var bUpdate = LastPosition == null
                              || newPos.Accuracy < LastPosition.Accuracy
                              || newPos.DistanceTo(LastPosition) > (newPos.Accuracy * 2)
                              || newPos.Timestamp > LastPosition.Timestamp.AddMinutes(DateTimeOffset);

                // A default Position stands in for a missing last fix, so the first fix is
                // compared and logged instead of hitting null.
                var last = LastPosition ?? new Position();

                if (last.Longitude != newPos.Longitude
                    || last.Latitude != newPos.Latitude
                    || last.Accuracy != newPos.Accuracy) {
                    Log.Logger.info(
                        $"new Lon:{newPos.Latitude} Lat:{newPos.Longitude} Acc:{newPos.Accuracy} at {newPos.Timestamp}");
                }

                if (bUpdate)
                    LastPosition = newPos;
            }
        }

        public event EventHandler<PositionErrorEventArgs> PositionError {
            add => positionErrorHandlers.Add(value);
            remove => positionErrorHandlers.Remove(value);
        }

        public event EventHandler<PositionEventArgs> PositionChanged {
            add => positionChangedHandlers.Add(value);
            remove => positionChangedHandlers.Remove(value);
        }

        public event EventHandler<PositionStatusEventArgs> StatusChanged {
            add => positionStatusHandlers.Add(value);
            remove => positionStatusHandlers.Remove(value);
        }

        /// <summary>
        /// Each Fire method ignores its sender argument and passes this locator to the handlers.
        /// </summary>
        protected void FirePositionChangedEvent(object sender, PositionEventArgs e) {
            foreach (var handler in positionChangedHandlers.ToArray()) {
                handler(this, e);
            }
        }

        protected void FirePositionErrorEvent(object sender, PositionErrorEventArgs e) {
            foreach (var handler in positionErrorHandlers.ToArray()) {
                handler(this, e);
            }
        }

        protected void FireStatusEvent(object sender, PositionStatusEventArgs e) {
            foreach (var handler in positionStatusHandlers.ToArray()) {
                handler(this, e);
            }
        }

        public bool IsListening {
            get => _isListening;
            // Every assignment raises StatusChanged, even when the value does not change.
            protected set {
                _isListening = value;
                FireStatusEvent(this, new PositionStatusEventArgs(value));
            }
        }

        /// <summary>
        /// Negative minTime or minDistance is rejected before any state changes.
        /// </summary>
        public void StartListening(int minTime, double minDistance) {
            if (minTime < 0)
                throw new ArgumentOutOfRangeException(nameof(minTime));

            if (minDistance < 0)
                throw new ArgumentOutOfRangeException(nameof(minDistance));

            if (IsListening) {
                Log.Logger.info("Start GPS listening: minTime=" + minTime + " minDistance=" + minDistance);
            }

            IsListening = true;
            // Removing before adding keeps each handler subscribed once, even when StartListening
            // is called repeatedly.
            PositionChanged -= UpdateLastPosition;
            PositionChanged += UpdateLastPosition;
            PositionError -= OnPositionError;
            PositionError += OnPositionError;
            // If the platform listener fails to start, StopListening undoes the subscriptions and
            // resets IsListening before the exception is rethrown.
            try {
                StartListener(minTime, minDistance);
            } catch (Exception e) {
                StopListening();
                throw;
            }
        }

        private void OnPositionError(object sender, PositionErrorEventArgs e) {
            Log.Logger.error(e.Error.ToString());
        }

        /// <summary>
        /// Unsubscribes the internal handlers before stopping the platform listener, then clears
        /// IsListening, which raises StatusChanged with false.
        /// </summary>
        public void StopListening() {
            PositionChanged -= UpdateLastPosition;
            PositionError -= OnPositionError;
            StopListener();
            IsListening = false;
        }

        protected abstract void StartListener(int minTime, double minDistance);

        protected abstract void StopListener();

        /// <summary>
        /// Returns the position or null, paired with true only when permission is denied or the
        /// request throws UnauthorizedAccessException. Timeouts and errors give (null, false).
        /// Because every path uses TrySetResult, the first outcome wins and later ones are ignored.
        /// </summary>
        public async Task<(Position, bool)> GetSinglePositionUpdateAsync(int timeOut, float accuracy) {
            if (!IsGeolocationEnabled) {
                if (await RequestPermissionAsync() == GpsPermission.Denied) {
                    EvviRel.AppBase.Log.Logger.warn("Denied geo permission request");
                    return (null, true);
                }
            }

            var result = new TaskCompletionSource<(Position, bool)>();
            var cancel = new CancellationTokenSource();

            // The timer is created disarmed (-1, -1). When it fires, it resolves the request with
            // no position and cancels the token handed to the platform request.
            PCLTimer timer = new PCLTimer((obj) => {
                Log.Logger.warn("Timeout on GPS Request");
                result.TrySetResult((null, false));
                cancel.Cancel();
            }, null, -1, -1);

            // The handlers are declared as null first so that each lambda can refer to both
            // handlers and unsubscribe them.
            EventHandler<PositionEventArgs> onPositionChanged = null;
            EventHandler<PositionErrorEventArgs> onPositionError = null;
            onPositionChanged = (object sender, PositionEventArgs args) => {
                lock (_lockObject) {
                    PositionChanged -= onPositionChanged;
                    PositionError -= onPositionError;
                    timer?.Dispose();
                    // A one-shot fix also goes through UpdateLastPosition, so LastPosition can
                    // change even when continuous listening is off.
                    UpdateLastPosition(sender, args);
                    result.TrySetResult((args.Position, false));
                }
            };
            onPositionError = (sender, e) => {
                Log.Logger.info(e.ToString());
                lock (_lockObject) {
                    PositionChanged -= onPositionChanged;
                    PositionError -= onPositionError;
                    timer?.Change(-1, -1);
                    timer?.Dispose();
                    result.TrySetResult((null, false));
                }
            };

            PositionChanged += onPositionChanged;
            PositionError += onPositionError;
            try {
                RequestSinglePositionUpdate(accuracy, cancel.Token, GPSMandatory);
            } catch (UnauthorizedAccessException e) {
                result.TrySetResult((null, true));
            }

            // The timeout is given in seconds; for example, 60 arms the timer for 60000 ms, firing
            // once with no period.
            timer.Change(timeOut * 1000, -1);

            var x = await result.Task;
            return x;
        }

        protected abstract void RequestSinglePositionUpdate(float accuracy,
                                                            CancellationToken ct,
                                                            bool mandatory);

        /// <summary>
        /// Returns true when the last fix is missing or at least DateTimeOffset minutes old. It
        /// then posts a confirmation dialog to the UI and calls onSuccessfulCompleted with null
        /// straight away, before the dialog is answered. A fresh fix returns false without calling
        /// the callback.
        /// </summary>
        public bool UpdateGeoPosition(Action<Dictionary<string, object>> onSuccessfulCompleted = null) {
            Position position = MApplication.Instance.Platform.GPSLocator.LastPosition;
            if (position == null ||
                ((System.DateTimeOffset) DateTime.Now - position.Timestamp) >= TimeSpan.FromMinutes(DateTimeOffset)) {
                MApplication.Instance.PostponeExecuteInUI(() => {
                    MApplication.Instance.ShowConfirmMessage(
                           MApplication.Translate("AppCoreLocalized.GeoPositionNeeded.Text",
                                                  "Данная операция требует геопозиции!"),
                           MApplication.Translate("AppCoreLocalized.GeoPositionNeeded.Caption", "Внимание"),
                           new MEventHandler((a, b) => {
                               // The confirm handler requests a fix with a 60-second timeout and
                               // accuracy 500, then blocks on the task until it finishes.
                               var task = MApplication.Instance.Platform.GPSLocator.GetSinglePositionUpdateAsync(60, 500);
                               MApplication.Instance.SetProgressMessage(
                                   MApplication.Translate("AppCoreLocalized.GeoPositionUpdate", "Обновление геопозиции"),
                                   true);
                               position = task.GetAwaiter().GetResult().Item1;
                               return EventResult.OK(position);
                           }, (a, b) => {
                               // The second handler reports success when the first returned a
                               // non-null position, and an error otherwise.
                               MApplication.Instance.ShowMessage(
                                   MApplication.Translate("AppCoreLocalized.ObjectUpdate", "Обновление объекта"),
                                   b.ResultValue != null
                                       ? MApplication.Translate("AppCoreLocalized.GeoSuccess", "Успешно")
                                       : MApplication.Translate("AppCoreLocalized.Error", "Ошибка"),
                                   MessageType.Info);
                           }), new MEventHandler());
                }, null);
                if (onSuccessfulCompleted != null)
                    onSuccessfulCompleted(null);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reports the opposite of UpdateGeoPosition's staleness test: a fix exists and is younger
        /// than DateTimeOffset minutes.
        /// </summary>
        public bool IsGeoPositionUpdated {
            get {
                Position position = MApplication.Instance.Platform.GPSLocator.LastPosition;
                return position != null && ((System.DateTimeOffset) DateTime.Now - position.Timestamp) < TimeSpan.FromMinutes(DateTimeOffset);
            }
        }

        /// <summary>
        /// Checks in order: a fresh fix, then permission, then whether geolocation is enabled, and
        /// only then a 10-second request. Each failed check shows a message and returns
        /// PositionNotUpdated.
        /// </summary>
        public async Task<GeoTagAction> AcquireGpsPosition() {
            if (IsGeoPositionUpdated)
                return GeoTagAction.PositionUpdated;
            if (await RequestPermissionAsync() != GpsPermission.Granted) {
                await MApplication.Instance.ShowMessageAsync(new MessageButton[1],
                                                             MApplication.Translate("Utils.GPS.GPSLocator.UpdateGeoPosition.Not.Updated",
                                                                                    "Геопозиция не получена, Повторить попытку?"),
                                                             MApplication.Translate("AppCoreLocalized.GeoPositionNeeded.Caption", "Внимание"));
                return GeoTagAction.PositionNotUpdated;
            }

            if (!IsGeolocationEnabled) {
                await MApplication.Instance.ShowMessageAsync(new MessageButton[1],
                                                             MApplication.Translate("Utils.GPS.GPSLocator.UpdateGeoPosition.GeoNotEnabled",
                                                                                    "GPS не включен, включить в настройках и повторить попытку?"),
                                                             MApplication.Translate("AppCoreLocalized.GeoPositionNeeded.Caption", "Внимание"));
                return GeoTagAction.PositionNotUpdated;
            }

            Position upd = await GetUpdatedGeoPosition(10);
            if (upd == null) {
                return GeoTagAction.PositionNotUpdated;
            }

            return GeoTagAction.PositionUpdated;
        }

        /// <summary>
        /// Returns the last fix if it is still fresh. Otherwise it shows a progress message and
        /// runs a request on the thread pool with accuracy 500. The result can be null after a
        /// timeout or error, and a faulted or cancelled request cancels the returned task, so
        /// awaiting it throws.
        /// </summary>
        public async Task<Position> GetUpdatedGeoPosition(int timeout = 10) {
            if (IsGeoPositionUpdated)
                return MApplication.Instance.Platform.GPSLocator.LastPosition;

            var res = new TaskCompletionSource<Position>();
            Task.Run(() => {
                MApplication.Instance.PostponeExecuteInUI(() => {
                    MApplication.Instance.SetProgressMessage(
                        MApplication.Translate("Utils.GPS.GPSLocator.GetUpdatedGeoPosition.Start", "Получение геопозиции"),
                        true);
                }, null);
                MApplication.Instance.Platform.GPSLocator.GetSinglePositionUpdateAsync(timeout, 500)
                    .ContinueWith(task => {
                        if (task.IsCanceled || task.IsFaulted)
                            res.SetCanceled();
                        else
                            res.SetResult(task.Result.Item1);
                    }).Wait();
            });

            return await res.Task;
        }

        /// <summary>
        /// When no fix is obtained, the user is asked whether to continue. A negative answer gives
        /// UserCanceled, and any other answer gives PositionNotUpdated.
        /// </summary>
        public async Task<GeoTagAction> AcquireGpsPositionWithConfirmation() {
            var geoAcquired = await AcquireGpsPosition();
            if (geoAcquired == GeoTagAction.PositionUpdated) {
                return GeoTagAction.PositionUpdated;
            }

            MessageResult answer = await MApplication.Instance.ShowMessageAsync(new MessageButton[]{MessageButton.mbYes, MessageButton.mbNo},
                                                                                MApplication.Translate("Utils.GPS.GPSLocator.IncompleteGeo.Text",
                                                                                                       "Данные о геопозиции получены не полностью. Продолжить создание события?"),
                                                                                MApplication.Translate("Utils.GPS.GPSLocator.IncompleteGeo.Caption",
                                                                                                       "Вопрос"));

            return answer == MessageResult.cmrNegative ? GeoTagAction.UserCanceled : GeoTagAction.PositionNotUpdated;
        }

        /// <summary>
        /// Checked before each one-shot request. When it is false, GetSinglePositionUpdateAsync
        /// asks for permission first.
        /// </summary>
        public abstract bool IsGeolocationEnabled { get; }
        protected abstract Task<GpsPermission> RequestPermissionAsync();
    }
}
