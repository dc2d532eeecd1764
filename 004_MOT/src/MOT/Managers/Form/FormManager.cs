/*
 * Provides a value-equality key for output containers and a manager that keeps one form handler
 * per FormType. The key is built from an identifier, a task id, an id and two type strings. The
 * manager's private registry is filled by RegisterHandler and read by GetRegisteredHandler. The
 * two removal methods delete a task's stored output and form data and then empty the registry
 * entirely. The factory methods and the adapter builder are virtual; the base factories return
 * null.
 */
using System;
using System.Collections.Generic;

using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.WebView;

using MOT.Sql;


using MOT.Communication.Datatypes.Form;

using MOT.ContextMap;
using MOT.Storage;
using MOT.ViewModel.Networks;
using MOT.ViewModel.Networks.Adapter;

using Jint.Native;
using Jint.Runtime.Interop;


namespace MOT.Managers.Form
{
    /// <summary>
    /// All five properties take part in ==, Equals and GetHashCode, so an instance can serve as a
    /// dictionary key as long as it is not changed while stored.
    /// </summary>
    public class OutputContainerObjectId : IEquatable<OutputContainerObjectId>, IBean
    {
        public OutputContainerObjectId()
        {
        }

        public string Identifier { get; set; }
        // byTaskId basis
        public int TaskId { get; set; }
        public int Id { get; set; }
        public string Type { get; set; }
        public string ObjectType { get; set; }

        /// <summary>
        /// The reference check covers both-null and same-object; a single null gives false rather
        /// than throwing.
        /// </summary>
        public static bool operator ==(OutputContainerObjectId obj1, OutputContainerObjectId obj2)
        {
            if (ReferenceEquals(obj1, obj2))
                return true;

            if (obj1 is null)
                return false;
            if (obj2 is null)
                return false;

            return obj1.Identifier == obj2.Identifier
                && obj1.TaskId == obj2.TaskId
                && obj1.Id == obj2.Id
                && obj1.Type == obj2.Type
                && obj1.ObjectType == obj2.ObjectType;
        }

        /// <summary>
        /// Leaves Type and ObjectType null, so the result only equals instances whose two type
        /// strings are also null.
        /// </summary>
        public static OutputContainerObjectId From(string identifier, int taskId, int id)
        {
            return new OutputContainerObjectId()
            {
                Identifier = identifier,
                TaskId = taskId,
                Id = id,
                Type = null,
                ObjectType = null
            };
        }

        public static bool operator !=(OutputContainerObjectId obj1, OutputContainerObjectId obj2)
        {
            return !(obj1 == obj2);
        }

        /// <summary>
        /// Requires the exact same runtime type, so a subclass instance never equals a base
        /// instance even with equal fields.
        /// </summary>
        public override bool Equals(object obj)
        {
            //Check for null and compare run-time types.
            if (obj == null || base.GetType() != obj.GetType()) return false;

            var onj2 = ((OutputContainerObjectId)obj);

            return this.Identifier == onj2.Identifier
                && this.TaskId == onj2.TaskId
                && this.Id == onj2.Id
                && this.Type == onj2.Type
                && this.ObjectType == onj2.ObjectType;
        }

        public bool Equals(OutputContainerObjectId obj)
        {
            //Check for null and compare run-time types.
            if (obj == null || base.GetType() != obj.GetType()) return false;

            return this.Identifier == obj.Identifier
                && this.TaskId == obj.TaskId
                && this.Id == obj.Id
                && this.Type == obj.Type
                && this.ObjectType == obj.ObjectType;
        }

        /// <summary>
        /// XORs each field's hash into a seed of 1, skipping null strings, so equal instances hash
        /// alike. Equal numbers cancel: TaskId 3 and Id 3 give 1^3^3 = 1, the same as both being 0.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 1;
            try
            {
                if (this.Identifier != null)
                    hash = hash ^ this.Identifier.GetHashCode();
                hash = hash ^ this.TaskId.GetHashCode();
                hash = hash ^ this.Id.GetHashCode();
                if (this.Type != null)
                    hash = hash ^ this.Type.GetHashCode();
                if (this.ObjectType != null)
                    hash = hash ^ this.ObjectType.GetHashCode();    
            }
            catch
            {
            }
            return hash;
        }
        #region IBean Members

