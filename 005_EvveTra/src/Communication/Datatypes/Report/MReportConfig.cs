/*
 * Holds a report's configuration as an XML-serializable bean whose setters all go through the
 * inherited SetProperty. IsPrecondition and IsPostCondition look an entry up in Entries by exact
 * FieldName and return one of its two flags, or false when no entry matches.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace EvveTra.Communication.Datatypes.Report
{
    [XmlInclude(typeof(BindableBase))]
    public class MReportConfig : BindableBase, IBean
    {
        /// <summary>
        /// Answers whether the named field is a mandatory condition, using the MandatoryCondition
        /// flag of its entry.
        /// </summary>
        public Boolean IsPrecondition(String parName)
        {
            // Names are compared with ==, so case and whitespace must match exactly; an empty list
            // or a missing name gives false, and a null Entries makes the LINQ call throw
            // ArgumentNullException.
            if (Entries.All(delegate (MReportEntryConfig en) { return en.FieldName != parName; }))
            { return false; }

            // First is only reached once a match is known to exist, so it cannot throw; with
            // repeated names the earliest entry decides, e.g. A(true) then A(false) gives true for
            // A.
            return Entries.First(delegate (MReportEntryConfig en) { return en.FieldName == parName; }).MandatoryCondition;
        }

        /// <summary>
        /// Same lookup as IsPrecondition, but reads MandatoryInResume instead of
        /// MandatoryCondition.
        /// </summary>
        public Boolean IsPostCondition(String parName)
        {
            if (Entries.All(delegate (MReportEntryConfig en) { return en.FieldName != parName; }))
            { return false; }

            return Entries.First(delegate (MReportEntryConfig en) { return en.FieldName == parName; }).MandatoryInResume;
        }

        private Boolean _CloseTaskAfter;
        [XmlElement(ElementName = "CloseTaskAfter")]
        public Boolean CloseTaskAfter
        {
            get { return _CloseTaskAfter; }
            set { SetProperty(ref _CloseTaskAfter, value); }
        }

        private Boolean _DisplayMaterialValue;
        /// <summary>
        /// whether the material value should be displayed
        ///</summary>
        [XmlElement(ElementName = "DisplayMaterialValue")]
        public Boolean DisplayMaterialValue
        {
            get { return _DisplayMaterialValue; }
            set { SetProperty(ref _DisplayMaterialValue, value); }
        }

        /// <summary>
        /// List order matters for repeated field names; XmlElement on the list writes each item as
        /// its own Entries element with no wrapper.
        /// </summary>
        private List<MReportEntryConfig> _Entries;
        [XmlElement(ElementName = "Entries")]
        public List<MReportEntryConfig> Entries
        {
            get { return _Entries; }
            set { SetProperty(ref _Entries, value); }
        }

        private String _ReportName;
        [XmlElement(ElementName = "ReportName")]
        public String ReportName
        {
            get { return _ReportName; }
            set { SetProperty(ref _ReportName, value); }
        }

        private String _ResumeType;
        [XmlElement(ElementName = "ResumeType")]
        public String ResumeType
        {
            get { return _ResumeType; }
            set { SetProperty(ref _ResumeType, value); }
        }
        #region abstract Java Entity - Class Name
        /// <summary>
        /// Returns a fixed Java-style class name string for this type; virtual, so a subclass can
        /// report a different one.
        /// </summary>
        public virtual String getJavaEntityClassName()
        {
            return "ch.evvirel.peltaren.monomot.comm.datatypes.report.MReportConfig";
        }
        #endregion
    }
}
