/*
 * Drives the tutorial through a PlayMaker state machine. It saves the user's save point and
 * resumes from it by sending a SAVE_POINT event and loading the matching scene. It also hands out
 * pooled arrows and message windows for the steps. Finishing calls the tutorial-end API: a good
 * response sets the tutorial flag, saves, logs analytics and loads the title scene, while a bad
 * response shows an error dialog that also leads to the title.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using P31RestKit;

public class TutorialManager : SingletonMonoBehaviour<TutorialManager> {
	
	PlayMakerFSM fsm;

	//チュートリアル仮対処用
	int step = 0;
	
	public GameObject arrowPrefab;
	public GameObject characterMessageWindowPrefab;
	public GameObject messageWindowPrefab;
	
	protected override void Awake() {
		base.Awake();
		fsm = GetComponent<PlayMakerFSM>();
	}
	
	public static readonly float WINDOW_Y = -300f;
	public static readonly int CUT_ID = 11001;

	public string scene;

	public static int SavePoint {
		get {
			return SingletonMonoBehaviour<UserDataManager>.Instance.User.SavePoint;
		}
	}
	public bool IsTutorial {
		get {
			return SingletonMonoBehaviour<UserDataManager>.Instance.User.TutorialFlg == 0;
		}
	}
	/// <summary>
	/// Takes the number from an active state named like "Step3" (giving 3) and caches it. In any
	/// other state, or when parsing gives 0 or less, the last cached value is returned.
	/// </summary>
	public int Step { 
		get {
			string step = string.Empty;
			if (fsm.ActiveStateName.Contains("Step")) {
				step = fsm.ActiveStateName.Replace("Step",string.Empty);
				int temp;
				int.TryParse(step,out temp);
				if (temp > 0) {
					this.step = temp;
				}
			}
			return this.step;
		}
	}

	/// <summary>
	/// Writes the index to the user record and saves it at once, so Load resumes from this point.
	/// </summary>
	public void Save (int index){
			SingletonMonoBehaviour<UserDataManager>.Instance.User.SavePoint = index; 
			SingletonMonoBehaviour<UserDataManager>.Instance.Save ();
	}
	


	
	/// <summary>
	/// Runs only while TutorialFlg is 0. For a user who has finished, the machine gets SKIP and no
	/// scene is loaded.
	/// </summary>
	public void Load (){
		if (IsTutorial) {
			int savePoint = SingletonMonoBehaviour<UserDataManager>.Instance.User.SavePoint;
			// A user with no save yet (0) starts at point 1.
			if (savePoint == 0) {
				savePoint = 1;
			}
			// The machine gets SAVE_POINT_n before the scene loads; for example, save point 3
			// sends SAVE_POINT_3 and then loads Album.
			fsm.SendEvent(string.Format ("SAVE_POINT_{0}",savePoint));
			// A save point above 9 sends its event but loads no scene.
			switch (savePoint) {
				case 1:
					SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel(Common.SceneName.Tutorial);
					break;
				case 2:
					SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel(Common.SceneName.Model);
					break;
				case 3:
					SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel(Common.SceneName.Album);
					break;
				case 4:
					SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel(Common.SceneName.Model);
					break;
				case 5:
					SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel(Common.SceneName.Model);
					break;
				case 6:
					SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel(Common.SceneName.Model);
					break;
				case 7:
					SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel(Common.SceneName.Shop);
					break;
				case 8:
					SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel(Common.SceneName.Shop);
					break;
				case 9:
					SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel(Common.SceneName.Shop);
					break;
			}
		}else {

			fsm.SendEvent("SKIP");
		}

	}

	public void OnSavePoint (int index){
		Save (index);
	}


	
	//-------------------------------------------
	//チュートリアル画像用、UIArrow
	//-------------------------------------------
	
	public List<UIArrow> arrows = new List<UIArrow>();
	
	/// <summary>
	/// Arrows are pooled. An index inside the list reuses that arrow; otherwise one new arrow is
	/// added under the current top panel and appended. With Count 2, GetArrow(5) returns the arrow
	/// now at index 2.
	/// </summary>
	public UIArrow GetArrow (int index){
		if (index < arrows.Count) {
			return arrows[index];
		}else {
			GameObject arrowGo = NGUITools.AddChild (SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.topPanel.gameObject,arrowPrefab);
			UIArrow arrow = arrowGo.GetComponent<UIArrow>();
			arrows.Add (arrow);
			return arrow;
		}
	}
	
	/// <summary>
	/// Removes each arrow that still exists, skips null entries and empties the list, so the next
	/// GetArrow(0) builds a new arrow.
	/// </summary>
	public void ClearArrow (){
		foreach (UIArrow arrow in arrows) {
			if (arrow != null) {
				arrow.Remove ();
			}
		}
		arrows.Clear ();
	}
	
	public CharacterMessageWindow characterWindow;
	
	public UIMessageWindow messageWindow;
	
	/// <summary>
	/// When characterWindow is unset, the scene manager sets up a window from the prefab and it is
	/// returned; otherwise the assigned window is returned.
	/// </summary>
	public CharacterMessageWindow GetCharacterWindow (){
		if (characterWindow == null) {
			return SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.SetMessageWindow <CharacterMessageWindow>(characterMessageWindowPrefab);
		}else {
			return characterWindow;
		}
	}
	/// <summary>
	/// A new window is created when none exists or the current one reports IsFinished; otherwise
	/// the open window is reused for the next message.
	/// </summary>
	public UIMessageWindow GetMessageWindow (){
		if (messageWindow == null || messageWindow.IsFinished) {
			GameObject uiMessageWindowGo = NGUITools.AddChild (SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.topPanel.gameObject,messageWindowPrefab);
			messageWindow = uiMessageWindowGo.GetComponent<UIMessageWindow>();
			// Placed 300 units below the top panel's origin.
			uiMessageWindowGo.transform.localPosition = new Vector3 (0,WINDOW_Y,0);
			return messageWindow;
		}else {
			return messageWindow;
		}
	}
	
	public void GoNext (){
		fsm.SendEvent("GO_NEXT");
	}
	
	
	
	/// <summary>
	/// Success and failure go to the two callbacks; nothing changes here until the response
	/// arrives.
	/// </summary>
	public void TutorialFinish () {
		SingletonMonoBehaviour<APIManager>.Instance.ActionTutorialEnd (OnTutorialFlagSave, OnTutorialFinishError);

	}

	void OnTutorialFlagSave (string success) {
		Dictionary<string,object> dict = Serializer.Deserialize (success) as Dictionary<string,object>;
		if(dict == null) {
			OnTutorialFinishError(string.Empty);
			return;
		}
		// A missing status counts as 0, which is handled as a failure.
		int status = dict.ContainsKey("status") ? int.Parse(dict["status"].ToString()) : 0;
		if (status != 0) {
			Debug.Log(success);
			// reward_cpa defaults to 1, so the analytics calls run unless the response gives some
			// other value.
			int cpa = 1;
			if (dict.ContainsKey("contents")) {
				Dictionary<string,object> content = dict["contents"] as Dictionary<string, object>;
				if (content != null && content.ContainsKey("reward_cpa")) {
					cpa = int.Parse(content["reward_cpa"].ToString());
				}
			}
			// The flag is set before Save so the stored record marks the tutorial as done; SKIP is
			// the same event Load sends for a user who has finished.
			SingletonMonoBehaviour<UserDataManager>.Instance.User.TutorialFlg = 1;
			fsm.SendEvent("SKIP");
			SingletonMonoBehaviour<UserDataManager>.Instance.Save();
			if (cpa == 1) {
				SingletonMonoBehaviour<AnalysisManager>.Instance.EndTutorial();
				SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.USER, AnalysisManager.StringAction.ACCOUNT, AnalysisManager.StringLabel.TUTORIAL_FINISHED, AnalysisManager.Number.NON_NUMBER);
			}
			SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel(Common.SceneName.Title);
		} else {
			OnTutorialFinishError(string.Empty);
		}
	}
	/// <summary>
	/// The error text is ignored; every failure shows the same dialog, and OK loads the title
	/// scene.
	/// </summary>
	void OnTutorialFinishError (string error) {
		
		SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow (
			"接続エラー",
			"データの保存に失敗しました\nタイトルに戻ります",
			delegate {
				SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel(Common.SceneName.Title);
			},
			"OK");
		
	}
	/// <summary>
	/// Replaces the user's photo list with the entries in the response contents, then loads the
	/// title scene.
	/// </summary>
	void OnTutorialPhotoDataSave (string success) {

		Dictionary<string,object> dict = Serializer.Deserialize (success) as Dictionary<string,object>;
		if(dict == null) {
			OnTutorialFinishError(string.Empty);
			return;
		}
		int status = dict.ContainsKey("status") ? int.Parse(dict["status"].ToString()) : 0;
		if (status != 0) {
			Dictionary<string,object> content = dict.ContainsKey("contents") ? dict["contents"] as Dictionary<string,object> : null;
			if (content == null) {
				OnTutorialFinishError(string.Empty);
				return;
			}

			// Keys are copied into a list; each value that is a dictionary becomes a TPhoto, and
			// any other value is skipped.
			List<string> keys = new List<string>(content.Keys);
			// The list is cleared only after status and contents pass their checks, so a failed
			// response leaves the old photos in place.
			SingletonMonoBehaviour<UserDataManager>.Instance.Photo.Clear();

			foreach (string key in keys) {		
				
				Dictionary<string,object> jsonPhoto = content[key] as Dictionary<string,object>;
				if (jsonPhoto != null) {
					SingletonMonoBehaviour<UserDataManager>.Instance.Photo.Add(new TPhoto(jsonPhoto));
				}
			}

			SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel(Common.SceneName.Title);
		} else {
			OnTutorialFinishError(string.Empty);
		}
	}
	
}
