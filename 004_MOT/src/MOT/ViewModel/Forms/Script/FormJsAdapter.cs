/*
 * Gives scripts name-based access to a form's fields, table adapters and screens. The main
 * constructor gathers every screen's fields and tables into lookups. `find` resolves a name
 * against fields first, then table adapters. `setValue`, `getValue`, `setVisible` and `getLabel`
 * all go through `find`; `setVisible` tries screen names before that. The handler property only
 * stores a script value.
 */
using System.Collections.Generic;

using System.Linq;

using Jint.Native;
using MOT.ViewModel.Forms.Components;

namespace MOT.ViewModel.Forms.Script
{
    public class FormJsAdapter : BaseJsAdapter
    {
        private readonly Dictionary<string, UIFieldBase> _f;
        private readonly Dictionary<string, TableRowJSAdapter> _t;
        private readonly Dictionary<string, UIScreen> _s;

        private JsValue _handler;
        
        public Dictionary<string, TableRowJSAdapter> TableAdapters { get { return _t; } }

        public FormJsAdapter(FormContext ctx) : base(ctx)
        {
            List<UIFieldBase> fields = new List<UIFieldBase>();
            List<UITable> tables = new List<UITable>();

            foreach(var screen in ctx.UIForm.Screens)
            {
                fields.AddRange(screen.Fields);
                tables.AddRange(screen.Tables);
            }

            // ToDictionary throws when two fields on any screens share a FieldName, so field names
            // must be unique across the whole form.
            _f = fields.ToDictionary(f => f.Field.FieldName);
            _t = tables.Select(t => new TableRowJSAdapter(t)).ToDictionary(t => t.UITable.Name);
            _s = ctx.UIForm.Screens.ToDictionary(s => s.Name);
        }

        public FormJsAdapter(FormContext ctx, Dictionary<string, UIFieldBase> fields) : base(ctx)
        {
            // This constructor leaves _t and _s null, so the seq lookup throws.
            _f = fields;
        }
        /// <summary>
        /// A field gets a new wrapper on each call, while a table returns the adapter held in
        /// TableAdapters itself, so row or field state set on it stays for later callers.
        /// </summary>
        public FieldJsAdapter find(string name)
        {
            UIFieldBase fieldBase;
            _f.TryGetValue(name, out fieldBase);
            if (fieldBase != null)
                return new FieldJsAdapter(fieldBase);

            TableRowJSAdapter table = null;
            // The null-conditional covers the field-only constructor, where `_t` is null;
            // unmatched names there return null.
            _t?.TryGetValue(name, out table);
            if (table != null)
                return table;

            return null;
        }
        public FieldJsAdapter find(int seq, string name)
        {
            // Tables are searched in dictionary order and the first column that matches seq and
            // name wins.
            foreach(var k in _t)
            {
                var c = k.Value.findColumSeq(seq, name);
                if (c != null)
                    return c;
            }
            return null;
        }
        public bool setValue(string name, object v)
        {
            var fja = find(name);
            // Unknown names give false without touching anything.
            return (fja != null) && fja.setValue(v);
        }
        public object getValue(string name)
        {
            var fja = find(name);

            return fja?.getValue();
        }
        public void show(string name)
        {
            setVisible(name, true);
        }
        public void hide(string name)
        {
            setVisible(name, false);            
        }
        public void setVisible(string name, bool value)
        {
            // A screen whose name matches wins over a field or table of the same name.
            if (_s != null && _s.ContainsKey(name))
            {
                _s[name].SetVisible(value);
                return;
            }

            //setVisible as Field
            var fja = find(name);
            if (fja != null)
            {
                fja.setVisible(value);
            }
        }
        public string getLabel(string name)
        {
            var fja = find(name);
            return fja?.getLabel();
        }

        public JsValue handler
        {
            get
            {
                return _handler;
            }
            set
            {
                _handler = value;
            }
        }
    }
}
