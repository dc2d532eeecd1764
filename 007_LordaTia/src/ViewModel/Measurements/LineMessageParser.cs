using EvviRel.AppBase.Communication;

namespace LordaTia.ViewModel.Measurements;

/// <summary>
/// Splits a stream on CR LF. The line is returned without the terminator, but the terminator is
/// consumed.
/// </summary>
class LineMessageParser : IMessageParser {
    public MessageParserResponse Parse(MessageParserRequest request) {
        var response = new MessageParserResponse();
        int i;
        for (i = 0; i < request.Count; i++) {
            // Buffer[i+1] is read only within Count. A CR that ends the data is kept as data, so
            // a CR LF split across two chunks does not end the line.
            if (request.Buffer[i] == 13 && i + 1 < request.Count && request.Buffer[i+1] == 10) {
                break;
            }
        }

        response.Completed = i < request.Count;
        response.Offset = 0;
        response.Count = i;
        // Example: for "AB\r\n", Count is 2 and Consumed is 4. With no CR LF yet, nothing is
        // marked complete.
        response.Consumed = i + (response.Completed ? 2 : 0);
        return response;
    }
}
