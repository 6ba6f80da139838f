/*
 * Shows the player's saved photos two to a page in a horizontally scrolling grid, with a page
 * counter, per-photo delete, share, reward and lock actions, and a menu for jumping to a page,
 * deleting all photos and reloading. A PlayMaker state machine sequences the work. Many methods
 * here are state actions that end by sending GO_NEXT, POSITIVE or NEGATIVE, and the click handlers
 * act only while the machine is in its "Ready" state. photoData, sorted newest first, is the
 * shared source: a page object at x = page × 640 shows photos 2·page and 2·page+1. OnCreatePage
 * builds at most three page objects, and with more than three pages Update moves objects that
 * drift out of view to the far side, so those objects serve every page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * アルバム一覧画面
 * */
public class AlbumShowScene : BaseSceneObject
{
	/// <summary>
	/// State machine on this GameObject. IsReady reads its active state name, and GoNext, Positive
	/// and Negative send it events.
	/// </summary>
	private PlayMakerFSM fsm;
	
	public GameObject pagePrefab;
	public UIGrid grid;
	public GameObject objPager;
	public GameObject objMemory;
	
	public UILabel lblMemory;
	public UILabel lblPage;
	
	public CommonButton btnRight;
	public CommonButton btnLeft;
	
	public UILabel lblNoData;
	
	public GameObject gachaResultWindowPrefab;
	public GameObject pagingWindowPrefab;
		
	/**
	 * 写真ページパーツ
	 * */
	private List<UIAlbum> pageList = new List<UIAlbum>();
	
	/**
	 * スクロールオブジェクト
	 * */
	private UIScrollView scroll;
	
	/// <summary>
	/// Clipping panel of the scroll view. Page jumps set its clipOffset to the same x as the
	/// content shift, so the clipped area stays on the target page.
	/// </summary>
	private UIPanel panel;
	
	/**
	 * ページサイズ
	 * */
	private static readonly int PAGE_SIZE = 640;
	
	/**
	 * 上側の写真のY位置
	 * */
	private static readonly float ABOVE_Y = 208f;
	/**
	 * 下側の写真のY位置
	 * */
	private static readonly float BELOW_Y = -128f;
	
	
	/// <summary>
	/// Cached on first use by ImageRight and ImageLeft.
	/// </summary>
	private UISprite imgRight;
	private UISprite imgLeft;

	/**
	 * 写真データ
	 * */	
	private List<TPhoto> photoData;
	/**
	 * 選択中の写真
	 * */
	private TPhoto selectedPhoto;
	
	/**
	 * 指定の写真を削除した後、上パネルを削除したか否か
	 * */
	private bool isDeleteAbove = false;
	/**
	 * 指定の写真を削除したページ
	 * */
	private int deletePageIndex;
	/**
	 * 削除対象
	 * */
	private UIAlbum.Photo deleteTarget;
	
	/// <summary>
	/// Backing fields. Assign them through CurrentPage and MaxPage so the pager label and arrows
	/// refresh. OnOpenMoveWindow reads maxPage directly.
	/// </summary>
	private int currentPage;
	private int maxPage;
	
	/**
	 * ページ数
	 * */
	private int CurrentPage
	{
		// Every assignment redraws the pager. Update assigns this each frame while Ready, so the
		// label follows the scroll position.
		set
		{
			currentPage = value;
			RefreshPager();
		}
		
		get
		{
			return currentPage;
		}
	}
	
	/**
	 * 最大ページ数
	 * */
	private int MaxPage
	{
		// ResetAlbumPhotoByPosition assigns this once per page object, and each assignment redraws
		// the pager.
		set
		{
			maxPage = value;
			RefreshPager();
		}
		
		get
		{
			return maxPage;
		}
	}
	
	/**
	 * 背景右向きボタンイメージ
	 * */
	private UISprite ImageRight
	{
		get
		{
			if(imgRight == null)
			{
				// Fetched from the button on first access and reused after that.
				imgRight = btnRight.button.GetComponent<UISprite>();
			}
			
			return imgRight;
		}
	}
	
	/**
	 * 背景左向きボタンイメージ
	 * */
	private UISprite ImageLeft
	{
		get
		{
			if(imgLeft == null)
			{
				imgLeft = btnLeft.button.GetComponent<UISprite>();
			}
			
			return imgLeft;
		}
	}
	
	/**
	 * 戻るボタンが有効か否か
	 * */
	public override bool IsBackEnable
	{
		get
		{
			// Back navigation is allowed only while the state machine rests in Ready.
			return IsReady;
		}
	}
	
	/**
	 * 準備ができているか否か
	 * */
	private bool IsReady
	{
		get
		{
			// Every click guard depends on this string matching the state name in the FSM.
			return fsm.ActiveStateName.Equals("Ready");
		}
	}
	
	// Use this for initialization
	private void Awake()
	{
		// The scroll view and the panel are both read from the grid's GameObject. The arrow
		// buttons call OnClickRight and OnClickLeft by method name, so renaming those methods
		// breaks the arrows.
		fsm = GetComponent<PlayMakerFSM>();
		scroll = grid.GetComponent<UIScrollView>();
		panel = scroll.GetComponent<UIPanel>();
		
		btnRight.SetMessage (gameObject, "OnClickRight");
		btnLeft.SetMessage (gameObject, "OnClickLeft");
		
		// Installs the tutorial hook only if a tutorial is running when the component wakes.
		TutorialSetting();
	}
	
	/**
	 * ステートの開始
	 * */
	protected override void OnEnable()
	{
		base.OnEnable();
		
		// Disables the header back button, sets the album title and refreshes the header each time
		// the scene is enabled.
		SingletonMonoBehaviour<Header>.Instance.IsBackEnable = false;
		SingletonMonoBehaviour<Header>.Instance.SetHeader(Header.HeaderText.ALBUM);
		SingletonMonoBehaviour<Header>.Instance.IsNormal    = true;
		SingletonMonoBehaviour<Header>.Instance.Refresh();
		AlbumSceneManager.Instance.Clear();
	}
	
	/**
	 * 更新
	 * */
	private void Update()
	{
		// Runs every frame, but AdjastSetScroll returns at once unless the machine is Ready and at
		// least one page exists.
		AdjastSetScroll();
	}
	
