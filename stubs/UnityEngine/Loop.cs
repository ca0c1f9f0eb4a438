// Engine stand-in: the player loop. It keeps every live object, runs the lifecycle handlers found
// by name (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), coroutines, Invoke,
// SendMessage, Instantiate's cloning, Destroy at the end of the frame and scene loading, on a fixed
// time step that the host advances (StandIn.EngineHost).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Loop
	{
		internal static int assetMode;
		internal static int building;
		internal static bool inFrame;
		internal static float time, deltaTime = 0.02f;
		internal static int frameCount;
		internal static string activeScene = "";
		internal static string pendingScene;
		internal static AsyncOperation pendingSceneOp;
		internal static readonly Dictionary<string, System.Action> scenes = new Dictionary<string, System.Action>();

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> pendingAwake = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<AsyncOperation> asyncLoads = new List<AsyncOperation>();
		static readonly Dictionary<string, MethodInfo> handlers = new Dictionary<string, MethodInfo>();

		class Invocation { public MonoBehaviour target; public string method; public float at, repeat; }

		// ---- objects and components ----

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static Component Attach(GameObject go, Component c)
		{
			c.owner = go;
			go.components.Add(c);
			if(go.isAsset) return c;
			if(building > 0) pendingAwake.Add(c);
			else if(go.activeInHierarchy) Wake(c);
			return c;
		}

		internal static void BeginBuild() { building++; }
		internal static void EndBuild()
		{
			if(--building > 0) return;
			while(pendingAwake.Count > 0)
			{
				List<Component> now = new List<Component>(pendingAwake);
				pendingAwake.Clear();
				foreach(Component c in now) if(!c.destroyed && c.owner.activeInHierarchy) Wake(c);
			}
		}

		static void Wake(Component c)
		{
			if(c.awoken) return;
			c.awoken = true;
			Call(c, "Awake");
			Behaviour b = c as Behaviour;
			if(b != null && b.isEnabled && !c.destroyed && c.owner.activeInHierarchy) Call(c, "OnEnable");
		}

		static IEnumerable<GameObject> Tree(GameObject go)
		{
			yield return go;
			foreach(Transform child in go.transform.children.ToArray())
				foreach(GameObject g in Tree(child.gameObject)) yield return g;
		}

		internal static List<Component> LiveBehaviours(GameObject go)
		{
			List<Component> list = new List<Component>();
			if(go.isAsset) return list;
			foreach(GameObject g in Tree(go))
				if(g.activeInHierarchy) list.AddRange(g.components);
			return list;
		}

		internal static void ActivationChanged(List<Component> before, GameObject go)
		{
			List<Component> after = LiveBehaviours(go);
			foreach(Component c in before)
			{
				if(after.Contains(c) || c.destroyed) continue;
				Behaviour b = c as Behaviour;
				if(b != null && b.awoken && b.isEnabled) Call(c, "OnDisable");
				if(c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, null);
			}
			foreach(Component c in after)
			{
				if(before.Contains(c) || c.destroyed) continue;
				if(!c.awoken) { if(building > 0) pendingAwake.Add(c); else Wake(c); }
				else if(c is Behaviour && ((Behaviour)c).isEnabled) Call(c, "OnEnable");
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if(!b.awoken || b.destroyed || b.owner == null || !b.owner.activeInHierarchy) return;
			Call(b, b.isEnabled ? "OnEnable" : "OnDisable");
		}

		internal static void KeepOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if(go == null && target is Component) go = ((Component)target).gameObject;
			if(go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		// ---- handlers and messages ----

		static MethodInfo Handler(Type type, string name, int args, Type argType)
		{
			string key = type.FullName + ":" + name + ":" + args + ":" + argType;
			MethodInfo found;
			if(handlers.TryGetValue(key, out found)) return found;
			for(Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach(MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if(m.Name != name || m.GetParameters().Length != args || m.IsGenericMethod) continue;
					if(args == 1 && argType != null && !Accepts(m.GetParameters()[0].ParameterType, argType)) continue;
					found = m;
					break;
				}
				if(found != null) break;
			}
			handlers[key] = found;
			return found;
		}

		static bool Accepts(Type param, Type arg)
		{
			if(param.IsAssignableFrom(arg)) return true;
			return (param.IsPrimitive || param.IsEnum) && (arg.IsPrimitive || arg.IsEnum);
		}

		static object Invoke(Component c, MethodInfo m, object[] args)
		{
			try
			{
				object r = m.Invoke(c, args);
				if(r is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)r);
				return r;
			}
			catch(TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return null;
		}

		/// <summary>Calls a parameterless handler by name if the component has one.</summary>
		internal static object Call(Component c, string name)
		{
			MethodInfo m = Handler(c.GetType(), name, 0, null);
			return m == null ? null : Invoke(c, m, null);
		}

		internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options, bool broadcast)
		{
			if(go.destroyed || !go.activeInHierarchy) return;
			int received = 0;
			List<Component> targets = broadcast ? LiveBehaviours(go) : new List<Component>(go.components);
			foreach(Component c in targets)
			{
				if(!(c is MonoBehaviour) || c.destroyed) continue;
				Type argType = hasValue && value != null ? value.GetType() : null;
				MethodInfo m = hasValue ? Handler(c.GetType(), name, 1, argType) : Handler(c.GetType(), name, 0, null);
				if(m == null) m = hasValue ? Handler(c.GetType(), name, 0, null) : Handler(c.GetType(), name, 1, null);
				if(m == null) continue;
				received++;
				object[] args = null;
				if(m.GetParameters().Length == 1)
				{
					Type p = m.GetParameters()[0].ParameterType;
					object v = hasValue ? value : null;
					if(v != null && !p.IsInstanceOfType(v)) v = p.IsEnum ? Enum.ToObject(p, v) : Convert.ChangeType(v, p);
					if(v == null && p.IsValueType) v = Activator.CreateInstance(p);
					args = new object[] { v };
				}
				Invoke(c, m, args);
			}
			if(received == 0 && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine(owner, routine);
			if(routine == null) { co.done = true; return co; }
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static bool Alive(MonoBehaviour mb) { return !mb.destroyed && mb.owner != null && mb.owner.activeInHierarchy; }

		static void Advance(Coroutine co)
		{
			while(true)
			{
				if(co.done) return;
				if(!Alive(co.owner)) { co.done = true; return; }
				bool more;
				try { more = co.routine.MoveNext(); }
				catch(Exception e) { Debug.LogException(e); more = false; }
				if(!more) { co.done = true; return; }
				object y = co.routine.Current;
				co.wait = y;
				co.waitFrame = frameCount;
				if(y is WaitForSeconds) co.waitUntil = time + ((WaitForSeconds)y).seconds;
				else if(y is IEnumerator)
				{
					co.wait = StartCoroutine(co.owner, (IEnumerator)y);
					if(((Coroutine)co.wait).done) continue;
				}
				else if(y is Coroutine && ((Coroutine)y).done) continue;
				return;
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.wait;
			if(w is WaitForEndOfFrame) return endOfFrame;
			if(endOfFrame) return false;
			if(w is WaitForSeconds) return time >= co.waitUntil;
			if(w is Coroutine) return ((Coroutine)w).done;
			if(w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if(w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
			return frameCount > co.waitFrame;
		}

		static void TickCoroutines(bool endOfFrame)
		{
			foreach(Coroutine co in coroutines.ToArray())
			{
				if(co.done) continue;
				if(!Alive(co.owner)) { co.done = true; continue; }
				if(Ready(co, endOfFrame)) Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Coroutine only)
		{
			foreach(Coroutine co in coroutines)
				if(co.owner == (object)owner && (only == null || co == (object)only)) co.done = true;
		}

		internal static void Invoke(MonoBehaviour mb, string method, float delay, float repeat)
		{
			invokes.Add(new Invocation { target = mb, method = method, at = time + delay, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			invokes.RemoveAll(i => i.target == (object)mb && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour mb, string method)
		{
			return invokes.Exists(i => i.target == (object)mb && i.method == method);
		}

		static void RunInvokes()
		{
			foreach(Invocation i in invokes.ToArray())
			{
				if(i.target.destroyed) { invokes.Remove(i); continue; }
				if(time < i.at) continue;
				if(i.repeat < 0f) invokes.Remove(i); else i.at += Math.Max(i.repeat, deltaTime);
				if(i.target.owner.activeInHierarchy) Call(i.target, i.method);
			}
		}

		// ---- frames ----

		static List<MonoBehaviour> Running()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach(GameObject go in objects.ToArray())
			{
				if(go.destroyed || go.isAsset || !go.activeInHierarchy) continue;
				foreach(Component c in go.components) if(c is MonoBehaviour) list.Add((MonoBehaviour)c);
			}
			return list;
		}

		static bool Runs(MonoBehaviour mb) { return mb.awoken && mb.isEnabled && Alive(mb); }

		internal static void Frame()
		{
			inFrame = true;
			frameCount++;
			// Objects destroyed between frames (as in Awake at a scene load) go before any Start, as in Unity.
			foreach(KeyValuePair<Object, float> d in destroyQueue.ToArray())
				if(d.Value <= time) { destroyQueue.Remove(d); DestroyNow(d.Key); }
			time += deltaTime;
			foreach(MonoBehaviour mb in Running())
				if(Runs(mb) && !mb.started) { mb.started = true; Call(mb, "Start"); }
			foreach(MonoBehaviour mb in Running())
				if(Runs(mb) && mb.started) Call(mb, "Update");
			RunInvokes();
			foreach(AsyncOperation op in asyncLoads.ToArray()) op.Step();
			TickCoroutines(false);
			foreach(MonoBehaviour mb in Running())
				if(Runs(mb) && mb.started) Call(mb, "LateUpdate");
			TickCoroutines(true);
			foreach(KeyValuePair<Object, float> d in destroyQueue.ToArray())
				if(d.Value <= time) { destroyQueue.Remove(d); DestroyNow(d.Key); }
			inFrame = false;
			if(pendingScene != null) ApplyScene();
		}

		internal static AsyncOperation LoadAsync(string name)
		{
			AsyncOperation op = new AsyncOperation(name);
			asyncLoads.Add(op);
			return op;
		}

		internal static void RequestScene(string name, AsyncOperation op)
		{
			pendingScene = name;
			pendingSceneOp = op;
			asyncLoads.Remove(op);
		}

		internal static void ApplyScene()
		{
			string name = pendingScene;
			AsyncOperation op = pendingSceneOp;
			pendingScene = null;
			pendingSceneOp = null;
			foreach(GameObject go in objects.ToArray())
				if(!go.destroyed && !go.isAsset && !go.keepOnLoad && go.transform.parent == null) DestroyNow(go);
			activeScene = name;
			System.Action build;
			if(scenes.TryGetValue(name, out build))
			{
				BeginBuild();
				try { build(); }
				finally { EndBuild(); }
			}
			if(op != null) op.Finish();
			SceneManagement.SceneManager.Loaded(name);
		}

		// ---- destroy ----

		internal static void Destroy(Object obj, float delay)
		{
			if(obj == null) return;
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if(obj == null) return;
			GameObject go = obj as GameObject;
			if(go != null)
			{
				List<GameObject> tree = new List<GameObject>(Tree(go));
				foreach(GameObject g in tree)
					foreach(Component c in g.components.ToArray())
						if(!g.isAsset && g.activeInHierarchy && c.awoken && c is Behaviour && ((Behaviour)c).isEnabled) Call(c, "OnDisable");
				foreach(GameObject g in tree)
					foreach(Component c in g.components.ToArray())
						if(c.awoken) Call(c, "OnDestroy");
				foreach(GameObject g in tree)
				{
					foreach(Component c in g.components) Forget(c);
					g.destroyed = true;
					objects.Remove(g);
				}
				if(go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				return;
			}
			Component comp = obj as Component;
			if(comp != null && !(comp is Transform))
			{
				GameObject g = comp.owner;
				if(g != null && !g.isAsset && g.activeInHierarchy && comp.awoken && comp is Behaviour && ((Behaviour)comp).isEnabled) Call(comp, "OnDisable");
				if(comp.awoken) Call(comp, "OnDestroy");
				Forget(comp);
				if(g != null) g.components.Remove(comp);
				return;
			}
			// A Transform passed here is only flagged destroyed; Unity logs an error and keeps it.
			obj.destroyed = true;
		}

		static void Forget(Component c)
		{
			c.destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if(mb == null) return;
			StopCoroutines(mb, null);
			CancelInvoke(mb, null);
		}

		// ---- queries ----

		internal static Component[] Typed(Type type, List<Component> list)
		{
			Array a = Array.CreateInstance(type.IsInterface ? typeof(Component) : type, list.Count);
			for(int i = 0; i < list.Count; i++) a.SetValue(list[i], i);
			return (Component[])a;
		}

		internal static List<Component> Collect(GameObject go, Type type, bool children, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			foreach(GameObject g in children ? Tree(go) : new GameObject[] { go })
			{
				if(!includeInactive && !g.activeInHierarchy && g != go) continue;
				foreach(Component c in g.components) if(!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			return list;
		}

		internal static Object[] Find(Type type, bool everything)
		{
			List<Object> found = new List<Object>();
			foreach(GameObject go in objects)
			{
				if(go.destroyed || (!everything && (go.isAsset || !go.activeInHierarchy))) continue;
				if(type.IsInstanceOfType(go)) found.Add(go);
				foreach(Component c in go.components) if(!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			Array a = Array.CreateInstance(type.IsInterface ? typeof(Object) : type, found.Count);
			for(int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
			return (Object[])a;
		}

		internal static GameObject FindByName(string path)
		{
			string first = path.Split('/')[0];
			foreach(GameObject go in objects)
			{
				if(go.destroyed || go.isAsset || !go.activeInHierarchy) continue;
				if(path.Contains("/"))
				{
					if(go.transform.parent != null || go.name != first) continue;
					Transform t = go.transform.Find(path.Substring(first.Length + 1));
					if(t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				else if(go.name == path) return go;
			}
			return null;
		}

		internal static GameObject[] FindByTag(string tag)
		{
			return objects.FindAll(go => !go.destroyed && !go.isAsset && go.activeInHierarchy && go.tag == tag).ToArray();
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if(original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if(source == null && original is Component) source = ((Component)original).gameObject;
			if(source == null) return ((Object)original).CloneAsset();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			BeginBuild();
			GameObject root;
			try
			{
				root = CloneTree(source, null, map);
				root.name = source.name + "(Clone)";
				foreach(KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
					if(pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
				if(parent != null) { root.transform.parentTransform = parent; parent.children.Add(root.transform); }
				if(position.HasValue) root.transform.position = position.Value;
				if(rotation.HasValue) root.transform.rotation = rotation.Value;
			}
			finally { EndBuild(); }
			Object result;
			map.TryGetValue(original, out result);
			return result;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.active = source.active;
			go.tag = source.tag;
			go.layer = source.layer;
			Transform t = go.transform;
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			if(parent != null) { t.parentTransform = parent; parent.children.Add(t); }
			map[source] = go;
			map[source.transform] = t;
			foreach(Component c in source.components)
			{
				if(c is Transform || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType());
				if(c is Behaviour) ((Behaviour)copy).isEnabled = ((Behaviour)c).isEnabled;
				map[c] = copy;
				Attach(go, copy);
			}
			foreach(Transform child in source.transform.children)
				CloneTree(child.gameObject, t, map);
			return go;
		}

		static readonly object Skip = new object();
		static readonly Assembly engine = typeof(Loop).Assembly;

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for(Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly) continue;
					bool serialized = t.Assembly == engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
					if(!serialized) continue;
					object v = CopyValue(f.GetValue(src), map, 0);
					if(v != Skip) f.SetValue(dst, v);
				}
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if(v == null) return null;
			Object o = v as Object;
			if(o != null) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
			Type t = v.GetType();
			// Any struct is copied whole here; Unity copies a custom struct only when it is marked
			// Serializable.
			if(t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			if(depth > 8) return Skip;
			if(t.IsArray)
			{
				Array src = (Array)v;
				Array a = Array.CreateInstance(t.GetElementType(), src.Length);
				for(int i = 0; i < src.Length; i++) { object e = CopyValue(src.GetValue(i), map, depth + 1); a.SetValue(e == Skip ? null : e, i); }
				return a;
			}
			if(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v;
				IList l = (IList)Activator.CreateInstance(t);
				foreach(object e in src) { object c = CopyValue(e, map, depth + 1); l.Add(c == Skip ? null : c); }
				return l;
			}
			if(t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t))
			{
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				// Every field of a nested serializable object is copied here, including private,
				// readonly and NonSerialized ones; Unity copies only its serialized fields.
				for(Type b = t; b != null && b != typeof(object); b = b.BaseType)
					foreach(FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object c = CopyValue(f.GetValue(v), map, depth + 1);
						f.SetValue(copy, c == Skip ? null : c);
					}
				return copy;
			}
			return Skip;
		}

		// ---- the host's reset ----

		internal static void Reset()
		{
			foreach(GameObject go in objects.ToArray()) if(!go.destroyed && go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			pendingAwake.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			asyncLoads.Clear();
			scenes.Clear();
			pendingScene = null;
			pendingSceneOp = null;
			activeScene = "";
			time = 0f;
			frameCount = 0;
			building = 0;
			assetMode = 0;
		}
	}
}
