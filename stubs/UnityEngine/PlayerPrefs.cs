// Stand-in for Unity's PlayerPrefs: kept in a file beside the executable ("<exe without .exe>.prefs"), a key a line,
// so that they last from one run to the next.
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static string FilePath
		{
			get { return Path.ChangeExtension(Assembly.GetEntryAssembly().Location, ".prefs"); }
		}

		public static bool HasKey(string key)
		{
			return File.Exists(FilePath) && System.Array.Exists(File.ReadAllLines(FilePath), line => line.StartsWith(key + "="));
		}

		public static void SetInt(string key, int value)
		{
			File.AppendAllText(FilePath, key + "=" + value + "\n");
		}
	}
}
