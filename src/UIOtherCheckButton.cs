using UnityEngine;

/// <summary>
/// A sort button on the shared photo list. Selected is off until set, and shows the check mark.
/// </summary>
public class UIOtherCheckButton : CommonButton
{
	public GameObject objCheck;

	private bool selected;

	public bool Selected
	{
		get { return selected; }
		set
		{
			selected = value;
			objCheck.SetActive(value);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		objCheck.SetActive(selected);
	}
}
