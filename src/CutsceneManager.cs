using System.Collections;
using UnityEngine;

/// <summary>
/// Plays a mission's cutscenes. The cutscenes are objects of the scene, by id, hidden until they
/// play. SetCutscene shows cutscene id, plays its animation name and the voice-over clip, and
/// hides it again when the longer of the two ends; meanwhile IsPlaying is true and the turn
/// cannot be ended. A new cutscene cuts the one playing.
/// </summary>
[System.Serializable]
public class CutsceneManager : MonoBehaviour
{
	public GameObject[] cutscenes;

	[System.NonSerialized]
	public static CutsceneManager instance;
	bool playing;
	GameObject current;

	public virtual void Awake()
	{
		instance = this;
		if (cutscenes != null)
			foreach (GameObject cs in cutscenes)
				if (cs) cs.SetActive(false);
	}

	public virtual void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public static bool HasInstance()
	{
		return instance;
	}

	public static bool IsPlaying()
	{
		return instance && instance.playing;
	}

	public virtual void SetCutscene(int id, string name, AudioClip clip)
	{
		StopAllCoroutines();
		if (current)
			current.SetActive(false);
		StartCoroutine(Play(id, name, clip));
	}

	IEnumerator Play(int id, string name, AudioClip clip)
	{
		playing = true;
		current = (cutscenes != null && id >= 0 && id < cutscenes.Length) ? cutscenes[id] : null;
		if (!current)
			Debug.LogError("CutsceneManager: no cutscene " + id);
		float length = 0;
		if (current)
		{
			current.SetActive(true);
			Animation anim = (Animation)current.GetComponent(typeof(Animation));
			if (anim && !string.IsNullOrEmpty(name))
			{
				anim.Play(name);
				length = anim[name].length;
			}
		}
		if (clip)
		{
			VoiceManager.PlayClip(clip);
			length = Mathf.Max(length, clip.length);
		}
		yield return new WaitForSeconds(length);
		if (current)
			current.SetActive(false);
		current = null;
		playing = false;
	}
}
