/*
 * Runs the top screen's start-up steps and then its event banner carousel. Each handler reports
 * back to the PlayMakerFSM with GO_NEXT, POSITIVE or NEGATIVE, and the machine chooses the next
 * handler. The steps cover header setup, login bonus, master data update and load, asset bundle
 * check, server time, purchase plugin and product loading, and the info and banner display.
 * Several pieces of state are shared: the loading panel shown in InitHeader and hidden in
 * OnLoadInfo; the "productconnect" panel opened by OnInitPurchaseManager and closed by
 * OnLoadProductData when products are ready; and the banner and pager pools that SetPager reads
 * every frame once the FSM is in Ready.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TopDefaultScene : BaseSceneObject
{
    private PlayMakerFSM fsm;

    public GameObject prefab;
    public GameObject pagerPrefab;
    public UIGrid grid;
    public UIInfo info;
    public UIGrid gridPager;
    /// <summary>
    /// Pools indexed by event position and reused on each OnLoadInfo. pages holds only the current
    /// load's banner objects, in display order.
    /// </summary>
    private List<UIEventButton> list = new List<UIEventButton>();
    private List<UIPagePoint> pagerList = new List<UIPagePoint>();
    private List<GameObject> pages = new List<GameObject>();
    private UIScrollView scroll;
    private UIWrapContent wrap;

    /// <summary>
    /// 戻るボタンが使用可能であるか
    /// </summary>
    public override bool IsBackEnable
    {
        // Back is allowed only in the FSM state named Ready; SetPager relies on the same check.
        get { return fsm.ActiveStateName == "Ready"; }
    }

    #region Function

    private void Awake()
    {
        fsm = GetComponent<PlayMakerFSM>();
        // Both components are taken from the grid's own object, so the grid must carry them.
        scroll = grid.GetComponent<UIScrollView>();
        wrap = grid.GetComponent<UIWrapContent>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    private void Update()
    {
        SetPager();
    }

    /// <summary>
    /// ページャーの更新
    /// </summary>
    private void SetPager()
    {
        if (!IsBackEnable)
        {
            return;
        }
        // Maps the centred banner to its position in pages. For example, with three banners and
        // the second one centred, index is 1 and only pager point 1 turns white. A centred object
        // that isn't in pages leaves the pager as it was.
        int index = pages.IndexOf(scroll.centerOnChild.centeredObject);
        if (index > -1)
        {
            for (int i = 0; i < pagerList.Count; i++)
            {
                pagerList[i].IsCenter = (i == index);
            }
        }
    }

    private void InitHeader()
    {
        SingletonMonoBehaviour<Header>.Instance.IsBackEnable = false;
        SingletonMonoBehaviour<Header>.Instance.IsNormal = true;
        SingletonMonoBehaviour<Header>.Instance.SetHeader(Header.HeaderText.TOP);
        SingletonMonoBehaviour<Header>.Instance.Refresh();
        SingletonMonoBehaviour<Header>.Instance.Show(false);
        SingletonMonoBehaviour<Footer>.Instance.Show(false);
        // Clearing cached textures and then forcing a collection lets the released memory be
        // reclaimed before loading starts.
        SingletonMonoBehaviour<TextureManager>.Instance.Clear();
        GC.Collect();
        SingletonMonoBehaviour<BlackPanelManager>.Instance.Show("nowloading");
        GoNext();
    }

    /// <summary>
    /// ログインボーナスの確認
    /// </summary>
    private void OnCheckLogin()
    {
        // Check receives GoNext as its completion callback, so the FSM advances only when the
        // login bonus flow calls back.
        SingletonMonoBehaviour<LoginBonusManager>.Instance.Check(GoNext);
    }
    
    /// <summary>
    /// タイトルへ戻る
    /// </summary>
    private void OnBackToTitle()
    {
        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel("Title");
    }

    private IEnumerator OnCheckUpdate()
    {
        // IsLoading is first read two frames after UpdateCheck. Both waits must then pass, and one
        // further frame goes by before GO_NEXT.
        SingletonMonoBehaviour<MasterDataUpdater>.Instance.UpdateCheck();
        yield return null;
        yield return null;
        while (SingletonMonoBehaviour<MasterDataUpdater>.Instance.IsLoading)
        {
            yield return null;
        }
        while (!SingletonMonoBehaviour<MasterDataUpdater>.Instance.IsUpdateFinished)
        {
            yield return null;
        }
        yield return null;
        GoNext();
    }

    private IEnumerator OnLoadMasterData()
    {
        SingletonMonoBehaviour<MasterDataManager>.Instance.LoadAll();
        while (!SingletonMonoBehaviour<MasterDataManager>.Instance.IsLoadComplete)
        {
            yield return null;
        }
        // Success and error both send GO_NEXT, so a failed play-point sync doesn't stall start-up;
        // only success refreshes the header.
        SingletonMonoBehaviour<PlayerDataSynchronizer>.Instance.AddRequest(APIManager.PlayerDatas.PLAY_POINT, success =>
        {
            SingletonMonoBehaviour<Header>.Instance.Refresh();
            fsm.SendEvent("GO_NEXT");
        },
        error =>
        {
            fsm.SendEvent("GO_NEXT");
        });
    }

    private IEnumerator OnCheckAssetBundle()
    {
        // Tutorial runs skip the asset bundle check entirely.
        if (SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial)
        {
            GoNext();
        }
        else
        {
            if (!SingletonMonoBehaviour<AssetBundleManager>.Instance.IsLoadComplete)
            {
                // The cache check runs only when bundles aren't already complete. If they are
                // still incomplete afterwards, the player is sent back to the title, and OK
                // disables touch before loading it so no further taps reach this scene.
                SingletonMonoBehaviour<AssetBundleManager>.Instance.CachCheck();
                while (!SingletonMonoBehaviour<AssetBundleManager>.Instance.IsCachChecked)
                {
                    yield return null;
                }
                if (SingletonMonoBehaviour<AssetBundleManager>.Instance.IsLoadComplete)
                {
                    GoNext();
                }
                else
                {
                    SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow("アップデート", "新しいアップデートが確認されました\nタイトルに戻ります", () =>
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                        SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
                        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel(Common.SceneName.Title);
                    },
                    "OK");
                }
            }
            else
            {
                GoNext();
            }
        }
    }

    /// <summary>
    /// 時刻の取得
    /// </summary>
    private void GetTime()
    {
        // Unlike most steps this reports POSITIVE or NEGATIVE, so the FSM can branch on a failed
        // time connection.
        if (SingletonMonoBehaviour<DateTimeManager>.Instance.IsReady)
        {
            fsm.SendEvent("POSITIVE");
        }
        else
        {
            SingletonMonoBehaviour<DateTimeManager>.Instance.Connect(success =>
            {
                fsm.SendEvent("POSITIVE");
            },
            error =>
            {
                fsm.SendEvent("NEGATIVE");

            });
        }
    }

    /// <summary>
    /// 課金プラグインの初期化
    /// </summary>
    private IEnumerator OnInitPurchaseManager()
    {
        // The wait uses realtimeSinceStartup, which ignores Time.timeScale. If the limit were 5
        // and polling began at 10.0, it would stop at 15.0 and open the failure dialog.
        float limit = APIManager.SHORT_REQUEST_TIME;
        SingletonMonoBehaviour<BlackPanelManager>.Instance.Show("productconnect");
        SingletonMonoBehaviour<BlackPanelManager>.Instance.progressSprite.gameObject.SetActive(true);
        SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
        // When the plugin is already initialised, POSITIVE is sent at once; the productconnect
        // panel and the touch lock are left for the product step to undo.
        if (SingletonMonoBehaviour<PurchaseManager>.Instance.isInit)
        {
            fsm.SendEvent("POSITIVE");
        }
        else
        {
            SingletonMonoBehaviour<PurchaseManager>.Instance.InitPlugin();
            float time = Time.realtimeSinceStartup;
            while (!SingletonMonoBehaviour<PurchaseManager>.Instance.isInit && Time.realtimeSinceStartup - time < limit)
            {
                yield return null;
            }
            if (SingletonMonoBehaviour<PurchaseManager>.Instance.isInit)
            {
                fsm.SendEvent("POSITIVE");
            }
            else
            {
                // Failure undoes the progress sprite and touch lock and idles the plugin. Retry
                // sends GO_NEXT. Cancel sends POSITIVE like success, and OnLoadProductData then
                // moves straight on because isInit is false.
                SingletonMonoBehaviour<BlackPanelManager>.Instance.progressSprite.gameObject.SetActive(false);
                SingletonMonoBehaviour<TouchManager>.Instance.SetTouchEnable();
                SingletonMonoBehaviour<PurchaseManager>.Instance.GoIdle();
                SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenDoubleMessageWindow("接続エラー", "接続に失敗しました\nリトライしますか？", () =>
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                    GoNext();
                }, () =>
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
                    fsm.SendEvent("POSITIVE");
                });
            }
        }
    }

    private IEnumerator OnLoadProductData()
    {
        Debug.Log("OnLoadProductData");
        // Without an initialised plugin there are no products to load, so POSITIVE is sent at once
        // and the productconnect panel isn't hidden here.
        if (!SingletonMonoBehaviour<PurchaseManager>.Instance.isInit)
        {
            fsm.SendEvent("POSITIVE");
        }
        else
        {
            float limit = APIManager.REQUEST_TIME;
            // Products that are already loaded skip the wait. Readiness is then judged by IsReady,
            // not by isLoadProducts.
            if (!SingletonMonoBehaviour<PurchaseManager>.Instance.isLoadProducts)
            {
                SingletonMonoBehaviour<BlackPanelManager>.Instance.progressSprite.gameObject.SetActive(true);
                SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
                SingletonMonoBehaviour<PurchaseManager>.Instance.LoadProducts();
                float time = Time.realtimeSinceStartup;
                while (!SingletonMonoBehaviour<PurchaseManager>.Instance.isLoadProducts && Time.realtimeSinceStartup - time < limit)
                {
                    yield return null;
                }
            }
            if (SingletonMonoBehaviour<PurchaseManager>.Instance.IsReady)
            {
                SingletonMonoBehaviour<BlackPanelManager>.Instance.progressSprite.gameObject.SetActive(false);
                SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
                SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide("productconnect");
                fsm.SendEvent("POSITIVE");
            }
            else
            {
                // Offers the same retry and cancel events as the plugin step; WaitLoadProduct is
                // called before the dialog opens.
                SingletonMonoBehaviour<PurchaseManager>.Instance.WaitLoadProduct();
                SingletonMonoBehaviour<BlackPanelManager>.Instance.progressSprite.gameObject.SetActive(false);
                SingletonMonoBehaviour<TouchManager>.Instance.SetTouchEnable();
                SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenDoubleMessageWindow("接続エラー", "接続に失敗しました\nリトライしますか？", () =>
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                    GoNext();
                }, () =>
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
                    fsm.SendEvent("POSITIVE");
                });
            }
        }
    }

    private void OnLoadInfo()
    {
        // Only entries that are in period and enabled for this platform are kept.
        List<MInfo> infos = MInfo.FindAll(obj => obj.IsPeriod && obj.IsPlatformEnable);

        if (infos.Count > 0)
        {
            // ソートして最新情報を取得する
            infos.Sort((x, y) => y.StartDate - x.StartDate); // 降順
            // With StartDates 100 and 250, the comparer returns 150 for the pair (100, 250), so
            // 250 sorts first and is the one shown.
            info.SetInfo(infos[0]);
            info.gameObject.SetActive(true);
        }
        else
        {
            info.gameObject.SetActive(false);
        }

        // Events get the same filter and newest-first order. Banner i is paired with pager point
        // i, and point 0 is highlighted until SetPager takes over.
        List<MEvent> events = MEvent.FindAll(obj => obj.IsPeriod && obj.IsPlatformEnable);
        if (events.Count > 0)
        {
            grid.gameObject.SetActive(true);
            events.Sort((x, y) => y.StartDate - x.StartDate);
            // Button and pager point i are reused from the pools, so a second load refills the
            // same objects and lists the pages afresh.
            pages.Clear();
            for (int i = 0; i < events.Count; i++)
            {
                // オブジェクトが足りないもしくは使えるオブジェクトがない場合生成する。
                UIEventButton ui = GetEventButton(i);
                ui.SetMessage(gameObject, "OnClickUIEvent");
                ui.SetInfo(events[i]);
                pages.Add(ui.gameObject);
                UIPagePoint pagerPoint = GetPagerPoint(i);
                pagerPoint.IsCenter = (i == 0);
            }
            // After refilling, both grids are laid out again, the scroll view returns to its
            // start, and the wrap content re-sorts its children for that position.
            grid.Reposition();
            gridPager.Reposition();
            scroll.ResetPosition();
            wrap.SortBasedOnScrollMovement();
        }
        else
        {
            grid.gameObject.SetActive(false);
        }
        // Closes the loading panel on both paths, whether or not any banner exists.
        SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide();
        GoNext();
    }

    private void OnClickUIEvent(UIEventButton ui)
    {
        // Each tap logs two analytics events, one with the event Id and one with its NextScene,
        // before the target is checked.
        SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.EVENT_BUNNER, AnalysisManager.StringAction.TOUCH, AnalysisManager.StringLabel.ID + ":" + ui.master.Id, AnalysisManager.Number.NON_NUMBER);
        SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.EVENT_BUNNER, AnalysisManager.StringAction.TOUCH, ui.master.NextScene, AnalysisManager.Number.NON_NUMBER);

        // NextScene decides the action. Empty or "none" in any letter case does nothing; a value
        // containing http opens through OpenURL; anything else is loaded as a scene name with
        // touch disabled.
        if (string.IsNullOrEmpty(ui.master.NextScene) || ui.master.NextScene.ToLower() == "none")
        {
            //イベントページへの遷移無し
        }
        else if (ui.master.NextScene.Contains("http"))
        {
            SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
            Application.OpenURL(ui.master.NextScene);
        }
        else
        {
            SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
            SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel(ui.master.NextScene);
        }
    }

    private UIEventButton GetEventButton(int index)
    {
        // Both helpers pass a pool, an index, a parent and a prefab to the inherited GetUIButton.
        return GetUIButton(list, index, grid.gameObject, prefab);
    }

    private UIPagePoint GetPagerPoint(int index)
    {
        return GetUIButton(pagerList, index, gridPager.gameObject, pagerPrefab);
    }

    private void GoNext()
    {
        fsm.SendEvent("GO_NEXT");
    }

    #endregion
}
