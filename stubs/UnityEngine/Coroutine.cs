// Stand-in for Unity's Coroutine: runs to its first yield at once, then each time what it waits for is ready.
// An exception ends it and is logged.
using System;
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		private readonly IEnumerator routine;
		private object waitFor;
		private float resumeTime;
		internal bool done;

		internal Coroutine(IEnumerator routine)
		{
			this.routine = routine;
			Step();
			if (!done)
			{
				Player.coroutines.Add(this);
			}
		}

		internal void Step()
		{
			try
			{
				done = !routine.MoveNext();
				waitFor = done ? null : routine.Current;
				WaitForSeconds wait = waitFor as WaitForSeconds;
				if (wait != null)
				{
					resumeTime = Time.realtimeSinceStartup + wait.seconds;
				}
			}
			catch (Exception e)
			{
				done = true;
				Debug.LogError(e.ToString());
			}
		}

		internal bool IsReady(bool endOfFrame)
		{
			if (waitFor is WaitForEndOfFrame || endOfFrame)
			{
				return endOfFrame && waitFor is WaitForEndOfFrame;
			}
			if (waitFor is WaitForSeconds)
			{
				return Time.realtimeSinceStartup >= resumeTime;
			}
			if (waitFor is WWW)
			{
				return ((WWW)waitFor).isDone;
			}
			if (waitFor is Coroutine)
			{
				return ((Coroutine)waitFor).done;
			}
			return true;
		}
	}
}
