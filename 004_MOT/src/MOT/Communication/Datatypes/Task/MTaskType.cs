/*
 * Describes a task type and gives keyed access to its TaskTypeParameters. ParameterValue and
 * IsParameterTrue each call CheckParamsDictionary first, and ParameterValueAsInt goes through
 * ParameterValue. On first use that method copies the parameter list into a private name-to-value
 * dictionary, and all later lookups read that dictionary. The remaining members are plain values
 * stored through the base class's SetProperty.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MOT.Communication.Datatypes.Task
{
    public class MTaskType : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean
    {

        /// <summary>
        /// Lazy cache, null until the first lookup. Once built it is never cleared, so lookups keep
        /// reflecting TaskTypeParameters as it was at that first call, even if the list is later
        /// replaced.
        /// </summary>
        private Dictionary<string, string> paramsDictionary = null;
        /// <summary>
        /// Returns the stored value for paramName. It returns null both when the name is absent and
        /// when the stored value is null; a null paramName makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public string ParameterValue(string paramName)
        {
            string v = null;
            CheckParamsDictionary();
            if (paramsDictionary.TryGetValue(paramName, out v))
            {
                return v;
            }

            return null;
        }

        /// <summary>
        /// Parses the value with int.Parse under the current culture. "42" gives 42, while text
        /// that cannot be parsed, such as "abc" or "12.5", is logged and gives null, the same
        /// result as an absent key.
        /// </summary>
        public int? ParameterValueAsInt(string paramName)
        {
            string v = ParameterValue(paramName);
            if (v == null)
                return null;
            try
            {
                return int.Parse(v);
            }
            catch (Exception ex)
            {
                EvviRel.AppBase.Log.Logger.error(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns true only for "1" or "true" in any letter case. Any other present value,
        /// including null, "yes" or " true", gives false. ifnull is returned only when the name is
        /// absent, not when its value is null.
        /// </summary>
        public bool IsParameterTrue(string paramName, bool ifnull = false)
        {
            string v = null;
            CheckParamsDictionary();
            if (paramsDictionary.TryGetValue(paramName, out v))
            {
                return (v != null) && ((v == "1") || (v.ToLowerInvariant() == "true"));
            }
            return ifnull;
        }

        /// <summary>
        /// Builds the cache once. With no parameter list the cache stays empty, so every lookup
        /// misses for the rest of the object's life. When names repeat, the first entry wins and
        /// later ones are only logged. A null ParamName makes ContainsKey throw
        /// ArgumentNullException, which leaves a partly filled cache that is not rebuilt.
        /// </summary>
        private void CheckParamsDictionary()
        {
            if (paramsDictionary == null)
            {
                paramsDictionary = new Dictionary<string, string>();
                if (TaskTypeParameters == null)
                    return;
                foreach (var p in TaskTypeParameters)
                {
                    if (!paramsDictionary.ContainsKey(p.ParamName))
                    {
                        paramsDictionary.Add(p.ParamName, p.ParamValue);
                    }
                    else
                    {
                        EvviRel.AppBase.Log.Logger.error("TaskTypeParameter {0} already present with value {1}", p.ParamName, paramsDictionary[p.ParamName]);                        
                    }
                }
            }
        }
        #region Bindable

        private string _ExternalMapping1;
        public string ExternalMapping1
        {
            get
            {
                return _ExternalMapping1;
            }
            set
            {
                SetProperty(ref _ExternalMapping1, value);
            }
        }




        private string _NameLabel;

	    public string NameLabel
	    {
		    get {return _NameLabel;}
		    set { SetProperty(ref _NameLabel, value);}
	    }

    #endregion

    public virtual string getJavaEntityClassName() {
		    return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskType";
	    }
	    #region bindable properties



	    private bool _AddOnPositionsAllowed;
	    private bool _AllowSingleClosureOnPacket;
	    private int _BoId;
	    private string _ExternalKey;
	    private string _ExternalMapping2;
	    private string _ExternalMapping3;
	    private string _GroupName;
	    private int _Id;
	    private string _Name;
	    private int _OrganizationId;
	    private string _ShortName;
	    private bool _ShowPlannedTime;
	    private int _TaskTemplateId;
	    private List<MTaskTypeParameter> _TaskTypeParameters;

	    public bool AddOnPositionsAllowed {
		    get {return _AddOnPositionsAllowed;}
		    set	{SetProperty(ref _AddOnPositionsAllowed,value);}
	    }

	    public bool AllowSingleClosureOnPacket {
		    get {return _AllowSingleClosureOnPacket;}
		    set	{SetProperty(ref _AllowSingleClosureOnPacket,value);}
	    }

	    public int BoId {
		    get {return _BoId;}
		    set	{SetProperty(ref _BoId,value);}
	    }

	    public string ExternalKey {
		    get {return _ExternalKey;}
		    set	{SetProperty(ref _ExternalKey,value);}
	    }

	    public string ExternalMapping2 {
		    get {return _ExternalMapping2;}
		    set	{SetProperty(ref _ExternalMapping2,value);}
	    }

	    public string ExternalMapping3 {
		    get {return _ExternalMapping3;}
		    set	{SetProperty(ref _ExternalMapping3,value);}
	    }

	    public string GroupName {
		    get {return _GroupName;}
		    set	{SetProperty(ref _GroupName,value);}
	    }

	    public int Id {
		    get {return _Id;}
		    set	{SetProperty(ref _Id,value);}
	    }

	    public string Name {
		    get {return _Name;}
		    set	{SetProperty(ref _Name,value);}
	    }

	    public int OrganizationId {
		    get {return _OrganizationId;}
		    set	{SetProperty(ref _OrganizationId,value);}
	    }

	    public string ShortName {
		    get {return _ShortName;}
		    set	{SetProperty(ref _ShortName,value);}
	    }

	    public bool ShowPlannedTime {
		    get {return _ShowPlannedTime;}
		    set	{SetProperty(ref _ShowPlannedTime,value);}
	    }

	    public int TaskTemplateId {
		    get {return _TaskTemplateId;}
		    set	{SetProperty(ref _TaskTemplateId,value);}
	    }

	    public List<MTaskTypeParameter> TaskTypeParameters {
		    get {return _TaskTypeParameters;}
		    set	{SetProperty(ref _TaskTypeParameters,value);}
	    }
      #endregion
    }
}
