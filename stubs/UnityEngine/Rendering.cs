// Engine stand-in for rendering: plain data holders, nothing is drawn. Renderer (with Unity's
// per-renderer material copy on `material`), Material and Shader properties (global ones kept),
// Texture/Texture2D with readable pixels, RenderTexture, Camera, Light, RenderSettings, Mesh (with
// sub-meshes, one a material of its renderer) and MeshFilter, colliders and Gizmos.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear }
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3 }

	public class Shader : Object
	{
		internal static readonly Dictionary<string, object> globals = new Dictionary<string, object>();
		public static void SetGlobalFloat(string property, float value) { globals[property] = value; }
		public static void SetGlobalColor(string property, Color value) { globals[property] = value; }
		public static void SetGlobalTexture(string property, Texture value) { globals[property] = value; }
		public static float GetGlobalFloat(string property) { object v; return globals.TryGetValue(property, out v) && v is float ? (float)v : 0f; }
		public static Color GetGlobalColor(string property) { object v; return globals.TryGetValue(property, out v) && v is Color ? (Color)v : new Color(0f, 0f, 0f, 0f); }
	}

	public class Material : Object
	{
		Dictionary<string, object> properties = new Dictionary<string, object>();
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; properties = new Dictionary<string, object>(source.properties); name = source.name; }
		internal override Object CloneAsset() { return new Material(this) { name = name + "(Clone)" }; }

		T Get<T>(string p, T otherwise) { object v; return properties.TryGetValue(p, out v) && v is T ? (T)v : otherwise; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string p, Color v) { properties[p] = v; }
		public Color GetColor(string p) { return Get(p, Color.white); }
		public void SetFloat(string p, float v) { properties[p] = v; }
		public float GetFloat(string p) { return Get(p, 0f); }
		public void SetTexture(string p, Texture v) { properties[p] = v; }
		public Texture GetTexture(string p) { return Get<Texture>(p, null); }
		public void SetTextureOffset(string p, Vector2 v) { properties[p + "_Offset"] = v; }
		public Vector2 GetTextureOffset(string p) { return Get(p + "_Offset", Vector2.zero); }
	}

	public class Texture : Object
	{
		protected int w, h;
		public FilterMode filterMode = FilterMode.Bilinear;
		public virtual int width { get { return w; } }
		public virtual int height { get { return h; } }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { w = width; h = height; pixels = new Color[width * height]; }
		/// <summary>
		/// Coordinates outside the texture are always clamped to the edge here, whatever the wrap
		/// mode. Unity wraps them when the texture's wrap mode is Repeat.
		/// </summary>
		public Color GetPixel(int x, int y) { x = Mathf.Clamp(x, 0, w - 1); y = Mathf.Clamp(y, 0, h - 1); return pixels[y * w + x]; }
		public void SetPixel(int x, int y, Color c) { if(x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = c; }
	}

	public class RenderTexture : Texture
	{
		public bool released;
		/// <summary>
		/// The depth argument is ignored in this stub. Unity keeps it as the texture's depth-buffer
		/// size.
		/// </summary>
		public RenderTexture(int width, int height, int depth) { w = width; h = height; }
		public void Release() { released = true; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		[System.NonSerialized] bool ownMaterial;
		Material[] moreMaterials = new Material[0];
		/// <summary>One material a sub-mesh: sharedMaterial is the first.</summary>
		public Material[] sharedMaterials
		{
			get { Material[] all = new Material[moreMaterials.Length + 1]; all[0] = sharedMaterial; moreMaterials.CopyTo(all, 1); return all; }
			set { sharedMaterial = value.Length > 0 ? value[0] : null; ownMaterial = false; moreMaterials = value.Skip(1).ToArray(); }
		}
		public Material material
		{
			get
			{
				if(!ownMaterial && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); ownMaterial = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; ownMaterial = false; }
		}
		public Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				Bounds b = f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
				// Only the centre is moved and the size scaled; rotation is ignored, so a turned
				// object keeps its unrotated box. Unity returns the world axis-aligned box around
				// the rotated mesh.
				return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, transform.lossyScale));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		public RenderTexture targetTexture;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		/// <summary>A ray from the camera along its view; the point is not projected (picking answers with the host's object, Physics.cs).</summary>
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(transform.position, transform.forward); }
		public static Camera main { get { foreach(Camera c in Object.FindObjectsOfType<Camera>()) if(c.CompareTag("MainCamera")) return c; return null; } }
	}

	public class Light : Behaviour { }

	public static class RenderSettings
	{
		public static Color ambientLight = Color.gray;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector4[] tangents = new Vector4[0];
		public Vector2[] uv = new Vector2[0];
		public Vector2[] uv2 = new Vector2[0];
		public Color[] colors = new Color[0];
		int[][] subMeshes = { new int[0] };
		/// <summary>Every sub-mesh's triangles in turn; setting them makes one sub-mesh.</summary>
		public int[] triangles { get { return subMeshes.SelectMany(t => t).ToArray(); } set { subMeshes = new[] { value }; } }
		public int subMeshCount
		{
			get { return subMeshes.Length; }
			set { int n = subMeshes.Length; System.Array.Resize(ref subMeshes, value); for(int i = n; i < value; i++) subMeshes[i] = new int[0]; }
		}
		public void SetTriangles(List<int> t, int submesh) { subMeshes[submesh] = t.ToArray(); }
		public int[] GetTriangles(int submesh) { return subMeshes[submesh]; }
		public int vertexCount { get { return vertices.Length; } }
		// Bounds set by the game hold until Clear; else they follow the vertices.
		[System.NonSerialized] Bounds? setBounds;
		public Bounds bounds
		{
			set { setBounds = value; }
			get
			{
				if(setBounds.HasValue) return setBounds.Value;
				if(vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
				Bounds b = new Bounds(vertices[0], Vector3.zero);
				foreach(Vector3 v in vertices) b.Encapsulate(v);
				return b;
			}
		}
		public void Clear()
		{
			setBounds = null;
			vertices = new Vector3[0]; normals = new Vector3[0]; tangents = new Vector4[0];
			uv = new Vector2[0]; uv2 = new Vector2[0]; colors = new Color[0]; triangles = new int[0];
		}
		/// <summary>Each vertex's normal is the normalised sum of the faces around it.</summary>
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[vertices.Length];
			for(int i = 0; i + 2 < triangles.Length; i += 3)
			{
				Vector3 a = vertices[triangles[i]], b = vertices[triangles[i + 1]], c = vertices[triangles[i + 2]];
				Vector3 face = Vector3.Cross(b - a, c - a);
				n[triangles[i]] += face; n[triangles[i + 1]] += face; n[triangles[i + 2]] += face;
			}
			for(int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normals = n;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// This getter returns the shared mesh itself, so an edit reaches every filter that shares
		/// it. Unity copies the mesh on first access.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Collider : Component { public bool enabled = true; }
	public class BoxCollider : Collider { }
	public class MeshCollider : Collider { }

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawSphere(Vector3 center, float radius) { }
	}
}
