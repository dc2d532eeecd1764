using System.Collections.Generic;
using MOT.Communication.Datatypes.Form;
using MOT.ViewModel.Forms.Components;
using MOT.ViewModel.Forms.Script;

namespace MOT.ViewModel.Forms
{
    /// <summary>
    /// What the fields and scripts of one form share: the object the form belongs to (a task, an
    /// entity or nothing), the built form, its script engine and named attributes.
    /// </summary>
    public class FormContext
    {
        private readonly Dictionary<string, object> _attributes = new Dictionary<string, object>();
        private FormJS _js;

        protected FormContext(object obj)
        {
            Object = obj;
        }

        public static FormContext New(object obj)
        {
            return new FormContext(obj);
        }

        /// <summary>
        /// The task or entity the form is about; null for a form of its own.
        /// </summary>
        public object Object { get; private set; }

        public UIForm UIForm { get; set; }

        public MForm Form => UIForm?.Form;

        /// <summary>
        /// Language of the form's texts when it differs from the application's, else null.
        /// </summary>
        public string FormNLSLanguage { get; set; }

        /// <summary>
        /// The form's script engine, made by the application's FormJS factory on first use.
        /// </summary>
        public FormJS js
        {
            get
            {
                if (_js == null)
                {
                    _js = MLApplication.MLInstance.FormJS();
                    _js.Init(this);
                }
                return _js;
            }
        }

        public object GetAttribute(string name)
        {
            return _attributes.TryGetValue(name, out var value) ? value : null;
        }

        public void SetAttribute(string name, object value)
        {
            _attributes[name] = value;
        }
    }
}
