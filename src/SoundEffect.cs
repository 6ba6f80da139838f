/*
 * Plays one clip on a throwaway object and destroys it afterwards. Voice clips use the Voice
 * toggle and VoiceOn level, and others use Sound and SoundOn; volume is set at start and re-read
 * every frame so setting changes apply mid-play.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundEffect : MonoBehaviour
{
    private bool isVoice;

    void Update()
    {
        if (isVoice)
        {
            audio.volume = SingletonMonoBehaviour<UserDataManager>.Instance.User.Voice ? SingletonMonoBehaviour<UserDataManager>.Instance.User.VoiceOn : 0.0f;
        }
        else
        {
            audio.volume = SingletonMonoBehaviour<UserDataManager>.Instance.User.Sound ? SingletonMonoBehaviour<UserDataManager>.Instance.User.SoundOn : 0.0f;
        }
    }

    public void SetInfo(AudioClip clip, bool isVoice = false)
    {
        this.isVoice = isVoice;
        if (isVoice)
        {
            audio.volume = SingletonMonoBehaviour<UserDataManager>.Instance.User.Voice ? SingletonMonoBehaviour<UserDataManager>.Instance.User.VoiceOn : 0.0f;
        }
        else
        {
            audio.volume = SingletonMonoBehaviour<UserDataManager>.Instance.User.Sound ? SingletonMonoBehaviour<UserDataManager>.Instance.User.SoundOn : 0.0f;
        }

        if (clip != null)
        {
            audio.clip = clip;
            audio.Play();
            // Destruction waits 0.1 s past the clip length, so a 2 s clip's object is destroyed at
            // 2.1 s.
            Destroy(gameObject, clip.length + 0.1f);
        }
        else
        {
            // With no clip, the object is removed at once.
            Destroy(gameObject);
        }
    }
}
