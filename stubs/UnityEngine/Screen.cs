// Stand-in for Unity's Screen: the player's window, full screen at first; SetResolution prints the new size.
using System;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
		public static bool fullScreen = true;

		public static void SetResolution(int width, int height, bool fullScreen)
		{
			Screen.width = width;
			Screen.height = height;
			Screen.fullScreen = fullScreen;
			Console.WriteLine("[resolution] " + width + "x" + height + (fullScreen ? " full screen" : " windowed"));
		}
	}
}
