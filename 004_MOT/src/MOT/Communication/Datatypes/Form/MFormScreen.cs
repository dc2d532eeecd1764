/*
 * Describes one screen of a form: its identity texts, a list of fields, a list of tables and its
 * layout settings. It is a bindable bean whose every property stores through SetProperty. The two
 * constructors differ in what they pre-fill, and LAYOUT_TYPE_GRID and LAYOUT_TYPE_SIMPLE name the
 * two layout values defined here.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Form
{
    public class MFormScreen : BindableBase, IBean, IFormScreen
    {
        #region Properties
        private string _Description;

        /// <summary>
        /// Nullable, so the expander state can also be left unset, apart from open or closed.
        /// </summary>
        private bool? _ExpanderOpen;

        /// <summary>
        /// Typed as the IFormField interface, so the list can hold MFormField instances as well as
        /// MFormTable ones, which derive from MFormField.
        /// </summary>
        private List<IFormField> _Fields;

        private string _GridTemplateColumns;

        private bool _Hidden;

        private int _Id;

        private bool _IsList;

        private string _LayoutType;

        private bool _ListExtendable;
        /// <summary>
        /// These are the same strings as the GRID and SIMPLE constants in MFormTableLayoutType.
        /// </summary>
        public const string LAYOUT_TYPE_GRID = "GRID";
        public const string LAYOUT_TYPE_SIMPLE = "SIMPLE";
        private string _Name;

        private string _ObjectType;

        private List<MFormTable> _Tables;

        private string _Title;
        #endregion
        #region Constructors
        /// <summary>
        /// Creates an empty Tables list but leaves Fields and LayoutType null, so code that reads
        /// Fields after this constructor must handle null.
        /// </summary>
        public MFormScreen()
        {
            Tables = new List<MFormTable>();
        }

        /// <summary>
        /// Stores the caller's fields list, starts Tables empty and sets LayoutType to SIMPLE. The
        /// other flags stay false and ExpanderOpen stays null.
        /// </summary>
        public MFormScreen(int id, string title, string name, string description, List<IFormField> fields)
        {
            Id = id;
            Title = title;
            Name = name;
            Description = description;
            Fields = fields;
            Tables = new List<MFormTable>();
            LayoutType = LAYOUT_TYPE_SIMPLE;
        }
        #endregion Constructors
        /// <summary>
        /// Returns a fixed Java class name for this bean.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.MFormScreen";
        }

        public string Description
        {
            get { return _Description; }
            set
            {
                SetProperty(ref this._Description, value);
            }
        }

        public bool? ExpanderOpen
        {
            get { return _ExpanderOpen; }
            set
            {
                SetProperty(ref this._ExpanderOpen, value);
            }
        }

        public List<IFormField> Fields
        {
            get { return _Fields; }
            set
            {
                SetProperty(ref this._Fields, value);
            }
        }

        public string GridTemplateColumns
        {
            get { return _GridTemplateColumns; }
            set
            {
                SetProperty(ref this._GridTemplateColumns, value);
            }
        }

        public bool Hidden
        {
            get { return _Hidden; }
            set
            {
                SetProperty(ref this._Hidden, value);
            }
        }

        public int Id
        {
            get { return _Id; }
            set
            {
                SetProperty(ref this._Id, value);
            }
        }

        public bool IsList
        {
            get { return _IsList; }
            set
            {
                SetProperty(ref this._IsList, value);
            }
        }

        public string LayoutType
        {
            get { return _LayoutType; }
            set
            {
                SetProperty(ref this._LayoutType, value);
            }
        }

        public bool ListExtendable
        {
            get { return _ListExtendable; }
            set
            {
                SetProperty(ref this._ListExtendable, value);
            }
        }

        public string Name
        {
            get { return _Name; }
            set
            {
                SetProperty(ref this._Name, value);
            }
        }

        public string ObjectType
        {
            get { return _ObjectType; }
            set
            {
                SetProperty(ref this._ObjectType, value);
            }
        }

        /// <summary>
        /// The setter accepts null, which would replace the empty list the constructors create.
        /// </summary>
        public List<MFormTable> Tables
        {
            get { return _Tables; }
            set
            {
                SetProperty(ref this._Tables, value);
            }
        }

        public string Title
        {
            get { return _Title; }
            set
            {
                SetProperty(ref this._Title, value);
            }
        }
    }
}
