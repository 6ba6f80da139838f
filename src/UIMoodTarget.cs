/*
 * Marks one mood point on the photo. SetInfo positions the marker and copies the point's values.
 * Distance is the world distance to the center, divided by the root's x scale and the photo
 * session's zoom, so it is measured in unscaled layout units. IsRange compares that distance with
 * the point's range.
 */
using System;
using UnityEngine;

public class UIMoodTarget : MonoBehaviour
{
    public MMoodPoint mood;
    public GameObject center;
    public GameObject root;
    public UIPhotoSession photoSession;
    public int pleasure;
    public int positive;
    public int range;
    public float distance;

    /// <summary>
    /// Keeps the latest distance in a visible field each frame.
    /// </summary>
    void Update()
    {
        distance = Distance;
    }

    public void SetInfo(MMoodPoint info, GameObject center, GameObject root)
    {
        this.mood = info;
        this.transform.localPosition = new Vector3(info.X, info.Y);
        this.center = center;
        this.root = root;
        this.pleasure = info.Pleasure;
        this.positive = info.Positive;
        this.range = info.Range;
    }

    public float Distance
    {
        get
        {
            if (!gameObject.activeSelf)
            {
                // An inactive marker reports int.MaxValue, so it is never in range and sorts last.
                return Int32.MaxValue;
            }

            return Vector3.Distance(center.transform.position, this.transform.position) / root.transform.localScale.x / photoSession.scale;
        }
    }

    public bool IsRange
    {
        get
        {
            return Distance <= mood.Range;
        }
    }
}
