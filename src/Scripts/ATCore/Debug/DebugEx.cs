using UnityEngine;

public class DebugEx
{
	public static bool UseLocalManifest = false;	// manifest.xml from the data folder
	public static bool UseDebugURL = false;			// the debug web server
	public static bool UseLocalImages = false;		// loader backgrounds from the data folder's GUI folder

	public static bool IsDebug
	{
		get { return Debug.isDebugBuild; }
	}

	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void LogWarning(object message)
	{
		Debug.LogWarning(message);
	}

	public static void LogError(object message)
	{
		Debug.LogError(message);
	}

	public static void LogError(object message, Object context)
	{
		Debug.LogError(message, context);
	}
}
