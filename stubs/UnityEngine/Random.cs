// Stand-in for Unity's Random: Range(min, max) for ints leaves max out.
namespace UnityEngine
{
	public static class Random
	{
		private static readonly System.Random random = new System.Random();

		public static int Range(int min, int max)
		{
			return random.Next(min, max);
		}
	}
}
