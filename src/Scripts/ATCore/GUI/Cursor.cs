using UnityEngine;

public class Cursor
{
	private static Texture2D[] textures = new Texture2D[System.Enum.GetValues(typeof(CursorType)).Length];

	/// Mouse position in GUI coordinates
	public static Vector2 Position
	{
		get { return Event.current.mousePosition; }
	}

	/// Draws the cursor of the given type at the mouse position for this frame
	public static void Show(CursorType type)
	{
		if (textures[(int)type] == null)
		{
			textures[(int)type] = new Texture2D(32, 32);	// blank placeholder art
			textures[(int)type].name = type.ToString();
		}
		GUI.DrawTexture(new Rect(Position.x, Position.y, 32, 32), textures[(int)type], ScaleMode.ScaleToFit);
	}
}
