using UnityEngine;

/// <summary>
/// One ring of the circle effect that marks a gain: it spreads out from its point and fades, then
/// removes itself. The scene managers put several in a row (SetCircle, RandomCircle).
/// </summary>
public class UICircle : MonoBehaviour
{
	/// <summary>
	/// Where a ring appears, in the panel's coordinates.
	/// </summary>
	public class Param
	{
		public float x;
		public float y;

		public Param(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	/// <summary>
	/// Sprite "effect_circle_" + color: 0 normal, 1 good, 2 bad.
	/// </summary>
	public UISprite imgCircle;

	private static readonly float TIME = 0.5f;

	private static readonly float SCALE = 2f;

	private float time = -1f;

	public void SetInfo(Param param, int color)
	{
		transform.localPosition = new Vector3(param.x, param.y, 0f);
		transform.localScale = Vector3.zero;
		imgCircle.spriteName = "effect_circle_" + color;
		imgCircle.alpha = 1f;
		time = 0f;
	}

	private void Update()
	{
		if (time < 0f) {
			return;
		}
		time += Time.deltaTime;
		float rate = Mathf.Clamp01(time / TIME);
		transform.localScale = Vector3.one * (SCALE * rate);
		imgCircle.alpha = 1f - rate;
		if (rate >= 1f) {
			time = -1f;
			Destroy(gameObject);
		}
	}
}
