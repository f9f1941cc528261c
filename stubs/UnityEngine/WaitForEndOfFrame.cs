// Stand-in for Unity's WaitForEndOfFrame: a coroutine yielding it resumes after the frame's OnGUI.
namespace UnityEngine
{
	public class WaitForEndOfFrame
	{
	}
}
