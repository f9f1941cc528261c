// Stand-in for Unity's Texture2D: a blank texture of a size.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		public readonly int width;
		public readonly int height;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}
}
