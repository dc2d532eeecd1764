/*
 * Lets the HTML binding layer read and write .NET properties and methods through one IPropertyInfo
 * shape, and pushes model changes into a Knockout view model in a web view. ObjectPropertyInfo
 * wraps a reflected property and fills observable range collections in place instead of assigning
 * them. ObjectMethodPropertyInfo calls a method, converting each incoming argument to its declared
 * parameter type. MethodBind carries a method and a fixed value with no change notification.
 * ObservableBindingHandler reserializes the bound object on any property or collection change and
 * merges it into the view with ko.mapping.fromJS.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using EvviRel.AppBase.HtmlBinding.Converters;
using EvviRel.AppBase.Utils;
using System.Collections.Specialized;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.WebView;
using Newtonsoft.Json;
using AppBase.Utils;
namespace EvviRel.AppBase.HtmlBinding
{
	public class ObjectPropertyInfo : IPropertyInfo
	{
		private PropertyInfo propertyInfo;

		public Type PropertyType => propertyInfo.PropertyType;
		public string Name => propertyInfo.Name;
		public Type DeclaringType => propertyInfo.DeclaringType;

		public ObjectPropertyInfo(PropertyInfo pi){
			propertyInfo = pi;
		}

	    /// <summary>
	    /// Read-only properties are skipped without error. For ObservableRangeCollection
	    /// properties, the existing collection is read and its contents are replaced, so the
	    /// property keeps the same instance; a null val leaves it unchanged. Any other property is
	    /// assigned directly. An ArgumentException from either path is logged as a warning and
	    /// swallowed.
	    /// </summary>
	    public void SetValue(object model, object val, object[] pars) {
	        try
	        {
	            if (!propertyInfo.CanWrite)
	            {
	                return;
	            }
                // This matches only when the property's generic definition is exactly
                // ObservableRangeCollection<>.
                if (propertyInfo.PropertyType.IsGenericType && typeof(ObservableRangeCollection<>).IsAssignableFrom(propertyInfo.PropertyType.GetGenericTypeDefinition()))
                {
                    // In both branches val must be IEnumerable for ReplaceRange; this branch is
                    // only taken when val is non-null.
                    if (propertyInfo.PropertyType.IsAssignableFrom(val?.GetType()))
                    {
                        dynamic l1 = propertyInfo.GetValue(model, null);
                        l1.ReplaceRange((IEnumerable)val);
                    }
                    else {
                        dynamic l2 = propertyInfo.GetValue(model, null);
                        if (val != null)
                            l2.ReplaceRange((IEnumerable)val);
                    }
                }
                else
                    propertyInfo.SetValue(model, val, pars);
            }
	        catch (ArgumentException e)
	        {
	            Logger.warn("Probably, you doesnt have the Property CommandParameter declared", e.Message);
	        }
	    }

    	/// <summary>
    	/// A null model, or one not assignable to the declaring type, yields null instead of a
    	/// reflection exception.
    	/// </summary>
    	public object GetValue(object model, object[] pars) {
    	    if (model == null)
    	    {
                return null;
    	    }
            if (!propertyInfo.DeclaringType.IsAssignableFrom(model.GetType()))
            {
                return null;
            }
    	    return propertyInfo.GetValue(model, pars);
    	}
	}

    public class ObjectMethodPropertyInfo : IPropertyInfo
    {
        private MethodInfo methodInfo;
        object[] defaultpars;

        public Type DeclaringType => methodInfo.DeclaringType;
        public Type PropertyType => methodInfo.ReturnType;
        /// <summary>
        /// The name is rendered like a call, e.g. method Total with defaults {1,"a"} gives
        /// "Total(1,a)".
        /// </summary>
        public string Name => methodInfo.Name + "(" + string.Join(",",defaultpars.OrEmptyIfNull())+")";
        public ObjectMethodPropertyInfo(MethodInfo mi, object[] parsStr){
            methodInfo = mi;
            defaultpars = parsStr;
        }
        /// <summary>
        /// True when the parameter is a params array.
        /// </summary>
        private bool IsLast(ParameterInfo a)
        {
            return a.CustomAttributes.FirstOrDefault(p => p.AttributeType.FullName == "System.ParamArrayAttribute") != null;
        }

        public void SetValue(object model, object val, object[] pars){

        }

        /// <summary>
        /// Explicit arguments take precedence over the constructor defaults, and an empty array is
        /// used when neither is given. Without a params parameter, the argument count must match
        /// exactly or null is returned. Parameter types not handled below stay null in pars.
        /// Exceptions from the call are logged and give null.
        /// </summary>
        public object GetValue(object model, object[] paramz){
            if (paramz == null)
                paramz = defaultpars;
            if (paramz == null)
                paramz = new object[0];

            ParameterInfo[] parameterInfos = methodInfo.GetParameters();
            if (parameterInfos.FirstOrDefault(p => p.CustomAttributes.FirstOrDefault(a => a.AttributeType.FullName == "System.ParamArrayAttribute") != null) == null)
            {
                if (parameterInfos.Length != paramz.Length)
                {
                    return null;
                }
            }
            object[] pars = new object[parameterInfos.Length];
            for (int i = 0; i < parameterInfos.Length; i++ )
            {
                var par = parameterInfos[i];
                if (IsLast(par))
                {
                    // The remaining arguments from position i onward go into a new array of the
                    // params type, e.g. f(int a, params object[] rest) with four arguments gives
                    // rest a length of 3. The loop stops because params is always last.
                    var ar = (Array)Activator.CreateInstance(par.ParameterType, paramz.Length - i);
                    Array.Copy(paramz, i, ar, 0, ar.Length);
                    pars[i] = ar;
                    break;
                }
                if (par.ParameterType == typeof (string))
                {
                    pars[i] = paramz[i]?.ToString();
                }
                else if (par.ParameterType == typeof(double) || par.ParameterType == typeof(double?))
                {
                    JS2CSDoubleConverter descConverter = new JS2CSDoubleConverter();
                    pars[i] = paramz[i] == null ? null : descConverter.Convert(paramz[i].ToString());

                }
                else if (par.ParameterType == typeof(int))
                {
                    pars[i] = Convert.ToInt32(paramz[i], CultureInfo.InvariantCulture);
                }
                else if (par.ParameterType == typeof(int?))
                {
                    // int? is converted like int, and Convert.ToInt32 turns a null argument into
                    // 0.
                    pars[i] = Convert.ToInt32(paramz[i], CultureInfo.InvariantCulture);
                }
                else if (par.ParameterType == typeof(long))
                {
                    pars[i] = Convert.ToInt64(paramz[i], CultureInfo.InvariantCulture);
                }
                else if (par.ParameterType == typeof(bool))
                {
                    pars[i] = Convert.ToBoolean(paramz[i], CultureInfo.InvariantCulture);
                }
                else if (par.ParameterType == typeof(DateTime))
                {
                    // The argument's string form is parsed with invariant culture.
                    pars[i] = Convert.ToDateTime(paramz[i].ToString(), DateTimeFormatInfo.InvariantInfo);
                }
                else if (par.ParameterType == typeof(DateTime?))
                {
                    // A null or empty argument becomes null instead of being parsed.
                    pars[i] = string.IsNullOrEmpty(paramz[i]?.ToString())
                        ? null
                        : Convert.ToDateTime(paramz[i].ToString(), DateTimeFormatInfo.InvariantInfo);
                }
                else if (par.ParameterType == typeof(TimeSpan) || par.ParameterType == typeof(TimeSpan?))
                {
                    // A TimeSpan is the time of day of a parsed date-time, e.g. "14:30" gives
                    // 14:30:00.
                    pars[i] = paramz[i] == null ? null : Convert.ToDateTime(paramz[i].ToString(), DateTimeFormatInfo.InvariantInfo).TimeOfDay;
                }else if (par.ParameterType == typeof (decimal) || par.ParameterType == typeof (decimal?))
                {
                    JS2CSDecimalConverter descConverter = new JS2CSDecimalConverter();
                    pars[i] = paramz[i] == null ? null : descConverter.Convert(paramz[i].ToString());
                } else if(par.ParameterType.IsArray)
                {
                    // Array arguments are deserialized from JSON text, e.g. "[1,2]" for an int[]
                    // parameter.
                    var type = par.ParameterType.GetElementType().MakeArrayType();
                    var val = JsonConvert.DeserializeObject(paramz[i].ToString(), type);
                    pars[i] = val;
                }
                else if (par.ParameterType == typeof(Object))
                {
                    pars[i] = paramz[i];
                }

            }
            object ret;
            try
            {
                ret = methodInfo.Invoke(model, pars);
            }
            catch(Exception ex)
            {
                Logger.error(ex);
                ret = null;
            }
            return ret;
        }
    }


    /// <summary>
    /// Registering change handlers and SetValue do nothing here, so this bind never notifies the
    /// view and ignores writes from it.
    /// </summary>
    public class MethodBind : Bind
    {
		private object value;
		private MethodInfo methodInfo;

	    public override void AddPropertyChangedHandler(EventHandler<PropertyChangedEventArgs> value)
	    {
            
	    }

        public override void RemovePropertyChangedHandler(EventHandler<PropertyChangedEventArgs> value)
	    {
            
	    }

	    public override void AddCollectionChangedHandler(EventHandler<NotifyCollectionChangedEventArgs> value)
	    {
	        
	    }

        public override void RemoveCollectionChangedHandler(EventHandler<NotifyCollectionChangedEventArgs> value)
	    {
	        
	    }
    

        public override void SetValue(string newvalue)
        {

        }

        public MethodBind(MethodInfo mi, object value)
		{
			methodInfo = mi;
			this.value = value;
		}



		/// <summary>
		/// Returns the value passed to the constructor.
		/// </summary>
		public override Object Value {
			get{
				return this.value;
			}
		}

		public MethodInfo MethodInfo{
			get{
				return methodInfo;
			}
		}

	    public override string BindName
	    {
	        get { throw new NotImplementedException();}
	    }
	}


    /// <summary>
    /// Property changes and collection changes both cause a full resync: the whole bound object is
    /// serialized and merged into the observable at JSObservablePath.
    /// </summary>
    public class ObservableBindingHandler : HtmlChangeHandler
    {
        public ObservableBindingHandler(WebViewHandler webView, Bind bind, String observablePath)
            : base(webView, bind, observablePath)
        {

        }

        protected override void NotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged();
        }

        protected override void NotifyCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            String value = SerializeObject();
            // The doubled braces produce literal empty mapping options, e.g. value {"a":1} and
            // path vm.x give ko.mapping.fromJS({"a":1},{},vm.x);.
            String script = String.Format("ko.mapping.fromJS({0},{{}},{1});", value,JSObservablePath);
            ExecuteScript(script);
        }

        /// <summary>
        /// Public so a caller can force a refresh without a change event.
        /// </summary>
        public void NotifyPropertyChanged()
        {
            String value = SerializeObject();
            String script = String.Format("ko.mapping.fromJS({0},{{}},{1});", value,JSObservablePath);
            ExecuteScript(script);
        }
    }
}
