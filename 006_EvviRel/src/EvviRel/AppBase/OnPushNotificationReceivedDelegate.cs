/*
 * Push callback type, assigned through IPlatform.OnPushNotificationReceived, taking one untyped
 * parameter object.
 */
using System;
namespace EvviRel.AppBase
{
	public delegate void OnPushNotificationReceivedDelegate(Object parameters);
}
