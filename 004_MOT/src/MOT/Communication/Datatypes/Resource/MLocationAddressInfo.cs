/*
 * Reduces a location's address to a single City string, stored through SetProperty. It is null
 * until set, so callers that print it need to allow for that.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Resource
{
    /// <summary>
    /// The address of a location.
    /// </summary>
    public class MLocationAddressInfo : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.resource.MLocationAddressInfo";
        }

        private string _City;

        public string City
        {
            get => _City;
            set => SetProperty(ref _City, value);
        }
    }
}
