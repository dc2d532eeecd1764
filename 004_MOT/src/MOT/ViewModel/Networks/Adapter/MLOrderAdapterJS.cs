/*
 * Holds an MTask for script-facing order access.
 */
using MOT.Communication.Datatypes.Task;

namespace MOT.ViewModel.Networks.Adapter
{
    public class MLOrderAdapterJS
    {
        protected MTask task;

        public MLOrderAdapterJS(MTask task)
        {
            this.task = task;
        }
    }
}
