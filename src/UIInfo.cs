/*
 * Shows one info entry's title and text on two labels and keeps the entry in info.
 */
using UnityEngine;

public class UIInfo : MonoBehaviour
{
    public UILabel lblTitle;
    public UILabel lblMessage;
    public UIScrollView scroll;

    public MInfo info;

    public void SetInfo(MInfo info)
    {
        this.info = info;
        lblTitle.text = info.InfoTitle;
        lblMessage.text = info.InfoText;
    }
}
