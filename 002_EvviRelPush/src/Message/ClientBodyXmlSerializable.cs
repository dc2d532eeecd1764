using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace EvviRel.Push.Message
{
    /// <summary>
    /// XML serializable object for Push client-side packets
    /// </summary>
    class ClientBodyXmlSerializable : IXmlSerializable
    {
	    /// <summary>
		/// Client identifier
	    /// </summary>
	    public string Sender { get; set; }

	    /// <summary>
	    /// Allowed timeout before a packet is sent to a stalling client
	    /// </summary>
	    public int Timeout { get; set; }

	    /// <summary>
	    /// ID of the last message already received by this client
	    /// </summary>
	    public long LastMessageId { get; set; }

        /// <summary>
        /// Subscribed topics for push messaging
        /// </summary>
        readonly Dictionary<string, PushSubscription> _subscriptions = new Dictionary<string, PushSubscription>();

	    /// <summary>
	    /// Subscribe to new topic, with filtering
	    /// </summary>
	    /// <param name="subscription">Topic subscription options</param>
	    public void Subscribe(PushSubscription subscription)
	    {
		    // Already subscribed, make sure not to create this subscription twice
		    if (_subscriptions.ContainsKey(subscription.Topic))
		    {
		        // The first subscription with a given topic wins and a later filter for it is
		        // ignored.
		        return;
		    }

		    // Not subscribed yet, add client subscription
		    _subscriptions.Add(subscription.Topic, subscription);
	    }

	    /// <summary>
	    /// Use subscriptions set and current parameters to generate an XML element
	    /// </summary>
	    /// <returns>Return XML element representing the client's proper push-subscription</returns>
		public XElement ToXml()
		{
			// The attributes from, wait and last are followed by one subscribe child for each
			// topic; a null Sender makes XAttribute throw.
			return new XElement("body", 
								// Root attributes
								new XAttribute("from", Sender),
								new XAttribute("wait", Timeout),
								new XAttribute("last", LastMessageId),

								// Subscribed topics
								from s in _subscriptions.Values select s.ToXml());
		}
    }
}
