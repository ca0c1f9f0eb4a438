// Engine stand-in for picking: Ray, RaycastHit, Physics.Raycast and LayerMask. Nothing is
// simulated: a raycast hits the object the host set under the pointer (Input.pointerObject) when
// that object is active, its layer is in the mask and it has no disabled Collider; the ray's
// geometry is not looked at. LayerMask stands in for the project's layer table: Unity's built-in
// layers, the game's own (FightManager puts clickable markers on layer 9, "hex"), and each other
// name gets the next free layer when first asked for.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction) { }
	}

	public struct RaycastHit
	{
		public Transform transform;
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit();
			GameObject go = Input.pointerObject;
			if(go == null || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) return false;
			Collider c = go.GetComponent<Collider>();
			if(c != null && !c.enabled) return false;
			hit.transform = go.transform;
			return true;
		}
	}

	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "unit", "hex", "ground" };

		public static int NameToLayer(string layerName)
		{
			int i = names.IndexOf(layerName);
			if(i >= 0 && layerName.Length > 0) return i;
			if(names.Count >= 32 || string.IsNullOrEmpty(layerName)) return -1;
			names.Add(layerName);
			return names.Count - 1;
		}
	}
}
