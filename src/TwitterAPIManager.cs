using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Posts the player's daily message and reports it to the game server, whose reply holds the
/// player's gacha points after the reward.
/// </summary>
public class TwitterAPIManager : SingletonMonoBehaviour<TwitterAPIManager>
{
	private bool isPosting;

	/// <summary>
	/// False from the post until the server has answered.
	/// </summary>
	public bool IsReady
	{
		get { return !isPosting; }
	}

	public void Tweet(string message, Action onFinished, int tweetId)
	{
		if (isPosting)
		{
			return;
		}
		isPosting = true;
		Twitter.Post(message, () =>
		{
			SingletonMonoBehaviour<APIManager>.Instance.ActionTweetDone(result =>
			{
				var response = Serializer.Deserialize(result) as Dictionary<string, object>;
				var contents = response["contents"] as Dictionary<string, object>;
				TUser user = SingletonMonoBehaviour<UserDataManager>.Instance.User;
				user.GachaPoint = int.Parse(contents["gacha_point"].ToString());
				// The message counts as tweeted today, so it is not offered again.
				user.TweetId.Add(tweetId);
				SingletonMonoBehaviour<UserDataManager>.Instance.Save();
				isPosting = false;
				if (onFinished != null)
				{
					onFinished();
				}
			}, error =>
			{
				isPosting = false;
			});
		});
	}
}
