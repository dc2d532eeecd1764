/*
 * Reads plug-in results for script code from an IContext and resolves dotted property paths on
 * objects by reflection, one segment at a time.
 */
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Task;
using MOT.ContextMap;
using MOT.Model.Network;
using System;
using System.Reflection;

namespace MOT.ViewModel.Networks.Adapter
{

    public class MLPlugInsAdapterJS
    {
        private IContext context;

        public MLPlugInsAdapterJS(IContext context)
        {
            this.context = context;
        }

        public virtual object getPlugInResult(string plugInName, string nodeName, string attributeName)
        {
            // Results are stored under a data key made of the plug-in name and node name joined by
            // an underscore, e.g. "Scan" and "Node1" give "Scan_Node1".
            return this.context.GetData(plugInName + "_" + nodeName).Get(attributeName, null);
        }

        /// <summary>
        /// Reads the property found by getProperty for the runtime type of obj, taking its value
        /// from obj itself.
        /// </summary>
        protected object GetObjectProperty(object obj, string path)
        {
            var prop = this.getProperty(obj.GetType(), path);
            return prop.GetValue(obj);
        }

        /// <summary>
        /// Recursively follows the path through property types: "A.B.C" resolves A on t, then B on
        /// A's type, then C. A dot at index 0 is not treated as a separator, so that path is looked
        /// up whole.
        /// </summary>
        protected PropertyInfo getProperty(Type t, string path)
        {
            if (path.IndexOf(".") > 0)
            {
                string propName = path.Substring(0, path.IndexOf("."));
                var currProp = t.GetRuntimeProperty(propName);
                return this.getProperty(currProp.PropertyType, path.Substring(path.IndexOf(".") + 1));
            }
            else
            {
                return t.GetRuntimeProperty(path);
            }
        }

        /// <summary>
        /// Returns the object that owns the last path segment rather than that segment's value: for
        /// "A.B" it returns obj.A, and for a path without a dot it returns obj unchanged.
        /// </summary>
        protected object getObject(object obj, string path)
        {
            if (path.IndexOf(".") > 0)
            {
                string propName = path.Substring(0, path.IndexOf("."));
                var currProp = obj.GetType().GetRuntimeProperty(propName);
                return this.getObject(currProp.GetValue(obj), path.Substring(path.IndexOf(".") + 1));
            }
            else
            {
                return obj;
            }
        }
    }

}
