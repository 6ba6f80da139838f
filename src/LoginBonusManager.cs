/*
 * Runs the login-bonus check as a chain of PlayMaker FSM events. Check starts it, and the On*
 * methods, which nothing in this class calls, each end by sending GO_NEXT, POSITIVE, NEGATIVE or
 * SKIP through the small sender methods at the bottom. OnConnect fetches the bonus JSON and
 * OnAlreadyCheck parses it into contents. OnShowLoginBonusWindow reads gachapoint and itemsetId
 * from contents for display, and OnSynchronized later applies those same fields, so the fields
 * carry data from one step to the next. OnFinish hands control back through onFinishedAction.
 */
using System.Collections.Generic;

public class LoginBonusManager : SingletonMonoBehaviour<LoginBonusManager>
{
	/// <summary>
	/// ログインボーナスの確認を管理するステートマシン
	/// </summary>
	private PlayMakerFSM fsm;

	/// <summary>
	/// ログインボーナスの確認が正常に完了、もしくは不要と判断されたときに呼ばれる処理
	/// </summary>
	public System.Action onFinishedAction;

	/// <summary>
	/// UIプレハブのフィールド
	/// </summary>
	public UnityEngine.GameObject windowPref;

	/// <summary>
	/// ログインチェック中に受け取ったリザルト
	/// </summary>
	private string json;

	/// <summary>
	/// ログインAPIのコンテンツ
	/// ログインボーナスがなかった場合は空で返ってくるため、nullを判定に使用する
	/// </summary>
	private Dictionary<string, object> contents;

	/// <summary>
	/// ログインボーナスで付与されるガチャポイント
	/// </summary>
	private int gachapoint;

	/// <summary>
	/// ログインボーナスで付与されるアイテムのID
	/// </summary>
	private int itemsetId;

	/// <summary>
	/// ログインチェック前提処理が完了しているか
	/// </summary>
	public bool IsReady
	{
		// Ready is the FSM state in which a new check may start; in any other state Check ignores
		// the call.
		get { return fsm.ActiveStateName.Equals("Ready"); }
	}

