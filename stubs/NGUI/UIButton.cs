// Stand-in for NGUI's UIButtonColor and UIButton: state colours and sprites, and the click delegates run on OnClick.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public Color hover = new Color(0.88f, 0.78f, 0.59f, 1f);
	public Color pressed = new Color(0.72f, 0.64f, 0.48f, 1f);
	public Color disabledColor = Color.grey;
	bool mDefaultSet;
	Color mDefault;

	/// <summary>The normal colour: the widget's own until set; setting it recolours the widget.</summary>
	public Color defaultColor
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			return mDefaultSet ? mDefault : w != null ? w.color : Color.white;
		}
		set
		{
			mDefault = value;
			mDefaultSet = true;
			UIWidget w = GetComponent<UIWidget>();
			if (w != null)
			{
				w.color = value;
			}
		}
	}
}

public class UIButton : UIButtonColor
{
	public string pressedSprite;
	public string disabledSprite;
	string mNormalSprite;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>The sprite shown normally; setting it changes the button's sprite.</summary>
	public string normalSprite
	{
		get
		{
			UISprite s = GetComponent<UISprite>();
			return mNormalSprite ?? (s != null ? s.spriteName : null);
		}
		set
		{
			mNormalSprite = value;
			UISprite s = GetComponent<UISprite>();
			if (s != null)
			{
				s.spriteName = value;
			}
		}
	}

	/// <summary>NGUI's click message: runs the delegates while the button and its collider are enabled.</summary>
	void OnClick()
	{
		if (enabled && (collider == null || collider.enabled))
		{
			EventDelegate.Execute(onClick);
		}
	}
}
