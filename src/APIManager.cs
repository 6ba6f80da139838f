using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(PlayMakerFSM))]
public class APIManager : SingletonMonoBehaviour<APIManager>
{
	private PlayMakerFSM fsm;
	public enum PlayerDatas{
		CHARACTER,
		GACHA_POINT,
		MONEY,
		PLAY_POINT,
		ITEMS_MEMORY,
		ITEM,
		CUT_UNLOCK,
		PLAYER_PHOTO,
		OTHERS
	};
	
	// HTTP TimeOut
	public static readonly float REQUEST_TIME = 180;
	/// <summary>
	/// SHORT_REQUEST_TIME marks a request as retryable on timeout. OnPostRequest compares time
	/// against REQUEST_TIME, so any other value counts as short.
	/// </summary>
	public static readonly float SHORT_REQUEST_TIME = 30;
	public static readonly int RETRY_COUNT = 3;

	//APIのリクエストから結果が返ってくるまでの制限時間(秒)

	private static readonly string BASE_URL = App.SERVER_PATH;

    //Multi_Call
    private static readonly string URL_MULTI_CALL = BASE_URL + "api/multicall";

	//接続・ログイン
	private static readonly string URL_CHECK_UUID = BASE_URL + "api/check_uuid";
	private static readonly string URL_SIGNIN = BASE_URL + "api/signin";
	private static readonly string URL_LOGIN = BASE_URL + "api/login";
	private static readonly string URL_CHANGE_PUSH_TOKEN = BASE_URL + "api/player/change_push_token";
	private static readonly string URL_TRANSFER_CREATE = BASE_URL + "api/player/transfer/create";
	private static readonly string URL_TRANSFER_EXECUTE = BASE_URL + "api/transfer_execute";

	//マスターデータ
	private static readonly string URL_MASTER_UPDATE_DATE = BASE_URL + "api/master/update_date";
	private static readonly string URL_MASTER_READ = BASE_URL + "api/master/read";

	//プレイヤー情報
	private static readonly string URL_PLAYER_CHARACTER = BASE_URL + "api/player/character";
	private static readonly string URL_PLAYER_GACHA_POINT = BASE_URL + "api/player/gachapoint";
	private static readonly string URL_PLAYER_MONEY = BASE_URL + "api/player/money";
	private static readonly string URL_PLAYER_PLAY_POINT = BASE_URL + "api/player/playpoint";
	private static readonly string URL_PLAYER_ITEMS_MEMORY = BASE_URL + "api/player/itemsmemory";
	private static readonly string URL_PLAYER_ITEM = BASE_URL + "api/player/item";
	private static readonly string URL_PLAYER_CUT_UNLOCK = BASE_URL + "api/player/cutunlock";
	private static readonly string URL_PLAYER_PHOTO = BASE_URL + "api/player/photo";
	private static readonly string URL_PLAYER_PHOTO_REWARD = BASE_URL + "api/player/photoreward";

	//アクション・メインの流れ
	private static readonly string URL_ACTION_TRAINING_START = BASE_URL + "api/action/training/start";
	private static readonly string URL_ACTION_CUT_START = BASE_URL + "api/action/cut/start";
	private static readonly string URL_ACTION_PRESENT_START = BASE_URL + "api/action/present/start";
	private static readonly string URL_ACTION_PRESENT_USE = BASE_URL + "api/action/present/use";
	private static readonly string URL_ACTION_TRAINING_END = BASE_URL + "api/action/training/end";
	private static readonly string URL_ACTION_CUT_END = BASE_URL + "api/action/cut/end";
	private static readonly string URL_ACTION_USE_PLAY_POINT = BASE_URL + "api/action/item/useplaypoint";
	private static readonly string URL_ACTION_ITEM_BUY = BASE_URL + "api/action/item/buy";
	private static readonly string URL_ACTION_CUT_UNLOCK = BASE_URL + "api/action/cut/unlock";
	private static readonly string URL_ACTION_TUTORIAL_END = BASE_URL + "api/action/tutorial/end";
	private static readonly string URL_ACTION_PHOTO_DELETE = BASE_URL + "api/action/photo/del";
	private static readonly string URL_ACTION_PHOTO_DELETE_ALL = BASE_URL + "api/action/photo/delall";
	private static readonly string URL_ACTION_GACHA_START = BASE_URL + "api/action/gacha/start";
	private static readonly string URL_ACTION_TWEET_DONE = BASE_URL + "api/action/sns/tweetdone";
	private static readonly string URL_ACTION_LOGIN_BONUS_GET = BASE_URL + "api/action/loginbonus/get";
	private static readonly string URL_ACTION_SERIAL_CODE = BASE_URL + "api/action/serialcode/use";
	private static readonly string URL_ACTION_EXCHANGE_PHOTO_POINT = BASE_URL + "api/action/gacha/exchangephoto";
	private static readonly string URL_ACTION_PHOTO_FAVORITE = BASE_URL + "api/action/photo/favorite";
	private static readonly string URL_ACTION_PURCHASE_VERIFY = BASE_URL + "api/action/purchase/verify";
	private static readonly string URL_ACTION_PUBLIC_POST = BASE_URL + "api/action/public/post";
	private static readonly string URL_ACTION_PUBLIC_LIST = BASE_URL + "api/action/public/list";
	private static readonly string URL_ACTION_PUBLIC_LIKE = BASE_URL + "api/action/public/like";
	private static readonly string URL_ACTION_PUBLIC_REWARD = BASE_URL + "api/action/public/reward";
	private static readonly string URL_ACTION_PUBLIC_REPORT = BASE_URL + "api/action/public/report";

