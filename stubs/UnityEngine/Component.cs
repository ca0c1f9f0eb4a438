// Engine stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the owner object, the
// lookups that forward to it, `enabled` with OnEnable/OnDisable, coroutines and Invoke. The
// lifecycle handlers (Awake, Start, Update...) are found by name by the player loop (Loop.cs), so
// these bases declare none of them.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;
		internal bool awoken;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner == null ? null : owner.transform; } }
		public override string name { get { return owner == null ? base.name : owner.name; } set { if(owner != null) owner.name = value; else base.name = value; } }
		public bool CompareTag(string t) { return owner.tag == t; }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return owner.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if(isEnabled == value) return;
				isEnabled = value;
				Loop.EnabledChanged(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Loop.StartCoroutine(this, routine); }
		public void StopAllCoroutines() { Loop.StopCoroutines(this, null); }

		public void Invoke(string methodName, float time) { Loop.Invoke(this, methodName, time, -1f); }
		public void CancelInvoke() { Loop.CancelInvoke(this, null); }

		public static void print(object message) { Debug.Log(message); }
	}
}
