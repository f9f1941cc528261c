// Stand-in for Unity's Event: the event that OnGUI handles this frame, a click from standard input or a repaint.
namespace UnityEngine
{
	public class Event
	{
		public static Event current = new Event(EventType.Repaint, new Vector2(-1, -1));

		public EventType type;
		public Vector2 mousePosition;
		public int button;

		internal Event(EventType type, Vector2 mousePosition)
		{
			this.type = type;
			this.mousePosition = mousePosition;
		}
	}
}
