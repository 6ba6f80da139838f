/*
 * Drives the present-giving scene, in which the player gives a present item to a character and
 * watches its intimacy gauge rise. A PlayMakerFSM owns the flow; each On* state method does its
 * work and then moves the machine on through GoNext, Positive or Negative. Data flows in this
 * order: the confirm step works out the expected points and messages, the server call sets the
 * final points, then result effects and messages play and Update animates the gauge toward
 * afterIntimacyPoint. The last steps commit the values to the character and branch on level-up,
 * newly unlocked characters or a title-return error. Tutorial helpers can replace or block several
 * of these steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// プレゼント選択シーンクラス.
/// </summary>
public class ModelPresentScene : BaseSceneObject {

	/// <summary>
	/// Filled from the server reply in OnConnect and cleared on every successful call, so
	/// OnCheckUnlocked and the unlock window only ever see the latest present's results.
	/// </summary>
	private List<int> unlockedCharacterIds = new List<int>();
    //分析用
    private int _good_count;
    /// <summary>
    /// Counts of good, normal and bad presents given during this visit, reported together by
    /// EndAnalyize.
    /// </summary>
    private int _normal_count;
    private int _bad_count;
    /// <summary>
    /// These two hold the point and level captured by InitAnalyze when the scene starts, not
    /// running deltas.
    /// </summary>
    private int _intimacy_point_up;
    private int _intimacy_level_up;
    
    /// <summary>
    /// Must run after CurrentIntimacyPoint and CurrentIntimacyLevel are first set in OnInitObject,
    /// because it snapshots them.
    /// </summary>
    private void InitAnalyze()
    {
        _good_count = 0;
        _normal_count = 0;
        _bad_count = 0;
        _intimacy_point_up = CurrentIntimacyPoint;
        _intimacy_level_up = CurrentIntimacyLevel;
    }
    
    /// <summary>
    /// Called both on the normal back path and on the return to title, so the stats are sent
    /// whichever way the scene ends.
    /// </summary>
    private void EndAnalyize()
    {
        SingletonMonoBehaviour<AnalysisManager>.Instance.PresentEnd(character.Master, _intimacy_level_up, _intimacy_point_up, _good_count, _normal_count, _bad_count, ModelSceneManager.Instance._SceneStayTime);
    }
	/// <summary>シーンのBGM取得.</summary>
	override protected SoundManager.BGMPath SceneBGM {
		get { return SoundManager.BGMPath.PRESENT; }
	}
	
	/// <summary>戻る可否.</summary>
	override public bool IsBackEnable { get { return IsReady; } }

	/// <summary>準備完了かどうか.</summary>
	bool IsReady {
		// Ready is the idle state in which the player may pick a present or go back; IsBackEnable
		// and both button handlers depend on it.
		get { return fsm.ActiveStateName.Equals("Ready"); }
	}

	/// <summary>メッセージ表示中かどうか.</summary>
	bool IsShowMessage {
		get { return fsm.ActiveStateName.Equals("ShowMessage"); }
	}

	/// <summary>ゲージ増加中かどうか.</summary>
	bool IsAddGauge {
		// Update checks this every frame to decide whether the gauge should keep moving.
		get { return fsm.ActiveStateName.Equals("AddGauge"); }
	}
	
	/// <summary>ステートマシーン.</summary>
	private PlayMakerFSM fsm;

    /// <summary>メッセージウィンドウPrefab.</summary>
    public GameObject messageWindowPrefab;

    /// <summary>プレゼント一覧PrefabPrefab.</summary>
    public GameObject presentWindowPrefab;

    /// <summary>プレゼント確認PrefabPrefab.</summary>
    public GameObject presentConfirmWindowPrefab;

	/// <summary>親密度ゲージスプライト.</summary>
	public UISprite imgGauge;

	/// <summary>親密度レベルラベル.</summary>
	public UILabel lblLevel;

	/// <summary>親密度パーセンテージラベル.</summary>
	public UILabel lblPercent;

	/// <summary>キャラクターモデル.</summary>
	public UIModel model;
	
	/// <summary>表示キャラクターID.</summary>
	private int characterId;

	/// <summary>表示キャラクター.</summary>
	private TCharacter character;

	/// <summary>表示キャラクター設定パーツマスター.</summary>
	private MParts parts;

	/// <summary>プレゼントリアクションメッセージ.</summary>
	private List<MMessagePresent> messages;

	/// <summary>全般プレゼントメッセージ.</summary>
	private List<MMessagePresent> generalMessages;

	/// <summary>プレゼント対象アイテム.</summary>
	private TItem present;

	/// <summary>入っているメッセージ.</summary>
	private UIMessageWindow window;

	/// <summary>プレゼントマスター情報.</summary>
	private MPresent presentMaster;
	
	/// <summary>背景スプライト.</summary>
	public UITexture imgBackground;

	/// <summary>結果演出スプライト.</summary>
	public UITexture imgResultAnimation;

	/// <summary>プレゼント前のキャラ親密度ポイント.</summary>
	private int beforeIntimacyPoint;

	/// <summary>プレゼント後のキャラ親密度ポイント.</summary>
	private int afterIntimacyPoint;

	/// <summary>プレゼント前の親密度ランク.</summary>
	private int beforeIntimacyLevel;

	/// <summary>プレゼント後の親密度ランク.</summary>
	private int afterIntimacyLevel;
	
	/// <summary>現在の親密度ランク.</summary>
	private MIntimacyLevel currentLevel;

	/// <summary>SE.</summary>
	public LoopSE lse;

	/// <summary>現在の親密度ポイント.</summary>
	private int currentIntimacyPoint;
	
	/// <summary>現在の親密度ポイント.</summary>
	private int CurrentIntimacyPoint {
		// The setter also redraws the gauge and percentage, and it can move currentLevel up, so
		// currentLevel must be assigned before the first write.
		get { return currentIntimacyPoint; }
		set {
			currentIntimacyPoint = value;
			float per = 0f;
			// Below the next level's threshold, the fill is whatever AddIntimacyPoint returns for
			// the value, divided by the level span NextIntimacyPoint.
			if (value < currentLevel.IntimacyPoint + currentLevel.NextIntimacyPoint) {
				per = currentLevel.AddIntimacyPoint(value) / (float)currentLevel.NextIntimacyPoint;
			} else {
				// At or past the threshold, this moves to the next level row for this character,
				// so a single assignment advances at most one level.
				currentLevel = MIntimacyLevel.Find(obj => obj.IntimacyLevel == currentLevel.IntimacyLevel + 1 && obj.CharacterId == characterId);
				if (currentLevel == null) {
					// When no higher row exists, this falls back to the last level row, which
					// keeps the fill computation from hitting a null level.
					currentLevel = MIntimacyLevel.GetLastData(characterId);
				}
                per = currentLevel.AddIntimacyPoint(value) / (float)currentLevel.NextIntimacyPoint;
                CurrentIntimacyLevel = currentLevel.IntimacyLevel;
			}
			imgGauge.fillAmount = per;
			if (per < 1f) {
				// For example, a fill of 0.456 rounds to 46 and shows as "046%"; a fill of 1 or
				// more shows "MAX" instead.
				lblPercent.text = string.Format("{0:D3}%", Mathf.RoundToInt(per * 100f));
			} else {
				lblPercent.text = "MAX";
			}
		}
	}

	/// <summary>現在の親密度ランク.</summary>
	private int currentIntimacyLevel;
	
	/// <summary>現在の親密度ランク.</summary>
	private int CurrentIntimacyLevel {
		get { return currentIntimacyLevel; }
		set {
			currentIntimacyLevel = value;
			// Zero-padded to two digits, so level 3 shows as "03".
			lblLevel.text = string.Format("{0:D2}", value);
		}
	}

    /// <summary>前回再生された声id.</summary>
    private int beforeVoiceId = -1;

	void Awake() {
		fsm = GetComponent<PlayMakerFSM>();

        //chuto
        TutorialSetting();
	}

	void Update() {
		// The gauge moves only while in the AddGauge state and while the target has not been
		// reached; a tap-skip or OnCheckLevelUp ends it early.
		if (IsAddGauge && CurrentIntimacyPoint != afterIntimacyPoint) {
			// This local copy shadows the field currentLevel, which is why the next lines use
			// this.currentLevel for the level row.
			int currentLevel = CurrentIntimacyLevel;
			// The step size is the larger of 1% of the total gain and 1% of the current level's
			// span, with a minimum of 1. For example, a gain from 200 to 1200 with a span of 500
			// gives max(10, 5) = 10 points per frame.
			int add = Mathf.Max((afterIntimacyPoint - beforeIntimacyPoint) / 100, 1);
			add = Mathf.Max(add, this.currentLevel.NextIntimacyPoint / 100);
			// The final step is trimmed to land exactly on the target; once there, the state machine
			// is advanced in the same frame so the gauge stops adding.
			if (add + CurrentIntimacyPoint >= afterIntimacyPoint) {
				add = afterIntimacyPoint - CurrentIntimacyPoint;
			}
			CurrentIntimacyPoint += add;
			if (CurrentIntimacyPoint == afterIntimacyPoint) {
				GoNext();
			}
			
			// The setter may have changed level during this step; comparing against the snapshot
			// taken before the step plays the level-up sound and circle burst once per level
			// crossed.
			if (currentLevel < CurrentIntimacyLevel) {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.PRESENT);
				var circles = new List<UICircle.Param>();
				circles.Add(new UICircle.Param(176f, 382f));
				circles.Add(new UICircle.Param(176f, 382f));
				circles.Add(new UICircle.Param(176f, 382f));
				ModelSceneManager.Instance.SetCircle(0.15f, circles.ToArray());
			}
		}
	}

	// ==========================================================
	// 状態遷移関数群
	// ==========================================================

	/// <summary>初期化.</summary>
	void OnInitObject() {
		// ヘッダー初期化
		SingletonMonoBehaviour<Header>.Instance.IsBackEnable = true;
		SingletonMonoBehaviour<Header>.Instance.IsNormal = false;
		SingletonMonoBehaviour<Header>.Instance.SetHeader(Header.HeaderText.PRESENT);
		SingletonMonoBehaviour<Header>.Instance.Refresh();
		SingletonMonoBehaviour<Header>.Instance.Show();
		
		// 情報取得
		characterId = int.Parse(args["character_id"].ToString());
		character = SingletonMonoBehaviour<UserDataManager>.Instance.Character.Find(obj => obj.CharacterId == characterId);
		parts = (MParts)args["default_parts"];
		// currentLevel must be set before CurrentIntimacyPoint below, because that setter reads
		// it.
		currentLevel = MIntimacyLevel.Find(obj => obj.IntimacyLevel == character.IntimacyLevel && obj.CharacterId == characterId);
		generalMessages = (List<MMessagePresent>)args["general_message"];
		CurrentIntimacyLevel = character.IntimacyLevel;
		CurrentIntimacyPoint = character.IntimacyPoint;
		
		// アバター設定
		model.SetInfo(parts, false, false);
		model.EyeParam = 1;
		model.EyeAnim = 1;
		model.SetEyeAnimation(true, 1.5f, 0.15f);
		SingletonMonoBehaviour<TextureManager>.Instance.LoadBackground("bg_park", delegate(Texture2D tex) {
			imgBackground.mainTexture = tex;
		});
        // Placed after the intimacy setters so the analysis snapshot holds the starting values.
        InitAnalyze();
		GoNext();
	}
	
	/// <summary>ゲーム開始演出.</summary>
	IEnumerator OnStartAnimation() {
		SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
		// メッセージ設定
		var messages = new List<UIMessageWindow.Message>();
		// Only general messages flagged as start messages are played, grouped by GetGroupMessage.
		var startMessages = generalMessages.FindAll(obj => obj.IsPresentStartMessage);
		foreach (var message in MMessagePresent.GetGroupMessage(startMessages)) {
			messages.Add(new UIMessageWindow.Message(message, false));
		}
		yield return StartCoroutine(ShowWindow(messages));
		GoNext();
	}
	
	/// <summary>準備.</summary>
	void OnReady() {
		// Resets the model to the parts of the first start message each time the scene returns to
		// Ready. When TutorialEvent returns true, the method stops there.
		MMessagePresent message = generalMessages.Find(obj => obj.IsPresentStartMessage);
		model.SetInfo(message.Parts);
        if(TutorialEvent("OnReady")){
            return;
        }
    }

    
	/// <summary>終了処理.</summary>
	IEnumerator OnBackAnimation() {
	    // Stats are sent before the farewell messages play.
	    EndAnalyize();
		// メッセージ設定
		var messages = new List<UIMessageWindow.Message>();
		var endMessages = generalMessages.FindAll(obj => obj.IsPresentEndMessage);
		foreach (var message in MMessagePresent.GetGroupMessage(endMessages)) {
			messages.Add(new UIMessageWindow.Message(message, false));
		}
		yield return StartCoroutine(ShowWindow(messages));
		GoNext();
	}
	
	/// <summary>戻る.</summary>
	void OnBack() {
        if(TutorialEvent("OnBack")){
        }
		// Releases the character textures listed by the caller and the present texture folder
		// before returning one scene back and saving user data.
		var currentTextures = (List<string>)args["all_keys"];
		model.Release();
		SingletonMonoBehaviour<TextureManager>.Instance.RemoveCharacter(currentTextures.ToArray());
		SingletonMonoBehaviour<TextureManager>.Instance.Remove(TextureManager.PATH + TextureManager.PRESENT_PATH);
		SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
		ModelSceneManager.Instance.Back(1);
		SingletonMonoBehaviour<UserDataManager>.Instance.Save();
	}

	// ==========================================================
	// ボタンイベント関数群
	// ==========================================================
	
	/// <summary>プレゼント選択ボタン.</summary>
	void OnClickPresentButton() {
		// Clicks are ignored outside the Ready state so a present cannot be chosen while an
		// animation or message is running.
		if (IsReady == false) {
			return;
		}
        if(TutorialEvent("OnClickPresentButton")){
            return;
        }
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
        // Only owned items whose master type is "present" are offered. An empty list shows a
        // notice and leaves the state unchanged.
        var items = SingletonMonoBehaviour<UserDataManager>.Instance.Items.FindAll(obj => obj.ItemNum > 0 && obj.Master.ItemType == "present");
        if (items == null || items.Count == 0) {
            ModelSceneManager.Instance.OpenSingleMessageWindow("プレゼントなし", "プレゼントできるアイテムを持っていません",
                                                               () => {
                                                                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
													}, "OK");
			return;
		}
		// A character already at max level cannot receive presents.
		if (character.IsMaxLevel) {
			ModelSceneManager.Instance.OpenSingleMessageWindow("レベル上限", "既に信頼レベルは最大値に達しています",
			                                                  () => {
                                                                  SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
			                                                  }, "OK");
			return;
		}
		// プレゼント選択ウィンドウ表示
		var window = ModelSceneManager.Instance.SetMessageWindow<PresentSelectWindow>(presentWindowPrefab);
		// The selection window calls OnSelectPresentButton on this object by name when an item is
		// picked.
		window.SetInfo(gameObject, "OnSelectPresentButton");
	}

	/// <summary>プレゼントアイテムボタン.</summary>
	void OnSelectPresentButton (UIPresentButton btn) {
		// The chosen item is stored for OnConfirmPresent, OnConnect and the analysis calls that
		// follow.
		present = btn.item;
		GoNext();
	}
	
	/// <summary>プレゼント準備.</summary>
	void OnConfirmPresent() {
		// マスターデータ設定
		presentMaster = MPresent.Find(obj => obj.CharacterId == character.CharacterId && obj.ItemId == present.ItemId);
		beforeIntimacyPoint = character.IntimacyPoint;
		beforeIntimacyLevel = character.IntimacyLevel;
		afterIntimacyPoint = beforeIntimacyPoint;
		// The expected gain is ItemValue scaled by the present row's percentage. For example,
		// ItemValue 200 with IntimacyPoint 150 adds round(200 × 1.5) = 300.
		afterIntimacyPoint += Mathf.RoundToInt(present.Master.ItemValue * (presentMaster.IntimacyPoint / 100f));
		// Among this character's level rows whose threshold is at or below the new total, the one
		// with the highest level becomes the predicted result.
		var levels = MIntimacyLevel.FindAll(obj => obj.CharacterId == characterId && obj.IntimacyPoint <= afterIntimacyPoint);
		levels.Sort((x, y) => y.IntimacyLevel - x.IntimacyLevel); // 降順
		MIntimacyLevel maxLevel = null;
		if (levels.Count > 0) {
			maxLevel = levels[0];
		}
		// If no row qualifies, the last level row is used and the points are set to that row's
		// threshold.
		if (maxLevel == null) {
			maxLevel = MIntimacyLevel.GetLastData(characterId);
			afterIntimacyPoint = maxLevel.IntimacyPoint;
		}
		afterIntimacyLevel = maxLevel.IntimacyLevel;
        // Present-specific lines whose voice matches the one just played are left out, so the same
        // voice does not play twice in a row.
        messages = MMessagePresent.FindAll(obj => obj.PresentId == presentMaster.Id && obj.VoiceId != beforeVoiceId);
		
		// メッセージ設定
		if (messages.Count < 1) {
			if (presentMaster.IsGood) {
				messages = generalMessages.FindAll(obj => obj.IsPresentGoodMessage);
			} else if (presentMaster.IsNormal) {
				messages = generalMessages.FindAll(obj => obj.IsPresentNormalMessage);
			} else {
                messages = generalMessages.FindAll(obj => obj.IsPresentBadMessage);
			}
		}
        messages = MMessagePresent.GetGroupMessage(messages);
		// プレゼント確認ウィンドウ表示
		var window = ModelSceneManager.Instance.SetMessageWindow<PresentConfirmWindow>(presentConfirmWindowPrefab);
		// Confirming sends POSITIVE so the state machine goes on to OnConnect; cancelling sends
		// NEGATIVE.
		window.SetInfo(present, new System.Action(() => { Positive(); }),
		new System.Action(() => { Negative(); }));
	}

	/// <summary>プレゼント通信.</summary>
	void OnConnect() {
        // When TutorialEvent returns true, the server call is skipped.
        if(TutorialEvent("OnConnect")){
            return;
        }
		SingletonMonoBehaviour<APIManager>.Instance.ActionPresentUse(presentMaster.Id,
		                                                             (string success) => {
            var results = Serializer.Deserialize(success) as Dictionary<string, object>;
            var contents = results["contents"] as Dictionary<string, object>;
			unlockedCharacterIds.Clear();
			if (contents.ContainsKey("unlocked_characters")) {
                var characters = contents["unlocked_characters"] as List<object>;
                foreach (var data in characters) {
					unlockedCharacterIds.Add(int.Parse(data.ToString()));
				}
			}
			if (contents.ContainsKey("intimacy_point")) {
			    // A point total sent by the server replaces the locally predicted
			    // afterIntimacyPoint. afterIntimacyLevel keeps the value worked out in
			    // OnConfirmPresent.
			    afterIntimacyPoint = Mathf.RoundToInt(float.Parse(contents["intimacy_point"].ToString()));
            }
            //Analyze
			SingletonMonoBehaviour<AnalysisManager>.Instance.ConsumeItem(present, name);
            SingletonMonoBehaviour<AnalysisManager>.Instance.DoPresent(this.present.Master, afterIntimacyPoint - beforeIntimacyPoint, this.presentMaster, character.Master);
            // The else branch here counts normal presents. In OnConfirmPresent, by contrast, the
            // fallback branch covers bad ones.
            if (presentMaster.IsGood)
            {
                _good_count++;
            }else if (presentMaster.IsBad)
            {
                _bad_count++;
            }else
            {
                _normal_count++;
            }
			// The local item count is lowered only after a successful reply. On error, NEGATIVE is
			// sent and nothing is changed.
			present.ItemNum--;
			Positive();
		}, (string error) => {
			Negative();
		});
	}
	
	/// <summary>プレゼント結果演出.</summary>
	IEnumerator OnShowResultEffect() {
		// 演出を再生する
		int color = 0;
        // Normal is the default sound; good and bad presents switch the sound, the circle colour
        // (1 or 2, otherwise 0) and the banner texture.
        SoundManager.SEPath se = SoundManager.SEPath.PRESENT_NORMAL;
		string path;
		if (presentMaster.IsGood) {
			color = 1;
            se = SoundManager.SEPath.PRESENT_GOOD;
			path = "present_result_nice";
		} else if (presentMaster.IsBad) {
			color = 2;
            se = SoundManager.SEPath.PRESENT_BAD;
			path = "present_result_bad";
		} else {
			path = "present_result_normal";
		}
		ModelSceneManager.Instance.SetCircle(0f, 0f, 5, 0.15f, color, se, true);
		// After a short pause for the circles, the banner loads. The coroutine waits for loading
		// to finish, then holds for 2.5 seconds before going on.
		yield return new WaitForSeconds(0.25f);
		SingletonMonoBehaviour<TextureManager>.Instance.LoadPresent(path, delegate(Texture2D tex) {
			ModelSceneManager.Instance.SlideTexture(tex, 640, 200, 1.5f, SoundManager.SEPath.NONE);
		});
		while (SingletonMonoBehaviour<TextureManager>.Instance.IsLoading) {
			yield return null;
		}
		yield return new WaitForSeconds(2.5f);
        GoNext();
	}
	
	/// <summary>プレゼントメッセージ表示.</summary>
	IEnumerator OnShowMessage() {
		// 表情を出す
		UIFace.State state = UIFace.State.NORMAL;
		// The face shown matches the present's rating: NICE, BAD or NORMAL.
		if (presentMaster.IsGood) {
			state = UIFace.State.NICE;
		} else if (presentMaster.IsBad) {
			state = UIFace.State.BAD;
		}
		UIFace face = ModelSceneManager.Instance.ShowFace(character.Master, state);
		// メッセージを設定する
		var messages = new List<UIMessageWindow.Message>();
		// Uses the messages field prepared in OnConfirmPresent, not the local list of the same
		// name.
		foreach (var message in this.messages) {
			messages.Add(new UIMessageWindow.Message(message, false));
		}
		// 表情を待ってからメッセージを出す
		while (face != null && !face.IsOpen) {
			yield return null;
		}
		yield return StartCoroutine(ShowWindow(messages));
		face.Close();
		GoNext();
	}
	
	/// <summary>ゲージ増加.</summary>
	void OnAddGauge() {
        // SE
        lse = SingletonMonoBehaviour<SoundManager>.Instance.LoopSE(SoundManager.SEPath.GAUGE_ADD);
        if (lse != null) {
            lse.SetPitch(3f, 2f);
        }
		// タッチ制御
		SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
		// With touch disabled, a tap runs this action, which skips the animation by moving on
		// while still in AddGauge. The state check stops it firing a second time after Update has
		// already advanced.
		SingletonMonoBehaviour<TouchManager>.Instance.disableTouchedAction = delegate() {
			if (IsAddGauge) {
				GoNext();
			}
		};
	}
	
	/// <summary>レベルアップチェック.</summary>
	void OnCheckLevelUp() {
        // The loop sound is stopped here whether the gauge finished on its own or was skipped.
        if (lse != null) {
            Destroy(lse.gameObject);
            lse = null;
        }
		SingletonMonoBehaviour<TouchManager>.Instance.disableTouchedAction = null;
		// Moving the gauge straight to the target covers a skipped animation. The final values are
		// then written into the character data.
		CurrentIntimacyPoint = afterIntimacyPoint;
		character.IntimacyPoint = afterIntimacyPoint;
		character.IntimacyLevel = afterIntimacyLevel;
		// The level is compared with the value from before the present: a higher level goes on to
		// the level-up banner, otherwise touch is re-enabled and the flow goes on.
		if (afterIntimacyLevel > beforeIntimacyLevel) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.GAUGE_MAX);
            Positive();
		} else {
            Negative();
			SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
		}
	}

	/// <summary>レベルアップ待ち.</summary>
	IEnumerator OnLevelUpWait() {
		// バナーを出す
		string path = TextureManager.PATH + "Common/alert_levelup";
		SingletonMonoBehaviour<TextureManager>.Instance.Load(path, delegate(Texture2D tex) {
			ModelSceneManager.Instance.SlideTexture(tex, 640, 200, 1.5f, SoundManager.SEPath.NONE);
		});
		// Waits 2.5 seconds for the level-up banner to slide before the face appears.
		yield return new WaitForSeconds(2.5f);
		// 表情を出す
		UIFace face = ModelSceneManager.Instance.ShowFace(character.Master, UIFace.State.NICE);
		while (face != null && !face.IsOpen) {
			yield return null;
		}
		// レベルアップメッセージを設定
		var timer = Time.realtimeSinceStartup;
		var messages = new List<UIMessageWindow.Message>();
		var levelUpMessage = generalMessages.FindAll(obj => obj.IsPresentLevelUpMessage);
		foreach (var message in MMessagePresent.GetGroupMessage(levelUpMessage)) {
			messages.Add(new UIMessageWindow.Message(message, false));
		}
		yield return StartCoroutine(ShowWindow(messages));
		face.Close();
		// 待機時間
		while (Time.realtimeSinceStartup - timer < 2f) {
			yield return null;
		}
		GoNext();
	}

	/// <summary>キャラクター解放チェック.</summary>
	void OnCheckUnlocked() {
		// Any character unlocked by the last server reply leads to the unlock window; otherwise
		// touch is re-enabled.
		if (unlockedCharacterIds.Count > 0) {
			Positive();
		} else {
			Negative();
			SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
		}
	}
	
	/// <summary>ユーザーデータ同期.</summary>
	void OnSynchronized() {
        // Requests a character data sync. Success maps to POSITIVE and failure to NEGATIVE through
        // ConnectOK and ConnectNG.
        SingletonMonoBehaviour<PlayerDataSynchronizer>.Instance
            .AddRequest(APIManager.PlayerDatas.CHARACTER, ConnectOK, ConnectNG);
	}

	/// <summary>タイトルに戻るか確認.</summary>
	void OnConfirmBackToTitle() {
		// Touch is enabled so the player can answer. "Yes" sends POSITIVE, going on to
		// OnBackToTitle, and "No" sends NEGATIVE.
		SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
		string title = "データロードエラー";
		string message = "データの読み込みに失敗しました\nタイトルに戻りますがよろしいですか？";
        ModelSceneManager.Instance.OpenDoubleMessageWindow(title, message,
		                                                  delegate() {
                                                            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
															Positive();
														},
		                                                  delegate() {
                                                            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
															Negative();
														},
		                                                  "はい", "いいえ");
	}

	/// <summary>タイトルに戻る.</summary>
	void OnBackToTitle() {
        // Touch is disabled before the title scene loads, and the stats are still sent from here.
        SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel("Title");
        EndAnalyize();
	}

	/// <summary>解放されたキャラクターのウィンドウを表示する.</summary>
	void OnShowUnlockedCharacterWindow() {
		SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
		string title = "キャラクター解放";
		string message = "新たなキャラクターが解放されました\n";
		// Looks up the master data of each unlocked id and lists their names, one per line. This
		// loop variable shadows the character field.
		var characters = MCharacter.FindAll(obj => unlockedCharacterIds.Contains(obj.Id));
		foreach (var character in characters) {
			message += "\n・" + character.CharacterName;
		}
        ModelSceneManager.Instance.OpenSingleMessageWindow(title, message, delegate() {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
			GoNext();
		}, "OK");
	}
    
	// ==========================================================
	// その他の関数群
	// ==========================================================

	/// <summary>共通処理：ヘッダー戻るボタン.</summary>
	override public void OnClickHeaderBackButton(){
		// Only in Ready does the back button ask for confirmation; the GO_BACK event is sent only
		// after "Yes".
		if (IsReady) {
            if(TutorialEvent("OnClickHeaderBackButton")){
                return;
            }
            
			ModelSceneManager.Instance.OpenDoubleMessageWindow("戻る", "直前の画面に戻ります\nよろしいですか？", 
                                                               delegate(){
                                                                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                                                                    fsm.SendEvent("GO_BACK");
                                                               }, delegate(){
                                                                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
                                                                }, "はい", "いいえ");
		}
    }

	/// <summary>次に進める.</summary>
	void GoNext() {
		// The three helpers send the state machine's transition events. Each state chooses which
		// of these it reacts to.
		fsm.SendEvent("GO_NEXT");
	}
	
	/// <summary>次に進める.</summary>
	void Positive() {
		fsm.SendEvent("POSITIVE");
	}
	
	/// <summary>次に進める.</summary>
	void Negative() {
		fsm.SendEvent("NEGATIVE");
	}

	/// <summary>通信成功.</summary>
	void ConnectOK(string success) {
		Positive();
	}
	
	/// <summary>通信失敗.</summary>
	void ConnectNG(string error) {
		Negative();
	}
	
	/// <summary>メッセージ表示.</summary>
	IEnumerator ShowWindow(List<UIMessageWindow.Message> messages) {
		// ウィンドウを出す
		GameObject obj = NGUITools.AddChild(ModelSceneManager.Instance.topPanel.gameObject, messageWindowPrefab);
		window = obj.GetComponent<UIMessageWindow>();
        window.Model = model;
		window.transform.localPosition = new Vector3(0f, -280f);
		model.SetInfo(MParts.Find(pObj => pObj.Id == messages[0].parts), true);
		window.AddMessage(messages[0]);
        // The voice of each message shown is recorded, so after the loop beforeVoiceId holds the
        // voice of the last one.
        beforeVoiceId = messages[0].voice;
		for (int i = 1; i < messages.Count; i++) {
			// Each later message is added only once the window is waiting on a voice. The model's
			// parts change after that voice ends, so each expression follows its line.
			while (window.IsWaitVoice == false) {
				yield return null;
			}
			window.AddMessage(messages[i]);
            beforeVoiceId = messages[i].voice;
			while (window.IsWaitVoice) {
				yield return null;
			}
			model.SetInfo(MParts.Find(pObj => pObj.Id == messages[i].parts), true);
		}
		// The coroutine ends when the window object is destroyed, which is Unity's null for a
		// destroyed object, so callers resume only after the player closes it.
		while (window != null) {
			yield return null;
		}
	}

    #region Tutorial
    public enum TutorialStep
    {
        COMING,
        AFTER_PRESENT,
    }
    /// <summary>
    /// Starts at COMING, the enum's default, and is set to AFTER_PRESENT only by _OnConnect.
    /// </summary>
    TutorialStep tutorialStep;
    void TutorialSetting()
    {
        if (SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial) {
        }
        
    }
    /// <summary>
    /// Each helper below returns false for any other method name, so it acts only for the step it
    /// is named after.
    /// </summary>
    bool _OnReady(string methodName)
    {
        if(methodName != "OnReady"){
            return false;
        }
        // Before the present, message 42 plays and the arrow points at the present button. After
        // it, message 43 plays and the arrow points at the back button.
        if(tutorialStep == TutorialStep.COMING)
        {
            SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow();
            var window = SingletonMonoBehaviour<TutorialManager>.Instance.GetCharacterWindow();
            window.imgFace.spriteName = "face_navi";
            var messages = CharacterMessageWindow.GetMessage(42, delegate(){
                var arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(0);
                arrow.Position = new Vector2(-240f, -380f);
                arrow.Rotation = -45f;
                window.Close();
            });
            window.AddMessages(messages);
            window.Open();
            SingletonMonoBehaviour<TutorialManager>.Instance.GoNext();
            return true;
        }
        else{
            var window = SingletonMonoBehaviour<TutorialManager>.Instance.GetCharacterWindow();
            window.imgFace.spriteName = "face_navi";
            var messages = CharacterMessageWindow.GetMessage(43, delegate(){
                var arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(0);
                arrow.Position = new Vector2(-224f, 420f);
                arrow.Rotation = 135f;
                window.Close();
            });
            window.AddMessages(messages);
            window.Open();
            SingletonMonoBehaviour<TutorialManager>.Instance.GoNext();
            return true;
        }
    }
    bool _OnClickPresentButton(string methodName)
    {
        if(methodName != "OnClickPresentButton"){
            return false;
        }
        // In the COMING step the arrow is cleared and false is returned, which lets the normal
        // present flow run. After the present, true is returned to block another one.
        if(tutorialStep == TutorialStep.COMING){
            SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow();
            return false;
        }
        return true;
    }
    
    bool _OnConnect(string methodName)
    {
        if(methodName != "OnConnect"){
            return false;
        }
        // Rather than calling the server, this fixes the result at level 2, with the points set to
        // the level-2 threshold of character 1, and then moves the tutorial to AFTER_PRESENT.
        afterIntimacyLevel = 2;
        afterIntimacyPoint = MIntimacyLevel.Find(obj => obj.CharacterId == 1 && obj.IntimacyLevel == 2).IntimacyPoint;
        tutorialStep = TutorialStep.AFTER_PRESENT;
        present.ItemNum--;
        Positive();
        return true;
    }
    bool _OnClickHeaderBackButton(string methodName)
    {
        if(methodName != "OnClickHeaderBackButton"){
            return false;
        }
        // Going back is blocked until the tutorial present has been given. After that, the arrow
        // is cleared and false lets the normal back dialog open.
        if(tutorialStep == TutorialStep.AFTER_PRESENT){
            SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow();
            return false;
        }
        return true;
    }
    
    
    #endregion
}
