using System.Collections.Generic;
using System.Linq;
using MOT.Communication.Datatypes.Form;
using MOT.Managers.Form;

namespace MOT.ViewModel.Forms.Components
{
    /// <summary>
    /// The screens of the form: built from the form definition's screens, each field and table
    /// knowing its form and context; the handler is then bound to every field. Fields and tables
    /// are looked up by field name (scripts find them so).
    /// </summary>
    public partial class UIForm
    {
        public UIForm(FormContext context, MForm f, FormHandler fh) : this(context, f, fh, null)
        {
        }

        public UIForm(FormContext context, MForm f) : this(context, f, null, null)
        {
        }

        public MFormIns FormInstance => Form?.FormInstance;
        public string FormLabel => Form?.FormLabel;
        public string FormName => Form?.FormName;
        public string Type => Form?.Type;
        public string SubType => Form?.SubType;
        public string Indicator => Form?.Indicator;

        /// <summary>The fields of all screens, in screen order.</summary>
        public List<UIFieldBase> Fields => Screens.SelectMany(s => s.Fields).ToList();

        public IEnumerable<UITable> Tables => Screens.SelectMany(s => s.Tables);

        /// <summary>The form's script engine (started).</summary>
        public Script.FormJS JsCtx => FormCtx.js;

        protected virtual void AddScreens()
        {
            FormCtx.UIForm = this;
            foreach (var screen in Form.Screens)
            {
                var uiScreen = MLApplication.MLInstance.CreateUiFormScreenFrom(this, Form.FormInstance?.FormId, Form.VersionId, screen, FormHandler);
                foreach (var field in uiScreen.Fields)
                {
                    field.Form = this;
                    field.Init(FormCtx);
                }
                foreach (var table in uiScreen.Tables)
                {
                    table.Form = this;
                    table.Init(FormCtx);
                }
                Screens.Add(uiScreen);
            }
            FormHandler?.InitForm(this);
        }

        public UIFieldBase FieldByName(string name)
        {
            return Fields.FirstOrDefault(f => f.Field?.FieldName == name);
        }

        public UITable FindTable(string name)
        {
            return Tables.FirstOrDefault(t => t.Field?.FieldName == name);
        }

        /// <summary>
        /// Validates every field and table (the page shows the result) and returns whether all
        /// shown ones are valid.
        /// </summary>
        public bool IsValid()
        {
            bool valid = true;
            foreach (var field in Fields)
            {
                valid &= field.Validate() || field.Hidden;
            }
            foreach (var table in Tables)
            {
                valid &= table.Validate() || table.Hidden;
            }
            return valid;
        }

        public void ValidateForm()
        {
            IsValid();
            foreach (var screen in Screens)
            {
                screen.Validate();
            }
        }

        /// <summary>Lifts MakeReadOnly: each field is read only again only as its definition says.</summary>
        public void RestoreReadOnly()
        {
            foreach (var screen in Screens)
            {
                screen.MakeReadOnly(false);
            }
        }
    }
}
