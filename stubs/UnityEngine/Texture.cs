// Stand-in for Unity's Texture: no pixels, only a name.
namespace UnityEngine
{
	public class Texture : Object
	{
	}
}
