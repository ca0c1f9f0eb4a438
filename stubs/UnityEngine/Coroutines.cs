// Engine stand-in for the coroutine types: Coroutine, YieldInstruction, WaitForSeconds,
// WaitForEndOfFrame, CustomYieldInstruction and AsyncOperation. The player loop (Loop.cs) resumes
// a coroutine when what it yielded is satisfied.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal bool done;
		internal object wait;
		internal int waitFrame;
		internal float waitUntil;
		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}

	/// <summary>An asynchronous scene load: its progress rises over a few frames, then the scene
	/// loads at the end of a frame (unless allowSceneActivation is false) and the operation is done.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal readonly string scene;
		float value;
		bool finished;
		public bool allowSceneActivation = true;
		internal AsyncOperation(string scene) { this.scene = scene; }
		public float progress { get { return value; } }
		public bool isDone { get { return finished; } }
		internal void Step()
		{
			if(value < 0.9f) value = System.Math.Min(0.9f, value + 0.3f);
			else if(allowSceneActivation) Loop.RequestScene(scene, this);
		}
		internal void Finish() { value = 1f; finished = true; }
	}
}
