// Stand-in for Unity's GUIStyle: only a font size, since nothing is rendered.
namespace UnityEngine
{
	public class GUIStyle
	{
		public int fontSize;

		public GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			fontSize = other.fontSize;
		}
	}
}
