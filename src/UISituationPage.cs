using UnityEngine;

/// <summary>
/// One page of the situation list with a left and a right situation; a null one hides its slot.
/// </summary>
public class UISituationPage : MonoBehaviour
{
	public UISituation left;
	public UISituation right;

	public void SetInfo(MSituation left, MSituation right)
	{
		SetSituation(this.left, left);
		SetSituation(this.right, right);
	}

	/// <summary>
	/// Each situation sends the message with itself to the target.
	/// </summary>
	public void SetMessage(GameObject target, string message)
	{
		left.SetMessage(target, message);
		right.SetMessage(target, message);
	}

	private void SetSituation(UISituation ui, MSituation situation)
	{
		ui.gameObject.SetActive(situation != null);
		if (situation != null)
		{
			ui.SetInfo(situation);
		}
	}
}
