namespace MOT.ViewModel.Forms.Script
{
    /// <summary>
    /// Base of the objects a form's scripts call (Form, Util, TaskUtil ...): each knows the
    /// context of the form it serves (null outside a form, e.g. in a network's script).
    /// </summary>
    public abstract class BaseJsAdapter
    {
        protected readonly FormContext ctx;

        protected BaseJsAdapter(FormContext ctx)
        {
            this.ctx = ctx;
        }

        /// <summary>A script value as text; null stays null.</summary>
        protected static string ToString(object value)
        {
            return value?.ToString();
        }
    }
}
