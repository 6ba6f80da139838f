using UnityEngine;

/// <summary>
/// A row of the shared photo list: the cut's thumbnail, character and cut names, posting time and
/// rating. The photo itself loads only when the row is opened.
/// </summary>
public class UIOtherPhotoData : CommonButton
{
	public UITexture imgThumbnail;
	public UILabel lblName;
	public UILabel lblDate;
	public UILabel lblPoint;
	public TPhoto photo;

	public void SetInfo(TPhoto photo)
	{
		this.photo = photo;
		lblDate.text = photo._PostedAt;
		lblPoint.text = photo.Point.ToString();
		imgThumbnail.mainTexture = null;

		// A photo of a cut this client does not know shows no names or thumbnail.
		MCut cut = photo.Cut;
		if (cut == null || cut.Situation == null)
		{
			lblName.text = string.Empty;
			return;
		}
		MCharacter character = cut.Character;
		lblName.text = string.Format("{0}\n{1}", character != null ? character.CharacterName : string.Empty, cut.CutName);
		TextureManager.Instance.LoadThumbnail(cut.Thumbnail, (Texture2D tex) =>
		{
			if (this.photo == photo) imgThumbnail.mainTexture = tex;
		});
	}
}
