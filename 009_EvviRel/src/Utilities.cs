/*
 * A FIFO queue shared between threads, whose Dequeue blocks until an item arrives; Enqueue sets a
 * shared manual-reset signal and Dequeue resets it when it finds the queue empty.
 */
using System.Collections;
using System.Threading;

internal class BlockingQueue<T> where T : class
{
	private ManualResetSignal @event = new ManualResetSignal();
	private ArrayList queue = new ArrayList();


	public void Enqueue(T item)
	{
		lock (queue.SyncRoot) {
			@event.Signal.Set();
			queue.Add(item);
		}
	}


	public T Dequeue()
	{
		T result;
		retry:
		lock (queue.SyncRoot) {
			if (Count == 0) @event.Signal.Reset();
			else {
				result = (T) queue[0];
				queue.RemoveAt(0);
				return result;
			}
		}
		@event.Signal.WaitOne();
		lock (queue.SyncRoot) {
			// Another consumer may have taken the item after the wait, so the check starts over.
			if (Count == 0) goto retry;
			var o = (T) queue[0];
			queue.RemoveAt(0);
			result = o;
		}
		return result;
	}


	public int Count => queue.Count;
}

internal class ManualResetSignal
{
	internal ManualResetSignal() => Signal = new ManualResetEvent(false);


	public EventWaitHandle Signal { get; }
}
