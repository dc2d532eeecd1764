/*
 * Keeps handler lists for NFC enabled and disabled notifications behind custom event accessors,
 * and overrides the broadcast receive hook, which reads the incoming intent's action.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Nfc;


namespace EvviRel.PlatformAndroid.Nfc {
    public class NfcAdapterBroadcastReceiver : BroadcastReceiver {
        #region Events
        public event EventHandler OnNfcDisabledEvents {
            add => _onNfcDisabledEvents.Add(value);
            remove => _onNfcDisabledEvents.Remove(value);
        }

        public event EventHandler OnNfcEnabledEvents {
            add => _onNfcEnabledEvents.Add(value);
            remove => _onNfcEnabledEvents.Remove(value);
        }
        #endregion

        #region Fields
        /// <summary>
        /// Plain lists: adding a handler twice keeps two entries and each remove takes out one, so
        /// callers remove before adding.
        /// </summary>
        private readonly List<EventHandler> _onNfcDisabledEvents = new List<EventHandler>();
        private readonly List<EventHandler> _onNfcEnabledEvents = new List<EventHandler>();
        #endregion

        #region Methods
        public override void OnReceive(Context context, Intent intent) {
            var action = intent.Action;           
        }
        #endregion
    }
}
