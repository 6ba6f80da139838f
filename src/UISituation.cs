using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A situation on the situation select page: background, name, text, unlocked cut count and a NEW
/// mark while an unlocked cut is still unplayed.
/// </summary>
public class UISituation : CommonButton
{
	public UITexture imgBackground;
	public UILabel lblName;
	public UILabel lblText;
	public UILabel lblCount;
	public GameObject objNew;
	public MSituation situation;

	public void SetInfo(MSituation situation)
	{
		this.situation = situation;
		lblName.text = situation.SituationName;
		lblText.text = situation.SituationText;
		imgBackground.mainTexture = null;
		TextureManager.Instance.LoadSituation(situation.BackgroundImage, (Texture2D tex) =>
		{
			if (this.situation == situation) imgBackground.mainTexture = tex;
		});

		// Counted over the cuts this platform shows, as the cut list does.
		List<MCut> cuts = situation.Cuts.FindAll(obj => obj.IsPlatformEnable);
		lblCount.text = string.Format("{0}/{1}", cuts.FindAll(obj => obj.IsUnlocked).Count, cuts.Count);
		objNew.SetActive(situation.IsNew);
	}
}
