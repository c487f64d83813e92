// Stand-in of the Unity engine: reads the placeholder prefab format (see README.md, "Placeholder prefabs").
using System;

namespace UnityEngine
{
	public static class PrefabLoader
	{
		// builds the prefab as a template outside the live scene (Instantiate clones it)
		public static GameObject Parse(string text, string name)
		{
			Engine.s_BuildingTemplate = true;
			try { return new GameObject(name, false); }
			finally { Engine.s_BuildingTemplate = false; }
		}
	}
}
