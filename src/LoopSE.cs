/*
 * Loops a sound effect while user sound is enabled, and destroys itself when sound is off.
 */
using UnityEngine;

public class LoopSE : MonoBehaviour {

	void Update(){
		if(!SingletonMonoBehaviour<UserDataManager>.Instance.User.Sound){
			Destroy(gameObject);
		}
	}

	public void SetInfo(AudioClip clip){
		if(!SingletonMonoBehaviour<UserDataManager>.Instance.User.Sound){
			Destroy(gameObject);
		}
		// Destroy takes effect at the end of the frame, so playback still starts here.
		audio.clip = clip;
		audio.volume = 0.25f;
		audio.Play ();
	}

	public void SetPitch(float pitch, float time){
		iTween.AudioTo (gameObject, iTween.Hash ("pitch", pitch, "time", time));
	}

}
