// Stand-in for the Anti-Cheat Toolkit's detectors (CodeStage.AntiCheat.Detectors). Nothing here
// watches the clock or memory, so a detector only reports a cheat that a test reports through its
// SimulateDetection(); it calls the game's callback once, while running, and then stops.
namespace CodeStage.AntiCheat.Detectors
{
	public static class SpeedHackDetector
	{
		static System.Action callback;
		public static bool IsRunning { get; private set; }

		public static void StartDetection(System.Action detectionCallback, float interval, byte maxFalsePositives, int coolDown)
		{
			callback = detectionCallback;
			IsRunning = detectionCallback != null;
		}
		public static void StopDetection() { IsRunning = false; }
		public static void Dispose() { IsRunning = false; callback = null; }

		// Test hook: a speed hack is detected. Returns whether the callback was called.
		public static bool SimulateDetection()
		{
			if(!IsRunning || callback == null) return false;
			System.Action c = callback;
			StopDetection();
			c();
			return true;
		}
	}

	public static class ObscuredCheatingDetector
	{
		static System.Action callback;
		public static bool IsRunning { get; private set; }

		public static void StartDetection(System.Action detectionCallback)
		{
			callback = detectionCallback;
			IsRunning = detectionCallback != null;
		}
		public static void StopDetection() { IsRunning = false; }
		public static void Dispose() { IsRunning = false; callback = null; }

		// Test hook: a changed obscured value is detected. Returns whether the callback was called.
		public static bool SimulateDetection()
		{
			if(!IsRunning || callback == null) return false;
			System.Action c = callback;
			StopDetection();
			c();
			return true;
		}
	}
}
