/*
 * Defines one method that turns a MessageParserRequest into a MessageParserResponse.
 */
using EvviRel.AppBase.Communication;
using MOT.Communication.Datatypes.Task;
using System.Text.Json;

namespace LordaTia.ViewModel.Measurements {
    interface IMessageParser {
        public MessageParserResponse Parse(MessageParserRequest request);
    }
}
