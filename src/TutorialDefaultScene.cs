/*
 * Opens the tutorial by hiding the header and footer, loading master data, and preloading the
 * tutorial cut's background and part textures under a scene cover. It keeps the current BGM and
 * never allows back. Each step advances the PlayMakerFSM with GO_NEXT, and GoNextScene loads
 * TutorialShowCharacterScene with an empty argument dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialDefaultScene : BaseSceneObject
{
    private PlayMakerFSM fsm;

    protected override SoundManager.BGMPath SceneBGM
    {
        get { return SoundManager.BGMPath.NOT_CHANGE; }
    }

    /// <summary>
    /// 戻るボタンが利用可能であるか
    /// </summary>
    public override bool IsBackEnable
    {
        get { return false; }
    }

    #region Function

    private void Awake()
    {
        fsm = GetComponent<PlayMakerFSM>();
    }

    private void OnInit()
    {
        SingletonMonoBehaviour<Header>.Instance.Hide(true);
        SingletonMonoBehaviour<Footer>.Instance.Hide(true);
        GoNext();
    }

    private IEnumerator OnLoadMasterData()
    {
        // The timestamp text serves as the cover's id, so the Hide at the end names the same
        // cover.
        string id = Time.realtimeSinceStartup.ToString();
        SingletonMonoBehaviour<SceneCover>.Instance.Show(id);
        SingletonMonoBehaviour<SceneCover>.Instance.progressSprite.gameObject.SetActive(true);
        SingletonMonoBehaviour<MasterDataManager>.Instance.LoadAll();
        while (!SingletonMonoBehaviour<MasterDataManager>.Instance.IsLoadComplete)
        {
            yield return null;
        }
        // Texture loads run one after another, background first and then parts, each waited on
        // through TextureManager.IsLoading.
        MCut cut = MCut.Find(obj => obj.Id == TutorialManager.CUT_ID);
        SingletonMonoBehaviour<TextureManager>.Instance.LoadCut(cut.BackgroundImage);
        while (SingletonMonoBehaviour<TextureManager>.Instance.IsLoading)
        {
            yield return null;
        }
        cut.Parts.LoadTexture();
        while (SingletonMonoBehaviour<TextureManager>.Instance.IsLoading)
        {
            yield return null;
        }
        SingletonMonoBehaviour<SceneCover>.Instance.progressSprite.gameObject.SetActive(false);
        SingletonMonoBehaviour<SceneCover>.Instance.Hide(id);
        GoNext();
    }

    private void GoNextScene()
    {
        Dictionary<string, object> args = new Dictionary<string, object>();
        TutorialSceneManager.Instance.LoadScene(TutorialSceneManager.SceneName.TutorialShowCharacterScene, args);
    }

    /// <summary>
    /// ステートマシンへ状態の遷移
    /// </summary>
    private void GoNext()
    {
        fsm.SendEvent("GO_NEXT");
    }

    #endregion
}
