using System.Collections.Generic;
using MOT.Communication.Datatypes.Form;
using MOT.ViewModel.Forms.Components;
using MOT.ViewModel.Forms.Script;
using System;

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
        private bool _jsStarted;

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
                if (!_jsStarted)
                {
                    _jsStarted = true;
                    jsTasks.Init(this);
                }
                return _js;
            }
        }

        /// <summary>
        /// The same engine before it is started: what is handed to it before the screens are
        /// built (datasets) waits there until js starts it over the built form.
        /// </summary>
        public FormJS jsTasks => _js ?? (_js = MLApplication.MLInstance.FormJS());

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

namespace MOT.ViewModel.Forms
{
    /// <summary>
    /// A table of the form shown on a dataset row (FormJS.findTableRow): the script function
    /// (onRowChanged_ plus the dataset name) that answers a change of the row, and the listeners
    /// told instead while that function is deactivated.
    /// </summary>
    public class JsFormCtx
    {
        public JsFormCtx(string dataset, UITable table)
        {
            Table = table;
            onRowchangedFunctionName = "onRowChanged_" + dataset;
        }

        public UITable Table { get; }

        public string onRowchangedFunctionName { get; }

        public event EventHandler OnRowChange;

        internal void RaiseRowChange()
        {
            OnRowChange?.Invoke(Table, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A dataset handed to the form's scripts (FormJS.AddDataSetInstance) under its name.
    /// </summary>
    public class DatasetJsonProxy
    {
        public DatasetJsonProxy(string name, object instance)
        {
            Name = name;
            Instance = instance;
        }

        public string Name { get; }

        public object Instance { get; }
    }
}
