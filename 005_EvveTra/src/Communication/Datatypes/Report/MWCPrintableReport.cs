/*
 * Carries a rendered report as raw bytes, a file extension describing those bytes, and a
 * FirstVisit flag.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace EvveTra.Communication.Datatypes.Report
{
    public class MWCPrintableReport : BindableBase, IBean
    {
        /// <summary>
        /// Replacing the array goes through the setter. Changing bytes inside the current array
        /// does not, so no change notification follows.
        /// </summary>
        private byte[] _Body;
        private string _FileExtension;
        /// <summary>
        /// Defaults to false until set.
        /// </summary>
        private bool _FirstVisit;
        public virtual string getJavaEntityClassName() { return "ch.evvirel.peltaren.monomot.comm.datatypes.report.MWCPrintableReport";
        }

        public byte[] Body {
            get { return _Body;
            }
            set {
          SetProperty(ref _Body, value, "Body");
            }
        }
        public string FileExtension {
            get { return _FileExtension;
            }
            set {
          SetProperty(ref _FileExtension, value, "FileExtension");
            }
        }
        public bool FirstVisit {
            get { return _FirstVisit;
            }
            set {
          SetProperty(ref _FirstVisit, value, "FirstVisit");
            }
        }



    }
}
