// Stand-in for Unity's GUILayoutOption: nothing is laid out.
namespace UnityEngine
{
	public class GUILayoutOption
	{
	}
}
