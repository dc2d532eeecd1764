/*
 * Exposes the data of an IContext to script code, reading attribute values with an optional
 * default and writing values back into that same data.
 */
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Task;
using MOT.ContextMap;
using MOT.Model.Network;

namespace MOT.ViewModel.Networks.Adapter
{
    public class MLNetworkContextAdapterJS
    {
        private IContext context;

        public MLNetworkContextAdapterJS(IContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// The default value is handed to Get together with the attribute name.
        /// </summary>
        public object getValue(string attributeName, object value = null)
        {
            return this.context.GetData().Get(attributeName, value);
        }
        public void setValue(string attributeName, object value)
        {
            this.context.GetData().Add(attributeName, value);
        }
    }
}
