using MOT.Model;
using MOT.ViewModel.Report;

namespace MOT.ContextMap
{
    /// <summary>
    /// The context that the scripts of all forms and networks of one entity (a task, a calendar
    /// ...) share as "Cache". It outlives the form and is erased with the task's local data.
    /// </summary>
    public class SharedContextProvider : BaseContextProvider
    {
        public SharedContextProvider(object entity) : base(NameOf(entity))
        {
        }

        private static string NameOf(object entity)
        {
            int? id = (entity as IEntity)?.Id ?? (entity as IReportableEntity)?.Id;
            return "Shared_" + (entity == null ? "None" : entity.GetType().Name + "_" + id);
        }

        /// <summary>
        /// For scripts: the stored value of the name, or value when there is none.
        /// </summary>
        public object getValue(string name, object value = null)
        {
            return GetData().Get(name, value);
        }

        /// <summary>
        /// For scripts: stores the value under the name at once.
        /// </summary>
        public void setValue(string name, object value)
        {
            GetData().Add(name, value);
            Persist();
        }
    }
}
