using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Merges the meshes of the children into this object's own MeshFilter, so that a chunk of
/// scenery is drawn as one mesh. ForestBuilder sends MergeMeshNow and destroys the children
/// right after.
/// </summary>
[System.Serializable]
public class MergeMesh : MonoBehaviour
{
	/// <summary>
	/// Builds one mesh of every child MeshFilter's mesh, its vertices and normals carried into
	/// this object's space, and gives this object's renderer the first child material when it
	/// has none.
	/// </summary>
	public virtual void MergeMeshNow()
	{
		MeshFilter own = (MeshFilter)GetComponent(typeof(MeshFilter));
		if (!own)
			own = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));
		Renderer ownRenderer = (Renderer)GetComponent(typeof(Renderer));

		List<Vector3> vertices = new List<Vector3>();
		List<Vector3> normals = new List<Vector3>();
		List<Vector2> uv = new List<Vector2>();
		List<int> triangles = new List<int>();
		Material material = null;

		foreach (Component c in GetComponentsInChildren(typeof(MeshFilter), true))
		{
			MeshFilter mf = (MeshFilter)c;
			if (mf == own || !mf.sharedMesh)
				continue;
			Mesh m = mf.sharedMesh;
			Transform ct = mf.transform;
			int first = vertices.Count;
			for (int i = 0; i < m.vertices.Length; i++)
			{
				vertices.Add(transform.InverseTransformPoint(ct.TransformPoint(m.vertices[i])));
				normals.Add(i < m.normals.Length ? transform.InverseTransformDirection(ct.TransformDirection(m.normals[i])) : Vector3.up);
				uv.Add(i < m.uv.Length ? m.uv[i] : Vector2.zero);
			}
			foreach (int index in m.triangles)
				triangles.Add(first + index);
			Renderer r = (Renderer)mf.GetComponent(typeof(Renderer));
			if (!material && r)
				material = r.sharedMaterial;
		}

		Mesh merged = new Mesh();
		merged.name = "Merged";
		merged.vertices = vertices.ToArray();
		merged.normals = normals.ToArray();
		merged.uv = uv.ToArray();
		merged.triangles = triangles.ToArray();
		own.mesh = merged;
		if (ownRenderer && !ownRenderer.sharedMaterial)
			ownRenderer.sharedMaterial = material;
	}
}
