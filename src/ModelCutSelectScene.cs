/*
 * Drives a paged selection screen for the cuts of one situation, where each page shows two cuts,
 * and runs the unlock and photo-session start flows behind it. A PlayMaker FSM on the same object
 * orders the steps: the handlers here show dialogs or call the server, then answer with the
 * GO_NEXT, POSITIVE or NEGATIVE events, or jump with GO_UNLOCK and GO_PHOTO_SESSION. The selected
 * cut, the chosen currency and the tap position are kept in fields between steps. Input and paging
 * are only live while the FSM is in its "Ready" state. During the tutorial, hooks named after each
 * step take over or skip the normal handling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ModelCutSelectScene : BaseSceneObject
{
    /// <summary>
    /// Width of one page in scroll-view local units. The page index is derived as -x / PAGE_SIZE,
    /// so a scroll x of -1280 means page 2.
    /// </summary>
    private static readonly int PAGE_SIZE = 640;

    public enum TutotiralStep
    {
        CUT_UNLOCK_PHASE,
        CUT_MESSAGE_PHASE,
        CUT_TOUCH_PHASE,
        GO_SHOP_PHASE
    }

    /// <summary>
    /// Arguments for the photo-session scene. LoadTexture clears the dictionary and fills in the
    /// preloader and burst type, then GoPhotoSessionScene adds the cut and situation, so
    /// LoadTexture must run first.
    /// </summary>
    private Dictionary<string, object> nextArgs = new Dictionary<string, object>();
    /// <summary>
    /// Pooled page widgets, reused across re-initialisations. Pages past the current page count are
    /// hidden rather than destroyed.
    /// </summary>
    private List<UICutPage> pageList = new List<UICutPage>();
    private PlayMakerFSM fsm;

    public override bool IsBackEnable
    {
        get
        {
            return IsReady;
        }
    }

    /// <summary>
    /// Looked up lazily on first use and then cached in imgRight.
    /// </summary>
    private UISprite ImageRight
    {
        get
        {
            if (imgRight == null)
            {
                imgRight = btnRight.button.GetComponent<UISprite>();
            }
            return imgRight;
        }
    }

    private UISprite ImageLeft
    {
        get
        {
            if (imgLeft == null)
            {
                imgLeft = btnLeft.button.GetComponent<UISprite>();
            }
            return imgLeft;
        }
    }

    /// <summary>
    /// Every assignment redraws the pager. Update assigns this every frame while the FSM is ready.
    /// </summary>
    private int CurrentPage
    {
        get
        {
            return currentPage;
        }
        set
        {
            currentPage = value;
            RefreshPager();
        }
    }

    private int MaxPage
    {
        get
        {
            return maxPage;
        }
        set
        {
            maxPage = value;
            RefreshPager();
        }
    }

    /// <summary>
    /// True only while the FSM's active state is named exactly "Ready". The back button, paging and
    /// cut taps all check this before doing anything.
    /// </summary>
    public bool IsReady
    {
        get
        {
            return fsm.ActiveStateName.Equals("Ready");
        }
    }

    /// <summary>
    /// プレハブ
    /// </summary>
    public GameObject prefab;

    public UIGrid grid;

    public GameObject objPager;
    public UILabel lblPage;

    public CommonButton btnRight;
    public CommonButton btnLeft;

    /// <summary>
    /// ステータスバー
    /// </summary>
    public UIStatusBar statusBar;

    private UIScrollView scroll;

    private UIPanel panel;
    private UISprite imgRight;
    private UISprite imgLeft;

    private MSituation situation;
    private MCut cut;
    
    private TCharacter character;
    private bool isMoney;
    /// <summary>
    /// World position of the tapped cut's thumbnail. It is captured on the tap and later used to
    /// place the circle effect after a successful unlock.
    /// </summary>
    private Vector3 unlockedCutBackgroundPos;

    private int currentPage;
    private int maxPage;
    /// <summary>
    /// When true, InitSceneObject jumps back to page 0. Unlock paths clear it, so the list keeps
    /// its scroll position when it is rebuilt.
    /// </summary>
    private bool isReset;
    private int characterId;

    /// <summary>
    /// Starts at CUT_UNLOCK_PHASE, the enum's zero value. It is advanced only by the tutorial
    /// hooks.
    /// </summary>
    private TutotiralStep tutorialStep;

    private void Awake()
    {
        fsm = GetComponent<PlayMakerFSM>();
        scroll = grid.GetComponent<UIScrollView>();
        panel = scroll.GetComponent<UIPanel>();

        btnRight.SetMessage(gameObject, "OnClickRight");
        btnLeft.SetMessage(gameObject, "OnClickLeft");

        TutorialSetting();
    }

    private void Update()
    {
        if (!IsReady)
        {
            return;
        }

        // Snaps the scroll offset to the nearest page, so x = -700 gives RoundToInt(1.09) = 1.
        CurrentPage = Mathf.RoundToInt(-scroll.transform.localPosition.x / PAGE_SIZE);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        SingletonMonoBehaviour<Header>.Instance.IsBackEnable = true;
        SingletonMonoBehaviour<Header>.Instance.IsNormal = true;
        SingletonMonoBehaviour<Header>.Instance.SetHeader(Header.HeaderText.MODEL);
        SingletonMonoBehaviour<Header>.Instance.Show(false);
        SingletonMonoBehaviour<Footer>.Instance.Show(false);

        // These arguments must be supplied by the caller. The casts assume a situation, an int
        // character id and a bool reset flag.
        situation = (MSituation)args["situation"];
        characterId = (int)args["character_id"];
        isReset = (bool)args["is_reset"];
    }

    private void InitSceneObject()
    {
        character = SingletonMonoBehaviour<UserDataManager>.Instance.Character.Find(obj => obj.CharacterId == characterId);

        statusBar.SetInfo(SingletonMonoBehaviour<UserDataManager>.Instance.Character.Find(obj => obj.CharacterId == characterId));

        List<MCut> cutList = MCut.FindAll(obj => obj.SituationId == situation.Id && obj.IsPlatformEnable);
        // Two cuts per page, rounded up, so 5 cuts give CeilToInt(2.5) = 3 pages.
        MaxPage = Mathf.CeilToInt(cutList.Count / 2.0f);

        objPager.SetActive(MaxPage > 1);
        // Runs over the larger of the page count and the pool size, so pages left over from a
        // situation with more cuts are switched off.
        for (int i = 0; i < MaxPage || i < pageList.Count; i++)
        {
            UICutPage page = GetPage(i);
            if (i < MaxPage)
            {
                page.gameObject.SetActive(true);

                // On a page with odd leftovers the right slot is null, for example page 2 of 5
                // cuts gets index 4 and null.
                MCut leftCut = i * 2 < cutList.Count ? cutList[i * 2] : null;
                MCut rightCut = i * 2 + 1 < cutList.Count ? cutList[i * 2 + 1] : null;

                page.SetInfo(leftCut, rightCut);
                page.SetMessage(gameObject, "OnClickUICut");
            }
            else
            {
                page.gameObject.SetActive(false);
            }
        }

        grid.Reposition();

        if (isReset)
        {
            CurrentPage = 0;
            scroll.ResetPosition();
        }

        SingletonMonoBehaviour<Header>.Instance.Refresh();

        /* 前のシーンから戻ってきた　もしくはframerateが低い場合にＦＳＭが先に進むので
         * Refreshを呼んでから、好きなタイミングで、GO_NEXTを呼ぶようにする                   */
        GoNext();

        // The tutorial hook runs after GO_NEXT has already been sent. Its return value changes
        // nothing here because the method ends anyway.
        if (TutorialEvent("InitSceneObject")) return;
    }

    private void OnReady()
    {
        if (TutorialEvent("OnReady")) return;
    }

    private void OnClickUICut(UICut uiCut)
    {
        if (!IsReady)
        {
            return;
        }

        cut = uiCut.cut;
        unlockedCutBackgroundPos = uiCut.imgThumbnail.transform.position;
        if (cut.IsUnlocked)
        {
            if (TutorialEvent("OnClickUnlockedUICut"))
            {
                return;
            }
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
            fsm.SendEvent("GO_PHOTO_SESSION");
        }
        else
        {
            string path = TextureManager.PATH + TextureManager.HELP_PATH;
            if (cut.IsNormal)
            {
                path += "normal";

                if (TutorialEvent("OnClickNotUnlockedUICut"))
                {
                    return;
                }

                // The unlock dialog opens if either currency is enough. The help image is shown
                // only when both GT and PP fall short.
                if ((SingletonMonoBehaviour<UserDataManager>.Instance.User.Money < cut.UnlockGtPrice) &&
                    (character.PhotoPoint < cut.UnlockPpPrice))
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.DISABLE_PUSH);
                    SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenTextureWindow(path, null, null);
                }
                else
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                    fsm.SendEvent("GO_UNLOCK");
                }
            }
            else  // 解放はできないカット
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.DISABLE_PUSH);
                path += "special";
                SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenTextureWindow(path, null, null);
            }
        }
    }

    /// <summary>
    /// Passes when the cut's required intimacy level is at or below the character's. Otherwise it
    /// shows a message, then the help image, and closing that image sends NEGATIVE.
    /// </summary>
    private void OnCheckIntimacyLevel()
    {
        if (cut.IntimacyLevel <= character.IntimacyLevel)
        {
            Positive();
        }
        else
        {
            SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow(
                "信頼レベル不足",
                string.Format("このカットを解放するには\n信頼レベルが{0}以上必要です", cut.IntimacyLevel),
                () =>
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.DISABLE_PUSH);
                    string path = TextureManager.PATH + TextureManager.HELP_PATH + "normal";
                    SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenTextureWindow(path, () => Negative(), null);
                },
                "OK");
        }
    }

    /// <summary>
    /// The PP and GT buttons set isMoney before POSITIVE, and OnCheckMoney and OnUnlockCut later
    /// read it to pick the currency.
    /// </summary>
    private void OnShowUnlockWindow()
    {
        if (TutorialEvent("OnShowUnlockWindow")) return;

        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenTripleMessageWindow(
            cut.CutName,
            "このカットを解放します\nよろしいですか？",

            string.Format("{0}PPで解放", cut.UnlockPpPrice), () =>
            {
                isMoney = false;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                Positive();
            },

            string.Format("{0}GTで解放", cut.UnlockGtPrice), () =>
            {
                isMoney = true;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                Positive();
            },

            "キャンセル", () =>
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
                Negative();
            });
    }

    /// <summary>
    /// Re-checks only the currency the player chose. An insufficient balance shows the current and
    /// required amounts, then the help image, and closing it sends NEGATIVE.
    /// </summary>
    private void OnCheckMoney()
    {
        string title = string.Empty;
        string msg = string.Empty;
        string path = TextureManager.PATH + TextureManager.HELP_PATH + "normal";

        if (isMoney)
        {
            if (SingletonMonoBehaviour<UserDataManager>.Instance.User.Money >= cut.UnlockGtPrice)
            {
                Positive();
                return;
            }

            title = "GT不足";
            msg = string.Format("GTが不足しています\n\n現在GT：{0}\n必要GT：{1}", SingletonMonoBehaviour<UserDataManager>.Instance.User.Money, cut.UnlockGtPrice);
        }
        else
        {
            if (character.PhotoPoint >= cut.UnlockPpPrice)
            {
                Positive();
                return;
            }

            title = "撮影ポイント不足";
            msg = string.Format("撮影ポイントが不足しています\n\n撮影ポイント：{0}\n必要ポイント：{1}", character.PhotoPoint, cut.UnlockPpPrice);
        }

        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow(title, msg, () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.DISABLE_PUSH);
            SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenTextureWindow(path, () => Negative(), null);
        }, "OK");
    }

    /// <summary>
    /// Unlocks the cut through the server. Balances are taken from the server's "contents" rather
    /// than subtracted locally.
    /// </summary>
    private void OnUnlockCut()
    {
        if (TutorialEvent("OnUnlockCut")) return;

        SingletonMonoBehaviour<APIManager>.Instance.ActionCutUnlock(
            cut,
            isMoney,
            (success) =>
            {
                Dictionary<string, object> obj = Serializer.Deserialize(success) as Dictionary<string, object>;
                if (obj != null)
                {
                    // A missing "status" key counts as 0 and takes the error path.
                    int status = obj.ContainsKey("status") ? int.Parse(obj["status"].ToString()) : 0;
                    if (status > 0)
                    {
                        Dictionary<string, object> contents = obj["contents"] as Dictionary<string, object>;
                        if (contents != null)
                        {
                            if (isMoney)
                            {
                                SingletonMonoBehaviour<AnalysisManager>.Instance.ConsumeGT("カット解放", name, cut.UnlockGtPrice);
                            }

                            // Only the chosen currency is reported as spent, for example a PP
                            // unlock reports gt 0 and pp = UnlockPpPrice.
                            var gt = isMoney ? cut.UnlockGtPrice : 0;
                            var pp = isMoney ? 0 : cut.UnlockPpPrice;
                            SingletonMonoBehaviour<AnalysisManager>.Instance.UnlockCut(cut, name, gt, pp, 0);

                            SingletonMonoBehaviour<ModelSceneManager>.Instance.SetCircle(unlockedCutBackgroundPos.x, unlockedCutBackgroundPos.y, 5, 0.15f, 0, SoundManager.SEPath.PRESENT, false);

                            TUnlockedCut tunlockedCut = new TUnlockedCut();
                            tunlockedCut.CutId = cut.Id;
                            SingletonMonoBehaviour<UserDataManager>.Instance.UnlockedCut.Add(tunlockedCut);
                            SingletonMonoBehaviour<UserDataManager>.Instance.User.Money = int.Parse(contents["money"].ToString());
                            character.PhotoPoint = int.Parse(contents["photo_point"].ToString());

                            SingletonMonoBehaviour<UserDataManager>.Instance.Save();
                            isReset = false;
                            Positive();
                        }
                        else
                        {
                            // Malformed replies show the connection-error dialog but still
                            // continue with POSITIVE. Only a transport error sends NEGATIVE.
                            ConnectError(() => 
                            {
                                isReset = false;
                                Positive();
                            });
                        }
                    }
                    else
                    {
                        ConnectError(() => 
                        {
                            isReset = false;
                            Positive();
                        });
                    }
                }
                else
                {
                    ConnectError(() => 
                    {
                        isReset = false;
                        Positive();
                    });
                }
            },
            (error) => Negative());
    }

    /// <summary>
    /// A session is allowed only while the number of non-empty photos is below MemoryLimitPlus.
    /// Otherwise the memory-full message ends in NEGATIVE.
    /// </summary>
    private void OnConfirmPlaySession()
    {
        List<TPhoto> temp = SingletonMonoBehaviour<UserDataManager>.Instance.Photo.FindAll(obj => !obj.IsEmpty);
        if (temp.Count < SingletonMonoBehaviour<UserDataManager>.Instance.User.MemoryLimitPlus)
        {
            SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenDoubleMessageWindow(
                cut.CutName,
                string.Format("このカットを撮影します\nよろしいですか？\n\n消費行動ポイント{0}", MPlayPoint.PhotoSession.ConsumePoint),
                () =>
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                    SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
                    Positive();
                },
                () =>
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
                    Negative();
                },
                "はい",
                "いいえ");
        }
        else
        {
            SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow("メモリ不足", "撮影可能な枚数の限界に達しています\nアルバムから写真を削除するか\nショップでメモリを増設してください", () =>
            {
                 SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.DISABLE_PUSH);
                 Negative();
            }, "OK");
        }
    }

    /// <summary>
    /// NEGATIVE means play points are below the session cost, and the flow continues to the
    /// recovery-item checks.
    /// </summary>
    private void OnCheckPlayPoint()
    {
        if (SingletonMonoBehaviour<UserDataManager>.Instance.User.PlayPoint < MPlayPoint.PhotoSession.ConsumePoint)
        {
            Negative();
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
        }
        else
        {
            Positive();
        }
    }

    private void OnCheckRecoveryItem()
    {
        if (TItem.RecoveryItemNum > 0)
        {
            Positive();
        }
        else
        {
            Negative();
        }
    }

    /// <summary>
    /// Offered when no recovery item is owned. "Yes" locks touch and loads the Shop scene, while
    /// "no" sends GO_NEXT instead of NEGATIVE.
    /// </summary>
    private void OnShowNoItemWindow()
    {
        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenDoubleMessageWindow(
           "行動ポイント不足",
           string.Format("行動ポイントが不足しています\nスタミナドリンクを購入しますか？\n\n行動ポイント：[00ffff]{0}[-]\n消費行動ポイント：[ff0000]{1}[-]",
           SingletonMonoBehaviour<UserDataManager>.Instance.User.PlayPoint,
           MPlayPoint.PhotoSession.ConsumePoint), () =>
           {
               SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
               SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
               SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel("Shop");
           },

           () =>
           {
               SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
               GoNext();
           },

           "はい",
           "いいえ");
    }

    private void OnShowUseItemWindow()
    {
        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenDoubleMessageWindow(
            "行動ポイント不足",
            string.Format("行動ポイントが不足しています\nスタミナドリンクを使用して\n行動ポイントを回復しますか？\n\nスタミナドリンク：{0}本\n行動ポイント：[00ffff]{1}[-]\n消費行動ポイント：[ff0000]{2}[-]",
            TItem.RecoveryItemNum,
            SingletonMonoBehaviour<UserDataManager>.Instance.User.PlayPoint,
            MPlayPoint.PhotoSession.ConsumePoint), () =>
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                Positive();
            },

            () =>
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
                Negative();
            },

            "はい",
            "いいえ");
    }

    /// <summary>
    /// After the server call succeeds, it removes one recovery item locally, sets play points to a
    /// flat 100, refreshes the header, plays three circle effects and sends POSITIVE.
    /// </summary>
    private void OnRecoveryPlayPoint()
    {
        SingletonMonoBehaviour<APIManager>.Instance.ActionUsePlayPoint(
            (success) =>
            {
                SingletonMonoBehaviour<AnalysisManager>.Instance.ConsumeItem(TItem.RecoveryItem, name);
                SingletonMonoBehaviour<AnalysisManager>.Instance.UserPlayPointItem(MPlayPoint.PhotoSession, name);
                TItem.RecoveryItem.ItemNum--;
                SingletonMonoBehaviour<UserDataManager>.Instance.User.PlayPoint = 100;
                SingletonMonoBehaviour<UserDataManager>.Instance.Save();
                SingletonMonoBehaviour<Header>.Instance.Refresh();
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.PRESENT);

                var UICircleParamList = new List<UICircle.Param>();
                UICircleParamList.Add(new UICircle.Param(-132f, 404f));
                UICircleParamList.Add(new UICircle.Param(-132f, 404f));
                UICircleParamList.Add(new UICircle.Param(-132f, 404f));

                ModelSceneManager.Instance.SetCircle(0.15f, UICircleParamList.ToArray());

                Positive();
            },

            (error) => Negative());
    }

    /// <summary>
    /// 行動ポイントの消費
    /// </summary>
    private void OnConsumePlayPoint()
    {
        SingletonMonoBehaviour<APIManager>.Instance.ActionCutStart(
            (success) =>
            {
                SingletonMonoBehaviour<AnalysisManager>.Instance.ConsumePlayPoint(MPlayPoint.PhotoSession);
                SingletonMonoBehaviour<AnalysisManager>.Instance.PhotoSessionStart(cut);

                Dictionary<string, object> obj = Serializer.Deserialize(success) as Dictionary<string, object>;
                // "OK" from the server sets play points to 0. Any other value is parsed as the
                // remaining points and must be an integer string, since int.Parse throws
                // otherwise.
                string point = obj["msg"].ToString();
                if (point == "OK")
                {
                    SingletonMonoBehaviour<UserDataManager>.Instance.User.PlayPoint = 0;
                }
                else
                {
                    SingletonMonoBehaviour<UserDataManager>.Instance.User.PlayPoint = int.Parse(point);   
                }

                SingletonMonoBehaviour<UserDataManager>.Instance.Save();
                SingletonMonoBehaviour<Header>.Instance.Refresh();
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.GAME_START);

                Positive();
            },

            (error) => Negative());
    }

    /// <summary>
    /// Coroutine that records the cut as played, preloads every texture the photo session needs
    /// behind a black panel, and then sends GO_NEXT.
    /// </summary>
    private IEnumerator LoadTexture()
    {
        if (!SingletonMonoBehaviour<UserDataManager>.Instance.PlayedCut.Contains(cut.Id))
        {
            SingletonMonoBehaviour<UserDataManager>.Instance.PlayedCut.Add(cut.Id);
        }

        SingletonMonoBehaviour<UserDataManager>.Instance.Save();

        SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
        // The timestamp is used as a key so that Hide closes the same panel that this Show opened.
        string id = Time.realtimeSinceStartup.ToString();
        SingletonMonoBehaviour<BlackPanelManager>.Instance.Show(id);
        SingletonMonoBehaviour<BlackPanelManager>.Instance.progressSprite.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.1f);

        List<string> allPath = new List<string>();

        // The burst type is chosen at random here and passed on as a string in nextArgs, so the
        // next scene uses the same type whose textures were preloaded.
        UIBurst.BurstType bt = UIBurst.GetRandomBurstType();
        foreach (var path in UIBurst.GetPath(bt))
        {
            allPath.Add(TextureManager.PATH + TextureManager.PHOTO_SESSION_PATH + path);
        }

        allPath.Add(TextureManager.PATH + TextureManager.PHOTO_SESSION_PATH + "foot_photosession_bg");
        allPath.Add(TextureManager.PATH + TextureManager.PHOTO_SESSION_PATH + "photosession_tips");
        allPath.Add(TextureManager.PATH + TextureManager.CUT_PATH + cut.BackgroundImage);

        // Adds the help images "00" through "04".
        for (var i = 0; i < 5; i++)
        {
            allPath.Add(TextureManager.PATH + TextureManager.HELP_PATH + "0" + i);
        }

        foreach (var path in cut.Parts.GetPath())
        {
            allPath.Add(TextureManager.PATH + TextureManager.CHARACTER_PATH + path);
        }

        UIPreloader preloader = SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.GetPreloader();
        preloader.Add(allPath.ToArray());

        yield return new WaitForSeconds(0.1f);

        // Waits frame by frame until the cut's parts report loaded and the texture manager is
        // idle.
        while (!cut.Parts.IsLoadComplete || SingletonMonoBehaviour<TextureManager>.Instance.IsLoading)
        {
            yield return null;
        }

        nextArgs.Clear();
        nextArgs["preloader"] = preloader;
        nextArgs["bt"] = bt.ToString();

        SingletonMonoBehaviour<BlackPanelManager>.Instance.progressSprite.gameObject.SetActive(false);
        SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide(id);

        GoNext();
    }

    private void GoPhotoSessionScene()
    {
        nextArgs["cut"] = cut;
        nextArgs["situation"] = situation;

        SingletonMonoBehaviour<ModelSceneManager>.Instance.LoadScene(ModelSceneManager.SceneName.ModelPhotoSessionScene, nextArgs);
    }

    /// <summary>
    /// Returns to the previous scene with is_reset false, so coming back here keeps the page. It
    /// does nothing while not ready or during the tutorial.
    /// </summary>
    public override void OnClickHeaderBackButton()
    {
        if (!IsBackEnable)
        {
            return;
        }

        if (SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial) return;

        var dic = new Dictionary<string, object>();
        dic["character_id"] = characterId;
        dic["is_reset"] = false;

        SingletonMonoBehaviour<ModelSceneManager>.Instance.Return(dic);
    }

    private void RefreshPager()
    {
        // With no cuts the label and buttons are left untouched.
        if (MaxPage < 1)
        {
            return;
        }

        // Pages are shown 1-based and zero-padded, so index 0 of 3 reads "01/03".
        lblPage.text = string.Format("{0:D2}/{1:D2}", CurrentPage + 1, MaxPage);

        // On the last page the right button loses its collider and shows the disabled sprite.
        // Otherwise it shows the pressed sprite.
        if (CurrentPage + 1 == MaxPage)
        {
            btnRight.button.collider.enabled = false;
            ImageRight.spriteName = btnRight.button.disabledSprite;
        }
        else
        {
            btnRight.button.collider.enabled = true;
            ImageRight.spriteName = btnRight.button.pressedSprite;
        }

        if (CurrentPage == 0)
        {
            btnLeft.button.collider.enabled = false;
            ImageLeft.spriteName = btnLeft.button.disabledSprite;
        }
        else
        {
            btnLeft.button.collider.enabled = true;
            ImageLeft.spriteName = btnLeft.button.pressedSprite;
        }
    }

    private void OnClickRight()
    {
        // Clicks are also ignored while the truncated scroll x is not a multiple of PAGE_SIZE,
        // which is the case during a tween or a partial drag.
        if (!IsReady ||
            CurrentPage + 1 >= MaxPage ||
            (int)scroll.transform.localPosition.x % PAGE_SIZE != 0)
        {
            return;
        }

        // Target offset of the next page, for example from page 1 this is 1280, tweened to x =
        // -1280 over 0.25 s.
        float pagerMove = (CurrentPage + 1) * PAGE_SIZE;

        panel.clipOffset = new Vector2(pagerMove, 0);
        iTween.MoveTo(scroll.gameObject, iTween.Hash("x", -pagerMove, "islocal", true, "time", 0.25f));
    }

    private void OnClickLeft()
    {
        if (!IsReady ||
            CurrentPage - 1 < 0 ||
            (int)scroll.transform.localPosition.x % PAGE_SIZE != 0)
        {
            return;
        }

        // Mirror of OnClickRight, one page back, for example from page 2 to x = -640.
        float pagerMove = (CurrentPage - 1) * PAGE_SIZE;

        panel.clipOffset = new Vector2(pagerMove, 0);
        iTween.MoveTo(scroll.gameObject, iTween.Hash("x", -pagerMove, "islocal", true, "time", 0.25f));
    }

    private UICutPage GetPage(int index)
    {
        return GetUIButton<UICutPage>(pageList, index, grid.gameObject, prefab);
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

    /// <summary>
    /// Shows a fixed connection-error message and runs the action when it is dismissed.
    /// </summary>
    private void ConnectError(System.Action action)
    {
        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow("接続エラー", "送信された情報に不整合が発生しました\nお手数ですがサポートまでご連絡ください", action, "OK");
    }

    /// <summary>
    /// Opens the charge screen only outside the tutorial and only while ready.
    /// </summary>
    public override void OnClickChargeButton()
    {
        if (SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial) return;
        if (IsReady) base.OnClickChargeButton();
    }

    #region Tutorial

    private void TutorialSetting()
    {
        if (SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial)
        {
        }
    }

    /// <summary>
    /// During the tutorial it freezes the scroll view and hides the pager, and in the first phase
    /// it points the arrow at a cut.
    /// </summary>
    private bool _InitSceneObject(string methodName)
    {
        if (methodName != "InitSceneObject") return false;

        scroll.enabled = false;
        objPager.SetActive(false);

        if (tutorialStep == TutotiralStep.CUT_UNLOCK_PHASE)
        {
            UIArrow arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(0);
            arrow.Position = new Vector2(-272f, 330f);
            arrow.Rotation = -45f;
        }

        return true;
    }

    /// <summary>
    /// Shows the tutorial dialogue for the current phase. Each message's callback moves the
    /// tutorial on, then repositions the arrow and closes the window.
    /// </summary>
    private bool _OnReady(string methodName)
    {
        if (methodName != "OnReady") return false;

        if (tutorialStep == TutotiralStep.CUT_MESSAGE_PHASE)
        {
            CharacterMessageWindow window = SingletonMonoBehaviour<TutorialManager>.Instance.GetCharacterWindow();
            window.imgFace.spriteName = "face_01";
            List<CharacterMessageWindow.Message> messages59 = new List<CharacterMessageWindow.Message>();
            List<CharacterMessageWindow.Message> messages60 = new List<CharacterMessageWindow.Message>();
            messages59 = CharacterMessageWindow.GetMessage(59,
            delegate
            {
                window.imgFace.spriteName = "face_navi";
                // The delegate reads messages60 when it runs, after the assignment below, so it
                // queues message 60 rather than the empty list created above.
                window.AddMessages(messages60);
            });
            messages60 = CharacterMessageWindow.GetMessage(60,
            delegate
            {
                SingletonMonoBehaviour<TutorialManager>.Instance.GoNext();
                tutorialStep = TutotiralStep.CUT_TOUCH_PHASE;
                UIArrow arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(0);
                arrow.Position = new Vector2(-272f, 330f);
                arrow.Rotation = -45f;
                window.Close();
            });
            window.AddMessages(messages59);
            window.Open();
        }
        else if (tutorialStep == TutotiralStep.CUT_TOUCH_PHASE)
        {
           CharacterMessageWindow window = SingletonMonoBehaviour<TutorialManager>.Instance.GetCharacterWindow();
            window.imgFace.spriteName = "face_navi";
            List<CharacterMessageWindow.Message> messages61 = new List<CharacterMessageWindow.Message>();
            messages61 = CharacterMessageWindow.GetMessage(61,
            delegate
            {
                // After message 61 the tutorial points at the footer Shop button, enables it, and
                // makes pressing it advance the tutorial manager.
                tutorialStep = TutotiralStep.GO_SHOP_PHASE;
                UIArrow arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(0);
                arrow.Position = new Vector2(96f, -360f);
                arrow.Rotation = -45f;
                SingletonMonoBehaviour<Footer>.Instance.AddEnableScene(Footer.Scene.Shop);
                SingletonMonoBehaviour<Footer>.Instance.AddPushedAction(Footer.Scene.Shop, SingletonMonoBehaviour<TutorialManager>.Instance.GoNext);
                window.Close();                
            });
            window.AddMessages(messages61);
            window.Open();
        }

        return true;
    }

    /// <summary>
    /// Always returns true, so the normal unlocked-cut flow never runs in the tutorial. Only the
    /// situation's first cut during CUT_TOUCH_PHASE starts a session, and other taps are swallowed.
    /// </summary>
    private bool _OnClickUnlockedUICut(string methodName)
    {
        if (methodName != "OnClickUnlockedUICut") return false;

        if (cut != situation.Cuts[0]) return true;

        if (tutorialStep == TutotiralStep.CUT_TOUCH_PHASE)
        {
            SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow();
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
            fsm.SendEvent("GO_PHOTO_SESSION");
        }

        return true;
    }

    /// <summary>
    /// Taps on any cut other than the situation's first are swallowed with true. The first cut
    /// clears the arrow, sends GO_UNLOCK and returns false.
    /// </summary>
    private bool _OnClickNotUnlockedUICut(string methodName)
    {
        if (methodName != "OnClickNotUnlockedUICut") return false;

        if (cut != situation.Cuts[0]) return true;

        SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow();
        fsm.SendEvent("GO_UNLOCK");

        return false;
    }

    private bool _OnShowUnlockWindow(string methodName)
    {
        if (methodName != "OnShowUnlockWindow") return false;
        return false;
    }

    /// <summary>
    /// Unlocks without a server call: it records the cut locally, deducts the PP price from the
    /// character, moves to CUT_MESSAGE_PHASE and continues with POSITIVE.
    /// </summary>
    private bool _OnUnlockCut(string methodName)
    {
        if (methodName != "OnUnlockCut") return false;

        TUnlockedCut tunlockedCut = new TUnlockedCut();
        tunlockedCut.CutId = cut.Id;
        SingletonMonoBehaviour<UserDataManager>.Instance.UnlockedCut.Add(tunlockedCut);
        character.PhotoPoint -= cut.UnlockPpPrice;
        isReset = false;
        tutorialStep = TutotiralStep.CUT_MESSAGE_PHASE;
        Positive();

        return true;
    }

    #endregion
}
