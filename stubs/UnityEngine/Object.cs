// Stand-in of the Unity engine: UnityEngine.Object.
namespace UnityEngine
{
	public class Object
	{
	}
}
