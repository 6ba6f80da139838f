/*
 * Fetches player data from the server one request at a time and writes each response into local
 * user data, driven by a PlayMaker FSM. AddRequest enqueues a Request and sends GO_NEXT if the FSM
 * is idle. OnCheckRequestCount then either dequeues into currentRequest and sends POSITIVE, or
 * sends NEGATIVE and saves when the queue is empty. OnRequest calls the API, and its callbacks
 * store the text in result before OnSuccess or OnFailed runs the request's own callback and
 * returns to the queue check. Multi-type requests bypass the queue through MultiCall, and
 * ParsePlayerJsonData applies their combined responses.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// プレイヤーのデータに関する更新要求をキューにして順次実行するクラス。
/// 内部処理はステートマシンの形式。
/// </summary>
[RequireComponent (typeof(PlayMakerFSM))]
public class PlayerDataSynchronizer : SingletonMonoBehaviour<PlayerDataSynchronizer>
{
	/// <summary>
	/// 送信処理を管理するステートマシン
	/// </summary>
	private PlayMakerFSM fsm;
	
	/// <summary>
	/// キュー。マルチスレッド化するとき以外はQueueを使っておく
	/// （スレッドセーフなクラスは重い）
	/// </summary>
	private Queue<Request> queue = new Queue<Request>();

	/// <summary>
	/// 現在行おうとしているリクエスト
	/// </summary>
	private Request currentRequest;
	
	/// <summary>
	/// 結果保持
	/// </summary>
	private string result;

	/// <summary>
	/// One queued entry: which player data to fetch, and the callbacks that receive the response
	/// text.
	/// </summary>
	public class Request
	{
		public APIManager.PlayerDatas dataType;
		public System.Action<string> onSucceedAction;
		public System.Action<string> onFailedAction;

		public Request(APIManager.PlayerDatas dataType, System.Action<string> onSucceedAction, System.Action<string> onFailedAction)
		{
			this.dataType = dataType;
			this.onSucceedAction = onSucceedAction;
			this.onFailedAction = onFailedAction;
		}
	}

	/// <summary>
	/// 送信処理が待機中かどうか
	/// </summary>
	public bool IsIdle
	{
		// Idle is the FSM state in which no request is in progress.
		get { return fsm.ActiveStateName.Equals("Idle"); }
	}

	/// <summary>
	/// ステートマシンを取得する
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		this.fsm = this.GetComponent<PlayMakerFSM>();
	}

	/// <summary>
	/// 送信データ（複数データをまとめて送信するときに）を適切な処理に振り分けて
	/// 処理を行う。
	/// onSucceedActionは処理が成功すると呼び出される。
	/// （失敗した場合はエラーを伴って呼び出される。）
	/// </summary>
	public void AddRequest(System.Action<string> onSucceedAction, System.Action<string> onFailedAction, params APIManager.PlayerDatas[] dataTypes)
	{
		// 2つ以上ならマルチコールで仕様のデータをまとめて送信する
		if (dataTypes.Length > 1)
		{
			// Two or more types skip the queue and go out as one MultiCall, whose callbacks
			// receive the raw combined response; an empty array does nothing.
			SingletonMonoBehaviour<APIManager>.Instance.MultiCall(
				SingletonMonoBehaviour<APIManager>.Instance.CreateMultiCallPlayerData(dataTypes), onSucceedAction, onFailedAction);
		}
		else if (dataTypes.Length == 1)
		{
			// A single type goes through the queue instead.
			AddRequest(dataTypes[0], onSucceedAction, onFailedAction);
		}
	}

	/// <summary>
	/// 送信データが単一のとき、もしくはマルチコール送信用に配列化されたとき。
	/// 指定の送信データに関する処理をキューに入れて、完了時にそれぞれ実行する。
	/// </summary>
	public void AddRequest(APIManager.PlayerDatas dataType, System.Action<string> onSucceedAction, System.Action<string> onFailedAction)
	{
		// リクエストデータセットに経過と終了条件を入れる
		queue.Enqueue(new Request(dataType, onSucceedAction, onFailedAction));

		// Only an idle FSM is started here. While it is busy, the new request waits until GO_NEXT
		// brings the FSM back to the count check.
		if (IsIdle) GoNext();
	}

	/// <summary>
	/// 待機状態に入ったときに、保持している結果・リクエスト・キューを破棄する
	/// </summary>
	private void OnIdle()
	{
		// Entering Idle drops the last result, the current request and any requests still queued.
		result = null;
		currentRequest = null;
		queue.Clear();
	}

	/// <summary>
	/// キューに実行待ちの処理があれば、リクエストを実行して親処理に戻す
	/// なければ終了
	/// </summary>
	private void OnCheckRequestCount()
	{
		if (queue.Count > 0)
		{
			// Stored here so that OnRequest, OnSuccess and OnFailed all work on the same request.
			currentRequest = queue.Dequeue();
			Positive();
		}
		else
		{
		    Negative();
            // User data is saved once the queue has been emptied.
            SingletonMonoBehaviour<UserDataManager>.Instance.Save();
        }
	}

	/// <summary>
	/// キュー内に処理が含まれていたとき。（親処理から呼ばれる）
	/// </summary>
	private void OnRequest()
	{
		System.Action<string> onComplete = (string success) => {
			// The response or error text is kept in result for OnSuccess or OnFailed.
			result = success;
			Positive();
		};
		
		System.Action<string> onFailed = (string error) => {
			result = error;
			Negative();
		};
		
		// 送信を行う
		SingletonMonoBehaviour<APIManager>.Instance.RequestPlayerData(
			currentRequest.dataType, onComplete, onFailed);
	}

	/// <summary>
	/// 送信失敗時の処理
	/// </summary>
	private void OnFailed()
	{
		// さらに失敗時に呼ばれるActionがあることを想定して、呼び出す
		if (currentRequest.onFailedAction != null) currentRequest.onFailedAction(result);

		// とりあえず、失敗してもキューは進める
		GoNext();
	}

	/// <summary>
	/// マルチコールの結果をパースしてローカルのデータに反映する。
	/// 1つでも失敗したレスポンスがあればfalseを返す。
	/// </summary>
	public bool ParsePlayerJsonData(string success, params APIManager.PlayerDatas[] requests)
	{
		Dictionary<string, object> map = Serializer.Deserialize(success) as Dictionary<string, object>;

		// contents.responses must be a list with one entry per element of requests, in the same
		// order; a missing key throws.
		Dictionary<string, object> contents = map["contents"] as Dictionary<string, object>;
		List<object> responses = contents["responses"] as List<object>;

		for (int i = 0; i < responses.Count; ++i)
		{
			Dictionary<string, object> response = responses[i] as Dictionary<string, object>;
			int httpStatusCode = int.Parse(response["http_code"].ToString());
			
			// Only 2xx codes are applied. At the first other code it returns false, and responses
			// before it stay applied, so codes 200, 404, 200 apply only the first.
			if (httpStatusCode >= 200 && httpStatusCode < 300)
			{
				UserDataSynchronize(response["contents"] as Dictionary<string, object>, requests[i]);
			}
			else
			{
				// マルチコールの情報のどこかで失敗したとき（1個でも失敗したら）
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// 送信成功時の処理
	/// </summary>
	private void OnSuccess()
	{
		// The stored text is parsed and applied to local data before the caller's success callback
		// receives the same text.
		Dictionary<string, object> json = Serializer.Deserialize(result) as Dictionary<string, object>;
		
		UserDataSynchronize(json, currentRequest.dataType);

		if (currentRequest.onSucceedAction != null)
		{
			currentRequest.onSucceedAction(result);
		}
		
		// キューの中を進める
		GoNext();
	}

	/// <summary>
	/// サーバーからのレスポンスをローカルのユーザーデータに反映する
	/// </summary>
	private void UserDataSynchronize (Dictionary<string, object> response, APIManager.PlayerDatas dataType)
	{
		// JSONの中を確認して、どんなデータが含まれているか（含まれていないか）を比較する
		// 足りないデータや、増えてるデータがあったら、JSONを見てローカルのデータに追加したり、
		// データを上書きする
		string msg = (response.ContainsKey("msg")) ? response["msg"].ToString() : null;
		// Each value is null when its key is missing.
		Dictionary<string, object> contents = (response.ContainsKey("contents")) ? response["contents"] as Dictionary<string, object> : null;

		int val;
		
		// A msg that is null or not an integer leaves val at 0, and the scalar cases below then
		// store 0.
		int.TryParse(msg, out val);
		
		switch (dataType)
		{
		// OTHERS changes nothing locally.
		case APIManager.PlayerDatas.OTHERS:
			// 未取得時は残しておく
			break;
			
		case APIManager.PlayerDatas.GACHA_POINT:
			SingletonMonoBehaviour<UserDataManager>.Instance.User.GachaPoint = val;
			break;
			
		case APIManager.PlayerDatas.MONEY:
			SingletonMonoBehaviour<UserDataManager>.Instance.User.Money = val;
			break;
			
		case APIManager.PlayerDatas.PLAY_POINT:
			SingletonMonoBehaviour<UserDataManager>.Instance.User.PlayPoint = val;
			break;
			
		case APIManager.PlayerDatas.ITEMS_MEMORY:
			SingletonMonoBehaviour<UserDataManager>.Instance.User.MemoryLimit = val;
			break;
			
		default:
			// Every other type needs msg to be present. A response whose msg contains "No Content"
			// leaves local data as it is.
			if (msg.Contains("No Content"))
			{
				// No contentのときには処理しない
			}
			else
			{
				// A nested contents object is unwrapped one level when present.
				if (contents.ContainsKey("contents")) contents = contents["contents"] as Dictionary<string, object>;
				
				// キャラクターやアイテムの場合はすべて初期化して、サーバーからの要求に合わせて作り替える。
				SingletonMonoBehaviour<UserDataManager>.Instance.Clear(dataType);

				// Each value under the keys is one entry's map. Types not listed in the switch
				// below still pass through Clear but add no entries.
				List<string> contentsKeys = new List<string>(contents.Keys);
				
				foreach (string content in contentsKeys)
				{
					Dictionary<string, object> contentMap = contents[content] as Dictionary<string, object>;

					switch (dataType)
					{
					case APIManager.PlayerDatas.CHARACTER:                                  
						SingletonMonoBehaviour<UserDataManager>.Instance.Character.Add(new TCharacter(contentMap));
						break;
						
					case APIManager.PlayerDatas.CUT_UNLOCK:
						SingletonMonoBehaviour<UserDataManager>.Instance.UnlockedCut.Add(new TUnlockedCut(contentMap));
						break;
						
					case APIManager.PlayerDatas.ITEM:
						SingletonMonoBehaviour<UserDataManager>.Instance.Items.Add(new TItem(contentMap));
						break;

					case APIManager.PlayerDatas.PLAYER_PHOTO:
						// Photo entries that aren't maps are skipped.
						if (contentMap != null)
						{
							SingletonMonoBehaviour<UserDataManager>.Instance.Photo.Add(new TPhoto(contentMap));
						}
						break;
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// キューに新しい送信処理があるか確認する状態に戻る
	/// </summary>
	private void GoNext()
	{
		// GO_NEXT returns the FSM to the queue check.
		fsm.SendEvent("GO_NEXT");
	}

	/// <summary>
	/// 次の処理へ進む
	/// </summary>
	private void Positive()
	{
		fsm.SendEvent("POSITIVE");
	}

	/// <summary>
	/// 失敗して先の処理へ進む（通信できないとき）
	/// </summary>
	private void Negative()
	{
		fsm.SendEvent("NEGATIVE");
	}
}
