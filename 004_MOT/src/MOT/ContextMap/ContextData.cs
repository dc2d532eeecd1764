using System.Collections.Generic;

namespace MOT.ContextMap
{
    /// <summary>
    /// Named values of a context, e.g. the data that scripts and plug-ins of a network keep.
    /// </summary>
    public class ContextData
    {
        public Dictionary<string, object> Values { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// The value of the name, or defaultValue when there is none.
        /// </summary>
        public object Get(string name, object defaultValue = null)
        {
            return Values.TryGetValue(name, out var value) ? value : defaultValue;
        }

        /// <summary>
        /// Sets the value of the name; an earlier value is replaced.
        /// </summary>
        public void Add(string name, object value)
        {
            Values[name] = value;
        }
    }
}
