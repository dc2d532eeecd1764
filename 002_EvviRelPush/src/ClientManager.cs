using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace EvviRel.Push
{
	/// <summary>
	/// Configuration bundle used to initialize PushClientManager
	/// </summary>
	public class PushClientManagerConfiguration
	{
		/// <summary>
		/// ID of client or unique name for the client
		/// </summary>
		public string ClientId
		{
			// Must be non-empty, since the manager constructor rejects null or empty.
			get;
			set;
		}

		/// <summary>
		/// Server URI
		/// </summary>
		public Uri ServiceUri
		{
			// Must be non-null, since the manager constructor rejects null.
			get;
			set;
		}

		/// <summary>
		/// Topic hasher used to hash to data-defined names
		/// </summary>
		public ITopicHasher TopicHasher
		{
			get;
			// When set, topics are hashed as they are stored, so Unsubscribe must be given the
			// hashed names to match.
			set;
		}

		/// <summary>
		/// Timeout, in seconds, allowed for a single request
		/// </summary>
		public int Timeout
		{
			get;
			// In seconds; the service loop waits Timeout*1000 ms, so 300 gives 300000 ms, and it
			// is also sent to the server as "wait".
			set;
		}

		/// <summary>
		/// Last Message ID received (this value is set by Client Manager)
		/// </summary>
		public long LastMessageId
		{
			get;
			// The copy constructor does not copy this value, so a fresh manager starts from 0.
			set;
		}

		/// <summary>
		/// Collection of subscriptions
		/// </summary>
		public IEnumerable<Message.PushSubscription> Subscriptions
		{
			get { return _subscriptions.Values; }
		}

		/// <summary>
		/// Dictionary containing subscription information
		/// </summary>
		readonly Dictionary<string, Message.PushSubscription> _subscriptions = new System.Collections.Generic.Dictionary<string, Message.PushSubscription>();

		/// <summary>
		/// Initialize configuration, and copies an array of PushSubscription objects to the internal storage - or none, if null
		/// </summary>
		/// <param name="subs">Subscriptions to copy</param>
		public PushClientManagerConfiguration(params Message.PushSubscription[] subs)
		{
			// Default timeout
			Timeout = 300;

			// Copy from parameter
			if (subs == null)
			{
			    // A null array leaves the subscription list empty.
			    return;
			}
			// The topics pass through the TopicHasher, which is still null here, so they are
			// stored unchanged.
			Subscribe(subs);
		}

		/// <summary>
		/// Copy-constructor for initialization
		/// </summary>
		/// <param name="conf">Push client manager configuration to copy</param>
		public PushClientManagerConfiguration(PushClientManagerConfiguration conf)
			: this(conf._subscriptions.Values.ToArray())
		{
			// The settings are copied after the base constructor, so copied subscriptions are
			// never hashed again.
			ClientId = conf.ClientId;
			ServiceUri = conf.ServiceUri;
			Timeout = conf.Timeout;
			TopicHasher = conf.TopicHasher;
		}

		/// <summary>
		/// Store a single subscription for each unique subscription in list
		/// </summary>
		/// <param name="subscriptions">Collection of 'PushSubscription'</param>
		/// <returns>Return TRUE if ANY subscription was added or removed, else returns FALSE</returns>
		public bool Subscribe(params Message.PushSubscription[] subscriptions)
		{
			// Check valid data
			if (subscriptions == null || !subscriptions.Any())
			{
			    // An empty call does not clear anything; UnsubscribeAll is used for that.
			    return false;    // Return nothing
			}

			// Check parameter objects list
			bool wasChanged = false;
			// Subscribe replaces the whole set: any existing topic missing from the new array is
			// removed.
			List<string> inRemovalList = _subscriptions.Keys.ToList();
			foreach (Message.PushSubscription subscription in subscriptions)
			{
				// Hash subscription if required
				string topicName = TopicHasher == null ? subscription.Topic : TopicHasher.HashTopic(subscription.Topic);

				// Check subscription repetition
				if (!_subscriptions.ContainsKey(topicName))
				{
					// Add subscription with correct 'hashed' topic name
					_subscriptions.Add(topicName, new Message.PushSubscription(topicName, subscription.Filter));
					// An existing topic keeps its old filter, so changing only the filter does not
					// count as a change.
					wasChanged = true;
				}

				// Remove from pending removal list
				inRemovalList.Remove(topicName);
			}

			// Remove subscriptions that are not in list
			foreach (string topic in inRemovalList)
			{
				// Removal uses the stored, hashed keys, so previously hashed topics are matched
				// correctly.
				_subscriptions.Remove(topic);
				wasChanged = true;
			}

			// Subscribed (done)
			return wasChanged;
		}

		/// <summary>
		/// Remove subscriptions for a list of topics
		/// </summary>
		/// <param name="topics">List of topics to remove from subscription inventory</param>
		public bool Unsubscribe(params string[] topics)
		{
			// Check valid data
			if (topics == null || !topics.Any())
			{
			    // No topics means no change, so the caller does not restart.
			    return false;    // Return
			}

			// Go over topics and remove
			bool wasChanged = false;
			foreach (string topic in topics)
			{
				// The comparison uses the stored key as is, so with a TopicHasher these topics
				// must already be hashed.
				if (!_subscriptions.ContainsKey(topic))
				{
				    continue;
				}
				_subscriptions.Remove(topic);
				wasChanged = true;
			}

			// Done
			return wasChanged;
		}

		/// <summary>
		/// Clear subscriptions storage
		/// </summary>
		/// <returns>Return TRUE if list was cleared (false if list was empty alredy)</returns>
		public bool UnsubscribeAll()
		{
			// Check none exists
		    if (_subscriptions.Count == 0)
		    {
		        // Clearing an empty list returns false so that the manager skips a needless
		        // restart.
		        return false;
		    }
		    _subscriptions.Clear();
		    return true;
		}
	}

	/// <summary>
	/// Push supported services' states
	/// </summary>
	public enum PushManagerStatus
	{
		/// <summary>
		/// Service is in 'Initializing' state and is not yet accepting calls
		/// </summary>
		Starting,

		/// <summary>
		/// Service is running and ready to process queries
		/// </summary>
		Running,

		/// <summary>
		/// Service is stopped and cannot process calls
		/// </summary>
		Stopped
	}
}
