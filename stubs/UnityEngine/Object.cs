// Engine stand-in for UnityEngine.Object: a name, Unity's null semantics (a destroyed object
// compares equal to null and is false as a bool), Instantiate, Destroy, DontDestroyOnLoad and the
// FindObjectsOfType queries. The work is done by the player loop in Loop.cs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";
		static int nextId = 1;
		int id = nextId++;

		public virtual string name { get { return objectName; } set { objectName = value; } }
		/// <summary>Instantiate of an asset that is not a GameObject (a Material, a Mesh): a copy of its fields.</summary>
		internal virtual Object CloneAsset() { Object copy = (Object)MemberwiseClone(); copy.id = nextId++; copy.name = name + "(Clone)"; return copy; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object other) { if(other != null && !(other is Object)) return false; return this == (Object)other; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if(an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Loop.Clone(original, null, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Loop.Clone(original, position, rotation, null); }

		public static void Destroy(Object obj) { Loop.Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Loop.Destroy(obj, t); }
		public static void DontDestroyOnLoad(Object target) { Loop.KeepOnLoad(target); }

		public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
		/// <summary>Live objects of the type in the loaded scenes; inactive ones and assets are left out. The array's element type is the asked type.</summary>
		public static Object[] FindObjectsOfType(Type type) { return Loop.Find(type, false); }
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
