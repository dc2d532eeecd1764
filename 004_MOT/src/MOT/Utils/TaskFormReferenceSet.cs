/*
 * Connects task forms to FormStorage.Instance. TaskFormReference lazily loads one form by its
 * instance and, when StorageEnabled is true, writes every assignment through to storage.
 * TaskFormReferenceSet is scoped by TaskId and queries storage again on every call, with no
 * caching. Its lookups scan the task's forms in storage order and return the first match, or null.
 */
using EvviRel.AppBase.Utils;
using System.Collections.Generic;
using MOT.Communication.Datatypes.Form;
using MOT.Storage;

namespace MOT.Utils
{
    public class TaskFormReference
    {
        public bool StorageEnabled { get; set; }

        private MForm _Form;

        public MFormIns FormInstance { get; set; }
        public MForm Form
        {
            get
            {
                // Loads at most once. If storage returns null, the lookup is tried again on the
                // next get.
                if (StorageEnabled && _Form == null)
                {
                    _Form = FormStorage.Instance.Find(FormInstance);
                }
                return _Form;
            }
            set
            {
                // Storage is changed before the fields are updated, so a null value deletes using
                // the old FormInstance. With StorageEnabled false this setter only stores the
                // values in memory.
                if (StorageEnabled)
                {
                    if (value == null)
                    {
                        FormStorage.Instance.Delete(FormInstance);
                    }
                    else
                    {
                        FormStorage.Instance.Update(value);
                    }
                }
                // Follows the new value, so assigning null also clears FormInstance.
                FormInstance = value?.FormInstance;
                _Form = value;
            }
        }
    }

    /// <summary>
    /// This object binds the task with the local form storage mechanism. Inthe future this mighty benefit
    /// from some caching capabilities.
    /// </summary>
    public class TaskFormReferenceSet
    {
        public int TaskId { get; set; }

        /// <summary>
        /// Leaves TaskId at 0 until it is set.
        /// </summary>
        public TaskFormReferenceSet() {}

        public TaskFormReferenceSet(int taskId)
        {
            this.TaskId = taskId;
        }

        public IEnumerable<MForm> All()
        {
            return FormStorage.Instance.FindAllByTaskId(this.TaskId);
        }

        public void Save(List<MForm> forms)
        {
            FormStorage.Instance.UpdateAllForTaskId(this.TaskId, forms);
        }

        public MForm Find(MFormIns inst)
        {
            return FormStorage.Instance.Find(inst);
        }

        /// <summary>
        /// Scans every screen of every form of the task. For example, if screen 7 belongs to the
        /// second form, that form is returned.
        /// </summary>
        public MForm FindByScreenId(int id)
        {
            foreach (var form in FormStorage.Instance.FindAllByTaskId(this.TaskId))
            {
                foreach (IFormScreen screen in form.Screens)
                {
                    if (screen.Id == id)
                    {
                        return form;
                    }
                }
            }

            return null;
        }
  
        /// <summary>
        /// Same scan as FindByScreenId, but returns the matching screen itself.
        /// </summary>
        public IFormScreen GetFormScreenById(int id)
        {
            foreach (var form in FormStorage.Instance.FindAllByTaskId(this.TaskId))
            {
                foreach (IFormScreen screen in form.Screens)
                {
                    if (screen.Id == id)
                    {
                        return screen;
                    }
                }
            }

            return null;
        }
        
        /// <summary>
        /// Matching uses ordinal string equality, so a null type or subtype matches only forms
        /// whose field is also null.
        /// </summary>
        public MForm Find(string type, string subType)
        {
            foreach (var form in FormStorage.Instance.FindAllByTaskId(this.TaskId).OrEmptyIfNull())
            {
                if (form.Type == type && form.SubType == subType)
                {
                    return form;
                }
            }

            return null;
        }

        /// <summary>
        /// Like the two-argument Find, but the form name must also match.
        /// </summary>
        public MForm Find(string type, string subType, string name)
        {
            foreach (var form in FormStorage.Instance.FindAllByTaskId(this.TaskId).OrEmptyIfNull())
            {
                if (form.Type == type && form.SubType == subType && form.FormName == name)
                {
                    return form;
                }
            }

            return null;
        }

        /// <summary>
        /// Filtering happens in storage rather than by scanning here.
        /// </summary>
        public IEnumerable<MForm> Where(string type, string subType)
        {
            return FormStorage.Instance.FindByTaskTypeSubType(this.TaskId, type, subType);
        }
    }
}
