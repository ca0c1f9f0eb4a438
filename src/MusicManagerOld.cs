/*
 * Plays layered phrase-based music built from two text assets. Each '#'-separated block becomes a
 * Song, which holds a name and a list of phrase indexes, or a Phrase, which holds a name, a step
 * time and rows of clip ids. Playing a song steps through its phrases in turn, and the song loops
 * back to its first phrase after the last. Each step starts the clip named for that step in the
 * percussion row and each addon row, using free AudioSources. It then schedules the next step with
 * Invoke after loopTime. Idle polls the music slider every 0.3 s to set volume and to stop or
 * resume playback.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Song {
	public string name;
	public int[] phrases;
	
	public virtual void  Initialize (string text){
		text = text.Replace("\r",string.Empty);
		string[] stringSplit = text.Split("\n"[0]);
		name = stringSplit[0];
		stringSplit[1] = stringSplit[1].Replace(" ",string.Empty);
		
		string[] splittedStrings = stringSplit[1].Split(","[0]);
		phrases = new int[splittedStrings.Length];
		for (int i=0;i<splittedStrings.Length;i++){
			phrases[i] = int.Parse(splittedStrings[i]);;
		}
	}
}
[System.Serializable]
public class Phrase {
	public string name;
	
	public string[] percussion;
	public string[] addon1;
	public string[] addon2;
	public string[] addon3;
	
	public float loopTime = 13.714f;//(60/beats per min)*2*16
	
	public virtual void  Initialize (string text){
		text = text.Replace("\r",string.Empty);
		string[] stringSplit = text.Split("\n"[0]);
		name = stringSplit[0];
		Debug.Log("Loadng phrase: "+name);
		
		// Invariant culture makes "13.714" parse the same in every locale; this value replaces the
		// default.
		loopTime = float.Parse(stringSplit[1], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);

		stringSplit[2] = stringSplit[2].Replace(" ",string.Empty);
		percussion = stringSplit[2].Split(","[0]);
		// An addon row is read only if another line follows it in the block and it has more than
		// one character; otherwise it stays null and PlayPhrase skips it.
		if (stringSplit.Length >4 && stringSplit[3].Length>1){
			stringSplit[3] = stringSplit[3].Replace(" ",string.Empty);
			addon1 = stringSplit[3].Split(","[0]);
			// Lengths must match because PlayPhrase indexes every addon row with the percussion
			// step index.
			if (addon1.Length != percussion.Length) Debug.LogError("Not matching percussion and Addon1 length in phrase: "+name);
		}
		if (stringSplit.Length >5 && stringSplit[4].Length>1){
			stringSplit[4] = stringSplit[4].Replace(" ",string.Empty);
			addon2 = stringSplit[4].Split(","[0]);
			if (addon2.Length != percussion.Length) Debug.LogError("Not matching percussion and Addon2 length in phrase: "+name);
		}
		if (stringSplit.Length >6 && stringSplit[5].Length>1){
			stringSplit[5] = stringSplit[5].Replace(" ",string.Empty);
			addon3 = stringSplit[5].Split(","[0]);
			if (addon3.Length != percussion.Length) Debug.LogError("Not matching percussion and Addon3 length in phrase: "+name);
		}
	}
}

[System.Serializable]
public class MusicManagerOld : MonoBehaviour {
	public string playingNow = string.Empty;
	public int phraseIndex;
	public int playSongNum = -1;
	
	Phrase[] phrases;
	Song[] songs;
	public AudioSource[] audios;
	public TextAsset songsFile;
	public TextAsset phrasesFile;
	Phrase phrase;
	Song song;
	ClipData[] clips;

	int clipsNum;
	bool playing = false;
	
	static MusicManagerOld instance;
	
	public virtual void  Awake (){
		if (instance != null){
			Destroy(gameObject);
			return;
		}
		else{
			instance = this;
			GameObject.DontDestroyOnLoad(gameObject);
			// Clip cache of 64 entries; once it is full, GetClip still loads and returns clips but
			// stops caching them.
			clips = new ClipData[64];
			clipsNum = 0;
		
			LoadPhrasesFromFile();
			LoadSongsFromFile();
		}
	}
	
	public virtual void  Start (){
		MUI_data.Set(2, true);
		// The slider is forced to full before Idle first reads it, so Idle starts in its playing
		// branch.
		MUI_data.SetFloat(eSlider.MusicSlider, 1);
		Play();
		StartCoroutine(Idle());
	}
	
	public virtual void  LoadSongsFromFile (){
		// Text before the first '#' is dropped, so "#A\n0,1#B\n2" yields two songs.
		string[] stringSplit = songsFile.text.Split("#"[0]);
		songs = new Song[stringSplit.Length-1];
		for (int i=0;i<songs.Length;i++){
			songs[i] = new Song();
			songs[i].Initialize(stringSplit[i+1]);
		}
	}
	
	public virtual void  LoadPhrasesFromFile (){
		string[] stringSplit = phrasesFile.text.Split("#"[0]);
		phrases = new Phrase[stringSplit.Length-1];
		for (int i=0;i<phrases.Length;i++){
			phrases[i] = new Phrase();	
			phrases[i].Initialize(stringSplit[i+1]);
		}
	}
	
	public virtual void  Play (){
		// playSongNum is the song set to play; cleared first so Play(int) does not take it as already playing.
		int songIndex = playSongNum;
		playSongNum = -1;
		if (songIndex >= 0) Play(songIndex);
	}
	
	public static void  PlaySong (int songIndex){
		if (!instance) return;
		instance.Play(songIndex);
	}
	
	public virtual void  Play (int songIndex){
		if (playSongNum == songIndex)return;
		print("Play song: "+songIndex);
		playSongNum = songIndex;
		Stop();
		currentSong = songIndex;
		song = songs[songIndex];
		PlayFirstPhrase();
	}
	
	public virtual void  PlayFirstPhrase (){
		phraseIndex = 0;
		phrase = phrases[song.phrases[phraseIndex]];
		PlayCurrent();
	}
	
	public virtual void  PlayNextPhrase (){
		phraseIndex++;
		// Wraps around: with 3 phrases, index 2 becomes 3 % 3 = 0, so the song loops.
		phraseIndex = phraseIndex%song.phrases.Length;
		phrase = phrases[song.phrases[phraseIndex]];
		PlayCurrent();
	}
	
	public virtual void  PlayCurrent (){
		CancelInvoke();
		// PlayPhrase increments before reading, so starting at -1 makes the first step read index
		// 0.
		index = -1;
		playing = true;
		PlayPhrase();
	}
	
	public virtual void  Stop (){
		foreach (AudioSource audio in instance.audios){
			if (audio) audio.Stop();
		}
		// A pending PlayPhrase or PlayNextPhrase is cancelled; Idle's PlayCurrent starts again.
		CancelInvoke();
		playing = false;
	}
	
	public virtual void  Resume (){
	}
	
	public virtual IEnumerator  Idle (){
		float vol = MUI_data.GetFloat(eSlider.MusicSlider);
		while(true){
			if (vol != MUI_data.GetFloat(eSlider.MusicSlider)){
				vol = MUI_data.GetFloat(eSlider.MusicSlider);
				foreach (AudioSource audio in instance.audios){
					if (audio) audio.volume = vol;
				}
			}
			// Volume below 0.1 stops playback, and volume above 0.1 restarts the current phrase
			// from its first step; exactly 0.1 changes nothing.
			if (MUI_data.GetFloat(eSlider.MusicSlider)<0.1f){
				if (playing) Stop();
			}else
			if (MUI_data.GetFloat(eSlider.MusicSlider)>0.1f){
				if (!playing) PlayCurrent();
			}
			yield return new WaitForSeconds( 0.3f);
		}
	}
	
	public virtual AudioSource GetFreeSource (){
		foreach (AudioSource audio in audios){
			// Returns the first idle source, or null when all are busy, in which case that step's
			// clip is not started.
			if (!audio.isPlaying) return audio;
		}
		return null;
	}
	
	int index;
	int currentSong = 0;
	public virtual void  PlayPhrase (){
		if (phrase != null && playing){
			index++;
		
			string id = phrase.percussion[index];
			
			AudioSource source =  GetFreeSource();
			// "x" marks a silent step; playingNow shows the step and ids, such as "3: kick snare".
			if (source &&id != "x"){
				playingNow = index+": "+id;
				source.clip = GetClip(id);
				source.Play();
		
			}
		
			if (phrase.addon1 != null){
				id = phrase.addon1[index];
				source =  GetFreeSource();
				if (source && id != "x"){
					playingNow = playingNow+" "+id;
					source.clip = GetClip(id);
					source.Play();
		
				}
			}
			
			if (phrase.addon2 != null){
				id = phrase.addon2[index];
				source =  GetFreeSource();
				if (source && id != "x"){
					playingNow = playingNow+" "+id;
					source.clip = GetClip(id);
					source.Play();
		
				}
			}
			
			if (phrase.addon3 != null){
				id = phrase.addon3[index];
				source =  GetFreeSource();
				if (source && id != "x"){
					playingNow = playingNow+" "+id;
					source.clip = GetClip(id);
					source.Play();
		
				}
			}
				
			// Steps are spaced loopTime apart, so a 4-step phrase with 13.714 s hands over to the
			// next phrase 54.856 s after its first step.
			if (index == phrase.percussion.Length-1){
				Invoke("PlayNextPhrase",phrase.loopTime);
			}else{
				Invoke("PlayPhrase",phrase.loopTime);
			}
		}
	}
	
	public virtual AudioClip GetClip (string id){
		int i;
		// Linear cache lookup; on a miss, i equals clipsNum, the next free slot.
		for (i=0;i<clipsNum;i++){
			if (clips[i].id == id) return clips[i].clip;
		}
		// Misses load from Resources/MUSIC/<id>, and a missing clip logs an error and returns
		// null.
		AudioClip tmpClip = Resources.Load("MUSIC/"+id) as AudioClip;
		if (tmpClip){
			if (i < clips.Length){
				clips[i] = new ClipData();
				clips[i].id = id;
				clips[i].clip = tmpClip;
				clipsNum++;
			}
			return tmpClip;
		}else{
			Debug.LogError("Clip Resources/MUSIC/"+id+"  NotFound");
			return null;
		}
		
	}
}
