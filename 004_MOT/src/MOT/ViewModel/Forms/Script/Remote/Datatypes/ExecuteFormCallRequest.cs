/*
 * Request asking the server to run a named form function with one string argument; each annotated
 * property is sent under its JmsParameter name.
 */
namespace MOT.ViewModel.Forms.Script.Remote.Datatypes
{

    public class ExecuteFormCallRequest : JmsRequestBase
    {

        public override string JmsClassPath => "ch.evvirel.mlogistics.bl.msg.form.js.ExecuteFormCallRequest";

        [JmsParameter("formId")]
        public long? FormId { get; set; }
        [JmsParameter("formType")]
        public string FormType { get; set; }

        [JmsParameter("ownerId")]
        public long? OwnerId { get; set; }

        [JmsParameter("configId")]
        public long? ConfigId { get; set; }
        /// <summary>
        /// Not nullable, unlike the other ids, so it is always sent, as 0 when unset.
        /// </summary>
        [JmsParameter("versionId")]
        public long VersionId { get; set; }

        [JmsParameter("functionName")]
        public string Function { get; set; }

        [JmsParameter("arg")]
        public string Argument { get; set; }

    }

}
