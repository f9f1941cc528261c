// Stand-in for Unity's Application, acting as a Windows player: the data folder is "<exe without .exe>_Data"
// beside the executable; OpenURL prints the URL; Quit ends the frame loop after this frame.
using System;
using System.Reflection;

namespace UnityEngine
{
	public static class Application
	{
		internal static bool quitting;

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.WindowsPlayer; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static string dataPath
		{
			get
			{
				string exe = Assembly.GetEntryAssembly().Location;
				return (exe.Substring(0, exe.Length - ".exe".Length) + "_Data").Replace('\\', '/');
			}
		}

		public static void OpenURL(string url)
		{
			Console.WriteLine("[OpenURL] " + url);
		}

		public static void Quit()
		{
			quitting = true;
		}
	}
}
