using System;

namespace EvviRel.AppBase
{
	/// <summary>
	/// Delegate for the push endpoint obtain.
	/// </summary>
	/// <remarks>
	/// Despite Android not returning the expiration time
	/// of the endpoint, thus setting to approx 3 months
	/// from now, it's better to have this info.
	/// Adding even a 1-month delay with respect to the
	/// declared token expiration we'll have a short
	/// secure period when to renew the push notification
	/// configuration for the App.
	/// 
	/// Internal implementations that doesn't want to
	/// work with the token expiring times will use the
	/// DefaultPlatform.OnPushEndpointObtainedDelegate
	/// of push endpoint.
	/// </remarks>
	public delegate void OnPushEndpiointObtainedDelegate(
		string endpointValue,
		DateTime expirationTime);
}
