using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Finds the cut's critical points under the centre of the view. While one is in range (and the
/// zoom is at least CRITICAL_SCALE) the lamp lights, its marker shows and NearestInfo returns it.
/// isDkdk keeps the lamp lit and stops the search, as in burst mode.
/// </summary>
public class UICritical : MonoBehaviour
{
	/// <summary>Lit while a critical point is found or isDkdk is set.</summary>
	public UISprite imgLamp;
	/// <summary>Parent of the markers, in the photo's coordinates.</summary>
	public GameObject root;
	/// <summary>One marker per critical point.</summary>
	public GameObject prefab;

	public bool isDkdk;

	private UIPhotoSession photoSession;
	private List<MCritical> criticals = new List<MCritical>();
	private List<GameObject> markers = new List<GameObject>();
	private List<MCritical> shot = new List<MCritical>();
	private MCritical found;
	private bool isShowAll;

	/// <summary>
	/// The screen centre is taken back through the view's move, turn and zoom into cut units, and
	/// the closest unshot point whose Range covers it wins.
	/// </summary>
	public MCritical NearestInfo
	{
		get
		{
			if (isDkdk || photoSession == null || photoSession.scale < ModelPhotoSessionScene.CRITICAL_SCALE)
			{
				return null;
			}
			Transform t = photoSession.transform;
			float rad = -t.localRotation.eulerAngles.z * Mathf.Deg2Rad;
			float x = -t.localPosition.x;
			float y = -t.localPosition.y;
			Vector2 center = new Vector2(x * Mathf.Cos(rad) - y * Mathf.Sin(rad), x * Mathf.Sin(rad) + y * Mathf.Cos(rad)) / photoSession.scale;

			MCritical nearest = null;
			float min = float.MaxValue;
			foreach (MCritical critical in criticals)
			{
				float distance = Vector2.Distance(center, new Vector2(critical.X, critical.Y));
				if (!shot.Contains(critical) && distance <= critical.Range && distance < min)
				{
					nearest = critical;
					min = distance;
				}
			}
			return nearest;
		}
	}

	public void SetInfo(List<MCritical> criticals, UIPhotoSession photoSession)
	{
		this.criticals = criticals;
		this.photoSession = photoSession;
		shot.Clear();
		found = null;

		for (int i = 0; i < criticals.Count; i++)
		{
			if (i >= markers.Count)
			{
				markers.Add(NGUITools.AddChild(root, prefab));
			}
			markers[i].transform.localPosition = new Vector3(criticals[i].X, criticals[i].Y);
		}
		Hide();
	}

	public void Hide()
	{
		isShowAll = false;
		foreach (GameObject marker in markers)
		{
			marker.SetActive(false);
		}
		imgLamp.gameObject.SetActive(false);
	}

	/// <summary>
	/// A shot point is used up for the rest of the session.
	/// </summary>
	public void Hide(MCritical critical)
	{
		shot.Add(critical);
		int index = criticals.IndexOf(critical);
		if (index >= 0)
		{
			markers[index].SetActive(false);
		}
	}

	/// <summary>
	/// Shows every unshot marker, for the tutorial.
	/// </summary>
	public void ShowAll()
	{
		isShowAll = true;
	}

	void Update()
	{
		if (photoSession == null)
		{
			return;
		}
		MCritical nearest = NearestInfo;
		if (nearest != null && nearest != found)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CRITICAL_FOUND);
		}
		found = nearest;
		imgLamp.gameObject.SetActive(isDkdk || nearest != null);
		for (int i = 0; i < criticals.Count; i++)
		{
			markers[i].SetActive(!shot.Contains(criticals[i]) && (isShowAll || criticals[i] == nearest));
		}
	}
}
