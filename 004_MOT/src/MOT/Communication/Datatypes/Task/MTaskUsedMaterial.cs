/*
 * Records one material used on a task (key, quantity, serial and batch data, and category texts)
 * and resolves the matching material master on demand. MaterialMaster looks the key up through
 * MLApplication.MLInstance.MaterialMasterManager. It keeps the result in _materialMaster until
 * MaterialKey changes to a different non-empty value.
 */
using System;
using System.Threading.Tasks;
using MOT.Communication.Datatypes.Warehousing.Materials;

namespace MOT.Communication.Datatypes.Task
{
    public class MTaskUsedMaterial : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean
    {

        /// <summary>
        /// Cache for MaterialMaster; null means it has not been loaded or no master was found.
        /// </summary>
        private IMaterialMaster _materialMaster = null;

        [EvviRel.AppBase.Db.Transient]
        public IMaterialMaster MaterialMaster
        {
            get
            {
                // Reloads when nothing is cached, or when a non-empty MaterialKey differs from the
                // cached master's key. An empty or null key keeps an existing cached master. A key
                // that finds nothing leaves the cache null, so each later read repeats the lookup.
                if(_materialMaster == null || ((!string.IsNullOrEmpty(MaterialKey)) && (!MaterialKey.Equals(_materialMaster.MaterialKey))))
                {
                    MOT.Storage.OM.MaterialMaster dbmaster = MOT.MLApplication.MLInstance.MaterialMasterManager.FindByMaterialKey(MaterialKey);
                    // When the key is not found, null is returned.
                    _materialMaster = dbmaster?.Value;
                }
                return _materialMaster;
            }
        }



        #region Bindable
        private string _BatchNr;

	    public string BatchNr
	    {
		    get {return _BatchNr;}
		    set { SetProperty(ref _BatchNr, value);}
	    }




        private string _ConsumptionText;

	    public string ConsumptionText
	    {
		    get {return _ConsumptionText;}
		    set { SetProperty(ref _ConsumptionText, value);}
	    }




        /// <summary>
        /// The Cat properties are auto-properties, so unlike the members above they do not go
        /// through SetProperty.
        /// </summary>
        public string Cat1 { get; set; }




        public string Cat2 { get; set; }





        public string Cat3 { get; set; }





        public string Cat6 { get; set; }





        public string Cat7 { get; set; }

    #endregion

    /// <summary>
    /// Returns a fixed Java-style qualified class name; it is virtual, so a subclass can report a
    /// different one.
    /// </summary>
    public virtual string getJavaEntityClassName() {
		    return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskUsedMaterial";
	    }
	    #region bindable properties

	    private int _Id;
	    private string _MaterialDesc;
	    private int _MaterialId;
	    /// <summary>
	    /// Changing this key makes the next MaterialMaster read fetch a new master, as long as the
	    /// new key is not empty.
	    /// </summary>
	    private string _MaterialKey;
	    private int? _Ownership;
	    private int _Quantity;
	    private string _SerialNumber;
	    private int? _SplitValue;
	    private int _TaskId;

	    public int Id {
		    get {return _Id;}
		    set	{SetProperty(ref _Id,value);}
	    }

	    public string MaterialDesc {
		    get {return _MaterialDesc;}
		    set	{SetProperty(ref _MaterialDesc,value);}
	    }

	    public int MaterialId {
		    get {return _MaterialId;}
		    set	{SetProperty(ref _MaterialId,value);}
	    }

	    public string MaterialKey {
		    get {return _MaterialKey;}
		    set	{SetProperty(ref _MaterialKey,value);}
	    }

	    public int? Ownership {
		    get {return _Ownership;}
		    set	{SetProperty(ref _Ownership,value);}
	    }

	    public int Quantity {
		    get {return _Quantity;}
		    set	{SetProperty(ref _Quantity,value);}
	    }

	    public string SerialNumber {
		    get {return _SerialNumber;}
		    set	{SetProperty(ref _SerialNumber,value);}
	    }

	    public int? SplitValue {
		    get {return _SplitValue;}
		    set	{SetProperty(ref _SplitValue,value);}
	    }

	    public int TaskId {
		    get {return _TaskId;}
		    set	{SetProperty(ref _TaskId,value);}
	    }

        #endregion
    }
}
