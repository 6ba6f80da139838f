/*
 * A one-button message window: SetInfo fills the title, message and optional button label, stores
 * a callback and opens; clicking runs the callback, if set, then closes.
 */
using System;
using UnityEngine;

public class SingleMessageWindow : BaseMessageWindow
{
    public Action action;
    public UILabel lblText;

    public void SetInfo(string title, string message, Action action)
    {
        this.title.text = title;
        this.message.text = message;

        this.action = action;

        Open();
    }

    public void SetInfo(string title, string message, Action action, string text)
    {
        lblText.text = text;
        SetInfo(title, message, action);
    }

    public void OnClick()
    {
        if (action != null)
        {
            action();
        }
        Close();
    }
}
