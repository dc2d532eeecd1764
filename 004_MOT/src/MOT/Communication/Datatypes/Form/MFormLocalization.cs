/*
 * Carries one translation entry as a bindable bean: a translated text tied to a language and
 * country and to a named item and field. Each property stores through SetProperty, and
 * getJavaEntityClassName names the matching Java entity.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Form
{
    public class MFormLocalization : BindableBase, IBean
    {
        private string _Country;
        private string _Field;
        private string _Language;
        private string _Name;
        private string _Translation;

        /// <summary>
        /// Returns a fixed fully qualified class name; it is virtual, so a subclass may report
        /// another.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.MFormLocalization";
        }
        public string Country {
            get {
                return this._Country;
            }
            set {
                SetProperty(ref this._Country, value);
            }
        }
        public string Field {
            get {
                return this._Field;
            }
            set {
                SetProperty(ref this._Field, value);
            }
        }
        public string Language {
            get {
                return this._Language;
            }
            set {
                SetProperty(ref this._Language, value);
            }
        }
        public string Name {
            get {
                return this._Name;
            }
            set {
                SetProperty(ref this._Name, value);
            }
        }
        public string Translation {
            get {
                return this._Translation;
            }
            set {
                SetProperty(ref this._Translation, value);
            }
        }
        /// <summary>
        /// All five strings start null, and nothing is required at construction.
        /// </summary>
        public MFormLocalization()
        {
        }
    }
}
