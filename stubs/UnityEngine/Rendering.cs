// Stand-in of the Unity engine: Shader, Material, Mesh, MeshFilter, Renderer and MeshRenderer (data holders, nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();

		public static int PropertyToID(string _name)
		{
			lock (s_ids)
			{
				if (!s_ids.TryGetValue(_name, out int id)) s_ids[_name] = id = s_ids.Count + 1;
				return id;
			}
		}
	}

	public class Material : Object
	{
		readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();

		public Color color = Color.white;
		public Texture mainTexture;

		internal Material() { }

		public void SetFloat(int _id, float _value) { m_floats[_id] = _value; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Vector2[] uv2 = new Vector2[0];

		public int vertexCount { get { return vertices.Length; } }

		public void Clear()
		{
			vertices = new Vector3[0];
			triangles = new int[0];
			uv = new Vector2[0];
			uv2 = new Vector2[0];
		}

		public void Optimize() { }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Renderer : Component
	{
		Material[] m_materials;

		// as in Unity, reading the material of a renderer that has none gives it its own
		public Material material
		{
			get { return materials[0]; }
			set { materials = new[] { value }; }
		}

		public Material[] materials
		{
			get
			{
				if (m_materials == null || m_materials.Length == 0) m_materials = new[] { new Material() { name = gameObject.name } };
				return m_materials;
			}
			set { m_materials = value; }
		}
	}

	public class MeshRenderer : Renderer { }
}
