/*
 * Scrolls a renderer's main texture sideways by a fixed step on a timer, wrapping the offset once
 * it passes 1. Start sets a small first offset and then starts the endless coroutine.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class OffsetTexture : MonoBehaviour
{
	public float step;
	public float time;

	public OffsetTexture()
	{
		this.step = 0.25f;
		this.time = 0.05f;
	}

	public void Start()
	{
		this.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0.0125f, 0f));
		this.StartCoroutine(this.Work());
	}

	public virtual IEnumerator Work()
	{
		float offset = UnityEngine.Random.Range(0, 4) * this.step;
		this.time *= UnityEngine.Random.Range(0.9f, 1.1f);
		Renderer r = this.GetComponent<Renderer>();
		while (true)
		{
			offset += this.step;
			// With step 0.25, an offset of 1.0 is kept and 1.25 wraps back to 0.25.
			if (!(offset <= 1f))
			{
				offset--;
			}
			r.material.SetTextureOffset("_MainTex", new Vector2(offset, 0f));
			yield return new WaitForSeconds(this.time);
		}
	}
}
