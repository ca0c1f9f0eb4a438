/*
 * Writes fog colour, base, height, texture and UV scale into global shader values, in Awake when
 * onAwake is set and in Start otherwise.
 */
using UnityEngine;

public class SetupFog : MonoBehaviour
{
		public Color fogColor = Color.white;
		public float fogBase = -10.0f;
		public float fogHeight = 1.0f;
		public Texture fogTexture;
		public float fogUVMul = 1.0f;

		public bool onAwake;

		public virtual void Awake ()
		{
				if (onAwake)
						Setup ();
		}

		public virtual void Start ()
		{
				if (!onAwake)
						Setup ();
		}

		public virtual void Setup ()
		{
				// With fogUVMul 1 the UV scale is 0.008; the 1.3 multiplier is fixed.
				Shader.SetGlobalFloat ("_FogUV", 0.008f * fogUVMul);
				Shader.SetGlobalFloat ("_FogMul", 1.3f);
				Shader.SetGlobalColor ("_ColorFog", fogColor);
				Shader.SetGlobalFloat ("_FogBase", fogBase);
				Shader.SetGlobalFloat ("_FogHeight", fogHeight);
				Shader.SetGlobalTexture ("_FogTexture", fogTexture);
		}
}
