using UnityEngine;

/// <summary>
/// Tutorial pointer. Position places the arrow; Rotation turns only the icon, so callers can still
/// rotate the arrow itself and tween the icon along it.
/// </summary>
public class UIArrow : MonoBehaviour
{
	public UISprite imgIcon;

	private float rotation;

	public Vector2 Position
	{
		get { return new Vector2(transform.localPosition.x, transform.localPosition.y); }
		set { transform.localPosition = new Vector3(value.x, value.y, 0f); }
	}

	public float Rotation
	{
		get { return rotation; }
		set
		{
			rotation = value;
			imgIcon.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, value));
		}
	}

	public void Remove()
	{
		Destroy(gameObject);
	}
}
