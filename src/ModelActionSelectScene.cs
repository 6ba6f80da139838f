/*
 * Drives the model action-select screen for one character, where the player picks a present,
 * training or photo session, converts photo points, or recovers play points. A PlayMakerFSM on the
 * same GameObject decides the flow: button handlers check conditions and send it events, and the
 * methods here act on the events POSITIVE, NEGATIVE and GO_NEXT it receives back. Each action runs
 * in order: a click handler, an optional API call, a preload coroutine that fills nextArgs, and a
 * Go*Scene method that loads the next scene with those args. Tutorial handlers named with a
 * leading underscore take a method name and return false unless it matches their own.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class ModelActionSelectScene : BaseSceneObject
{

    /// <summary>
    /// Taken from the same GameObject in Awake, so any access before Awake (including IsReady) has
    /// no FSM to read.
    /// </summary>
    private PlayMakerFSM fsm;
    /// <summary>
    /// Set by InitScene from the "character_id" arg and read by every later handler, so those
    /// handlers depend on InitScene having run on enable.
    /// </summary>
    private TCharacter character;
    /// <summary>
    /// Arguments handed to the next scene; each preload or Go method clears it before writing, so
    /// keys from an earlier action never leak into another scene.
    /// </summary>
    private Dictionary<string, object> nextArgs = new Dictionary<string, object>();

    public UILabel lblName;
    public UILabel lblAlphabet;
    public UILabel lblIntimacyLevel;
    public UILabel lblPhotoPoint;
    public UILabel lblNormalUnlock;
    public UILabel lblSpecialUnlock;
    public UILabel lblPhoto;
    public UILabel lblMax;
    public UITexture imgCharacter;

    /// <summary>
    /// Suffix joined to the character's image folder with "/" to form the texture key;
    /// PreloadTexture, IsPreloadFinished and InitScene all build the same key, so the preload check
    /// matches the load.
    /// </summary>
    static private readonly string PATH_BACKGROUND = "model_profile";

    /// <summary>
    /// Japanese label prefixes; each label's value is appended directly after its prefix in
    /// InitScene.
    /// </summary>
    static private readonly string TAB_INTIMACY_LEVEL = "信頼レベル：";
    static private readonly string TAB_PHOTO_POINT = "撮影ポイント：";
    static private readonly string TAB_NORMAL_UNLOCK = "ノーマルアンロック：";
    static private readonly string TAB_SPECIAL_UNLOCK = "スペシャルアンロック：";
    static private readonly string TAB_PHOTO = "撮影枚数：";
    static private readonly string TAB_MAX = "攻略レベル：";

    /// <summary>
    /// The header back button is only enabled while the FSM sits in its "Ready" state.
    /// </summary>
    public override bool IsBackEnable { get { return IsReady; } }

    /// <summary>
    /// Selects which MPlayPoint cost the recovery windows show. It is set true on every training
    /// click and false on a present click only when points are short, so it is correct whenever
    /// GO_RECOVERY is sent.
    /// </summary>
    private bool isTraining;

    /// <summary>
    /// Every click handler checks this so that input during a transition, preload or dialog state
    /// is ignored.
    /// </summary>
    public bool IsReady
    {
        get { return fsm.ActiveStateName.Equals("Ready"); }
    }

    /// <summary>
    /// Starts loading the background texture with no callback, before this scene is shown; the
    /// character must exist in the user's list, since Find's result is dereferenced directly.
    /// </summary>
    static public void PreloadTexture(int characterId)
    {
        var character = SingletonMonoBehaviour<UserDataManager>.Instance.Character.Find(obj =>
        {
            return obj.CharacterId == characterId;
        });
        SingletonMonoBehaviour<TextureManager>.Instance.LoadCharacter(character.Master.CharacterImage + "/" + PATH_BACKGROUND, null);
    }

    /// <summary>
    /// Polls whether the texture started by PreloadTexture for the same id has finished loading; it
    /// builds the identical key.
    /// </summary>
    static public bool IsPreloadFinished(int characterId)
    {
        var character = SingletonMonoBehaviour<UserDataManager>.Instance.Character.Find(obj =>
        {
            return obj.CharacterId == characterId;
        });
        return SingletonMonoBehaviour<TextureManager>.Instance.IsLoadCharacter(character.Master.CharacterImage + "/" + PATH_BACKGROUND);
    }

    /// <summary>
    /// Caches the FSM before OnEnable runs, because InitScene and the handlers send events to it.
    /// </summary>
    void Awake()
    {
        fsm = GetComponent<PlayMakerFSM>();

        TutorialSetting();
    }

    /// <summary>
    /// Runs on every enable, so the header and all labels are rebuilt each time the scene is shown;
    /// OnReload reuses InitScene for the same reason.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        InitHeader();

        InitScene();
    }

    /// <summary>
    /// Back is enabled and the header is set to the model text, then both bars are shown without
    /// animation, since Show is passed false.
    /// </summary>
    private void InitHeader()
    {
        SingletonMonoBehaviour<Header>.Instance.IsBackEnable = true;
        SingletonMonoBehaviour<Header>.Instance.IsNormal = true;
        SingletonMonoBehaviour<Header>.Instance.SetHeader(Header.HeaderText.MODEL);
        SingletonMonoBehaviour<Header>.Instance.Refresh();
        SingletonMonoBehaviour<Header>.Instance.Show(false);
        SingletonMonoBehaviour<Footer>.Instance.Show(false);
    }

    /// <summary>
    /// Fills every label from the user character record and its master data, then loads the
    /// portrait texture asynchronously.
    /// </summary>
    private void InitScene()
    {
        // The arg is converted with ToString then int.Parse, so both a boxed int and a numeric
        // string work; the parse runs inside the predicate for each candidate.
        character = TCharacter.Find(obj => { return obj.CharacterId == int.Parse(args["character_id"].ToString()); });

        var profiles = character.Master.Profile;

        // The profile must contain last_name, first_name and alphabet entries, or Find returns
        // null and .Value throws.
        var lastName = profiles.Find(obj => { return obj.ParamName == "last_name"; }).Value;
        var firstName = profiles.Find(obj => { return obj.ParamName == "first_name"; }).Value;
        var alphabet = profiles.Find(obj => { return obj.ParamName == "alphabet"; }).Value;

        lblName.text = lastName + " " + firstName;
        lblAlphabet.text = alphabet;
        lblIntimacyLevel.text = TAB_INTIMACY_LEVEL + character.IntimacyLevel;
        lblPhotoPoint.text = TAB_PHOTO_POINT + character.PhotoPoint + "PP";
        lblNormalUnlock.text = TAB_NORMAL_UNLOCK + character.UnlockedNormalCutCount + "/" + character.Master.NormalCutCount;
        lblSpecialUnlock.text = TAB_SPECIAL_UNLOCK + character.UnlockedSpecialCutCount + "/" + character.Master.SpecialCutCount;
        lblPhoto.text = TAB_PHOTO + character.PhotoCount;
        // Counts master cuts belonging to this character whose IsMaxLevel flag is set; for
        // example, 3 maxed cuts give the prefix followed by 3.
        lblMax.text = TAB_MAX + MCut.FindAll(obj => obj.CharacterId == character.CharacterId && obj.IsMaxLevel).Count;

        // The texture is assigned whenever the load completes, which may be after this method
        // returns.
        SingletonMonoBehaviour<TextureManager>.Instance.LoadCharacter(character.Master.CharacterImage + "/" + PATH_BACKGROUND, (tex) =>
        {
            imgCharacter.mainTexture = tex;
        });

        if (TutorialEvent("InitScene")) return;
    }

    #region PRESENT

	/// <summary>
	/// Entry for the present action: it checks play points, then checks for owned present items,
	/// then shows a help window whose confirm callback sends GO_PRESENT.
	/// </summary>
	private void OnClickPresentButton()
    {
        // Returns early unless the FSM is in Ready, and the tutorial event may consume the click
        // before any sound or checks.
        if (!IsReady) return;
        if (TutorialEvent("OnClickPresentButton")) return;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);

        // A strict less-than test: with 10 points and a cost of 10, the action proceeds.
        var consumption = MPlayPoint.Present;

        // Short on points means isTraining is cleared so the recovery windows quote the present
        // cost, and the FSM is sent to recovery.
        if (SingletonMonoBehaviour<UserDataManager>.Instance.User.PlayPoint < consumption.ConsumePoint)
        {
            isTraining = false;
            fsm.SendEvent("GO_RECOVERY");
            return;
        }

        string title;
        string message;

        // Only items of type "present" with a positive count are considered; the same filter is
        // repeated in PreloadPresent.
        var presentItems = SingletonMonoBehaviour<UserDataManager>.Instance.Items.FindAll(obj =>
        {
            return obj.Master.ItemType == "present" && 0 < obj.ItemNum;
        });

        var itemCount = presentItems.Count;

        //アイテム数のチェック
        if (itemCount < 1)
        {
            title = "アイテムなし";
            message = "プレゼントできるアイテムがありません";
            ModelSceneManager.Instance.OpenSingleMessageWindow(title, message, () =>
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
            }, "OK");
            return;
        }

        // Bars are hidden before the help window opens; the cancel callback shows them again,
        // while on confirm they stay hidden for the present flow.
        SingletonMonoBehaviour<Footer>.Instance.Hide(true);
        SingletonMonoBehaviour<Header>.Instance.Hide(true);
        string helpPath = TextureManager.PATH + TextureManager.HELP_PATH + "present";
        // First callback is confirm (re-enable touch, send GO_PRESENT); second is cancel (restore
        // bars and touch).
        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenTextureWindow(helpPath, () =>
        {
            SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
            fsm.SendEvent("GO_PRESENT");
        }, () =>
        {
            SingletonMonoBehaviour<Footer>.Instance.Show(true);
            SingletonMonoBehaviour<Header>.Instance.Show(true);
            SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
        });
    }

    /// <summary>
    /// Calls the present-start API; success reports POSITIVE and failure restores the bars and
    /// touch and reports NEGATIVE.
    /// </summary>
    private void OnConnectPresent()
    {
        if (TutorialEvent("OnConnectPresent")) return;

        // The analytics calls are made inside the success callback, so a failed request records no
        // play-point consumption.
        SingletonMonoBehaviour<APIManager>.Instance.ActionPresentStart((success) =>
        {
            SingletonMonoBehaviour<AnalysisManager>.Instance.ConsumePlayPoint(MPlayPoint.Present);
            SingletonMonoBehaviour<AnalysisManager>.Instance.PresentStart(character);

            // The response must deserialize to a dictionary containing "msg"; a missing key
            // throws.
            var data = Serializer.Deserialize(success) as Dictionary<string, object>;

            // An "OK" msg sets play points to zero; any other msg must parse as an integer, which
            // becomes the new point total, else int.Parse throws. The value is then saved and the
            // header refreshed.
            var msg = data["msg"].ToString();
            if (msg.Equals("OK"))
            {
                SingletonMonoBehaviour<UserDataManager>.Instance.User.PlayPoint = 0;
            }
            else
            {
                SingletonMonoBehaviour<UserDataManager>.Instance.User.PlayPoint = int.Parse(msg);
            }
            SingletonMonoBehaviour<UserDataManager>.Instance.Save();
            SingletonMonoBehaviour<Header>.Instance.Refresh();

            Positive();
        }, (error) =>
        {
            SingletonMonoBehaviour<Footer>.Instance.Show(true);
            SingletonMonoBehaviour<Header>.Instance.Show(true);
            SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
            Negative();
        });
    }

    /// <summary>
    /// Coroutine that blocks touch behind a black panel, loads every body-part texture used by
    /// present messages plus the three result effects, fills nextArgs, and sends GO_NEXT.
    /// </summary>
    IEnumerator PreloadPresent()
    {
        // Touch stays disabled for the whole preload; GoPresentScene re-enables it before loading
        // the next scene.
        SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();

        // The realtime timestamp string is the panel id, and the same id is passed to Hide, so
        // this Show and Hide pair up.
        var now = Time.realtimeSinceStartup;
        var id = now.ToString();

        SingletonMonoBehaviour<BlackPanelManager>.Instance.Show(id);
        SingletonMonoBehaviour<BlackPanelManager>.Instance.progressSprite.gameObject.SetActive(true);

        // Yields half a second so the panel shows before any loading work starts.
        yield return new WaitForSeconds(0.5f);

        //リソース読み込み
        var presentItems = SingletonMonoBehaviour<UserDataManager>.Instance.Items.FindAll(ditem =>
        {
            return ditem.Master.ItemType == "present" && 0 < ditem.ItemNum;
        });

        // Collects distinct parts ids across every owned present item's messages for this
        // character; Contains keeps each id once.
        var partsIds = new List<int>();

        foreach (var item in presentItems)
        {
            var messages = item.Master.GetPresentData(character.CharacterId).Messages;

            foreach (var message in messages)
            {
                if (!partsIds.Contains(message.PartsId)) partsIds.Add(message.PartsId);
            }
        }

        // Character-wide general messages add their parts too, and the list is passed to the next
        // scene as "general_message".
        var generalMessages = MPresent.GetGeneralMessage(character.CharacterId);
        foreach (var message in generalMessages)
        {
            if (!partsIds.Contains(message.PartsId)) partsIds.Add(message.PartsId);
        }

        // Resolves the ids to master parts; ids with no matching MParts entry are silently
        // dropped.
        var parts = MParts.FindAll(obj =>
        {
            return partsIds.Contains(obj.Id);
        });

        // Gathers every texture path of every part for the next scene as "all_keys".
        var allKeys = new List<string>();
        foreach (var p in parts)
        {
            p.LoadTexture();
            allKeys.AddRange(p.GetPath());
            // Loads parts one at a time, yielding a frame until each reports complete, and keeps
            // the progress sprite active while waiting.
            while (!p.IsLoadComplete)
            {
                SingletonMonoBehaviour<BlackPanelManager>.Instance.progressSprite.gameObject.SetActive(true);
                yield return null;
            }
        }

        // Result effect textures are loaded sequentially by key, waiting on each before starting
        // the next.
        var effects = new List<string> { "present_result_nice", "present_result_normal", "present_result_bad" };

        foreach (var key in effects)
        {
            SingletonMonoBehaviour<TextureManager>.Instance.LoadPresent(key, null);

            // Waits frame by frame until TextureManager reports this key loaded, then moves to the
            // next key.
            while (!SingletonMonoBehaviour<TextureManager>.Instance.IsLoadPresent(key))
            {
                yield return null;
            }
        }

        SingletonMonoBehaviour<BlackPanelManager>.Instance.progressSprite.gameObject.SetActive(false);
        SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide(id);

        // Ascending sort by Id (the comparer returns x.Id - y.Id), so parts[0] is the lowest-id
        // part; with ids 12, 3, 7 it becomes 3.
        parts.Sort((x, y) => { return x.Id - y.Id; });

        // parts[0] needs at least one resolved part; with an empty list the indexer throws before
        // GoNext is reached.
        nextArgs.Clear();
        nextArgs["character_id"] = character.CharacterId;
        nextArgs["default_parts"] = parts[0];
        nextArgs["all_keys"] = allKeys;
        nextArgs["general_message"] = generalMessages;

        GoNext();
    }

    private void GoPresentScene()
    {
        SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
        ModelSceneManager.Instance.LoadScene(ModelSceneManager.SceneName.ModelPresentScene, nextArgs);
    }

    #endregion

    #region TRAINING

    /// <summary>
    /// Entry for training: it sets isTraining first, checks play points against the training cost,
    /// then shows the training help window, whose confirm sends GO_TRAINING.
    /// </summary>
    private void OnClickTrainingButton()
    {
        if (!IsReady) return;
        if (TutorialEvent("OnClickTrainingButton")) return;

        // Set before the point check so a GO_RECOVERY from this click always shows the training
        // cost.
        isTraining = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);

        var consumption = MPlayPoint.Training;

        // Same strict less-than rule as the present button, applied to MPlayPoint.Training.
        if (SingletonMonoBehaviour<UserDataManager>.Instance.User.PlayPoint < consumption.ConsumePoint)
        {
            fsm.SendEvent("GO_RECOVERY");
            return;
        }

        // Bars are hidden before the help window; only the cancel path restores them.
        SingletonMonoBehaviour<Footer>.Instance.Hide(true);
        SingletonMonoBehaviour<Header>.Instance.Hide(true);
        string helpPath = TextureManager.PATH + TextureManager.HELP_PATH + "training";
        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenTextureWindow(helpPath, () =>
        {
            SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
            fsm.SendEvent("GO_TRAINING");
        }, () =>
        {
            SingletonMonoBehaviour<Footer>.Instance.Show(true);
            SingletonMonoBehaviour<Header>.Instance.Show(true);
            SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
        });
    }

    /// <summary>
    /// Mirrors OnConnectPresent with the training API and training analytics events.
    /// </summary>
    private void OnConnectTraining()
    {
        if (TutorialEvent("OnConnectTraining")) return;

        SingletonMonoBehaviour<APIManager>.Instance.ActionTrainingStart((success) =>
        {
            SingletonMonoBehaviour<AnalysisManager>.Instance.ConsumePlayPoint(MPlayPoint.Training);
            SingletonMonoBehaviour<AnalysisManager>.Instance.TrainingStart(character);

            // Response handling matches the present flow: "OK" gives zero points, any other msg is
            // parsed as the new point total.
            var data = Serializer.Deserialize(success) as Dictionary<string, object>;

            var msg = data["msg"].ToString();
            if (msg == "OK")
            {
                SingletonMonoBehaviour<UserDataManager>.Instance.User.PlayPoint = 0;
            }
            else
            {
                SingletonMonoBehaviour<UserDataManager>.Instance.User.PlayPoint = int.Parse(msg);
            }
            SingletonMonoBehaviour<UserDataManager>.Instance.Save();
            SingletonMonoBehaviour<Header>.Instance.Refresh();

            Positive();
        }, (error) =>
        {
            SingletonMonoBehaviour<Footer>.Instance.Show(true);
            SingletonMonoBehaviour<Header>.Instance.Show(true);
            SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
            Negative();
        });
    }

    /// <summary>
    /// Coroutine that loads every part texture referenced by this character's training messages,
    /// stores parts and messages in nextArgs, hides the panel and sends GO_NEXT.
    /// </summary>
    IEnumerator PreloadTraining()
    {
        SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();

        var now = Time.realtimeSinceStartup;
        var id = now.ToString();

        SingletonMonoBehaviour<BlackPanelManager>.Instance.Show(id);
        SingletonMonoBehaviour<BlackPanelManager>.Instance.progressSprite.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        //全てのメッセージを取得
        var messages = MMessageTraining.FindAll(d => d.CharacterId == character.CharacterId);
        //部位のIDをすべて取得
        var partsId = new List<int>();
        // Distinct parts ids taken from all training messages; duplicates are skipped with
        // Contains.
        foreach (var training in messages)
        {
            if (!partsId.Contains(training.PartsId)) partsId.Add(training.PartsId);
        }

        // Unlike the present flow, parts are not sorted and may be empty, since nothing indexes
        // into the list.
        var parts = MParts.FindAll(obj =>
        {
            return partsId.Contains(obj.Id);
        });

        // Each part's texture is loaded and awaited in turn before the next starts.
        foreach (var p in parts)
        {
            p.LoadTexture();
            while (!p.IsLoadComplete)
            {
                SingletonMonoBehaviour<BlackPanelManager>.Instance.progressSprite.gameObject.SetActive(true);
                yield return null;
            }
        }

        // nextArgs is filled before the panel hides and GoNext is sent, so the scene load reads
        // complete args.
        nextArgs.Clear();
        nextArgs["character_id"] = character.CharacterId;
        nextArgs["parts"] = parts;
        nextArgs["message"] = messages;

        SingletonMonoBehaviour<BlackPanelManager>.Instance.progressSprite.gameObject.SetActive(false);
        SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide(id);

        GoNext();
    }

    private void GoTrainingScene()
    {
        SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
        ModelSceneManager.Instance.LoadScene(ModelSceneManager.SceneName.ModelTrainingScene, nextArgs);
    }

    #endregion

    #region PHOTO SESSION

    /// <summary>
    /// The photo session needs no play-point check or help window; a Ready click sends
    /// GO_PHOTO_SESSION at once.
    /// </summary>
    private void OnClickPhotoSessionButton()
    {
        if (!IsReady) return;
        if (TutorialEvent("OnClickPhotoSessionButton")) return;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);

        fsm.SendEvent("GO_PHOTO_SESSION");
    }

    /// <summary>
    /// Preloads background images for the character's own situations behind a black panel, then
    /// sends GO_NEXT; touch is not disabled here, unlike the other preloads.
    /// </summary>
    IEnumerator PreloadPhotoSession()
    {
        var now = Time.realtimeSinceStartup;
        var id = now.ToString();
        SingletonMonoBehaviour<BlackPanelManager>.Instance.Show(id);

        // A shorter 0.1 second yield lets the panel appear before loading starts.
        yield return new WaitForSeconds(0.1f);

        // Only situations specific to this character are loaded: both general flags must be false.
        var situation = MSituation.FindAll(obj =>
        {
            return obj.CharacterId == character.CharacterId && !obj.IsGeneral && !obj.IsSpecialGeneral;
        });

        // Backgrounds load sequentially, each awaited frame by frame.
        foreach (var situ in situation)
        {
            SingletonMonoBehaviour<TextureManager>.Instance.LoadSituation(situ.BackgroundImage, null);

            while (!SingletonMonoBehaviour<TextureManager>.Instance.IsLoadSituation(situ.BackgroundImage))
            {
                yield return null;
            }
        }

        SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide(id);

        GoNext();
    }

    /// <summary>
    /// Builds nextArgs at load time rather than in the preload, then opens situation select.
    /// </summary>
    private void GoPhotoSessionScene()
    {
        nextArgs.Clear();
        nextArgs["character_id"] = character.CharacterId;
        // "is_reset" true is sent forward, while the header back button returns with "is_reset"
        // false.
        nextArgs["is_reset"] = true;
        ModelSceneManager.Instance.LoadScene(ModelSceneManager.SceneName.ModelSituationSelectScene, nextArgs);
    }

    #endregion

    #region EXCHANGE

    /// <summary>
    /// Sends the photo-point exchange request and, on success, stores the server's new photo and
    /// gacha point totals, saves, and reports POSITIVE; failure reports NEGATIVE.
    /// </summary>
    private void OnExchangePhotoPoint()
    {
        SingletonMonoBehaviour<APIManager>.Instance.ActionExchangePP(character.CharacterId,
            (success) =>
            {
                var param = Serializer.Deserialize(success) as Dictionary<string, object>;
                var contents = param["contents"] as Dictionary<string, object>;

                // The server values overwrite the local ones directly; contents must hold both
                // keys as numeric strings or numbers.
                character.PhotoPoint = int.Parse(contents["photo_point"].ToString());
                SingletonMonoBehaviour<UserDataManager>.Instance.User.GachaPoint = int.Parse(contents["gacha_point"].ToString());

                // Analytics records a fixed 10000 points, the same amount the confirm dialog and
                // OnReload use.
                SingletonMonoBehaviour<AnalysisManager>.Instance.GetGachaPoint("ポイント変換", 10000);

                SingletonMonoBehaviour<UserDataManager>.Instance.Save();

                Positive();
            },
            (error) =>
            {
                Negative();
            });
    }

    /// <summary>
    /// Rebuilds the labels from the updated character and shows before and after values worked back
    /// from the fixed 10000 exchange.
    /// </summary>
    private void OnReload()
    {
        InitScene();

        // With photo points now 2500 and gacha points 10300, the message shows 12500->2500 and
        // 300->10300.
        string message = string.Format("撮影ポイントをガチャポイントに変換しました\n\n撮影ポイント:{0}->{1}\nガチャポイント:{2}->{3}",
            character.PhotoPoint + 10000, character.PhotoPoint,
            SingletonMonoBehaviour<UserDataManager>.Instance.User.GachaPoint - 10000, SingletonMonoBehaviour<UserDataManager>.Instance.User.GachaPoint);

        ModelSceneManager.Instance.OpenSingleMessageWindow("変換完了", message, () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);

            GoNext();
        }, "OK");
    }

    #endregion

    #region RECOVERY

    /// <summary>
    /// POSITIVE when the player holds at least one recovery item, NEGATIVE at zero or below.
    /// </summary>
    private void OnCheckRecoveryItemNum()
    {
        //アイテムチェック
        if (0 < TItem.RecoveryItemNum)
        {
            Positive();
        }
        else
        {
            Negative();
        }
    }

    /// <summary>
    /// Shown when points are short and no recovery item is held; it offers to buy one, with "yes"
    /// sending POSITIVE and "no" sending NEGATIVE.
    /// </summary>
    private void OnShowNoItemWindow()
    {
        // Chooses the cost to display from the action that triggered recovery; see isTraining.
        MPlayPoint consumption = isTraining ? MPlayPoint.Training : MPlayPoint.Present;

        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenDoubleMessageWindow("行動ポイント不足",
            string.Format("行動ポイントが不足しています\nスタミナドリンクを購入しますか？\n\n行動ポイント：[00ffff]{0}[-]\n消費行動ポイント：[ff0000]{1}[-]", SingletonMonoBehaviour<UserDataManager>.Instance.User.PlayPoint, consumption.ConsumePoint),
             () =>
             {
                 SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                 Positive();
             },
             () =>
             {
                 SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
                 Negative();
             },
             "はい", "いいえ");
    }

    /// <summary>
    /// Touch is disabled before loading the shop scene so no further input reaches this scene
    /// during the switch.
    /// </summary>
    private void GoToShopScene()
    {
        SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
        SingletonMonoBehaviour<Common>.Instance.Load("Shop");
    }

    /// <summary>
    /// Shown when points are short but a recovery item is held; it lists the item count, current
    /// points and cost, with yes and no mapped to POSITIVE and NEGATIVE.
    /// </summary>
    private void OnShowUseItemWindow()
    {
        MPlayPoint consumption = isTraining ? MPlayPoint.Training : MPlayPoint.Present;

        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenDoubleMessageWindow("行動ポイント不足",
            string.Format("行動ポイントが不足しています\nスタミナドリンクを使用して\n行動ポイントを回復しますか？\n\nスタミナドリンク：{0}本\n行動ポイント：[00ffff]{1}[-]\n消費行動ポイント：[ff0000]{2}[-]", TItem.RecoveryItemNum, SingletonMonoBehaviour<UserDataManager>.Instance.User.PlayPoint, consumption.ConsumePoint),
             () =>
             {
                 SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                 Positive();
             },
             () =>
             {
                 SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
                 Negative();
             },
             "はい", "いいえ");
    }

    /// <summary>
    /// Calls the use-item API; on success it decrements the local item count, sets play points to
    /// 100, saves, refreshes the header, plays a sound and starts the circle effect before
    /// reporting POSITIVE.
    /// </summary>
    private void OnRecoveryPlayPoint()
    {
        SingletonMonoBehaviour<APIManager>.Instance.ActionUsePlayPoint(success =>
        {
            // name is this GameObject's name, passed as the analytics context.
            SingletonMonoBehaviour<AnalysisManager>.Instance.ConsumeItem(TItem.RecoveryItem, name);
            SingletonMonoBehaviour<AnalysisManager>.Instance.UserPlayPointItem(isTraining ? MPlayPoint.Training : MPlayPoint.Present, name);

            //アイテム減らす
            TItem.RecoveryItem.ItemNum--;

            //ゲージ増加
            SingletonMonoBehaviour<UserDataManager>.Instance.User.PlayPoint = 100;
            // Saved after the item decrement and point reset so both changes persist together.
            SingletonMonoBehaviour<UserDataManager>.Instance.Save();

            //ヘッダー更新
            SingletonMonoBehaviour<Header>.Instance.Refresh();

            //効果音
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.PRESENT);

            // Three identical circle parameters at the same position are passed with a 0.15 value
            // to SetCircle.
            var circleParams = new List<UICircle.Param>();

            circleParams.Add(new UICircle.Param(-132, 404));
            circleParams.Add(new UICircle.Param(-132, 404));
            circleParams.Add(new UICircle.Param(-132, 404));

            ModelSceneManager.Instance.SetCircle(0.15f, circleParams.ToArray());

            Positive();
        },
        error =>
        {
            Negative();
        });
    }

    #endregion

    #region COMMON

    /// <summary>
    /// Ignored during the tutorial; otherwise returns to the previous scene with "is_reset" false.
    /// </summary>
    public override void OnClickHeaderBackButton()
    {
        if (SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial) { return; }
        ModelSceneManager.Instance.Return(new Dictionary<string, object> { { "is_reset", false } });
    }

    /// <summary>
    /// Blocked during the tutorial, and forwarded to the base only while the FSM is Ready.
    /// </summary>
    public override void OnClickChargeButton()
    {
        if (SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial) { return; }
        if (IsReady) base.OnClickChargeButton();
    }

    /// <summary>
    /// Asks to confirm a 10000 photo-point exchange; the balance is checked only after "yes", and
    /// GO_EXCHANGE is sent only when at least 10000 points are held.
    /// </summary>
    public void OnClickPhotoPoint()
    {
        if (!IsBackEnable) return;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
        ModelSceneManager.Instance.OpenDoubleMessageWindow("ポイント変換", "撮影ポイント10000を\nガチャポイント10000へ変換します\n\nよろしいですか？", () =>
        {
            // Exactly 10000 points is enough, because the test is strict less-than.
            if (character.PhotoPoint < 10000)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.DISABLE_PUSH);
                ModelSceneManager.Instance.OpenSingleMessageWindow("ポイント不足", "撮影ポイントが不足しています\n\nトレーニングで撮影ポイントを\n取得しましょう！", () =>
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                }, "OK");
            }
            else
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                fsm.SendEvent("GO_EXCHANGE");
            }
        }, () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
        }, "はい", "いいえ");
    }

    /// <summary>
    /// GO_NEXT, POSITIVE and NEGATIVE are the only outcomes the preload, API and recovery methods
    /// report back to the FSM.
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

    #region Tutorial

    private void TutorialSetting()
    {
        if (SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial)
        {
        }
    }

    /// <summary>
    /// Tutorial dialogue for this screen's entry: it clears arrows and the scene cover, then at
    /// save points 4, 5 and 6 opens a chained message sequence that ends by pointing an arrow at a
    /// button.
    /// </summary>
    private bool _InitScene(string methodName)
    {
        // Each underscore handler returns false for any name but its own.
        if (methodName != "InitScene") { return false; }
        SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow();
        SingletonMonoBehaviour<SceneCover>.Instance.Hide();

        // Save point 4 runs messages 38 to 41 and leaves the arrow on the present button's
        // position.
        if (TutorialManager.SavePoint == 4)
        {
            CharacterMessageWindow window = SingletonMonoBehaviour<TutorialManager>.Instance.GetCharacterWindow();
            window.imgFace.spriteName = "face_navi";
            // The empty lists are placeholders; each is replaced by GetMessage below before any
            // callback runs.
            List<CharacterMessageWindow.Message> message38 = new List<CharacterMessageWindow.Message>(), message39 = new List<CharacterMessageWindow.Message>(),
                message40 = new List<CharacterMessageWindow.Message>(), message41 = new List<CharacterMessageWindow.Message>();
            // Each callback captures the next message variable, not its value, so assigning
            // message39 after this line is still seen when message 38 finishes.
            message38 = CharacterMessageWindow.GetMessage(38, () => { window.imgFace.spriteName = "face_01"; window.AddMessages(message39); });
            message39 = CharacterMessageWindow.GetMessage(39, () => { window.imgFace.spriteName = "face_navi"; window.AddMessages(message40); });
            message40 = CharacterMessageWindow.GetMessage(40, () =>
            {
                var arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(0);
                arrow.Position = new Vector2(-48, 288);
                arrow.Rotation = -45;
                window.AddMessages(message41);
            });
            message41 = CharacterMessageWindow.GetMessage(41, () =>
            {
                var arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(0);
                arrow.Position = new Vector2(-240, 0);
                arrow.Rotation = -45;
                window.Close();
            });
            // Only the first batch is queued here; the later ones are added by the callbacks in
            // order.
            window.AddMessages(message38);
            window.Open();
        }
        else if (TutorialManager.SavePoint == 5)
        {
            // Save point 5 runs messages 44 to 48 with two arrow moves, and message 48 closes the
            // window.
            CharacterMessageWindow window = SingletonMonoBehaviour<TutorialManager>.Instance.GetCharacterWindow();
            window.imgFace.spriteName = "face_navi";
            List<CharacterMessageWindow.Message> message44 = new List<CharacterMessageWindow.Message>(), message45 = new List<CharacterMessageWindow.Message>(),
                message46 = new List<CharacterMessageWindow.Message>(), message47 = new List<CharacterMessageWindow.Message>(), message48 = new List<CharacterMessageWindow.Message>();
            message44 = CharacterMessageWindow.GetMessage(44, () => { window.imgFace.spriteName = "face_01"; window.AddMessages(message45); });
            message45 = CharacterMessageWindow.GetMessage(45, () => { window.imgFace.spriteName = "face_navi"; window.AddMessages(message46); });
            message46 = CharacterMessageWindow.GetMessage(46, () =>
            {
                var arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(0);
                arrow.Position = new Vector2(-48, 256);
                arrow.Rotation = -45;
                window.AddMessages(message47);
            });
            message47 = CharacterMessageWindow.GetMessage(47, () =>
            {
                var arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(0);
                arrow.Position = new Vector2(-240, -128);
                arrow.Rotation = -45;
                window.AddMessages(message48);
            });
            message48 = CharacterMessageWindow.GetMessage(48, () =>
             {
                 window.Close();
             });
            window.AddMessages(message44);
            window.Open();
        }
        else if (TutorialManager.SavePoint == 6)
        {
            // Save point 6 shows message 58 alone and leaves the arrow at the photo-session
            // position.
            CharacterMessageWindow window = SingletonMonoBehaviour<TutorialManager>.Instance.GetCharacterWindow();
            window.imgFace.spriteName = "face_navi";
            List<CharacterMessageWindow.Message> message58 = new List<CharacterMessageWindow.Message>();
            message58 = CharacterMessageWindow.GetMessage(58, () =>
            {
                var arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(0);
                arrow.Position = new Vector2(-240, -256);
                arrow.Rotation = -45;
                window.Close();
            });
            window.AddMessages(message58);
            window.Open();
        }
        // Returns true for a matching name at every save point, including those with no dialogue.
        return true;
    }

    /// <summary>
    /// At save point 4, the player goes straight to the present flow without the point check, item
    /// check or help window, and the tutorial advances.
    /// </summary>
    private bool _OnClickPresentButton(string methodName)
    {
        if (methodName != "OnClickPresentButton") { return false; }
        if (TutorialManager.SavePoint == 4)
        {
            SingletonMonoBehaviour<Footer>.Instance.Hide(true);
            SingletonMonoBehaviour<Header>.Instance.Hide(true);
            SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
            SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow();
            // The event is sent before TutorialManager.GoNext, while the training handler calls
            // GoNext first.
            fsm.SendEvent("GO_PRESENT");
            SingletonMonoBehaviour<TutorialManager>.Instance.GoNext();
        }
        return true;
    }

    /// <summary>
    /// Reports POSITIVE without calling the present API, so no points are spent or saved.
    /// </summary>
    private bool _OnConnectPresent(string methodName)
    {
        if (methodName != "OnConnectPresent") { return false; }
        // No save-point check here, so any tutorial step that reaches this handler with a matching
        // name skips the server call.
        Positive();
        return true;
    }

    /// <summary>
    /// At save point 5, training starts directly without the point check or help window.
    /// </summary>
    private bool _OnClickTrainingButton(string methodName)
    {
        if (methodName != "OnClickTrainingButton") { return false; }
        if (TutorialManager.SavePoint == 5)
        {
            SingletonMonoBehaviour<Footer>.Instance.Hide(true);
            SingletonMonoBehaviour<Header>.Instance.Hide(true);
            SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
            SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow();
            SingletonMonoBehaviour<TutorialManager>.Instance.GoNext();
            fsm.SendEvent("GO_TRAINING");
        }
        return true;
    }

    /// <summary>
    /// Reports POSITIVE only at save point 5; at other save points it returns true without sending
    /// any event.
    /// </summary>
    private bool _OnConnectTraining(string methodName)
    {
        if (methodName != "OnConnectTraining") { return false; }
        if (TutorialManager.SavePoint == 5)
        {
            Positive();
        }
        return true;
    }

	/// <summary>
	/// Unlike the other handlers, a matching name at save point 6 returns false after clearing the
	/// arrow, and true at other save points.
	/// </summary>
	private bool _OnClickPhotoSessionButton (string methodName)
	{
		if (methodName != "OnClickPhotoSessionButton") { return false; }
        if (TutorialManager.SavePoint == 6)
        {
            SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow();
            return false;
        }
        return true;
	}

    #endregion

}
