using System;
using System.Linq;
using AppBase.X;

namespace AppBase.X.UIX.BindAttributes
{
    /// <summary>
    /// Marks a view model method to be exposed as a callable script function.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class JsCallableFunctionBind : Attribute
    {
        private string mapTo;
        private string jsCallParams;

        public JsCallableFunctionBind()
        { 
        }

        /// <summary>
        /// mapTo becomes the script-side name; when null or empty the method name is used.
        /// </summary>
        public JsCallableFunctionBind(string mapTo)
        {
            this.JsPropertyName = mapTo;
        }

        public string JsPropertyName { 
            get
            {
                return this.mapTo;
            }
            set
            {
                this.mapTo = value;
            }
        }

        /// <summary>
        /// if specified then this will be the call params of a "raw" javascript call, otherwise all parameters from C# are transfered
        /// "curr.DoIt(ret)" -> "curr.DoIt(d)"
        /// </summary>
        public string JsCallParams
        {
            get
            { 
                return this.jsCallParams; 
            }
            set
            {
                this.jsCallParams = value;
            }
        }
    }
}