	/**
	 * スクロールオブジェクトのアジャスト
	 * */
	private void AdjastSetScroll()
	{
		// Skipping outside Ready keeps page recycling from interfering with the delete animations
		// and the other state work.
		if(MaxPage == 0 || !IsReady)
		{
			return;
		}
		
		// The content moves left as pages advance, so the page is the negated x divided by 640 and
		// rounded. For example, x = -1280 gives page 2, and x = -900 mid-drag gives 1.406, which
		// rounds to page 1.
		CurrentPage = Mathf.RoundToInt(-scroll.transform.localPosition.x / PAGE_SIZE);
		
		if(MaxPage == 1)
		{
			// A single page is pinned to the origin, so it cannot be dragged away.
			scroll.transform.localPosition = Vector3.zero;
			panel.clipOffset    = Vector2.zero;
			
			return;
		}
		else if(MaxPage <= 3)
		{
			/**
			 * ページ数が３ページ以下の場合はスクロールの位置調整は行わない
			 * */
			return;
		}
		
		// ループする為にシーン端のページをシーン反対端に持ってくる
		float scrollX = -scroll.transform.localPosition.x;
		for (int i = 0; i < pageList.Count; i++)
		{
			// Any page object more than 1.5 pages (960 units) from the view centre is a candidate
			// to be moved by pageList.Count pages to the other side.
			float pageX = pageList[i].gameObject.transform.localPosition.x;
			// 画面端までスクロールしたら
			if (Mathf.Abs (scrollX - pageX) > PAGE_SIZE*1.5f)
			{
				// 反対端に移動
				int pageNo = (int) Mathf.Abs(pageX / PAGE_SIZE);
				// The two guards leave an object where it is if moving it would fall outside
				// 0..MaxPage-1. Example with 3 objects and 5 pages: at current page 0, the object
				// on page 2 would move to -1, so it stays. At current page 4, the object on page 2
				// would move to 5, so it also stays.
				if (pageNo > CurrentPage && pageNo - pageList.Count < 0)
				{
					continue;
				}
				else if (pageNo < CurrentPage && pageNo + pageList.Count >= MaxPage)
				{
					continue;
				}
				
				Vector3 mPos = Vector3.zero;
				if (pageNo < CurrentPage)
				{
					// Shifts by the object count. For example, with 3 objects, page 1 becomes page
					// 4 at x = 2560.
					pageNo += pageList.Count;
				}
				else if (pageNo > CurrentPage)
				{
					pageNo -= pageList.Count;
				}
				mPos.x = pageNo*PAGE_SIZE;
				
				pageList[i].transform.localPosition = mPos;
				
				// The new page shows photos 2p and 2p+1, or null past the end. aInt and bInt are
				// 1-based slot numbers, so page 4 gives 9 and 10.
				TPhoto a = pageNo*2 < photoData.Count ? photoData[pageNo*2] : null;
				TPhoto b = pageNo*2+1 < photoData.Count ? photoData[pageNo*2+1] : null;
				
				int aInt = pageNo*2+1;
				int bInt = pageNo*2+2;
				
				pageList[i].SetInfo(a, b, aInt, bInt);
				// Zero-padded name, for example page_0004.
				pageList[i].name = string.Format("page_{0:D4}", pageNo);
				
				if(a != null)
				{
					// Only slots that receive a photo are switched on here. Slots whose photo is
					// null are left in their previous state.
					pageList[i].above.obj.SetActive(true);
					pageList[i].above.uiPhoto.gameObject.SetActive(true);
				}
				if(b != null)
				{
					pageList[i].below.obj.SetActive(true);
					pageList[i].below.uiPhoto.gameObject.SetActive(true);
				}
			}
		}
	}
	
	/**
	 * テクスチャ再読込の前に破棄する
	 * */
	private void OnCheckFirstVisit()
	{
		// A null args takes the POSITIVE branch and hides the header and footer. Otherwise any
		// AlbumPhotoScene passed under "photo_scene" is released, NEGATIVE is sent, and the header
		// and footer are shown.
		if(args == null)
		{
			Positive();
			
			SingletonMonoBehaviour<Header>.Instance.Show(false);
			SingletonMonoBehaviour<Footer>.Instance.Show(false);
		}
		else
		{
			if(args.ContainsKey("photo_scene"))
			{
				AlbumPhotoScene prevScene = (AlbumPhotoScene) args["photo_scene"];
				
				prevScene.Release();
			}
			Negative();
			
			SingletonMonoBehaviour<Header>.Instance.Show(true);
			SingletonMonoBehaviour<Footer>.Instance.Show(true);
		}
	}
	
	/**
	 * 写真データが存在するか確認
	 * */
	private void OnCheckExistsData()
	{
		// Keeps only non-empty photo slots. The label shows count over limit as two-digit numbers,
		// for example 5 of 30 gives "05/30".
		photoData = SingletonMonoBehaviour<UserDataManager>.Instance.Photo.FindAll(obj => !obj.IsEmpty);
		lblMemory.text = string.Format("{0:D2}/{1:D2}", photoData.Count, SingletonMonoBehaviour<UserDataManager>.Instance.User.MemoryLimitPlus);
		
		if(photoData.Count > 0)
		{
			Positive();
		}
		else
		{
			Negative();
		}
	}
	
	/**
	 * 写真データが存在しない事を示す表示
	 * */
	private void OnShowNoDataPage()
	{
		// Hides the grid and pager and shows the no-data label, then advances the state machine.
		grid.gameObject.SetActive(false);
		objPager.gameObject.SetActive(false);
		lblNoData.gameObject.SetActive(true);
		
		GoNext();
	}
	
