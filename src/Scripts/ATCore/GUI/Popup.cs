/*
 * Popup dialogs are components added to the owner's GameObject by Create, which also raises a
 * static count of open popups. Each OnGUI shows the normal cursor over the dialog area when asked
 * to, then calls the handler; once the handler returns Close, the popup stops drawing and the
 * count drops. The static helpers draw a title above the area, the box with its content inset, and
 * a button row along its bottom.
 */
using UnityEngine;

public class Popup : MonoBehaviour
{
	public delegate DialogAction DialogHandler(Popup popup);

	public Rect area;

	private DialogHandler handler;
	private DialogBehaviour behaviour;
	/// <summary>
	/// Raised by Create and lowered when a handler closes; IsDrawingPopup tests it.
	/// </summary>
	private static int openPopups = 0;
	/// <summary>
	/// Set by BeginDialogButtonArea and read by the next EndDialogButtonArea, so the two must be
	/// called in pairs without nesting.
	/// </summary>
	private static bool spaceAfterButtons;

	public static bool IsDrawingPopup
	{
		get { return openPopups > 0; }
	}

	/// The dialog is drawn each frame on the owner's GameObject until its handler returns DialogAction.Close
	public static Popup Create(MonoBehaviour owner, DialogHandler handler, Rect area, DialogBehaviour behaviour)
	{
		Popup popup = owner.gameObject.AddComponent<Popup>();
		popup.handler = handler;
		popup.area = area;
		popup.behaviour = behaviour;
		openPopups++;
		return popup;
	}

	void OnGUI()
	{
		if (handler == null)
		{
			return;
		}
		if ((behaviour & DialogBehaviour.checkCursorIfExists) != 0 && area.Contains(Cursor.Position))
		{
			Cursor.Show(CursorType.normal);
		}
		if (handler(this) == DialogAction.Close)
		{
			// Clearing the handler makes later OnGUI calls return at once, so the count drops only
			// once per popup.
			handler = null;
			openPopups--;
		}
	}

	public static void DrawTitle(Rect area, string title)
	{
		GUI.Label(new Rect(area.x, area.y - 30, area.width, 30), title, GUI.skin.GetStyle("title"));
	}

	public static void BeginDialog(Rect area)
	{
		GUI.Box(area, new GUIContent(), GUI.skin.GetStyle("box"));
		// Content is inset 10 on each side and leaves 60 free at the bottom for the buttons; e.g.
		// area (0,0,400,300) gives (10,10,380,240).
		GUILayout.BeginArea(new Rect(area.x + 10, area.y + 10, area.width - 20, area.height - 60));
	}

	public static void EndDialog()
	{
		GUILayout.EndArea();
	}

	public static void BeginDialogButtonArea(Rect area, bool spaceBefore, bool spaceAfter)
	{
		// The row is 30 high and starts 40 above the bottom; e.g. for height 300 it spans y 260 to
		// 290.
		GUILayout.BeginArea(new Rect(area.x + 10, area.y + area.height - 40, area.width - 20, 30));
		GUILayout.BeginHorizontal();
		if (spaceBefore)
		{
			GUILayout.FlexibleSpace();
		}
		spaceAfterButtons = spaceAfter;
	}

	public static void EndDialogButtonArea()
	{
		if (spaceAfterButtons)
		{
			GUILayout.FlexibleSpace();
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
}
