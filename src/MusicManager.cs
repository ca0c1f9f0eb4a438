/*
 * Plays one persistent background-music track at a time, choosing a different random clip from
 * songs whenever the current one ends or its play time runs out. Awake keeps only the first
 * instance across scene loads and destroys any later copy. Start plays the first song and then
 * runs Idle, which every 0.05 s does several things. It follows the music slider, lowers the
 * volume while a muting voice clip plays, and fades tracks in and out through volMul.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class MusicManager : MonoBehaviour {

	public AudioClip[] songs;
	int songNum;
	
	AudioSource audioSource;

	static MusicManager instance;
	public static float mutingClipVolume = 0.25f;
	
	public virtual void  Awake (){
		if (instance != null){
			Destroy(gameObject);
			return;
		}
		else{
			instance = this;
			GameObject.DontDestroyOnLoad(gameObject);
			songNum = 0;
			audioSource = GetComponent<AudioSource>();
		}
	}
	
	public virtual void  Start (){
		Play();
		StartCoroutine(Idle());
	}
	
	public virtual void  PlayNext (){
		int lastSong = songNum;
		// Redraws until the index changes; with a single song the loop is skipped and the same
		// clip replays.
		while (lastSong == songNum && songs.Length > 1){
			songNum = Random.Range(0, songs.Length);
		}
		Play();
	}
	
	public virtual void  Play (){
		audioSource.Stop();
		audioSource.clip = songs[songNum];
		audioSource.Play();
	}
	
	int index;
	int currentSong = 0;
	public float volMul;
	public bool fadeIn = true;
	public bool fadeOut;
	public int playTime = 180;
	bool mutingClip;
	
	public virtual IEnumerator  Idle (){
		float vol = MUI_data.GetFloat(eSlider.MusicSlider);
		float time = Time.time + playTime;
		audioSource.volume = vol*volMul;
		while(true){
			float volNew = MUI_data.GetFloat(eSlider.MusicSlider);
			// While a muting voice clip plays, the volume is capped at mutingClipVolume (0.25 by
			// default).
			if (VoiceManager.IsPlayingMutingClip() && volNew > mutingClipVolume){
				mutingClip = true;
				volNew = mutingClipVolume;
			}
			else if (mutingClip){
				// After ducking, volume climbs back by half the frame's deltaTime per pass, since
				// vol takes the raised value below; mutingClip clears once vol reaches the slider
				// value.
				if (vol < volNew) volNew = Mathf.Min(vol + Time.deltaTime * 0.5f, volNew);
				else mutingClip = false;
			}
			if (volNew > 0.1f){
				if (!audioSource.isPlaying) {
					PlayNext();
					fadeIn = true;
					volMul = 0;
					time = Time.time + playTime;
				}
				if (fadeOut){
					if (volMul > 0){
						// Each 0.05 s pass moves volMul by 0.01, so a full fade from 1 to 0 takes
						// about 100 passes, roughly 5 seconds.
						volMul -= 0.01f;
						audioSource.volume = vol*volMul;
					}
					else{
						fadeIn = true;
						fadeOut = false;
						PlayNext();
					}
				}else if (fadeIn){
					if (volMul < 1){
						volMul += 0.01f;
						audioSource.volume = vol*volMul;
					}else fadeIn = false;
				}
				else{
					// Once playTime seconds (180 by default) have passed since the song started, a
					// fade-out begins, and its end triggers PlayNext.
					if (time < Time.time){
						fadeOut = true;
						fadeIn = false;
						time = Time.time + playTime;
					}
				}
				
				if (vol != volNew){
					vol = volNew;
					audioSource.volume = vol*volMul;
				}
			}else{
				// A slider value of exactly 0.1 matches neither branch, so playback is left as it
				// is.
				if (volNew < 0.1f &&audioSource.isPlaying){
					audioSource.Stop();
				}
			}
			yield return new WaitForSeconds( 0.05f);
		}
	}
}
