/*
 * A named routine for Coroutiner.Start, which runs its Run; subclasses override Run and CleanUp,
 * and Finished calls CleanUp when the work ends.
 */
using System.Collections;

public class CoroutineEx
{
	public readonly string name;
	public readonly bool isStoppeable;
	public readonly bool isExclusive;

	public CoroutineEx(string name, bool isStoppeable, bool isExclusive)
	{
		this.name = name;
		this.isStoppeable = isStoppeable;
		this.isExclusive = isExclusive;
	}

	public virtual IEnumerator Run()
	{
		yield break;
	}

	public virtual void CleanUp()
	{
	}

	/// Called by the routine when its work is over
	public void Finished()
	{
		CleanUp();
	}
}
