/*
 * Shows a full cover sprite while at least one id is registered. Show and Hide maintain a
 * duplicate-free id list, and Update makes the cover opaque or invisible each frame based on the
 * list's count.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneCover : SingletonMonoBehaviour<SceneCover>
{
    public UISprite imgCover;

    public UISprite progressSprite;

    private List<string> ids = new List<string>();

    public bool IsShow
    {
        get
        {
            return ids.Count > 0;
        }
    }

    public void Show(string id)
    {
        if (!ids.Contains(id))
        {
            ids.Add(id);
        }
    }

    public void Hide(string id)
    {
        if (ids.Contains(id))
        {
            ids.Remove(id);
        }
    }

    /// <summary>
    /// Clears every registered id regardless of who added it, so the cover hides on the next
    /// Update.
    /// </summary>
    public void Hide()
    {
        ids.Clear();
    }

    private void Update()
    {
        imgCover.alpha = ids.Count > 0 ? 1 : 0;
    }
}
