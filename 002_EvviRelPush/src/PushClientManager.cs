using System;
using System.ComponentModel;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Xml.Linq;

using EvviRel.Push.Message;

namespace EvviRel.Push
{
    /// <summary>
    /// Exception thrown event handling arguments (used by PushClientManager)
    /// </summary>
    public class ExceptionThrownArgs : EventArgs
    {
        /// <summary>
        /// Initialize event args
        /// </summary>
        /// <param name="terminated">Set to 'true' if Push-Manager stopped working</param>
        public ExceptionThrownArgs(bool terminated = false)
        {
            // Only a terminating failure from the service loop passes true; failures inside the
            // asynchronous callbacks leave this false and the loop keeps polling.
            ServiceTerminated = terminated;
        }

        /// <summary>
        /// Return whether Backround thread of PushClientManager terminated
        /// </summary>
        public bool ServiceTerminated { get; set; }

        /// <summary>
        /// Reference to exception object caught
        /// </summary>
        public Exception Exception { get; set; }
    }

    /// <summary>
    /// Client side of Push
    /// </summary>
    /// <remarks>
    /// Performs Push handling on its service thread, and calls HandleNotificationEvent when notifications arrive
    /// </remarks>
    public class PushClientManager<T> : IDisposable, INotifyPropertyChanged where T : IThread, new()
    {
		// Events
        private const int StopEventIdx = 0;
        /// <summary>
        /// These indices are positions in _events and are also the values WaitHandle.WaitAny
        /// returns, so their order must match the array order.
        /// </summary>
        private const int NotificationEventIdx = 1;

        /// <summary>
        /// Set of handles used
        /// </summary>
        private readonly System.Threading.WaitHandle[] _events = new WaitHandle[] { new AutoResetEvent(false), new AutoResetEvent(false) };

        /// <summary>
        /// Queue of notifications available, awaiting the registered queue handler
        /// </summary>
        private readonly Queue<ServerResponseBody> _pendingResponses = new Queue<ServerResponseBody>();

        /// <summary>
        /// Service thread
        /// </summary>
        private readonly IThread _currentThread;

        /// <summary>
        /// Returns configuration set to initialize Push-Client-Manager
        /// </summary>
        public PushClientManagerConfiguration Configuration { get; private set; }

        /// <summary>
        /// Handles changes to PushClientManager properties
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Delegate to a handler of notification events
        /// </summary>
        /// <param name="clientManager">Push client manager object</param>
        /// <param name="notification">Notification (raw) data received from server</param>
        public delegate void NotificationReceivedHandler(PushClientManager<T> clientManager, IEnumerable<ServerNotification> notification);

        /// <summary>
        /// Handles notification events
        /// </summary>
        public event NotificationReceivedHandler NotificationReceived;

        /// <summary>
        /// Handles exceptions thrown in PushClientManager's service thread
        /// </summary>
        public event EventHandler<ExceptionThrownArgs> ExceptionThrown;

