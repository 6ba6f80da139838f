/*
 * Tweet-for-gacha-points page. It picks one eligible tweet text for today, posts it through the
 * Twitter manager, then reports the points gained since the click. The PlayMaker state machine
 * calls the steps in sequence (init, count check, tweet, finish), and each step ends by sending
 * GO_NEXT. beforeGachaPoint and tweetId are shared between steps.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopTweetScene : BaseSceneObject {

	private PlayMakerFSM fsm;
	/// <summary>
	/// Snapshot taken at click time; the finish step subtracts it from the new total.
	/// </summary>
	private int beforeGachaPoint;
	/// <summary>
	/// Zero means no tweet is available today.
	/// </summary>
	private int tweetId;
	public CommonTextButton tweetButton;
	public UITexture buttonBackground;
	
	protected override SoundManager.BGMPath SceneBGM {
		get{ return SoundManager.BGMPath.SHOP ;}
	}
	public override bool IsBackEnable {
		get {
			// Back navigation also waits for the Twitter manager to be ready.
			return fsm.ActiveStateName == "Ready"
				&& SingletonMonoBehaviour<TwitterAPIManager>.Instance.IsReady;
		}
	}

	void Awake () {
		tweetButton.SetMessage(this.gameObject, "OnClickTweetButton");
		fsm = this.GetComponent<PlayMakerFSM> ();
	}

	private void OnInit () {		
		// The button background loads asynchronously; the step advances without waiting for it.
		SingletonMonoBehaviour<TextureManager>.Instance.LoadShop ("gacha_tweet_message", (Texture2D tex) => {
			buttonBackground.mainTexture = tex;
		});

		ShopSceneManager.Instance.gachaPoint.Refresh();
		SingletonMonoBehaviour<Header>.Instance.IsBackEnable = true;
		SingletonMonoBehaviour<Header>.Instance.IsNormal = true;
		SingletonMonoBehaviour<Header>.Instance.SetHeader (Header.HeaderText.SHOP);
		SingletonMonoBehaviour<Header>.Instance.Refresh ();

		GoNext ();
	}

	private void TweetCountCheck () {
		// Ten recorded tweet ids block further tweets, and the button shows the "no more today"
		// text.
		if (SingletonMonoBehaviour<UserDataManager>.Instance.User.TweetId.Count >= 10) {
			tweetButton.textLabel.text = "今日はもうTweetできません";
		} else {
			// 時間情報
			System.DateTime dt = SingletonMonoBehaviour<DateTimeManager>.Instance.UnixTimeToDateTime (SingletonMonoBehaviour<DateTimeManager>.Instance.TimeStamp);

			// Tweet検索
			// 曜日 & これまでTweetしてない & 期間中
			List<MTweet> tweets = MTweet.FindAll (obj => obj.IsPeriod && !SingletonMonoBehaviour<UserDataManager>.Instance.User.TweetId.Contains (obj.Id) && obj.Id % 7 == (int)dt.DayOfWeek);
			if (tweets.Count > 0) {
				// Picks one of the candidates at random; Random.Range with int arguments excludes
				// the upper bound.
				MTweet tweet = tweets [Random.Range (0, tweets.Count)];
				tweetButton.textLabel.text = tweet.Tweet;
				tweetId = tweet.Id;
			} else {
				tweetButton.textLabel.text = "今日はもうTweetできません";
				tweetId = 0;
			}
		}

		GoNext ();
	}

	//////////// アクション

	private void OnClickTweetButton () {
		// 10回以上、もしくは対象のTweetがない場合はメッセージを出す
		if (SingletonMonoBehaviour<UserDataManager>.Instance.User.TweetId.Count >= 10 || tweetId == 0) {
            string title = "Tweet回数超過";
            string message = "今日はもうTweetできません";
			SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow (title, message, () => {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);
			}, "OK");
		} else {
			// Taken before the tweet so the finish step can compute the points earned.
			beforeGachaPoint = SingletonMonoBehaviour<UserDataManager>.Instance.User.GachaPoint;
			
			// If Twitter is not ready, the click does nothing and the state stays put.
			if (SingletonMonoBehaviour<TwitterAPIManager>.Instance.IsReady) {
				// Tweet
				string message = tweetButton.textLabel.text;
				// The posted text is the one shown on the button. GoNext runs as the completion
				// callback and moves to the finish step.
				SingletonMonoBehaviour<TwitterAPIManager>.Instance.Tweet (message,
				                                                          GoNext, tweetId);
			}
		}
	}
	
	private void OnTweetFinish () {
		// Example: 100 before and 130 now gives 30 earned.
		int earnedPoint = SingletonMonoBehaviour<UserDataManager>.Instance.User.GachaPoint - beforeGachaPoint;

		SingletonMonoBehaviour<AnalysisManager>.Instance.GetGachaPoint(AnalysisManager.StringAction.TWEET, earnedPoint);
		SingletonMonoBehaviour<AnalysisManager>.Instance.Tweet(SingletonMonoBehaviour<UserDataManager>.Instance.User.TweetId.Count, earnedPoint);
		SingletonMonoBehaviour<Header>.Instance.Refresh ();
		ShopSceneManager.Instance.gachaPoint.Refresh ();
        
		string title = "完了";
        // The dialog shows the before and after totals; OK advances the state machine.
        string message = string.Format("ガチャポイントを入手しました\n\n{0} → {1}", beforeGachaPoint, SingletonMonoBehaviour<UserDataManager>.Instance.User.GachaPoint);
        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow (title, message, () => {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);
			GoNext ();
		}, "OK");
	}

	///////////////////////

	private void GoNext () {
		fsm.SendEvent ("GO_NEXT");
	}
}
