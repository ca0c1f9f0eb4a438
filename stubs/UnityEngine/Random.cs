// Engine stand-in for UnityEngine.Random (and its State struct).
using System;

namespace UnityEngine
{
	// One global xorshift128 stream. InitState expands the seed with a splitmix64 step; before
	// any InitState the stream is seeded from the clock on first use.
	public static class Random
	{
		// The whole generator state, so saving it, drawing, restoring and drawing again repeats
		// the same numbers.
		[Serializable]
		public struct State
		{
			public uint s0;
			public uint s1;
			public uint s2;
			public uint s3;
		}

		static State current;
		static bool seeded;

		public static State state
		{
			get { EnsureSeeded(); return current; }
			set
			{
				current = value;
				// An all-zero state would make xorshift return zeros forever.
				if ((current.s0 | current.s1 | current.s2 | current.s3) == 0) current = Expand(0);
				seeded = true;
			}
		}

		public static void InitState(int seed)
		{
			current = Expand((uint)seed);
			seeded = true;
		}

		static State Expand(uint seed)
		{
			ulong z = seed;
			State s = new State();
			ulong a = SplitMix(ref z), b = SplitMix(ref z);
			s.s0 = (uint)a; s.s1 = (uint)(a >> 32);
			s.s2 = (uint)b; s.s3 = (uint)(b >> 32);
			if ((s.s0 | s.s1 | s.s2 | s.s3) == 0) s.s0 = 1;
			return s;
		}

		static ulong SplitMix(ref ulong z)
		{
			z += 0x9E3779B97F4A7C15UL;
			ulong r = z;
			r = (r ^ (r >> 30)) * 0xBF58476D1CE4E5B9UL;
			r = (r ^ (r >> 27)) * 0x94D049BB133111EBUL;
			return r ^ (r >> 31);
		}

		static void EnsureSeeded()
		{
			if (seeded) return;
			InitState((int)(DateTime.Now.Ticks ^ (DateTime.Now.Ticks >> 32)));
		}

		static uint NextUInt()
		{
			EnsureSeeded();
			uint t = current.s0 ^ (current.s0 << 11);
			current.s0 = current.s1;
			current.s1 = current.s2;
			current.s2 = current.s3;
			current.s3 = current.s3 ^ (current.s3 >> 19) ^ t ^ (t >> 8);
			return current.s3;
		}

		// Uniform in 0..1, both ends included.
		public static float value { get { return (NextUInt() >> 8) / 16777215f; } }

		// min included, max excluded; returns min when max <= min.
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			ulong span = (ulong)((long)max - min);
			return (int)(min + (long)(((ulong)NextUInt() * span) >> 32));
		}

		// Both ends included.
		public static float Range(float min, float max)
		{
			float r = min + (max - min) * value;
			// Guard against rounding one step past either end.
			if (min <= max) return r < min ? min : (r > max ? max : r);
			return r < max ? max : (r > min ? min : r);
		}
	}
}
