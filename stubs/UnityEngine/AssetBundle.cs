// Stand-in of the Unity engine: AssetBundle and AssetBundleRequest (a bundle is a text file of placeholder assets, see README.md).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		Object[] m_assets;

		AssetBundle(Object[] _assets) { m_assets = _assets; }

		// sections "--- NAME" (a placeholder prefab follows) or "--- NAME : Texture2D|AudioClip|TextAsset" (the text follows);
		// null (and an error logged) when the data is not such a bundle, as Unity gives for data that is not a bundle
		internal static AssetBundle FromBytes(byte[] _bytes, string _name)
		{
			try { return Parse(_bytes, _name); }
			catch (Exception e)
			{
				Debug.LogError("The asset bundle '" + _name + "' can't be loaded: " + e.Message);
				return null;
			}
		}

		static AssetBundle Parse(byte[] _bytes, string _name)
		{
			string text = Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF').Replace("\r\n", "\n");
			var assets = new List<Object>();
			string header = null;
			var body = new StringBuilder();
			foreach (string line in (text + "\n--- ").Split('\n'))
			{
				if (!line.StartsWith("--- "))
				{
					if (header != null) body.Append(line).Append('\n');
					continue;
				}
				if (header != null) assets.Add(CreateAsset(header, body.ToString()));
				header = line.Substring(4).Trim();
				body.Clear();
			}
			if (assets.Count == 0) throw new FormatException("no '--- NAME' section");
			return new AssetBundle(assets.ToArray()) { name = _name };
		}

		static Object CreateAsset(string _header, string _body)
		{
			int colon = _header.LastIndexOf(" : ");
			string name = colon < 0 ? _header : _header.Substring(0, colon).Trim();
			switch (colon < 0 ? "GameObject" : _header.Substring(colon + 3).Trim())
			{
			case "Texture2D": return new Texture2D(2, 2) { name = name };
			case "AudioClip": return new AudioClip() { name = name };
			case "TextAsset": return new TextAsset(_body) { name = name };
			default: return PrefabLoader.Parse(_body, name);
			}
		}

		public AssetBundleRequest LoadAllAssetsAsync()
		{
			return new AssetBundleRequest(m_assets != null ? (Object[])m_assets.Clone() : new Object[0]);
		}

		// drops the bundle; with true the assets loaded from it are destroyed too
		public void Unload(bool _unloadAllLoadedObjects)
		{
			if (_unloadAllLoadedObjects && m_assets != null)
			{
				foreach (Object o in m_assets) Destroy(o);
			}
			m_assets = null;
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		readonly Object[] m_assets;

		// completes on the next frame
		internal AssetBundleRequest(Object[] _assets)
		{
			m_assets = _assets;
			m_Progress = 0.5f;
			PlayerHost.Later(Complete);
		}

		public Object[] allAssets { get { return isDone ? m_assets : null; } }
	}
}
