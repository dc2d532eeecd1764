/*
 * Decides from the first byte received whether a measurement arrives as a CR LF line or as an
 * STX-ETX packet, then hands each later call to the matching parser.
 */
using EvviRel.AppBase.Communication;

namespace LordaTia.ViewModel.Measurements;

class WaitMeasureParser : IMessageParser {
    private bool _packed;
    private bool _determined;
    private readonly TgEuroPackedMessageParser _tgEuroPackedParser;

    public WaitMeasureParser()
        => _tgEuroPackedParser = new TgEuroPackedMessageParser(false);

    public MessageParserResponse Parse(MessageParserRequest request) {
        var response = new MessageParserResponse();

        // Empty input returns a default response and leaves the mode undecided.
        if (request.Count <= 0) {
            return response;
        }
        if (_determined) {
            // LineMessageParser keeps no state, so a new one per call is enough; the packed parser
            // is kept because it tracks ETX progress.
            var notPackedParser = new LineMessageParser();

            if (!_packed) {
                return notPackedParser.Parse(request);
            }
            else {
                return _tgEuroPackedParser.Parse(request);
            }
        }

        // The deciding call consumes exactly one byte: CR or LF completes an empty message, any
        // other byte except STX is returned as the first byte of a line, and STX is dropped.
        response.Offset = 0;
        response.Consumed = 1;

        if (request.Buffer[0] == 10 || request.Buffer[0] == 13) {
            response.Completed = true;
            response.Count = 0;
            _packed = false;
        }
        else if (request.Buffer[0] != TgEuroPackedMessageParser.CStx) {
            response.Completed = false;
            response.Count = 1;
            _packed = false;
        }
        else {
            response.Completed = false;
            response.Count = 0;
            _packed = true;
        }

        _determined = true;

        return response;
    }
}
