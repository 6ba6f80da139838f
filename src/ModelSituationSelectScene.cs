/*
 * Builds a horizontally paged list of one character's situations, two per page, and passes the
 * chosen one on to the cut selection scene. A PlayMakerFSM drives the flow: InitSceneObject, the
 * situation click handler and the thumbnail coroutine each end by sending GO_NEXT, and most input
 * is accepted only while the FSM's active state is "Ready". The scroll position and the arrow
 * buttons share page state. Update derives CurrentPage from the scroll offset, the arrows tween
 * that offset by PAGE_SIZE, and every assignment to CurrentPage or MaxPage redraws the pager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

/*
 * シチュエーション選択シーン
 * モデル->シチュエーション選択
 */
public class ModelSituationSelectScene : BaseSceneObject
{

    /// <summary>
    /// Width of one page in local units, so a scroll x of -640 * n shows page n.
    /// </summary>
    private static readonly int PAGE_SIZE = 640;

    private PlayMakerFSM fsm;
    private List<UISituationPage> pageList = new List<UISituationPage>();
    private Dictionary<string, object> nextArgs = new Dictionary<string, object>();

    public GameObject prefab;
    public UIGrid grid;
    public GameObject objPager;
    public UILabel lblPage;
    public CommonButton btnRight;
    public CommonButton btnLeft;
    public UIStatusBar statusBar;

    private UIScrollView scroll;
    private UIPanel panel;
    private UISprite imgRight;
    private UISprite imgLeft;

    private MSituation situation;
    private int currentPage;
    private int maxPage;
    private bool isReset;
    private int characterId;

    public override bool IsBackEnable
    {
        get
        {
            return IsReady;
        }
    }

    /// <summary>
    /// Caches the right arrow's sprite on first use so RefreshPager can swap its sprite name.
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

