/*
 * Turns a serial port into a background byte queue and answers parser-driven reads from it. Body,
 * started by StartService, reads the port in chunks of up to 1024 bytes, appends copies to a
 * linked list and signals an event. Read pulls slices from the head of that list, passes them to a
 * caller-supplied parser and collects the bytes the parser selects until it reports completion or
 * an error. Close stops the service and closes the port, after which every public operation
 * throws. Dispose frees the event and the token source but leaves the port open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRel.AppBase.Communication
{
    public class SerialPortDriver : IDisposable
    {
        public string Port
        {
            get
            {
                return serialPort.Port;
            }
        }

        public int BaudRate
        {
            get
            {
                return serialPort.BaudRate;
            }
        }

        public SerialPortParity Parity
        {
            get
            {
                return serialPort.Parity;
            }
        }

        public int DataBits
        {
            get
            {
                return serialPort.DataBits;
            }
        }

        public SerialPortStop StopBits
        {
            get
            {
                return serialPort.StopBits;
            }
        }

        /// <summary>
        /// Caps both each port read and each slice handed to the parser.
        /// </summary>
        private const int BufferSize = 1024;

        /// <summary>
        /// Body appends chunks to the tail and Read removes them from the head. All access locks on
        /// the list itself.
        /// </summary>
        private readonly LinkedList<byte[]> dataStream = new LinkedList<byte[]>();
        /// <summary>
        /// Auto-reset, so one Set lets one waiting Read recheck the list.
        /// </summary>
        private readonly AutoResetEvent resetEvent = new AutoResetEvent(false);
        private readonly object locker = new object();
        private CancellationTokenSource cts;
        private Task task;
        /// <summary>
        /// Position inside the head chunk. It lasts across Read calls, so the next Read picks up
        /// where the parser stopped.
        /// </summary>
        private int offset;
        private bool closed;
        private readonly ISerialPort serialPort;

        public SerialPortDriver(ISerialPort serialPort)
        {
            this.serialPort = serialPort;
        }

        public void StartService()
        {
            if (closed)
            {
                throw new Exception("Close() is already called on this SerialPortDriver");
            }

            lock (locker)
            {
                // A second start while running returns without launching another reader.
                if (task != null)
                {
                    return;
                }
                cts = new CancellationTokenSource();
                task = Task.Run(new Action(Body), cts.Token);
            }
        }

        public void StopService()
        {
            if (closed)
            {
                throw new Exception("Close() is already called on this SerialPortDriver");
            }

            lock (locker)
            {
                if (task == null)
                {
                    return;
                }

                // Waits up to one second for the loop before cancelling. Clearing the task lets
                // StartService start a new one later.
                task.Wait(1000);
                cts.Cancel();
                task = null;
            }
        }

        public void Close()
        {
            // StopService throws once closed is set, so a second Close throws rather than closing
            // the port again.
            StopService();
            closed = true;
            serialPort.Close();
        }

        public Task Send(byte[] payload, CancellationToken? ct = null)
        {
            if (closed)
            {
                throw new Exception("Close() is already called on this SerialPortDriver");
            }

            return serialPort.Stream.WriteAsync(payload, 0, payload.Length, ct ?? CancellationToken.None);
        }

        public void Send2(byte[] payload)
        {
            if (closed)
            {
                throw new Exception("Close() is already called on this SerialPortDriver");
            }

            // Synchronous counterpart of Send, using the port's own Write instead of its stream.
            serialPort.Write(payload, 0, payload.Length);
        }

        public Task<byte[]> Read(MessageParserHandler parserHandler)
        {
            if (closed)
            {
                throw new Exception("Close() is already called on this SerialPortDriver");
            }

            return Task.Run(() =>
            {
                var buffer = new byte[BufferSize];

                var memStream = new MemoryStream();

                while (true)
                {
                    LinkedListNode<byte[]> node;
                    lock (dataStream)
                    {
                        node = dataStream.First;
                    }
                    // Empty queue: block until Body adds a chunk, then look again.
                    if (node == null)
                    {
                        resetEvent.WaitOne();
                        continue;
                    }

                    var chunk = node.Value;

                    // Example: a 3000-byte chunk gives slices of 1024, 1024 and 952, provided the
                    // parser consumes each whole slice.
                    int length = Math.Min(chunk.Length - offset, BufferSize);
                    Buffer.BlockCopy(chunk, offset, buffer, 0, length);

                    var response = parserHandler(new MessageParserRequest(buffer, length));

                    // The parser must report consumed bytes for the position to advance. Bytes it
                    // does not consume are offered again on the next pass.
                    offset += response.Consumed;

                    memStream.Write(buffer, response.Offset, response.Count);

                    // Drop the chunk only once it is fully consumed, and reset the position for
                    // the next chunk.
                    if (offset >= chunk.Length)
                    {
                        offset = 0;
                        lock (dataStream)
                        {
                            dataStream.RemoveFirst();
                        }
                    }

                    // Thrown after the bookkeeping, so bytes consumed before the error are not
                    // parsed again. The exception faults the returned task.
                    if (response.Exception != null)
                    {
                        throw response.Exception;
                    }

                    if (response.Completed)
                    {
                        break;
                    }
                }

                return memStream.ToArray();
            });
        }

        /// <summary>
        /// Reader loop. It ends on an IO error, on a cancellation exception (TaskCanceledException
        /// only after three of them), or on any other exception, which also disposes the port
        /// stream.
        /// </summary>
        private async void Body()
        {
            var timeout = new CancellationTokenSource(5000);

            var token = cts.Token;
            // Cancelling the service token also cancels the current five-second timeout source.
            token.Register(timeout.Cancel);

            var buffer = new byte[BufferSize];

            var stream = serialPort.Stream;

            var retries = 0;
            while (true)
            {
                var length = 0;
                try
                {
                    length = stream.Read(buffer, 0, buffer.Length);
                }
                catch (IOException e)
                {
                    Log.Logger.error("Serial port IO error");
                    Log.Logger.error(e);
                    break;
                }
                catch (TaskCanceledException)
                {
                    // TaskCanceledException derives from OperationCanceledException, so this
                    // clause has to come before the more general one. Each retry gets a fresh
                    // five-second timeout, and the third one ends the loop.
                    ++retries;
                    if (retries == 3)
                    {
                        break;
                    }
                    timeout = new CancellationTokenSource(5000);
                    continue;
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception e)
                {
                    Log.Logger.error("Unexpected exception, driver will be stopped...");
                    Log.Logger.error(e);
                    stream.Dispose();
                    break;
                }

                if (length > 0)
                {
                    // Copy out, because buffer is overwritten by the next port read.
                    var tmp = new byte[length];
                    Array.Copy(buffer, tmp, length);
                    lock (dataStream)
                    {
                        dataStream.AddLast(tmp);
                    }
                    resetEvent.Set();
                }
            }
        }

        public delegate MessageParserResponse MessageParserHandler(MessageParserRequest request);

        #region Destructors

        private bool disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// disposing is false when called from the finalizer, so managed objects are left alone
        /// there. The flag makes repeated calls harmless.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                resetEvent.Dispose();
                if (cts != null)
                {
                    cts.Dispose();
                    cts = null;
                }
            }

            disposed = true;
        }

        /// <summary>
        /// Only runs if Dispose was never called, since Dispose suppresses finalization.
        /// </summary>
        ~SerialPortDriver()
        {
            // Finalizer calls Dispose(false)
            Dispose(false);
        }
        #endregion
    }
}
