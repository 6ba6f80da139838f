using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manager of the Model level: the model list, a model's profile and actions and the scenes reached from there.
/// It also shows the model's face and the sliding result banners over the scenes.
/// </summary>
public class ModelSceneManager : BaseSceneManager
{
    /// <summary>
    /// Names are the scene objects' names, passed through ToString.
    /// </summary>
    public enum SceneName
    {
        ModelDefaultScene,
        ModelActionSelectScene,
        ModelSituationSelectScene,
        ModelCutSelectScene,
        ModelPhotoSessionScene,
        ModelPresentScene,
        ModelTrainingScene,
    }

    private static ModelSceneManager instance;

    public static ModelSceneManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ModelSceneManager>();
            }
            if (instance == null)
            {
                Debug.LogError(typeof(ModelSceneManager).Name + " is noting");
            }
            return instance;
        }
    }

    public GameObject facePrefab;
    public UITexture slideTexture;

    private float sceneStartTime;

    /// <summary>
    /// Seconds since the last LoadScene, for the analytics of the scene being left.
    /// </summary>
    public int _SceneStayTime
    {
        get { return (int)(Time.realtimeSinceStartup - sceneStartTime); }
    }

    public override Scene DefaultScene
    {
        get { return new Scene(SceneName.ModelDefaultScene.ToString(), null); }
    }

    protected override void Awake()
    {
        // A second copy removes itself, so only the found instance stays the singleton.
        if (Instance != this)
        {
            Destroy(this);
            return;
        }
        base.Awake();
    }

    private void OnEnable()
    {
        SingletonMonoBehaviour<Footer>.Instance.SetCurrentScene(Footer.Scene.Model);
    }

    public void LoadScene(SceneName scene, Dictionary<string, object> args)
    {
        sceneStartTime = Time.realtimeSinceStartup;
        LoadScene(scene.ToString(), args);
    }

    /// <summary>
    /// Puts the character's face in the given state on topPanel; the caller closes it.
    /// </summary>
    public UIFace ShowFace(MCharacter character, UIFace.State state, Action onOpened = null, Action onClosed = null)
    {
        UIFace face = NGUITools.AddChild(topPanel.gameObject, facePrefab).GetComponent<UIFace>();
        face.Open(character, state, onOpened, onClosed);
        return face;
    }

    /// <summary>
    /// Slides a width x height banner in from the right, holds it for time seconds and slides it
    /// out to the left.
    /// </summary>
    public void SlideTexture(Texture2D tex, int width, int height, float time, SoundManager.SEPath se)
    {
        StartCoroutine(InnerSlideTexture(tex, width, height, time, se));
    }

    private IEnumerator InnerSlideTexture(Texture2D tex, int width, int height, float time, SoundManager.SEPath se)
    {
        slideTexture.mainTexture = tex;
        slideTexture.width = width;
        slideTexture.height = height;
        slideTexture.transform.localPosition = new Vector3(width, 0f);
        slideTexture.gameObject.SetActive(true);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(se);
        iTween.MoveTo(slideTexture.gameObject, iTween.Hash("x", 0f, "islocal", true, "time", 0.2f));
        yield return new WaitForSeconds(0.2f + time);
        iTween.MoveTo(slideTexture.gameObject, iTween.Hash("x", (float)-width, "islocal", true, "time", 0.2f));
        yield return new WaitForSeconds(0.2f);
        slideTexture.gameObject.SetActive(false);
    }
}
