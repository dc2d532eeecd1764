/*
 * Holds one bool flag and eight string values under the property names shown. Every setter passes
 * its value and a literal name to SetProperty. The string values are stored exactly as given, with
 * no parsing, range check or unit applied. The Java class name is a fixed literal for the matching
 * bean.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace EvveTra.Communication.Datatypes.MeasureDevice
{
    public class MWCMeasureMatrixInfo : BindableBase, IBean
    {
        /// <summary>
        /// Defaults to false until it is set.
        /// </summary>
        private bool _InsideMatrix;
        /// <summary>
        /// Held as a string rather than a number, so any number format or empty value is left to
        /// whoever reads it. The same holds for the other seven string fields.
        /// </summary>
        private string _pFixInstalledOver35;
        private string _pFixInstalledTo20;
        private string _pFixInstalledTo35;
        private string _pFixInstalledTo5;
        private string _pSKII;
        private string _pSKIwithHE;
        private string _pSKIwithoutHE;
        private string _pSpecificValue;
        public virtual string getJavaEntityClassName() { return "ch.evvirel.peltaren.monomot.comm.datatypes.MeasureDevice.MWCMeasureMatrixInfo";
        }
        public bool InsideMatrix {
            get { return _InsideMatrix;
            }
            set {
          // The literal passed here must equal the property name. Renaming the property without
          // changing this string makes change notifications carry the old name.
          SetProperty(ref _InsideMatrix, value, "InsideMatrix");
            }
        }
        /// <summary>
        /// The Over35, To35, To20 and To5 properties are four independent strings. Nothing here
        /// checks or enforces an order or relation between them.
        /// </summary>
        public string pFixInstalledOver35 {
            get { return _pFixInstalledOver35;
            }
            set {
          SetProperty(ref _pFixInstalledOver35, value, "pFixInstalledOver35");
            }
        }
        public string pFixInstalledTo20 {
            get { return _pFixInstalledTo20;
            }
            set {
          SetProperty(ref _pFixInstalledTo20, value, "pFixInstalledTo20");
            }
        }
        public string pFixInstalledTo35 {
            get { return _pFixInstalledTo35;
            }
            set {
          SetProperty(ref _pFixInstalledTo35, value, "pFixInstalledTo35");
            }
        }
        public string pFixInstalledTo5 {
            get { return _pFixInstalledTo5;
            }
            set {
          SetProperty(ref _pFixInstalledTo5, value, "pFixInstalledTo5");
            }
        }
        public string pSKII {
            get { return _pSKII;
            }
            set {
          SetProperty(ref _pSKII, value, "pSKII");
            }
        }
        public string pSKIwithHE {
            get { return _pSKIwithHE;
            }
            set {
          SetProperty(ref _pSKIwithHE, value, "pSKIwithHE");
            }
        }
        public string pSKIwithoutHE {
            get { return _pSKIwithoutHE;
            }
            set {
          SetProperty(ref _pSKIwithoutHE, value, "pSKIwithoutHE");
            }
        }
        public string pSpecificValue {
            get { return _pSpecificValue;
            }
            set {
          SetProperty(ref _pSpecificValue, value, "pSpecificValue");
            }
        }



    }
}
