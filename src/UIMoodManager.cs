/*
 * Keeps a pool of UIMoodTarget children, one per mood point of a cut, and reports the active
 * target nearest the center that is within its own range. SetInfo reuses existing targets and
 * creates new ones from the prefab as needed, so the pool only grows. Targets left over from a
 * larger cut are disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIMoodManager : MonoBehaviour
{
    public GameObject center;
    public UIPhotoSession photoSession;
    public GameObject root;
    public GameObject prefab;
    public List<UIMoodTarget> targetList = new List<UIMoodTarget>();

    public UIMoodTarget NearestTarget
    {
        get
        {
            var list = targetList.FindAll(obj => obj.gameObject.activeSelf && obj.IsRange);

            if (list.Count > 0)
            {
                // Compares distances rounded to whole units, so 2.6 and 3.4 both count as 3 and
                // the order between them is not fixed.
                list.Sort((x, y) => { return Mathf.RoundToInt(x.Distance) - Mathf.RoundToInt(y.Distance); });
                return list[0];
            }
            else
            {
                return null;
            }
        }
    }

    public void SetInfo(MCut cut, UIPhotoSession photoSession)
    {
        this.photoSession = photoSession;

        List<MMoodPoint> points = MMoodPoint.FindAll(obj => obj.CutId == cut.Id);

        // Going up to the larger count makes the loop also visit surplus pooled targets, so it can
        // disable them.
        int count = Mathf.Max(points.Count, targetList.Count);

        for (int i = 0; i < count; i++)
        {
            UIMoodTarget target = GetTarget(i);
            target.photoSession = photoSession;

            if (i < points.Count)
            {
                target.gameObject.SetActive(true);
                target.SetInfo(points[i], this.center, this.root);
            }
            else
            {
                target.gameObject.SetActive(false);
            }
        }
    }

    private UIMoodTarget GetTarget(int index)
    {
        if (index < targetList.Count)
        {
            return targetList[index];
        }

        // AddChild places a prefab instance under this object, and the new target is added to the
        // pool.
        GameObject obj = this.gameObject.AddChild(prefab);
        UIMoodTarget target = obj.GetComponent<UIMoodTarget>();
        targetList.Add(target);
        return target;
    }
}
