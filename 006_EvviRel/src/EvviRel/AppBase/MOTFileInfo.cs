/*
 * Describes a file by name, path, length and an open stream, and disposes that stream when the
 * object is disposed.
 */
using System.IO;

namespace EvviRel.AppBase
{
  public class MOTFileInfo : System.IDisposable
  {
    private string name;
    private string path;
    private Stream stream;
    private long   length;
    private bool isDisposed;

    public string Name
    {
      get { return name; }
      set { name = value; }
    }

    public string Path
    {
      get { return path; }
      set { path = value; }
    }

    public Stream Stream
    {
      get { return stream; }
      set { stream = value; }
    }

    public long Length
    {
      get { return length; }
      set { length = value; }
    }

    ~MOTFileInfo()
    {
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (!isDisposed)
      {
        if (disposing)
        {
          // The stream is disposed only on an explicit Dispose, not from the finalizer, and only
          // once because isDisposed blocks repeats.
          if (Stream != null)
          {
            Stream.Dispose();
          }
        }

        isDisposed = true;
      }
    }
  }
}
