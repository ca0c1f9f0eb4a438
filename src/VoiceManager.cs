using System.Collections;
using UnityEngine;

/// <summary>
/// Voices. A unit speaks (select, move, attack, hit, death…) with the voice of its race and voice
/// profile, the asset "VOICES/&lt;race&gt;_&lt;voiceProfileNum&gt;_&lt;eVO name&gt;" or else a blank
/// one-second clip; one unit voice at a time, a new one cuts the last; profile 0 is mute.
/// PlayClip plays a mission's voice-over (dialogues, narration), which mutes the music while it
/// plays (IsPlayingMutingClip; MusicManager ducks). Both play on AudioSources of one object of
/// the current scene; nothing is heard in this build.
/// </summary>
public static class VoiceManager
{
	[System.NonSerialized]
	static Speaker speaker;

	public static void Play(Unit unit, eVO vo)
	{
		if (!unit || unit.voiceProfileNum <= 0)
			return;
		GetSpeaker().PlayVoice(GetClip(unit.race, unit.voiceProfileNum, vo));
	}

	public static void PlayDelayed(Unit unit, eVO vo, float delay)
	{
		if (!unit || unit.voiceProfileNum <= 0)
			return;
		Speaker s = GetSpeaker();
		s.StartCoroutine(s.PlayVoiceDelayed(GetClip(unit.race, unit.voiceProfileNum, vo), delay));
	}

	public static void PlayClip(AudioClip clip)
	{
		if (!clip)
			return;
		GetSpeaker().PlayMuting(clip);
	}

	public static bool IsPlayingMutingClip()
	{
		return speaker && speaker.muting && speaker.muting.isPlaying;
	}

	public static AudioClip GetClip(eRace race, int profile, eVO vo)
	{
		string path = "VOICES/" + race + "_" + profile + "_" + vo;
		AudioClip clip = Resources.Load(path) as AudioClip;
		if (!clip)
			clip = AudioClip.Create(path, 44100, 1, 44100, false);
		return clip;
	}

	static Speaker GetSpeaker()
	{
		if (!speaker)
		{
			GameObject go = new GameObject("VoiceManager");
			speaker = (Speaker)go.AddComponent(typeof(Speaker));
			speaker.voice = (AudioSource)go.AddComponent(typeof(AudioSource));
			speaker.muting = (AudioSource)go.AddComponent(typeof(AudioSource));
		}
		return speaker;
	}

	/// <summary>The object the voices play on; it goes with its scene.</summary>
	public class Speaker : MonoBehaviour
	{
		public AudioSource voice;
		public AudioSource muting;

		public void PlayVoice(AudioClip clip)
		{
			voice.Stop();
			voice.clip = clip;
			voice.Play();
		}

		public IEnumerator PlayVoiceDelayed(AudioClip clip, float delay)
		{
			yield return new WaitForSeconds(delay);
			PlayVoice(clip);
		}

		public void PlayMuting(AudioClip clip)
		{
			muting.Stop();
			muting.clip = clip;
			muting.Play();
		}
	}
}