	//サーバー時間取得
	private static readonly string URL_DATETIME = BASE_URL + "api/servertime/";
	
	//Playmakerのメソッド
	private bool IsIdle { get { return fsm.ActiveStateName.Equals("Idle"); } }

	/// <summary>
	/// One queued call: the prepared form, its time class and callbacks, the source dict kept so
	/// the form can be rebuilt after a session renewal, and a retry counter.
	/// </summary>
	[System.Serializable]
	public class Request
	{
		public string url;
		public WWWForm form;
		public float time;
		public Action<string> onFinishedAction;
		public Action<string> onFailedAction;
		public string id;
		public Dictionary<string, object> dict;
		public int retry;

		/// <summary>
		/// id is the realtime clock as a string, so two requests made in the same frame can share
		/// an id.
		/// </summary>
		public Request(string url, Dictionary<string, object> data, WWWForm form, float time, Action<string> onFinishedAction, Action<string> onFailedAction)
		{
			this.url = url;
			this.form = form;
			this.time = time;
			this.onFinishedAction = onFinishedAction;
			this.onFailedAction = onFailedAction;
			this.id = Time.realtimeSinceStartup.ToString();
			this.dict = data;
			this.retry = 0;
		}
	}

	/// <summary>
	/// request is the call in flight. _request is a call parked during a session renewal.
	/// </summary>
	public Request request;
	public Request _request;
	private string result;
	private Dictionary<string, string> responseHeader;
	public Queue<Request> requestQueue = new Queue<Request>();

	protected override void Awake()
	{
		base.Awake();
		this.fsm = GetComponent<PlayMakerFSM>();
	}

	//===============================================================
	//通信処理関連
	//===============================================================

	//API名
	//Multi_Call
	public void MultiCall(Dictionary<string, object> requests, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["requests"] = Serializer.Serialize(requests);
        AddRequest(URL_MULTI_CALL, dict, REQUEST_TIME, onFinishedAction, onFailedAction, true, true);
    }

    //check_uuid
    public void CheckUUID(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("uuid", UserDataManager.Instance.User.Uuid);
		// Sent without login token or player id, since neither exists yet at this point.
		AddRequest(URL_CHECK_UUID, dict, SHORT_REQUEST_TIME, onFinishedAction, onFailedAction, false, false);
	}
	
	//signin
	public void Signin(string playerName, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("uuid", UserDataManager.Instance.User.Uuid);
		dict.Add("player_name", playerName);
		AddRequest(URL_SIGNIN, dict, REQUEST_TIME, onFinishedAction, onFailedAction, false, false);
	}
	
	//login
	public void Login(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("uuid", UserDataManager.Instance.User.Uuid);
		dict.Add("player_id", UserDataManager.Instance.User.PlayerId);
		// No login token: this call is what obtains one.
		AddRequest(URL_LOGIN, dict, SHORT_REQUEST_TIME, onFinishedAction, onFailedAction, false, true);
	}
	
