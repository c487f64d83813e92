// Stand-in of the Unity engine: LayerMask.NameToLayer over the project's fixed table of layers.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly Dictionary<string, int> s_layers = CreateTable();

		static Dictionary<string, int> CreateTable()
		{
			var t = new Dictionary<string, int> {
				{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
				{ "PuzzleObject", 8 },
			};
			// the puzzle map's layers MapLayer00..MapLayer15
			for (int i = 0; i < 16; ++i) t[string.Format("MapLayer{0:00}", i)] = 16 + i;
			return t;
		}

		// -1 for a name that is not in the table, as in Unity
		public static int NameToLayer(string _name)
		{
			return _name != null && s_layers.TryGetValue(_name, out int layer) ? layer : -1;
		}
	}
}
