// Stand-in of the Unity engine: Random.Range.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random s_random = new System.Random();

		// _min inclusive, _max exclusive (_min when the range is empty)
		public static int Range(int _min, int _max)
		{
			return _max > _min ? s_random.Next(_min, _max) : _min;
		}
	}
}
