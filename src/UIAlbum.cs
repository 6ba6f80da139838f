using UnityEngine;
using System;

/// <summary>
/// One album page with two photo frames, above and below. Each frame's buttons are renamed to the
/// photo's PhotoId, which is how the album scene finds the photo a button belongs to.
/// </summary>
public class UIAlbum : MonoBehaviour
{
	[Serializable]
	public class Photo
	{
		/// <summary>The frame; the scene hides, scales and moves it.</summary>
		public GameObject obj;
		public UIPhoto uiPhoto;
		public UILabel lblNo;
		public UILabel lblDate;
		public UILabel lblPoint;
		/// <summary>Lock mark, shown for a favourite.</summary>
		public GameObject objFavorite;
		public CommonButton btnDelete;
		public CommonButton btnShare;
		public CommonButton btnReward;
		public CommonButton btnFavorite;
		public TPhoto photo;
	}

	public Photo above;
	public Photo below;

	public void SetMessage(GameObject target, string onClickPhoto, string onClickDelete, string onClickShare, string onClickReward, string onClickFavorite)
	{
		foreach (Photo p in new Photo[] { above, below })
		{
			p.uiPhoto.SetMessage(target, onClickPhoto);
			p.btnDelete.SetMessage(target, onClickDelete);
			p.btnShare.SetMessage(target, onClickShare);
			p.btnReward.SetMessage(target, onClickReward);
			p.btnFavorite.SetMessage(target, onClickFavorite);
		}
	}

	/// <summary>
	/// A null photo only clears the slot; the scene hides its frame.
	/// </summary>
	public void SetInfo(TPhoto above, TPhoto below, int aboveNo, int belowNo)
	{
		SetPhoto(this.above, above, aboveNo);
		SetPhoto(this.below, below, belowNo);
	}

	private void SetPhoto(Photo p, TPhoto photo, int no)
	{
		p.photo = photo;
		if (photo == null)
		{
			return;
		}
		p.lblNo.text = string.Format("{0:D2}", no);
		p.lblDate.text = photo._CreatedAt;
		p.objFavorite.SetActive(photo.IsFavorite);

		string id = photo.PhotoId.ToString();
		p.btnDelete.name = id;
		p.btnShare.name = id;
		p.btnReward.name = id;
		p.btnFavorite.name = id;

		// Rating and its reward exist only for a photo that has been made public.
		bool isPosted = photo.PostedAt > 0;
		p.lblPoint.text = isPosted ? photo.Point.ToString() : "-";
		p.btnReward.gameObject.SetActive(isPosted);

		p.uiPhoto.SetInfo(photo, true);
	}
}