        /// <summary>
        /// Returns a fixed entity class name for IBean that does not depend on the instance and is
        /// not this C# type's own name.
        /// </summary>
        public string getJavaEntityClassName()
        {
            return "MOT.Managers.Form.ObjectId";
        }

        #endregion
    }

    public class FormManager
    {
        public ObjectTypeOutputContainer ObjectTypeOutputContainer { get; private set; } = new ObjectTypeOutputContainer();

        /// <summary>
        /// One handler per FormType, shared by every caller of this manager until a removal method
        /// clears it.
        /// </summary>
        Dictionary<FormType, FormHandler> RegisteredHandler = new Dictionary<FormType, FormHandler>();

        public bool AllowGridLayout { get; set; }

        /// <summary>
        /// Dictionary.Add throws on a repeated type and the catch drops that, so the first handler
        /// for a type stays and later ones are ignored until UnRegisteredHandler runs.
        /// </summary>
        public void RegisterHandler(FormType type, FormHandler fh)
        {
            try
            {
                RegisteredHandler.Add(type, fh);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns null rather than throwing when no handler is registered for the type.
        /// </summary>
        public FormHandler GetRegisteredHandler(FormType type)
        {
            FormHandler handler = null;
            if (RegisteredHandler.TryGetValue(type, out handler) == false)
                return null;
            return handler;
        }

        public void UnRegisteredHandler(FormType type)
        {
            try
            {
                RegisteredHandler.Remove(type);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Both base factories return null, so callers get a handler only from an override.
        /// </summary>
        public virtual FormHandler CreateFormHandler(FormType type, object context, object contextDetai)
        {
            return null;
        }

        public virtual FormTableRowHandler CreateFormTableRowHandler(MFormTable mFormTable, ViewModel.Forms.FormContext frmCtx)
        {
            return null;
        }

        /// <summary>
        /// Deletes in-memory container entries, stored output containers and stored forms for the
        /// task, then empties the whole handler registry, not just the entries tied to this task.
        /// </summary>
        public virtual void RemoveAllFormData(int taskId, int? taskAlloc = null)
        {
            Logger.info("RemoveAllFormData: removing form data for task {0}", taskId);
            MLApplication.MLInstance.FormManager.ObjectTypeOutputContainer.Remove(taskId);
            OutputContainerStorage.Instance.Delete(taskId);
            MOT.Storage.FormStorage.Instance.DeleteAllByTaskId(taskId);
            RegisteredHandler.Clear();
        }

        /// <summary>
        /// Follows the same steps but removes only the given form instance from form storage; the
        /// log call tolerates a null instance through ?..
        /// </summary>
        public virtual void RemoveAllReportFormData(int taskId, MFormIns reportFormInstance)
        {
            Logger.info("RemoveAllReportFormData: removing report form data for task {0} and form {1}", taskId, reportFormInstance?.FormId);
            MLApplication.MLInstance.FormManager.ObjectTypeOutputContainer.Remove(taskId);
            OutputContainerStorage.Instance.Delete(taskId);
            MOT.Storage.FormStorage.Instance.Delete(reportFormInstance);
            RegisteredHandler.Clear();
        }

        /// <summary>
        /// Adds four adapters to the given dictionary, or to a new one when null, and returns that
        /// same instance. A dictionary already holding PlugIn, Network, Order or Cache makes Add
        /// throw ArgumentException, with the earlier keys already added.
        /// </summary>
        public virtual Dictionary<string, object> AddNetworkAdditionalJSAdapter(NodeViewModel nodeWM, Dictionary<string, object> additionalJSAdapter = null)
        {
            if (additionalJSAdapter == null)
                additionalJSAdapter = new Dictionary<string, object>();

            additionalJSAdapter.Add("PlugIn", MLApplication.MLInstance.MLViewModelFactory.CreatePlugInAdapter(nodeWM.GetContext()));
            
            additionalJSAdapter.Add("Network", new MLNetworkContextAdapterJS(nodeWM.GetContext()));  
            additionalJSAdapter.Add("Order", MLApplication.MLInstance.MLViewModelFactory.CreateOrderAdapter(nodeWM.Task));
            additionalJSAdapter.Add("Cache", new SharedContextProvider(nodeWM.Task));
            
            return additionalJSAdapter;
        }
    }
}
