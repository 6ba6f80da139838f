// Stand-in for NGUI's UIScrollView, UICenterOnChild and UIWrapContent: the scrolled content's place and the child in the middle.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	/// <summary>The UICenterOnChild on this object or below it.</summary>
	public UICenterOnChild centerOnChild { get { return GetComponentInChildren<UICenterOnChild>(); } }

	/// <summary>Scrolls back to the start: the content at its origin, the clipping with it.</summary>
	public void ResetPosition()
	{
		transform.localPosition = Vector3.zero;
		GetComponent<UIPanel>().clipOffset = Vector2.zero;
	}
}

public class UICenterOnChild : MonoBehaviour
{
	/// <summary>The active child nearest the centre of the clipping panel (this object's or a parent's).</summary>
	public GameObject centeredObject
	{
		get
		{
			UIPanel panel = null;
			for (Transform t = transform; t != null && panel == null; t = t.parent)
			{
				panel = t.GetComponent<UIPanel>();
			}
			if (panel == null)
			{
				return null;
			}
			Vector3 centre = panel.transform.TransformPoint(new Vector3(panel.clipOffset.x, panel.clipOffset.y, 0f));
			return transform.Cast<Transform>().Where(c => c.gameObject.activeSelf)
				.OrderBy(c => Vector3.Distance(c.position, centre)).Select(c => c.gameObject).FirstOrDefault();
		}
	}
}

public class UIWrapContent : MonoBehaviour
{
	public int itemSize = 100;

	/// <summary>Orders the children by where they stand (left to right, top to bottom) and lines them up itemSize apart.</summary>
	public void SortBasedOnScrollMovement()
	{
		List<Transform> list = transform.Cast<Transform>().OrderBy(c => c.localPosition.x).ThenBy(c => -c.localPosition.y).ToList();
		for (int i = 0; i < list.Count; i++)
		{
			list[i].localPosition = new Vector3(i * itemSize, 0f, list[i].localPosition.z);
		}
	}
}
