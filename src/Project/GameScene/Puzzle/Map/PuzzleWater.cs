/*
 * Builds two meshes for a water band: a surface strip split into m_MeshDivision columns running
 * from y = -m_HeightSurface up to 0, and a single in-water quad from -m_HeightInWater up to
 * -m_HeightSurface. Both are m_Width wide and centred on x = 0. Start generates both meshes and
 * takes the surface renderer's material. Update then advances two phase values at their own speeds
 * and writes them to the shader as _Rot1 and _Rot2. The meshes are cleared on destroy.
 */
using UnityEngine;

public class PuzzleWater : MonoBehaviour
{
	[SerializeField]
	private GameObject m_ObjSurface = null;
	[SerializeField]
	private GameObject m_ObjInWater = null;

	[SerializeField]
	private int	m_MeshDivision		= 3;
	[SerializeField]
	private float m_Width			= 2048f;
	[SerializeField]
	private float m_HeightSurface	= 221f;
	[SerializeField]
	private float m_HeightInWater	= 915f;

	[SerializeField]
	private float m_TimeSpeed1		= 1f;
	[SerializeField]
	private float m_TimeSpeed2		= 1f;

	private Mesh m_mesh_surf		= new Mesh();
	private Mesh m_mesh_in			= new Mesh();

	private Vector3 m_prev_scale		= Vector3.one;
	private Material m_material			= null;

	/// <summary>
	/// Property IDs are looked up once per instance, so Update avoids string lookups each frame.
	/// </summary>
	private readonly int ROT01_ID		= Shader.PropertyToID("_Rot1");
	private readonly int ROT02_ID		= Shader.PropertyToID("_Rot2");

	private float m_rot1				= 0f;
	private float m_rot2				= 0f;

	private ScalableUI m_parent_scalable_ui = null;


	//==============================================================
	// プライベート関数(Unity)
	//==============================================================

	//--------------------------------------------------------------
	/// <summary>
	/// 起動直後
	/// </summary>
	//--------------------------------------------------------------
	void Start()
	{
		// Finds a ScalableUI on this object or a parent for UpdateMesh, then builds both meshes.
		m_parent_scalable_ui = GetComponentInParent<ScalableUI>();
		this.GenerateMesh();
	}

	//--------------------------------------------------------------
	/// <summary>
	/// 解放直前
	/// </summary>
	//--------------------------------------------------------------
	void OnDestroy()
	{
		// メッシュを解放する
		if( !Utility.IsNullOrEmpty( m_mesh_surf.vertices ) ) {
			m_mesh_surf.Clear();
		}
		if( !Utility.IsNullOrEmpty( m_mesh_in.vertices ) ) {
			m_mesh_in.Clear();
		}
	}

	//==============================================================
	// プライベート関数
	//==============================================================

	//--------------------------------------------------------------
	/// <summary>
	/// メッシュを生成する
	/// </summary>
	//--------------------------------------------------------------
	private void GenerateMesh()
	{
		this.GenerateMeshSurface();
		this.GenerateMeshInWater();
	}

	//--------------------------------------------------------------
	/// <summary>
	/// 水面のメッシュを作成する
	/// </summary>
	//--------------------------------------------------------------
	private void GenerateMeshSurface() {
		float harf_width = m_Width * 0.5f;

		// Column width and per-column u step. Example: width 2048 and 3 divisions put the column
		// edges at x -1024, -341.3, 341.3 and 1024, with u at 0, 1/3, 2/3 and 1.
		float width = m_Width / m_MeshDivision;
		float uv_height = 1f / m_MeshDivision;

		// 頂点
		int vtx_num = 2 * (m_MeshDivision+1); // 2 * (n + 1)

		Vector3[] vertices = new Vector3[vtx_num];
		Vector2[] uv0 = new Vector2[vtx_num];
		Vector2[] uv1 = new Vector2[vtx_num];

		// 三角形用の配列(3角形1組)
		int[] objTriangles = new int[m_MeshDivision * 2 * 3]; // n * 2 * 3

		// Each column edge adds two vertices: the even index at the bottom (y = -m_HeightSurface,
		// v = 0) and the odd index at the top (y = 0, v = 1).
		for( int k = m_MeshDivision+1, i = 0; i < k; ++i )
		{
			// 座標
			int vtx_idx0 = i * 2;

			float x = i * width - harf_width;
			vertices[vtx_idx0++] = new Vector3( x, -m_HeightSurface, 0 );

			vertices[vtx_idx0] = new Vector3( x, 0, 0 );

			// UV
			int vtx_uv_idx0 = i * 2;

			float u = (float)i*uv_height;
			uv0[vtx_uv_idx0++] = new Vector2( u, 0 );

			uv0[vtx_uv_idx0] = new Vector2( u, 1 );

			// UV2
			int uv2_idx = i * 2;

			// uv2.x is 0 on bottom vertices and 1 on top ones, and uv2.y is always 0.
			uv1[uv2_idx++] = new Vector2( 0f, 0f );
			uv1[uv2_idx] = new Vector2( 1f, 0f );
		}

		for( int i = 0; i < m_MeshDivision; ++i ) {
			// Each column becomes two triangles, (b0, t0, b1) and (b1, t0, t1), where b and t are
			// the bottom and top vertex of an edge; both have the same winding.
			int t_idx0 = i * 6;
			int idx0 = i * 2;

			// 三角形用の配列(3角形1組)
			objTriangles[t_idx0++] = idx0;
			objTriangles[t_idx0++] = idx0 + 1;
			objTriangles[t_idx0++] = idx0 + 2;

			objTriangles[t_idx0++] = idx0 + 2;
			objTriangles[t_idx0++] = idx0 + 1;
			objTriangles[t_idx0] = idx0 + 3;
		}

		// Clearing first means a regenerated mesh never pairs new vertices with old triangle
		// indices.
		if( m_mesh_surf.vertexCount > 0 ) {
			m_mesh_surf.Clear();
		}

		m_mesh_surf.name = "surface";
		m_mesh_surf.vertices = vertices;
		m_mesh_surf.uv = uv0;
		m_mesh_surf.uv2 = uv1;
		m_mesh_surf.triangles = objTriangles;
		m_mesh_surf.Optimize();

		MeshFilter mesh_filter = m_ObjSurface.AddComponentWithoutDupli<MeshFilter>();
		mesh_filter.mesh = m_mesh_surf;

		// マテリアル取得
		MeshRenderer mesh_renderer = m_ObjSurface.GetComponent<MeshRenderer>();
		if( mesh_renderer != null ) {
			// Renderer.material gives this renderer its own material instance, so the shader
			// values set in Update stay local to this water.
			m_material = mesh_renderer.material;
		}
	}