    private int CurrentPage
    {
        get
        {
            return currentPage;
        }

        // Every assignment redraws the pager, even when the value is unchanged, and Update assigns
        // this every frame while Ready.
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

    private bool IsReady
    {
        get
        {
            return fsm.ActiveStateName.Equals("Ready");
        }
    }

    private void Awake()
    {
        // These references must be set before Update or any click handler runs, because those read
        // fsm and scroll without null checks.
        fsm = GetComponent<PlayMakerFSM>();
        scroll = grid.GetComponent<UIScrollView>();
        panel = scroll.GetComponent<UIPanel>();
        btnRight.SetMessage(gameObject, "OnClickRight");
        btnLeft.SetMessage(gameObject, "OnClickLeft");

        TutorialSetting();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Header.Instance.IsBackEnable = true;
        Header.Instance.IsNormal = true;
        Header.Instance.SetHeader(Header.HeaderText.MODEL);
        Header.Instance.Refresh();
        Header.Instance.Show(false);
        Footer.Instance.Show(false);
    }

    private void Update()
    {
        if (IsReady)
        {
            // Rounds the scrolled distance to the nearest page. For example, x = -1000 gives 1000
            // / 640 = 1.5625, which rounds to page 2.
            CurrentPage = Mathf.RoundToInt((-scroll.transform.localPosition.x) / PAGE_SIZE);
        }
    }

    private void InitSceneObject()
    {
        // The casts need both keys present, holding exactly a bool and an int.
        isReset = (bool)args["is_reset"];
        characterId = (int)args["character_id"];

        statusBar.SetInfo(UserDataManager.Instance.Character.Find(obj => (obj.CharacterId == characterId)));
        // Special situations come first, and FindAll keeps the original order within each group.
        List<MSituation> list = MSituation.FindAll(obj => obj.CharacterId == characterId && !obj.IsGeneral && !obj.IsSpecialGeneral);
        List<MSituation> orderedList = list.FindAll(situ => situ.IsSpecial);
        orderedList.AddRange(list.FindAll(situ => !situ.IsSpecial));

        // Two situations per page, so 5 situations give ceil(2.5) = 3 pages and the last page gets
        // orderedList[4] plus null. With no situations MaxPage is 0, no page is built, and
        // RefreshPager leaves the pager untouched.
        MaxPage = Mathf.CeilToInt(orderedList.Count / 2f);
        objPager.SetActive(MaxPage > 1);
        for (int i = 0; i < MaxPage; i++)
        {
            UISituationPage page = GetPage(i);
            MSituation situation1 = (i * 2) < orderedList.Count ? orderedList[i * 2] : null;
            MSituation situation2 = ((i * 2) + 1) < orderedList.Count ? orderedList[(i * 2) + 1] : null;
            page.SetInfo(situation1, situation2);
            page.SetMessage(gameObject, "OnClickUISituation");
        }

        // Lays out the pages only after all of them have been filled.
        grid.Reposition();

        // Without is_reset, the previous scroll position and page are kept.
        if (isReset)
        {
            CurrentPage = 0;
            scroll.ResetPosition();
        }

        // The tutorial hook's result is ignored, so GO_NEXT is sent either way.
        if (TutorialEvent("InitSceneObject")) { }

        GoNext();
    }

    private void OnClickUISituation(UISituation btn)
    {
        if (!IsReady) { return; }
        // チュートリアルの間は特定のシチュエーションしか選択させない
        if (TutorialManager.Instance.IsTutorial && btn.situation.Id != 2) { return; }

        if (TutorialEvent("OnClickUISituation")) { }

        // Clearing first means no key from an earlier selection carries over to the cut scene.
        nextArgs.Clear();
        situation = btn.situation;
        nextArgs["character_id"] = characterId;
        nextArgs["situation"] = situation;
        nextArgs["is_reset"] = true;
        GoNext();
    }

    private IEnumerator LoadThumbnail()
    {
        // The realtime stamp serves as the key that pairs this Show with the Hide below.
        var id = Time.realtimeSinceStartup.ToString();
        BlackPanelManager.Instance.Show(id);
        BlackPanelManager.Instance.progressSprite.gameObject.SetActive(true);

        // Drops the cached thumbnails, then after a 0.1 s pause requests one thumbnail for each
        // cut of the chosen situation.
        TextureManager.Instance.Remove(TextureManager.THUMBNAIL_PATH);
        var time = Time.realtimeSinceStartup;
        yield return new WaitForSeconds(0.1f);
        foreach (MCut cut in situation.Cuts)
        {
            TextureManager.Instance.LoadThumbnail(cut.Thumbnail, null);
        }
        // Waits for loading to finish, for at most about one second counted from before the 0.1 s
        // pause.
        while (TextureManager.Instance.IsLoading && Time.realtimeSinceStartup - time < 1)
        {
            yield return null;
        }
        BlackPanelManager.Instance.progressSprite.gameObject.SetActive(false);
        BlackPanelManager.Instance.Hide(id);
        GoNext();
    }

    private void GoCutScene()
    {
        // Uses the arguments built in OnClickUISituation.
        ModelSceneManager.Instance.LoadScene(ModelSceneManager.SceneName.ModelCutSelectScene, nextArgs);
    }

    private void RefreshPager()
    {
        if (MaxPage < 1)
        {
            return;
        }

        // Zero-padded, for example page index 2 of 12 shows "03/12".
        lblPage.text = String.Format("{0:D2}/{1:D2}", CurrentPage + 1, MaxPage);

        // The right arrow is disabled on the last page and the left arrow on the first; enabled
        // arrows show their pressed sprite.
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
        // Ignores taps unless the state is Ready, a next page exists and the truncated scroll x is
        // a whole multiple of PAGE_SIZE, which blocks taps while the scroll is between pages.
        if (!IsReady || CurrentPage + 1 >= MaxPage || (int)scroll.transform.localPosition.x % PAGE_SIZE != 0)
        {
            return;
        }

        // From page 1 the target is x = 1280. The clip offset jumps straight to it, and the scroll
        // tweens to local x -1280 over 0.25 s.
        float x = (CurrentPage + 1) * PAGE_SIZE;
        panel.clipOffset = new Vector2(x, 0);
        iTween.MoveTo(scroll.gameObject, iTween.Hash("x", -x, "islocal", true, "time", 0.25f));
    }

    private void OnClickLeft()
    {
        if (!IsReady || CurrentPage - 1 < 0 || (int)scroll.transform.localPosition.x % PAGE_SIZE != 0)
        {
            return;
        }

        // Mirrors OnClickRight. From page 2 the target is x = 640, and the scroll tweens to local
        // x -640.
        float x = (CurrentPage - 1) * PAGE_SIZE;
        panel.clipOffset = new Vector2(x, 0);
        iTween.MoveTo(scroll.gameObject, iTween.Hash("x", -x, "islocal", true, "time", 0.25f));
    }

    private UISituationPage GetPage(int index)
    {
        // The page object for index i comes from the base GetUIButton, using pageList, the grid as
        // parent and the prefab.
        return GetUIButton(pageList, index, grid.gameObject, prefab);
    }

    private void GoNext()
    {
        // Every step of this scene advances through this one event, and the FSM's current state
        // decides what follows.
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

    public override void OnClickHeaderBackButton()
    {
        // チュートリアル中はキャラクター選択シーンへ戻れない
        if (TutorialManager.Instance.IsTutorial) { return; }
        base.OnClickHeaderBackButton();
    }

    public override void OnClickChargeButton()
    {
        if (TutorialManager.Instance.IsTutorial) { return; }
        // Charging is allowed only in Ready and never during the tutorial.
        if (IsReady)
        {
            base.OnClickChargeButton();
        }
    }

    //=============================
    // チュートリアル用処理
    //=============================
    /*
     * チュートリアル用の設定
     */
    private void TutorialSetting()
    {
        if (TutorialManager.Instance.IsTutorial)
        {
        }
    }

    //--------------------------
    // チュートリアル側でイベントを拡張するならここから追記
    private bool _InitSceneObject(string methodName)
    {
        // Handles the hook only for InitSceneObject and returns false for any other name.
        if (methodName != "InitSceneObject") return false;

        // チュートリアル中はドラッグできない
        scroll.enabled = false;

        // チュートリアル中はページャ隠す
        objPager.SetActive(false);

        // 矢印を出す
        UIArrow arrow = TutorialManager.Instance.GetArrow(0);
        arrow.Position = new Vector2(-272f, 0f);
        arrow.Rotation = -45f;

        return true;
    }

    private bool _OnClickUISituation(string methodName)
    {
        // Handles the hook only for OnClickUISituation and removes the arrow shown at
        // initialisation.
        if (methodName != "OnClickUISituation") return false;

        // 矢印を消す
        TutorialManager.Instance.ClearArrow();

        return true;
    }
    //--------------------------
}
