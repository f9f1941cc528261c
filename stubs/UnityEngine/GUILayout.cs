// Stand-in for Unity's GUILayout: nothing is laid out; texts are handed to the frame loop to print, and a button is
// pressed by its label typed on standard input.
namespace UnityEngine
{
	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect)
		{
		}

		public static void EndArea()
		{
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}

		public static void FlexibleSpace()
		{
		}

		public static void Space(float pixels)
		{
		}

		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption();
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
			Player.Draw(text);
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			Player.Draw(text);
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return Button(text, null, options);
		}

		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			Player.Draw("[" + text + "]");
			bool pressed = text == Player.pressedLabel;
			if (pressed)
			{
				Player.pressedLabel = null;
			}
			return pressed;
		}
	}
}
