/*
 * Marks a constructor parameter for plugin injection; its optional ServiceName names the
 * registration when the parameter's type carries no plugin attribute.
 */
using System;

namespace EvviRel.AppBase.ServiceManager
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public class InjectPluginAttribute : Attribute
    {
        private string serviceName;

        public string ServiceName
        {
            get
            {
                return this.serviceName;
            }
            set
            {
                this.serviceName = value;
            }
        }
    }
}
