/*
 * Shows a grid of public photos sorted by arrival, popularity or random order, and opens a tapped
 * photo in the photo scene. A PlayMaker state machine runs the steps, and clicks act only while it
 * is in its Ready state. Each sort button sets an exclusive selection and sends POSITIVE. Fetched
 * results fill reused buttons in uiList, hiding any left over. The chosen photo stays in the photo
 * field through texture loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlbumOtherDataScene : BaseSceneObject
{
	private PlayMakerFSM fsm;

	public UIOtherCheckButton btnArrival;
	public UIOtherCheckButton btnPopular;
	public UIOtherCheckButton btnRandom;
	public UILabel lblNone;
	public UIGrid grid;
	public GameObject btnPrefab;
	private UIScrollView scroll;

	/// <summary>
	/// Set by OnClickPhotoData, loaded by OnLoadPhotoData and passed on by GoToPhotoScene.
	/// </summary>
	private TPhoto photo;
	private List<TPhoto> photoData = new List<TPhoto>();
	private List<UIOtherPhotoData> uiList = new List<UIOtherPhotoData>();

	public override bool IsBackEnable
	{
		// Back works only in the Ready state, the same check every click handler uses.
		get { return IsReady; }
	}

	public bool IsReady
	{
		get { return fsm.ActiveStateName == "Ready"; }
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		fsm = GetComponent<PlayMakerFSM>();

		btnArrival.SetMessage(gameObject,"OnClickArrival");
		btnPopular.SetMessage(gameObject,"OnClickPopular");
		btnRandom.SetMessage(gameObject,"OnClickRandom");

		// Expects a UIScrollView on the grid's own object.
		scroll = grid.GetComponent<UIScrollView>();
	}

	/// <summary>
	/// 選択の確認
	/// </summary>
	void OnSelectedCheck()
	{
		// ヘッダーの表示
		SingletonMonoBehaviour<Header>.Instance.IsBackEnable = true;
		SingletonMonoBehaviour<Header>.Instance.IsNormal = true;
		SingletonMonoBehaviour<Header>.Instance.SetHeader(Header.HeaderText.ALBUM);
		SingletonMonoBehaviour<Header>.Instance.Refresh();
		SingletonMonoBehaviour<Header>.Instance.Show(false);

		// フッターは非表示
		SingletonMonoBehaviour<Footer>.Instance.Show(false);

		//前に写真のシーンがあったら破棄する
		if(args.ContainsKey("photo_scene"))
		{
			// A photo scene passed back in args is released before the list is used again.
			AlbumPhotoScene scene = (AlbumPhotoScene)args["photo_scene"];
			scene.Release();
		}

		// 選択されているか確認
		if (btnArrival.Selected || btnPopular.Selected || btnRandom.Selected)
		{
			Positive();
		}
		else
		{
			// With nothing selected, arrival becomes the default and NEGATIVE is sent instead of
			// POSITIVE.
			btnArrival.Selected = true;
			Negative();
		}
		
	}

	/// <summary>
	/// 写真の情報取得
	/// </summary>
	void OnGetPhotoData()
	{
		// Random overrides the others; with none selected the type falls to popular.
		string type = btnArrival.Selected ? "arrival" : "popular";

		if (btnRandom.Selected)
		{
			type = "random";
		}

		SingletonMonoBehaviour<APIManager>.Instance.ActionPublicList(type, 20, (string success) =>
		{
			photoData.Clear();

			Dictionary<string, object> result = Serializer.Deserialize(success) as Dictionary<string, object>;
			Dictionary<string, object> data = result["contents"] as Dictionary<string, object>;
			
			// A contents value that is not a dictionary leaves photoData empty, which shows
			// lblNone below.
			if (data != null)
			{
				List<string> keys = new List<string>(data.Keys);
				foreach (string key in keys)
				{
					Dictionary<string, object> dict = data[key] as Dictionary<string, object>;
					TPhoto photo = new TPhoto(dict);
					photoData.Add(photo);
				}
			}
			
			// Runs to the larger count: with 3 photos and 5 buttons, indices 0 to 2 are filled and
			// shown, and 3 and 4 are hidden.
			for (int i = 0; i < photoData.Count || i < uiList.Count; i++)
			{
				UIOtherPhotoData btn = GetUIButton(i);

				if (i < photoData.Count)
				{
					btn.SetInfo(photoData[i]);
					btn.SetMessage(gameObject, "OnClickPhotoData");
					btn.gameObject.SetActive(true);
				}
				else
				{
					btn.gameObject.SetActive(false);
				}
			}
			
			lblNone.gameObject.SetActive(photoData.Count < 1);
			
			grid.Reposition();
			scroll.ResetPosition();

			Positive();
		},
		(string error) =>
		{
			// If the request fails, the state machine goes back to Ready and the screen returns as
			// if back had been pressed.
			Negative();
			OnClickHeaderBackButton();
		});
	}

	/// <summary>
	/// 戻る時の確認
	/// </summary>
	void OnConfirimBack()
	{
		Common.Instance.CurrentSceneManager.OpenDoubleMessageWindow("戻る","アルバムに戻ります\nよろしいですか？",
			() =>
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
				Positive();
			},
			() =>
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
				Negative();
			},
			"はい", "いいえ");
	}

	/// <summary>
	/// 戻るボタンを押して戻る処理
	/// </summary>
	void OnBack()
	{
		OnClickHeaderBackButton();
	}

	/// <summary>
	/// 写真データのロード
	/// </summary>
	/// <returns></returns>
	IEnumerator OnLoadPhotoData()
	{
		// A time-based id pairs this Show with the Hide below.
		string id = Time.realtimeSinceStartup.ToString();
		BlackPanelManager.Instance.Show(id);
		BlackPanelManager.Instance.progressSprite.gameObject.SetActive(true);
		
		yield return new WaitForSeconds(0.3f);

		// 写真テクスチャーの取得
		photo.LoadTexture(false);
		// Polls each frame with no time limit until the texture is loaded.
		while(!photo.LoadComplete)
		{
			yield return null;	
		}

		BlackPanelManager.Instance.progressSprite.gameObject.SetActive(false);
		BlackPanelManager.Instance.Hide(id);

		GoNext();
	}

	/// <summary>
	/// 写真の詳細を見る
	/// </summary>
	void GoToPhotoScene()
	{
		SingletonMonoBehaviour<AnalysisManager>.Instance.PhotoLog ("投稿写真閲覧", photo);
		// Local dictionary that shadows the inherited args; it carries the photo and is_other set
		// to true.
		Dictionary<string, object> args = new Dictionary<string, object>();
		args["photo"] = photo;
		args["is_other"] = true;
		SingletonMonoBehaviour<Header>.Instance.Hide(false);
		SingletonMonoBehaviour<Footer>.Instance.Hide(false);
		AlbumSceneManager.Instance.LoadScene(AlbumSceneManager.SceneName.AlbumPhotoScene, args);
	}

	private UIOtherPhotoData GetUIButton(int index)
	{ 
		return GetUIButton<UIOtherPhotoData>(uiList, index, grid.gameObject, btnPrefab);
	}

	void GoNext()
	{
		fsm.SendEvent("GO_NEXT");
	}
	
	void Positive()
	{
		fsm.SendEvent("POSITIVE");
	}
	
	void Negative()
	{
		fsm.SendEvent("NEGATIVE");
	}
	
	void OnClickPhotoData(UIOtherPhotoData other)
	{
		if(IsReady)
		{
			// Stored before GO_NEXT so the loading step has a photo to use.
			photo = other.photo;
			GoNext();
		}
	}

	void OnClickArrival()
	{
		// Ignored outside Ready, so a click during a fetch does nothing.
		if(IsReady)
		{
			btnArrival.Selected = true;
			btnPopular.Selected = false;
			btnRandom.Selected = false;

			Positive();
		}
	}
	
	void OnClickPopular()
	{
		if(IsReady)
		{
			btnArrival.Selected = false;
			btnPopular.Selected = true;
			btnRandom.Selected = false;

			Positive();
		}
	}

	void OnClickRandom()
	{
		if (IsReady)
		{
			btnArrival.Selected = false;
			btnPopular.Selected = false;
			btnRandom.Selected = true;

			Positive();
		}
	}

	/// <summary>
	/// 通常のヘッダーの戻るボタンを押された際の処理
	/// </summary>
	public override void OnClickHeaderBackButton()
	{
		if(!IsBackEnable)
		{
			return;
		}

		Dictionary<string, object> args = new Dictionary<string, object>();
		AlbumSceneManager.Instance.Return(args);
		
		// Cleared after returning, so OnSelectedCheck sees no earlier arrival or popular choice.
		btnArrival.Selected = false;
		btnPopular.Selected = false;
	}

}
