/*
 * Builds a flat mesh with one textured quad per grid cell and attaches it to this game object.
 * Awake creates the mesh once, Generate clears and refills it from a list of cell coordinates, and
 * OnDestroy clears it again. Each cell gets four vertices, UVs covering the whole texture, and two
 * triangles, after which the mesh goes to a MeshFilter and the texture goes to the renderer's
 * material.
 */
using UnityEngine;

public class PuzzleStageGrid : MonoBehaviour {

	Mesh m_mesh;

	////////////////////////////////////////
	/// <summary>
	/// 生成時のみ初期化
	/// </summary>
	void Awake() {
		this.m_mesh = new Mesh();
	}

	////////////////////////////////////////
	/// <summary>
	/// 破棄
	/// </summary>
	void OnDestroy() {
		this.Unload();
	}

	////////////////////////////////////////
	void Unload() {
		if(0 < this.m_mesh.vertices.GetArrayLength()) {
			this.m_mesh.Clear();
		}
	}

	////////////////////////////////////////
	public void Generate(IntVector2[] _area_array, Texture _texture, Vector2 _size) {
		int l_area_array_length = _area_array.GetArrayLength();
		if(l_area_array_length < 0) {
			return;
		}

		//メッシュクリア
		this.Unload();

		float l_size_x = _size.x;
		float l_size_y = _size.y;

		int l_vertex_count = 4 * l_area_array_length;
		var l_vertex_array = new Vector3[l_vertex_count];
		var l_uv_array = new Vector2[l_vertex_count];

		var l_triangle_array = new int[6 * l_area_array_length];
		int l_vertex_idx, l_triangle_idx;
		for(int l_i = 0;l_i < l_area_array_length;++l_i) {
			var l_area = _area_array[l_i];

			l_vertex_idx = (l_i+0) * 4;

			float l_x0 = l_area.x * l_size_x;
			float l_x1 = l_x0 + l_size_x;
			// Y is negated so that larger row numbers go downward; for example, cell (2,1) with
			// size (1,1) spans x 2..3 and y -1..-2.
			float l_y0 = -l_area.y * l_size_y;
			float l_y1 = l_y0 - l_size_y;

			// Cell i owns vertices 4i..4i+3 in the order bottom-left, top-left, bottom-right,
			// top-right, and the UVs below follow the same order.
			l_vertex_array[l_vertex_idx + 0] = new Vector3(l_x0, l_y1, 0.0f);
			l_vertex_array[l_vertex_idx + 1] = new Vector3(l_x0, l_y0, 0.0f);
			l_vertex_array[l_vertex_idx + 2] = new Vector3(l_x1, l_y1, 0.0f);
			l_vertex_array[l_vertex_idx + 3] = new Vector3(l_x1, l_y0, 0.0f);

			l_vertex_idx = (l_i+0) * 4;
			l_uv_array[l_vertex_idx + 0] = new Vector2(0.0f, 0.0f);
			l_uv_array[l_vertex_idx + 1] = new Vector2(0.0f, 1.0f);
			l_uv_array[l_vertex_idx + 2] = new Vector2(1.0f, 0.0f);
			l_uv_array[l_vertex_idx + 3] = new Vector2(1.0f, 1.0f);

			l_triangle_idx = (l_i+0) * 6;
			l_vertex_idx = (l_i+0) * 4;
			// The two triangles are (0,1,2) and (2,1,3) relative to the cell's first vertex.
			l_triangle_array[l_triangle_idx + 0] = l_vertex_idx + 0;
			l_triangle_array[l_triangle_idx + 1] = l_vertex_idx + 1;
			l_triangle_array[l_triangle_idx + 2] = l_vertex_idx + 2;
			l_triangle_array[l_triangle_idx + 3] = l_vertex_idx + 2;
			l_triangle_array[l_triangle_idx + 4] = l_vertex_idx + 1;
			l_triangle_array[l_triangle_idx + 5] = l_vertex_idx + 3;
		}

		this.m_mesh.name = "grid";
		this.m_mesh.vertices = l_vertex_array;
		this.m_mesh.uv = l_uv_array;
		this.m_mesh.triangles = l_triangle_array;
		this.m_mesh.Optimize();
		var l_mesh_filter = this.gameObject.AddComponentWithoutDupli<MeshFilter>();
		l_mesh_filter.mesh = this.m_mesh;

		var l_mesh_renderer = this.gameObject.GetComponent<MeshRenderer>();
		if(l_mesh_renderer != null) {
			// Reading .material gives this renderer its own material instance, so the texture
			// change does not touch the shared asset.
			l_mesh_renderer.material.mainTexture = _texture;
		}
	}
}
