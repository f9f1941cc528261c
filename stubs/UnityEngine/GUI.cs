// Stand-in for Unity's GUI: texts and texture names are handed to the frame loop to print; a Rect button is
// pressed by a click inside it.
namespace UnityEngine
{
	public static class GUI
	{
		public static GUISkin skin;
		public static Color color = Color.white;

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			Player.Draw(image.name);
		}

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			Player.Draw(text);
			return Event.current.type == EventType.MouseDown && position.Contains(Event.current.mousePosition);
		}

		public static void Box(Rect position, GUIContent content, GUIStyle style)
		{
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Player.Draw(text);
		}
	}
}
