using UnityEngine;

/// Runs CoroutineEx routines for classes that aren't MonoBehaviours
public class Coroutiner : MonoBehaviour
{
	private static Coroutiner instance = null;

	public static Coroutine Start(CoroutineEx routine)
	{
		if (!instance)
		{
			instance = new GameObject("Coroutiner").AddComponent<Coroutiner>();
		}
		return instance.StartCoroutine(routine.Run());
	}
}
