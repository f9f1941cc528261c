using UnityEngine;

/// Logs the time from its creation to Stop()
public class Measurable
{
	private string label;
	private float startTime;

	public Measurable(string label)
	{
		this.label = label;
		startTime = Time.realtimeSinceStartup;
	}

	public void Stop()
	{
		DebugEx.Log("* " + label + " TIME: " + (Time.realtimeSinceStartup - startTime).ToString());
	}
}
