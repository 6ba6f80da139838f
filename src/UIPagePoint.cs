/*
 * Pager dot whose centred state is its sprite colour, white when centred and black otherwise; the
 * sprite is looked up once and cached.
 */
using UnityEngine;

public class UIPagePoint : MonoBehaviour
{
    private UISprite image;

    private UISprite Image
    {
        get
        {
            if (image == null)
            {
                image = GetComponent<UISprite>();
            }
            return image;
        }
    }

    public bool IsCenter
    {
        get
        {
            return Image.color == Color.white;
        }
        set
        {
            Image.color = (value) ? Color.white : Color.black;
        }
    }
}
