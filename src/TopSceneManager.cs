/*
 * Keeps one TopSceneManager. Instance finds it lazily in the scene and logs an error when none
 * exists, Get adds one to a given parent if needed, and Awake removes any extra copy. Its default
 * scene is TopDefaultScene, and enabling it marks Top as the footer's current scene.
 */
using UnityEngine;

public class TopSceneManager : BaseSceneManager
{
    private static TopSceneManager instance;

    public static TopSceneManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<TopSceneManager>();
            }
            if (instance == null)
            {
                Debug.LogError(typeof(TopSceneManager).Name + " is noting");
            }
            return instance;
        }
    }

    public static TopSceneManager Get(GameObject parent = null)
    {
        if (Instance == null && parent != null)
        {
            instance = parent.AddComponent<TopSceneManager>();
            return instance;
        }
        else
        {
            return Instance;
        }
    }

    public override Scene DefaultScene
    {
        get { return new Scene("TopDefaultScene", null); }
    }

    private void OnEnable()
    {
        SingletonMonoBehaviour<Footer>.Instance.SetCurrentScene(Footer.Scene.Top);
    }

    protected override void Awake()
    {
        // If Instance already points to another manager, this component destroys itself before
        // base setup runs.
        if (Instance != this)
        {
            Destroy(this);
            return;
        }
        base.Awake();
    }
}
