// Stand-in for Unity's GUISkin: every style it is asked for, plain.
namespace UnityEngine
{
	public class GUISkin : Object
	{
		public GUIStyle GetStyle(string styleName)
		{
			return new GUIStyle();
		}
	}
}