        /// <summary>
        /// Current status of the client-side Push agent
        /// </summary>
        private PushManagerStatus _status = PushManagerStatus.Stopped;
        /// <summary>
        /// The setter raises PropertyChanged on whichever thread changes the status, including the
        /// service thread, so handlers may run off the caller's thread.
        /// </summary>
        public PushManagerStatus Status
        {
            get { return _status; }
            private set
            {
                // Simply copy data
                _status = value;

                // Notify of new value
                OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// Initialize Push agent with given configuration
        /// </summary>
        public PushClientManager(PushClientManagerConfiguration configuration)
        {
			// Check and store data
            CheckAndStoreConfiguration(configuration);

            // One IThread instance serves for the whole lifetime; Start re-initializes it with
            // ServiceProc on each restart instead of creating a new one.
            _currentThread = new T();
        }

        /// <summary>
        /// Stop service
        /// </summary>
        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Start service
        /// </summary>
        public void Start()
        {
            // Start and Stop lock the same thread object, so a restart from Subscribe cannot
            // interleave with a concurrent Start or Stop.
            lock (_currentThread)
            {
                // Only start if currently stopped
                if (Status != PushManagerStatus.Stopped)
                {
                    // A second Start while Starting or Running does nothing, so the service thread
                    // is never initialized twice.
                    return;
                }

                // Move to status 'starting'
                Status = PushManagerStatus.Starting;

                // Create new thread
                _currentThread.Initialize(ServiceProc);

                // Start it
                _currentThread.Start( null );
            }
        }

        /// <summary>
        /// Stop service
        /// </summary>
        public void Stop()
        {
            // Stop runs while holding the same lock Start uses, so a stop and restart from
            // Subscribe happen as one sequence per caller.
            lock (_currentThread)
            {
                // Check existing object
                if (Status == PushManagerStatus.Stopped)
                {
                    // Calling Stop twice, or Dispose after Stop, returns here without touching the
                    // events.
                    return;    // Nothing to stop
                }

                // Stop thread
                AutoResetEvent stopEvent = _events[StopEventIdx] as AutoResetEvent;
                if (stopEvent != null)
                {
                    // The stop event is an AutoResetEvent, so one Set wakes the service loop once
                    // and then resets itself.
                    stopEvent.Set();
                }

                // Allows one second for the loop to see the stop event and abort its request
                // before the thread is killed outright.
                if (!_currentThread.Join(1000))
                {
                    // A stalled thread may never reach the finally block in ServiceProc, so Status
                    // is moved back to Stopped here, and the stop signal that it did not take is
                    // cleared, so that the loop of the next Start does not end at once.
                    Status = PushManagerStatus.Stopped;
                    stopEvent?.Reset();
                    _currentThread.Kill();
                }
            }
        }

        /// <summary>
        /// Add subscriptions to local message subscription list
        /// </summary>
        /// <param name="subscriptions">List of subscriptions to add</param>
        public void Subscribe(params PushSubscription[] subscriptions)
        {
            // Check that we actually updated the subscription list
            if (Configuration.Subscribe(subscriptions) && Status != PushManagerStatus.Stopped)
            {
                // Restart service
                Stop();
                // A restart sends a new request, so the server receives the changed subscription
                // list together with the current LastMessageId.
                Start();
            }
        }

        /// <summary>
        /// Remove subscription from subscription list
        /// </summary>
        /// <param name="topics">List of topics to remove</param>
        public void Unsubscribe(params string[] topics)
        {
            // Try update subscription list
            if (Configuration.Unsubscribe(topics) && Status != PushManagerStatus.Stopped)
            {
                // Restart service
                Stop();
                Start();
            }
        }

        /// <summary>
        /// Clear subscription list
        /// </summary>
        public void UnsubscribeAll()
        {
            // Update list if changed
            if( Configuration.UnsubscribeAll() && Status != PushManagerStatus.Stopped )
            {
                // Restart service
                Stop();
                Start();
            }
        }

        /// <summary>
        /// Notify of a property that changed
        /// </summary>
        /// <param name="propertyName">Name of property</param>
        private void OnPropertyChanged(string propertyName)
        {
            // Notify of event
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Check given configuration and store it in local properties
        /// </summary>
        /// <param name="configuration">Object containing Push-Client configuration</param>
        private void CheckAndStoreConfiguration(PushClientManagerConfiguration configuration)
        {
            // Check server URL
            if (configuration.ServiceUri == null)
            {
                // The configuration is checked before it is copied, so a bad configuration fails
                // in the constructor instead of on the service thread.
                throw new NullReferenceException("Server URI cannot be null");
            }

            // Check client ID
            if (string.IsNullOrEmpty(configuration.ClientId))
            {
                throw new Exception("Invalid client ID value");
            }

            // Store the whole configuration in a single object
            Configuration = new PushClientManagerConfiguration(configuration);
        }

        /// <summary>
        /// Service procedure to handle packet request and responses
        /// </summary>
        private void ServiceProc(object userData)
        {
            // Initialize local objects
            HttpWebRequest request = null;
            // Holds the exception past the catch block so that the finally block reports it before
            // marking the service stopped.
            Exception caughtEx = null;

            // Running is set by the service thread itself, so Status stays Starting until the
            // thread actually begins.
            Status = PushManagerStatus.Running;

            try
            {
                // Each pass sends one long-poll request and waits for exactly one signal; a reply,
                // a stop or a timeout ends the wait.
                while (true)
                {
                    // Send new request
                    request = WebRequest.CreateHttp(Configuration.ServiceUri);

                    // Set method
                    request.Method = @"POST";
                    // Writing the body and reading the reply both continue in the asynchronous
                    // callbacks, which report back through the notification event.
                    request.BeginGetRequestStream(AsyncRequest, request);

                    // Setup handles
                    switch (WaitHandle.WaitAny(_events, Configuration.Timeout*1000))
                    {
                        case StopEventIdx:  // Stop event signalled
                            // Returning runs the finally block, which aborts the pending request
                            // and sets Status to Stopped.
                            return;

                        case NotificationEventIdx:  // Notification event signalled
                            HandleNotificationEvent();
                            // After the notifications are handled, the loop posts a fresh request
                            // that carries the updated LastMessageId.
                            continue;

                        case WaitHandle.WaitTimeout: { // Timeout requires request to be canceled
                            // Abort request and anything that's open
                            request.Abort();
                            // Abort makes AsyncResponse fail with RequestCanceled, which it
                            // ignores, so an expected timeout does not raise ExceptionThrown.
                            continue;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Store exception
                caughtEx = exception;
            }
            finally
            {
                // Notify
                if (caughtEx != null)
                {
                    // true marks the loop as ended; handlers are called before Status becomes
                    // Stopped.
                    OnExceptionThrown(true, caughtEx);
                }

                // Close request
                if (request != null)
                {
                    // Abort releases a request that is still pending on any exit path, including a
                    // stop.
                    request.Abort();
                }

                // Mark service as stopped
                Status = PushManagerStatus.Stopped;
            }
        }

        /// <summary>
        /// Notify of the exception, terminated or not
        /// </summary>
        /// <param name="terminated">Set to 'true' to indicate thread is terminated</param>
        /// <param name="caughtEx">Caught exception</param>
        private void OnExceptionThrown(bool terminated, Exception caughtEx)
        {
            // Notify of event
            if (ExceptionThrown != null)
            {
                // Raised on whichever thread caught the error, either the service thread or a
                // network callback thread.
                ExceptionThrown(this, new ExceptionThrownArgs(terminated){ Exception = caughtEx });
            }
        }

        /// <summary>
        /// Send asynchronous client request to server
        /// </summary>
        private void AsyncRequest(IAsyncResult ar)
        {
            // Get request object
            HttpWebRequest request = ar.AsyncState as HttpWebRequest;
            // This exception is thrown on the callback thread and is not caught, so it never
            // reaches ExceptionThrown.
            if (request == null)
            {
                // AsyncState is set to the request in ServiceProc, so this throw happens only if
                // that call changes.
                throw new NullReferenceException("HTTP request is null");
            }

            // Get request stream
            System.IO.Stream requestStream;
            try
            {
                // A failure here is reported as non-terminating and the service loop then waits
                // until its timeout before it retries.
                requestStream = request.EndGetRequestStream(ar);
            }
            catch (Exception exception)
            {
                // Error requesting stream
                OnExceptionThrown(false, exception);
                // No response is requested, so the service loop waits until its timeout before it
                // sends the next request.
                return;
            }

            // Write client message (output stream closed by "using" clause)
            try
            {
            using (System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(requestStream))
            {
                // Serialize message to XML
                ClientBodyXmlSerializable serializable = new ClientBodyXmlSerializable
                {
                    Sender = Configuration.ClientId,
                    Timeout = Configuration.Timeout,
                    LastMessageId = Configuration.LastMessageId
                };

                // Subscribe to all required topics
                foreach (PushSubscription subscription in Configuration.Subscriptions)
                {
                    // The configuration keys are already unique and hashed, so the serializer's
                    // duplicate check only guards against repeats.
                    serializable.Subscribe( subscription );
                }

                // Serialize message to XML, all it's contents and write it to the request stream
                string xmlBody = serializable.ToXml().ToString();
                // The writer must be disposed before BeginGetResponse so that the request body is
                // flushed and closed.
                streamWriter.Write( xmlBody );
            }

            // All ready to get the response
            request.BeginGetResponse(AsyncResponse, request);
            }
            catch (Exception exception)
            {
                // Error writing request body
                OnExceptionThrown(false, exception);
            }
        }

        /// <summary>
        /// Handle asynchronous response from server
        /// </summary>
        private void AsyncResponse(IAsyncResult ar)
        {
            // Get request object
            HttpWebRequest request = ar.AsyncState as HttpWebRequest;
            // AsyncState is the request passed to BeginGetResponse in AsyncRequest.
            if (request == null)
            {
                throw new NullReferenceException("HTTP request is null");
            }

            // Get web response
            HttpWebResponse webResponse = null;

            try
            {
                // EndGetResponse throws WebException for non-success HTTP statuses as well as for
                // network failures.
                webResponse =  request.EndGetResponse(ar) as HttpWebResponse;
            }
            catch (WebException webException)
            {
                if (webException.Response != null)
                {
                    webException.Response.Close();
                }

                // Check if exception triggered from using Abort() - if that was the case
                if (webException.Status != WebExceptionStatus.RequestCanceled)
                {
                    // Notify error
                    OnExceptionThrown(false, webException);
                }

                // Return silently in case of any exception, to try again
                return;
            }
            catch (System.Security.SecurityException securityException)
            {
                // Notify error
                System.Security.SecurityException caughtEx =
                       new System.Security.SecurityException("Security exception or no server found", securityException);
                // The original exception is kept as the inner exception.
                OnExceptionThrown(false, caughtEx);
                // In every error case no event is signalled, so the service loop retries only
                // after its timeout.
                return;
            }
            catch (Exception exception)
            {
                // Notify error
                OnExceptionThrown(false, exception);
                // Each of these errors is reported as non-terminating, so ExceptionThrown can fire
                // repeatedly while the loop keeps retrying.
                return;
            }

            // Check cast was successful
            if (webResponse == null)
            {
                // The cast fails only if the request returns a non-HTTP response.
                throw new NullReferenceException("HTTP response is null");
            }

            // Only handle OK as status code
            if (webResponse.StatusCode != HttpStatusCode.OK)
            {
                // The loop is not woken here, so the next request is sent only after the timeout.
                webResponse.Close();
                return; // Handle OK only
            }

            // Parse body of response
            ServerResponseBody notificationResponse;
            // XDocument.Load throws on malformed XML; that exception is reported as non-terminating.
            XDocument document;
            try
            {
                document = XDocument.Load(webResponse.GetResponseStream());
            }
            catch (Exception exception)
            {
                OnExceptionThrown(false, exception);
                return;
            }
            finally
            {
                webResponse.Close();
            }
            if( !ServerResponseBody.TryParse( document.Root, out notificationResponse ) )
            {
                // Invalid response body
                return;
            }

            // Move response to collection
            lock (_pendingResponses)
            {
                // The queue is shared with the service thread, which drains it under this same
                // lock.
                _pendingResponses.Enqueue(notificationResponse);
            }

            // Signal event
            AutoResetEvent notificationEvent = _events[NotificationEventIdx] as AutoResetEvent;
            if (notificationEvent != null)
            {
                // Several replies can arrive before the loop wakes, and an AutoResetEvent stays
                // set only once, so the handler drains the whole queue on each wake.
                notificationEvent.Set();
            }
        }

        /// <summary>
        /// Called when notification received event is signalled. Calls attached NotificationReceivedHandler function with the received notification object
        /// </summary>
        private void HandleNotificationEvent()
        {
            // Don't handle if no object registered
            if (NotificationReceived == null)
            {
                // With no handler, queued responses stay queued and LastMessageId does not
                // advance, so the server may resend them.
                return;
            }

            // Notify callback function
            lock (_pendingResponses)
            {
                // Handle all responses currently accumulated in list (this is done to shorten
                // latency in case event signals are jammed)
                while (_pendingResponses.Count > 0)
                {
                    // Get next notification
                    ServerResponseBody notification = _pendingResponses.Dequeue();
                    // TryParse never yields a null body on success, so this only protects the
                    // dequeue.
                    if (notification == null)
                    {
                        continue;
                    }

                    // Analyze serial ID values in return container
                    foreach (ServerNotification iNotification in notification)
                    {
                        // Store the last serial ID seen
                        if (Configuration.LastMessageId < iNotification.Id)
                        {
                            // Only increases: if IDs 7, 5 and 9 arrive with LastMessageId 6, it
                            // becomes 9, and a reply with ID 3 changes nothing.
                            Configuration.LastMessageId = iNotification.Id;
                        }
                    }

                    // Notify callee
                    NotificationReceived(this, notification);
                }
            }
        }
    }
}
