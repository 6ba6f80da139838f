/*
 * Plays the gacha result sequence. OnEnable resets the gacha and photo objects to their start
 * positions and loads the result textures named in args. The PlayMakerFSM on this object then
 * drives the animation, result window, server sync and exit, and each step advances it through
 * GO_NEXT, POSITIVE or NEGATIVE. The args dictionary must hold texture, sprite_name, text and
 * gacha_point, and may hold cut or sets. During the tutorial, handlers registered in Awake take
 * over the sync and finish steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopGachaAnimationScene : BaseSceneObject
{
	#region Members
	PlayMakerFSM fsm;
	
	public GameObject objGachas;
	public GameObject objPhotos;
	
	public UISprite imgGachaMain;
	public UISprite imgGachaTapText;
	public UISprite imgGachaTapArrow;
	
	public GameObject photoContainer;
	public UITexture imgPhotoMain;
	public UITexture imgPhotoText;
	public UILabel lblPhotoText;
	public UITexture imgEffect;
	
	public GameObject windowPrefab;
	
	/// <summary>
	/// Filled from args in OnShowWindow and read by OnSynchronize, so the window step must run
	/// first.
	/// </summary>
	MCut cut = null;
	List<MItemSet> sets = null;
	#endregion
	
	#region Properties
	protected override SoundManager.BGMPath SceneBGM {
		get {
			return SoundManager.BGMPath.SHOP;
		}
	}
	
	public override bool IsBackEnable {
		get {
			return false;
		}
	}
	#endregion
	
	#region MonoBehaviour methods
	void Awake()
	{
		fsm = gameObject.GetComponent<PlayMakerFSM>();
		TutorialSetting();
	}
	protected override void OnEnable()
	{
		base.OnEnable ();
		
		// Hands GoNext to TouchManager as its disableTouchedAction until OnShowWindow clears it.
		SingletonMonoBehaviour<TouchManager>.Instance.disableTouchedAction = GoNext;
		
		objGachas.transform.localPosition = Vector3.zero;
		objPhotos.transform.localPosition = new Vector3(640, -240);
		imgGachaMain.transform.localScale = Vector3.one;
		imgGachaMain.transform.localRotation = Quaternion.Euler( Vector3.zero );
		imgGachaTapText.alpha = 1f;
		imgGachaTapArrow.alpha = 1f;
		photoContainer.transform.localPosition = new Vector3(0, 520);
		imgEffect.alpha = 0;
		
		// The args indexer throws if texture, sprite_name or text is missing; the textures are
		// assigned in the load callbacks.
		string texPath = args["texture"].ToString();
		string spPath = args["sprite_name"].ToString();
		
		SingletonMonoBehaviour<TextureManager>.Instance.LoadGacha(texPath, (Texture2D tex)=>{
			imgPhotoMain.mainTexture = tex;
		});
		
		SingletonMonoBehaviour<TextureManager>.Instance.LoadGacha(spPath, (Texture2D tex)=>{
			imgPhotoText.mainTexture = tex;
		});
		
		lblPhotoText.text = args["text"].ToString();
		
		SingletonMonoBehaviour<TextureManager>.Instance.LoadGacha("gacha_bg", (Texture2D tex)=>{
			imgEffect.mainTexture = tex;
		});
	}
	#endregion
	
	void OnStartPhotoAnimation()
	{
	}
	
	IEnumerator OnAnimationFinish()
	{
		yield return new WaitForSeconds(1f);
		// A sprite name containing false plays the bad sound with no extra wait. Otherwise the
		// good sound plays with the gacha_good animation and one more second passes, so the step
		// takes one or two seconds.
		bool isFalse = args["sprite_name"].ToString().Contains("false");
		if(isFalse)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( SoundManager.SEPath.GACHA_BAD );
		}
		else
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( SoundManager.SEPath.GACHA_GOOD );
			animation.Play("gacha_good");
			yield return new WaitForSeconds(1f);
		}
		
		GoNext();
	}
	
	void OnShowWindow()
	{
		SingletonMonoBehaviour<TouchManager>.Instance.disableTouchedAction = null;
		SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
		GachaResultWindow win = SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.SetMessageWindow<GachaResultWindow>( windowPrefab );
		// cut and sets are optional; gacha_point is required and must parse as an int.
		cut = args.ContainsKey("cut") ? (MCut)args["cut"] : null;
		sets = args.ContainsKey("sets") ? (List<MItemSet>)args["sets"] : null;
		int point = int.Parse(args["gacha_point"].ToString());
		win.SetInfo(GoNext, cut, sets, point);
	}
	
	void OnSynchronize()
	{
	
		// When a tutorial handler claims this step, it returns before any unlock or save.
		if(TutorialEvent("OnSynchronize"))
		{
			return;
		}
	
		// A cut result is unlocked locally first and then synced with cut-unlock and item data;
		// the reply sends POSITIVE or NEGATIVE through ConnectOK or ConnectNG.
		if(cut != null)
		{
			//キットアンロックして
			TUnlockedCut unlockedCut = new TUnlockedCut();
			unlockedCut.CutId = cut.Id;
			SingletonMonoBehaviour<UserDataManager>.Instance.UnlockedCut.Add( unlockedCut );
			SingletonMonoBehaviour<PlayerDataSynchronizer>.Instance.AddRequest(
				ConnectOK , 
				ConnectNG ,
				APIManager.PlayerDatas.CUT_UNLOCK, APIManager.PlayerDatas.ITEM
			);
		}
		else if(sets != null)
		{
			bool noNewItem = true;
			
			//新しいアイテム
			foreach(MItemSet set in sets)
			{
				if(set.IsNewItem)
				{
					noNewItem = false;
					SingletonMonoBehaviour<PlayerDataSynchronizer>.Instance.AddRequest(
						APIManager.PlayerDatas.ITEM , ConnectOK , ConnectNG );
					break;
				}
				else
				{
					set.GainItems();
				}
			}
			
			if(noNewItem)
			{
				Positive();
			}
		}
		else
		{
			Positive();
		}
		
		// Save runs right after the request is queued, before its reply arrives.
		SingletonMonoBehaviour<UserDataManager>.Instance.Save();
	}
	
	void OnConfirmBackToTitle()
	{
		string title = "データロードエラー";
		string message = "データの読み込みに失敗しました\nタイトルに戻りますがよろしいですか？";
		
		ShopSceneManager.Instance.OpenDoubleMessageWindow(
			title, message, 
			()=>{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
				Positive();
			}, 
			()=>{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
				Negative();
			}, "はい", "いいえ"
		);
	}
	
	void OnBackToTitle()
	{
		SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
		SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel( "Title" );
	}
	
	void OnFinish()
	{
		imgPhotoMain.mainTexture = null;
		imgPhotoText.mainTexture = null;
		// Textures are released before the tutorial check, so cleanup happens on both paths.
		SingletonMonoBehaviour<TextureManager>.Instance.Remove( TextureManager.GACHA_PATH );
		
		if(TutorialEvent("OnFinish"))
		{
			return;
		}
		
		SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.Back(1);
	}
	
	void GoNext()
	{
		fsm.SendEvent( "GO_NEXT" );
	}
	
	/// <summary>
	/// Optional string parameters let these serve as request callbacks and also be called without
	/// arguments.
	/// </summary>
	void ConnectOK(string success=null)
	{
		Positive();
	}
	
	void ConnectNG(string error=null)
	{
		Negative();
	}
	
	void Positive()
	{
		fsm.SendEvent( "POSITIVE" );
	}
	
	void Negative()
	{
		fsm.SendEvent( "NEGATIVE" );
	}
	
	void PlaySE(SoundManager.SEPath se)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( se );
	}
	
	#region TutorialAction
	void TutorialSetting()
	{
		if( SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial )
		{
			// The two handlers are combined into one delegate; each checks the method name and
			// returns true only for its own step.
			tutorialAction = _OnSynchronize;
			tutorialAction += _OnFinish;
		}
	}
	
	bool _OnSynchronize(string methodName)
	{
		if(methodName != "OnSynchronize")
		{
			return false;
		}
		
		// Advances the tutorial and reports success without unlocking anything.
		SingletonMonoBehaviour<TutorialManager>.Instance.GoNext();
		Positive();
		return true;
	}
	
	bool _OnFinish(string methodName)
	{
		if(methodName != "OnFinish")
		{
			return false;
		}
		
		CharacterMessageWindow window = SingletonMonoBehaviour<TutorialManager>.Instance.GetCharacterWindow();
		window.imgFace.spriteName = "face_navi";
		List<CharacterMessageWindow.Message> messages = new List<CharacterMessageWindow.Message>();
		
		// After message 69 the window closes, gacha points reset to 0, the tutorial advances and
		// the scene manager goes back three scenes.
		messages = CharacterMessageWindow.GetMessage(69, ()=>{
			window.Close();
			SingletonMonoBehaviour<UserDataManager>.Instance.User.GachaPoint = 0;
			SingletonMonoBehaviour<TutorialManager>.Instance.GoNext();
			SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.Back(3);
		});
		
		window.AddMessages( messages );
		window.Open();
		
		return true;
	}
	
	#endregion
}
