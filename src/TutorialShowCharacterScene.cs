/*
 * Shows the tutorial character over the cut background and plays the opening lines. OnInit builds
 * the model from the cut and starts the background load. OnShowMessage initialises tutorial user
 * data, advances the tutorial, shows a circle effect and waits 2.5 seconds. It then queues every
 * opening message into the tutorial message window and waits for that window to be destroyed
 * before advancing both the tutorial and the FSM. GoNextScene hands control to
 * TutorialManager.Load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialShowCharacterScene : BaseSceneObject
{
    private PlayMakerFSM fsm;

    public GameObject objCharacter;
    public UITexture imgBackground;
    public UIModel model;
    private MCut cut;

    protected override SoundManager.BGMPath SceneBGM
    {
        get { return SoundManager.BGMPath.PHOTO_SESSION; }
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
        cut = MCut.Find(obj => obj.Id == TutorialManager.CUT_ID);
        model.SetInfo(cut.Parts, true, false);
        // The background arrives through the callback, so GoNext can run before the texture is
        // set.
        SingletonMonoBehaviour<TextureManager>.Instance.LoadCut(cut.BackgroundImage, (tex) =>
        {
            imgBackground.mainTexture = tex;
        });
        model.EyeParam = 1;
        model.EyeAnim = 1;
        model.MouthParam = 1;
        model.MouthAnim = 1;
        GoNext();
    }

    private IEnumerator OnShowMessage()
    {
        SingletonMonoBehaviour<UserDataManager>.Instance.TutorialInit();
        SingletonMonoBehaviour<TutorialManager>.Instance.GoNext();
        TutorialSceneManager.Instance.SetCircle(-24, 128, 5, 0.15F, 1, SoundManager.SEPath.GAUGE_MAX);
        yield return new WaitForSeconds(2.5f);
        UIMessageWindow window = SingletonMonoBehaviour<TutorialManager>.Instance.GetMessageWindow();
        window.Model = model;
        List<MMessageDkdk> openingMessage = MMessageDkdk.FindAll(obj => obj.IsOpeningMessage);
        foreach (MMessageDkdk message in openingMessage)
        {
            window.AddMessage(new UIMessageWindow.Message(message, true));
        }
        // A destroyed Unity object compares equal to null, so this loop waits until the window
        // object is gone.
        while (window != null)
        {
            yield return null;
        }
        yield return null;
        SingletonMonoBehaviour<TutorialManager>.Instance.GoNext();
        GoNext();
    }

    private void GoNextScene()
    {
        SingletonMonoBehaviour<TutorialManager>.Instance.Load();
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
