/*
 * Holds the server's single string reply from its result parameter.
 */
using Newtonsoft.Json;

namespace MOT.ViewModel.Forms.Script.Remote.Datatypes
{

    public class ExecuteFormCallResponse
    {

        [JmsParameter("result")]
        public string Result { get; set; }

    }

}