	//change_push_token
	public void ChangePushToken(string token, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("push_token", token);
		dict.Add("push_type", "g");
		AddRequest(URL_CHANGE_PUSH_TOKEN, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//transfer_create
	public void TransferCreate(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		AddRequest(URL_TRANSFER_CREATE, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//transfer_execute
	public void TransferExecute(string transfer_code, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("transfer_code", transfer_code);
		dict.Add("uuid", UserDataManager.Instance.User.Uuid);
		AddRequest(URL_TRANSFER_EXECUTE, dict, REQUEST_TIME, onFinishedAction, onFailedAction, false, false);
	}
	
	//master_update_date
	public void RequestMasterUpdateDate(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		AddRequest(URL_MASTER_UPDATE_DATE, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//master_read
	public void RequestMasterRead(List<string> tables, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["tables"] = Serializer.Serialize(tables);
		AddRequest(URL_MASTER_READ, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//サーバー現在日時
	public void RequestDateTime(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		AddRequest(URL_DATETIME, dict, SHORT_REQUEST_TIME, onFinishedAction, onFailedAction, false, false);
	}

	//player_character
	public void RequestPlayerData(PlayerDatas type, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		switch (type)
		{
			case PlayerDatas.CHARACTER:
				RequestPlayerCharacter(onFinishedAction, onFailedAction);
				break;
			
			//player_cutunlock
			case PlayerDatas.CUT_UNLOCK:
				RequestPlayerCutUnlock(onFinishedAction, onFailedAction);
				break;
			
			//player_gachapoint
			case PlayerDatas.GACHA_POINT:
				RequestPlayerGachaPoint(onFinishedAction, onFailedAction);
				break;
			
			//player_item
			case PlayerDatas.ITEM:
				RequestPlayerItem(onFinishedAction, onFailedAction);
				break;
			
			//player_itemsmemory
			case PlayerDatas.ITEMS_MEMORY:
				RequestPlayerItemsMemory(onFinishedAction, onFailedAction);
				break;
			
			//player_money
			case PlayerDatas.MONEY:
				RequestPlayerMoney(onFinishedAction, onFailedAction);
				break;
			
			//player_playpoint
			case PlayerDatas.PLAY_POINT:
				RequestPlayerPlayPoint(onFinishedAction, onFailedAction);
				break;
			
			//player_photo
			case PlayerDatas.PLAYER_PHOTO:
				RequestPlayerPhoto(onFinishedAction, onFailedAction);
				break;
		}
	}

	public void RequestPlayerCharacter(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		AddRequest(URL_PLAYER_CHARACTER, dict, SHORT_REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//player_gachapoint
	public void RequestPlayerGachaPoint(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		AddRequest(URL_PLAYER_GACHA_POINT, dict, SHORT_REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//player_money
	public void RequestPlayerMoney(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		AddRequest(URL_PLAYER_MONEY, dict, SHORT_REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//player_playpoint
	public void RequestPlayerPlayPoint(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		AddRequest(URL_PLAYER_PLAY_POINT, dict, SHORT_REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//player_itemsmemory
	public void RequestPlayerItemsMemory(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		AddRequest(URL_PLAYER_ITEMS_MEMORY, dict, SHORT_REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//player_item
	public void RequestPlayerItem(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		AddRequest(URL_PLAYER_ITEM, dict, SHORT_REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//player_cutunlock
	public void RequestPlayerCutUnlock(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		AddRequest(URL_PLAYER_CUT_UNLOCK, dict, SHORT_REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//player_photo
	public void RequestPlayerPhoto(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		AddRequest(URL_PLAYER_PHOTO, dict, SHORT_REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//player_photoreward
	public void RequestPlayerPhotoReword(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		AddRequest(URL_PLAYER_PHOTO_REWARD, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//training_start
	public void ActionTrainingStart(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		AddRequest(URL_ACTION_TRAINING_START, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//cut_start
	public void ActionCutStart(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		AddRequest(URL_ACTION_CUT_START, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//present_start
	public void ActionPresentStart(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		AddRequest(URL_ACTION_PRESENT_START, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//present_use
	public void ActionPresentUse(int present_id, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["present_id"] = present_id;
		AddRequest(URL_ACTION_PRESENT_USE, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//training_end
	public void ActionTrainingEnd(int character_id, int score, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["character_id"] = character_id;
		dict["score"] = score;
		AddRequest(URL_ACTION_TRAINING_END, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//cut_end
	public void ActionCutEnd(int cut_id, int dkdk_level, List<TPhoto> photos, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["cut_id"] = cut_id;
		dict["dkdk_level"] = dkdk_level;
		dict["photos"] = Serializer.Serialize(photos);
		AddRequest(URL_ACTION_CUT_END, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//item_useplaypoint
	public void ActionUsePlayPoint(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		AddRequest(URL_ACTION_USE_PLAY_POINT, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//item_buy
	public void ActionItemBuy(int item_set_id, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["item_set_id"] = item_set_id;
		AddRequest(URL_ACTION_ITEM_BUY, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//cut_unlock
	public void ActionCutUnlock(MCut cut, bool isMoney, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		int cutId = cut.Id;
		int itemId = cut.MasterItem.Id;
		// "gt" when paying with money, otherwise "pp".
		string paymentType = isMoney ? "gt" : "pp";
		dict["cut_id"] = cutId;
		dict["item_id"] = itemId;
		dict["payment_type"] = paymentType;
		AddRequest(URL_ACTION_CUT_UNLOCK, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//tutorial_end
	public void ActionTutorialEnd(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("push_token", UserDataManager.Instance.User.PushToken);
		dict.Add("push_type", "g");
		AddRequest(URL_ACTION_TUTORIAL_END, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//photo_del
	public void ActionPhotoDelete(int photo_id, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["photo_id"] = photo_id;
		AddRequest(URL_ACTION_PHOTO_DELETE, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//photo_delall
	public void ActionPhotoDeleteAll(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		AddRequest(URL_ACTION_PHOTO_DELETE_ALL, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}

	//gacha_start
	public void ActionGachaStart(int gacha_id, bool is_gt, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["gacha_id"] = gacha_id;
		// 1 when is_gt is true, otherwise 2.
		dict["payment_type"] = (is_gt ? 1 : 2);
		AddRequest(URL_ACTION_GACHA_START, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//tweetdone
	public void ActionTweetDone(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		AddRequest(URL_ACTION_TWEET_DONE, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//serialcode
	public void ActionSerialCode(string serial_code, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["serial_code"] = serial_code;
		AddRequest(URL_ACTION_SERIAL_CODE, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//exchangephoto
	public void ActionExchangePP(int characterId, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["character_id"] = characterId;
		AddRequest(URL_ACTION_EXCHANGE_PHOTO_POINT, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//purchase_verify
	public void ActionPurchaseVerify(string product_id, string receipt_id, int price, string signed_data, string signature, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["product_id"] = product_id;
		dict["receipt_id"] = receipt_id;
		dict["price"] = price;
		string paysys = string.Empty;
		paysys = "gplay";
		dict["paysys"] = paysys;
		dict["signed_data"] = signed_data;
		dict["signature"] = signature;
		AddRequest(URL_ACTION_PURCHASE_VERIFY, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//action_photofavorite
	public void ActionPhotoFavorite(int photo_id, int favorite, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["photo_id"] = photo_id;
		dict["favorite"] = favorite;
		AddRequest(URL_ACTION_PHOTO_FAVORITE, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//public_post
	public void ActionPublicPost(int photo_id, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["photo_id"] = photo_id;
		AddRequest(URL_ACTION_PUBLIC_POST, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//public_list
	public void ActionPublicList(string select, int limit, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["select"] = select;
		dict["limit"] = limit;
		AddRequest(URL_ACTION_PUBLIC_LIST, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//public_like
	public void ActionPublicLike(int id, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["id"] = id;
		AddRequest(URL_ACTION_PUBLIC_LIKE, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//public_reward
	public void ActionPublicReward(int photo_id, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["photo_id"] = photo_id;
		AddRequest(URL_ACTION_PUBLIC_REWARD, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}
	
	//public_report
	public void ActionPublicReport(int id, Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["id"] = id;
		AddRequest(URL_ACTION_PUBLIC_REPORT, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}

	//loginbonus
	public void LoginBonusGet(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		AddRequest(URL_ACTION_LOGIN_BONUS_GET, dict, REQUEST_TIME, onFinishedAction, onFailedAction);
	}

	/// <summary>
	/// The form is built now, at enqueue time. The token and player id in it are those current at
	/// enqueue time, not at send time. The state machine is only kicked when idle. Otherwise the
	/// running loop reaches this request through OnCheckNextRequest.
	/// </summary>
	private void AddRequest(string url, Dictionary<string, object> data, float time, Action<string> onFinishedAction, Action<string> onFailedAction, bool requireLoginToken = true, bool requirePlayerId = true)
	{
		requestQueue.Enqueue(new Request(url, data, CreatePostData(data, requireLoginToken, requirePlayerId), time, onFinishedAction, onFailedAction));
		if (IsIdle)
		{
			GoNext();
		}
	}

	/// <summary>
	/// Every value is sent through ToString, so a null value in data throws here, before anything
	/// is queued. player_id is added whenever either flag is set, so requireLoginToken alone also
	/// sends it.
	/// </summary>
	private WWWForm CreatePostData(Dictionary<string, object> dict, bool requireLoginToken = true, bool requirePlayerId = true)
	{
		WWWForm form = new WWWForm();
		List<string> keys = new List<string>(dict.Keys);
		foreach (string key in keys)
		{
			form.AddField(key, dict[key].ToString());
		}
		// These fields are added after the caller's keys on every request, including sign-in and
		// the time request.
		form.AddField("app_key", App.Key);
		if (requireLoginToken)
		{
			form.AddField("login_token", UserDataManager.Instance.User.LoginToken);
		}
		if(requirePlayerId || requireLoginToken)
		{
			form.AddField("player_id", UserDataManager.Instance.User.PlayerId);
		}
		form.AddField("_pf", App.Platform);
		form.AddField("_ver", App.VERSION);
		return form;
	}
	
	//===============================================================
	//FSM Actions
	//===============================================================
	private void OnIdle()
	{
		BlackPanelManager.Instance.Hide(this.name);
	}

	/// <summary>
	/// A parked _request with a URL takes priority over the queue. This is how a request resumes
	/// after a session renewal. When both are empty, the progress sprite is hidden and the state
	/// machine is sent NEGATIVE.
	/// </summary>
	private void OnCheckNextRequest()
	{
		if(_request == null || string.IsNullOrEmpty(_request.url))//次のリクエストがあるか
		{
			if(requestQueue.Count > 0)
			{
				request = requestQueue.Dequeue();
				BlackPanelManager.Instance.Show(this.name);
				Positive();
			}
			else
			{
                BlackPanelManager.Instance.progressSprite.gameObject.SetActive(false);
                Negative();
			}
		}
		else
		{
			request = _request;
			_request = null;
			Positive();
		}
	}
	
	/// <summary>
	/// Any Banned value above zero sends NEGATIVE.
	/// </summary>
	private void OnBannedCheck()
	{
		if(UserDataManager.Instance.User.Banned > 0)
		{
			Negative();
			return;
		}
		Positive();
	}

	private void OnBanned()
	{
		SoundManager.Instance.PlaySE(SoundManager.SEPath.ERROR);
		Common.Instance.CurrentSceneManager.OpenDoubleMessageWindow(
			"アカウント凍結",
			string.Format("現在、このアカウントは\n不正行為の疑いで凍結されています\n\nアカウントの凍結を解除したい時は\nサポートページまでご連絡ください\n\nサポート番号：{0}", UserDataManager.Instance.User.InquiryId),
			() => {
				SoundManager.Instance.PlaySE(SoundManager.SEPath.CLICK);
				// The inquiry id is copied to the clipboard before the support page opens.
				ClipBoardManager.ExportString(UserDataManager.Instance.User.InquiryId);
				Application.OpenURL(App.CUSTOMER_SUPPORT_URL);
				GoNext();
				return;
			  },
			() => {
				SoundManager.Instance.PlaySE(SoundManager.SEPath.CANCEL);
				GoNext();
				return;
			},
			okLabel: "番号をコピーして移動",
			cancelLabel: "キャンセル");
	}

	private IEnumerator OnPostRequest()
	{
		BlackPanelManager.Instance.progressSprite.gameObject.SetActive(true);
		if (App.IS_STAGING)
		{
			Debug.Log("request:" + request.url + "\n" + System.Text.Encoding.UTF8.GetString(request.form.data));
		}
		// WWW is disposable; the using block releases it even when the state machine moves on
		// through TIME_OUT or REPEAT instead of Positive or Negative.
		using (var www = new WWW(request.url, request.form)){
			yield return StartCoroutine(WaitRequest(www));
			
			if (www.isDone){
				if (string.IsNullOrEmpty(www.error)){
					responseHeader = www.responseHeaders;
					result = www.text;
					Positive();
				}
				else
				{
					responseHeader = www.responseHeaders;
					result = www.error;
					Negative();
				}
			}
			else
			{
				// Timeouts split by duration class. Long (REQUEST_TIME) calls go straight to the
				// timeout dialog. Short calls repeat silently first.
				if (request.time == REQUEST_TIME)
				{
					result = "TimeOut";
					fsm.SendEvent("TIME_OUT");
				}
				else
				{
					// With RETRY_COUNT 3 the request is sent up to 4 times. Sends 2–4 come from
					// REPEAT. After the 4th timeout retry is reset to 0, so a user-chosen retry
					// from the dialog gets a fresh set of attempts.
					request.retry++;
					if (request.retry > RETRY_COUNT) //リトライ回数
					{
						request.retry = 0;
						result = "TimeOut";
						fsm.SendEvent("TIME_OUT");
					}
					else
					{
						fsm.SendEvent("REPEAT");
					}
				}
			}
		}
	}

	private IEnumerator WaitRequest(WWW www)
	{
		float startTime = Time.realtimeSinceStartup;
		while (!www.isDone)
		{
			float t = Time.realtimeSinceStartup - startTime;
			if (t > request.time || (www.progress <= 0.1f && t > 30f))
			{
				break;
			}
			yield return null;
		}
		// One more frame after the loop, so the caller reads the WWW state a frame after the loop
		// ends.
		yield return null;
	}

	/// <summary>
	/// Yes sends POSITIVE and No sends NEGATIVE; the state machine decides what each does.
	/// </summary>
	private void OnTimeOut()
	{
        BlackPanelManager.Instance.progressSprite.gameObject.SetActive(false);
		SoundManager.Instance.PlaySE(SoundManager.SEPath.DISABLE_PUSH);
		Common.Instance.CurrentSceneManager.OpenDoubleMessageWindow(
			"接続失敗",
			"接続がタイムアウトしました\nリトライしますか？",
			() => {
				SoundManager.Instance.PlaySE(SoundManager.SEPath.CLICK);
				Positive();
				return;
			  },
			() => {
				SoundManager.Instance.PlaySE(SoundManager.SEPath.CANCEL);
				Negative();
				return;
			},
			okLabel: "はい",
			cancelLabel: "いいえ");
	}

	//Unauthorizedが帰ってきているかどうか
	private void OnCheckAuthorized()
	{
		// The header dictionary is serialized and searched as text, so "Unauthorized" anywhere in
		// the headers counts.
		string responseHeaders = Serializer.Serialize(responseHeader);
		if(responseHeaders.Contains("Unauthorized"))
		{
			Positive();
		}
		else
		{
			Negative();
		}
	}

	/// <summary>
	/// Handles an Unauthorized response. On first entry it parks the failed request in _request and
	/// swaps in a login request. OnCheckNextRequest picks up _request before anything in the queue,
	/// so the original runs right after the login. If _request is already set, a login is already
	/// pending or done, so it resumes the parked request instead of logging in again.
	/// </summary>
	private void OnAuthorizedError()
	{
		if(_request == null || string.IsNullOrEmpty(_request.url))
		{
			//ないならloginを呼び出しログイン後にそのリクエストを再開させる
			_request = request;
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("uuid", UserDataManager.Instance.User.Uuid);
			dict.Add("player_id", UserDataManager.Instance.User.PlayerId);
			//成功時の処理
			Action<string> onSuccess = (string success) => {
				Dictionary<string, object> result = (Dictionary<string, object>)Serializer.Deserialize(success);
				Dictionary<string, object> contents = result["contents"] as Dictionary<string, object>;
				// If the login reply has no contents, the parked request keeps its old form and is
				// resumed as is.
				if(contents != null)
				{
					Dictionary<string, object> player = contents["player"] as Dictionary<string, object>;
					string player_name = player["player_name"].ToString();
					string login_token = player["login_token"].ToString();
					int tutorial_flg = int.Parse(player["tutorial_flg"].ToString());
					int banned = int.Parse(player["banned"].ToString());
					UserDataManager.Instance.User.PlayerName = player_name;
					UserDataManager.Instance.User.LoginToken = login_token;
					UserDataManager.Instance.User.TutorialFlg = tutorial_flg;
					UserDataManager.Instance.User.Banned = banned;
					UserDataManager.Instance.Save();
					// The form was built with the old token when the request was queued. It must
					// be rebuilt from dict, or the resumed call would send the expired token
					// again.
					_request.dict["login_token"] = login_token;
					// Rebuilt with default flags, so login_token and player_id are added even if
					// the original call was queued without them.
					_request.form = CreatePostData(_request.dict);
				}
			};
			
			//失敗時の処理
			Action<string> failed = (string error) => {
				// If the login fails, the parked request reports the login error through its own
				// failure callback. It is then dropped, so OnCheckNextRequest falls back to the
				// queue.
				_request.onFailedAction(error);
				_request = null;
			};
			// The login sends player_id but no login_token, because the token is what is being
			// renewed.
			request = new Request(URL_LOGIN, dict, CreatePostData(dict, false), REQUEST_TIME, onSuccess, failed);
			Positive();
		}
		else
		{
			//あるなら再開
			request = _request;
			_request = null;
			Negative();
		}
	}

	private void OnResponseError()
	{
        BlackPanelManager.Instance.progressSprite.gameObject.SetActive(false);
		SoundManager.Instance.PlaySE(SoundManager.SEPath.DISABLE_PUSH);
		Common.Instance.CurrentSceneManager.OpenDoubleMessageWindow(
			"接続失敗",
			"接続に失敗しました\nリトライしますか？",
			() => {
				SoundManager.Instance.PlaySE(SoundManager.SEPath.CLICK);
				Positive();
				return;
			  },
			() => {
				SoundManager.Instance.PlaySE(SoundManager.SEPath.CANCEL);
				Negative();
				return;
			},
			okLabel: "はい",
			cancelLabel: "いいえ");
	}
	
	/// <summary>
	/// Any failure that reaches here also empties the whole queue. Requests waiting behind the
	/// failed one are dropped without any callback.
	/// </summary>
	private void OnFailed()
	{
		if (App.IS_STAGING)
		{
			Debug.Log("APIManager#OnFailed:" + result);
			if (responseHeader != null && responseHeader.Count > 0)
			{
				Debug.Log("APIManager#OnFailed:" + Serializer.Serialize(responseHeader));
			}
		}
		if(request.onFailedAction != null)
		{
			request.onFailedAction(result);
		}
		request = null;
		// Dropped requests get no failure callback, so callers must not rely on one for queued
		// work.
		requestQueue.Clear();
		GoNext();
	}
	
	//バージョン確認
	private void OnVersionCheck()
	{
		if (result.Contains("\"error_code\":902")) //必須アップデート中
		{
			Negative();
			return;
		}
		Positive();
	}
	
	//メンテナンス確認
	private void OnMentananceCheck()
	{
		// Same raw-text match as the version check, here for 901.
		if (result.Contains("\"error_code\":901"))
		{
			Negative();
			return;
		}
		Positive();
	}
	
	/// <summary>
	/// A Bad Request on the login-bonus call is turned into a success whose body is {"status":0}.
	/// The caller gets onFinishedAction, not onFailedAction.
	/// </summary>
	private void OnCheckLoginBonus()
	{
		string responseHeaders = Serializer.Serialize(responseHeader);
		if(request.url == URL_ACTION_LOGIN_BONUS_GET && responseHeaders.Contains("Bad Request"))
		{
			Dictionary<string,object> data = new Dictionary<string,object>();
			data["status"] = 0;
			result = Serializer.Serialize(data);
			Positive();
		}
		else
		{
			Negative();
		}
	}
	
	//如何でもいいけど例外扱い
	private void OnCheckSerialCode()
	{
		string responseHeaders = Serializer.Serialize(responseHeader);
		if(request.url == URL_ACTION_SERIAL_CODE && responseHeaders.Contains("Bad Request"))
		{
			Dictionary<string,object> data = new Dictionary<string,object>();
			data["status"] = 0;
			result = Serializer.Serialize(data);
			Positive();
		}
		else
		{
			Negative();
		}
	}
	
	private void OnVersionError()
	{
        BlackPanelManager.Instance.progressSprite.gameObject.SetActive(false);
		Common.Instance.CurrentSceneManager.OpenSingleMessageWindow(
			"アップデート確認", 
			"アプリの更新が確認されました\nお手数ですがストアから最新版のダウンロードをお願いします",
			() => {
				SoundManager.Instance.PlaySE(SoundManager.SEPath.DISABLE_PUSH);
				// Away from the title's Default object, the queue and current request are cleared
				// and the title scene is loaded. On the Default object the state machine gets
				// NEGATIVE instead. Either way the store page opens.
				if (TitleSceneManager.Instance == null || !TitleSceneManager.Instance.CurrentSceneObject.name.Contains("Default"))
				{
					requestQueue.Clear();
					request = null;
					Common.Instance.CurrentSceneManager.LoadLevel(Common.SceneName.Title);
					Positive();
				}
				else
				{
					Negative();
				}
				Application.OpenURL(App.WEB_PAGE);
				return;
			},"OK");
	}
	
	private void OnMentananceError()
	{
        BlackPanelManager.Instance.progressSprite.gameObject.SetActive(false);
		Common.Instance.CurrentSceneManager.OpenSingleMessageWindow(
			"メンテナンス中",
			"ただいまメンテナンス作業中であるため、本アプリをご利用いただく事ができません\nご迷惑をおかけして申し訳ありませんが、ご了承くださいますようお願いいたします",
			() => {
				SoundManager.Instance.PlaySE(SoundManager.SEPath.DISABLE_PUSH);
				// Same split as the version error, but no page is opened.
				if (TitleSceneManager.Instance == null || !TitleSceneManager.Instance.CurrentSceneObject.name.Contains("Default"))
				{
					requestQueue.Clear();
					request = null;
					Common.Instance.CurrentSceneManager.LoadLevel(Common.SceneName.Title);
					Positive();
				}
				else
				{
					Negative();
				}
				return;
			},"OK");
	}
		
	/// <summary>
	/// The request is cleared before GoNext, so RequestPlayerDataType reads OTHERS once the loop
	/// moves on.
	/// </summary>
	private void OnResponseOK()
	{
		if (App.IS_STAGING)
		{
			Debug.Log("APIManager#OnResponseOK:" + result);
		}
		if(request.onFinishedAction != null)
		{
			request.onFinishedAction(result);
		}
		request = null;
		GoNext();
	}

	private void GoNext()
	{
		fsm.SendEvent("GO_NEXT");
	}
	
	private void Positive()
	{
		fsm.SendEvent("POSITIVE");
	}
	
	private void Negative()
	{
		fsm.SendEvent("NEGATIVE");
	}

	//RequestPlayerDataのReqeustの種類を判定する執事
	public PlayerDatas RequestPlayerDataType
	{
		get{
			if(request == null)
			{
				return PlayerDatas.OTHERS;
			}
			if(request.url == URL_PLAYER_CHARACTER)
				return PlayerDatas.CHARACTER;
			if(request.url == URL_PLAYER_GACHA_POINT)
				return PlayerDatas.GACHA_POINT;
			if(request.url == URL_PLAYER_PLAY_POINT)
				return PlayerDatas.PLAY_POINT;
			if(request.url == URL_PLAYER_ITEMS_MEMORY)
				return PlayerDatas.ITEMS_MEMORY;
			if(request.url == URL_PLAYER_ITEM)
				return PlayerDatas.ITEM;
			if(request.url == URL_PLAYER_CUT_UNLOCK)
				return PlayerDatas.CUT_UNLOCK;
			if(request.url == URL_PLAYER_PHOTO)
				return PlayerDatas.PLAYER_PHOTO;
			if(request.url == URL_PLAYER_MONEY)
				return PlayerDatas.MONEY;
			return PlayerDatas.OTHERS;
		}
	}

	//MultiCallリクエスト生成執事
	public Dictionary<string, object> CreateMultiCallPlayerData(PlayerDatas[] dataTypes)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		foreach(PlayerDatas type in dataTypes)
		{
			string apiURL = string.Empty;
			Dictionary<string, object> paramDict = new Dictionary<string, object>();
			paramDict["player_id"] = UserDataManager.Instance.User.PlayerId;
			paramDict["login_token"] = UserDataManager.Instance.User.LoginToken;
			switch(type)
			{
				case PlayerDatas.CHARACTER:
					apiURL = URL_PLAYER_CHARACTER;
				break;
				
				case PlayerDatas.CUT_UNLOCK:
					apiURL = URL_PLAYER_CUT_UNLOCK;
				break;
				
				case PlayerDatas.GACHA_POINT:
					apiURL = URL_PLAYER_GACHA_POINT;
				break;
				
				case PlayerDatas.ITEM:
					apiURL = URL_PLAYER_ITEM;
				break;
				
				case PlayerDatas.ITEMS_MEMORY:
					apiURL = URL_PLAYER_ITEMS_MEMORY;
				break;
				
				case PlayerDatas.MONEY:
					apiURL = URL_PLAYER_MONEY;
				break;
				
				case PlayerDatas.PLAY_POINT:
					apiURL = URL_PLAYER_PLAY_POINT;
				break;
				
				case PlayerDatas.PLAYER_PHOTO:
					apiURL = URL_PLAYER_PHOTO;
				break;
			}
			// A type with no case leaves apiURL empty. The replacement leaves it empty too.
			apiURL = apiURL.Replace(BASE_URL, "/");
			dict[apiURL] = paramDict;
		}
		return dict;
	}
}
