/*
 * Defines how a form handler serves UI fields. Reading a value runs an overridable fetch step and
 * then an overridable post-processing step. Saving, per-field submit, submit, reset and persist
 * are hooks that do nothing by default. Result objects carry the value back, and a save result
 * also reports whether the handler took care of the value.
 */
using MOT.ViewModel.Forms.Components;

namespace MOT.Managers.Form
{
    public class GetFieldResult
    {
        public object Value { get; set; }

        public static GetFieldResult ResultOk(object value) => new GetFieldResult() { Value = value };
    }

    public class SetFieldResult
    {
        public object Value { get; set; }

        public bool Managed { get; set; }
    }

    public abstract class BaseFormHandler
    {
        protected abstract GetFieldResult GetFieldValue(UIFieldBase uiFld);

        /// <summary>
        /// The value from GetFieldValue goes through PostProcessFieldValue, which returns it
        /// unchanged unless a subclass overrides it.
        /// </summary>
        public GetFieldResult FieldValue(UIFieldBase uiFld)
        {
            var result = GetFieldValue(uiFld);
            return PostProcessFieldValue(uiFld, result);
        }

        protected virtual GetFieldResult PostProcessFieldValue(UIFieldBase uiFld, GetFieldResult result)
        {
            return result;
        }

        /// <summary>
        /// The base returns null, so a handler that does not override this gives no save result.
        /// </summary>
        public virtual SetFieldResult SaveFieldValue(UIFieldBase uiFld, object value)
        {
            return null;
        }

        public virtual void SubmitField(UIFieldBase uiFld)
        {
        }

        public virtual void Submit()
        {
        }

        public virtual void Reset()
        {
        }

        public virtual void PersistObject()
        {
        }
    }
}
