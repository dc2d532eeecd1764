/*
 * Passes every stream operation to a wrapped stream and also keeps a text copy of the bytes that
 * go through it. Bytes read and bytes written are decoded as UTF-8 and appended, in call order, to
 * one buffer that Log exposes. Seek and Position only move the inner stream, so re-reading bytes
 * logs them again. The capability and Length getters turn exceptions from the inner stream into
 * false or 0.
 */
using System;
using System.IO;
using System.Text;

namespace EvviRel.AppBase.Utilities;

/// <summary>
/// Wraps a stream and records all data read from and written to it as UTF-8 text.
/// </summary>
public class LogStream(Stream s) : Stream
{
    private System.IO.Stream _peStream = s;
    private System.Text.StringBuilder _peBuilder = new System.Text.StringBuilder();
    private bool _peDisposed = false;

    /// <summary>
    /// Returns the Log as a string
    /// </summary>
    public string Log
    {
        get { return _peBuilder.ToString(); }
    }

    public override void Flush()
    {
        _peStream.Flush();
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        int read = _peStream.Read(buffer, offset, count);
        // Only the bytes actually read are decoded; at end of stream this appends nothing. Each
        // call is decoded on its own, so a multi-byte character split across two reads is logged
        // as replacement characters.
        _peBuilder.Append(Encoding.UTF8.GetString(buffer, offset, read));
        return read;
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        return _peStream.Seek(offset, origin);
    }

    public override void SetLength(long value)
    {
        _peStream.SetLength(value);
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        _peStream.Write(buffer, offset, count);
        // Logging happens after the inner write, so a write that throws leaves no text in the log.
        _peBuilder.Append(Encoding.UTF8.GetString(buffer, offset, count));
    }

    public override bool CanRead
    {
        get
        {
            try
            {
                return _peStream.CanRead;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }

    public override bool CanSeek
    {
        get
        {
            try
            {
                return _peStream.CanSeek;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }

    public override bool CanWrite
    {
        get
        {
            try
            {
                return _peStream.CanWrite;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }

    public override long Length
    {
        get
        {
            try
            {
                return _peStream.Length;
            }
            catch (System.Exception)
            {
                return 0;
            }
        }
    }

    public override long Position
    {
        get
        {
            return _peStream.Position;
        }
        set
        {
            _peStream.Position = value;
        }
    }
    
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        // The flag keeps the inner stream from being disposed twice; on the finalizer path, where
        // disposing is false, the inner stream is left alone. Log stays readable afterwards.
        if (!_peDisposed)
        {
            if (disposing)
            {
                _peStream.Dispose();
            }
            _peDisposed = true;
        }
    }
}
