/*
 * Notification callback identified by a string key, given an event id and extras.
 */
using System;
using System.Collections.Generic;

namespace EvviRel.AppBase.Notifications
{
	public interface INotificationHandler
	{
		String HandlerKey { get; }

		void OnHandleNotification(int eventId, Dictionary<String, Object> extras);
	}
}
