// Stand-in for Prime31's Google Cloud Messaging plug-in: registering hands out an id made on this
// machine and kept for the process; no messages arrive.
using System;
using UnityEngine;

namespace Prime31
{
	public static class GoogleCloudMessagingManager
	{
		public static event Action<string> registrationSucceededEvent;
		public static event Action<string> unregistrationFailedEvent;

		internal static void RaiseRegistrationSucceeded(string registrationId)
		{
			if (registrationSucceededEvent != null)
			{
				registrationSucceededEvent(registrationId);
			}
		}
	}

	public static class GoogleCloudMessaging
	{
		private static string registrationId;

		public static void register(string gcmSenderId)
		{
			if (registrationId == null)
			{
				registrationId = Guid.NewGuid().ToString("N");
			}
			Debug.Log("[GoogleCloudMessaging] registered for " + gcmSenderId + ": " + registrationId);
			GoogleCloudMessagingManager.RaiseRegistrationSucceeded(registrationId);
		}
	}
}
