using UnityEngine;

/// <summary>
/// Plays the game's sounds. The BGM loops on an AudioSource of this object; each SE and voice gets
/// an object of its own that removes itself when its clip ends. Clips are loaded by name from
/// Resources, and the volumes follow the user's settings.
/// </summary>
public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
	/// <summary>
	/// The file name is the member name in lower case. NOT_CHANGE keeps what plays.
	/// </summary>
	public enum BGMPath
	{
		DKDK_MODE,
		NOT_CHANGE,
		PHOTO_SESSION,
		PRESENT,
		SHOP,
		TITLE,
		TRAINING,
	}

	/// <summary>
	/// Stored as a number in the buttons (CommonButton.touchedSE), so members are only ever added at
	/// the end. The file name is the member name in lower case; NONE plays nothing.
	/// </summary>
	public enum SEPath
	{
		BAD_END,
		BURST_MODE,
		CAMERA,
		CANCEL,
		CLICK,
		COUNTDOWN,
		CRITICAL_FOUND,
		DISABLE_PUSH,
		END_COUNT_DOWN,
		ERROR,
		GACHA_BAD,
		GACHA_GOOD,
		GAME_START,
		GAUGE_ADD,
		GAUGE_MAX,
		NONE,
		OK,
		PHOTO_SEESION_EXCELENT,
		PHOTO_SESSION_BAD,
		PHOTO_SESSION_NICE,
		PHOTO_SESSION_NORMAL,
		PRESENT,
		PRESENT_BAD,
		PRESENT_GOOD,
		PRESENT_NORMAL,
		START,
		WHISTLE,
	}

	public static readonly string BGM_PATH = "Sound/BGM/";
	public static readonly string SE_PATH = "Sound/SE/";
	public static readonly string VOICE_PATH = "Sound/Voice/";

	/// <summary>
	/// The callers look the playing voice up by this name.
	/// </summary>
	private static readonly string VOICE_NAME = "_voice_effect";

	private AudioSource bgm;

	private BGMPath currentBGM = BGMPath.NOT_CHANGE;

	private GameObject voice;

	protected override void Awake()
	{
		base.Awake();
		bgm = gameObject.AddComponent<AudioSource>();
		bgm.loop = true;
	}

	/// <summary>
	/// Settings changed in the config screen take effect on the next frame.
	/// </summary>
	private void Update()
	{
		TUser user = SingletonMonoBehaviour<UserDataManager>.Instance.User;
		bgm.volume = user.BGM ? user.BgmOn : 0f;
	}

	/// <summary>
	/// The BGM already playing goes on from where it is.
	/// </summary>
	public void PlayBGM(BGMPath path)
	{
		if (path == BGMPath.NOT_CHANGE || (path == currentBGM && bgm.isPlaying)) {
			return;
		}
		currentBGM = path;
		bgm.clip = LoadClip(BGM_PATH + path.ToString().ToLower());
		bgm.Play();
	}

	public void StopBGM()
	{
		bgm.Stop();
		currentBGM = BGMPath.NOT_CHANGE;
	}

	public void PlaySE(SEPath path)
	{
		if (path == SEPath.NONE) {
			return;
		}
		NewEffect("_sound_effect").SetInfo(LoadClip(SE_PATH + path.ToString().ToLower()));
	}

	/// <summary>
	/// Starts an SE that repeats until its object is destroyed. Null when sound is off or for NONE.
	/// </summary>
	public LoopSE LoopSE(SEPath path)
	{
		if (path == SEPath.NONE || !SingletonMonoBehaviour<UserDataManager>.Instance.User.Sound) {
			return null;
		}
		GameObject go = NewObject("_loop_se");
		go.AddComponent<AudioSource>().loop = true;
		LoopSE se = go.AddComponent<LoopSE>();
		se.SetInfo(LoadClip(SE_PATH + path.ToString().ToLower()));
		return se;
	}

	public void PlayVoice(string path)
	{
		PlayVoice(path, null);
	}

	/// <summary>
	/// One voice at a time: the one given (the caller's last voice) and the one playing are cut off.
	/// </summary>
	public void PlayVoice(string path, GameObject obj)
	{
		if (obj != null) {
			Destroy(obj);
		}
		if (voice != null) {
			Destroy(voice);
		}
		if (string.IsNullOrEmpty(path)) {
			return;
		}
		SoundEffect effect = NewEffect(VOICE_NAME);
		voice = effect.gameObject;
		effect.SetInfo(LoadClip(VOICE_PATH + path), true);
	}

	/// <summary>
	/// A voice of the character with that number; the voice table may hold several, one is picked.
	/// </summary>
	public void PlayVoice(int characterId, int voiceId, GameObject obj)
	{
		MVoice master = MVoice.FindRandom(v => v.CharacterId == characterId && v.VoiceId == voiceId);
		if (master != null) {
			PlayVoice(master.Path, obj);
		}
	}

	private AudioClip LoadClip(string path)
	{
		return Resources.Load(path, typeof(AudioClip)) as AudioClip;
	}

	/// <summary>
	/// Kept under this object, so a sound goes on across level loads.
	/// </summary>
	private GameObject NewObject(string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = transform;
		return go;
	}

	private SoundEffect NewEffect(string name)
	{
		return NewObject(name).AddComponent<SoundEffect>();
	}
}
