using UnityEngine;

/// <summary>
/// One heartbeat of the burst mode effect: two quick pulses, then the object destroys itself. The
/// photo session makes a new one while burst mode lasts.
/// </summary>
public class HeartBeat : MonoBehaviour
{
	private static readonly float BEAT_TIME = 0.8f;
	private static readonly float PULSE_SCALE = 0.1f;

	private bool isReady;
	private float time;

	public void Ready()
	{
		time = 0f;
		isReady = true;
		transform.localScale = Vector3.one;
	}

	void Update()
	{
		if (!isReady)
		{
			return;
		}
		time += Time.deltaTime;
		// |sin| peaks twice per beat, giving the "doki doki" double pulse.
		float s = 1f + PULSE_SCALE * Mathf.Abs(Mathf.Sin(time / BEAT_TIME * Mathf.PI * 2f));
		transform.localScale = new Vector3(s, s, 1f);
		if (time >= BEAT_TIME)
		{
			isReady = false;
			Destroy(gameObject);
		}
	}
}
