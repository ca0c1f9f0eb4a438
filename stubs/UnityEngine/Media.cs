// Engine stand-in for text, sound and animation: plain data holders. TextMesh keeps its text;
// AudioSource "plays" a clip for the clip's length on the host's clock (nothing is heard);
// Animation keeps named states and which one plays.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public FontStyle fontStyle;
		public int fontSize;
		public float characterSize = 1f;
	}

	public class AudioClip : Object
	{
		public float length = 1f;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
		internal static AudioClip Blank(string name) { return new AudioClip { name = name }; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		[System.NonSerialized] float startedAt = -1f;
		public bool isPlaying
		{
			get { return startedAt >= 0f && clip != null && (loop || Time.time - startedAt < clip.length); }
		}
		public float time { get { return isPlaying ? (Time.time - startedAt) % clip.length : 0f; } }
		public void Play() { startedAt = Time.time; }
		public void PlayOneShot(AudioClip c) { }
		public void Stop() { startedAt = -1f; }
		public void Pause() { startedAt = -1f; }
	}

	public class AnimationClip : Object { public float length = 1f; }

	public class AnimationState
	{
		public string name;
		public float speed = 1f;
		public float time;
		public float weight;
		public bool enabled;
		public WrapMode wrapMode;
		public AnimationClip clip;
		public float length { get { return clip != null ? clip.length : 1f; } }
	}

	public class Animation : Behaviour
	{
		[System.NonSerialized] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		[System.NonSerialized] string playing;
		public AnimationClip clip;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if(!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name };
				return s;
			}
		}
		public void AddClip(AnimationClip c, string name) { this[name].clip = c; }
		public bool Play() { return playing != null && Play(playing); }
		public bool Play(string name) { playing = name; this[name].time = 0f; return true; }
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void Stop() { playing = null; }
		public bool IsPlaying(string name) { return playing == name; }
		public bool isPlaying { get { return playing != null; } }
		/// <summary>Not Unity's: the name of the state last played, for the host to read.</summary>
		public string current { get { return playing; } }
	}
}
