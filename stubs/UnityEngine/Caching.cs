// Stand-in of the Unity engine: Caching (the asset bundle cache: one file per URL and version under the persistent data folder).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Caching
	{
		public static bool ready { get { return true; } }

		static string Root { get { return Path.Combine(Application.persistentDataPath, "UnityCache"); } }

		// <root>/<hash of the URL>/<version>
		internal static string PathOf(string _url, int _version)
		{
			string key = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(_url)));
			return Path.Combine(Root, key, _version.ToString());
		}

		public static bool IsVersionCached(string _url, int _version)
		{
			return File.Exists(PathOf(_url, _version));
		}

		public static bool CleanCache()
		{
			if (Directory.Exists(Root)) Directory.Delete(Root, true);
			// Always true here, unlike Unity, which gives false when the cache cannot be cleaned
			// because it is in use.
			return true;
		}
	}
}
