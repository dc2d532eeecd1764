/*
 * Carries one offer file as an XML-serializable bean: the raw bytes plus name, extension and size
 * metadata, each set through the inherited SetProperty.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;
using System.Xml.Serialization;

namespace EvveTra.Communication.Datatypes.Task.OfferP2C
{
    [XmlInclude(typeof(BindableBase))]
    public class MP2COfferDocument : BindableBase, IBean
    {
        /// <summary>
        /// XmlSerializer writes a byte array as base64 text, so the XML grows by about a third; a
        /// 3000-byte body becomes 4000 characters.
        /// </summary>
        private byte[] _Body;
        [XmlElement(ElementName = "Body")]
        public byte[] Body
        {
            get { return _Body; }
            set { SetProperty(ref _Body, value); }
        }
        /// <summary>
        /// Kept apart from Filename; nothing here joins the two or checks that they agree.
        /// </summary>
        private String _FileExtension;
        /// <summary>
        ///  Extension of the file
        ///</summary>
        [XmlElement(ElementName = "FileExtension")]
        public String FileExtension
        {
            get { return _FileExtension; }
            set { SetProperty(ref _FileExtension, value); }
        }
        private String _Filename;
        /// <summary>
        ///  Name of the file
        ///</summary>
        [XmlElement(ElementName = "Filename")]
        public String Filename
        {
            get { return _Filename; }
            set { SetProperty(ref _Filename, value); }
        }
        private String _Name;
        /// <summary>
        ///  Name of the document
        ///</summary>
        [XmlElement(ElementName = "Name")]
        public String Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value); }
        }
        /// <summary>
        /// Set independently of Body and never computed from Body.Length; as an Int32 it cannot
        /// exceed 2,147,483,647.
        /// </summary>
        private Int32 _Size;
        /// <summary>
        ///  The size of this document
        ///</summary>
        [XmlElement(ElementName = "Size")]
        public Int32 Size
        {
            get { return _Size; }
            set { SetProperty(ref _Size, value); }
        }
        #region abstract Java Entity - Class Name
        /// <summary>
        /// Fixed Java-style class name for this type; virtual, so a subclass can report its own.
        /// </summary>
        public virtual String getJavaEntityClassName()
        {
            return "ch.evvirel.peltaren.monomot.comm.datatypes.task.offerP2C.MP2COfferDocument";
        }
        #endregion
    }
}
