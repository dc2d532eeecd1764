/*
 * Holds one name/value parameter of a task type plus a description, each stored through the base
 * class's SetProperty. The constants are parameter names, and each constant's value equals its own
 * identifier.
 */
using System;
using System.Threading.Tasks;

namespace MOT.Communication.Datatypes.Task
{
    public class MTaskTypeParameter : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean
    {
        // task Type parameters
        public const string ALLOW_REMOTE_WORK = "ALLOW_REMOTE_WORK";
        /// <summary>
        /// MTaskType matches ParamName with the dictionary's default ordinal, case-sensitive
        /// comparison, so these exact spellings must be used.
        /// </summary>
        public const string ALLOW_INWORK_TO_TRIPSTARTED = "ALLOW_INWORK_TO_TRIPSTARTED";
        public const string GEOLOCATION_NOT_RELEVANT = "GEOLOCATION_NOT_RELEVANT";
        public const string WORK_BASKET_ONLY = "WORK_BASKET_ONLY";
        public const string HOME_BACK_TRAVEL_TIME = "HOME_BACK_TRAVEL_TIME";
        public const string MIN_TRAVEL_TIME = "MIN_TRAVEL_TIME";
        public const string MIN_WORK_TIME = "MIN_WORK_TIME";
        public const string MIN_REMOTE_WORK_TIME = "MIN_REMOTE_WORK_TIME";
        public const string MIN_ONSITE_WORK_TIME = "MIN_ONSITE_WORK_TIME";
        public const string MIN_PREPARATION_TIME = "MIN_PREPARATION_TIME";
        public const string MOT_MATERIAL_BACKFLOW_OVERWRITE = "MOT_MATERIAL_BACKFLOW_OVERWRITE";
        public const string MOT_MATERIAL_BACKFLOW_VALUE = "MOT_MATERIAL_BACKFLOW_VALUE";
        public const string USE_TASK_EXECUTION_LOCATION = "USE_TASK_EXECUTION_LOCATION";
        public const string MOT_LOCATION_COMPLETE_ALLOWED = "MOT_LOCATION_COMPLETE_ALLOWED";
        public const string ON_HOLD_TO_BASKET = "ON_HOLD_TO_BASKET";
        /// <summary>
        /// Returns a fixed Java-style qualified class name; it is virtual, so a subclass can report
        /// a different one.
        /// </summary>
        public virtual string getJavaEntityClassName() {
		    return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskTypeParameter";
	    }
	    #region bindable properties

	    private string _Description;
	    /// <summary>
	    /// Used as the cache key in MTaskType, where it must be non-null and the first occurrence
	    /// of a name wins.
	    /// </summary>
	    private string _ParamName;
	    /// <summary>
	    /// Stored as text. MTaskType's IsParameterTrue accepts only "1" or "true" here, and
	    /// ParameterValueAsInt parses it with int.Parse.
	    /// </summary>
	    private string _ParamValue;

	    public string Description {
		    get {return _Description;}
		    set	{SetProperty(ref _Description, value);}
	    }

	    public string ParamName {
		    get {return _ParamName;}
		    set	{SetProperty(ref _ParamName, value);}
	    }

	    public string ParamValue {
		    get {return _ParamValue;}
		    set	{SetProperty(ref _ParamValue, value);}
	    }
        
        #endregion
    }
}
