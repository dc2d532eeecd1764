using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Report;
using System;
using System.Xml.Serialization;
using EvveTra.Communication.Datatypes.OfferP2C;

namespace EvveTra.Communication.Datatypes.Task.OfferP2C
{
    /// <summary>
    /// The CMD_ values below are the only ones AcceptanceCommand is meant to take; they are spaced
    /// in steps of ten and sent as plain numbers, so an existing value must never be renumbered.
    /// </summary>
    [XmlInclude(typeof(BindableBase))]
    public class MP2COfferCreationRequest : BindableBase, IBean
    {
        /// <summary>
        /// Save the offer only, without any other activity
        /// </summary>
        public const Int32 CMD_SAVE_ONLY = 10;
        /// <summary>
        /// Accept the repair-offer
        /// </summary>
        public const Int32 CMD_ACCEPT_REPAIR = 20;
        /// <summary>
        /// Accept the exchange-offer
        /// </summary>
        public const Int32 CMD_ACCEPT_EXCHANGE = 30;
        /// <summary>
        /// Invalidate the last offer.
        /// Note: the last offer must be of type CMD_SAVE_ONLY
        /// or the return code of this operation will be MConstants.RC_FAIL!
        /// </summary>
        public const Int32 CMD_INVALIDATE_OFFER = 40;
        /// <summary>
        /// Reject the current offer.
        /// </summary>
        public const Int32 CMD_REJECT_OFFER = 50;
        /// <summary>
        /// Rebuild the PDF-Offer
        /// </summary>
        public const Int32 CMD_REBUILD_PDF_OFFER = 60;

        #region declaration of properties

        /// <summary>
        /// Holds one of the CMD_ constants; besides 10, 20 and 30 the constants also define 40
        /// (invalidate), 50 (reject) and 60 (rebuild the PDF).
        /// </summary>
        private Int32 _AcceptanceCommand;
        /// <summary>
        /// The command of what to do after the offer was saved (one of the CMD_ constants).
        /// <list type="bullet">
        /// <item>10: just save the offer</item>
        /// <item>20: the client accepts the repair-offer</item>
        /// <item>30: the client accepts the exchange-offer</item>
        /// </list>
        /// </summary>
        [XmlElement(ElementName = "AcceptanceCommand")]
        public Int32 AcceptanceCommand
        {
            get { return _AcceptanceCommand; }
            set { SetProperty(ref _AcceptanceCommand, value); }
        }

        private String _ActivityText;
        /// <summary>
        /// Any string message that should appear in the activity log
        ///</summary>
        [XmlElement(ElementName = "ActivityText")]
        public String ActivityText
        {
            get { return _ActivityText; }
            set { SetProperty(ref _ActivityText, value); }
        }
        /// <summary>
        /// Nullable so that a missing element means "let the service choose the number"; zero is a
        /// real value here and is not treated as missing.
        /// </summary>
        private Nullable<Int32> _ExchangeOfferNr;
        /// <summary>
        /// If not NULL, set the exchange-offer-nr to this value.
        /// Otherwise, let the STC-WE-Webservice set the number.
        ///</summary>
        [XmlElement(ElementName = "ExchangeOfferNr")]
        public Nullable<Int32> ExchangeOfferNr
        {
            get { return _ExchangeOfferNr; }
            set { SetProperty(ref _ExchangeOfferNr, value); }
        }
        private MOfferP2C _Offer;
        /// <summary>
        /// The offer data
        ///</summary>
        [XmlElement(ElementName = "Offer")]
        public MOfferP2C Offer
        {
            get { return _Offer; }
            set { SetProperty(ref _Offer, value); }
        }
        private MSignature _Signature;
        /// <summary>
        /// The the signature of the MonoMoto engineer that created the offer.
        ///</summary>
        [XmlElement(ElementName = "Signature")]
        public MSignature Signature
        {
            get { return _Signature; }
            set { SetProperty(ref _Signature, value); }
        }
        /// <summary>
        /// Nullable, so a request without this element deserialises to null and not to
        /// DateTime.MinValue.
        /// </summary>
        private Nullable<DateTime> _Timestamp;
        /// <summary>
        ///  Timestamp when the offer was created
        ///</summary>
        [XmlElement(ElementName = "Timestamp")]
        public Nullable<DateTime> Timestamp
        {
            get { return _Timestamp; }
            set { SetProperty(ref _Timestamp, value); }
        }
        #endregion
        #region abstract Java Entity - Class Name
        /// <summary>
        /// Must match the back-end entity name exactly; note the lower-case "offerP2C" package
        /// segment.
        /// </summary>
        public virtual String getJavaEntityClassName()
        {
            return "ch.evvirel.peltaren.monomot.comm.datatypes.task.offerP2C.MP2COfferCreationRequest";
        }
        #endregion
    }
}
