// Engine stand-in for UnityEngine.Input: the host plays the user. It sets the pointer position, the
// mouse buttons held, and the object under the pointer (`pointerObject`, which
// Physics.Raycast answers with). A press or release the host sets between frames is what the next
// frame sees as GetMouseButtonDown/GetMouseButtonUp; GetMouseButton
// is true while held.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		struct State { public bool held; public int changedFrame; }

		static readonly Dictionary<int, State> buttons = new Dictionary<int, State>();

		/// <summary>The pointer's position in screen pixels (the host sets it).</summary>
		public static Vector3 mousePosition;
		/// <summary>The object under the pointer (the host sets it; null = nothing). Physics.Raycast answers with it.</summary>
		public static GameObject pointerObject;

		static void Set<T>(Dictionary<T, State> table, T id, bool held)
		{
			State s;
			table.TryGetValue(id, out s);
			if(s.held == held) return;
			table[id] = new State { held = held, changedFrame = Loop.frameCount + 1 };
		}
		static State Get<T>(Dictionary<T, State> table, T id) { State s; table.TryGetValue(id, out s); return s; }
		static bool Down(State s) { return s.held && s.changedFrame == Loop.frameCount; }
		static bool Up(State s) { return !s.held && s.changedFrame == Loop.frameCount; }

		/// <summary>Host: presses (true) or releases (false) a mouse button; 0 = left.</summary>
		public static void SetMouseButton(int button, bool held) { Set(buttons, button, held); }
		/// <summary>Host: nothing held, no pointer object, the pointer at the origin.</summary>
		public static void Reset() { buttons.Clear(); pointerObject = null; mousePosition = Vector3.zero; }

		public static bool GetMouseButton(int button) { return Get(buttons, button).held; }
		public static bool GetMouseButtonDown(int button) { return Down(Get(buttons, button)); }
		public static bool GetMouseButtonUp(int button) { return Up(Get(buttons, button)); }
	}
}
