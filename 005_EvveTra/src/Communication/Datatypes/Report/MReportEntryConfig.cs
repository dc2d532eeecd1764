/*
 * Describes one configured report field as an XML-serializable bean: a name plus two flags that
 * MReportConfig reads after finding this entry by FieldName.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;
using System.Xml.Serialization;

namespace EvveTra.Communication.Datatypes.Report
{
    [XmlInclude(typeof(BindableBase))]
    public class MReportEntryConfig : BindableBase, IBean
    {
        /// <summary>
        /// Lookup key that MReportConfig compares with ==, so a value differing only in case or
        /// spaces is never found.
        /// </summary>
        private String _FieldName;
        [XmlElement(ElementName = "FieldName")]
        public String FieldName
        {
            get { return _FieldName; }
            set { SetProperty(ref _FieldName, value); }
        }

        /// <summary>
        /// Read by MReportConfig.IsPrecondition; it stays false when the element is absent from the
        /// XML.
        /// </summary>
        private Boolean _MandatoryCondition;
        [XmlElement(ElementName = "MandatoryCondition")]
        public Boolean MandatoryCondition
        {
            get { return _MandatoryCondition; }
            set { SetProperty(ref _MandatoryCondition, value); }
        }

        private Boolean _MandatoryInResume;
        [XmlElement(ElementName = "MandatoryInResume")]
        public Boolean MandatoryInResume
        {
            get { return _MandatoryInResume; }
            set { SetProperty(ref _MandatoryInResume, value); }
        }
        #region abstract Java Entity - Class Name
        public virtual String getJavaEntityClassName()
        {
            return "ch.evvirel.peltaren.monomot.comm.datatypes.report.MReportEntryConfig";
        }
        #endregion
    }
}
