using EvviRel.AppBase.Communication;

namespace LordaTia.ViewModel.Measurements;

class TgEuroPackedMessageParser : IMessageParser {
    public static readonly char CStx = (char)0x02;

    public static readonly char CEtx = (char)0x03;

    private bool _stxFound;
    /// <summary>
    /// Create an instance of TgEuroPackedMessageParser and tell if the STX has been found yet.
    /// If the initial value is false, the parser is assuming that the buffer is completely composed of
    /// meaningful data, that hopefully is packed inside a STX-ETX envelope. Because there is no mean to
    /// distinguish the measure messages sent by the TgEuro apparatus, the measures are sent packed,
    /// while the request-response messages are sent unpacked.
    /// In order to successfully parse the messages coming from the TgEuro apparatus, we must first understand
    /// if the reader is trying to read a message packed or not.
    /// </summary>
    /// <param name="stxFound"></param>
    public TgEuroPackedMessageParser(bool stxFound = true)
        => _stxFound = stxFound;

    /// <summary>
    /// Returns the bytes between STX and ETX. When the parser starts without STX, the data begins
    /// right at the payload.
    /// </summary>
    public MessageParserResponse Parse(MessageParserRequest request) {
        var response = new MessageParserResponse();

        int i = 0;
        if (_stxFound) {
            for (; i < request.Count; i++) {
                if (request.Buffer[i] == CStx) {
                    break;
                }
            }

            if (i < request.Count) {
                // Skips the STX byte itself, so Offset points at the first payload byte.
                i++;
                _stxFound = false;
            }
        }

        int start = i;

        if (!_stxFound) {
            for (; i < request.Count; i++) {
                if (request.Buffer[i] == CEtx) {
                    break;
                }
            }

            if (i < request.Count) {
                response.Completed = true;
                // After an ETX the next message must start with a new STX.
                _stxFound = true;
            }
        }

        int end = i;

        response.Offset = start;
        response.Count = end - start;
        // Consumed includes the ETX when one is found.
        response.Consumed = response.Completed ? i + 1 : i;
        return response;
    }
}
