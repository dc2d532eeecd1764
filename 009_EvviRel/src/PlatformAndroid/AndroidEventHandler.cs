/*
 * Runs MEventHandler callbacks one at a time on a dedicated worker thread for Android. QueueTask
 * and ExecuteEvent wrap a handler and its event in a QueuedEvent and pass it to EventDispatcher,
 * which drops duplicates and queues the rest. The worker thread takes each event in turn and calls
 * Run. Run executes OnEventPre on the main looper while the worker blocks, then OnEventBackground
 * on the worker, then PostUI. The pre step's result reaches the background step through
 * _eventResult, and a failed pre step stops the chain before the background step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Android.OS;
using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WeakEvents;
using EvviRel.PlatformAndroid.Skin;
using EventHandler = Android.OS.Handler;
using EventResult = EvviRel.AppBase.EventResult;
using MApplication = EvviRel.AppBase.MApplication;

namespace EvviRel.PlatformAndroid
{
	public partial class AndroidEventHandler : EvviRel.AppBase.IEventHandler
	{
		internal partial class QueuedEvent
		{
			private enum WaitVisibility
			{
				Hide = 0,
				Show = 1,
			}

			public MEventHandler Handler;
			public MEvent EventData;
			/// <summary>
			/// Starts as OK so that an event without OnEventPre counts as successful and the
			/// background step receives an OK result with no payload.
			/// </summary>
			private EventResult _eventResult = EventResult.OK(null);
			/// <summary>
			/// Set by MarkFailed; once true, Run returns after the pre step and skips both the
			/// background step and PostUI.
			/// </summary>
			private bool _resultOnUiThread;

			public QueuedEvent(MEventHandler eventHander, MEvent event_)
			{
				Handler = eventHander;
				EventData = event_;
			}

			/// <summary>
			/// Called on the dispatcher's worker thread; the order matters because RunPreEvent's
			/// result is what RunBackground receives.
			/// </summary>
			public void Run(EventHandler mainThreadHandler)
			{
				RunPreEvent(mainThreadHandler);
				if (_resultOnUiThread) return;

				RunBackground();
				PostUI(mainThreadHandler);
			}

			internal void MarkFailed()
			{
				if (!_resultOnUiThread)
				{
					_resultOnUiThread = true;
				}
			}

			/// <summary>
			/// Blocks the calling worker thread until the posted callback has finished on the main
			/// looper; returns at once when the handler has neither a pre nor a background
			/// callback.
			/// </summary>
			internal void RunPreEvent(EventHandler mainThreadHandler)
			{
				if (Handler.OnEventPre is null && Handler.OnEventBackground is null)
				{
					return;
				}

				ThreadContext.AddCurrentThread("Event.Pre");
				try
				{
					// The worker waits on this, and the finally block inside the posted lambda
					// sets it even after an exception, so a throwing callback never leaves the
					// worker waiting.
					AutoResetEvent evt = new AutoResetEvent(false);
					mainThreadHandler.Post(() =>
					{
						try
						{
							// Code in UI thread
							var sw = System.Diagnostics.Stopwatch.StartNew();
							if (Handler?.OnEventPre is not null) _eventResult = Handler.OnEventPre(EventData);
							sw.Stop();
							var elapsed = sw.ElapsedMilliseconds;
							// Pre callbacks running longer than two seconds on the UI thread are
							// logged with their delegate target and method name.
							if (elapsed > 2000)
							{
								AppBase.Log.Logger.error("Event Performance error--> Please don't use OnEventPre for long tasks except for showing popup, use for this OnEventBackground" +
												 "");
								AppBase.Log.Logger.error($"OnEventPre took {elapsed} ms");
								if (Handler.OnEventPre.Method.GetCustomAttributes(typeof(CompilerGeneratedAttribute), false) != null)
								{
									Delegate pre = Handler.OnEventPre;
									AppBase.Log.Logger.error($"--> {pre.Target}");
									AppBase.Log.Logger.error("--> " + pre.Method.Name);
									pre = pre.Target as Delegate;
									if (pre != null)
									{
										AppBase.Log.Logger.error($"--> {pre.Target}");
										AppBase.Log.Logger.error("--> " + pre.Method.Name);
									}
								}
								else
								{
									AppBase.Log.Logger.error($"--> {Handler.OnEventPre.Target}");
									AppBase.Log.Logger.error($"--> {Handler.OnEventPre.Method}");
								}
								AppBase.Log.Logger.error("Event Performance error--> Please don't use OnEventPre for long tasks except for showing popup, use for this OnEventBackground");
							}

							// A failing result only counts when OnEventPre exists; otherwise the
							// initial OK result keeps the chain going and the wait indicator is
							// shown.
							if (Handler?.OnEventPre is not null && !_Success())
							{
								MarkFailed();
							}
							else
							{
								_ShowProgress(WaitVisibility.Show);
							}
						}
						catch (Exception e)
						{
							if (e is SilentException)
							{
								AppBase.Log.Logger.info(e.Message);
							}
							else
							{
								AppBase.Log.Logger.error(e);
								var title = MApplication.Translate("Unexpected error", "Unexpected error");
								// An exception can carry a MessageType in its Data dictionary,
								// keyed by the type itself, which then chooses the dialog title.
								if (e.Data != null && e.Data.Contains(typeof(MessageType)))
								{
									var msgType = e.Data[typeof(MessageType)];
									if (msgType != null)
									{
										title = LogUtils.getMsgTitleByType((MessageType)msgType);
									}
								}
								MApplication.Instance.ShowMessage(title, e.Message, MessageType.Info);
							}
							MarkFailed();
						}
						finally
						{
							evt.Set();
						}
					});
					evt.WaitOne();
				}
				finally
				{
					ThreadContext.RemoveCurrentThread();
				}
			}

			internal Java.Lang.Object RunBackground() // This is like DoInBackground()
			{
				try
				{
					if (Handler.OnEventBackground is not null)
					{
						ThreadContext.AddCurrentThread("Event.Background");
						// Receives the pre step's result, so a value returned by OnEventPre
						// reaches the background callback.
						_eventResult = Handler.OnEventBackground(EventData, _eventResult);
					}
				}
				catch (Exception ex)
				{
					if (ex is SilentException)
					{
						AppBase.Log.Logger.info(ex.Message);
					}
					else
					{
						AppBase.Log.Logger.error(ex);
						MApplication.Instance.ShowMessage(MApplication.Translate("Unexpected error", "Unexpected error"), ex.Message, MessageType.Error);
					}
					MarkFailed();
					// Clearing the result makes _Success report failure for any later check.
					_eventResult = null;
				}
				finally
				{
					ThreadContext.RemoveCurrentThread();
				}

				return null;
			}

			bool _Success()
			{
				// A null result counts as failure, as after a background exception.
				return _eventResult != null && _eventResult.Result == EventResult.ResultFlag.Ok;
			}

			void _ShowProgress(WaitVisibility visibility)
			{
				// The wait indicator only appears when the handler asks for an activity screen and
				// has background work to wait for.
				if (Handler.ShowActivityScreen)
				{
					if (Handler.OnEventBackground is not null)
					{
						if (visibility == WaitVisibility.Hide)
						{
							AppBase.Log.Logger.info("Hide progress");
							AApplication.Instance.Skin.SetWaitVisible(false, false);
						}
						else if (visibility == WaitVisibility.Show)
						{
							AppBase.Log.Logger.info("Show progress");
							// The returned token is stored on the event so the background callback
							// can observe a user cancel when Cancellable is set.
							var token = AApplication.Instance.Skin.SetWaitVisible(true, Handler.Cancellable);
							if (EventData is not null) EventData.CancellationToken = token;
						}
					}
				}
			}

			void invalidate()
			{
				if (!MApplication.Instance.Platform.IsUIThread())
				{
					// Invalidate on MainThread
					MainActivity.Instance.RunOnUiThread(() => { SmartWeakEventUIHandler.Instance.NotifyAll(true); });
				}
				else
				{
					SmartWeakEventUIHandler.Instance.NotifyAll(true);
				}
			}

			static IProgressDialog getCustomProgress(bool indeterminate)
			{
				// Android 10 (API 29) and later get CustomProgressDialog; older versions get the
				// pre-API-29 variant.
				if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
				{
					return new CustomProgressDialog(MainActivity.Instance, indeterminate);
				}
				else
				{
					return new CustomProgressDialogPreApi29(MainActivity.Instance, indeterminate);
				}
			}

			void _HideProgress()
			{
				_ShowProgress(WaitVisibility.Hide);
			}
		}

		private class EventDispatcher
		{
			/// <summary>
			/// Guarded by locking the queue itself; _currentEvent shares that lock so
			/// GetCurrentContext sees a consistent snapshot.
			/// </summary>
			Queue<QueuedEvent> _eventQueue = new Queue<QueuedEvent>();
			QueuedEvent _currentEvent;
			Thread _thread;
			/// <summary>
			/// Signalled while the queue holds items; the worker resets it when it takes the last
			/// one.
			/// </summary>
			ManualResetEvent _manualResetEvent = new ManualResetEvent(false);
			EventHandler _mainThreadHandler = new EventHandler(Looper.MainLooper);

			public EventDispatcher()
			{
				_thread = new Thread(DoAccount);
				_thread.Name = "AccTask";
				_thread.Start(null);
			}

			public void Enqueue(QueuedEvent ev)
			{
				lock (_eventQueue)
				{
					// Only waiting events are compared; the running event has already been
					// dequeued, so the same source can be queued again while it runs.
					if (ev.Handler.GUISource is not null)
					{
						if (_eventQueue.FirstOrDefault(i => i.Handler.GUISource == ev.Handler.GUISource) is not null)
						{
							AppBase.Log.Logger.info($"Queueing: thread for class:{ev.Handler.GUISource.Text} skipped due existing queued thread");
							return;
						}
					}

					if (ev.Handler.IsEqual is not null&& ev.Handler.EventType is not null)
					{
						var existing = _eventQueue.FirstOrDefault(i => ev.Handler.IsEqual(i.Handler));
						if (existing is not null && existing.Handler is not null)
						{
							AppBase.Log.Logger.info($"Queueing: thread for class:{ev.Handler.EventType} args:{ev.Handler.EventTypeArgs} skipped due 'ident' existing queued thread");
							return;
						}
					}

					_eventQueue.Enqueue(ev);
					AppBase.Log.Logger.info($"Queued thread, threads count {_eventQueue.Count}");
					// Set under the same lock DoAccount uses to reset, so an event added right
					// after the queue empties still wakes the worker.
					_manualResetEvent.Set();
				}
			}

			private void DoAccount(object state)
			{
				for (; ; )
				{
					// Each wake-up handles exactly one event, so events run strictly one after
					// another in queue order.
					_manualResetEvent.WaitOne();
					lock (_eventQueue)
					{
						_currentEvent = _eventQueue.Dequeue();
						AppBase.Log.Logger.info("Dequeue query from threads count " + _eventQueue.Count);
						if (_eventQueue.Count == 0)
						{
							_manualResetEvent.Reset();
						}
					}
					// Run executes outside the lock so Enqueue and GetCurrentContext are not
					// blocked while the event works.
					_currentEvent.Run(_mainThreadHandler);
					lock (_eventQueue)
					{
						_currentEvent = null;
					}
				}
			}

			public MEventHandlerContext GetCurrentContext()
			{
				lock (_eventQueue)
				{
					// Null when the worker is idle between events.
					if (_currentEvent is null) return null;
					return new MEventHandlerContext {Eh = _currentEvent.Handler, Ev = _currentEvent.EventData};
				}
			}
		}

		EventDispatcher _eventThread = new EventDispatcher();


		public AndroidEventHandler()
		{
		}

		/// <summary>
		/// Behaves exactly like ExecuteEvent; the event defaults to null.
		/// </summary>
		public void QueueTask(MEventHandler hnd, MEvent ev = null)
		{
			_eventThread.Enqueue(new QueuedEvent(hnd, ev));
		}

		public void ExecuteEvent(MEventHandler eh, MEvent ev)
		{
			_eventThread.Enqueue(new QueuedEvent(eh, ev));
		}

		public MEventHandlerContext SuspendCurrentEvent()
		{
			return _eventThread.GetCurrentContext();
		}
	}
}
