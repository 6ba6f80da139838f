/*
 * Banner button for one event. SetInfo stores the event and, when the inherited controller exists,
 * downloads the event image from App.TOP_EVENT_PATH into a texture created once in Awake.
 */
using UnityEngine;
using System.Collections;

public class UIEventButton : CommonButton
{
    public MEvent master;
    public UITexture imgBackground;
    private Texture2D texture;

    protected override void Awake()
    {
        base.Awake();
        texture = new Texture2D(0, 0, TextureFormat.ARGB32, true, true);
    }

    public void SetInfo(MEvent master)
    {
        this.master = master;
        if (controller != null)
        {
            StartCoroutine(LoadTexture());
        }
    }

    private IEnumerator LoadTexture()
    {
        using (WWW www = new WWW(App.TOP_EVENT_PATH + master.EventImage))
        {
            yield return www;
            www.LoadImageIntoTexture(texture);
            imgBackground.mainTexture = texture;
        }
    }
}
