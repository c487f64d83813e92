// Stand-in of the Unity engine: FontStyle.
namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}
