// Stand-in of the Unity engine: Resources (files under the resources folder) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] m_Bytes = Array.Empty<byte>();
		public TextAsset() { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		public string text
		{
			get
			{
				var b = m_Bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly string[] s_AudioExt = { ".ogg", ".wav", ".mp3" };
		static readonly string[] s_TextExt = { ".txt", ".bytes", ".json", ".csv", ".xml", ".html", ".htm", ".yaml" };
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		internal static void Reset() { s_Cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			if (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type))
			{
				string prefab = FindFile(path, ".prefab");
				if (prefab != null)
				{
					var go = (GameObject)Cached(prefab, () => PrefabLoader.Parse(File.ReadAllText(prefab), Path.GetFileNameWithoutExtension(prefab)));
					return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
				}
			}
			if (type.IsAssignableFrom(typeof(TextAsset)))
				foreach (string ext in s_TextExt)
				{
					string f = FindFile(path, ext);
					if (f != null) return Cached(f, () => new TextAsset { name = Path.GetFileNameWithoutExtension(f), m_Bytes = File.ReadAllBytes(f) });
				}
			if (type.IsAssignableFrom(typeof(AudioClip)))
				foreach (string ext in s_AudioExt)
				{
					string f = FindFile(path, ext);
					if (f != null) return Cached(f, () => new AudioClip { name = Path.GetFileNameWithoutExtension(f) });
				}
			// Any other asset type comes back blank, with only its name taken from a file of that
			// name and any extension, and AudioClips above are blank in the same way; Unity loads
			// the file's actual content.
			if (type != typeof(Object) && typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && !typeof(Component).IsAssignableFrom(type)
				&& type != typeof(GameObject) && FindFile(path, ".*") is string any)
				return Cached(any + "|" + type.FullName, () =>
				{
					var o = (Object)Activator.CreateInstance(type, true);
					o.name = Path.GetFileNameWithoutExtension(any);
					return o;
				});
			return null;
		}

		// one asset object a file, as long as it is loaded and not destroyed
		static Object Cached(string key, Func<Object> load)
		{
			if (s_Cache.TryGetValue(key, out Object o) && o != null) return o;
			return s_Cache[key] = load();
		}

		// the file <path><ext> under the overlay folder or the resources folder, names matched ignoring case;
		// ext ".*" takes any extension
		internal static string FindFile(string path, string ext)
		{
			foreach (string root in new[] { PlayerHost.ResourcesOverlay, PlayerHost.ResourcesRoot })
			{
				if (string.IsNullOrEmpty(root) || !Directory.Exists(root)) continue;
				string dir = root;
				string[] parts = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < parts.Length - 1 && dir != null; i++) dir = Match(Directory.GetDirectories(dir), parts[i]);
				if (dir == null || parts.Length == 0) continue;
				string last = parts[parts.Length - 1];
				foreach (string f in Directory.GetFiles(dir))
				{
					string fn = Path.GetFileName(f);
					if (ext == ".*" ? string.Equals(Path.GetFileNameWithoutExtension(fn), last, StringComparison.OrdinalIgnoreCase) && !fn.EndsWith(".meta")
						: string.Equals(fn, last + ext, StringComparison.OrdinalIgnoreCase)) return f;
				}
			}
			return null;
		}

		static string Match(string[] entries, string name)
		{
			foreach (string e in entries) if (Path.GetFileName(e) == name) return e;
			foreach (string e in entries) if (string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase)) return e;
			return null;
		}

		// completes on a later frame, never inside the call
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var req = new ResourceRequest { m_Progress = 0.5f };
			PlayerHost.Later(() => { req.m_Asset = Load(path, type); req.Complete(); });
			return req;
		}

		/// <summary>
		/// Only the cache entry is dropped, so the next Load of that file makes a new object; Unity
		/// frees the asset's loaded data instead.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload)
		{
			if ((object)assetToUnload == null) return;
			foreach (var kv in new List<KeyValuePair<string, Object>>(s_Cache))
				if (ReferenceEquals(kv.Value, assetToUnload)) s_Cache.Remove(kv.Key);
		}

		/// <summary>
		/// Nothing is unloaded here, and the operation just completes on a later frame, whereas
		/// Unity frees assets that are no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			PlayerHost.Later(op.Complete);
			return op;
		}
	}
}