	/// <summary>
	/// ステートマシンを取得する
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		// The PlayMakerFSM must be on the same GameObject, since every event sender below goes
		// through this field.
		this.fsm = this.GetComponent<PlayMakerFSM>();
	}

	/// <summary>
	/// ログインチェックを行う
	/// </summary>
	/// <param name="onFinishedAction">ログインチェック（および付随する処理）が終了した時に呼ばれる処理</param>
	public void Check(System.Action onFinishedAction)
	{
		// A call made while a check is already running is dropped without storing its callback, so
		// that callback never runs.
		if (IsReady)
		{
			this.onFinishedAction = onFinishedAction;
			
			// 既にログインチェックを行っていた場合はネットワークを介さず
			// すぐにチェック処理を終了する
			if (SingletonMonoBehaviour<DateTimeManager>.Instance.IsLoginCheckOK)
			{
				fsm.SendEvent("SKIP");
			}
			else
			{
				GoNext();
			}
		}
	}

	/// <summary>
	/// サーバーに接続
	/// </summary>
	private void OnConnect()
	{
		SingletonMonoBehaviour<APIManager>.Instance.LoginBonusGet(
			(string success) =>
			{
				// The raw response is kept for OnAlreadyCheck, and only the day of the month is
				// recorded, so the 5th of two different months both store 5.
				json = success;
				SingletonMonoBehaviour<DateTimeManager>.Instance.LastLoginBonusDay = System.DateTime.Now.Day;
				Positive();
			}
		,
			(string error) =>
			{
				// Any API error sends NEGATIVE, and the error text is discarded.
				Negative();
			}
		);
	}

	/// <summary>
	/// ネットワークに接続できなかったときの処理
	/// </summary>
	private void OnConnectError()
	{
		// アラートを表示する
		SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenDoubleMessageWindow(
			"タイトルへ戻る",
			"タイトルへ戻ります\nよろしいですか？",
			() =>
			{
				// Choosing to return to the title sends POSITIVE and then disables touch input.
				Positive();

				SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
			},
			() =>
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
				// Declining sends NEGATIVE instead.
				Negative();
			},
			"はい",
			"いいえ");
	}

	/// <summary>
	/// ネットワークから正常なレスポンスが帰ってこなかったときの処理
	/// </summary>
	private void OnResponseError()
	{
		// A bad response leaves the check by loading the Title scene, and no event is sent to the
		// FSM here.
		SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel(Common.SceneName.Title);
	}

	/// <summary>
	/// サーバーから予定値が帰ってきたので本チェックを行う
	/// </summary>
	private void OnAlreadyCheck()
	{
		// サーバーから帰ってきたチェック結果をパースして
		// ログインボーナスを獲得させる
		Dictionary<string, object> json = Serializer.Deserialize(this.json) as Dictionary<string, object>;

		int status;
		
		// ボーナスがなければ、次へ進む
		if (json.ContainsKey("status"))
		{
			// A status that does not parse leaves status at 0, so "abc" is handled the same as a
			// missing status.
			int.TryParse(json["status"].ToString(), out status);
            
		}
		else
		{
			status = 0;
		}
		// Only a positive status such as 1 counts as a bonus day; the stored fan photo and tweet
		// IDs are then cleared and saved before contents is inspected.
		if (status > 0)
		{
            SingletonMonoBehaviour<UserDataManager>.Instance.User.FanPhotoId.Clear();
            SingletonMonoBehaviour<UserDataManager>.Instance.User.TweetId.Clear();
            SingletonMonoBehaviour<UserDataManager>.Instance.Save();
            // Reset so that a payload left from an earlier check cannot be reused when this
            // response has none.
            contents = null;

			if (json.ContainsKey("contents"))
			{
				contents = json["contents"] as Dictionary<string, object>;
			}

			// ガチャポイントとアイテムがもらえれば、獲得ウインドウへ進む
			// nullならログインチェックボーナスなし
			if (contents != null)
			{
				// A bonus payload sends NEGATIVE, and every other case sends POSITIVE, including a
				// status of 0 or below.
				Negative();
			}
			else
			{
				Positive();
			}
		}
		else
		{
			Positive();
		}
	}

	/// <summary>
	/// ログインボーナス獲得ウインドウの表示
	/// </summary>
	private void OnShowLoginBonusWindow()
	{
		// Both fields are reset so that keys missing from contents count as 0. contents must be
		// non-null here, and int.Parse throws on any value that isn't a whole number.
		gachapoint = 0;
		itemsetId = 0;
		int totalcount = 0;
		
		if (contents.ContainsKey("gacha_point"))
		{
			gachapoint = int.Parse(contents["gacha_point"].ToString());
		}
		
		if (contents.ContainsKey("item_set_id"))
		{
			itemsetId = int.Parse(contents["item_set_id"].ToString());
		}

		if (contents.ContainsKey("bonus_count"))
		{
			totalcount = int.Parse(contents["bonus_count"].ToString());
		}

		LoginBonusWindow window = SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.SetMessageWindow<LoginBonusWindow>(windowPref);
		// GoNext is the window's click callback, so the FSM moves on only after the player taps
		// the window.
		window.SetInfo(itemsetId, gachapoint, totalcount, GoNext);
	}

	/// <summary>
	/// ガチャポイント・アイテムの同期を行う
	/// </summary>
	private void OnSynchronized()
	{
		// The points are added to local user data before any server sync.
		SingletonMonoBehaviour<UserDataManager>.Instance.User.GachaPoint += gachapoint;

		MItemSet itemset = MItemSet.Find(obj => obj.Id == itemsetId);
		
		// An item set flagged as new goes through a queued ITEM sync, with the string overloads of
		// Positive and Negative as its callbacks. Otherwise the items are granted locally, or
		// nothing is granted when itemsetId matches no set.
		if (itemset != null && itemset.IsNewItem)
		{
			SingletonMonoBehaviour<PlayerDataSynchronizer>.Instance.AddRequest(APIManager.PlayerDatas.ITEM, Positive, Negative);
		}
		else
		{
			if (itemset != null) itemset.GainItems();
			Positive();
		}
		
		// Save runs as soon as the request is queued, before its result arrives.
		SingletonMonoBehaviour<UserDataManager>.Instance.Save();
	}

	/// <summary>
	/// ログインボーナスの確認処理を終了する
	/// </summary>
	private void OnFinish()
	{
		if (onFinishedAction != null) onFinishedAction();
		// Cleared after the call, so one Check runs its callback at most once.
		onFinishedAction = null;
	}

	/// <summary>
	/// 追加情報なしで次へ進む
	/// </summary>
	private void GoNext()
	{
		fsm.SendEvent("GO_NEXT");
	}

	/// <summary>
	/// 次へ進む
	/// </summary>
	private void Positive()
	{
		fsm.SendEvent("POSITIVE");
	}

	/// <summary>
	/// 引数にテキストが必ずあると考えてPositiveを実行する
	/// FSMでParam指定しないときは引数なしで処理が走る（Param指定時はステートの引数が謎挙動する不具合あり）が
	/// onCompleteやonFailedなどのActionは引数を取ることが想定されているため
	/// ここでオーバーロードで引数ありメソッドを実装して、引数なしで呼ばれることをさける
	/// </summary>
	private void Positive(string text)
	{
		Positive();
	}

	/// <summary>
	/// エラーを伴い次へ進む
	/// </summary>
	private void Negative()
	{
		fsm.SendEvent("NEGATIVE");
	}

	/// <summary>
	/// エラーを伴い次へ進む（引数なしに吸収される分には問題ないので、引数ありで吸収）
	/// </summary>
	private void Negative(string text)
	{
		Negative();
	}
}
