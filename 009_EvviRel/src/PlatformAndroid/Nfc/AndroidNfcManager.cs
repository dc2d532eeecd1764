/*
 * Wraps the device's default NFC adapter so app code can subscribe to NFC data. The first
 * subscriber turns on foreground dispatch, which routes detected tags to a pending result for the
 * main activity, and an activity-result handler built on the subscriber list passes the data on.
 * Listening follows the activity's suspend and resume events and the receiver's NFC enabled and
 * disabled events, and stops once the last subscriber leaves. Dispose undoes these subscriptions
 * and releases the adapter and pending intent.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Nfc;
using Android.Nfc.Tech;
using EvviRel.AppBase.Nfc;


namespace EvviRel.PlatformAndroid.Nfc {
    public class AndroidNfcManager : INfcManager, IDisposable {

        /// <summary>
        /// The receiver is unregistered inside a try because Android throws
        /// IllegalArgumentException for a receiver that was never registered; each disposed object
        /// is nulled so a second call skips it.
        /// </summary>
        public void Dispose() {
            if (BroadcastReceiver != null) {
                try {
                    MainActivity.Instance.UnregisterReceiver(BroadcastReceiver);
                } catch (Java.Lang.IllegalArgumentException) {
                    // The receiver was not registered with the activity; nothing to unregister.
                }
                BroadcastReceiver.Dispose();
                BroadcastReceiver = null;
            }

            MainActivity.Instance.OnSuspendAppEvents -= DisableForegroundDispatch;
            MainActivity.Instance.OnResumeAppEvents -= EnableForegroundDispatch;
            AApplication.Instance.RemoveActivityResultListener(ResultHandler);

            if (NfcAdapter != null) {
                NfcAdapter.Dispose();
                NfcAdapter = null;
            }

            if (NfcReaderIntent != null) {
                NfcReaderIntent.Dispose();
                NfcReaderIntent = null;
            }
        }

        #region Fields
        protected NfcAdapterBroadcastReceiver BroadcastReceiver;
        protected NfcAdapter NfcAdapter;
        protected NfcResultHandler ResultHandler;
        protected PendingIntent NfcReaderIntent;

        /// <summary>
        /// Request code given to CreatePendingResult, so the tag intent comes back through the
        /// activity result path carrying this code.
        /// </summary>
        public const int RequestCode = 498738923;

        protected bool Listening;
        /// <summary>
        /// Handed to NfcResultHandler in the constructor; the OnMessageReceived accessors edit this
        /// list.
        /// </summary>
        private readonly List<Action<NfcData>> _onNfcMessageReceived = new List<Action<NfcData>>();
        #endregion

        #region Constructor
        public AndroidNfcManager() {
            // Throws when the device has no NFC adapter, so a constructed manager holds a non-null
            // adapter until Dispose.
            NfcAdapter = NfcAdapter.GetDefaultAdapter(MainActivity.Instance);
            if (NfcAdapter == null) {
                throw new Exception("This device does not support NFC.");
            }

            BroadcastReceiver = new NfcAdapterBroadcastReceiver();
            // SingleTop keeps the intent from stacking a new copy of the main activity, and
            // UpdateCurrent replaces the extras of an existing pending intent with the same
            // request code.
            NfcReaderIntent = MainActivity.Instance.CreatePendingResult(RequestCode,
            new Intent(MainActivity.Instance, MainActivity.Instance.GetType()).AddFlags(ActivityFlags.SingleTop),
            PendingIntentFlags.UpdateCurrent);

            ResultHandler = new NfcResultHandler(_onNfcMessageReceived);
        }
        #endregion

        #region Interface INfcManager

        /// <inheritdoc/>
        public event Action<NfcData> OnMessageReceived {
            add {
                _onNfcMessageReceived.Add(value);
                if (!Listening) StartListener(this, EventArgs.Empty);
            }
            remove {
                _onNfcMessageReceived.Remove(value);
                // The enabled hook is dropped only when the last subscriber goes; StopListener
                // leaves it in place, so turning NFC back on restarts listening while subscribers
                // remain.
                if (_onNfcMessageReceived.Count == 0) {
                    // prevent to restart listener again, when the last NFC handler is removed
                    BroadcastReceiver.OnNfcEnabledEvents -= StartListener;

                    StopListener(this, EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Methods
        protected void StartListener(object sender, EventArgs args) {
            if (Listening) return;
            try {
                // First remove the result listener
                AApplication.Instance.RemoveActivityResultListener(ResultHandler);

                // Register every listener
                AApplication.Instance.RegisterActivityResultListener(ResultHandler);
                // Each handler is removed before it is added, so repeated calls never leave it
                // subscribed twice.
                BroadcastReceiver.OnNfcEnabledEvents -= StartListener;
                BroadcastReceiver.OnNfcEnabledEvents += StartListener;
                BroadcastReceiver.OnNfcDisabledEvents -= StopListener;
                BroadcastReceiver.OnNfcDisabledEvents += StopListener;
                MainActivity.Instance.OnSuspendAppEvents -= DisableForegroundDispatch;
                MainActivity.Instance.OnResumeAppEvents -= EnableForegroundDispatch;
                MainActivity.Instance.OnSuspendAppEvents += DisableForegroundDispatch;
                MainActivity.Instance.OnResumeAppEvents += EnableForegroundDispatch;
                // Dispatch starts right away rather than waiting for the next resume event.
                EnableForegroundDispatch(null, null);
            } catch (Exception) {
                // On any failure, what was registered so far is undone before the exception is
                // rethrown.
                Listening = false;
                StopListener(sender, args);
                throw;
            }
        }

        protected void StopListener(object sender, EventArgs args) {
            try {
                DisableForegroundDispatch(this, null);
                // Remove every listener
                BroadcastReceiver.OnNfcDisabledEvents -= StopListener;
                MainActivity.Instance.OnResumeAppEvents -= EnableForegroundDispatch;
                AApplication.Instance.RemoveActivityResultListener(ResultHandler);
                MainActivity.Instance.OnSuspendAppEvents -= DisableForegroundDispatch;
            } finally {
                // Listening is cleared even if a step above throws.
                Listening = false;
            }
        }

        protected void DisableForegroundDispatch(object sender, EventArgs eventArgs) {
            NfcAdapter.DisableForegroundDispatch(MainActivity.Instance);
        }

        protected void EnableForegroundDispatch(object sender, EventArgs eventArgs) {
            // A tag matches the tech-discovered filter only if it supports every technology in one
            // inner array, here just Ndef.
            var techListsArray = new[] { new[] { typeof(Ndef).Name } };

            var ndefDetected = new IntentFilter(NfcAdapter.ActionNdefDiscovered);
            var techDetected = new IntentFilter(NfcAdapter.ActionTechDiscovered);
            var tagDetected = new IntentFilter(NfcAdapter.ActionTagDiscovered);
            try {
                ndefDetected.AddDataType("*/*");
            } catch (IntentFilter.MalformedMimeTypeException ex) {
                throw new Java.Lang.RuntimeException("fail", ex);
            }

            IntentFilter[] intentFiltersArray = { ndefDetected, techDetected, tagDetected };
            NfcAdapter.EnableForegroundDispatch(MainActivity.Instance, NfcReaderIntent, intentFiltersArray, techListsArray);
        }
        /// <inheritdoc/>
        public bool NfcEnabled => NfcAdapter.IsEnabled;

        /// <inheritdoc />
        public void TryEnableNfc() {
            // Returns at once if NFC is on; otherwise asks the user and, on confirmation, opens
            // the system NFC settings screen.
            if (NfcEnabled) return;

            EvviRel.AppBase.MApplication.Instance.ShowConfirmMessage(EvviRel.AppBase.MApplication.Translate("NFC_Disabled", "NFC-Adapter ist ausgeschaltet"),
                EvviRel.AppBase.MApplication.Translate("NFC_AskEnable", "Jetzt einschalten?"),
                new EvviRel.AppBase.MEventHandler(_ => {
                    MainActivity.Instance.StartActivity(new Intent("android.settings.NFC_SETTINGS"));
                    return EvviRel.AppBase.EventResult.OK(null);
                }),
                new EvviRel.AppBase.MEventHandler(_ => EvviRel.AppBase.EventResult.Canceled()));
        }

        #endregion
    }
}
