/*
 * Runs a timed touch-the-target training minigame whose flow is driven by a PlayMaker state
 * machine on the same object. The stage methods do their stage's work and then advance the machine
 * by sending GO_NEXT, POSITIVE or NEGATIVE. During play, Update ticks a 30-second clock and a
 * per-round target timer, OnSet deals a new board of nine panels, and taps are scored into combo,
 * points and analytics counters. After time runs out the score is sent to the server, a
 * memory-limit bonus may be granted, an end message is shown and the scene returns. The
 * underscore-prefixed tutorial handlers act only when given their matching method name and share
 * the same fields and displays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The state machine's active state name gates behaviour: only "Ready" accepts scoring taps and the
/// back button, and "Ready", "Set", "Good" and "Bad" all count as play time for the clocks in
/// Update.
/// </summary>
public class ModelTrainingScene : BaseSceneObject
{
	protected override SoundManager.BGMPath SceneBGM
	{
		get { return SoundManager.BGMPath.TRAINING; }
	}

	/// <summary>
	/// Cached in Awake; every state check and event sent by this class goes through it.
	/// </summary>
	private PlayMakerFSM fsm;

	/// <summary>
	/// Counters for the end-of-session analytics report in BackToSelectScene, reset together by
	/// InitAnalyze at scene init. _memory_gain becomes 1 only when the memory bonus is earned;
	/// _is_normal_end turns true once the server replies and false when the player confirms
	/// discarding.
	/// </summary>
	private int _good_count;
	private int _bad_count;
	private int _memory_gain;
	private bool _is_normal_end;

	/// <summary>
	/// トレーニング開始時の初期化
	/// </summary>
	private void InitAnalyze()
	{
		_good_count = 0;
		_bad_count = 0;
		_memory_gain = 0;
		_is_normal_end = false;
	}

	public GameObject panelPrefab;
	public GameObject comboPrefab;
	/// <summary>
	/// The nine board panels, fetched or created by index through GetUIPanel; indices 0 to 8 are
	/// used throughout.
	/// </summary>
	public List<UITrainingPanel> panelList;

	public GameObject container;

	public GameObject frame;
	public GameObject bar;

	/// <summary>
	/// Frame and bar are dimmed to alpha 0.01 outside play rather than deactivated, and raised to 1
	/// when the countdown or the tutorial starts.
	/// </summary>
	private UISprite frameSprite;
	private UIWidget barWidget;

	public UILabel lblTime;
	public UILabel lblCombo;
	public UILabel lblPercent;
	public UISprite imgTarget;
	public UITexture imgBackground;
	public UIModel model;
	public UISprite imgTimeBar;
	public UISprite imgTargetBar;
	public UIGrid grid;

	public UILabel lblCountDown;
	public UISprite imgCountDown;

	public TweenAlpha flashTween;

	/// <summary>
	/// Voice id of the last training line shown, so the next good or bad line skips one with the
	/// same voice; reset to 0 at scene init.
	/// </summary>
	private int beforeVoiceId = 0;

	public GameObject messageWindowPrefab;
	private UIMessageWindow messageWindow;

	/// <summary>
	/// The header back button is honoured only while the game waits for a tap.
	/// </summary>
	public override bool IsBackEnable
	{
		get { return IsReady; }
	}

	public bool IsReady
	{
		get { return fsm.ActiveStateName.Equals("Ready"); }
	}

	/// <summary>
	/// Update runs the clocks only while this is true, so the timers stand still in any other
	/// state.
	/// </summary>
	public bool IsGamePlay
	{
		get
		{
			return IsReady || fsm.ActiveStateName.Equals("Good") || fsm.ActiveStateName.Equals("Bad")
				|| fsm.ActiveStateName.Equals("Set");
		}
	}

	/// <summary>
	/// Backing fields; the properties below also refresh their labels and bars, so assignments
	/// should normally go through the properties.
	/// </summary>
	private float playTime;
	private int combo;
	private int point;
	private float targetTime;
	private int target;
	/// <summary>
	/// Points needed for the memory-limit bonus, taken from the MMemoryLimit row matching the
	/// user's current limit; also the divisor of the score gauge.
	/// </summary>
	private int nextMemoryPoint;

	private int Combo
	{
		get { return combo; }
		set
		{
			combo = value;
			lblCombo.text = string.Format("{0:D2}", value);
		}
	}

	/// <summary>
	/// Clamps at zero and shows whole seconds rounded up, so 2.3 seconds left shows "03" and only
	/// exactly 0 shows "00".
	/// </summary>
	private float PlayTime
	{
		get { return playTime; }
		set
		{
			playTime = value;
			if (playTime < 0)
			{
				playTime = 0;
			}
			lblTime.text = string.Format("{0:D2}", Mathf.CeilToInt(playTime));
		}
	}

	/// <summary>
	/// Fills the gauge as point over nextMemoryPoint and shows an integer percentage: with 450 of
	/// 500 the label reads "090%", and from 100 percent up it reads "GET!". nextMemoryPoint must be
	/// non-zero whenever this runs, since the integer division by it would throw.
	/// </summary>
	private int Point
	{
		get { return point; }
		set
		{
			point = value;
			imgTimeBar.fillAmount = (float)point / (float)nextMemoryPoint;
			int per = point * 100 / nextMemoryPoint;

			if (per >= 100)
			{
				lblPercent.text = "GET!";
			}
			else
			{
				lblPercent.text = string.Format("{0:D3}%", per);
			}
		}
	}

	/// <summary>
	/// Clamps at zero and shows the remaining share of this round's limit; 1.5 of 3 seconds fills
	/// half the bar.
	/// </summary>
	private float TargetTime
	{
		get { return targetTime; }
		set
		{
			targetTime = value;
			if (targetTime < 0)
			{
				targetTime = 0;
			}
			imgTargetBar.fillAmount = targetTime / maxTargetTime;
		}
	}

	/// <summary>
	/// The value 999 hides the target icon; any other value shows sprite "training_icon_w_" plus
	/// the number, which OnSet draws from the shapes it places on the board.
	/// </summary>
	private int Target
	{
		get { return target; }
		set
		{
			target = value;
            if (target == 999)
            {
                imgTarget.gameObject.SetActive(false);
            }
            else
            {
                imgTarget.gameObject.SetActive(true);
                imgTarget.spriteName = "training_icon_w_" + target;
            }
		}
	}

	/// <summary>
	/// maxTargetTime is this round's time limit, redrawn in OnSet; maxCombo is the highest combo of
	/// the session and decides which training settings apply.
	/// </summary>
	private float maxTargetTime;
	private int maxCombo;

	/// <summary>
	/// Registers each of the nine panels to send "OnTouchUIPanel" to this object when touched.
	/// </summary>
	private void Awake()
	{
		fsm = GetComponent<PlayMakerFSM>();

		frameSprite = frame.GetComponent<UISprite>();
		barWidget = bar.GetComponent<UIWidget>();

		for (int i = 0; i < 9; ++i)
		{
			UITrainingPanel panel = GetUIPanel(i);
			panel.SetMessage(gameObject, "OnTouchUIPanel");
		}

		TutorialSetting();
	}

	private int characterId;
	private TCharacter character;
	private MTraining master;
	private List<MParts> parts;
	private List<MMessageTraining> message;

	/// <summary>
	/// Each frame during play, counts both clocks down, beeps as the displayed second turns to 3, 2
	/// and 1, and ends the game at zero. Example: PlayTime going from 3.01 to 2.99 rounds up from 4
	/// to 3 and beeps; the step from 1 to 0 does not, because afterTime must stay above 0.
	/// </summary>
	private void Update()
	{
		if (IsGamePlay)
		{
			int beforeTime = Mathf.CeilToInt(PlayTime);

			PlayTime -= Time.deltaTime;
			TargetTime -= Time.deltaTime;

			int afterTime = Mathf.CeilToInt(PlayTime);

			if (beforeTime > afterTime && afterTime <= 3 && afterTime > 0)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.END_COUNT_DOWN);
			}

			// The game-end check comes first, so when both clocks run out on the same frame the
			// session ends instead of counting a miss.
			if (PlayTime <= 0)
			{
				fsm.SendEvent("GAME_END");
			}
			else if (PlayTime > 0 && TargetTime <= 0 && IsReady)
			{
				// A round that times out while waiting for a tap sends NEGATIVE, the same event a
				// wrong tap sends.
				Negative();
			}
		}
	}

	#region BaseSceneObject Method

	/// <summary>
	/// Prepares a fresh session from the scene arguments "character_id", "message" and "parts":
	/// removes any leftover message window, loads the background, resets board, counters and
	/// displays, then advances.
	/// </summary>
	private void OnInitSceneObject()
	{
		if (messageWindow != null)
		{
			Destroy(messageWindow.gameObject);
			messageWindow = null;
		}

		SingletonMonoBehaviour<TextureManager>.Instance.LoadBackground("bg_park", delegate(Texture2D tex)
		{
			imgBackground.mainTexture = tex;
		});

		flashTween.gameObject.SetActive(false);

		characterId = int.Parse(args["character_id"].ToString());
		character = TCharacter.Find(delegate (TCharacter obj)
			{
				return obj.CharacterId == characterId;
			});

		master = MTraining.Get(1);
		message = (List<MMessageTraining>)args["message"];
		parts = (List<MParts>)args["parts"];
		maxCombo = 0;
		// Drawn before TargetTime is assigned below, because that setter divides by it.
		maxTargetTime = Random.Range(master.MinSeconds, master.MaxSeconds);

        MMemoryLimit mem = MMemoryLimit.Find(delegate (MMemoryLimit obj)
        {
            return obj.MemoryLimit == SingletonMonoBehaviour<UserDataManager>.Instance.User.MemoryLimit;
        });

        // When the user's current limit has no row, the last row of the master list is used, so
        // the gauge still has a target.
        if (mem == null)
        {
            mem = SingletonMonoBehaviour<MasterDataManager>.Instance.MemoryLimit[SingletonMonoBehaviour<MasterDataManager>.Instance.MemoryLimit.Count - 1];
        }

		nextMemoryPoint = mem.Score;

		imgTarget.gameObject.SetActive(false);
		model.gameObject.SetActive(false);

		frameSprite.alpha = 0.01f;
		barWidget.alpha = 0.01f;

		// These setters need nextMemoryPoint and maxTargetTime already set, hence their place
		// after the lookups above.
		Point = 0;
		TargetTime = 0;
		Combo = 0;
		PlayTime = 30;

		InitAnalyze();

		for (int i = 0; i < 9; ++i)
		{
			UITrainingPanel panel = GetUIPanel(i);
			UITrainingPanel.Colors color = UITrainingPanel.Colors.w;
			UITrainingPanel.Shapes shape = UITrainingPanel.Shapes.NONE;

			panel.SetImage(color, shape);
		}

		beforeVoiceId = 0;

		GoNext();
	}

	private void OnInitHeader()
	{
		SingletonMonoBehaviour<Header>.Instance.IsBackEnable = true;
		SingletonMonoBehaviour<Header>.Instance.IsNormal = false;
		SingletonMonoBehaviour<Header>.Instance.SetHeader(Header.HeaderText.TRAINING);
		SingletonMonoBehaviour<Header>.Instance.Refresh();
		SingletonMonoBehaviour<Header>.Instance.Show(true);

		GoNext();
	}

    /// <summary>
    /// Picks a random start line, shows its model part with eye animation, waits one second, shows
    /// the line and waits until the window finishes, then pauses half a second. When TutorialEvent
    /// returns true the machine is not advanced here.
    /// </summary>
    private IEnumerator OnShowStartMessage()
	{
		List<MMessageTraining> startMessages = message.FindAll(delegate(MMessageTraining obj)
			{
				return obj.IsTrainingStartVoice;
			});

		// Random.Range with ints excludes the upper bound, so every index of the list can be
		// drawn; the list needs at least one start line.
		MMessageTraining mes = startMessages[Random.Range(0, startMessages.Count)];
		MParts p = parts.Find(delegate(MParts obj)
			{
				return obj.Id == mes.PartsId;
			});

		model.SetInfo(p);
		model.EyeParam = 1;
		model.EyeAnim = 1;
		model.SetEyeAnimation(true, 1.5f, 0.15f);
		model.gameObject.SetActive(true);

        yield return new WaitForSeconds(1f);

		AddMessage(new UIMessageWindow.Message(mes, false));

        while (messageWindow != null && !messageWindow.IsFinished)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

		if (TutorialEvent("OnShowStartMessage")) { }
		else
		{
			GoNext();
		}
	}

	/// <summary>
	/// Shows frame and bar, resets the clock to 30 and runs a one-second-per-step 3, 2, 1 countdown
	/// with sounds before enabling touch and advancing.
	/// </summary>
	private IEnumerator OnStartAnimation()
	{
		frameSprite.alpha = 1f;
		barWidget.alpha = 1f;

		PlayTime = 30;
		imgCountDown.gameObject.SetActive(true);
		imgCountDown.spriteName = "countdown_3";

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.COUNTDOWN);
		yield return new WaitForSeconds(1.0f);

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.COUNTDOWN);
		imgCountDown.spriteName = "countdown_2";
		yield return new WaitForSeconds(1.0f);

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.COUNTDOWN);
		imgCountDown.spriteName = "countdown_1";
		yield return new WaitForSeconds(1.0f);

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.START);
		imgCountDown.gameObject.SetActive(false);

		SingletonMonoBehaviour<TouchManager>.Instance.SetTouchEnable();
		GoNext();
	}

	/// <summary>
	/// Deals a new round: picks the target shape, redraws the time limit, and places shapes 0 up to
	/// IconNum minus 1 on distinct random panels, leaving the rest blank. Because the target is
	/// drawn from the same range, exactly one panel carries it. IconNum must not exceed nine, since
	/// each shape needs its own panel.
	/// </summary>
	private void OnSet()
	{
		Target = Random.Range(0, master.IconNum);
		maxTargetTime = Random.Range(master.MinSeconds, master.MaxSeconds);
		TargetTime = maxTargetTime;

		Dictionary<int, UITrainingPanel.Shapes> iconList = new Dictionary<int, UITrainingPanel.Shapes>();

		List<int> rndList = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
		int shapeIndex = 0;
		// Each pass removes its panel from rndList, so panels never repeat; with IconNum 3, shapes
		// 0, 1 and 2 land on three different panels.
		while (iconList.Count < master.IconNum)
		{
			int panelIndex = rndList[Random.Range(0, rndList.Count)];
			iconList[panelIndex] = (UITrainingPanel.Shapes)shapeIndex;
			rndList.Remove(panelIndex);
			shapeIndex++;
		}

		for (int i = 0; i < 9; ++i)
		{
			UITrainingPanel panel = GetUIPanel(i);
			// Each panel gets a random color index from 0 to master.ColorNum - 1, independent of its
			// shape.
			UITrainingPanel.Colors color = (UITrainingPanel.Colors)Random.Range(0, master.ColorNum);
			UITrainingPanel.Shapes shape = UITrainingPanel.Shapes.NONE;

			if (iconList.ContainsKey(i))
			{
				shape = iconList[i];
			}

			panel.SetImage(color, shape);
			panel.SetSize(master.MinSize, master.MaxSize);
		}
	}

	private void OnReady()
	{
	}

    /// <summary>
    /// 結果ごとに対応したメッセージウィンドウが表示
    /// </summary>

	private void OnGood()
	{
		// A correct tap: counted, camera sound and flash, then combo and score.
		_good_count++;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CAMERA);

		flashTween.ResetToBeginning();
		flashTween.gameObject.SetActive(true);
		flashTween.Play(true);

		Combo++;
		// Score comes from the MTrainingCombo row for the exact combo; a combo past the table uses
		// the last row. Each new maximum also swaps master to that row's training settings, so
		// later rounds dealt by OnSet follow the best combo reached, not the current one.
		MTrainingCombo trainingCombo = MTrainingCombo.Find(delegate(MTrainingCombo obj)
			{
				return obj.Combo == Combo;
			});

		if (trainingCombo == null)
		{
			trainingCombo = SingletonMonoBehaviour<MasterDataManager>.Instance.TrainingCombo[SingletonMonoBehaviour<MasterDataManager>.Instance.TrainingCombo.Count - 1];
		}

		Point += trainingCombo.Score;

		if (maxCombo < Combo)
		{
			maxCombo = Combo;
			master = trainingCombo.Training;
		}

		// Every fourth combo, if no window is open, a praise line is chosen by tier: below 10 uses
		// IsTrainingGood1, below 20 IsTrainingGood2, else IsTrainingGood3, so combo 12 takes the
		// second tier. Lines of the part on screen or with the previous voice are skipped.
		if (messageWindow == null && Combo % 4 == 0)
		{
			List<MMessageTraining> trainginMessageList = message.FindAll(delegate(MMessageTraining obj)
				{
					bool is_get = false;

					if (Combo < 10)
					{
						is_get = obj.IsTrainingGood1;
					}
					else if (Combo < 20)
					{
						is_get = obj.IsTrainingGood2;
					}
					else
					{
						is_get = obj.IsTrainingGood3;
					}

					return (is_get && obj.PartsId != model.parts.Id && !(obj.VoiceId == beforeVoiceId));
				});

			if (trainginMessageList.Count > 0)
			{
				MMessageTraining m = trainginMessageList[Random.Range(0, trainginMessageList.Count)];
				beforeVoiceId = m.VoiceId;
				AddMessage(new UIMessageWindow.Message(m, false));
			}
		}
		else
		{
			// Otherwise only the model changes, to the part of the first message whose part
			// differs from the one on screen.
			MMessageTraining m = message.Find(delegate(MMessageTraining obj)
			{
				return (
					obj.PartsId != model.parts.Id
				);
			});

			MParts setModel = MParts.Find(delegate (MParts obj)
			{
				return obj.Id == m.PartsId;
			});

			model.SetInfo(setModel);
		}
	}

	/// <summary>
	/// Handles a miss: analytics receive the combo before it is reset to zero, so this order must
	/// stay. With no window open, a bad-reaction line is chosen under the same filters as praise;
	/// otherwise only the model part changes.
	/// </summary>
	private void OnBad()
	{
		_bad_count++;

		SingletonMonoBehaviour<AnalysisManager>.Instance.TrainingBad(master, Combo);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.ERROR);
		Combo = 0;

		if (messageWindow == null)
		{
			List<MMessageTraining> trainginMessageList = message.FindAll(delegate(MMessageTraining obj)
				{
					return (
                        obj.IsTrainingBad &&
						obj.PartsId != model.parts.Id &&
						!(obj.VoiceId == beforeVoiceId)
					);
				});

			if (trainginMessageList.Count > 0)
			{
				MMessageTraining m = trainginMessageList[Random.Range(0, trainginMessageList.Count)];
				beforeVoiceId = m.VoiceId;
				AddMessage(new UIMessageWindow.Message(m, false));
			}
		}
		else
		{
            MMessageTraining m = message.Find(delegate(MMessageTraining obj)
            {
                return (
                    obj.PartsId != model.parts.Id
                );
            });

            MParts setModel = MParts.Find(delegate(MParts obj)
            {
                return obj.Id == m.PartsId;
            });

            model.SetInfo(setModel);
		}
	}

	/// <summary>
	/// Closes any open message, blows the whistle, blocks touch, hides the target icon with 999,
	/// blanks every panel and dims the frame; the bar stays visible until BackToSelectScene.
	/// </summary>
	private void OnGameEnd()
	{
		if (messageWindow != null)
		{
			Destroy(messageWindow.gameObject);
			messageWindow = null;
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.WHISTLE);

		SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();

		Target = 999;

		for (int i = 0; i < 9; ++i)
		{
			UITrainingPanel panel = GetUIPanel(i);
			UITrainingPanel.Colors color = UITrainingPanel.Colors.w;
			UITrainingPanel.Shapes shape = UITrainingPanel.Shapes.NONE;

			panel.SetImage(color, shape);
		}

		frameSprite.alpha = 0.01f;
	}

	private void OnEndTimeUp()
	{
		if (TutorialEvent("OnEndTimeUp")) { }

		// Touch was disabled by OnGameEnd and is re-enabled so the result window, showing highest
		// combo and score, can be dismissed; its OK advances the machine.
		SingletonMonoBehaviour<TouchManager>.Instance.SetTouchEnable();

		string message = string.Format("最大コンボ：{0}\nスコア：{1}", maxCombo, Point);
		ModelSceneManager.Instance.OpenSingleMessageWindow(
			"トレーニング結果",
			message,
			delegate()
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
				GoNext();
			},
			"OK");
	}

    /// <summary>
    /// サーバとの接続
    /// </summary>

	private void OnConnectServer()
	{
		// Sends the score for this character. A network failure sends NEGATIVE at once; a reply
		// that does not parse, has status 0 or less, or lacks contents opens an error window whose
		// OK sends NEGATIVE. Only a full reply stores the new photo_point on the user's character
		// and sends POSITIVE.
		if (TutorialEvent("OnConnectServer"))
		{
			return;
		}

		SingletonMonoBehaviour<APIManager>.Instance.ActionTrainingEnd(
			characterId,
			Point,
			delegate(string success)
			{
				// Set as soon as any reply arrives, before it is checked.
				_is_normal_end = true;

				Dictionary<string, object> data = Serializer.Deserialize(success) as Dictionary<string, object>;

				if (data != null)
				{
					// A missing status counts as 0 and takes the error path.
					int status = data.ContainsKey("status") ? int.Parse(data["status"].ToString()) : 0;
					if (status > 0)
					{
						Dictionary<string, object> contents = data["contents"] as Dictionary<string, object>;

						if (contents != null)
						{
							TCharacter trans = SingletonMonoBehaviour<UserDataManager>.Instance.Character.Find(
								delegate(TCharacter obj)
								{
									return obj.CharacterId == characterId;
								});

							trans.PhotoPoint = int.Parse(contents["photo_point"].ToString());

							Positive();
						}
						else
						{
							ConnectError(Negative);
						}
					}
					else
					{
						ConnectError(Negative);
					}
				}
				else
				{
					ConnectError(Negative);
				}
			},
			delegate(string error)
			{
				Negative();
			});
	}

	/// <summary>
	/// Asks before discarding; yes marks the session as not normally ended and sends POSITIVE, no
	/// sends NEGATIVE.
	/// </summary>
	private void OnConfirmNoSave()
	{
		ModelSceneManager.Instance.OpenDoubleMessageWindow(
			"確認",
			"今回のデータは破棄されます\n本当に終了しますか？",
			delegate()
			{
				_is_normal_end = false;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
				Positive();
			},
			delegate()
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
				Negative();
			},
			"はい",
			"いいえ");
	}


    /// <summary>
    /// メモリーゲインの計算
    /// </summary>
	private void OnCheckMemoryIncrease()
	{
		// Tutorials never grant the bonus.
		if (SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial)
		{
			Negative();
			return;
		}

		MMemoryLimit current = MMemoryLimit.Find(delegate(MMemoryLimit obj)
			{
				return obj.MemoryLimit == SingletonMonoBehaviour<UserDataManager>.Instance.User.MemoryLimit;
			});

		// The bonus needs both a row for the current limit and a score reaching nextMemoryPoint.
		// When the fallback last row supplied nextMemoryPoint, current is null and the bonus is
		// skipped even for a high score.
		if (Point < nextMemoryPoint || current == null)
		{
			// メモリ上限必要点数を満たしていない場合はメモリボーナスアナウンスを出さずに終了
			// メモリ上限マスタデータからメモリ上限必要点数を取得できなかった時もアナウンスを出さずに終了
			SingletonMonoBehaviour<UserDataManager>.Instance.Save();
			Negative();
		}
		else
		{
            // Read later by the analytics call in BackToSelectScene.
            _memory_gain = 1;
			Positive();
		}
	}

	private void OnMemoryBonus()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.GAUGE_MAX);
	}

	/// <summary>
	/// Raises the user's memory limit by one and saves, then reports the plus count: with
	/// MemoryLimitPlus 3 the text reads "03 → 04", the second number tinted by NGUI colour markup.
	/// </summary>
	private void OnShowAnnounce()
	{
		string title = "ボーナス!";
		int before = SingletonMonoBehaviour<UserDataManager>.Instance.User.MemoryLimitPlus;
		int after = before + 1;

		// ユーザーのメモリ上限+1
		SingletonMonoBehaviour<UserDataManager>.Instance.User.MemoryLimit += 1;
		SingletonMonoBehaviour<UserDataManager>.Instance.Save();
		string message = string.Format("撮影可能な枚数が増加しました\n{0:D2} → [00ffff]{1:D2}[-]", before, after);

		ModelSceneManager.Instance.OpenSingleMessageWindow(
			title,
			message,
			delegate()
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
				GoNext();
			},
			"OK");
	}

    /// <summary>
    /// 終了時のメッセージを表示
    /// </summary>

	private IEnumerator OnShowEndMessage()
	{
		string path = string.Empty;
		UIFace.State state = UIFace.State.NORMAL;

		SoundManager.SEPath se;
		int color;
		// Grading: under 100 points is bad; otherwise no misses is nice and any miss is normal.
		// For 150 points with 2 misses the result is normal. The colour index picked here goes to
		// RandomCircle.
		if (Point < 100)
		{
			path = "training_result_bad";
			se = SoundManager.SEPath.PHOTO_SESSION_BAD;
			color = 2;
			state = UIFace.State.BAD;
		}
		else if (_bad_count < 1)
		{
			path = "training_result_nice";
			se = SoundManager.SEPath.PHOTO_SESSION_NICE;
			color = 1;
			state = UIFace.State.NICE;
		}
		else
		{
			path = "training_result_normal";
			se = SoundManager.SEPath.PHOTO_SESSION_NORMAL;
			color = 0;
			state = UIFace.State.NORMAL;
		}

		ModelSceneManager.Instance.RandomCircle(5, 0.15f, color);
		SingletonMonoBehaviour<TextureManager>.Instance.LoadTraining(
			path,
			delegate(Texture2D tex)
			{
				ModelSceneManager.Instance.SlideTexture(tex, 640, 200, 1.5f, se);
			});

		yield return new WaitForSeconds(2.5f);
		// The face appears after the 2.5-second slide; bad results draw from bad-end lines, others
		// from end lines.
		UIFace face = ModelSceneManager.Instance.ShowFace(character.Master, state);

		List<MMessageTraining> startMessages;
		if (state == UIFace.State.BAD)
		{
			startMessages = message.FindAll(delegate(MMessageTraining obj)
				{
					return obj.IsTrainingBadEnd;
				});
		}
		else
		{
			startMessages = message.FindAll(delegate(MMessageTraining obj)
				{
					return obj.IsTrainingEndVoice;
				});
		}

		MMessageTraining mes = startMessages[Random.Range(0, startMessages.Count)];

		yield return new WaitForSeconds(0.5f);

		// Waits for the face to open, then for the message to finish, before closing the face.
		while (face != null && !face.IsOpen)
		{
			yield return null;
		}

		AddMessage(new UIMessageWindow.Message(mes, false));

		while (messageWindow != null && !messageWindow.IsFinished)
		{
			yield return null;
		}

		face.Close();
		yield return new WaitForSeconds(0.5f);

		if (TutorialEvent("OnShowEndMessage")) { }
		else
		{
			GoNext();
		}
	}


	/// <summary>
	/// Leaves the scene: reports all session counters, releases the model, unloads the textures of
	/// every part of the session and goes back one scene.
	/// </summary>
	private void BackToSelectScene()
	{
		SingletonMonoBehaviour<AnalysisManager>.Instance.TrainingEnd(
			character.Master,
			Point, _good_count,
			_bad_count,
			maxCombo,
			ModelSceneManager.Instance._SceneStayTime,
			_memory_gain,
			_is_normal_end);

		List<string> path = new List<string>();
		foreach (MParts p in parts)
		{
			path.AddRange(p.GetPath());
		}
		model.Release();
		SingletonMonoBehaviour<TextureManager>.Instance.RemoveCharacter(path.ToArray());

		barWidget.alpha = 0.01f;

		ModelSceneManager.Instance.Back(1);
	}

	/// <summary>
	/// Asks before leaving mid-play; yes plays the click sound and sends POSITIVE, no plays the
	/// cancel sound and sends NEGATIVE.
	/// </summary>
	private void OnShowBackWindow()
	{
		string title = "プレイ中断";
		string message = "今回のプレイデータは記録されません\n直前の画面に戻ってよろしいですか？";
		ModelSceneManager.Instance.OpenDoubleMessageWindow(
			title,
			message,
			delegate()
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
				Positive();
			},
			delegate()
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
				Negative();
			},
			"はい",
			"いいえ");
	}

	#endregion

	#region FSM Event

	/// <summary>
	/// Thin wrappers sending transition events; the state machine decides where each one leads.
	/// </summary>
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

	#endregion

	#region PlayMaker Method

	/// <summary>
	/// Outside the tutorial, taps count only in Ready: the target shape pops a label showing the
	/// next combo value and sends POSITIVE, any other shape sends NEGATIVE. The tutorial branch
	/// applies only in the start message state when TutorialEvent accepts the tap, and passes the
	/// outcome on under the positive or negative handler name.
	/// </summary>
	private void OnTouchUIPanel(UITrainingPanel panel)
	{
		if (SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial && fsm.ActiveStateName.Equals("ShowStartMessage") && TutorialEvent("OnTouchUIPanel"))
		{
			if ((int)panel.shape == Target)
			{
				if (TutorialEvent("OnTouchUIPanelPositive")) { }
			}
			else
			{
				if (TutorialEvent("OnTouchUIPanelNegative")) { }
			}
		}
		else
		{
			if (IsReady)
			{
				if ((int)panel.shape == Target)
				{
					SetCombo(Combo + 1, panel.transform.localPosition);
					Positive();
				}
				else
				{
					Negative();
				}
			}
		}
	}

	#endregion Method

	#region UI Method

	/// <summary>
	/// Spawns a combo popup under the main panel at the tapped panel's local position, its label
	/// drawn at depth 15.
	/// </summary>
	private UICombo SetCombo(int combo, Vector3 pos)
	{
		GameObject go = NGUITools.AddChild(ModelSceneManager.Instance.mainPanel.gameObject, comboPrefab);
		UICombo script = go.GetComponent<UICombo>();
		script.SetInfo(combo);
		script.transform.localPosition = pos;
		script.lblLevel.depth = 15;

		return script;
	}

	/// <summary>
	/// Delegates to the base-class GetUIButton with the panel list, grid and prefab.
	/// </summary>
	private UITrainingPanel GetUIPanel(int index)
	{
		return GetUIButton<UITrainingPanel>(panelList, index, grid.gameObject, panelPrefab);
	}

	/// <summary>
	/// The action runs when OK is pressed, so callers pass the transition to take afterwards.
	/// </summary>
	private void ConnectError(System.Action action)
	{
		SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow(
			"接続エラー",
			"送信された情報に不整合が発生しました\nお手数ですがサポートまでご連絡ください",
			action,
			"OK");
	}

	#endregion UI Method

	#region InputSystem Event

	/// <summary>
	/// Ignored during the tutorial and outside Ready; otherwise sends TOUCH_BACK.
	/// </summary>
	public override void OnClickHeaderBackButton()
	{
		if (SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial)
		{
			return;
		}

		if (IsReady)
		{
			fsm.SendEvent("TOUCH_BACK");
		}
	}

	#endregion

	#region Model

	/// <summary>
	/// Switches the model to the part of the first message, so at least one message is required. A
	/// finished window is destroyed and replaced; an unfinished one keeps queuing, so lines added
	/// during play stack in the same window.
	/// </summary>
	private void AddMessage(params UIMessageWindow.Message[] messages)
	{
		model.SetInfo(MParts.Find(delegate(MParts obj)
			{
				return obj.Id == messages[0].parts;
			}));
				
		if (messageWindow != null && messageWindow.IsFinished)
		{
			Destroy(messageWindow.gameObject);
			messageWindow = null;
		}

		if (messageWindow == null || !messageWindow)
		{
			GameObject obj = NGUITools.AddChild(ModelSceneManager.Instance.topPanel.gameObject, messageWindowPrefab);
			messageWindow = obj.GetComponent<UIMessageWindow>();

			messageWindow.Model = model;
			messageWindow.lblName.text = character.Master.CharacterName;
		}

		foreach (UIMessageWindow.Message m in messages)
		{
			messageWindow.AddMessage(m);
		}
	}

	private void AddMessage(List<UIMessageWindow.Message> messages)
	{
		AddMessage(messages.ToArray());
	}

	#endregion Model

	#region TutorialMethod

	/// <summary>
	/// Tutorial progress: the tap handlers check this step and the message callbacks move it
	/// forward.
	/// </summary>
	public enum TutorialStep
	{
		START_TRAINING,
		FIRST_TOUCH_PHASE,
		FIRST_TOUCH_OK,
		COMBO_TOUCH_PHASE,
		COMBO_TOUCH_OK,
		TRAINING_EXPLAIN_FINISH
	}

	private TutorialStep tutorialStep;

	private void TutorialSetting()
	{
	}

	#region Tutorial OnEvent

	/// <summary>
	/// Replaces the start message in the tutorial: shows the frame, a full target bar and two red
	/// 140-size panels, 8 with a star and 0 with a tetragram, then plays messages 49, 50 and 51 in
	/// a chain.
	/// </summary>
	private bool _OnShowStartMessage(string methodName)
	{
		if (!methodName.Equals("OnShowStartMessage"))
		{
			return false;
		}

		frameSprite.alpha = 1f;
		barWidget.alpha = 1f;

		PlayTime = 30;

		imgTarget.gameObject.SetActive(true);
		imgTargetBar.fillAmount = 1;

		UITrainingPanel panel8 = GetUIPanel(8);
		UITrainingPanel panel0 = GetUIPanel(0);

		panel8.SetImage(UITrainingPanel.Colors.r, UITrainingPanel.Shapes.STAR);
		panel0.SetImage(UITrainingPanel.Colors.r, UITrainingPanel.Shapes.TETRAGRAM);

		panel8.SetSize(140, 140);
		panel0.SetSize(140, 140);

		CharacterMessageWindow window = SingletonMonoBehaviour<TutorialManager>.Instance.GetCharacterWindow();
		window.imgFace.spriteName = "face_navi";

		// The lists are declared first because each callback captures the next list's variable and
		// reads it only when it fires, after all three assignments below have run.
		List<CharacterMessageWindow.Message> tutorialMessage49 = new List<CharacterMessageWindow.Message>();
		List<CharacterMessageWindow.Message> tutorialMessage50 = new List<CharacterMessageWindow.Message>();
		List<CharacterMessageWindow.Message> tutorialMessage51 = new List<CharacterMessageWindow.Message>();

		tutorialMessage49 = CharacterMessageWindow.GetMessage(
			49,
			delegate()
			{
				// Each callback points an arrow at the board and queues the next list; the last
				// closes the window and opens the first tap phase.
				UIArrow arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(0);
				arrow.Position = new Vector2(-64f, 288f);
				arrow.Rotation = -45f;

				window.AddMessages(tutorialMessage50);
			});

		tutorialMessage50 = CharacterMessageWindow.GetMessage(
			50,
			delegate()
			{
				UIArrow arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(1);
				arrow.Position = new Vector2(72f, -192f);
				arrow.Rotation = -45f;

				window.AddMessages(tutorialMessage51);
			});

		tutorialMessage51 = CharacterMessageWindow.GetMessage(
			51,
			delegate()
			{
				window.Close();
				tutorialStep = TutorialStep.FIRST_TOUCH_PHASE;
			});

		window.AddMessages(tutorialMessage49);
		window.Open();

		return true;
	}

	/// <summary>
	/// In the tutorial the server call is skipped and treated as success.
	/// </summary>
	private bool _OnConnectServer(string methodName)
	{
		if (!methodName.Equals("OnConnectServer"))
		{
			return false;
		}

		Positive();
		return true;
	}

	/// <summary>
	/// Sets character 1's photo points to 100 and advances both the tutorial manager and this
	/// machine.
	/// </summary>
	private bool _OnShowEndMessage(string methodName)
	{
		if (!methodName.Equals("OnShowEndMessage"))
		{
			return false;
		}

		TCharacter chara = TCharacter.Find(delegate(TCharacter obj)
			{
				return obj.CharacterId == 1;
			});

		chara.PhotoPoint = 100;

		SingletonMonoBehaviour<TutorialManager>.Instance.GoNext();
		GoNext();
		return true;
	}

	/// <summary>
	/// Only claims the tap event; the outcome is handled by the positive and negative handlers.
	/// </summary>
	private bool _OnTouchUIPanel(string methodName)
	{
		if (!methodName.Equals("OnTouchUIPanel"))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// First phase: one correct tap gives combo 1 and 10 points, deals a new board and shows
	/// message 53, which resets combo and opens the combo phase. Combo phase: each hit adds one and
	/// deals again; the second hit in a row, combo above 1, starts messages 54 to 57.
	/// </summary>
	private bool _OnTouchUIPanelPositive(string methodName)
	{
		if (!methodName.Equals("OnTouchUIPanelPositive"))
		{
			return false;
		}

		if (tutorialStep == TutorialStep.FIRST_TOUCH_PHASE)
		{
			Combo = 1;
			Point += 10;
			tutorialStep = TutorialStep.FIRST_TOUCH_OK;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.OK);

			SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow();

			OnSet();

			CharacterMessageWindow window = SingletonMonoBehaviour<TutorialManager>.Instance.GetCharacterWindow();
			window.imgFace.spriteName = "face_navi";

			List<CharacterMessageWindow.Message> tutorialMessage53 = new List<CharacterMessageWindow.Message>();
			tutorialMessage53 = CharacterMessageWindow.GetMessage(
				53,
				delegate()
				{
					Combo = 0;
					tutorialStep = TutorialStep.COMBO_TOUCH_PHASE;
					SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow();
					window.Close();
				});

			window.AddMessages(tutorialMessage53);
			window.Open();
		}
		else if (tutorialStep == TutorialStep.COMBO_TOUCH_PHASE)
		{
			Combo += 1;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.OK);

			OnSet();

			if (Combo > 1)
			{
				CharacterMessageWindow window = SingletonMonoBehaviour<TutorialManager>.Instance.GetCharacterWindow();
				window.imgFace.spriteName = "face_navi";

				tutorialStep = TutorialStep.COMBO_TOUCH_OK;

				List<CharacterMessageWindow.Message> tutorialMessage54 = new List<CharacterMessageWindow.Message>();
				List<CharacterMessageWindow.Message> tutorialMessage55 = new List<CharacterMessageWindow.Message>();
				List<CharacterMessageWindow.Message> tutorialMessage56 = new List<CharacterMessageWindow.Message>();
				List<CharacterMessageWindow.Message> tutorialMessage57 = new List<CharacterMessageWindow.Message>();

				tutorialMessage54 = CharacterMessageWindow.GetMessage(
					54,
					delegate()
					{
						UIArrow arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(0);
						arrow.Position = new Vector2(0f, 340f);
						arrow.Rotation = -90f;

						window.AddMessages(tutorialMessage55);
					});

				tutorialMessage55 = CharacterMessageWindow.GetMessage(
					55,
					delegate()
					{
						UIArrow arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(0);
						arrow.Position = new Vector2(-240, 400);
						arrow.Rotation = -90f;

						window.AddMessages(tutorialMessage56);
					});

				tutorialMessage56 = CharacterMessageWindow.GetMessage(
					56,
					delegate()
					{
						UIArrow arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(0);
						arrow.Position = new Vector2(150, 400);
						arrow.Rotation = -90f;

						window.AddMessages(tutorialMessage57);
					});

				tutorialMessage57 = CharacterMessageWindow.GetMessage(
					57,
					delegate()
					{
						// The last message resets board and displays as at scene init, then
						// advances the tutorial manager and this machine.
						SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow();
						window.Close();

						imgTarget.gameObject.SetActive(false);
						frameSprite.alpha = 0.01f;
						barWidget.alpha = 0.01f;

						maxCombo = 0;
						Point = 0;
						TargetTime = 0;
						Combo = 0;
						PlayTime = 30;

						for (int i = 0; i < 9; ++i)
						{
							UITrainingPanel panel = GetUIPanel(i);
							UITrainingPanel.Colors color = UITrainingPanel.Colors.w;
							UITrainingPanel.Shapes shape = UITrainingPanel.Shapes.NONE;

							panel.SetImage(color, shape);
						}

						SingletonMonoBehaviour<TutorialManager>.Instance.GoNext();
						tutorialStep = TutorialStep.TRAINING_EXPLAIN_FINISH;
						GoNext();
					});

				window.AddMessages(tutorialMessage54);
				window.Open();
			}
		}

		return true;
	}

	/// <summary>
	/// A miss in the first phase resets combo and shows message 52 with the board unchanged; a miss
	/// in the combo phase resets combo and deals a new board.
	/// </summary>
	private bool _OnTouchUIPanelNegative(string methodName)
	{
		if (!methodName.Equals("OnTouchUIPanelNegative"))
		{
			return false;
		}

		if (tutorialStep == TutorialStep.FIRST_TOUCH_PHASE)
		{
			Combo = 0;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.ERROR);

			CharacterMessageWindow window = SingletonMonoBehaviour<TutorialManager>.Instance.GetCharacterWindow();
			window.imgFace.spriteName = "face_navi";

			List<CharacterMessageWindow.Message> tutorialMessage52 = new List<CharacterMessageWindow.Message>();
			tutorialMessage52 = CharacterMessageWindow.GetMessage(
				52,
				delegate()
				{
					window.Close();
				});

			window.AddMessages(tutorialMessage52);
			window.Open();
		}
		else if (tutorialStep == TutorialStep.COMBO_TOUCH_PHASE)
		{
			Combo = 0;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.ERROR);
			OnSet();
		}

		return true;
	}

	/// <summary>
	/// Sets the score from the first cut's unlock price of situation index 1, writing the field
	/// directly so the gauge and percent label keep their old look.
	/// </summary>
	private bool _OnEndTimeUp(string methodName)
	{
		if (!methodName.Equals("OnEndTimeUp"))
		{
			return false;
		}

		point = SingletonMonoBehaviour<MasterDataManager>.Instance.Situation[1].Cuts[0].UnlockPpPrice;
		return true;
	}

    #endregion
	#endregion
}
