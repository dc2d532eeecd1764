/*
 * Carries one resource's identity, contact, location and configuration fields as a bindable bean,
 * and adds a lookup of named parameters taken from its ResourceParameters list. ParameterValue,
 * ParameterValueAsInt and IsParameterTrue each call CheckParamsDictionary first. On first use,
 * that method copies the list into a private name-to-value dictionary, and later lookups read only
 * that dictionary. Integer constants give state codes and dispatch destination codes in steps of
 * ten.
 */
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Resource
{

    public class MResource : BindableBase, IBean
    {
        /// <summary>
        /// Resource state codes in steps of ten. No field in this class is typed as, or checked
        /// against, these values.
        /// </summary>
        public const int IDLE = 0;
        public const int IN_WORK = 10;
        public const int WORK_SUSPENDED = 20;
        public const int BUSY = 30;

        /// <summary>
        /// Codes for DispatchDestination. The backing int starts at 0, so a new instance reads as
        /// DISPATCH_DESTINATION_NONE. The setter stores any int without checking it against these
        /// three codes.
        /// </summary>
        public const int DISPATCH_DESTINATION_NONE = 0;

        public const int DISPATCH_DESTINATION_RESOURCE = 10;

        public const int DISPATCH_DESTINATION_EXECUTION_LOCATION = 20;

        Dictionary<string, object> _AdditionalInfo;
        bool _AllowTimeReduction;

        bool _CanParkTask;
        int _CategoryType;
        MLocation _CurrentGeoLoc;
        string _Description;
        int _DispatchDestination;
        string _Email;
        int? _ExternalId;
        string _ExternalKey;
        string _Fax;
        string _FirstName;
        MLocation _HomeGeoLoc;

        int _Id;

        bool _Intern;
        string _LastName;
        string _LastUsedBarcode;
        string _Mobile;
        string _Phone;
        MResourceDefaultPrintDevice _ResourceDefPrintDevice;

        List<MResourceParameter> _ResourceParameters;

        /// <summary>
        /// Name-to-value cache that CheckParamsDictionary builds lazily. It stays null until the
        /// first parameter lookup and is not cleared when ResourceParameters is set again, so a
        /// list assigned after a lookup does not change later results.
        /// </summary>
        Dictionary<string, string> paramsDictionary;

        string _UserName;

        MLocationAddressInfo _WorkLocAddress;
        string _WorkingRegion;

        /// <summary>
        /// Returns the cached value for paramName, or null when the name is absent. A parameter
        /// stored with a null value also yields null, so the two cases look the same to the caller.
        /// </summary>
        public string ParameterValue(string paramName)
        {
            string ret = null;
            CheckParamsDictionary();
            if (paramsDictionary.TryGetValue(paramName, out ret))
            {
                return ret;
            }
            return null;
        }

        /// <summary>
        /// Reads the text through ParameterValue and parses it with int.Parse. For example, "42"
        /// gives 42, and a missing name gives null without logging. Text such as "4x", or a number
        /// past int range such as "3000000000", makes Parse throw; the exception is logged and null
        /// is returned.
        /// </summary>
        public int? ParameterValueAsInt(string paramName)
        {
            string val = ParameterValue(paramName);
            if (val == null)
                return null;            
            try
            {
                return int.Parse(val);
            }
            catch (Exception e)
            {
                Logger.error(e);
                return null;
            }
        }

        /// <summary>
        /// True only when the name is present and its value is exactly "1" or equals "true"
        /// ignoring case. So "TRUE" passes, while "yes", "0", " true" and missing names give false.
        /// The null check keeps ToLowerInvariant from running on a stored null.
        /// </summary>
        public bool IsParameterTrue(string paramName)
        {
            String val = null;
            CheckParamsDictionary();
            return paramsDictionary.TryGetValue(paramName, out val)
                && (val != null) && (val == "1" || val.ToLowerInvariant() == "true");
        }

        /// <summary>
        /// Builds paramsDictionary once, on the first call that finds it null. A null
        /// ResourceParameters leaves an empty dictionary, which then stays cached. For duplicate
        /// names the first value wins and each later one is only logged: entries A=1 then A=2 make
        /// a lookup of A return "1".
        /// </summary>
        private void CheckParamsDictionary()
        {
            if (paramsDictionary == null)
            {
                paramsDictionary = new Dictionary<string, string>();
                if (this.ResourceParameters == null)
                {
                    return;
                }
                foreach (MResourceParameter par in this.ResourceParameters)
                {
                    if (!paramsDictionary.ContainsKey(par.Name))
                    {
                        paramsDictionary.Add(par.Name, par.Value);
                    }
                    else
                    {
                        Logger.error("TaskTypeParameter {0} already present with value {1}", par.Name, paramsDictionary[par.Name]);
                    }
                }
            }
        }

        public virtual System.String getJavaEntityClassName()
        { return "ch.evvirel.mlogistics.monomot.comm.datatypes.resource.MResource"; }

        public Dictionary<string, object> AdditionalInfo {
            get { return this._AdditionalInfo; }
            set { SetProperty(ref this._AdditionalInfo, value); }
        }

        public bool AllowTimeReduction {
            get { return this._AllowTimeReduction; }
            set { SetProperty(ref this._AllowTimeReduction, value); }
        }

        public bool CanParkTask {
            get { return this._CanParkTask; }
            set { SetProperty(ref this._CanParkTask, value); }
        }

        public int CategoryType {
            get { return this._CategoryType; }
            set { SetProperty(ref this._CategoryType, value); }
        }

        public MLocation CurrentGeoLoc {
            get { return this._CurrentGeoLoc; }
            set { SetProperty(ref this._CurrentGeoLoc, value); }
        }

        public string Description {
            get { return this._Description; }
            set { SetProperty(ref this._Description, value); }
        }

        public int DispatchDestination {
            get { return this._DispatchDestination; }
            set { SetProperty(ref this._DispatchDestination, value); }
        }

        public string Email {
            get { return this._Email; }
            set { SetProperty(ref this._Email, value); }
        }

        public int? ExternalId {
            get { return this._ExternalId; }
            set { SetProperty(ref this._ExternalId, value); }
        }

        public string ExternalKey {
            get { return this._ExternalKey; }
            set { SetProperty(ref this._ExternalKey, value); }
        }

        public string Fax {
            get { return this._Fax; }
            set { SetProperty(ref this._Fax, value); }
        }

        public string FirstName {
            get { return this._FirstName; }
            set { SetProperty(ref this._FirstName, value); }
        }

        public MLocation HomeGeoLoc {
            get { return this._HomeGeoLoc; }
            set { SetProperty(ref this._HomeGeoLoc, value); }
        }

        public int Id {
            get { return this._Id; }
            set { SetProperty(ref this._Id, value); }
        }

        public bool Intern {
            get { return this._Intern; }
            set { SetProperty(ref this._Intern, value); }
        }

        public string LastName {
            get { return this._LastName; }
            set { SetProperty(ref this._LastName, value); }
        }

        public string LastUsedBarcode {
            get { return this._LastUsedBarcode; }
            set { SetProperty(ref this._LastUsedBarcode, value); }
        }

        public string Mobile {
            get { return this._Mobile; }
            set { SetProperty(ref this._Mobile, value); }
        }

        public string Phone {
            get { return this._Phone; }
            set { SetProperty(ref this._Phone, value); }
        }

        public MResourceDefaultPrintDevice ResourceDefPrintDevice {
            get { return this._ResourceDefPrintDevice; }
            set { SetProperty(ref this._ResourceDefPrintDevice, value); }
        }

        public List<MResourceParameter> ResourceParameters {
            get { return this._ResourceParameters; }
            set { SetProperty(ref this._ResourceParameters, value); }
        }

        public string UserName {
            get { return this._UserName; }
            set { SetProperty(ref this._UserName, value); }
        }

        public MLocationAddressInfo WorkLocAddress {
            get { return this._WorkLocAddress; }
            set { SetProperty(ref this._WorkLocAddress, value); }
        }

        public string WorkingRegion {
            get { return this._WorkingRegion; }
            set { SetProperty(ref this._WorkingRegion, value); }
        }
    }
}
