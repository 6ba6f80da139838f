/*
 * Runs a photo-shoot screen driven by a PlayMaker state machine, where each On… method is a state
 * action that does its work and then sends GO_NEXT, POSITIVE, NEGATIVE or a named event. Shots
 * aimed at mood targets move a gauge through four levels. A shot on a critical point starts a
 * timed burst whose shots are summed onto the gauge afterwards, and dropping below the current
 * level's floor ends the session badly. Photos taken collect in photoData, get free slot ids, are
 * posted to the server, and the returned album replaces local photo data. Update drives the burst
 * timer, gauge animation and idle tips, while tutorial hooks intercept several states.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ModelPhotoSessionScene : BaseSceneObject {

	public static readonly float MAX_SCALE = 2.0f;
	public static readonly float MIN_SCALE = 0.5f;
	public static readonly float CRITICAL_SCALE = 1.5f;
	/// <summary>
	/// Shots taken with photoSession.scale below this zoom ignore mood targets, so a mood only
	/// counts once the player has zoomed in to at least 1.3.
	/// </summary>
	public static readonly float MOOD_SCALE = 1.3f;
	/// <summary>
	/// Upper bound, in real seconds, on how long the message-waiting loops hold a state while a
	/// message window is unfinished; being static and writable, a change affects every such wait.
	/// </summary>
	public static float MESSAGE_LIMIT_TIME = 8.0f;
	public static readonly float WINDOW_Y = -300f;
	/// <summary>
	/// Seconds of burst time granted by a critical shot; the countdown in Update starts only after
	/// the first shot taken in burst mode.
	/// </summary>
	public static readonly float DKDK_TIME = 5f;
	/// <summary>
	/// Gauge sprite names: the normal bar, and the plain sprite that Update tints with a cycling
	/// hue while a burst is pending or running.
	/// </summary>
	public static readonly string SPRITE_GAUGE_NORMAL = "game_bar_photosession";
	public static readonly string SPRITE_GAUGE_DKDK = "white";

	protected override SoundManager.BGMPath SceneBGM {
		get {
			return SoundManager.BGMPath.PHOTO_SESSION;
		}
	}

	/// <summary>
	/// Scene state machine; every state method below ends by sending it an event, and the Is…
	/// properties read its active state name.
	/// </summary>
	private PlayMakerFSM fsm;
    /// <summary>
    /// Session statistics reported once through AnalysisManager.PhotoSessionEnd; InitAnalyzer
    /// zeroes them when textures load so each session starts from nothing.
    /// </summary>
    private int _plesure_total = 0;
    private int _positive_total = 0;
    private int _good_count = 0;
    private int _normal_count = 0;
    private int _bad_count = 0;
	private int _excelent_count = 0;
    private int _level_1_shot_count = 0;
    private int _level_2_shot_count = 0;
    private int _level_3_shot_count = 0;
    private int _level_4_shot_count = 0;
    private int _critical_count = 0;
	private int _memory_buy = 0;
	private void InitAnalyzer(){
		_plesure_total = 0;
		_positive_total = 0;
		_good_count = 0;
		_normal_count = 0;
		_bad_count = 0;
		_excelent_count = 0;
		_level_1_shot_count = 0;
		_level_2_shot_count = 0;
		_level_3_shot_count = 0;
		_level_4_shot_count = 0;
		_critical_count = 0;
		_memory_buy = 0;
	}
	/// <summary>
	/// Gates player input: the shot, back, help and memory buttons act only in the Ready state or
	/// during burst mode.
	/// </summary>
	private bool IsReady {
		get {
			return fsm.ActiveStateName.Equals ("Ready") || IsDkdkMode;
		}
	}
	private bool IsDkdkMode {
		get {
			return fsm.ActiveStateName.Equals ("DkdkMode");
		}
	}
	/// <summary>
	/// True while the level-up state is active.
	/// </summary>
	private bool IsMessageTime {
		get {
			return fsm.ActiveStateName.Equals ("DkdkLevelUp");
		}
	}
	/// <summary>
	/// True in the three states that close burst mode and animate the gauge.
	/// </summary>
	private bool IsDkdkModeFinishTime {
		get {
			return fsm.ActiveStateName == "DkdkModeFinished" || fsm.ActiveStateName == "AddDkdkGauge" || fsm.ActiveStateName == "CheckDkdkLevelUp";
		}
	}

	/// <summary>
	/// The header's back button is offered only when input is accepted.
	/// </summary>
	public override bool IsBackEnable {
		get {
			return IsReady;
		}
	}

    public UICritical imgCritical;
    public UIPhotoSession photoSession;
    public UISprite imgGauge;
    public UISprite imgShot;
    public UILabel lblLevel;
    public UILabel lblPercent;
    public UILabel lblMemory;
    public UIMessageWindow messageWindow;
	public HeartBeat dkdkEffect;
    public TweenAlpha tweenFlash;
    public GameObject top;
    public GameObject bottom;
    public GameObject messageWindowPrefab;
	public GameObject dkdkEffectPrefab;
    public GameObject memoryByWindowPrefab;
    public GameObject shopItemBuyWindowPrefab;
    public GameObject helpWindowPrefab;
	public UIBurst burst;
    public UITexture imgBottomBackground;

    public GameObject photoSessionTipsPref;
    private UITexture photoSessionTips;

    public CommonButton shotButton;

    /// <summary>
    /// Remaining burst seconds, counted down by Update; the tutorial sets it negative to force the
    /// burst to end on the next frame.
    /// </summary>
    public float dkdkTime;
    /// <summary>
    /// Shots taken in the current burst; each one raises the point value of the next burst shot.
    /// </summary>
    private int dkdkShotCount;
    /// <summary>
    /// Gauge point and level captured at the critical shot: the point paces the gauge animation,
    /// the level detects a level-up once the burst ends.
    /// </summary>
    private int dkdkModeStartPoint;
    private int dkdkModeStartLevel;
    /// <summary>
    /// Set when the burst start animation runs and cleared when the burst ends; with the DkdkMode
    /// state it enables the countdown, and dialogs use it to return to burst mode instead of Ready.
    /// </summary>
    private bool isDkdk;
    private int dkdkPoint;
    private int currentMemory;
    private int maxMemory;
    /// <summary>
    /// Hue in degrees, kept from 0 to below 360, for the rainbow gauge.
    /// </summary>
    private float hue;

    /// <summary>
    /// Setting the point redraws the gauge as a fraction of the current level band. With steps 100
    /// and 200 and length 300, a point of 150 is level 2 with band 100 to 200, so fill is 0.5 and
    /// the labels read "02" and "050%". From the full gauge length upward both labels read MAX. The
    /// setter reads cut, so cut must be assigned before the first assignment.
    /// </summary>
    private int DkdkPoint {
        get {
            return dkdkPoint;
        }
        set {
            dkdkPoint = value;
            float gaugeLength = DkdkGaugeLength;
            float beforeGaugeLength = BeforeDkdkGaugeLength;
            imgGauge.fillAmount = (dkdkPoint - beforeGaugeLength) / (gaugeLength - beforeGaugeLength);
            if (dkdkPoint >= cut.DkdkGaugeLength) {
                lblLevel.text = "MAX";
                lblPercent.text = "MAX";
            } else {
                lblLevel.text = string.Format("{0:D2}", DkdkLevel);
                lblPercent.text = string.Format("{0:D3}%", Mathf.CeilToInt(imgGauge.fillAmount * 100f));
            }
        }
    }

    /// <summary>
    /// Level from fixed thresholds: below DkdkLevelStep1 it is 1, from Step1 it is 2, from Step2 it
    /// is 3, from DkdkGaugeLength it is 4. The checks run in order, so the highest threshold
    /// reached wins.
    /// </summary>
    private int DkdkLevel {
        get {
            var level = 1;
            if (DkdkPoint >= cut.DkdkLevelStep1) {
                level = 2;
            }
            if (DkdkPoint >= cut.DkdkLevelStep2) {
                level = 3;
            }
            if (DkdkPoint >= cut.DkdkGaugeLength) {
                level = 4;
            }
            return level;
        }
    }

    /// <summary>
    /// Upper edge of the current level band in absolute points; levels 3 and 4 both use the full
    /// gauge length.
    /// </summary>
    private float DkdkGaugeLength {
        get {
            float length = cut.DkdkGaugeLength;
            switch (DkdkLevel) {
            case 1:
                length = cut.DkdkLevelStep1;
                break;
            case 2:
                length = cut.DkdkLevelStep2;
                break;
            }
            return length;
        }
    }

    /// <summary>
    /// Lower edge, or floor, of the current band: 0 at level 1, and level 4 shares level 3's floor.
    /// A normal shot that would drop the point below this floor ends the session badly.
    /// </summary>
    private float BeforeDkdkGaugeLength {
        get {
            float length = 0f;
            switch (DkdkLevel) {
            case 2:
                length = cut.DkdkLevelStep1;
                break;
            case 3:
            case 4:
                length = cut.DkdkLevelStep2;
                break;
            }
            return length;
        }
    }

    /// <summary>
    /// Photos held, saved plus taken this session. The label shows the count against MaxMemory, and
    /// the shot button and its icon turn gray once the limit is reached; 24 of 24 shows "24 / 24"
    /// in gray.
    /// </summary>
    private int CurrentMemory {
        get {
            return currentMemory;
        }
        set {
            currentMemory = value;
            lblMemory.text = string.Format("{0:D2} / {1:D2}", CurrentMemory, MaxMemory);
            btnShot.defaultColor = currentMemory < MaxMemory ? Color.white : Color.gray;
            imgShot.color = btnShot.defaultColor;
        }
    }

    /// <summary>
    /// Memory limit; setting it redraws the same label and button color, so a purchase that raises
    /// it re-enables shooting at once.
    /// </summary>
    private int MaxMemory {
        get {
            return maxMemory;
        }
        set {
            maxMemory = value;
            lblMemory.text = string.Format("{0:D2} / {1:D2}", CurrentMemory, MaxMemory);
            btnShot.defaultColor = CurrentMemory < MaxMemory ? Color.white : Color.gray;
            imgShot.color = btnShot.defaultColor;
        }
    }

	/// <summary>
	/// Per-frame work: tutorial shot gating, burst countdown, gauge coloring, gauge fill animation
	/// and idle tips. The countdown runs only while the DkdkMode state is active, isDkdk is set and
	/// the first burst shot has started the timer.
	/// </summary>
	void Update() {
		TutorialEvent("IsShotEnable");
		if (IsDkdkMode && isDkdk) {
			if (isBurstTimeStart) {
				dkdkTime -= Time.deltaTime;
			}
			if (dkdkTime < 0f) {
				imgGauge.spriteName = SPRITE_GAUGE_NORMAL;
				// Reassigning the same value reruns the setter, so the fill and labels, which the
				// rainbow display overwrote, show the real point again.
				DkdkPoint = DkdkPoint;
				dkdkTime = 0f;
				dkdkShotCount = 0;
				isDkdk = false;
				// Leaves DkdkMode; the following states sum the burst shots and animate the gauge.
				GoNext();
			} else if (dkdkEffect == null || !dkdkEffect) {
				var effect = SingletonMonoBehaviour<UIEffect>.Instance.PlayEffect(dkdkEffectPrefab);
				dkdkEffect = effect.GetComponent<HeartBeat>();
				dkdkEffect.Ready();
			}
		}
		// Rainbow display: full bar at half alpha, with the hue advancing 360 degrees per second,
		// so the color cycles once a second.
		if (imgGauge.spriteName == SPRITE_GAUGE_DKDK) {
			imgGauge.alpha = 0.5f;
			imgGauge.fillAmount = 1f;
			hue += 360f * Time.deltaTime;
			if (hue >= 360f) {
				hue -= 360f;
			}
			imgGauge.color = ColorHSV.FromHsv((int)hue, 255, 255);
		} else {
			imgGauge.alpha = 1f;
			imgGauge.color = Color.white;
		}
		// Steps DkdkPoint toward targetPoint while AddDkdkGauge is active. The step is a hundredth
		// of the total gain, at least 1, raised to a hundredth of the current band's upper edge,
		// and cut so it never passes the target. For example, with start 120, target 220 and a
		// level 2 edge of 200, max(100/100, 1) is 1, then max(1, 2) is 2, so the climb takes 50
		// frames.
		if (fsm.ActiveStateName.Equals("AddDkdkGauge") && DkdkPoint < targetPoint) {
			var step = Mathf.Max((targetPoint - dkdkModeStartPoint) / 100, 1);
			step = Mathf.Max(step, Mathf.RoundToInt(DkdkGaugeLength / 100f));
			if (DkdkPoint + step > targetPoint) {
				step = targetPoint - DkdkPoint;
			}
			if (step < 1) {
				step = 1;
			}
			DkdkPoint += step;
		}
		// Idle tips: once the session's free time runs below zero, a tips overlay is added and its
		// texture loaded. When a button press resets freeTime to a positive value, the overlay is
		// destroyed.
		if (IsReady) {
			if (photoSession.freeTime < 0f && photoSessionTips == null) {
				var tips = NGUITools.AddChild(SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.topPanel.gameObject, photoSessionTipsPref);
				photoSessionTips = tips.GetComponent<UITexture>();
				SingletonMonoBehaviour<TextureManager>.Instance.LoadPhotoSession("photosession_tips", (Texture2D tex) => {
					// A tap before the load ends has taken the tips away again.
					if (photoSessionTips == null) return;
					photoSessionTips.gameObject.SetActive(true);
					photoSessionTips.mainTexture = tex;
				});
			} else if (photoSession.freeTime > 0f && photoSessionTips != null) {
				Destroy(photoSessionTips.gameObject);
				photoSessionTips = null;
			}
		}
	}

	/// <summary>
	/// Resets the scene for the cut taken from args["cut"]. cut must be set first because the
	/// DkdkPoint setter and the message lookups read it. The starting point is 10 plus 4 per
	/// intimacy level, so intimacy 5 gives 30.
	/// </summary>
	void InitSceneObject() {
        SingletonMonoBehaviour<TextureManager>.Instance.LoadPhotoSession("foot_photosession_bg", (Texture2D tex) =>{
            imgBottomBackground.mainTexture = tex;
        });
		photoSession.isMoveEnable = false;
		burst.gameObject.SetActive (false);

        cut = (MCut)args["cut"];
        situation = cut.Situation;
        character = MCharacter.Find(obj => obj.Id == situation.CharacterId);
        sceneNormalMessage = cut.NormalMessage;
		sceneDkdkMessage = cut.DkdkMessage;
		generalNormalMessage = MMessageCut.GetGeneralMessage (character.Id, cut.IsNormal);
		generalDkdkMessage = MMessageDkdk.GetGeneralMessage (character.Id, cut.IsNormal);
		generalCriticalMessage = MMessageCritical.GetGeneralMessage (character.Id, cut.IsNormal);
        DkdkPoint = 10 + TCharacter.Get(character.Id).IntimacyLevel * 4;
        // The tutorial allows 24 photos; otherwise the limit is the user's memory limit. MaxMemory
        // is set before CurrentMemory, and both setters use btnShot from Awake.
        MaxMemory = SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial ? 24 : SingletonMonoBehaviour<UserDataManager>.Instance.User.MemoryLimitPlus;
        // Only non-empty saved photo slots count toward memory.
        CurrentMemory = SingletonMonoBehaviour<UserDataManager>.Instance.Photo.FindAll(obj => !obj.IsEmpty).Count;
        // Slides the bottom bar up from -540 to -440 over half a second.
        bottom.gameObject.transform.localPosition = new Vector3(0f, -540f, 0f);
		iTween.MoveTo(bottom, iTween.Hash("y", -440, "time", 0.5f, "islocal", true));
        photoData.Clear();
		imgCritical.Hide ();
        imgCritical.SetInfo(cut.Critical, photoSession);
		moodManager.SetInfo (cut, photoSession);
		dkdkTime = 0f;
		isDkdk = false;
		imgCritical.isDkdk = false;
        tweenFlash.gameObject.SetActive(false);
        if (messageWindow != null)
        {
            Destroy(messageWindow);
			messageWindow = null;
        }
		if (dkdkEffect != null) {
			Destroy (dkdkEffect.gameObject);
			dkdkEffect = null;
		}

		// The preloader passed in args is removed now that the scene is set up; a missing entry or
		// one of another type yields null and is skipped.
		var preloader = args ["preloader"] as UIPreloader;
		if (preloader != null) {
			Destroy (preloader.gameObject);
		}

		positive = 0;
		pleasure = 0;
		isBadEnd = false;
		// Public copies of the level thresholds.
		level2 = cut.DkdkLevelStep1;
		level3 = cut.DkdkLevelStep2;
		level4 = cut.DkdkGaugeLength;
		isBurstTimeStart = false;
		beforeVoiceId = -1;
		// The shot button starts in WAIT mode; a burst shot switches it to ENABLE, and the end of
		// burst mode sets WAIT again.
		shotButton.onTouchedParam = TouchManager.OnTouchedParam.WAIT;
    }

    /// <summary>
    /// Shows the header in its photo-session form with back enabled, and hides the footer.
    /// </summary>
    void InitHeader()
    {
        SingletonMonoBehaviour<Header>.Instance.IsBackEnable = true;
		SingletonMonoBehaviour<Header>.Instance.IsNormal = false;
        SingletonMonoBehaviour<Header>.Instance.SetHeader(Header.HeaderText.PHOTOSESSION);
        SingletonMonoBehaviour<Header>.Instance.Refresh();
        SingletonMonoBehaviour<Header>.Instance.Show(true);
        SingletonMonoBehaviour<Footer>.Instance.Hide(false);
    }

	/// <summary>
	/// Prepares the model with default eye and mouth parameters and blinking, loads the burst
	/// effect, and clears the statistics. The burst type is parsed by name from args["bt"], and
	/// Enum.Parse throws if that string names no BurstType member. In the tutorial, the LoadTexture
	/// hook advances the state instead.
	/// </summary>
	void LoadTexture () {
		photoSession.SetInfo (cut, cut.Parts);
        photoSession.model.EyeParam = 1;
        photoSession.model.MouthParam = 1;
        photoSession.model.EyeAnim = 1;
        photoSession.model.MouthAnim = 1;
		photoSession.model.SetEyeAnimation (true, 1.5f, 0.15f);
		UIBurst.BurstType bt = (UIBurst.BurstType)System.Enum.Parse(typeof(UIBurst.BurstType), args ["bt"].ToString());
		burst.type = bt;
		burst.LoadTexture ();
		InitAnalyzer ();

        if (TutorialEvent("LoadTexture")){

        } else {
            GoNext();
        }
	}
    
    /// <summary>
    /// Resets the model to the centre at half scale. If the cut or the character's general set has
    /// cut-start messages, it waits one second, shows them grouped, and holds until the window
    /// finishes or MESSAGE_LIMIT_TIME real seconds pass. The window is destroyed before moving on,
    /// so later AddMessage calls can open a new one.
    /// </summary>
    protected IEnumerator OnShowStartMessage()
    {
        photoSession.x = 0;
        photoSession.y = 0;
        photoSession.angle = 0;
        photoSession.scale = 0.5f;
        photoSession.transform.localPosition = Vector3.zero;
        photoSession.transform.localRotation = Quaternion.Euler(Vector3.zero);
        photoSession.transform.localScale = new Vector3(0.5f, 0.5f);
        
		var list = sceneDkdkMessage.FindAll(obj => obj.IsCutStartMessage);
		list.AddRange(generalDkdkMessage.FindAll(obj => obj.IsCutStartMessage));

        if (list.Count > 0)
        {
            yield return new WaitForSeconds(1.0f);

			list = MMessageDkdk.GetGroupMessage(list);
			List<UIMessageWindow.Message> messages = new List<UIMessageWindow.Message> ();
			foreach (var message in list) {
				messages.Add(new UIMessageWindow.Message(message, true));
			}

            AddMessage(messages);
            
            var time = Time.realtimeSinceStartup;
            while(messageWindow != null && (!messageWindow.IsFinished && Time.realtimeSinceStartup - time < MESSAGE_LIMIT_TIME))
            {
                yield return null;
            }
            if (messageWindow != null)
            {
                Destroy(messageWindow.gameObject);
                messageWindow = null;
            }
        }
        GoNext();
    }

    /// <summary>
    /// Enables dragging, the effect camera and touch, then advances; the tutorial replaces this
    /// with a help window and a notice.
    /// </summary>
    void OnStartSession()
    {
        if (TutorialEvent("OnStartSession")){

        } else {
            photoSession.isMoveEnable = true;
            SingletonMonoBehaviour<UIEffect>.Instance.cam.gameObject.SetActive(true);
            SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
            GoNext();
        }
    }

    /// <summary>
    /// First state of burst mode after a critical shot. It switches the sound and sets isDkdk so
    /// Update's countdown and heartbeat can run. It locks movement and tweens the model back to the
    /// centre at half scale while the start banner slides in, then waits 2.5 seconds.
    /// </summary>
    IEnumerator OnDkdkStartAnimation()
    {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.BURST_MODE);
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM (SoundManager.BGMPath.DKDK_MODE);
		isDkdk = true;
		burst.StartAnimation ();
		photoSession.isMoveEnable = false;
        var x = 0f;
        var y = 0f;
        var s = 0.5f;
        iTween.ScaleTo(photoSession.gameObject, iTween.Hash("x", s, "y", s, "time", 0.5f));
        iTween.MoveTo(photoSession.gameObject, iTween.Hash("x", x, "y", y, "islocal", true, "time", 0.5f));
		SingletonMonoBehaviour<TextureManager>.Instance.LoadPhotoSession ("dokidoki_start", (Texture2D tex) => {
			ModelSceneManager.Instance.SlideTexture (tex, 640, 200, 1.5f, SoundManager.SEPath.NONE);
		});
        yield return new WaitForSeconds(2.5f);
        GoNext();
    }

    /// <summary>
    /// Clears any open message window and its voice object first, because AddMessage ignores calls
    /// while a window exists. The critical lines are those of the critical point that was hit plus
    /// the character's general ones matching the current level.
    /// </summary>
    IEnumerator OnShowCritical()
    {
		if (messageWindow != null) {
			if (messageWindow.objVoice != null) {
				Destroy (messageWindow.objVoice);
			}
			Destroy (messageWindow.gameObject);
			messageWindow = null;
		}
		List <UIMessageWindow.Message> message = new List<UIMessageWindow.Message>();
		imgCritical.Hide(critical);
		var sceneCriticalMessage = critical.Message.FindAll(obj => obj.DkdkGaugeLevel == DkdkLevel);
		sceneCriticalMessage.AddRange(generalCriticalMessage.FindAll(obj => obj.DkdkGaugeLevel == DkdkLevel));

		if (sceneCriticalMessage.Count > 0){
			sceneCriticalMessage = MMessageCritical.GetGroupMessage (sceneCriticalMessage);
			foreach(var criticalMessage in sceneCriticalMessage){
				message.Add(new UIMessageWindow.Message(criticalMessage, true));
			}
			AddMessage(message);
		}
		
		var time = Time.realtimeSinceStartup;
		while((messageWindow != null && (!messageWindow.IsFinished && Time.realtimeSinceStartup - time < MESSAGE_LIMIT_TIME)))
		{
			yield return null;
		}
		if (messageWindow != null)
		{
			Destroy(messageWindow.gameObject);
			messageWindow = null;
		}

		GoNext();
    }
	
    /// <summary>
    /// Brings the stored pose values in line with the tweened transform before movement is
    /// re-enabled.
    /// </summary>
    void OnEndDkdkStrtAnimation()
    {
        photoSession.x = 0f;
        photoSession.y = 0f;
        photoSession.scale = 0.5f;
        photoSession.isMoveEnable = true;
        GoNext();
    }

    void OnDkdkMode()
    {
        if (isDkdk) return;
    }

    /// <summary>
    /// Ends burst mode: accumulated mood is reset. The target is the current point plus the summed
    /// burst points, capped at the top of the current band at levels 1 and 2, so one burst lifts at
    /// most one level. For example, at level 1 with Step1 100, point 60 and a burst total of 70,
    /// 130 is capped to 100 and reaches level 2 exactly. At levels 3 and 4 no cap applies.
    /// </summary>
    void OnDkdkModeFinished()
    {
		shotButton.onTouchedParam = TouchManager.OnTouchedParam.WAIT;
        pleasure = 0;
        positive = 0;
        imgCritical.isDkdk = false;
		targetPoint = DkdkPoint + dkdkModeShotPoint;
		var value = targetPoint;
		switch (DkdkLevel) {
		case 1:
			value = cut.DkdkLevelStep1;
			break;
		case 2:
			value = cut.DkdkLevelStep2;
			break;

		}
		targetPoint = Mathf.Min (targetPoint, value);
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM (SoundManager.BGMPath.PHOTO_SESSION);
		burst.EndAnimation ();
        GoNext();
    }

    /// <summary>
    /// Waits while Update animates the gauge up to targetPoint. Touch is disabled, but the
    /// disabled-touch callback lets a tap skip the wait, and the next state then sets the point to
    /// the target directly. The looping gauge sound is destroyed and touch restored before
    /// advancing.
    /// </summary>
    IEnumerator OnAddDkdkGauge()
    {
        SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
		bool isSkip = false;
		SingletonMonoBehaviour<TouchManager>.Instance.disableTouchedAction = (() => {
            isSkip = true;
		});
		var se = SingletonMonoBehaviour<SoundManager>.Instance.LoopSE(SoundManager.SEPath.GAUGE_ADD);
		if (se != null) {
			se.SetPitch (3f, 2f);
        }
		while (DkdkPoint < targetPoint && !isSkip) {
            yield return null;
        }
		if (se != null && se.gameObject != null) {
			Destroy (se.gameObject);
		}
        SingletonMonoBehaviour<TouchManager>.Instance.disableTouchedAction = null;
        SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
        GoNext();
    }

    /// <summary>
    /// Snaps to the target, which covers a skipped animation, and compares the level with the one
    /// at the critical shot. A gain goes POSITIVE to the level-up state; otherwise the face is
    /// reset, cheeks are shown from level 3, and the state goes NEGATIVE.
    /// </summary>
    void OnCheckDkdkLevelUp()
    {
        DkdkPoint = targetPoint;
		if (dkdkModeStartLevel < DkdkLevel) {
			Positive();
		} else {
            if (photoSession.model != null) {
                photoSession.model.EyeParam = 1;
                photoSession.model.MouthParam = 1;
                photoSession.model.CheekParam = DkdkLevel >= 3 ? 1 : 0;
            }
            Negative();
        }
    }

    /// <summary>
    /// Plays the level-up cue, circles and banner, then waits 2.5 seconds. It then looks for
    /// level-up messages from the current level downward, never below level 2: at level 3 it tries
    /// 3 then 2, and keeps the first level that has any.
    /// </summary>
    IEnumerator OnDkdkLevelUp()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.GAUGE_MAX);
		List<UICircle.Param> circles = new List<UICircle.Param>();
		circles.Add (new UICircle.Param (176f, 382f));
		circles.Add (new UICircle.Param (176f, 382f));
		circles.Add (new UICircle.Param (176f, 382f));
		ModelSceneManager.Instance.SetCircle (0.15f, circles.ToArray());
        var path = TextureManager.PATH + "Common/alert_levelup";
        SingletonMonoBehaviour<TextureManager>.Instance.Load(path, (Texture2D tex) => {
            ModelSceneManager.Instance.SlideTexture(tex, 640, 200, 1.5f, SoundManager.SEPath.NONE);
		});
		yield return new WaitForSeconds (2.5f);
		List<MMessageDkdk> dkdkMessages = new List<MMessageDkdk> ();
		for (var i = 0; i < DkdkLevel; i++) {
            if (DkdkLevel - i < 2) break;
			dkdkMessages = sceneDkdkMessage.FindAll(obj => obj.DkdkGaugeLevel == DkdkLevel - i && obj.IsLevelUpMessage);
			dkdkMessages.AddRange (generalDkdkMessage.FindAll (obj => obj.DkdkGaugeLevel == DkdkLevel - i && obj.IsLevelUpMessage));
            if (dkdkMessages.Count > 0) break;
		}
		if (dkdkMessages.Count > 0) {
			dkdkMessages = MMessageDkdk.GetGroupMessage (dkdkMessages);
			var messages = new List<UIMessageWindow.Message>();
			foreach (var dkdkMessage in dkdkMessages) {
				messages.Add (new UIMessageWindow.Message (dkdkMessage, true));
			}
			if (messages.Count > 0) {
				AddMessage (messages);
				var time = Time.realtimeSinceStartup;
				while (messageWindow != null && (!messageWindow.IsFinished && Time.realtimeSinceStartup - time < MESSAGE_LIMIT_TIME)) {
                    yield return null;
                }
                if (messageWindow != null) {
                    Destroy (messageWindow.gameObject);
                    messageWindow = null;
                }
			}
		}
		GoNext ();
    }

    /// <summary>
    /// Freezes the model and asks whether to end the session, with different texts in the tutorial.
    /// Yes sends POSITIVE; No unfreezes and returns to burst mode if one is running, otherwise
    /// NEGATIVE.
    /// </summary>
    void OnConfirmBack()
    {
		photoSession.isMoveEnable = false;
        var title = "撮影終了";
        var message = "撮影を終了して直前の画面に戻ります\nよろしいですか？";
        string posButton = "はい";
        string negButton = "いいえ";
        if (SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial)
        {
            title = "チュートリアル終了";
            message = "チュートリアルを終了して\nゲームタイトルへ移動します\n\nもっとモデルと仲良くなって\nいろんな写真を撮影しましょう！";
            posButton = "終了";
            negButton = "続行";
        }
        ModelSceneManager.Instance.OpenDoubleMessageWindow(
            title,
            message,
            () =>
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                Positive();
            },
            () =>
            {
				photoSession.isMoveEnable = true;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
                if (isDkdk) {
                    fsm.SendEvent("GO_DKDK_MODE");
                } else {
                    Negative();
                }
            }, posButton, negButton);
    }

    /// <summary>
    /// Stops the music, covers the screen with a black panel keyed by the current time string,
    /// plays the bad-end sound and advances after two seconds.
    /// </summary>
    IEnumerator OnBadEnd()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.StopBGM();
        string id = Time.realtimeSinceStartup.ToString();
        SingletonMonoBehaviour<BlackPanelManager>.Instance.Show(id);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.BAD_END);
        yield return new WaitForSeconds(2f);
        GoNext();
    }

    MCut cut;
    MSituation situation;
    MCharacter character;
	List<MMessageDkdk> sceneDkdkMessage;
	List<MMessageCut> sceneNormalMessage;
	List<MMessageDkdk> generalDkdkMessage;
	List<MMessageCut> generalNormalMessage;
	List<MMessageCritical> generalCriticalMessage;

    public GameObject statePrefab;
    private int beforeVoiceId = -1;
    

	public int positive = 0;
	public int pleasure = 0;

	public int level2, level3, level4;

	public UIMoodManager moodManager;
    
    private bool isBadEnd = false;

    /// <summary>
    /// If the session ends during a burst, the burst effect and rainbow gauge are ended first.
    /// Statistics are sent with the final level and point, where success means not a bad end. The
    /// result banner for the outcome then slides in while the model returns to the centre, and
    /// after 2.5 seconds a bad end is routed to its own branch.
    /// </summary>
    IEnumerator OnShowEndEffect()
    {
		if (imgCritical.isDkdk) {

			imgCritical.isDkdk = false;
			burst.EndAnimation ();
			imgGauge.spriteName = SPRITE_GAUGE_NORMAL;
		}
		SingletonMonoBehaviour<AnalysisManager>.Instance.PhotoSessionEnd (
			cut, photoData.Count, 
			_level_1_shot_count, 
			_level_2_shot_count, 
			_level_3_shot_count, 
			_level_4_shot_count, 
			_good_count, 
			_normal_count, 
			_bad_count, 
			_excelent_count, 
			_critical_count, 
			_plesure_total, 
			_positive_total, 
			_memory_buy, 
            DkdkLevel, 
            DkdkPoint, 
            !isBadEnd, 
            ModelSceneManager.Instance._SceneStayTime);
        var path = string.Empty;
        var se = SoundManager.SEPath.NONE;
        if (isBadEnd) {
            path = "photosession_result_bad";
            se = SoundManager.SEPath.PHOTO_SESSION_BAD;
		} else {
            // Level 1 uses the "normal" graphic, level 4 "perfect", and levels 2 to 3 "nice". The
            // sound enum names do not match the graphic names.
            switch(DkdkLevel) {
            case 1:
                path = "photosession_result_normal";
                se = SoundManager.SEPath.PHOTO_SESSION_NICE;
                break;
            case 4:
                path = "photosession_result_perfect";
                se = SoundManager.SEPath.PHOTO_SEESION_EXCELENT;
                break;
            default:
                path = "photosession_result_nice";
                se = SoundManager.SEPath.PHOTO_SESSION_NORMAL;
                break;
            }
        }
        SingletonMonoBehaviour<TextureManager>.Instance.LoadPhotoSession(path, (Texture2D tex) => {
			ModelSceneManager.Instance.SlideTexture(tex, 640, 200, 1.5f, se);
		});
		var x = 0f;
        var y = 0f;
        var s = 0.5f;
        iTween.ScaleTo(photoSession.gameObject, iTween.Hash("x", s, "y", s, "time", 0.5f));
        iTween.MoveTo(photoSession.gameObject, iTween.Hash("x", x, "y", y, "islocal", true, "time", 0.5f));
		yield return new WaitForSeconds(2.5f);
        if (isBadEnd) {
            fsm.SendEvent("GO_BAD_END");
        } else {
            GoNext();
        }
    }

    /// <summary>
    /// Shows an angry face and plays only the voice of the first grouped bad-end message, chosen
    /// from the current level downward to level 1. After half a second it looks up the voice object
    /// by name and waits another half second. It then holds while that object exists, for at most
    /// MESSAGE_LIMIT_TIME since the voice started.
    /// </summary>
    IEnumerator OnShowBadEndMessage()
    {
        var face = ModelSceneManager.Instance.ShowFace(character, UIFace.State.ANGRY, null, null);
		var endMessage = sceneDkdkMessage.FindAll(obj => obj.IsBudEndMessage);
		var generalEndMessage = generalDkdkMessage.FindAll(obj => obj.IsBudEndMessage);
		var list = new List<MMessageDkdk>();
		for (var i = 0; i < DkdkLevel; i++) {
			list = endMessage.FindAll(obj => obj.DkdkGaugeLevel == DkdkLevel - i);
			list.AddRange (generalEndMessage.FindAll (obj => obj.DkdkGaugeLevel == DkdkLevel - i));
			if (list.Count > 0) break;
		}
		if (list.Count > 0) {
			list = MMessageDkdk.GetGroupMessage (list);
			var message = list [0];
			GameObject sound = null;
			SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(character.Id, message.VoiceId, sound);
			var time = Time.realtimeSinceStartup;
			yield return new WaitForSeconds (0.5f);
			sound = GameObject.Find ("_voice_effect");
			yield return new WaitForSeconds (0.5f);
			while (sound != null && Time.realtimeSinceStartup - time < MESSAGE_LIMIT_TIME) {
				yield return null;
			}
		}
        face.Close();
        GoNext();
    }

    /// <summary>
    /// Closing lines: the cut-end messages from the highest level at or below the current one that
    /// has any, shown and awaited like the other message states.
    /// </summary>
    IEnumerator OnShowEndMessage()
    {
		var endMessage = sceneDkdkMessage.FindAll(obj => obj.IsCutEndMessage);
		var generalEndMessage = generalDkdkMessage.FindAll(obj => obj.IsCutEndMessage);
		var list = new List<MMessageDkdk>();
		for (var i = 0; i < DkdkLevel; i++) {
			list = endMessage.FindAll(obj => obj.DkdkGaugeLevel == DkdkLevel - i);
			list.AddRange (generalEndMessage.FindAll (obj => obj.DkdkGaugeLevel == DkdkLevel - i));
			if (list.Count > 0) break;
		}
		if (list.Count > 0) {
			list = MMessageDkdk.GetGroupMessage (list);
			var messages = new List<UIMessageWindow.Message> ();
			foreach (var message in list) {
				messages.Add(new UIMessageWindow.Message(message, true));
			}
			if (messages.Count > 0) {
				AddMessage (messages);
				var time = Time.realtimeSinceStartup;
				while (messageWindow != null && (!messageWindow.IsFinished && Time.realtimeSinceStartup - time < MESSAGE_LIMIT_TIME)) {
					yield return null;
				}
				if (messageWindow != null) {
					Destroy (messageWindow.gameObject);
					messageWindow = null;
				}
			}
		}
		GoNext ();
    }

    /// <summary>
    /// Memory pack chosen in the purchase list and checked by OnCheckBuyMemory.
    /// </summary>
    private MItemSet selectedMemory;

	/// <summary>
	/// Points summed over the current burst: the critical bonus plus one shot unit at the critical
	/// shot, then more per burst shot. OnDkdkModeFinished adds the total to the gauge.
	/// </summary>
	private int dkdkModeShotPoint;
	/// <summary>
	/// Point the gauge animates to after a burst.
	/// </summary>
	private int targetPoint;
	/// <summary>
	/// Critical point hit by the last non-burst shot; OnShowCritical reads its messages.
	/// </summary>
	private MCritical critical;
	/// <summary>
	/// Set by the first burst shot to start the countdown; after the burst it also forces the next
	/// normal shot's message to show.
	/// </summary>
	private bool isBurstTimeStart;
    /// <summary>
    /// Builds the upload list from the saved non-empty photos, sorted by id, plus this session's
    /// photos placed in order into the free ids of 1..CurrentMemory. For example, saved ids 1, 2
    /// and 4 with two new photos give CurrentMemory 5, so the new photos get ids 3 and 5. A new
    /// photo left without a free id in that range is not added. The list ends sorted by descending
    /// id, and with no new photos the state goes NEGATIVE.
    /// </summary>
    void OnCreatePostData()
    {
        if (photoData.Count < 1)
        {
            Negative();
            return;
        }
        postData.Clear();
        var addCount = 0;
        postData = SingletonMonoBehaviour<UserDataManager>.Instance.Photo.FindAll(obj => !obj.IsEmpty);
        if(postData.Count > 0)
        {
            postData.Sort((x, y) =>
            {
                return x.PhotoId - y.PhotoId;    
            });
        }
        var ids = new List<int>();
        foreach(var photo in postData)
        {
            ids.Add(photo.PhotoId);
        }
        for (int i = 0; i < CurrentMemory; i++) {
            int index = i + 1;
            if (ids.Contains(index)) continue;
            if (addCount < photoData.Count) {
                TPhoto img = photoData[addCount];
                img.PhotoId = index;
                postData.Add(img);
                addCount++;
            }
        }
        postData.Sort((x, y) =>
        {
            return y.PhotoId - x.PhotoId;
        });
        Positive();
    }
    
    private List<TPhoto> postData = new List<TPhoto>();
    private List<TPhoto> photoData = new List<TPhoto>();

    /// <summary>
    /// Posts the cut id, final level and photo list. A reply that is not a dictionary, has a
    /// missing or zero status, or lacks a contents dictionary shows a connection error and goes
    /// NEGATIVE on OK. A transport error goes NEGATIVE without a dialog. The tutorial hook replaces
    /// the call entirely.
    /// </summary>
    void OnConnectServer()
    {
        if (TutorialEvent("OnConnectServer")) return;
        SingletonMonoBehaviour<APIManager>.Instance.ActionCutEnd(cut.Id, DkdkLevel, postData, (string success) =>
        {
            var dic = Serializer.Deserialize(success) as Dictionary<string, object>;
            if (dic == null)
            {
                ConnectError(()=>{
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                    Negative();
                });
                return;
            }
            int statusCode = dic.ContainsKey("status") ? int.Parse(dic["status"].ToString()) : 0;
            if (statusCode == 0)
            {
                ConnectError(()=>{
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                    Negative();
                });
                return;
            }

            var contents = dic.ContainsKey("contents") ? dic["contents"] as Dictionary<string, object> : null;
            if (contents == null)
            {
                ConnectError(()=>{
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                    Negative();
                });
                return;
            }
			// Raises the stored best level for this cut only if the new level is higher.
			var unlocked = TUnlockedCut.Get (cut.Id);
			if (unlocked != null && DkdkLevel > unlocked.DkdkLevel) {
				unlocked.DkdkLevel = DkdkLevel;
			}

            var keys = new List<string>(contents.Keys);
            // The local album is replaced by the server's copy: each dictionary entry under
            // contents becomes a photo, and other entries are skipped.
            SingletonMonoBehaviour<UserDataManager>.Instance.Photo.Clear();
            foreach (var k in keys)
            {
                var _dic = contents[k] as Dictionary<string, object>;
                if (_dic != null)
                {
                    SingletonMonoBehaviour<UserDataManager>.Instance.Photo.Add(new TPhoto(_dic));
                }
            }
            
            Positive();
        }, (string error) =>
        {
            Negative();
        });
    }

    /// <summary>
    /// Warns that the photos taken will be discarded; Yes continues with POSITIVE, No with
    /// NEGATIVE.
    /// </summary>
    void OnConfirmNoSave()
    {
        ModelSceneManager.Instance.OpenDoubleMessageWindow("確認", "撮影したデータは破棄されますが\nよろしいですか？", () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
            Positive();
        }, () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
            Negative();
        }, "はい", "いいえ");
    }

    /// <summary>
    /// Writes user data to storage and advances.
    /// </summary>
    void OnSave()
    {
        SingletonMonoBehaviour<UserDataManager>.Instance.Save();
        GoNext();
    }

    /// <summary>
    /// Tears down the burst state, message window, effects and textures, then hides the black
    /// panel. It returns to the previous scene with the situation, the character id and is_reset
    /// false.
    /// </summary>
    void OnFinish()
    {
        if (TutorialEvent("OnFinish")) return;

        dkdkTime = 0f;
        isDkdk = false;
        tweenFlash.gameObject.SetActive(false);
        if (messageWindow != null)
        {
            Destroy(messageWindow);
			messageWindow = null;
        }
		if (dkdkEffect != null) {
			Destroy (dkdkEffect.gameObject);
			dkdkEffect = null;
		}
		burst.gameObject.SetActive (false);
        SingletonMonoBehaviour<UIEffect>.Instance.cam.gameObject.SetActive(false);
		photoSession.Release ();
		burst.Release ();
        Dictionary<string, object> param = new Dictionary<string, object>();
        param["situation"] = this.situation;
        param["character_id"] = this.character.Id;
        param["is_reset"] = false;
        SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide();
        ModelSceneManager.Instance.Return(param);
    }

    /// <summary>
    /// Opens the purchase choice under a black panel keyed by this object's name. Clearing
    /// onFinishedAction first drops any callback left from an earlier GT purchase. Cancel returns
    /// to burst mode or Ready and removes the panel.
    /// </summary>
    void OnShowMemoryWindow()
    {
        SingletonMonoBehaviour<BlackPanelManager>.Instance.Show(this.name);
		photoSession.isMoveEnable = false;
        SingletonMonoBehaviour<PurchaseManager>.Instance.onFinishedAction = null;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
        ModelSceneManager.Instance.OpenTripleMessageWindow("購入", "メモリ・GTを購入する事ができます", "メモリ購入", () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
            fsm.SendEvent("BUY_MEMORY");
        }, "GT購入", () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
            fsm.SendEvent("BUY_GT");
        }, "キャンセル", () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
            if (isDkdk) {
				fsm.SendEvent("GO_DKDK_MODE");
			} else {
				Negative();
            }
            SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide(this.name);
			photoSession.isMoveEnable = true;
        });
    }

    /// <summary>
    /// The chosen pack is kept for the checks in the next state.
    /// </summary>
    void OnOpenMemoryWindow()
    {
        MemoryBuyWindow window = ModelSceneManager.Instance.SetMessageWindow<MemoryBuyWindow>(memoryByWindowPrefab);
        window.SetInfo((MItemSet item)=>{
            selectedMemory = item;
            Positive();
        }, () =>
        {
            Negative();
        });
    }

    /// <summary>
    /// Refuses with a notice and NEGATIVE if money is short or any item in the pack would exceed
    /// its holding limit. Otherwise it asks for confirmation and keeps the confirmed set in
    /// buyItem.
    /// </summary>
    void OnCheckBuyMemory()
    {
        string title = string.Empty;
        string message = string.Empty;
        if (SingletonMonoBehaviour<UserDataManager>.Instance.User.Money < selectedMemory.Price)
        {
            title = "GT不足";
            message = "GTが足りません";
            ModelSceneManager.Instance.OpenSingleMessageWindow(title, message, () =>
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                Negative();
            }, "OK");
            return;
        }
        List<MItemSetValue> itemset = selectedMemory.ItemSetValue;
        foreach (MItemSetValue item in itemset)
        {
            if (!item.IsWithInLimit)
            {
                title = "所持数超過";
                message = "これ以上持てません";
                ModelSceneManager.Instance.OpenSingleMessageWindow(title, message, () =>
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                    Negative();
                }, "OK");
                return;
            }
        }
        ShopItemBuyWindow window = ModelSceneManager.Instance.SetMessageWindow<ShopItemBuyWindow>(shopItemBuyWindowPrefab);
        window.SetInfo(selectedMemory, (MItemSet item) =>
        {
			buyItem = item;
            Positive();
        }, () =>
        {
            Negative();
        });
    }
	MItemSet buyItem;
    /// <summary>
    /// Buys buyItem on the server under a black panel keyed "buy". On success it records analytics
    /// and updates the user's money if the reply carries it; the panel stays until OnIncreaseOK. On
    /// failure the panel is hidden and the state goes NEGATIVE.
    /// </summary>
    void OnBuyMemory()
    {
        SingletonMonoBehaviour<BlackPanelManager>.Instance.Show ("buy");
		SingletonMonoBehaviour<APIManager>.Instance.ActionItemBuy(buyItem.Id, (string success)=>{
            //分析
            SingletonMonoBehaviour<AnalysisManager>.Instance.ConsumeGT("アイテム購入", this.name, buyItem.Price);
            SingletonMonoBehaviour<AnalysisManager>.Instance.BuyItem(buyItem, this.name);
            var dic = Serializer.Deserialize(success) as Dictionary<string, object>;
            var contents = dic.ContainsKey("contents") ? dic["contents"] as Dictionary<string, object> : null; 
            if (contents != null && contents.ContainsKey("money"))
            {
                TUser user = SingletonMonoBehaviour<UserDataManager>.Instance.User;
                user.Money = int.Parse(contents["money"].ToString());
            }
            Positive();
		}, (string error)=>{
			SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide("buy");
			Negative();
		});
    }

    /// <summary>
    /// New items are fetched from the server through the synchronizer, whose callbacks send
    /// POSITIVE or NEGATIVE. Otherwise the items are added locally and saved.
    /// </summary>
    void OnIncreaseMemory()
    {
        if (buyItem.IsNewItem) {
            SingletonMonoBehaviour<PlayerDataSynchronizer>.Instance.AddRequest(APIManager.PlayerDatas.ITEM, ConnectOK, ConnectNG);
		} else {
			buyItem.GainItems ();
			Positive ();
			SingletonMonoBehaviour<UserDataManager>.Instance.Save ();
		}
    }

    /// <summary>
    /// Counts the purchased slots as the rise of the limit over the old maximum, so 24 to 30 adds
    /// 6. It then applies the new limit, which refreshes the label and the shot button.
    /// </summary>
    void OnIncreaseOK()
    {
		SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide ("buy");
		_memory_buy += SingletonMonoBehaviour<UserDataManager>.Instance.User.MemoryLimitPlus - MaxMemory;
		MaxMemory = SingletonMonoBehaviour<UserDataManager>.Instance.User.MemoryLimitPlus;
		GoNext();
    }

    /// <summary>
    /// After a failed item update, offers to end the session; Yes also removes the purchase panel.
    /// </summary>
    void OnIncreaseNG()
    {
        ModelSceneManager.Instance.OpenDoubleMessageWindow("撮影終了", "撮影を終了して直前の画面に戻ります\nよろしいですか？", () =>
        {
            SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide(this.name);
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
            Positive();
        }, () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
			Negative();
        }, "はい", "いいえ");
    }

    /// <summary>
    /// Opens the GT charge flow; finishing the purchase and failing it both return NEGATIVE.
    /// </summary>
    void OnOpenGTWindow()
    {
        SingletonMonoBehaviour<Header>.Instance.OnClickChargeButton();
        SingletonMonoBehaviour<PurchaseManager>.Instance.onFinishedAction = () =>
        {
			Negative();
        };
		SingletonMonoBehaviour<PurchaseManager>.Instance.onErroredAction = () =>
		{
			Negative();
		};
    }

    void OnCheckBuyGT()
    {

    }

    void OnBuyGT()
    {

    }

    void OnIncreaseGT()
    {

    }

	/// <summary>
	/// Memory-full notice; OK unfreezes and resumes burst mode if one is running, otherwise it
	/// advances.
	/// </summary>
	void OnShowMemoryOver()
	{
		ModelSceneManager.Instance.OpenSingleMessageWindow ("メモリ不足", "撮影枚数が限界に達しました\n\nアルバムから写真を削除するか\nメモリ購入ボタンから\nメモリを購入してください", () => {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);
			photoSession.isMoveEnable = true;
			if (isDkdk) {
				fsm.SendEvent("GO_DKDK_MODE");
			} else {
				GoNext ();
			}
		}, "OK");
	}

    /// <summary>
    /// Handles a shot. Any press resets the idle timer, but only Ready or burst mode accepts it.
    /// Full memory sends the tutorial to the back flow and otherwise to the memory-over state. The
    /// shot captures the pose, face parameters, level and burst effect into a photo, then branches
    /// into a burst, critical or normal shot.
    /// </summary>
    void OnClickShotButton()
    {
		photoSession.freeTime = UIPhotoSession.TIME_LIMIT;
		if (!IsReady)return;
        if (CurrentMemory >= MaxMemory)
        {
            if(SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial) {
                OnClickBackButton();
            } else {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.ERROR);
				photoSession.isMoveEnable = false;
				fsm.SendEvent("GO_MEMORY_OVER");
            }
            return;
        }
		tweenFlash.ResetToBeginning ();
        tweenFlash.gameObject.SetActive(true);
        tweenFlash.PlayForward();
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CAMERA);
        var photo = new TPhoto();
        photo.CutId = cut.Id;
        photo.CharacterId = character.Id;
        // Format and parse round each value to one decimal; both use the current culture, so the
        // round trip stays consistent.
        photo.PositionX = float.Parse(string.Format("{0:0.0}", photoSession.transform.localPosition.x));
        photo.PositionY = float.Parse(string.Format("{0:0.0}", photoSession.transform.localPosition.y));
        photo.Rotation = float.Parse(string.Format("{0:0.0}", photoSession.transform.localRotation.eulerAngles.z));
        photo.ZoomValue = float.Parse(string.Format("{0:0.0}", photoSession.scale));
        photo.Cheeks = photoSession.model.CheekParam;
        photo.Eye = photoSession.model.EyeParam;
        photo.EyeAnim = photoSession.model.EyeAnim;
        photo.Mouth = photoSession.model.MouthParam;
        photo.MouthAnim = photoSession.model.MouthAnim;
        photo.DkdkLevel = DkdkLevel;
        photo.Sweat = 0;
        // Burst effect state is stored only while the burst object is active.
        photo.DkdkEffect = burst.gameObject.activeSelf ? burst.status.current : 0;
        photo.EffectAlpha = float.Parse(string.Format("{0:0.0}", burst.status.alpha));

        var message = new List <UIMessageWindow.Message>();

        switch(DkdkLevel) {
            case 1:
                _level_1_shot_count++;
                break;
            case 2:
                _level_2_shot_count++;
                break;
            case 3:
                _level_3_shot_count++;
                break;
            case 4:
                _level_4_shot_count++;
                break;
        }

        SingletonMonoBehaviour<AnalysisManager>.Instance.PhotoSessionShotScale(cut, photoSession.scale);
		// Mood targets count only from MOOD_SCALE zoom upward; below it the target is null.
		var target = photoSession.scale < MOOD_SCALE ? null : moodManager.NearestTarget;

		if (target != null) {
			// Mood is summed only outside burst mode and below level 4, with each total clamped to
			// -10..10: positive 8 plus 5 gives 10.
			if (!IsDkdkMode && DkdkLevel < 4) {
				positive += target.mood.Positive;
				pleasure += target.mood.Pleasure;
                positive = Mathf.Max(positive, -10);
                positive = Mathf.Min(positive, 10);
                pleasure = Mathf.Max(pleasure, -10);
                pleasure = Mathf.Min(pleasure, 10);
				if (target.mood.Pleasure > 0) {
					ModelSceneManager.Instance.RandomCircle (8, 0.15f, 1, SoundManager.SEPath.NONE);
				} else if (target.mood.Pleasure < 0) {
					ModelSceneManager.Instance.RandomCircle (8, 0.15f, 2, SoundManager.SEPath.NONE);
				}
			}
		}
		// A burst shot is saved, counted, and worth ShotUnit times (1 + shots/10), rounded. With
		// ShotUnit 10, the first shot adds 11 and the fifth adds 15. The first burst shot also
		// starts the countdown.
		if (IsDkdkMode) {
			_excelent_count++;
			isBurstTimeStart = true;
			shotButton.onTouchedParam = TouchManager.OnTouchedParam.ENABLE;
            photoData.Add(photo);
            CurrentMemory++;
			dkdkShotCount++;
            dkdkModeShotPoint += Mathf.RoundToInt (cut.ShotUnit * (1f + dkdkShotCount / 10f));
			// Burst lines exclude the last voice played. The list is narrowed to the highest level
			// at or below the current one that has any; if no level matches, the whole list is
			// kept.
			var dkdkMessages = sceneNormalMessage.FindAll (obj => obj.IsDkdkModeMessage && obj.VoiceId != beforeVoiceId);
			var generalDkdkMessages = generalNormalMessage.FindAll (obj => obj.IsDkdkModeMessage && obj.VoiceId != beforeVoiceId);
			var list = dkdkMessages;
			list.AddRange (generalDkdkMessages);
			for (var i = 0; i < DkdkLevel; i++) {
				var tmp = list.FindAll (obj => obj.DkdkGaugeLevel == DkdkLevel - i);
				if (tmp.Count > 0) {
					list = tmp;
					break;
				}
			}
			ShowState (UIPhotoSessionState.State.EXCELLENT, 0);
			list = MMessageCut.GetGroupMessage (list);
			foreach (var m in list) {
				message.Add (new UIMessageWindow.Message (m, true));
			}
		} else {
			// A critical shot is not saved as a photo. It records the burst's starting point and
			// level, seeds the burst total, and arms a DKDK_TIME timer whose countdown waits for
			// the first burst shot. It then turns the gauge rainbow before entering burst mode.
			critical = imgCritical.NearestInfo;
			if (critical != null) {
				_critical_count++;
				SingletonMonoBehaviour<AnalysisManager>.Instance.PhotoSessionShotCriticalPoint (cut, critical, DkdkLevel);
				dkdkShotCount = 0;
				dkdkModeShotPoint = critical.CriticalBonus + cut.ShotUnit;
				dkdkModeStartPoint = DkdkPoint;
				dkdkModeStartLevel = DkdkLevel;
				dkdkTime = DKDK_TIME;
				imgCritical.isDkdk = true;
				isDkdk = false;
				isBurstTimeStart = false;
				imgGauge.fillAmount = 1f;
				imgGauge.spriteName = SPRITE_GAUGE_DKDK;
				fsm.SendEvent ("GO_DKDK_MODE");
			} else {
				// A normal shot is saved and counted. Below level 4 the gain is ShotUnit times the
				// accumulated pleasure over 10, in integer math: ShotUnit 20 with pleasure 7 gives
				// 14, and with -3 gives -6.
				photoData.Add (photo);
                CurrentMemory++;
                var beforeDkdkLevel = DkdkLevel;
				if (DkdkLevel < 4) {
					var point = this.cut.ShotUnit * pleasure / 10;
					// A loss is cancelled when no target was hit or the target is neutral, and
					// becomes 1 when this target is pleasant despite a negative total.
					if (point < 0) {
						if (target == null) {
							point = 0;
						} else if (target.pleasure == 0) {
							point = 0;
						} else if (target.pleasure > 0) {
							point = 1;
						}
					}
					// A shot that would fall below the current band's floor ends the session
					// badly, except in the tutorial, where losses become 0. For example, at level
					// 2 with floor 100 and point 103, a gain of -6 gives 97, so the point is
					// clamped to 100 and GO_BAD_END is sent.
					if (DkdkPoint + point >= BeforeDkdkGaugeLength || SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial) {
						if (SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial && point < 0) point = 0;
						DkdkPoint += point;
                        var state = UIPhotoSessionState.State.NORMAL;
                        var value = 0;
						if (target != null) {
							_plesure_total += target.pleasure;
							_positive_total += target.positive;
							SingletonMonoBehaviour<AnalysisManager>.Instance.PhotoSessionShotMoodPoint(cut, target.mood);
							if (target.pleasure > 0) {
								state = UIPhotoSessionState.State.GOOD;
                                _good_count++;
							} else if (target.pleasure < 0) {
								state = UIPhotoSessionState.State.BAD;
								_bad_count++;
							} else {
								_normal_count++;
                            }
                            value = target.pleasure;
						}
                        ShowState(state, value);
					} else {
						DkdkPoint = (int)BeforeDkdkGaugeLength;
						isBadEnd = true;
						fsm.SendEvent("GO_BAD_END");
						photoSession.isMoveEnable = false;
						return;
					}
				}
				// A level change routes to the level-up state, which shows its own messages.
				if (beforeDkdkLevel < DkdkLevel) {

					fsm.SendEvent("GO_LEVELUP_MESSAGE");
				} else {
					// No line is spoken when a pleasant target is hit while the total pleasure is
					// still negative.
					if (target != null && target.pleasure > 0 && pleasure < 0) {

					} else {
						var messageList = new List<MMessageCut> ();
						for (var i = 0; i < DkdkLevel; i++) {
							messageList = sceneNormalMessage.FindAll (obj => obj.DkdkGaugeLevel == DkdkLevel - i && !obj.IsDkdkModeMessage && obj.VoiceId != beforeVoiceId);
							messageList.AddRange (generalNormalMessage.FindAll (obj => obj.DkdkGaugeLevel == DkdkLevel - i && !obj.IsDkdkModeMessage && obj.VoiceId != beforeVoiceId));
							if (messageList.Count > 0) {
                                break;
							}
						}
						messageList = MMessageCut.MoodCheck (messageList, positive, pleasure);
						if (messageList.Count > 0) {
							messageList = MMessageCut.GetGroupMessage (messageList);
							// Lines always show after a burst or when a target was hit; otherwise
							// they show with even odds, since the integer Random.Range excludes 2.
							if (isBurstTimeStart || target != null || UnityEngine.Random.Range (0, 2) == 0) {
								foreach (var m in messageList) {
									message.Add (new UIMessageWindow.Message (m, true));
								}
							}
							isBurstTimeStart = false;
						}
					}
				}
			}
		}
		// AddMessage ignores this if a window is already open.
		if (message.Count > 0) {
            AddMessage(message);
		}
        if (TutorialEvent("OnClickShotButton")){

        }
    }

    /// <summary>
    /// Opens the memory purchase flow when input is accepted.
    /// </summary>
    void OnClickMemoryButton()
    {
        if(TutorialEvent("OnClickMemoryButton"))return;
		photoSession.freeTime = UIPhotoSession.TIME_LIMIT;
        if (IsReady) {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
            fsm.SendEvent("OPEN_MEMORY_WINDOW");
        }
    }

    /// <summary>
    /// Back is accepted only when no message window is open.
    /// </summary>
    void OnClickBackButton()
    {
        if (TutorialEvent("OnClickBackButton")) return;
		photoSession.freeTime = UIPhotoSession.TIME_LIMIT;
        if (IsReady && messageWindow == null)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
            fsm.SendEvent("GO_BACK");
        }
    }

    /// <summary>
    /// Freezes the model and opens help; closing it advances.
    /// </summary>
    void OnShowHelpWindow()
    {
		photoSession.isMoveEnable = false;
        PhotoSessionHelpWindow window = SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.SetMessageWindow<PhotoSessionHelpWindow>(helpWindowPrefab);
        window.onfinishedAction = GoNext;
        window.Open();
    }

    /// <summary>
    /// Returns to burst mode if one was running.
    /// </summary>
    void OnCloseHelpWindow()
    {
        if (isDkdk) {
            fsm.SendEvent("GO_DKDK_MODE");
        } else {
            GoNext();
        }
		photoSession.isMoveEnable = true;
    }
	/// <summary>
	/// Opens a message window at WINDOW_Y only when none exists and there are messages, so calls
	/// made while one is open are dropped. Each message's voice becomes beforeVoiceId, so the
	/// searches in OnClickShotButton skip repeating the last voice.
	/// </summary>
	private void AddMessage(params UIMessageWindow.Message[] messages){
		if (messageWindow != null || messages.Length < 1) {
			return;
		}
		if (messageWindow != null && messageWindow.IsFinished)
		{
			Destroy(messageWindow.gameObject);
			messageWindow = null;
		}
		if (messageWindow == null || !messageWindow)
		{
			var window = NGUITools.AddChild(ModelSceneManager.Instance.topPanel.gameObject, messageWindowPrefab);
			window.transform.localPosition = new Vector3(0, WINDOW_Y);
			messageWindow = window.GetComponent<UIMessageWindow>();
			messageWindow.Model = photoSession.model;
			messageWindow.lblName.text = character.CharacterName;
		}
		foreach (var message in messages) {
			beforeVoiceId = message.voice;
			messageWindow.AddMessage (message);
		}
	}
	private void AddMessage(List<UIMessageWindow.Message> messages){
		AddMessage (messages.ToArray());
    }

	/// <summary>
	/// Resets the idle timer and goes back only when input is accepted.
	/// </summary>
	public override void OnClickHeaderBackButton () {
        photoSession.freeTime = UIPhotoSession.TIME_LIMIT;
        if (IsReady)
        {
            fsm.SendEvent("GO_BACK");
        }
	}

    /// <summary>
    /// Event helpers: GO_NEXT for the default transition, POSITIVE and NEGATIVE for two-way states.
    /// </summary>
    void GoNext() {
        fsm.SendEvent("GO_NEXT");
    }
    void Positive() {
        fsm.SendEvent("POSITIVE");
	}
    void Negative() {
        fsm.SendEvent("NEGATIVE");
    }
		
	private void ConnectError(System.Action action) {
		SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow("接続エラー", "サーバーとの接続に失敗しました", action, "OK");
	}

	/// <summary>
	/// Caches the state machine and the shot button before any state runs, since the memory setters
	/// need btnShot; the tutorial hooks are registered here too.
	/// </summary>
	void Awake()
	{
		fsm = GetComponent<PlayMakerFSM> ();
        btnShot = imgShot.GetComponent<UIButton>();
		TutorialSetting ();
	}
	
	/// <summary>
	/// Sets the drawing depths of the model body and the burst effect.
	/// </summary>
	void Start () {
        photoSession.model.BodyDepth = 7;
        burst.BaseDepth = 1;
		
    }

    /// <summary>
    /// Charge flow. If the purchase service is not ready, an error sends NEGATIVE. A pending
    /// receipt offers to resend it to the game server. Otherwise the item list opens, and cancel
    /// sends NEGATIVE.
    /// </summary>
    public override void OnClickChargeButton () {
        bool isReady = SingletonMonoBehaviour<PurchaseManager>.Instance.IsReady;
        var title = "データ取得エラー";
        var message = "GTのデータが取得できておりません\n\nTOP画面に戻ってGTのデータを\n再度取得し直してください";
        if (!isReady)
        {
            SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow(title, message, () =>
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                Negative();
            }, "OK");
            return;	
        }
		if (SingletonMonoBehaviour<PurchaseManager>.Instance.HasReceipt)
		{
			SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenDoubleMessageWindow("中断データ発見", "中断した購入記録を発見しました\n記録を送信して購入処理を完了させてください", () =>
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
				SingletonMonoBehaviour<PurchaseManager>.Instance.ConnectReady();
				SingletonMonoBehaviour<PurchaseManager>.Instance.ConnectGameServer();
			}, () =>
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
                Negative();
			}, "はい", "いいえ");
			return;		
		}
        PurchaseItemWindow itemWindow = SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.SetMessageWindow<PurchaseItemWindow>(SingletonMonoBehaviour<Header>.Instance.purchaseItemPrefab);
        itemWindow.onCancelAction = () =>
        {
            Negative();
        };
        itemWindow.SetInfo(this.gameObject, "OnClickPurchaseItemButton");
	}

	protected override bool IsShowHelpButton {
		get {
			return true;
		}
	}

	/// <summary>
	/// Help opens only when input is accepted, and resets the idle timer.
	/// </summary>
	public override void OnClickHelpButton() {
		if (!IsReady) {
			return;
		}
		photoSession.freeTime = UIPhotoSession.TIME_LIMIT;
		fsm.SendEvent ("GO_HELP");
	}

    void ConnectOK(string success)
    {
        Positive();
    }

    void ConnectNG(string error)
    {
        Negative();
	}
	/// <summary>
	/// Spawns a result card at screen centre on the top panel showing the shot's rating and value.
	/// </summary>
	private void ShowState(UIPhotoSessionState.State state, int value) {
		var card = NGUITools.AddChild(ModelSceneManager.Instance.topPanel.gameObject, statePrefab);
		card.transform.localPosition = new Vector3 (0f, 0f);
		card.GetComponent<UIPhotoSessionState> ().SetInfo (state, value);
	}
	/// <summary>
	/// Tutorial stages in order; each handler below moves tutorialStep on once its stage's dialogue
	/// ends.
	/// </summary>
	public enum TutorialStep {
		MOVE_AND_SHOT,
		ROTATE,
		PINCH,
		CRITICAL_POINT,
		CRITICAL_SHOT,
		BACK,
	}

	TutorialStep tutorialStep;
	/// <summary>
	/// Registers the tutorial handlers on tutorialAction only during the tutorial; each handler
	/// returns false unless given its own method name.
	/// </summary>
	void TutorialSetting() {
		if (SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial) {
			tutorialAction = new TutorialAction (_LoadTexture);
			tutorialAction += new TutorialAction (_OnStartSession);
			tutorialAction += new TutorialAction (_OnConnectServer);
			tutorialAction += new TutorialAction (_OnFinish);
			tutorialAction += new TutorialAction (_OnClickMemoryButton);
		}
	}

    /// <summary>
    /// Tutorial load: removes the scene cover and advances in place of the normal step.
    /// </summary>
    private bool _LoadTexture(string methodName) {
        if (methodName != "LoadTexture") return false;
		SingletonMonoBehaviour<SceneCover>.Instance.Hide ("ModelScene1");
		GoNext ();
        return true;
    }

    /// <summary>
    /// Tutorial start: the help window is shown, then a notice, and only the notice's OK enables
    /// movement, the effect camera and touch.
    /// </summary>
    private bool _OnStartSession(string methodName) {
        if (methodName != "OnStartSession") return false;
		var window = SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.SetMessageWindow<PhotoSessionHelpWindow>(helpWindowPrefab);
        window.isReadOk = false;
        window.onfinishedAction = () => {
			SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow("チュートリアル開始", "チュートリアル中は\n写真保存メモリーを多くしています！\n\nいろんな角度からシャッターを切ってモデルの反応を見てみましょう！\n\n※写真はアルバムに保存されません", () => {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
				photoSession.isMoveEnable = true;
				SingletonMonoBehaviour<UIEffect>.Instance.cam.gameObject.SetActive(true);
				SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
				GoNext();
			}, "OK");
		};
        window.Open();
        return true;
    }

    /// <summary>
    /// Explains the burst after its animation, then sets the critical-shot stage, re-enables
    /// movement and touch, and advances.
    /// </summary>
    private bool _OnEndDkdkStrtAnimation(string methodName) {
        if (methodName != "OnEndDkdkStrtAnimation") return false;
		
		SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow ();
		var window = SingletonMonoBehaviour<TutorialManager>.Instance.GetCharacterWindow ();
		window.imgFace.spriteName = "face_navi";
		var message = CharacterMessageWindow.GetMessage (29, () => {
			SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow ();
			window.Close ();
			tutorialStep = TutorialStep.CRITICAL_SHOT;
            photoSession.isMoveEnable = true;
			SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable ();
            GoNext();
        });
		window.AddMessages (message);
		window.Open ();

        return true;
    }

    /// <summary>
    /// Level-up explanation. A No answer plays message 33, whose action reruns the last action of
    /// message 30, which places the arrow and asks again, so the question repeats until Yes.
    /// </summary>
    private bool _OnDkdkLevelUp(string methodName) {
        if (methodName != "OnDkdkLevelUp") return false;
		SingletonMonoBehaviour<TutorialManager>.Instance.GoNext();
		SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow ();
		var window = SingletonMonoBehaviour<TutorialManager>.Instance.GetCharacterWindow ();
		window.imgFace.spriteName = "face_navi";
		var message30 = new List<CharacterMessageWindow.Message> ();
		var message31 = new List<CharacterMessageWindow.Message> ();
		var message32 = new List<CharacterMessageWindow.Message> ();
		var message33 = new List<CharacterMessageWindow.Message> ();
		message30 = CharacterMessageWindow.GetMessage (30, () => {
			var arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow (0);
			arrow.Position = new Vector2 (128f, 420f);
			arrow.Rotation = -45f;
			window.AddMessages (message31);
		});
		message31 = CharacterMessageWindow.GetMessage (31, () => {
			window.AddMessages (message32);
		}, () => {
			SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow ();
			window.AddMessages (message33);
		}, "はい", "いいえ");
		message32 = CharacterMessageWindow.GetMessage (32, () => {
			var arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow (0);
			arrow.Position = new Vector2 (-224f, 420f);
			arrow.Rotation = 135f;
					window.Close ();
					tutorialStep = TutorialStep.BACK;
            photoSession.isMoveEnable = true;
					SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable ();
            SingletonMonoBehaviour<TutorialManager>.Instance.GoNext();
            GoNext();
        });
		message33 = CharacterMessageWindow.GetMessage (33, () => {
			message30[message30.Count -1].singleAction();
		});
        window.AddMessages (message30);
        window.Open ();
        return true;
    }

    /// <summary>
    /// Tutorial server step: stores the final level in encrypted prefs, skips the upload, and ends
    /// the tutorial after the help image.
    /// </summary>
    private bool _OnConnectServer(string methodName) {
        if (methodName != "OnConnectServer") return false;
		EncryptPrefs.Set("TutorialDkdkLevel", DkdkLevel);
		SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenTextureWindow(TextureManager.PATH + TextureManager.HELP_PATH + "05", () => {				SingletonMonoBehaviour<TutorialManager>.Instance.TutorialFinish();
		}, null);
        return true;
    }

    /// <summary>
    /// Tutorial finish: shows the same help image and ends the tutorial instead of returning to the
    /// previous scene.
    /// </summary>
    private bool _OnFinish(string methodName) {
        if (methodName != "OnFinish") return false;
		SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenTextureWindow(TextureManager.PATH + TextureManager.HELP_PATH + "05", () => {				SingletonMonoBehaviour<TutorialManager>.Instance.TutorialFinish();
		}, null);
        return true;
    }

    /// <summary>
    /// Returns true for the memory button without doing anything.
    /// </summary>
    private bool _OnClickMemoryButton(string methodName) {
        if (methodName != "OnClickMemoryButton") return false;
        return true;
    }

    /// <summary>
    /// Back works in the tutorial only at the BACK stage.
    /// </summary>
    private bool _OnClickBackButton(string methodName) {
        if (methodName != "OnClickBackButton") return false;
		if (tutorialStep == TutorialStep.BACK) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
			fsm.SendEvent("GO_BACK");
		}
        return true;
    }

	/// <summary>
	/// Tutorial shot dialogues per stage; each stage ends by advancing tutorialStep and enabling
	/// the next gesture. In each stage, a No answer plays a message whose action reruns the last
	/// action of the stage's earlier message, so the question is asked again.
	/// </summary>
	private bool _OnClickShotButton(string methodName) {
        if (methodName != "OnClickShotButton") return false;
		if (tutorialStep == TutorialStep.MOVE_AND_SHOT) {
			SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow ();
			photoSession.isMoveEnable = false;
			var window = SingletonMonoBehaviour<TutorialManager>.Instance.GetCharacterWindow ();
			window.imgFace.spriteName = "face_navi";
			var message14 = new List<CharacterMessageWindow.Message> ();
			var message15 = new List<CharacterMessageWindow.Message> ();
			var message16 = new List<CharacterMessageWindow.Message> ();
			var message17 = new List<CharacterMessageWindow.Message> ();
			var message18 = new List<CharacterMessageWindow.Message> ();
			var message19 = new List<CharacterMessageWindow.Message> ();
			message14 = CharacterMessageWindow.GetMessage (14, () => {
				var arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow (0);
				arrow.Position = new Vector2 (0f, -390f);
				arrow.Rotation = -90f;
				window.AddMessages (message15);
			});
			message15 = CharacterMessageWindow.GetMessage (15, () => {
				var arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow (0);
				arrow.Position = new Vector2 (-260f, -344f);
				arrow.Rotation = -90f;
				window.AddMessages (message16);
			});
			message16 = CharacterMessageWindow.GetMessage (16, () => {
				SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow ();
				var arrowL = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow (0);
				var arrowR = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow (1);
				arrowL.Position = new Vector2 (270f, 0f);
				arrowR.Position = new Vector2 (-270f, 0f);
				arrowL.Rotation = 0f;
				arrowR.Rotation = 0f;
				var rotTween1 = arrowL.gameObject.AddComponent<TweenRotation> ();
				rotTween1.from = new Vector3 (0f, 0f, -90f);
				rotTween1.to = new Vector3 (0f, 0f, -180f);
                rotTween1.style = UITweener.Style.Loop;
				var posTween1 = arrowL.imgIcon.gameObject.AddComponent<TweenPosition> ();
				posTween1.from = new Vector3 (0f, 0f, 0f);
				posTween1.to = new Vector3 (270f, 270f, 0f);
                posTween1.style = UITweener.Style.Loop;
				var rotTween2 = arrowR.gameObject.AddComponent<TweenRotation> ();
				rotTween2.from = new Vector3 (0f, 0f, -270f);
				rotTween2.to = new Vector3 (0f, 0f, -360f);
                rotTween2.style = UITweener.Style.Loop;
				var posTween2 = arrowR.imgIcon.gameObject.AddComponent<TweenPosition> ();
				posTween2.from = new Vector3 (0f, 0f, 0f);
				posTween2.to = new Vector3 (270f, 270f, 0f);
                posTween2.style = UITweener.Style.Loop;
				rotTween1.PlayForward ();
				posTween1.PlayForward ();
				rotTween2.PlayForward ();
				posTween2.PlayForward ();
				window.AddMessages (message17);
			});
			message17 = CharacterMessageWindow.GetMessage (17, () => {
				window.AddMessages (message18);
			}, () => {
				SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow ();
				window.AddMessages (message19);
			}, "はい", "いいえ");
			message18 = CharacterMessageWindow.GetMessage (18, () => {
				window.Close ();
				tutorialStep = TutorialStep.ROTATE;
				photoSession.isRotateEnable = true;
				photoSession.isMoveEnable = true;
			});
			message19 = CharacterMessageWindow.GetMessage (19, () => {
				message16[message16.Count -1].singleAction();
			});
			window.AddMessages (message14);
			window.Open ();
		} else if (tutorialStep == TutorialStep.ROTATE) {
			photoSession.isMoveEnable = false;
			SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow ();
			var window = SingletonMonoBehaviour<TutorialManager>.Instance.GetCharacterWindow ();
			window.imgFace.spriteName = "face_navi";
			var message20 = new List<CharacterMessageWindow.Message> ();
			var message21 = new List<CharacterMessageWindow.Message> ();
			var message22 = new List<CharacterMessageWindow.Message> ();
			var message23 = new List<CharacterMessageWindow.Message> ();
			message20 = CharacterMessageWindow.GetMessage (20, () => {
				var arrowL = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow (0);
				var arrowR = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow (1);
				arrowL.Position = new Vector2 (270f, 270f);
				arrowR.Position = new Vector2 (-270f, -270f);
				arrowL.Rotation = 180f;
				arrowR.Rotation = 180f;
				arrowL.transform.localRotation = Quaternion.Euler(new Vector3(0,0,-135));
				arrowR.transform.localRotation = Quaternion.Euler(new Vector3(0,0,45));
				var posTween1 = arrowL.imgIcon.gameObject.AddComponent<TweenPosition> ();
				posTween1.from = new Vector3 (90f, 0f, 0f);
				posTween1.to = new Vector3 (0f, 0f, 0f);
				posTween1.style = UITweener.Style.Loop;
				var posTween2 = arrowR.imgIcon.gameObject.AddComponent<TweenPosition> ();
				posTween2.from = new Vector3 (90f, 0f, 0f);
				posTween2.to = new Vector3 (0f, 0f, 0f);
				posTween2.style = UITweener.Style.Loop;
				posTween1.PlayForward ();
				posTween2.PlayForward ();
				window.AddMessages (message21);
			});
			message21 = CharacterMessageWindow.GetMessage (21, () => {
				window.AddMessages (message22);
			}, () => {
				SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow ();
				window.AddMessages (message23);
			}, "はい", "いいえ");
			message22 = CharacterMessageWindow.GetMessage (22, () => {
				window.Close ();
				tutorialStep = TutorialStep.PINCH;
				photoSession.isPinchEnable = true;
				photoSession.isMoveEnable = true;
				SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable ();
			});
			message23 = CharacterMessageWindow.GetMessage (23, () => {
				message20[message20.Count -1].singleAction();
			});
			window.AddMessages (message20);
			window.Open ();
		} else if (tutorialStep == TutorialStep.PINCH) {
			photoSession.isMoveEnable = false;
			SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow ();
			var window = SingletonMonoBehaviour<TutorialManager>.Instance.GetCharacterWindow ();
			window.imgFace.spriteName = "face_navi";
			var message24 = new List<CharacterMessageWindow.Message> ();
			var message25 = new List<CharacterMessageWindow.Message> ();
			var message26 = new List<CharacterMessageWindow.Message> ();
			var message27 = new List<CharacterMessageWindow.Message> ();
			var message28 = new List<CharacterMessageWindow.Message> ();
			message24 = CharacterMessageWindow.GetMessage (24, () => {
				window.AddMessages (message25);
			});
			message25 = CharacterMessageWindow.GetMessage (25, () => {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CRITICAL_FOUND);
				imgCritical.isDkdk = true;
				var arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow (0);
				arrow.Position = new Vector2 (270f, 320f);
				arrow.Rotation = 135f;
				window.AddMessages (message26);
			});
			message26 = CharacterMessageWindow.GetMessage (26, () => {
				imgCritical.isDkdk = false;
				window.AddMessages (message27);
			}, () => {
				SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow ();
				imgCritical.isDkdk = false;
				window.AddMessages (message28);
			}, "はい", "いいえ");
			message27 = CharacterMessageWindow.GetMessage (27, () => {
				SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow ();
				window.Close ();
				tutorialStep = TutorialStep.CRITICAL_POINT;
				photoSession.isMoveEnable = true;
				imgCritical.ShowAll();
				SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable ();
			});
			message28 = CharacterMessageWindow.GetMessage (28, () => {
				message24[message24.Count -1].singleAction();
			});
			window.AddMessages (message24);
			window.Open ();
		} else if (tutorialStep == TutorialStep.CRITICAL_POINT) {
			photoSession.isMoveEnable = false;
			SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow ();
		} else if (tutorialStep == TutorialStep.CRITICAL_SHOT) {
			// At the critical-shot stage with memory full, a negative dkdkTime makes Update end
			// burst mode on the next frame.
			if (CurrentMemory >= MaxMemory) {
				photoSession.isMoveEnable = false;
				dkdkTime = -1f;
			}
		}
        return true;
	}
	/// <summary>
	/// Gesture amounts summed by IsTutorialShotEnable.
	/// </summary>
	private float moved;
	private float rotated, pinched;
	/// <summary>
	/// Runs each frame and keeps the shot button disabled until the current stage's gesture is
	/// done. moved sums |x|+|y| on frames with an offset over 1 until it passes 10. rotated sums
	/// angles over 1 until it passes 10, and pinched sums zoom differences from 1 over 0.1 until it
	/// passes 0.1. The critical stage needs a critical point in range. Always returns false.
	/// </summary>
	private bool IsTutorialShotEnable(string methodName) {
		if (methodName != "IsShotEnable") return false;
		if (tutorialStep == TutorialStep.MOVE_AND_SHOT) {
			if (moved <= 10f) {
				if (Mathf.Abs (photoSession.x) > 1f || Mathf.Abs (photoSession.y) > 1f) {
					moved += Mathf.Abs (photoSession.x);
					moved += Mathf.Abs (photoSession.y);
				}
				shotButton.button.defaultColor = shotButton.button.disabledColor;
				shotButton.button.collider.enabled = false;
			} else {
				shotButton.button.defaultColor = Color.white;
				shotButton.button.collider.enabled = true;
			}
		} else if (tutorialStep == TutorialStep.ROTATE) {
			if (rotated <= 10f) {
				if (Mathf.Abs (photoSession.angle) > 1f) {
					rotated += Mathf.Abs (photoSession.angle);
				}
				shotButton.button.defaultColor = shotButton.button.disabledColor;
				shotButton.button.collider.enabled = false;
			} else {
				shotButton.button.defaultColor = Color.white;
				shotButton.button.collider.enabled = true;
			}
		} else if (tutorialStep == TutorialStep.PINCH) {
			if (pinched <= 0.1f) {
				if (Mathf.Abs (photoSession.scale - 1f) > 0.1f) {
					pinched += Mathf.Abs (photoSession.scale - 1f);
				}
				shotButton.button.defaultColor = shotButton.button.disabledColor;
				shotButton.button.collider.enabled = false;
			} else {
				shotButton.button.defaultColor = Color.white;
				shotButton.button.collider.enabled = true;
			}
		} else if (tutorialStep == TutorialStep.CRITICAL_POINT) {
			if (imgCritical.NearestInfo == null) {
				shotButton.button.defaultColor = shotButton.button.disabledColor;
				shotButton.button.collider.enabled = false;
			} else {
				shotButton.button.defaultColor = Color.white;
				shotButton.button.collider.enabled = true;
			}
		} else if (tutorialStep == TutorialStep.CRITICAL_SHOT) {
			shotButton.button.defaultColor = Color.white;
			shotButton.button.collider.enabled = true;
		}
		return false;
	}
	/// <summary>
	/// Button on the shot icon, set in Awake; its default color shows whether memory is full.
	/// </summary>
	private UIButton btnShot;
}
