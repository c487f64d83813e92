// Stand-in of the Unity engine: Texture, Texture2D and TextureFormat (pixels kept in memory, nothing is drawn).
namespace UnityEngine
{
	/// <summary>
	/// Apply does nothing in this stub, unlike Unity, which uploads the changed pixels to the GPU.
	/// </summary>
	public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public virtual int width { get; internal set; }
		public virtual int height { get; internal set; }
	}

	public class Texture2D : Texture
	{
		static Texture2D s_white;

		Color[] m_pixels;

		public Texture2D(int _width, int _height, TextureFormat _format = TextureFormat.RGBA32, bool _mipmap = true)
		{
			width = _width;
			height = _height;
			m_pixels = new Color[_width * _height];
		}

		public static Texture2D whiteTexture
		{
			get
			{
				if (s_white == null)
				{
					s_white = new Texture2D(4, 4) { name = "UnityWhite" };
					for (int i = 0; i < s_white.m_pixels.Length; ++i) s_white.m_pixels[i] = Color.white;
				}
				return s_white;
			}
		}

		public void SetPixels(int _x, int _y, int _blockWidth, int _blockHeight, Color[] _colors)
		{
			for (int y = 0; y < _blockHeight; ++y)
				for (int x = 0; x < _blockWidth; ++x)
					m_pixels[(_y + y) * width + _x + x] = _colors[y * _blockWidth + x];
		}

		public void Apply() { }
	}
}
