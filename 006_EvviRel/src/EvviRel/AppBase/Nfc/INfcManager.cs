/*
 * Disposable NFC access: check or request enabling, and receive messages through an event.
 */
using System;
namespace EvviRel.AppBase.Nfc
{
    public interface INfcManager : IDisposable
    {
        Boolean NfcEnabled { get; }

        void TryEnableNfc();

        event Action<NfcData> OnMessageReceived;
    }
}
