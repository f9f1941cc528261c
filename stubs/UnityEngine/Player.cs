// Stand-in for Unity's player: the frame loop, until Application.Quit. Each frame: Start, Update, coroutines,
// OnGUI, then the coroutines waiting for the end of the frame. No renderer: the texts and texture names that
// GUI and GUILayout draw are printed when they change. Input is read from standard input, a line a frame:
// "click X Y" is a left click at that screen point; another line presses the GUILayout button with that label.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	public static class Player
	{
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<string> drawn = new List<string>();
		internal static string pressedLabel;
		private static readonly Queue<string> input = new Queue<string>();
		private static Vector2 mousePosition = new Vector2(-1, -1);
		private static string screen = string.Empty;

		public static void Run()
		{
			Thread reader = new Thread(ReadInput);
			reader.IsBackground = true;
			reader.Start();

			while (!Application.quitting)
			{
				Time.NextFrame();
				TakeInput();
				foreach (MonoBehaviour behaviour in behaviours.ToArray())
				{
					if (!behaviour.started)
					{
						behaviour.started = true;
						behaviour.Send("Start");
					}
				}
				Send("Update");
				Resume(false);

				drawn.Clear();
				Send("OnGUI");
				string frame = string.Join(" | ", drawn.ToArray());
				if (frame != screen)
				{
					screen = frame;
					Console.WriteLine("[screen] " + screen);
				}
				Event.current = new Event(EventType.Repaint, mousePosition);
				pressedLabel = null;

				Resume(true);
				Thread.Sleep(10);
			}
		}

		internal static void Draw(string text)
		{
			if (!string.IsNullOrEmpty(text))
			{
				drawn.Add(text);
			}
		}

		private static void Send(string message)
		{
			foreach (MonoBehaviour behaviour in behaviours.ToArray())
			{
				behaviour.Send(message);
			}
		}

		private static void Resume(bool endOfFrame)
		{
			foreach (Coroutine coroutine in coroutines.ToArray())
			{
				if (!coroutine.done && coroutine.IsReady(endOfFrame))
				{
					coroutine.Step();
				}
			}
			coroutines.RemoveAll(c => c.done);
		}

		private static void ReadInput()
		{
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				lock (input)
				{
					input.Enqueue(line.Trim());
				}
			}
		}

		private static void TakeInput()
		{
			string line;
			lock (input)
			{
				line = input.Count > 0 ? input.Dequeue() : null;
			}
			string[] click = (line ?? string.Empty).Split(' ');
			if (click.Length == 3 && click[0] == "click")
			{
				mousePosition = new Vector2(float.Parse(click[1]), float.Parse(click[2]));
				Event.current = new Event(EventType.MouseDown, mousePosition);
			}
			else
			{
				pressedLabel = line;
			}
		}
	}
}
