using UnityEngine;

/// <summary>
/// Combo pop-up over a touched training panel: it rises and fades, then destroys itself.
/// </summary>
public class UICombo : MonoBehaviour
{
	private static readonly float LIFE_TIME = 0.8f;
	private static readonly float SPEED = 60f;

	public UILabel lblLevel;

	private float time;

	public void SetInfo(int combo)
	{
		lblLevel.text = combo.ToString();
		lblLevel.alpha = 1f;
		time = 0f;
	}

	void Update()
	{
		time += Time.deltaTime;
		transform.localPosition += new Vector3(0f, SPEED * Time.deltaTime, 0f);
		lblLevel.alpha = Mathf.Clamp01(1f - time / LIFE_TIME);
		if (time >= LIFE_TIME)
		{
			Destroy(gameObject);
		}
	}
}
