using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
 * モデル選択シーン
 * モデル->プロフィール
 */
public class ModelDefaultScene : BaseSceneObject
{
    private PlayMakerFSM fsm;
    private List<UIModelSelectButton> buttonList = new List<UIModelSelectButton>();

    public GameObject prefab;
    public UIGrid grid;

    private int characterId;

    /// <summary>
    /// The model list is the level's first screen, so there is nothing to go back to.
    /// </summary>
    public override bool IsBackEnable
    {
        get
        {
            return false;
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
        fsm = GetComponent<PlayMakerFSM>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        SingletonMonoBehaviour<Header>.Instance.IsBackEnable = false;
        SingletonMonoBehaviour<Header>.Instance.IsNormal = true;
        SingletonMonoBehaviour<Header>.Instance.SetHeader(Header.HeaderText.MODEL);
        SingletonMonoBehaviour<Header>.Instance.Refresh();
        SingletonMonoBehaviour<Header>.Instance.Show(false);
        SingletonMonoBehaviour<Footer>.Instance.Show(false);
    }

    /// <summary>
    /// The master data is loaded first, as the other levels' first screens do: a tutorial resumed
    /// at its Model save point comes here straight from the title. In the tutorial the level opens
    /// the photo session of the tutorial cut instead of the model list.
    /// </summary>
    private IEnumerator OnLoadMasterData()
    {
        SingletonMonoBehaviour<MasterDataUpdater>.Instance.Skip();
        yield return new WaitForSeconds(0.1f);
        SingletonMonoBehaviour<MasterDataManager>.Instance.LoadAll();
        while (!SingletonMonoBehaviour<MasterDataManager>.Instance.IsLoadComplete)
        {
            yield return null;
        }
        if (SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial)
        {
            // The tutorial plays its cut at once; the session's _LoadTexture hides this cover.
            SingletonMonoBehaviour<SceneCover>.Instance.Show("ModelScene1");
            var nextArgs = new Dictionary<string, object>();
            nextArgs["cut"] = MCut.Find(obj => obj.Id == TutorialManager.CUT_ID);
            nextArgs["preloader"] = null;
            nextArgs["bt"] = UIBurst.GetRandomBurstType().ToString();
            ModelSceneManager.Instance.LoadScene(ModelSceneManager.SceneName.ModelPhotoSessionScene, nextArgs);
            yield break;
        }
        GoNext();
    }

    /// <summary>
    /// One button per unlocked model, in the order of the user data.
    /// </summary>
    private void InitSceneObject()
    {
        List<int> ids = TCharacter.UnlockedCharacterIds;
        for (int i = 0; i < ids.Count; i++)
        {
            UIModelSelectButton button = GetUIButton(buttonList, i, grid.gameObject, prefab);
            button.SetInfo(TCharacter.Get(ids[i]));
            button.SetMessage(gameObject, "OnClickModelSelectButton");
        }
        grid.Reposition();

        // The footer tab that loaded the level turned touch off.
        SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
        GoNext();
    }

    private void OnClickModelSelectButton(UIModelSelectButton button)
    {
        if (!IsReady) { return; }

        characterId = button.character.CharacterId;
        SingletonMonoBehaviour<AnalysisManager>.Instance.CharacterSelect(button.character);
        GoNext();
    }

    /// <summary>
    /// The profile opens once its background is loaded.
    /// </summary>
    private IEnumerator Preload()
    {
        var id = Time.realtimeSinceStartup.ToString();
        SingletonMonoBehaviour<BlackPanelManager>.Instance.Show(id);

        ModelActionSelectScene.PreloadTexture(characterId);
        while (!ModelActionSelectScene.IsPreloadFinished(characterId))
        {
            yield return null;
        }

        SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide(id);
        GoNext();
    }

    private void GoActionSelectScene()
    {
        var nextArgs = new Dictionary<string, object>();
        nextArgs["character_id"] = characterId;
        ModelSceneManager.Instance.LoadScene(ModelSceneManager.SceneName.ModelActionSelectScene, nextArgs);
    }

    private void GoNext()
    {
        fsm.SendEvent("GO_NEXT");
    }
}
