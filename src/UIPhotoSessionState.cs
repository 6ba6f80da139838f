/*
 * A popup showing a shot's rating. The sprite name is built from the lower-cased state, so
 * EXCELLENT gives "shoot_excellent", and the label is moved to a fixed x for each state and shows
 * the signed change. AnimationFinish destroys the popup.
 */
using System;
using UnityEngine;

public class UIPhotoSessionState : MonoBehaviour
{
    public enum State
    {
        GOOD,
        NORMAL,
        BAD,
        EXCELLENT
    }

    public UISprite imgText;
    public UILabel lblState;
    public TweenPosition tweenPosition;

    private static readonly int BAD_POSITION = 92;
    private static readonly int NORMAL_POSITION = 114;
    private static readonly int GOOD_POSITION = 95;

    public void SetInfo(State state, int value)
    {
        imgText.spriteName = string.Format("shoot_{0}", state.ToString().ToLower());

        Vector3 position = lblState.transform.localPosition;

        // EXCELLENT has no case, so the label keeps its current x.
        switch (state)
        {
            case State.GOOD:
                position.x = GOOD_POSITION;
                break;
            case State.NORMAL:
                position.x = NORMAL_POSITION;
                break;
            case State.BAD:
                position.x = BAD_POSITION;
                break;
        }

        lblState.transform.localPosition = position;

        // Positive values get a full-width plus sign, negative values keep their own minus from
        // ToString, and zero shows nothing.
        if (value > 0)
        {
            lblState.text = "＋" + value;
        }
        else if (value < 0)
        {
            lblState.text = value.ToString();
        }
        else
        {
            lblState.text = string.Empty;
        }
    }

    public void AnimationFinish()
    {
        Destroy(this.gameObject);
    }
}
