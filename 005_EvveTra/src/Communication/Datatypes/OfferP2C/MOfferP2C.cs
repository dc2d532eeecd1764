/*
 * Describes an offer as a list of entries, together with one separate entry, a signature, the
 * signer's name, a task id, a flag and an offer type. The OFFER_TYPE constants give the codes for
 * OfferType. The constructor fills Entries with an empty list, so a newly built offer can take
 * entries right away. Every other field starts at its type's default.
 */
using MOT.Communication.Datatypes.Report;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;


namespace EvveTra.Communication.Datatypes.OfferP2C
{
    public class MOfferP2C : BindableBase, IBean
    {
        /// <summary> Default </summary>
        public const int OFFER_TYPE_UNKNOWN = 0;

        /// <summary> Only Repair </summary>
        public const int OFFER_TYPE_REPAIR = 10;

        /// <summary> Only Exchange </summary>
        public const int OFFER_TYPE_EXCHANGE = 20;

        /// <summary> Repair/Exchange </summary>
        public const int OFFER_TYPE_REPAIREXCAHNGE = 30;
        /// <summary>
        /// Starts as an empty list from the constructor, but the setter accepts null, so a null
        /// list is still possible after assignment.
        /// </summary>
        private List<MOfferP2CEntry> _Entries;
        /// <summary>
        /// Held apart from Entries; nothing here adds it to the list or keeps the two in step.
        /// </summary>
        private MOfferP2CEntry _Entry;
        private bool _FromMRIC;
        /// <summary>
        /// Starts at 0, which equals OFFER_TYPE_UNKNOWN. The setter accepts any int, not only the
        /// four declared codes.
        /// </summary>
        private int _OfferType;
        private MSignature _Signature;
        private string _Signer;
        private int _TaskId;

        public MOfferP2C() 
        {
          // Assigned through the property, so SetProperty also runs during construction.
          Entries = new List<MOfferP2CEntry>();
        }
        public virtual string getJavaEntityClassName() { return "ch.evvirel.peltaren.monomot.comm.datatypes.OfferP2C.MOfferP2C";
        }
        public List<MOfferP2CEntry> Entries {
            get { return _Entries;
            }
            set {
          SetProperty(ref _Entries, value, "Entries");
            }
        }
        public MOfferP2CEntry Entry {
            get { return _Entry;
            }
            set {
          SetProperty(ref _Entry, value, "Entry");
            }
        }
        public bool FromMRIC {
            get { return _FromMRIC;
            }
            set {
          SetProperty(ref _FromMRIC, value, "FromMRIC");
            }
        }
        public int OfferType {
            get { return _OfferType;
            }
            set {
          SetProperty(ref _OfferType, value, "OfferType");
            }
        }
        public MSignature Signature {
            get { return _Signature;
            }
            set {
          SetProperty(ref _Signature, value, "Signature");
            }
        }
        public string Signer {
            get { return _Signer;
            }
            set {
          SetProperty(ref _Signer, value, "Signer");
            }
        }
        /// <summary>
        /// An int here, while StoreSalesServiceReportResponse.TaskId is a long.
        /// </summary>
        public int TaskId {
            get { return _TaskId;
            }
            set {
          SetProperty(ref _TaskId, value, "TaskId");
            }
        }



    }
}
