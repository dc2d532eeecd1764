/*
 * Carries one row of a price list as an XML-serializable bean: appliance identifiers, two flags,
 * and price, discount and physical values. Each property uses a private backing field, an
 * XmlElement name equal to the property name, and a setter routed through the inherited
 * SetProperty. MP2CPriceListSyncResult holds a list of these rows in its SyncValues.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;
using System.Xml.Serialization;

namespace EvveTra.Communication.Datatypes.Sync
{
    [XmlInclude(typeof(BindableBase))]
    public class MP2CPriceListElement : BindableBase, IBean
    {
        /// <summary>
        /// Plain flag with no logic here; it stays false when the element is missing, since a bool
        /// defaults to false.
        /// </summary>
        private Boolean _Accessory;
        [XmlElement(ElementName = "Accessory")]
        public Boolean Accessory
        {
            get { return _Accessory; }
            set { SetProperty(ref _Accessory, value); }
        }

        /// <summary>
        /// Also false when the element is absent, so a row sent without Active reads as false.
        /// </summary>
        private Boolean _Active;
        [XmlElement(ElementName = "Active")]
        public Boolean Active
        {
            get { return _Active; }
            set { SetProperty(ref _Active, value); }
        }

        private String _Art;
        [XmlElement(ElementName = "Art")]
        public String Art
        {
            get { return _Art; }
            set { SetProperty(ref _Art, value); }
        }

        /// <summary>
        /// Discount kept as text, not a number; no format or unit is enforced, so null, empty or
        /// non-numeric values pass through unchanged.
        /// </summary>
        private String _BasicDiscount;
        [XmlElement(ElementName = "BasicDiscount")]
        public String BasicDiscount
        {
            get { return _BasicDiscount; }
            set { SetProperty(ref _BasicDiscount, value); }
        }

        private String _Color;
        [XmlElement(ElementName = "Color")]
        public String Color
        {
            get { return _Color; }
            set { SetProperty(ref _Color, value); }
        }

        private String _Dimension;
        [XmlElement(ElementName = "Dimension")]
        public String Dimension
        {
            get { return _Dimension; }
            set { SetProperty(ref _Dimension, value); }
        }

        /// <summary>
        /// Integer key that stays 0 when the Id element is missing, so 0 cannot be told apart from
        /// an absent value.
        /// </summary>
        private Int32 _Id;
        /// <summary>
        ///  ID 
        ///</summary>
        [XmlElement(ElementName = "Id")]
        public Int32 Id
        {
            get { return _Id; }
            set { SetProperty(ref _Id, value); }
        }

        /// <summary>
        /// Like the other price fields, a string whose numeric meaning is left to the code that
        /// reads it.
        /// </summary>
        private String _InstallPrice;
        [XmlElement(ElementName = "InstallPrice")]
        public String InstallPrice
        {
            get { return _InstallPrice; }
            set { SetProperty(ref _InstallPrice, value); }
        }

        private String _Model;
        /// <summary>
        /// Model 8NC
        ///</summary>
        [XmlElement(ElementName = "Model")]
        public String Model
        {
            get { return _Model; }
            set { SetProperty(ref _Model, value); }
        }

        /// <summary>
        /// Kept separate from Model; both are free text, and nothing here checks their length or
        /// links one to the other.
        /// </summary>
        private String _Model12NC;
        /// <summary>
        /// Appliance 12NC
        ///</summary>
        [XmlElement(ElementName = "Model12NC")]
        public String Model12NC
        {
            get { return _Model12NC; }
            set { SetProperty(ref _Model12NC, value); }
        }

        private String _Norm;
        /// <summary>
        /// Norm number (VHB)
        ///</summary>
        [XmlElement(ElementName = "Norm")]
        public String Norm
        {
            get { return _Norm; }
            set { SetProperty(ref _Norm, value); }
        }

        /// <summary>
        /// Text value; callers that compare or sum prices must parse it and decide how to treat
        /// null or empty.
        /// </summary>
        private String _Price;
        /// <summary>
        /// Repair price (RechnPreis)
        ///</summary>
        [XmlElement(ElementName = "Price")]
        public String Price
        {
            get { return _Price; }
            set { SetProperty(ref _Price, value); }
        }

        private String _ProdFamily;
        /// <summary>
        /// Product family (ProdFamily)
        ///</summary>
        [XmlElement(ElementName = "ProdFamily")]
        public String ProdFamily
        {
            get { return _ProdFamily; }
            set { SetProperty(ref _ProdFamily, value); }
        }

        private String _RecyclePrice;
        [XmlElement(ElementName = "RecyclePrice")]
        public String RecyclePrice
        {
            get { return _RecyclePrice; }
            set { SetProperty(ref _RecyclePrice, value); }
        }

        /// <summary>
        /// Text like BasicDiscount; nothing here combines the two discounts.
        /// </summary>
        private String _SpecialActionDiscount;
        [XmlElement(ElementName = "SpecialActionDiscount")]
        public String SpecialActionDiscount
        {
            get { return _SpecialActionDiscount; }
            set { SetProperty(ref _SpecialActionDiscount, value); }
        }

        private String _SpecialActionText;
        [XmlElement(ElementName = "SpecialActionText")]
        public String SpecialActionText
        {
            get { return _SpecialActionText; }
            set { SetProperty(ref _SpecialActionText, value); }
        }

        private String _TwoManPrice;
        [XmlElement(ElementName = "TwoManPrice")]
        public String TwoManPrice
        {
            get { return _TwoManPrice; }
            set { SetProperty(ref _TwoManPrice, value); }
        }

        /// <summary>
        /// Stored as text, so any unit or decimal separator is whatever the sender supplied.
        /// </summary>
        private String _Weight;
        /// <summary>
        ///  Weight
        ///</summary>
        [XmlElement(ElementName = "Weight")]
        public String Weight
        {
            get { return _Weight; }
            set { SetProperty(ref _Weight, value); }
        }
        #region abstract Java Entity - Class Name
        /// <summary>
        /// Fixed Java-style class name for this type; virtual, so a subclass can override it.
        /// </summary>
        public virtual String getJavaEntityClassName()
        {
            return "ch.evvirel.peltaren.monomot.comm.datatypes.sync.MP2CPriceListElement";
        }
        #endregion
    }
}
