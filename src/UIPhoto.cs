using UnityEngine;

/// <summary>
/// Redraws a saved photo: the cut background and the model under a container that takes the
/// shot's position, angle and zoom, and the burst layers over the frame as they were shot.
/// </summary>
public class UIPhoto : MonoBehaviour
{
	/// <summary>Parent of background and model; moved, turned and zoomed like the photo session view.</summary>
	public Transform container;
	public UITexture background;
	public UIModel model;
	public UITexture effectFront;
	public UITexture effectBack;
	public TPhoto photo;

	private GameObject target;
	private string message;

	/// <summary>
	/// Same layer order as the photo session: background, back effect, model (three depths), front
	/// effect.
	/// </summary>
	public int Depth
	{
		get { return background.depth; }
		set
		{
			background.depth = value;
			effectBack.depth = value + 1;
			model.BodyDepth = value + 2;
			effectFront.depth = value + 5;
		}
	}

	public void SetMessage(GameObject target, string message)
	{
		this.target = target;
		this.message = message;
	}

	/// <summary>
	/// isSmall picks the "_s" images, as the album pages use; face parts are always full size.
	/// An empty photo or one whose cut is unknown shows nothing.
	/// </summary>
	public void SetInfo(TPhoto photo, bool isSmall)
	{
		this.photo = photo;
		MCut cut = photo.IsEmpty ? null : photo.Cut;
		if (cut != null && cut.Parts == null)
		{
			cut = null;
		}
		container.gameObject.SetActive(cut != null);
		effectFront.gameObject.SetActive(cut != null && photo.DkdkEffect > 0);
		effectBack.gameObject.SetActive(cut != null && photo.DkdkEffect > 0);
		if (cut == null)
		{
			return;
		}
		string t = isSmall ? "_s" : string.Empty;

		container.localPosition = new Vector3(photo.PositionX, photo.PositionY, 0f);
		container.localRotation = Quaternion.Euler(new Vector3(0f, 0f, photo.Rotation));
		container.localScale = new Vector3(photo.ZoomValue, photo.ZoomValue, 1f);

		background.mainTexture = null;
		TextureManager.Instance.LoadCut(cut.BackgroundImage + t, (Texture2D tex) =>
		{
			if (this.photo == photo) background.mainTexture = tex;
		});

		model.Release();
		model.SetInfo(cut.Parts, true, isSmall);
		model.CheekParam = photo.Cheeks;
		model.EyeParam = photo.Eye;
		model.EyeAnim = photo.EyeAnim;
		model.MouthParam = photo.Mouth;
		model.MouthAnim = photo.MouthAnim;

		if (photo.DkdkEffect > 0)
		{
			effectFront.alpha = photo.EffectAlpha;
			effectBack.alpha = photo.EffectAlpha;
			TextureManager.Instance.LoadPhotoSession(photo.FrontEffectPath + t, (Texture2D tex) =>
			{
				if (this.photo == photo) effectFront.mainTexture = tex;
			});
			TextureManager.Instance.LoadPhotoSession(photo.BackEffectPath + t, (Texture2D tex) =>
			{
				if (this.photo == photo) effectBack.mainTexture = tex;
			});
		}
	}

	void OnClick()
	{
		if (target != null)
		{
			target.SendMessage(message, this);
		}
	}
}
