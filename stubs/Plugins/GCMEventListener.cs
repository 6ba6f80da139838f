// Stand-in for the GCM push plugin's listener component: this device has no push registration.
using UnityEngine;

public class GCMEventListener : MonoBehaviour
{
	/// <summary>No registration id here: empty, which the game takes as "no token to send".</summary>
	public string GetRegistrationId()
	{
		return string.Empty;
	}
}
