// Stand-in for the Anti-Cheat Toolkit's detectors (CodeStage.AntiCheat.Detectors). Nothing here
// watches the clock or memory, so a detector only reports a cheat that a test reports through its
// SimulateDetection(); it calls the game's callback once, while running, and then stops.
namespace CodeStage.AntiCheat.Detectors
{
	// Not the toolkit's: what each detector keeps, the game's callback and whether it runs.
	class Detection
	{
		System.Action callback;
		public bool IsRunning { get; private set; }

		public void Start(System.Action detectionCallback)
		{
			callback = detectionCallback;
			IsRunning = detectionCallback != null;
		}
		public void Stop() { IsRunning = false; }
		public void Dispose() { IsRunning = false; callback = null; }

		// Returns whether the callback was called.
		public bool Simulate()
		{
			if(!IsRunning || callback == null) return false;
			System.Action c = callback;
			Stop();
			c();
			return true;
		}
	}

	public static class SpeedHackDetector
	{
		static readonly Detection detection = new Detection();
		public static bool IsRunning { get { return detection.IsRunning; } }

		public static void StartDetection(System.Action detectionCallback, float interval, byte maxFalsePositives, int coolDown) { detection.Start(detectionCallback); }
		public static void StopDetection() { detection.Stop(); }
		public static void Dispose() { detection.Dispose(); }
		// Test hook: a speed hack is detected. Returns whether the callback was called.
		public static bool SimulateDetection() { return detection.Simulate(); }
	}

	public static class ObscuredCheatingDetector
	{
		static readonly Detection detection = new Detection();
		public static bool IsRunning { get { return detection.IsRunning; } }

		public static void StartDetection(System.Action detectionCallback) { detection.Start(detectionCallback); }
		public static void StopDetection() { detection.Stop(); }
		public static void Dispose() { detection.Dispose(); }
		// Test hook: a changed obscured value is detected. Returns whether the callback was called.
		public static bool SimulateDetection() { return detection.Simulate(); }
	}
}
