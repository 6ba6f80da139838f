using UnityEngine;

/// <summary>
/// The character's status over the situation and cut lists: name, trust level with its gauge, and
/// photo points.
/// </summary>
public class UIStatusBar : MonoBehaviour
{
	public UILabel lblName;
	public UILabel lblLevel;
	public UILabel lblPercent;
	public UISprite imgGauge;
	public UILabel lblPhotoPoint;

	/// <summary>
	/// The gauge fills within the current level, e.g. 50 of 150 points to the next level is
	/// "033%"; the top level shows MAX.
	/// </summary>
	public void SetInfo(TCharacter character)
	{
		lblName.text = character.Master.CharacterName;
		lblLevel.text = string.Format("{0:D2}", character.IntimacyLevel);
		lblPhotoPoint.text = character.PhotoPoint + "PP";

		MIntimacyLevel level = MIntimacyLevel.Find(obj => obj.CharacterId == character.CharacterId && obj.IntimacyLevel == character.IntimacyLevel);
		float per = 1f;
		if (level != null && level.NextIntimacyPoint > 0)
		{
			per = Mathf.Clamp01(level.AddIntimacyPoint(character.IntimacyPoint) / (float)level.NextIntimacyPoint);
		}
		imgGauge.fillAmount = per;
		lblPercent.text = per < 1f ? string.Format("{0:D3}%", Mathf.FloorToInt(per * 100f)) : "MAX";
	}
}
