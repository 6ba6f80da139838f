/*
 * Uses the same singleton scheme as TopSceneManager for the tutorial. Instance finds or reports
 * the manager, Get can add one to a parent, and Awake discards duplicates. The default scene is
 * TutorialDefaultScene, and the typed LoadScene turns an enum member into the scene name.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialSceneManager : BaseSceneManager
{
    /// <summary>
    /// LoadScene passes member names as strings, so each must exactly match a scene object's name,
    /// for example TutorialShowCharacterScene.
    /// </summary>
    public enum SceneName
    {
        TutorialDefaultScene,
        TutorialShowCharacterScene,
    }

    private static TutorialSceneManager instance;
    public static TutorialSceneManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<TutorialSceneManager>();
            }
            if (instance == null)
            {
                Debug.LogError(typeof(TutorialSceneManager).Name + " is noting");
            }
            return instance;
        }
    }

    public static TutorialSceneManager Get(GameObject parent = null)
    {
        if (Instance == null && parent != null)
        {
            instance = parent.AddComponent<TutorialSceneManager>();
            return instance;
        }
        else
        {
            return Instance;
        }
    }

    public override Scene DefaultScene
    {
        get { return new Scene("TutorialDefaultScene", null); }
    }

    private void OnEnable()
    {
        SingletonMonoBehaviour<Header>.Instance.Hide(false);
        SingletonMonoBehaviour<Footer>.Instance.Hide(false);
    }

    protected override void Awake()
    {
        if (Instance != this)
        {
            Destroy(this);
            return;
        }
        base.Awake();
    }

    /// <summary>
    /// シーンの読み込み
    /// </summary>
    /// <param name="scene">シーン名</param>
    /// <param name="args">渡す変数のDictionary</param>
    public void LoadScene(SceneName scene, Dictionary<string, object> args)
    {
        LoadScene(scene.ToString(), args);
    }
}
