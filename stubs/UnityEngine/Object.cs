// Stand-in for Unity's Object: a name, and true when it exists.
namespace UnityEngine
{
	public class Object
	{
		public string name = string.Empty;

		public static implicit operator bool(Object o)
		{
			return o != null;
		}
	}
}
