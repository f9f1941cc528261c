// Stand-in for Unity's MonoBehaviour: its messages (Awake, Start, Update, OnGUI) are called by the frame loop.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Object
	{
		public GameObject gameObject;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return new Coroutine(routine);
		}

		internal void Send(string message)
		{
			MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (method == null)
			{
				return;
			}
			try
			{
				method.Invoke(this, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.ToString());
			}
		}
	}
}
