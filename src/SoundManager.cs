using UnityEngine;

/// <summary>
/// Sound effects. Each sound plays on its own AudioSource on a small object at the given place,
/// removed when the sound ends; a looped sound follows its object until it is stopped or faded
/// out. The clip of a sound is the asset "SOUNDS/&lt;eSoundFX name&gt;", else a blank one-second clip
/// (nothing is heard in this build). eSoundFX.none and negative values (muted steps) play nothing.
/// </summary>
public static class SoundManager
{
	public static void Play(eSoundFX fx, GameObject at)
	{
		if (!at)
			return;
		Create(fx, at.transform.position, null, false);
	}

	public static void Play(eSoundFX fx, Vector3 at)
	{
		Create(fx, at, null, false);
	}

	public static AudioSource PlayLooped(eSoundFX fx, GameObject at)
	{
		if (!at)
			return null;
		return Create(fx, at.transform.position, at.transform, true);
	}

	public static void FadeOut(AudioSource source, float time)
	{
		FadeOutDelayed(source, time, 0);
	}

	public static void FadeOutDelayed(AudioSource source, float time, float delay)
	{
		if (!source)
			return;
		Sound sound = (Sound)source.GetComponent(typeof(Sound));
		if (sound)
			sound.FadeOut(time, delay);
		else
			source.Stop();
	}

	public static AudioClip GetClip(eSoundFX fx)
	{
		AudioClip clip = Resources.Load("SOUNDS/" + fx) as AudioClip;
		if (!clip)
			clip = AudioClip.Create(fx.ToString(), 44100, 1, 44100, false);
		return clip;
	}

	static AudioSource Create(eSoundFX fx, Vector3 pos, Transform follow, bool loop)
	{
		if ((int)fx <= 0)
			return null;
		GameObject go = new GameObject("Sound " + fx);
		go.transform.position = pos;
		AudioSource source = (AudioSource)go.AddComponent(typeof(AudioSource));
		source.clip = GetClip(fx);
		source.loop = loop;
		Sound sound = (Sound)go.AddComponent(typeof(Sound));
		sound.Follow(follow);
		source.Play();
		return source;
	}

	/// <summary>Keeps a sound's object: follows, fades out and removes it when the sound ends.</summary>
	public class Sound : MonoBehaviour
	{
		Transform follow;
		bool following;
		float fadeStart = -1;
		float fadeTime;
		float fadeVolume;

		public void Follow(Transform target)
		{
			follow = target;
			following = target;
		}

		public void FadeOut(float time, float delay)
		{
			AudioSource source = (AudioSource)GetComponent(typeof(AudioSource));
			fadeStart = Time.time + delay;
			fadeTime = time;
			fadeVolume = source ? source.volume : 1;
		}

		public virtual void Update()
		{
			AudioSource source = (AudioSource)GetComponent(typeof(AudioSource));
			if (!source || !source.isPlaying || (following && !follow))
			{
				Destroy(gameObject);
				return;
			}
			if (following)
				transform.position = follow.position;
			if (fadeStart >= 0 && Time.time >= fadeStart)
			{
				float progress = fadeTime > 0 ? (Time.time - fadeStart) / fadeTime : 1;
				if (progress >= 1)
				{
					source.Stop();
					Destroy(gameObject);
				}
				else
					source.volume = fadeVolume * (1 - progress);
			}
		}
	}
}
