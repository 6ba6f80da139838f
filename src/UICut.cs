using UnityEngine;

/// <summary>
/// A cut on the cut select page: its thumbnail and name, a lock with the unlock terms while locked,
/// and NEW or MAX marks once unlocked.
/// </summary>
public class UICut : CommonButton
{
	public UITexture imgThumbnail;
	public UILabel lblName;
	public GameObject objLock;
	public UILabel lblUnlock;
	public GameObject objNew;
	public GameObject objMax;
	public MCut cut;

	public void SetInfo(MCut cut)
	{
		this.cut = cut;
		lblName.text = cut.CutName;
		imgThumbnail.mainTexture = null;
		TextureManager.Instance.LoadThumbnail(cut.Thumbnail, (Texture2D tex) =>
		{
			if (this.cut == cut) imgThumbnail.mainTexture = tex;
		});

		bool isUnlocked = cut.IsUnlocked;
		objLock.SetActive(!isUnlocked);
		// Only normal cuts can be unlocked here; special cuts come from the gacha.
		lblUnlock.text = cut.IsNormal ? string.Format("信頼レベル{0}\n{1}PP / {2}GT", cut.IntimacyLevel, cut.UnlockPpPrice, cut.UnlockGtPrice) : "スペシャル";
		objNew.SetActive(isUnlocked && !cut.IsPlayed);
		objMax.SetActive(isUnlocked && cut.IsMaxLevel);
	}
}
