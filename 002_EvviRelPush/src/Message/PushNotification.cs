using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace EvviRel.Push.Message
{
	/// <summary>
	/// Subscription object, containing a topic and filtering
	/// </summary>
	public class PushSubscription : IXmlSerializable
	{
		/// <summary>
		/// Initialize new topic push subscription, with optional filter (defaults to null)
		/// </summary>
		/// <param name="topic">Subscription topic</param>
		/// <param name="filter">Filter to work on the topic</param>
		public PushSubscription(string topic, string filter = null)
		{
			// No check is made here; a null topic fails later when ToXml builds the attribute.
			Topic = topic;
			Filter = filter;
		}

		/// <summary>
		/// Return topic
		/// </summary>
		public string Topic { get; private set; }

		/// <summary>
		/// Return filter
		/// </summary>
		public string Filter { get; private set; }

        /// <summary>
		/// Returns client subscription item as XML object
		/// </summary>
		/// <returns>Serializable client subscription</returns>
		public XElement ToXml()
		{
			// A null filter is written as an empty attribute value so that the filter attribute is
			// always present.
			try
			{
				// Subscribe to the topic
				return new XElement("subscribe",
										new XAttribute("topic", Topic),
										new XAttribute("filter", Filter ?? ""));
			}
			catch (Exception exception)
			{
				// Raise exception
				throw exception;
			}
		}
	}

	/// <summary>
	/// Basic structure for server notification
	/// </summary>
	public abstract class ServerNotification
	{
	    /// <summary>
	    /// Notification ID (or -1 if invalid)
	    /// </summary>
	    public long Id { get; set; }

	    /// <summary>
	    /// Timestamp of notification from server (or -1 if invalid)
	    /// </summary>
	    public long Timestamp { get; set; }

	    /// <summary>
	    /// Sender of notification
	    /// </summary>
	    public string Sender { get; set; }

	    /// <summary>
	    /// Topic of notification
	    /// </summary>
	    public string Topic { get; set; }

        /// <summary>
        /// Mapping between XML node names returned from server and user-space  data type
        /// </summary>
	    static readonly Dictionary<string, Type> NotificationsType = new Dictionary<string, Type>();

		/// <summary>
		/// Parse a notification from XML object
		/// </summary>
		/// <param name="element">XML element named with the notification's type</param>
		/// <param name="notification">Returns instance of notification object, or NULL</param>
		/// <returns>Return TRUE on success, FALSE on fail</returns>
        public static bool TryParse(XElement element, out ServerNotification notification)
        {
            // Initialize output
            notification = null;

            // Check known element by name
            Type notificationType;
            // Elements whose names have no registered type are skipped by the caller, not treated
            // as errors.
            if (!NotificationsType.TryGetValue(element.Name.LocalName, out notificationType))
            {
                // The type map is static and shared by all managers, so registration applies
                // process-wide.
                return false;
            }

            // Create object of that type
            notification = Activator.CreateInstance(notificationType) as ServerNotification;
            if (notification == null)
            {
                // A registered type always derives from ServerNotification, so this is only a
                // guard for the cast.
                return false;
            }

            // Parse element
            foreach (XAttribute attribute in element.Attributes())
            {
                // Handle attributes
                notification.ParseAttribute(attribute);
            }

            // Child nodes include text and comments as well as elements, and subclasses receive
            // all of them.
            foreach (XNode node in element.Nodes())
            {
                // Handle nodes
                notification.ParseNode(node);
            }

		    // Done
		    return true;
        }

		/// <summary>
		/// Handle single attribute (these attributes are identified as attributes of the notification XML node itself)
		/// </summary>
		/// <param name="attr">Single attribute</param>
	    protected virtual void ParseAttribute(XAttribute attr)
		{
			// A missing id attribute leaves Id at 0, while an unparsable one sets it to -1.
			long number;
			switch (attr.Name.LocalName)
			{
				// Notification ID (-1 if invalid)
				case "id":
					Id = long.TryParse(attr.Value, out number) ? number : -1;
					break;

				// Timestamp (-1 if invalid)
				case "ts":
					Timestamp = long.TryParse(attr.Value, out number) ? number : -1;
					break;

				// Notification Sender
				case "from":
					Sender = attr.Value;
					break;

				// Notification Topic
				case "to":
					Topic = attr.Value;
					break;
			}
		}

		/// <summary>
		/// Handle single node (other XML-nodes returned from server, identifying
		/// additional notification attributes)
		/// </summary>
		/// <param name="node">Single notification XML sub-node</param>
	    protected virtual void ParseNode(XNode node)
		{
		}

		/// <summary>
		/// Register a notification type to corresponding serializable XML node name
		/// </summary>
		/// <typeparam name="T">User-defined notification type to register (must derive ServerNotification)</typeparam>
		/// <param name="type">XML node name to use for serialization of this type</param>
	    public static void RegisterNotificationType<T>(string type)
			where T : ServerNotification, new()
		{
			// Check repetition
			if (NotificationsType.ContainsKey(type))
			{
			    // A name that is already registered keeps its first type; registering it again is
			    // silently ignored.
			    return;
			}

			// Register in dictionary
			NotificationsType.Add(type, typeof(T));
		}
	}

	/// <summary>
	/// Server response body contents
	/// </summary>
	public class ServerResponseBody : IEnumerable<ServerNotification>
	{
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Return enumerator of notification list
		/// </summary>
		public System.Collections.Generic.IEnumerator<ServerNotification> GetEnumerator()
		{
			return _notifications.GetEnumerator();
		}

		/// <summary>
		/// Store notifications as a list
		/// </summary>
		readonly List<ServerNotification> _notifications = new List<ServerNotification>();

		///	<summary>
		/// Parse packet read from server
		///	</summary>
		///	<param name="root">Root node containing top-level contents of a packet</param>
		/// <param name="body">Result object of "body" object, or NULL on error</param>
		/// <returns>Return TRUE on success, FALSE on error</returns>
		public static bool TryParse(XElement root, out ServerResponseBody body)
		{
			// Initialize output
			body = null;

			// Check root object
			if (root.Name != "body")
			{
			    // Only the element name is checked; a body with no recognized children still
			    // parses, with zero notifications.
			    return false;
			}

			// Create contents object
			body = new ServerResponseBody();

			// Read all notifications returned
			foreach (XElement node in root.Elements())
			{
				// Try translating node to notification
				ServerNotification notification;
				if (ServerNotification.TryParse(node, out notification))
				{
					// Notifications keep the order of the XML elements, and handlers receive them
					// in that order.
					body._notifications.Add(notification);
				}
			}

			// Successfully parsed packet
			return true;
		}
	}
}