	//--------------------------------------------------------------
	/// <summary>
	/// 水中のメッシュを作成する
	/// </summary>
	//--------------------------------------------------------------
	private void GenerateMeshInWater() {
		float harf_width = m_Width * 0.5f;

		// The in-water quad ends where the surface strip begins, at -m_HeightSurface, so the two
		// meshes meet without a gap.
		float y1 = -m_HeightInWater;
		float y2 = -m_HeightSurface;

		// 頂点
		Vector3[] vertices = new Vector3[]{
			new Vector3( -harf_width,  y1, 0 ),
			new Vector3( -harf_width,  y2, 0  ),
			new Vector3( harf_width,  y1, 0  ),
			new Vector3( harf_width,  y2, 0 )
		};

		// UV0
		Vector2[] uv0 = new Vector2[]{
			new Vector2( 0f, 0f ),
			new Vector2( 0f, 1f ),
			new Vector2( 1f, 0f ),
			new Vector2( 1f, 1f )
		};

		// 三角形用の配列(3角形1組)
		int[] objTriangles = new int[]{ 0, 1, 2, 2, 1, 3 };

		if( m_mesh_in.vertexCount > 0 ) {
			m_mesh_in.Clear();
		}

		m_mesh_in.name = "in_water";
		m_mesh_in.vertices = vertices;
		m_mesh_in.uv = uv0;
		m_mesh_in.triangles = objTriangles;
		m_mesh_in.Optimize();

		MeshFilter mesh_filter = m_ObjInWater.AddComponentWithoutDupli<MeshFilter>();
		mesh_filter.mesh = m_mesh_in;
	}

	//--------------------------------------------------------------
	/// <summary>
	/// 更新
	/// </summary>
	//--------------------------------------------------------------
	void Update()
	{
		// If the surface object has no MeshRenderer, no material is found and no shader values are
		// sent.
		if( m_material == null ) { return; }

		// マテリアルのシェーダに送る値を更新する
		// リソースが動かない場合は、シリアライズする必要あり
		float delta_time = TimeManager.DeltaTime;
		m_rot1 += delta_time * m_TimeSpeed1;
		// A phase that passes PI_2 is brought back by one PI_2. One subtraction per frame is
		// enough while a frame's step stays below PI_2.
		if( m_rot1 > MathHelper.PI_2 ) {
			m_rot1 -= MathHelper.PI_2;
		}
		m_material.SetFloat( ROT01_ID, m_rot1 );

		m_rot2 += delta_time * m_TimeSpeed2;
		if( m_rot2 > MathHelper.PI_2 ) {
			m_rot2 -= MathHelper.PI_2;
		}
		m_material.SetFloat( ROT02_ID, m_rot2 );
	}

	//--------------------------------------------------------------
	/// <summary>
	/// 更新(Late)
	/// </summary>
	//--------------------------------------------------------------
	void LateUpdate()
	{
	}

	//--------------------------------------------------------------
	/// <summary>
	/// メッシュを更新する
	/// </summary>
	//--------------------------------------------------------------
	private void UpdateMesh(bool _is_force_update)
	{
		// Only records the parent scale. It returns early when there is no ScalableUI, or when the
		// scale is unchanged and no forced update is asked for.
		if( m_parent_scalable_ui == null || ( m_parent_scalable_ui.Scale == m_prev_scale && !_is_force_update ) ) {
			return;
		}

		var curr_scale = m_parent_scalable_ui.Scale;
		m_prev_scale = curr_scale;
	}
}