	/**
	 * ページを作成する
	 * */
	private IEnumerator OnCreatePage()
	{
		// Two photos per page, rounded up: 5 photos give 3 pages. Setting MaxPage here also
		// redraws the pager before the pages are built.
		MaxPage = Mathf.CeilToInt(photoData.Count / 2f);
		
		yield return new WaitForSeconds(0.1f);
		
		// The comparer returns y minus x, so larger CreatedAt values come first, which puts the
		// newest photo at index 0.
		photoData.Sort( (x, y) => y.CreatedAt - x.CreatedAt);
		
		/**
		 * 写真ページ作成
		 * */
		for(int i = 0; i < Mathf.Min(MaxPage, 3); i++)
		{
			// Builds at most three page objects. Later pages reuse these objects through the
			// recycling in AdjastSetScroll.
			UIAlbum ui = GetAlbumPage(i);
			
			// Because i is less than ceil(count/2), index 2i always exists. With 5 photos, page 2
			// gets index 4 as its upper photo, and index 5 is out of range, so below stays null.
			TPhoto above = photoData[i*2];
			TPhoto below = null;
			
			if(i*2+1 < photoData.Count)
			{
				below = photoData[i*2+1];
			}
			
			// Routes the page's clicks to this class's handlers by method name.
			ui.SetMessage(this.gameObject, "OnClickUIPhoto", "OnClickDeleteButton", "OnClickShareButton", "OnClickRewardButton", "OnClickFavoriteButton");
				
			int pageNum = i;
			
			int aInt = i*2+1;
			int bInt = i*2+2;
				
			ui.SetInfo(above, below, aInt, bInt);
			
			ui.above.obj.gameObject.SetActive(true);
			// The lower slot is shown only when the page has a second photo.
			ui.below.obj.gameObject.SetActive(below != null);
			ui.name = string.Format("page_{0:D4}", pageNum);
		}
		
		grid.gameObject.SetActive(true);
		objPager.SetActive(true);
		
		
		// The grid is laid out first, then the scroll view is reset to its start, and the state
		// machine then moves on.
		grid.Reposition();
		scroll.ResetPosition();
		
		GoNext();
	}
	
	/**
	 * 準備完了
	 * */
	private void OnReady()
	{
		// Re-enables touch, then gives the tutorial hook a chance to run for "OnReady".
		SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
		
		//各種チュートリアル作り直し
		if(TutorialEvent("OnReady"))
		{
		}
	}
	
	/**
	 * 写真をクリック
	 * */
	private void OnClickUIPhoto(UIPhoto uiPhoto)
	{
		// Requires Ready, no running tutorial, a photo in the slot, and a photo whose Cut reports
		// IsPlatformEnable.
		if(!IsReady || SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial || uiPhoto.photo == null || !uiPhoto.photo.Cut.IsPlatformEnable)
		{
			return;
		}
		
		SingletonMonoBehaviour<AnalysisManager>.Instance.PhotoLog( "写真閲覧", uiPhoto.photo );
		
		// Touch stays disabled while the photo page loads. selectedPhoto is read later by
		// OnLoadPhotoTexture and GoPhotoPage.
		SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
		
		selectedPhoto = uiPhoto.photo;

		fsm.SendEvent("GO_PHOTO_PAGE");
		
		SingletonMonoBehaviour<Header>.Instance.Hide(true);
		SingletonMonoBehaviour<Footer>.Instance.Hide(true);
	}
	
	private IEnumerator OnLoadPhotoTexture()
	{
		// The time-based id pairs this Show with the matching Hide below.
		string id = Time.realtimeSinceStartup.ToString();
		SingletonMonoBehaviour<BlackPanelManager>.Instance.Show(id);
		
		SingletonMonoBehaviour<BlackPanelManager>.Instance.progressSprite.gameObject.SetActive(true);
		
		// 一瞬だけプログレスバーを表示する為の処理
		yield return new WaitForSeconds(0.3f);
		
		selectedPhoto.LoadTexture();
		
		// Polls once per frame with no time limit. If LoadComplete never turns true, the black
		// panel stays up and GoNext is never sent.
		while(!selectedPhoto.LoadComplete)
		{
			yield return null;
		}
		
		SingletonMonoBehaviour<BlackPanelManager>.Instance.progressSprite.gameObject.SetActive(false);
		SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide(id);

		GoNext();
	}
	
	/**
	 * 写真ページへ移動
	 * */
	private void GoPhotoPage()
	{
		Dictionary<string, object> nextArgs = new Dictionary<string, object>();
		// The photo page receives the selection under the key "photo".
		nextArgs["photo"] = selectedPhoto;
		AlbumSceneManager.Instance.LoadScene(AlbumSceneManager.SceneName.AlbumPhotoScene, nextArgs);
	}

