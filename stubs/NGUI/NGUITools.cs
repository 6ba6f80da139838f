// Stand-in for NGUI's NGUITools: AddChild, a prefab instantiated under a parent.
using UnityEngine;

public static class NGUITools
{
	/// <summary>A clone of the prefab, put under the parent at its origin with unit scale and the parent's layer.</summary>
	public static GameObject AddChild(this GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}
}
