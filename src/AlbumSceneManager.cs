using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Manager of the Album level: the album, a photo, and the other players' photos.
/// </summary>
public class AlbumSceneManager : BaseSceneManager
{
    /// <summary>
    /// Names are the scene objects' names, passed through ToString.
    /// </summary>
    public enum SceneName
    {
        AlbumDefaultScene,
        AlbumShowScene,
        AlbumPhotoScene,
        AlbumOtherDataScene,
    }

    private static AlbumSceneManager instance;

    public static AlbumSceneManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<AlbumSceneManager>();
            }
            if (instance == null)
            {
                Debug.LogError(typeof(AlbumSceneManager).Name + " is noting");
            }
            return instance;
        }
    }

    public override Scene DefaultScene
    {
        get { return new Scene(SceneName.AlbumDefaultScene.ToString(), null); }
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
        SingletonMonoBehaviour<Footer>.Instance.SetCurrentScene(Footer.Scene.Album);
    }

    public void LoadScene(SceneName scene, Dictionary<string, object> args)
    {
        LoadScene(scene.ToString(), args);
    }
}