	private void OnFavoriteConnect()
	{
		// The photo's current lock state picks the dialog texts and the flag sent to the server:
		// locked photos send 0 to unlock, unlocked photos send 1 to lock. Success, server error
		// and cancel all end with GO_NEXT. On success it is sent only after the result window is
		// dismissed.
		string title;
		string selectStr;
		string resText;
		int favorite;
		
		if(selectedPhoto.IsFavorite)
		{	
			title = "ロック解除";
			selectStr = "ロックを解除します\nよろしいですか？";
			favorite = 0;
			resText = "ロックを解除しました";
		}
		else
		{
			title = "ロック";
			selectStr = "この写真をロックします\nよろしいですか？\n\n※ロックされた写真は\n削除されなくなります";
			favorite = 1;
			resText = "ロックしました";
		}
		
		AlbumSceneManager.Instance.OpenDoubleMessageWindow(title, selectStr, () =>
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
		
			SingletonMonoBehaviour<APIManager>.Instance.ActionPhotoFavorite(selectedPhoto.PhotoId, favorite,
				(string success) =>
				{
					// The local flag changes only after the server succeeds. The pages are then
					// refilled from photoData through SetInfo.
					selectedPhoto.IsFavorite = (favorite == 1);
					
					SingletonMonoBehaviour<UserDataManager>.Instance.Save();
					
					ResetAlbumPhotoByPosition();
					AlbumSceneManager.Instance.OpenSingleMessageWindow(title, resText, () =>
					{
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
						
						GoNext();
					});
				},
				(string error) =>
				{
					GoNext();
				});
		}, () =>
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
			
			GoNext();
		});
	}
	
	/**
	 * 公開報酬をクリック
	 * */
	private void OnClickRewardButton(CommonButton btn)
	{
		if(!IsReady || SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial)
		{
			return;
		}
		
		// Button names carry the photo id. int.Parse throws on a non-numeric name, and Find yields
		// null when no photo has that id.
		selectedPhoto = SingletonMonoBehaviour<UserDataManager>.Instance.Photo.Find(obj => obj.PhotoId == int.Parse(btn.name));
		
		AlbumSceneManager.Instance.OpenDoubleMessageWindow("評価報酬取得", "評価数に応じて賞品を入手できます\n現在の賞品を確認しますか？", () =>
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
			
			SingletonMonoBehaviour<APIManager>.Instance.ActionPublicReward(selectedPhoto.PhotoId,
				(string success) =>
				{
					// Reads contents.gacha_point from the JSON response.
					Dictionary<string, object> responseDic = Serializer.Deserialize(success) as Dictionary<string, object>;
					Dictionary<string, object> contentsDic = responseDic["contents"] as Dictionary<string, object>;
					
					int gachaPoint = int.Parse(contentsDic["gacha_point"].ToString());
					
					// Analytics are logged only when points were actually granted.
					if(gachaPoint > 0)
					{
						SingletonMonoBehaviour<AnalysisManager>.Instance.PhotoLog("写真評価報酬", selectedPhoto);
						SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent("写真評価報酬", "取得ガチャポイント", selectedPhoto.Cut.AnalizeString, gachaPoint );
						SingletonMonoBehaviour<AnalysisManager>.Instance.GetGachaPoint(AnalysisManager.StringAction.REWARD, gachaPoint);
					}
					
					// 報酬（ガチャポイント)を受け取る
					SingletonMonoBehaviour<UserDataManager>.Instance.User.GachaPoint += gachaPoint;
					
					// The points are added and saved in both branches, adding 0 when nothing was
					// earned. A positive amount opens the gacha result window with an empty item
					// list. This handler sends no state event, so the machine stays Ready.
					if(gachaPoint > 0)
					{
						GachaResultWindow window = AlbumSceneManager.Instance.SetMessageWindow<GachaResultWindow>(gachaResultWindowPrefab);
						List<MItemSet> rewardList = new List<MItemSet>();
						window.SetInfo(null, null, rewardList, gachaPoint);
					}
					else
					{
						AlbumSceneManager.Instance.OpenSingleMessageWindow("なし", "現在入手可能な賞品はありません", () =>
						{
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
						});
					}
					
					SingletonMonoBehaviour<UserDataManager>.Instance.Save();
				},
				(string error) =>
				{
				});
		}, () =>
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
		});
	}

	/**
	 * ページ移動ウィンドウを開く
	 * */
	private void OnOpenMoveWindow()
	{
		// index is the 1-based page chosen in the window. Index 3 gives x = 1280, so the content
		// moves to -1280 and the clip offset to 1280. An index of 0 or less leaves the scroll
		// where it is, and both outcomes advance the state machine.
		PagingWindow window = AlbumSceneManager.Instance.SetMessageWindow<PagingWindow>(pagingWindowPrefab);
	
		window.onClickAction = (int index) =>
		{
			if(index > 0)
			{
				float pageX = (index - 1) * PAGE_SIZE;
				
				panel.clipOffset = new Vector2(pageX, 0);
	
				scroll.gameObject.transform.localPosition = new Vector3(-pageX, 0, 0);
			}
			
			GoNext();
		};
		
		window.onCancelAction = () =>
		{
			GoNext();
		};
		
		// Passes the backing field for the page count.
		window.SetInfo(0, maxPage);
		window.Open();
	}
	
	private void OnOpenDeleteAll()
	{
		// The counts match when every photo is locked. They also match when photoData is empty.
		if(photoData.Count == photoData.FindAll(obj => obj.IsFavorite).Count)
		{
			AlbumSceneManager.Instance.OpenSingleMessageWindow("削除不可", "全ての写真がロックされています\n\n削除する場合は\nロックを解除してください", () =>
			                                                   {
				SoundManager.Instance.PlaySE(SoundManager.SEPath.CLICK);
				SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
				Negative();
			});
		}
		else
		{
			// 確認
			AlbumSceneManager.Instance.OpenDoubleMessageWindow("全写真削除", "全ての写真を削除します\nよろしいですか？\n\n※ロックされた写真は\n削除されません", () =>
			{
				SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
				Positive();
			},
			() =>
			{
				SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
				Negative();
			});
		}
	}

	private void OnDeleteAll()
	{
		// After the server deletes, only unlocked photos are removed locally. photoData is then
		// reassigned from the full list, without the IsEmpty filter that OnCheckExistsData
		// applies.
		SingletonMonoBehaviour<APIManager>.Instance.ActionPhotoDeleteAll( success =>
		{
			SingletonMonoBehaviour<UserDataManager>.Instance.Photo.RemoveAll(obj => !obj.IsFavorite);
			
			photoData = SingletonMonoBehaviour<UserDataManager>.Instance.Photo;
			
			SingletonMonoBehaviour<UserDataManager>.Instance.Save();
			
			Positive();
		},
		error =>
		{
			Negative();
		});
	}
	
	/**
	 * 写真ページの削除ボタンをクリック
	 * */
	private void OnClickDeleteButton(CommonButton btn)
	{
		// Locked photos only get a refusal message. Otherwise, after confirmation, GO_DELETE hands
		// control to the state machine's delete sequence.
		if(!IsReady || SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial)
		{
			return;
		}
		
		selectedPhoto = SingletonMonoBehaviour<UserDataManager>.Instance.Photo.Find(obj => obj.PhotoId == int.Parse(btn.name));
		
		if(selectedPhoto.IsFavorite)
		{
			AlbumSceneManager.Instance.OpenSingleMessageWindow("削除不可", "ロックされた写真は削除できません\n\n削除する場合は\nロックを解除してください", () =>
			{
				SoundManager.Instance.PlaySE(SoundManager.SEPath.CLICK);
			});	
		}
		else
		{
			AlbumSceneManager.Instance.OpenDoubleMessageWindow("削除", "この写真を削除します\nよろしいですか？", () =>
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
				
				fsm.SendEvent("GO_DELETE");
			}, () =>
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
			});
		}
	}
	
	/**
	 * 共有ボタン押下時
	 * */
	private void OnClickShareButton(CommonButton btn)
	{
		// Shows a help texture first. Item stock is checked only inside its callback, so it is
		// read after that window closes. With at least one public item, confirming sends GO_SHARE.
		if(!IsReady || SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial)
		{
			return;
		}
		
		selectedPhoto = SingletonMonoBehaviour<UserDataManager>.Instance.Photo.Find(obj => obj.PhotoId == int.Parse(btn.name));

		string path = TextureManager.PATH + TextureManager.HELP_PATH + "album_cloud";
		
		Common.Instance.CurrentSceneManager.OpenTextureWindow(path, () =>
		                             {
			if(TItem.PublicItemNum > 0)
				{
					AlbumSceneManager.Instance.OpenDoubleMessageWindow("公開", "この写真を公開します\nよろしいですか？\n\n※写真は公開後24時間公開されます", () =>
					{
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
						fsm.SendEvent("GO_SHARE");
					},
					() =>
					{
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
					});
				}
				else
				{
					AlbumSceneManager.Instance.OpenSingleMessageWindow("アイテム不足", "写真の公開に必要なアイテムは\nショップから購入できます", () =>
					{
						SoundManager.Instance.PlaySE(SoundManager.SEPath.CLICK);
					});
				}
			}, SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable);
	}
	
	/**
	 * シェア確認後接続
	 * */
	private void OnConnectShare()
	{
		// On success, one public item is consumed locally and saved before POSITIVE is sent. The
		// name passed to analytics is this GameObject's name.
		SingletonMonoBehaviour<APIManager>.Instance.ActionPublicPost(selectedPhoto.PhotoId,
			(string success) =>
		{
			SingletonMonoBehaviour<AnalysisManager>.Instance.ConsumeItem(TItem.PublicItem, name);
			SingletonMonoBehaviour<AnalysisManager>.Instance.PhotoLog("写真投稿", selectedPhoto);
			
			// アイテム消費量を１減らす
			TItem publicItem = TItem.PublicItem;
			--publicItem.ItemNum;
			
			SingletonMonoBehaviour<UserDataManager>.Instance.Save();
			
			Positive();
		},
		(string error) =>
		{
			Negative();
		});
	}
	
	/**
	 * 写真をデータを全同期
	 * */
	private void OnSynchronized()
	{
		// Re-reads the photo list after a server sync. ConnectError sends NEGATIVE if the request
		// fails.
		SingletonMonoBehaviour<PlayerDataSynchronizer>.Instance.AddRequest(APIManager.PlayerDatas.PLAYER_PHOTO,
			(string success) =>
			{
				// まだ作成していないページを作成する
				List<TPhoto> photos = SingletonMonoBehaviour<UserDataManager>.Instance.Photo.FindAll(obj => !obj.IsEmpty);
				
				// The GoNext route is taken when no photos remain or when the pages they fill (two
				// a page, rounded up) exceed the page objects. Example: 3 photos with 1 object gives
				// 2 > 1. Otherwise the existing objects are relabelled in place.
				if(photos.Count == 0 || Mathf.CeilToInt(photos.Count / 2f) > pageList.Count)
				{
					photoData = photos;
					photoData.Sort( (x, y) => y.CreatedAt - x.CreatedAt);
					GoNext();
				}
				else
				{
					// Enough page objects exist, so they are refilled in place from the re-sorted
					// photoData before POSITIVE is sent.
					photoData = photos;
					photoData.Sort( (x, y) => y.CreatedAt - x.CreatedAt);
					ResetAlbumPhotoByPosition();
					
					Positive();
				}
			},
			ConnectError);
	}
	
	/**
	 * タイトルに戻るボタンをクリック
	 * */
	private void OnConfirimBackToTitle()
	{
		// Positive and Negative carry the player's choice back to the state machine.
		Common.Instance.CurrentSceneManager.OpenDoubleMessageWindow("タイトルに戻る", "タイトルに戻ります\nよろしいですか？", () =>
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
			Positive();
		},
		() =>
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
			Negative();
		});
	}
	
	private void BackToTitle()
	{
		Common.Instance.Load (Common.SceneName.Title);
	}
	
	/**
	 * サーバへ接続し、削除
	 * */
	private void OnConnectServer()
	{
		// Only the server call happens here. The local list is edited later in OnDeletePhotoData.
		SingletonMonoBehaviour<APIManager>.Instance.ActionPhotoDelete(selectedPhoto.PhotoId,
			(string success) =>
			{
				Positive();
			},
			(string error) =>
			{
				Negative();
			});
	}
	
	/**
	 * 指定した写真情報を削除
	 * */
	private void OnDeletePhotoData()
	{
		// The index is read before removal. An even index is an upper slot and an odd index is a
		// lower slot: index 5 is the lower photo of page 2.
		SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
		
		// photoDateのインデックスで偶数は上、奇数は下の写真
		int index = photoData.IndexOf(selectedPhoto);
		isDeleteAbove = index % 2 == 0;
		
		// Picks the page object by CurrentPage modulo the object count: with 3 objects, page 4
		// maps to object 1.
		deletePageIndex = CurrentPage % pageList.Count;
		
		// The photo is removed from both lists and saved before the animation starts, so later
		// steps already see the shortened list.
		SingletonMonoBehaviour<UserDataManager>.Instance.Photo.Remove(selectedPhoto);
		photoData.Remove(selectedPhoto);
		SingletonMonoBehaviour<UserDataManager>.Instance.Save();
		
		UIAlbum ui = pageList[deletePageIndex];
		
		deleteTarget = isDeleteAbove ? ui.above : ui.below;
		
		GameObject t = deleteTarget.obj;
		deleteTarget.uiPhoto.gameObject.SetActive(false);
		// Shrinks the slot to zero over 0.5 s. iTween calls GoNext by name when it finishes.
		iTween.ScaleTo(t, iTween.Hash("x", 0, "y", 0, "time", 0.5f, "oncompletetarget", gameObject, "oncomplete", "GoNext"));
	}
	
	/**
	 * 残りの写真が存在するか確認
	 * */
	private void OnCheckRemainPhotoData()
	{
		// Hides the slot that was shrunk to zero, then updates the counter label.
		if(deleteTarget != null)
		{
			deleteTarget.obj.SetActive(false);
		}
		
		lblMemory.text = string.Format("{0:D2}/{1:D2}", photoData.Count, SingletonMonoBehaviour<UserDataManager>.Instance.User.MemoryLimitPlus);
		
		if(photoData.Count > 0)
		{
			Positive();
		}
		else
		{
			Negative();
		}
	}
	
	/**
	 * 最後のページかを確認
	 * */
	private void OnCheckIsLastPage()
	{
		// On the last page, an even count after deletion means that page is now empty. Example: 5
		// photos on 3 pages, viewing page index 2, delete one. 4 photos remain, so MaxPage becomes
		// 2 and CurrentPage becomes 1.
		if(CurrentPage + 1 == MaxPage && photoData.Count % 2 == 0)
		{
			--MaxPage;
			--CurrentPage;
			
			Positive();
		}
		else
		{
			Negative();
		}
	}
	
	/**
	 * スクロールをページ通りに動かす
	 * */
	private void OnMoveScroll()
	{
		// Sets the clip offset first, then tweens the content to the page. GoNext fires when the
		// tween completes.
		float pageX = CurrentPage*PAGE_SIZE;
		
		panel.clipOffset = new Vector2(pageX, 0);

		iTween.MoveTo(scroll.gameObject, iTween.Hash("x", -pageX, "islocal", true, "oncompletetarget", gameObject, "oncomplete", "GoNext"));
	}
	
	/**
	 * 最後のページにあるものを今のページに移動する
	 * */
	private void OnMoveLastPage()
	{
		// Places this object two pages left of CurrentPage: CurrentPage 4 gives x = 1280. If
		// CurrentPage is below 2, x is negative and the refill below deactivates the object.
		// Scales are reset because the delete animation shrank a slot to zero.
		UIAlbum ui = pageList[deletePageIndex];
		
		float x = (CurrentPage - 2) * PAGE_SIZE;
		
		ui.transform.localPosition = new Vector3(x, 0);
		
		ResetAlbumPhotoByPosition();
		
		ui.above.obj.transform.localScale = Vector3.one;
		ui.below.obj.transform.localScale = Vector3.one;
		
		ui.above.obj.SetActive(true);
		ui.below.obj.SetActive(true);
		
		GoNext();
	}
	
	/**
	 * 削除した写真が上パネルなのか確認
	 * */
	private void OnCheckDeleteAbaveData()
	{
		// POSITIVE when the deleted photo was in the upper slot.
		if(isDeleteAbove)
		{
			Positive();
		}
		else
		{
			Negative();
		}
	}
	
	/**
	 * 下にあった写真を上に移動
	 * */
	private void OnMoveBelowToAbave()
	{
		UIAlbum ui = pageList[deletePageIndex];
		
		// Slides the lower slot up to the upper position over 0.5 s. OnBelowSlideIn later moves it
		// back down to BELOW_Y.
		iTween.MoveTo(ui.below.obj, iTween.Hash("y", ABOVE_Y, "islocal", true, "time", 0.5f, "oncompletetarget", gameObject, "oncomplete", "GoNext"));
	}
	
	/**
	 * 新しい写真をスライドイン
	 * */
	private void OnBelowSlideIn()
	{
		// The refill shifts the remaining photos one position forward. The deleted upper slot is
		// restored from its zero scale only when the upper photo was deleted.
		ResetAlbumPhotoByPosition();
		
		if(isDeleteAbove)
		{
			deleteTarget.obj.transform.localScale = Vector3.one;
			deleteTarget.obj.gameObject.SetActive(true);
		}
		deleteTarget.uiPhoto.gameObject.SetActive(true);
		
		
		UIAlbum ui = pageList[deletePageIndex];
		
		Vector3 pos = ui.below.obj.transform.localPosition;
		pos.y = BELOW_Y;
		
		ui.below.obj.transform.localScale = Vector3.one;
		
		// Without a following photo, the lower slot is parked at x 0 and hidden, and the state
		// machine advances at once.
		if (ui.below.photo == null)
		{
			pos.x = 0;
			ui.below.obj.SetActive(false);
			ui.below.obj.transform.localPosition = pos;
			GoNext();
			return;
		}
		
		// The photo view is hidden while the slot starts one page to the right, at x = 640. It
		// then tweens to x 0 over 0.5 s, and RedrowUIPhoto shows the view again after 0.1 s.
		ui.below.uiPhoto.gameObject.SetActive(false);
		ui.below.obj.SetActive(true);
		
		Invoke("RedrowUIPhoto", 0.1f);
		
		pos.x = PAGE_SIZE;
		
		ui.below.obj.transform.localPosition = pos;
		iTween.MoveTo(ui.below.obj, iTween.Hash("x", 0, "islocal", true, "time", 0.5f, "oncompletetarget", gameObject, "oncomplete", "GoNext"));
	}
	
	/// <summary>
	/// Called by name through Invoke. It reads deletePageIndex at call time.
	/// </summary>
	private void RedrowUIPhoto()
	{
		UIAlbum ui = pageList[deletePageIndex];
		ui.below.uiPhoto.gameObject.SetActive(true);
	}
	
	/**
	 * ページ内のオブジェクトの有効化を再確認
	 * */
	private void OnRefreshPageObjects()
	{
		// Checks at most the first three objects. An object whose position maps to a negative page
		// is deactivated. Otherwise its photo views are turned on, and each slot is visible only
		// if it holds a photo.
		for(int i = 0; i < Mathf.Min(3, pageList.Count); i++)
		{
			UIAlbum ui = pageList[i];
			
			int pageNum = Mathf.RoundToInt(ui.transform.localPosition.x / PAGE_SIZE);
			
			// 有効/無効状態の設定
			if(pageNum < 0)
			{
				ui.gameObject.SetActive(false);
			}
			else
			{
				ui.gameObject.SetActive(true);
				ui.above.uiPhoto.gameObject.SetActive(true);
				ui.below.uiPhoto.gameObject.SetActive(true);
				
				ui.above.obj.SetActive(ui.above.photo != null);
				ui.below.obj.SetActive(ui.below.photo != null);
			}
		}
		
		GoNext();
	}
	
	/**
	 * 右背景ボタンをアップデートする
	 * */
	private void RefreshPager()
	{
		// Nothing is drawn before any page exists.
		if(MaxPage < 1)
		{
			return;
		}

		// The label is 1-based, so CurrentPage 0 with MaxPage 3 shows "01/03".
		lblPage.text = string.Format("{0:D2}/{1:D2}", CurrentPage + 1, MaxPage);
		
		// Turning off the collider stops clicks on the right arrow when the last page is showing.
		// The left arrow is handled the same way on the first page.
		if (CurrentPage + 1 == MaxPage)
		{
			btnRight.button.collider.enabled = false;
			ImageRight.spriteName = btnRight.button.disabledSprite;
		}
		else
		{
			btnRight.button.collider.enabled = true;
			ImageRight.spriteName = btnRight.button.pressedSprite;
		}
		
		if (CurrentPage == 0)
		{
			btnLeft.button.collider.enabled = false;
			ImageLeft.spriteName = btnLeft.button.disabledSprite;
		}
		else
		{
			btnLeft.button.collider.enabled = true;
			ImageLeft.spriteName = btnLeft.button.pressedSprite;
		}
	}
	
	/**
	 * 写真ページを取得
	 * */
	private UIAlbum GetAlbumPage(int index)
	{
		// Delegates to GetUIButton with the page list, the requested index, the grid as parent and
		// the page prefab.
		return GetUIButton<UIAlbum>(pageList, index, grid.gameObject, pagePrefab);
	}
	
	/**
	 * 表示中のpageList内のページの内容をページに合わせて変更する<
	 * */
	private void ResetAlbumPhotoByPosition()
	{
		foreach(UIAlbum ui in pageList)
		{
			// Recomputed inside the loop, so the pager is redrawn once per page object.
			MaxPage = Mathf.CeilToInt(photoData.Count / 2f);
			
			// ページ番号　上下２枚
			int pageNum = Mathf.RoundToInt(ui.transform.localPosition.x / PAGE_SIZE);
			
			// 新たに作るページがある場合、UIAlbumからUIPhotoを削除しない為、
			// 残っていて公開に失敗した場合の表示が残る為、次ページのデータがなかったら次ページ作成
			if(pageNum < 0)
			{
				ui.gameObject.SetActive(false);
			}
			else
			{
				TPhoto above = pageNum*2 < photoData.Count ? photoData[pageNum*2] : null;
				TPhoto below = pageNum*2+1 < photoData.Count ? photoData[pageNum*2+1] : null;
				
				// A page with no data is pulled back a fixed 3 pages. Example: with 8 photos
				// (pages 0–3), an object on page 5 moves to page 2. With 4 photos, an object on
				// page 2 moves to -1 and is deactivated.
				if(above == null && below == null)
				{
					// 一番最後のページより先を表示しようとしているから
					pageNum -= 3;
					ui.gameObject.transform.localPosition = new Vector3(pageNum*PAGE_SIZE, 0);
					
					if(pageNum < 0)
					{
						ui.gameObject.SetActive(false);
						
						continue;
					}	
					
					above = pageNum*2 < photoData.Count ? photoData[pageNum*2] : null;
					below = pageNum*2+1 < photoData.Count ? photoData[pageNum*2+1] : null;
				}
				
				int aInt = pageNum*2+1;
				int bInt = pageNum*2+2;
				
				ui.SetInfo(above, below, aInt, bInt);
					
				// Only empty slots are switched off here. Callers that need both slots visible
				// turn them on themselves.
				if(above == null)
				{
					ui.above.obj.gameObject.SetActive(false);
				}
				if(below == null)
				{
					ui.below.obj.gameObject.SetActive(false);
				}
				
				ui.name = string.Format("page_{0:D4}", pageNum);
			}
		}
	}
	
	/**
	 * 次ページへ移動
	 * */
	private void OnClickRight()
	{
		// Requires Ready, a next page, and a scroll resting exactly on a page boundary. At x =
		// -1280 the remainder is 0 and the click proceeds. At -1000 the remainder is -360 and the
		// click is ignored.
		if(!IsReady || CurrentPage + 1 >= MaxPage || (int)scroll.transform.localPosition.x % PAGE_SIZE != 0)
		{
			return;
		}
		
		float pageX = (CurrentPage + 1) * PAGE_SIZE;
		
		panel.clipOffset = new Vector2(pageX, 0);
		// No state event is sent after the tween. Update then derives CurrentPage from the new
		// position.
		iTween.MoveTo(scroll.gameObject, iTween.Hash("x", -pageX, "islocal", true, "time", 0.25f));
	}
	
	/**
	 * 前ページへ移動
	 * */
	private void OnClickLeft()
	{
		// Mirror of OnClickRight: requires a previous page and a scroll resting on a page
		// boundary.
		if(!IsReady || CurrentPage - 1 < 0 || (int)scroll.transform.localPosition.x % PAGE_SIZE != 0)
		{
			return;
		}
		
		float pageX = (CurrentPage - 1) * PAGE_SIZE;
		
		panel.clipOffset = new Vector2(pageX, 0);
		iTween.MoveTo(scroll.gameObject, iTween.Hash("x", -pageX, "islocal", true, "time", 0.25f));
	}
	
	/**
	 * クラウドページへボタンをクリック
	 * */
	private void OnClickCloudButton()
	{
		if(!IsReady)
		{
			return;
		}
		
		fsm.SendEvent("GO_CLOUD_PAGE");		
	}
	
	/**
	 * クラウドページへ移動
	 * */
	private IEnumerator GoCloudPage()
	{
		// When the master data check has not passed, this starts an update check and waits for
		// loading to stop and the update to finish. Only then does it load the other-data scene,
		// with empty arguments.
		if(!SingletonMonoBehaviour<MasterDataUpdater>.Instance.isCheckOK)
		{
			SingletonMonoBehaviour<MasterDataUpdater>.Instance.UpdateCheck();
			
			yield return new WaitForSeconds(0.1f);
			
			while(SingletonMonoBehaviour<MasterDataUpdater>.Instance.IsLoading)
			{
				yield return null;
			}

			while(!SingletonMonoBehaviour<MasterDataUpdater>.Instance.IsUpdateFinished)
			{
				yield return null;
			}
		}
		
		Dictionary<string, object> nextArgs = new Dictionary<string, object>();
		AlbumSceneManager.Instance.LoadScene(AlbumSceneManager.SceneName.AlbumOtherDataScene, nextArgs);
	}

	/**
	 * 背景メモリボタンをクリック
	 * */
	private void OnClickMemoryButton()
	{
		if(!IsReady)
		{
			return;
		}
		
		// With no photos, only a reload is offered. Otherwise four choices are shown, and each one
		// re-enables touch.
		if(photoData.Count < 1)
		{
			AlbumSceneManager.Instance.OpenDoubleMessageWindow("再読み込み", "アルバムデータをロードしますか？", () =>
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
				
				SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
				fsm.SendEvent("RELOAD");
			},
			() =>
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
			});
		}
		else
		{
			// select, delete_all, reload, cancel
			AlbumSceneManager.Instance.OpenFourMessageWindow("アルバムオプション", "コマンドを選択してください", "ページ移動", () =>
			{
				SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
				
				fsm.SendEvent("GO_MOVE");
			},
			"全写真削除", () =>
			{
				SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
				
				fsm.SendEvent("GO_ALL_DELETE");
			},
			"再読み込み", () =>
			{
				SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
				
				fsm.SendEvent("RELOAD");
			},
			"キャンセル", () =>
			{
				SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
			});
		}
	}

	private void OnClickFavoriteButton(CommonButton btn)
	{
		if(!IsReady || SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial)
		{
			return;
		}

		// Selects the photo by the id in the button name, as in the other slot buttons, and then
		// hands control to the state machine.
		selectedPhoto = SingletonMonoBehaviour<UserDataManager>.Instance.Photo.Find(obj => obj.PhotoId == int.Parse(btn.name));
		
		fsm.SendEvent("GO_FAVORITE");
	}
	
	/**
	 * 次ステートへ移動
	 * */
	private void GoNext()
	{
		// The event names here must match the transitions defined in the FSM.
		fsm.SendEvent("GO_NEXT");
	}
	
	/**
	 * ポジティブなイベントを呼び出す
	 * */
	private void Positive()
	{
		fsm.SendEvent("POSITIVE");
	}
	
	/**
	 * ネガティブなイベントを呼び出す
	 * */
	private void Negative()
	{
		fsm.SendEvent("NEGATIVE");
	}
	
	/// <summary>
	/// Ignores the key and sends the same event as Negative.
	/// </summary>
	private void ConnectError(string key)
	{
		fsm.SendEvent("NEGATIVE");
	}
	
	/**
	 * チャージボタンを押した時の処理
	 * */
	public override void OnClickChargeButton()
	{
		// The charge button works only while Ready and outside the tutorial.
		if(IsReady && !SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial)
		{
			base.OnClickChargeButton();
		}
	}
	
	public enum TutorialStep
	{
		FIRST_CAME,
		EXPLAIN_FINISH
	}
	
	/// <summary>
	/// Hooks _OnReady as the tutorial action so that TutorialEvent can call it.
	/// </summary>
	private void TutorialSetting()
	{
		if(SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial)
		{
			//最初の説明(とにかく1つ撮ってみようという説明）
			tutorialAction = _OnReady;
		}	
	}
	
	private TutorialStep tutorialStep = TutorialStep.FIRST_CAME;

	
	/// <summary>
	/// Returns false for any method name other than "OnReady" or once tutorialStep is
	/// EXPLAIN_FINISH. Otherwise it limits the footer to the Model scene, whose press advances the
	/// tutorial, and chains four message sets.
	/// </summary>
	private bool _OnReady(string methodName)
	{
		if(methodName != "OnReady")
		{
			return false;
		}
		
		if(tutorialStep == TutorialStep.EXPLAIN_FINISH)
		{
			return false;
		}

		SingletonMonoBehaviour<Footer>.Instance.ClearEnableScene();
		SingletonMonoBehaviour<Footer>.Instance.ClearPushedAction();
		
		SingletonMonoBehaviour<Footer>.Instance.AddEnableScene(Footer.Scene.Model);
		SingletonMonoBehaviour<Footer>.Instance.AddPushedAction(Footer.Scene.Model, () =>
		{
			SingletonMonoBehaviour<TutorialManager>.Instance.GoNext();
		});
		
		SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow();
		
		CharacterMessageWindow cw = SingletonMonoBehaviour<TutorialManager>.Instance.GetCharacterWindow();
		cw.imgFace.spriteName = "face_navi";
		
		List<CharacterMessageWindow.Message> mlist = new List<CharacterMessageWindow.Message>();
		List<CharacterMessageWindow.Message> m2list = null;
		List<CharacterMessageWindow.Message> m3list = null;
		List<CharacterMessageWindow.Message> m4list = null;
		
		
		// Each callback places an arrow and queues the next set. The lambdas capture m2list,
		// m3list and m4list as variables, so they see the lists assigned below by the time they
		// run.
		mlist = CharacterMessageWindow.GetMessage(34, () =>
		{
			//左にずらして、ほかの写真をみることができます。
			UIArrow left = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(0);
			left.Position = new Vector2(-256, 320);
			left.Rotation = -45;
			cw.AddMessages(m2list);
		});
		
		m2list = CharacterMessageWindow.GetMessage(35, () =>
		{
			//ハートを押すと、評価できます。とりあえず1か2で
			UIArrow hart = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(0);
			hart.Position = new Vector2(-72, -224);
			hart.Rotation = -45;
			cw.AddMessages(m3list);
		});
		
		m3list = CharacterMessageWindow.GetMessage(36, () =>
		{
			SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow();
			cw.AddMessages(m4list);
		});
		
		m4list = CharacterMessageWindow.GetMessage(37, () =>
		{
			//右にかたむいた感じで。最後
			UIArrow cloud = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(0);
			cloud.Position = new Vector2(-160, -384);
			cloud.Rotation = -45;
			
			// The last set places its arrow and then closes the window.
			cw.Close();
		});
		

		
		// Queues the first set and opens the window. Returning true reports that the hook handled
		// the event.
		cw.AddMessages(mlist);
		cw.Open();
		
		return true;
	}

}
