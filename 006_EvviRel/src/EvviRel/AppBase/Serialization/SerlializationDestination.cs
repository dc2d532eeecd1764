namespace EvviRel.AppBase.Serialization
{
	/// <summary>
	/// This enum is used to define the type of serialization, 
	/// according to the final desserialization 
	/// </summary>
    public enum SerlializationDestination
    {
	    /// <summary>
	    /// Db is the first member and so the default destination.
	    /// </summary>
	    Db,
	    Comm,
	    /// <summary>
	    /// Written for a REST call or a local copy: no property is left out as transient.
	    /// </summary>
	    REST
    }
}
