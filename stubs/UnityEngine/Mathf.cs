// Stand-in for Unity's Mathf.
namespace UnityEngine
{
	public static class Mathf
	{
		public static float Max(float a, float b)
		{
			return a > b ? a : b;
		}

		public static float Min(float a, float b)
		{
			return a < b ? a : b;
		}

		/// <summary>
		/// When min exceeds max this returns min for every value, whereas Unity's Clamp returns max
		/// for a value above min.
		/// </summary>
		public static float Clamp(float value, float min, float max)
		{
			return Max(min, Min(value, max));
		}

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp(t, 0, 1);
		}
	}
}
