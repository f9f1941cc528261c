// Stand-in for Unity's GUIContent: empty content.
namespace UnityEngine
{
	public class GUIContent
	{
	}
}
