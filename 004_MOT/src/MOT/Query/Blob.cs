/*
 * Wraps a single GUID string that refers to a blob.
 */
namespace MOT.Query;

using System;

public class Blob
{
    public Blob(String _guid)
    {
        guid = _guid;
    }

    public String guid { get; set; }
}
