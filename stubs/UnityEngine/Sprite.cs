// Stand-in of the Unity engine: Sprite (a named rectangle of a texture; placeholder sprites carry no pixels).
namespace UnityEngine
{
	public class Sprite : Object
	{
		public Rect rect { get; internal set; }

		internal Sprite() { }
	}
}
