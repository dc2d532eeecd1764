using System.Reflection;

namespace EvviRel.AppBase.Db;

/// <summary>
/// Describes one foreign key. There is no validation, so names may be null and DeleteCascade stays
/// false until set.
/// </summary>
public class ForeignKeyInfo
{
    private string vw;
    private string b;
    private string c;
    private PropertyInfo d;
    private bool e;

    public string ReferencedTableName
    {
        get{ return vw; }
        set{ vw = value; }
    }

    public string ReferencedField
    {
        get{ return this.b; }
        set{ this.b = value; }
    }

    public string ExtendedReference
    {
        get{ return this.c; }
        set{ this.c = value; }
    }

    public PropertyInfo StorageProp
    {
        get{ return this.d; }
        set{ this.d = value; }
    }

    public bool DeleteCascade
    {
        get{ return this.e; }
        set{ this.e = value; }
    }
}
