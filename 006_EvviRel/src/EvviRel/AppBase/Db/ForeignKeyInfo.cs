/*
 * Holds one foreign key: the referenced table and field, an extended reference string, the
 * reflected property that stores the key, and whether deletes cascade. It is a plain mutable
 * holder with no checks, so each value stays null or false until it is set.
 */
using System.Reflection;

namespace EvviRel.AppBase.Db;

public class ForeignKeyInfo
{
    private string _referencedTableName;
    private string _referencedField;
    private string _extendedReference;
    private PropertyInfo _storageProp;
    private bool _deleteCascade;

    public string ReferencedTableName
    {
        get{ return _referencedTableName; }
        set{ _referencedTableName = value; }
    }

    public string ReferencedField
    {
        get{ return this._referencedField; }
        set{ this._referencedField = value; }
    }

    public string ExtendedReference
    {
        get{ return this._extendedReference; }
        set{ this._extendedReference = value; }
    }

    public PropertyInfo StorageProp
    {
        get{ return this._storageProp; }
        set{ this._storageProp = value; }
    }

    /// <summary>
    /// Starts as false, so cascading has to be switched on explicitly.
    /// </summary>
    public bool DeleteCascade
    {
        get{ return this._deleteCascade; }
        set{ this._deleteCascade = value; }
    }
}
