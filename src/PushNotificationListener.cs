/*
 * Holds the device registration token, refreshed from the GCM listener on request or set by a
 * received-token callback.
 */
using UnityEngine;

public class PushNotificationListener : SingletonMonoBehaviour<PushNotificationListener> {

	public GCMEventListener gcm;

	private string token = string.Empty;

	public string GetDeveiceToken()
	{
		token = gcm.GetRegistrationId ();
		return token;
	}

	private void ReceivedDeviceToken(string token)
	{
		Debug.Log ("Received:" + token);
		this.token = token;
	}
}
