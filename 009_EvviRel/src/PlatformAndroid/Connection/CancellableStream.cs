/*
 * Wraps another stream and checks an optional cancellation token before each read, write, seek,
 * length change or flush, throwing OperationCanceledException once cancellation is requested. The
 * check runs only at the start of a call, so a blocking call already under way is not interrupted.
 * Property getters pass straight through.
 */
using System.IO;
using System.Threading;

namespace EvviRel.PlatformAndroid.Connection
{
    public class CancellableStream : Stream
    {
        private Stream stream;
        /// <summary>
        /// A null token means no cancellation checks, and every operation forwards directly.
        /// </summary>
        private CancellationToken? cancToken;

        public CancellableStream(Stream stream, CancellationToken? cancToken)
        {
            this.stream = stream;
            this.cancToken = cancToken;
        }

        public override bool CanRead => stream.CanRead;

        public override bool CanSeek => stream.CanSeek;

        public override bool CanWrite => stream.CanWrite;

        public override void Flush()
        {
            if (cancToken != null)
            {
                cancToken.Value.ThrowIfCancellationRequested();
            }

            stream.Flush();
        }

        public override long Length => stream.Length;

        public override long Position
        {
            get => stream.Position;
            set => stream.Position = value;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (cancToken != null)
            {
                cancToken.Value.ThrowIfCancellationRequested();
            }

            // A single large Read is not cut short; cancellation is noticed at the next call.
            return stream.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            if (cancToken != null)
            {
                cancToken.Value.ThrowIfCancellationRequested();
            }

            return stream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            if (cancToken != null)
            {
                cancToken.Value.ThrowIfCancellationRequested();
            }

            stream.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (cancToken != null)
            {
                cancToken.Value.ThrowIfCancellationRequested();
            }

            stream.Write(buffer, offset, count);
        }

        /// <summary>
        /// The inner stream is disposed whenever this runs, whatever the disposing flag, so the
        /// wrapper owns it and it must not be reused afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            stream.Dispose();
        }

    }
}
