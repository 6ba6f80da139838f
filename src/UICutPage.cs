using UnityEngine;

/// <summary>
/// One page of the cut list with a left and a right cut; a null cut hides its slot.
/// </summary>
public class UICutPage : MonoBehaviour
{
	public UICut left;
	public UICut right;

	public void SetInfo(MCut left, MCut right)
	{
		SetCut(this.left, left);
		SetCut(this.right, right);
	}

	/// <summary>
	/// Each cut sends the message with itself to the target.
	/// </summary>
	public void SetMessage(GameObject target, string message)
	{
		left.SetMessage(target, message);
		right.SetMessage(target, message);
	}

	private void SetCut(UICut ui, MCut cut)
	{
		ui.gameObject.SetActive(cut != null);
		if (cut != null)
		{
			ui.SetInfo(cut);
		}
	}
}
