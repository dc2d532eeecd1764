/*
 * Concrete form handler that attaches itself to a UI form and its fields, maps form property names
 * to its own property names, and caches resolved bindings. It also loads or resets query output
 * containers, which are kept both in the form manager's in-memory registry and in
 * OutputContainerStorage. InitForm must run before anything that reads UIForm or ObjectType: it
 * stores the form, copies its object type and hands this handler to each field. InitFormPost is
 * the later hook for follow-up work. Subclasses supply field values, defaults and validation
 * through the virtual members, which do nothing here.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MOT.ViewModel.Forms.Components;

using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.HtmlBinding;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.X;

using MOT.Sql;
using MOT.Storage;
using MOT.ViewModel.Forms;

using Newtonsoft.Json;
using MOT.ViewModel.Forms.Components;


namespace MOT.Managers.Form
{
    public class FormHandler : BaseFormHandler
    {
        /// <summary>
        /// Cache of bindings resolved by GetBind, keyed by property path; it only grows, and paths
        /// that fail to resolve are never stored.
        /// </summary>
        private Dictionary<string, Bind> PropertyBinds = new Dictionary<string, Bind>();
        public List<MMenuCommand> Menus = new List<MMenuCommand>();

        public XViewModel ViewModel { get; set; }
        public string ObjectType { get; set; } // used to map form field to bean property

        [JsonIgnore]
        public UIForm UIForm { get; set; }

        /// <summary>
        /// Maps form property names, optionally prefixed with the object type or ending in ".*" for
        /// a whole sub-path, to the names this handler uses; read by MapFormPropToMyProp.
        /// </summary>
        protected Dictionary<string, string> FormFieldMap = new Dictionary<string, string>();

        /// <summary>
        /// Returns null here, so FieldValue yields null unless a subclass overrides this.
        /// </summary>
        protected override GetFieldResult GetFieldValue(UIFieldBase uiFld)
        {
            return null;
        }

        public virtual void InitField(UIFieldBase uiFld)
        {
        }

        public virtual void InitForm(UIForm uiFrm)
        {
            this.UIForm = uiFrm;
            this.ObjectType = uiFrm.Form.ObjectType;
            Init(uiFrm);
        }

        public virtual void InitFormPost()
        {
            this.InitPost();
        }

        /// <summary>
        /// A null Fields list becomes an empty loop through OrEmptyIfNull.
        /// </summary>
        protected virtual void Init(UIForm uiFrm)
        {
            foreach (var fld in uiFrm.Fields.OrEmptyIfNull())
                fld.SetHandler(this);
        }

        protected virtual void InitPost()
        {
        }

        public virtual bool Handles(UITable uITable)
        {
            return false;
        }

        public virtual void SetForm(UIForm uiFrm)
        {
            this.UIForm = uiFrm;
        }

        /// <summary>
        /// Lookup order is the raw name, then ObjectType + "." + name as an exact key, then
        /// wildcard keys for each prefix from shortest to longest. Example: ObjectType "Order",
        /// name "Address.Street", and only "Order.*" mapped to "Customer.*". Both exact lookups
        /// fail, so i = 0 tries "Order.*", drops the '*' and returns "Customer.Address.Street".
        /// With no match at all, the prefixed name is returned, not the original one.
        /// </summary>
        protected string MapFormPropToMyProp(string propName)
        {
            string str = null;
            if (FormFieldMap.TryGetValue(propName, out str) == true && str != null)
                return str;

            if (this.ObjectType != null && this.ObjectType.Length > 0)
                propName = this.ObjectType + "." + propName;

            // An exact key that is present with a null value skips the wildcard search and falls
            // through to return the prefixed name.
            if (FormFieldMap.TryGetValue(propName, out str) == true)
            {
                if (str != null)
                    return str;
            }
            else
            {
                var parts = propName.Split('.');
                if (parts.Count() > 1)
                {
                    String path = "";
                    string name = "";

                    for(int i =0; i<parts.Count()-1; i++)
                    {
                        path = String.Join(".", parts, 0, i + 1);
                        name = String.Join(".", parts, i + 1, parts.Count() - i - 1);
                        if (FormFieldMap.TryGetValue(path + ".*", out str) == true && str != null)
                        {
                            // Drops the last character of the mapped value, the '*', and appends
                            // the remaining name segments.
                            return str.Substring(0, str.Length - 1) + name;
                        }
                    }
                }
            }
            return propName;
        }

        // helper functions
        public static QueryFieldsOutputContainer InitOutputContainer(string outputContainerKey, int taskId, int id, BaseClass defaultVal)
        {
            var oId = OutputContainerObjectId.From(outputContainerKey, taskId, id);

            var outputContainer = MLApplication.MLInstance.FormManager.ObjectTypeOutputContainer.GetOutputContainer<QueryFieldsOutputContainer>(oId);
            if (outputContainer == null)
            {
                var dbObjContainer = OutputContainerStorage.Instance.Load(oId);
                if (dbObjContainer != null)
                {
                    outputContainer = dbObjContainer.Container as QueryFieldsOutputContainer;
                    outputContainer.StorageId = dbObjContainer.Id;
                }
                else
                {
                    if (defaultVal == null)
                        return null;

                    outputContainer = new QueryFieldsOutputContainer(Cloner.Clone(defaultVal));
                }

                outputContainer.ObjectId = oId;
                MLApplication.MLInstance.FormManager.ObjectTypeOutputContainer.AddOutputContainer(outputContainer);
            }

            return outputContainer;
        }

        /// <summary>
        /// Same lookup as InitOutputContainer but with no default fallback. A container loaded from
        /// storage is not added to the registry, so each call repeats the storage load.
        /// </summary>
        public QueryFieldsOutputContainer GetOutputContainer(OutputContainerObjectId oId)
        {
            var outputContainer = MLApplication.MLInstance.FormManager.ObjectTypeOutputContainer.GetOutputContainer<QueryFieldsOutputContainer>(oId);
            if (outputContainer == null)
            {
                var dbObjContainer = OutputContainerStorage.Instance.Load(oId);
                if (dbObjContainer != null)
                {
                    outputContainer = dbObjContainer.Container as QueryFieldsOutputContainer;
                    outputContainer.StorageId = dbObjContainer.Id;
                    outputContainer.ObjectId = oId;
                }
            }

            return outputContainer;
        }

        /// <summary>
        /// Removes the container from both the registry and storage, so the next
        /// InitOutputContainer falls back to its default value.
        /// </summary>
        public void ResetOutputContainer(OutputContainerObjectId oId)
        {
            MLApplication.MLInstance.FormManager.ObjectTypeOutputContainer.Remove(oId.Id, oId.Identifier);
            OutputContainerStorage.Instance.Delete(oId);
        }
        public Bind GetBind(string propertyPath)
        {
            if (propertyPath == null) return null;
            Bind bind = null;
            if (PropertyBinds.TryGetValue(propertyPath, out bind))
                return bind;
            // Resolves against this handler as the binding source. Only non-null results are
            // cached, so an unresolvable path is resolved again on every call.
            bind = SyntaxResolver.ResolveBindings(propertyPath, this, null, true);
            if (bind != null)
                 PropertyBinds.Add(propertyPath, bind);
            return bind;

        }

        public virtual bool CheckIsValid()
        {
            return true;
        }

        /// <summary>
        /// Requires UIForm to have been set through InitForm or SetForm. It walks every field of
        /// every screen, not the form's Fields list.
        /// </summary>
        public virtual void LoadDefault()
        {
            foreach (var scr in this.UIForm.Screens)
            {
                foreach (var fld in scr.Fields)
                {
                    LoadDefault(fld);
                }
            }
        }

        protected virtual void LoadDefault(UIFieldBase fld)
        {
        }
    }
}
