/*
 * Links a task to a suggested material and quantity as an XML-serializable bean. Only the numeric
 * ids and Quantity travel in XML; MaterialMaster is excluded by XmlIgnore, so after
 * deserialization it is null and MaterialMasterId is the only link.
 */
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Warehousing.Materials;
using System;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace EvveTra.Communication.Datatypes.Task
{
    [XmlInclude(typeof(EvviRel.AppBase.Model.BindableBase))]
    public class MWCTaskSuggestedMaterial : EvviRel.AppBase.Model.BindableBase, IBean
    {
        private int _Id;
        /// <summary>
        /// Primary key (object-id)
        ///</summary>
        [XmlElement(ElementName = "Id")]
        public int Id
        {
            get { return _Id; }
            set { SetProperty(ref _Id, value); }
        }
        /// <summary>
        /// Nothing here keeps this object and MaterialMasterId in step; setting one leaves the
        /// other unchanged.
        /// </summary>
        private IMaterialMaster _MaterialMaster;
        [XmlIgnore]
        public IMaterialMaster MaterialMaster
        {
            get { return _MaterialMaster; }
            set { SetProperty(ref _MaterialMaster, value); }
        }
        private int _MaterialMasterId;
        [XmlElement(ElementName = "MaterialMasterId")]
        public int MaterialMasterId
        {
            get => _MaterialMasterId;
            set => SetProperty(ref _MaterialMasterId, value);
        }
        /// <summary>
        /// Plain int with no range check, so zero or negative values are accepted as set.
        /// </summary>
        private int _Quantity;
        [XmlElement(ElementName = "Quantity")]
        public int Quantity
        {
            get { return _Quantity; }
            set { SetProperty(ref _Quantity, value); }
        }
        /// <summary>
        /// Id of the owning task; it stays 0 when absent from the XML.
        /// </summary>
        private int _TaskId;
        [XmlElement(ElementName = "TaskId")]
        public int TaskId
        {
            get { return _TaskId; }
            set { SetProperty(ref _TaskId, value); }
        }
        #region abstract Java Entity - Class Name
        public virtual String getJavaEntityClassName()
        {
            return "ch.evvirel.peltaren.monomot.comm.datatypes.task.MWCTaskSuggestedMaterial";
        }
        #endregion
    }
}
