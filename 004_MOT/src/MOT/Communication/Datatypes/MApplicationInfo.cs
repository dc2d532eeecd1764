/*
 * Describes the calling application as a bindable IBean. Each setter notifies through SetProperty,
 * and getJavaEntityClassName gives the paired Java class name.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes
{
    /// <summary>
    /// The application that talks to the server: its type, sub type, version and push endpoint.
    /// </summary>
    public class MApplicationInfo : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MApplicationInfo";
        }

        /// <summary>
        /// The type and sub type are int codes whose values are not defined in this class, and both
        /// default to 0.
        /// </summary>
        private int _ApplicationType;

        public int ApplicationType
        {
            get => _ApplicationType;
            set => SetProperty(ref _ApplicationType, value);
        }

        private int _ApplicationSubType;

        public int ApplicationSubType
        {
            get => _ApplicationSubType;
            set => SetProperty(ref _ApplicationSubType, value);
        }

        /// <summary>
        /// The version is free text, so no comparison or parsing happens here.
        /// </summary>
        private string _ApplicationVersion;

        public string ApplicationVersion
        {
            get => _ApplicationVersion;
            set => SetProperty(ref _ApplicationVersion, value);
        }

        /// <summary>
        /// A string with no format check, and null is carried as is.
        /// </summary>
        private string _Endpoint;

        public string Endpoint
        {
            get => _Endpoint;
            set => SetProperty(ref _Endpoint, value);
        }
    }
}
