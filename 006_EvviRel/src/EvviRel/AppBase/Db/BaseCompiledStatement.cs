/*
 * Wraps an IMCompiledStatement together with the table metadata it belongs to, and forwards
 * execute, close and binding-clear calls to it. Execute throws when no statement is set, while
 * Close and ClearBindings then do nothing. Disposing, either explicitly or through the finalizer,
 * closes the wrapped statement.
 */
using System;

namespace EvviRel.AppBase.Db;

public class BaseCompiledStatement : IDisposable
{
    private IMCompiledStatement _nativeCs;
    private global::EvviRel.AppBase.Db.EntityTableMetadata _tableMetadata;

    public IMCompiledStatement NativeCs
    {
        get{ return this._nativeCs; }
        set{ this._nativeCs = value; }
    }

    public global::EvviRel.AppBase.Db.EntityTableMetadata TableMetadata
    {
        get{ return this._tableMetadata; }
        set{ this._tableMetadata = value; }
    }

    /// <summary>
    /// Runs only when Dispose was never called, because Dispose suppresses finalization.
    /// </summary>
    ~BaseCompiledStatement()
    {
        Dispose(false);
    }

    public void Execute()
    {
        if (NativeCs == null)
            throw new InvalidOperationException("No compiled statement");

        NativeCs.ExecuteNonQuery();
    }

    public void Close()
    {
        if (NativeCs != null)
        {
            NativeCs.Close();
        }
    }

    public void ClearBindings()
    {
        if (NativeCs != null)
        {
            NativeCs.ClearBindings();
        }
    }

    /// <summary>
    /// Calls Close whatever the value of disposing, so the explicit path and the finalizer path
    /// both close the statement.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        Close();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
