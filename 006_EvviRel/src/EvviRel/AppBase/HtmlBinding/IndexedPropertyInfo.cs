/*
 * Presents one fixed position of a list as an IPropertyInfo, so a list element can be read and
 * written like a property. The index is set at construction, and the passed pars array is ignored.
 * Reads return null and writes do nothing when the model is not an IList or the index lies past
 * the end.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Concurrent;
using AppBase.Utils;
using System.Runtime.CompilerServices;
using EvviRel.AppBase;
using Newtonsoft.Json;
using System.Linq.Expressions;
using System.Dynamic;
using EvviRel.AppBase.Log;

namespace EvviRel.AppBase.HtmlBinding
{
    public class IndexedPropertyInfo : IPropertyInfo
    {
        int index;
        string name;
        Type propertyType;
        public Type PropertyType
        {
            get
            {
                return propertyType;
            }

        }

        /// <summary>
        /// Always reports IList, whatever the element type given in the constructor.
        /// </summary>
        public Type DeclaringType
        {
            get
            {
                return typeof(IList);
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public IndexedPropertyInfo(string name, Type PropertyType, int index)
        {
            this.name = name;
            this.index = index;
            this.propertyType = PropertyType;
        }
        public object GetValue(object model, object[] pars)
        {
            var list = model as IList; 
            if (list == null)
                return null;
            // Example: index 3 on a list of Count 3 gives 3 > 2, so the result is null rather than
            // an exception.
            if (index > list.Count - 1)
                return null;
          
            return list[index];
        }

        public void SetValue(object model, object val, object[] pars)
        {
            var list = model as IList;
            if (list == null)
                return;
            // An out-of-range index is ignored, so the list never grows through this setter.
            if (index > list.Count - 1)
                return ;
            list[index] = val;
        }
    }
}
