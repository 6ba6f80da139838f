using UnityEngine;

/// <summary>
/// One of the nine training panels. The icon sprite is "training_icon_&lt;color&gt;_&lt;shape number&gt;",
/// the same naming as the target icon; NONE shows no icon.
/// </summary>
public class UITrainingPanel : MonoBehaviour
{
	public enum Colors
	{
		w,
		r,
		b,
		g,
		y,
	}

	/// <summary>
	/// The scene compares shapes with the target as numbers 0 to 8, so NONE lies outside that
	/// range. The tutorial's correct panel is STAR, matching target 0.
	/// </summary>
	public enum Shapes
	{
		NONE = -1,
		STAR = 0,
		TETRAGRAM,
		HEART,
		CIRCLE,
		TRIANGLE,
		SQUARE,
		DIAMOND,
		CLOVER,
		MOON,
	}

	public UISprite imgIcon;
	public Shapes shape = Shapes.NONE;

	private GameObject target;
	private string message;

	public void SetMessage(GameObject target, string message)
	{
		this.target = target;
		this.message = message;
	}

	public void SetImage(Colors color, Shapes shape)
	{
		this.shape = shape;
		imgIcon.gameObject.SetActive(shape != Shapes.NONE);
		if (shape != Shapes.NONE)
		{
			imgIcon.spriteName = string.Format("training_icon_{0}_{1}", color, (int)shape);
		}
	}

	/// <summary>
	/// A square size from min to max, both included.
	/// </summary>
	public void SetSize(int min, int max)
	{
		int size = Random.Range(min, max + 1);
		imgIcon.width = size;
		imgIcon.height = size;
	}

	/// <summary>
	/// Blank panels report too; the scene counts them as misses.
	/// </summary>
	void OnClick()
	{
		if (target != null)
		{
			target.SendMessage(message, this);
		}
	}
}
