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
	/// this object's space, with one sub-mesh for each distinct child material, and gives this
	/// object's renderer those materials in that order.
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
		List<List<int>> triangles = new List<List<int>>();
		List<Material> materials = new List<Material>();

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
			Renderer r = (Renderer)mf.GetComponent(typeof(Renderer));
			for (int s = 0; s < m.subMeshCount; s++)
			{
				Material material = r ? r.sharedMaterials[s] : null;
				int sub = materials.IndexOf(material);
				if (sub < 0)
				{
					sub = materials.Count;
					materials.Add(material);
					triangles.Add(new List<int>());
				}
				foreach (int index in m.GetTriangles(s))
					triangles[sub].Add(first + index);
			}
		}

		Mesh merged = new Mesh();
		merged.name = "Merged";
		merged.vertices = vertices.ToArray();
		merged.normals = normals.ToArray();
		merged.uv = uv.ToArray();
		merged.subMeshCount = triangles.Count;
		for (int s = 0; s < triangles.Count; s++)
			merged.SetTriangles(triangles[s], s);
		own.mesh = merged;
		if (ownRenderer)
			ownRenderer.sharedMaterials = materials.ToArray();
	}
}
