// Stand-in for NGUI's TypewriterEffect: reveals its label's text a few characters a second, then runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public class TypewriterEffect : MonoBehaviour
{
	public int charsPerSecond = 20;
	UILabel mLabel;
	string mFullText;
	string mShown;
	float mElapsed;
	bool mDone;

	public List<EventDelegate> onFinished = new List<EventDelegate>();

	/// <summary>Takes the label's text at the first frame; stops quietly if someone else changes the text meanwhile.</summary>
	void Update()
	{
		if (mDone)
		{
			return;
		}
		if (mFullText == null)
		{
			mLabel = GetComponent<UILabel>();
			if (mLabel == null)
			{
				return;
			}
			mFullText = mLabel.text;
		}
		else if (mLabel.text != mShown)
		{
			mDone = true;
			return;
		}
		mElapsed += Time.deltaTime;
		int n = Mathf.Min(mFullText.Length, Mathf.FloorToInt(mElapsed * charsPerSecond));
		mShown = mLabel.text = mFullText.Substring(0, n);
		if (n == mFullText.Length)
		{
			mDone = true;
			EventDelegate.Execute(onFinished);
		}
	}
}
