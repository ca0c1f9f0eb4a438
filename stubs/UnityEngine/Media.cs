// Engine stand-in for text, sound and animation: plain data holders. TextMesh keeps its text;
// AudioSource "plays" a clip for the clip's length on the host's clock (nothing is heard);
// Animation keeps named states and which one plays.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FontStyle { Normal, Bold }
	public enum WrapMode { Loop = 2, ClampForever = 8 }

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public FontStyle fontStyle;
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
		public bool loop;
		[System.NonSerialized] float startedAt = -1f;
		public bool isPlaying
		{
			get { return startedAt >= 0f && clip != null && (loop || Time.time - startedAt < clip.length); }
		}
		public void Play() { startedAt = Time.time; }
		public void Stop() { startedAt = -1f; }
	}

	public class AnimationClip : Object { public float length = 1f; }

	public class AnimationState
	{
		public float speed = 1f;
		public float time;
		public WrapMode wrapMode;
		public AnimationClip clip;
		public float length { get { return clip != null ? clip.length : 1f; } }
	}

	public class Animation : Behaviour
	{
		[System.NonSerialized] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		[System.NonSerialized] string playing;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if(!states.TryGetValue(name, out s)) states[name] = s = new AnimationState();
				return s;
			}
		}
		public bool Play(string name) { playing = name; this[name].time = 0f; return true; }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		/// <summary>Not Unity's: the name of the state last played, for the host to read.</summary>
		public string current { get { return playing; } }
	}
}
