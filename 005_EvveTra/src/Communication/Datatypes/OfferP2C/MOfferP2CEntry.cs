/*
 * Holds one offer line as a category, a field name and a field value, all as strings, plus an
 * optional sequence number. Each setter goes through SetProperty with its property name.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace EvveTra.Communication.Datatypes.OfferP2C
{
    public class MOfferP2CEntry : BindableBase, IBean
    {
        private string _Category;
        private string _Fieldname;
        private string _Fieldvalue;
        /// <summary>
        /// Nullable, so an entry can have no position at all. Nothing here sorts entries by this
        /// value or keeps it unique.
        /// </summary>
        private int? _Sequence;
        public virtual string getJavaEntityClassName() { return "ch.evvirel.peltaren.monomot.comm.datatypes.OfferP2C.MOfferP2CEntry";
        }
        public string Category {
            get { return _Category;
            }
            set {
          SetProperty(ref _Category, value, "Category");
            }
        }
        public string Fieldname {
            get { return _Fieldname;
            }
            set {
          SetProperty(ref _Fieldname, value, "Fieldname");
            }
        }
        /// <summary>
        /// The value is a plain string whatever it represents, so numbers and flags arrive as text.
        /// </summary>
        public string Fieldvalue {
            get { return _Fieldvalue;
            }
            set {
          SetProperty(ref _Fieldvalue, value, "Fieldvalue");
            }
        }
        public int? Sequence {
            get { return _Sequence;
            }
            set {
          SetProperty(ref _Sequence, value, "Sequence");
            }
        }



    }
}
