// Stand-in for Unity's GUILayoutUtility: the rect asked for, at the origin.
namespace UnityEngine
{
	public static class GUILayoutUtility
	{
		/// <summary>
		/// The style is ignored here; Unity adds its padding to the size.
		/// </summary>
		public static Rect GetRect(float width, float height, GUIStyle style)
		{
			return new Rect(0, 0, width, height);
		}
	}
}
