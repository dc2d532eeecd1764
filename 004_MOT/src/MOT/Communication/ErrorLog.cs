/*
 * Bean for an error log record. ParseEntity builds it from an exception element and fills only
 * errorCode and errorMessage, and Parse raises it as a JmsErrorLogException.
 */
using System;
using EvviRel.AppBase.Xml;

namespace MOT.Communication
{

    public class ErrorLog : IBean
    {
        public DateTime created { get; set; }
        public string createdBy { get; set; }
        public string entity { get; set; }
        public string errorCode { get; set; }
        public string errorMessage { get; set; }
        public string eventId { get; set; }
        public int priority { get; set; }
        public DateTime updated { get; set; }
        public string updatedBy { get; set; }
        public int versionnr { get; set; }

		/// <summary>
		/// Supplies the class attribute that serializeEntity writes for this bean.
		/// </summary>
		public string getJavaEntityClassName() {
			return "ch.evvirel.common.om.logging.ErrorLog";
		}
    }

}
