/*
 * Loads the puzzle map for a world and scrolls its layers sideways as the stage rotates. LoadMap
 * fetches the map asset, falling back to world 1 when it is missing. __LoadMap then replaces the
 * old map, records each layer's start layout and makes one camera per layer for each camera
 * anchor. UpdateOrigin captures the layer positions and stage angle as a base, and SetUpdateSec
 * opens a time window. During that window Update shifts each layer from the base by an amount tied
 * to the angle change since the base, wrapping within MAP_WIDTH.
 */
using UnityEngine;
using System;

public class PuzzleMapController : AbstractManager<PuzzleMapController> {
	[Serializable]
	public class Objects {
		public Transform TransStageCenter = null;
		public Transform[] TransCamera = null;
		public Camera CameraTemplate = null;
	}
	[SerializeField]
	private Objects m_Objects;
	[SerializeField]
	private float m_OffsetTop;

	/// <summary>
	/// Per-layer scroll state: InitPosition is the layout set at build time, and CurPosition is the
	/// origin the tilt offset is added to. After build, only x of CurPosition changes.
	/// </summary>
	private class ParallaxObject
	{
		public PuzzleMap.LayerInfo	Layer;
		public Vector3				InitPosition = Vector3.zero;
		public Vector3				CurPosition = Vector3.zero;

		public ParallaxObject Duplicate()
		{
			var param = new ParallaxObject();
			param.Layer = new PuzzleMap.LayerInfo();
			param.Layer.LayerObject = GameObject.Instantiate<GameObject>(Layer.LayerObject);
			param.Layer.ScrollPixel = Layer.ScrollPixel;
			return param;
		}
	}

	// ローカル変数
	private int m_world = -1;
	private PuzzleMap	m_map;
	private ParallaxObject[] m_parallax_obj = null;
	private float m_stg_angle;
	private float m_draw_screen_width;
	/// <summary>
	/// Seconds of scrolling left; UpdateScroll does nothing once this reaches zero.
	/// </summary>
	private float m_update_sec				= 0;	// 残りの更新時間

	/// <summary>
	/// Width over which layer x positions wrap; each layer starts at x = -1136, half of it.
	/// </summary>
	private static readonly int MAP_WIDTH = 2272;

	//==============================================================
	// 公開関数
	//==============================================================

	/// <summary>
	/// ネットワークよりマップを読み込む
	/// </summary>
	/// <param name="_world"></param>
	//--------------------------------------------------------------
	public void LoadMap( int _world )
	{
		// The world is recorded before the asset arrives, so a second request for the same world
		// while loading also returns here.
		if( m_world == _world ) {
			return;
		}
		m_world = _world;

		// リソースのロード
		int hdl = 0;
		hdl = GameResourceManager.LoadFromCacheOrDownload<UnityEngine.Object>(AssetVersionConfig.eAssetType.PUZZLE_MAP,_world,eResGroup.None,( UnityEngine.Object x ) =>
		{
			// A missing asset for the requested world loads world 1's map instead, while m_world
			// keeps the requested number.
			if( x == null ) {
				int fall_back_hdl = 0;
				fall_back_hdl = GameResourceManager.LoadFromCacheOrDownload<UnityEngine.Object>(AssetVersionConfig.eAssetType.PUZZLE_MAP,1,eResGroup.None,( UnityEngine.Object y ) => {
					__LoadMap( fall_back_hdl );
					return;
				});
			} else {
				__LoadMap( hdl );
			}
			return;
		});
	}

	/// <summary>
	/// マップを読み込む
	/// </summary>
	/// <param name="_res_hdl">ロードしたリソース</param>
	//--------------------------------------------------------------
	private void __LoadMap( int _res_hdl )
	{
		//
		// パズルマップの作成
		//
		DeleteMap();

		// Cameras are rebuilt only when a map was created; after a failed load m_map is null and
		// IsLoadedMap is false.
		bool is_ready = CreateMap( _res_hdl );
		if( is_ready ) {
			DuplicateCamera(m_map.LayerInfoArray.Length, m_map.FrontLayerIndex);
		}

		// 追加処理
		if( m_world == 4 && m_map != null ) {
			// World 4 maps may carry a PuzzleMap04 whose water levels follow the stage's
			// configured water height.
			var custom_map = m_map.GetComponent<PuzzleMap04>();
			if( custom_map != null ) {
				custom_map.SetWater( GameDataManager.PuzzleConfig.StageSettings.water_height );
			}
		}
	}

	/// <summary>
	/// マップを読み込んだか
	/// </summary>
	//--------------------------------------------------------------
	public bool IsLoadedMap()
	{
		return ( m_map != null );
	}

	/// <summary>
	/// マップを作成する
	/// </summary>
	//--------------------------------------------------------------
	private bool CreateMap( int _res_map_hdl )
	{

		GameObject prefab = GameResourceManager.CreateObject( _res_map_hdl );
		GameResourceManager.Unload( _res_map_hdl );

		if( prefab != null ) {
			m_map = prefab.GetComponent<PuzzleMap>();
		}
		if( m_map == null ) { return false; }

		m_map.transform.Reset( this.transform );

		// Visible width in UI units: the screen aspect ratio times NGUI_SCREEN_HEIGHT.
		m_draw_screen_width = (float)Screen.width / Screen.height * UIUtility.NGUI_SCREEN_HEIGHT;
		// 背景を作成する
		BuildParallaxObject( -0.5f * m_draw_screen_width, m_map.FrontLayerIndex );

		return true;
	}

	/// <summary>
	/// マップを削除する
	/// </summary>
	//--------------------------------------------------------------
	private void DeleteMap()
	{
		if( m_map != null ) {
			Destroy( m_map.gameObject );
			m_map = null;
		}
	}

	/// <summary>
	/// スクロールオブジェクトを生成する
	/// </summary>
	/// <param name="_offset_x">横幅</param>
	/// <param name="_front_layer_idx"></param>
	//--------------------------------------------------------------
	private void BuildParallaxObject( float _offset_x, int _front_layer_idx )
	{
		var layer_array = m_map.LayerInfoArray;
		if( layer_array == null ) { return; }

		// 再配置
		int layer_num = layer_array.Length;
		// Null layers are skipped without advancing idx, so later layers move up a slot and the
		// last entries stay null; UpdateScroll skips null entries.
		m_parallax_obj = new ParallaxObject[layer_num];

		int idx = 0;

		foreach( var layer in layer_array ) {

			if( layer == null ) { continue; }


			var param = new ParallaxObject();

			param.Layer = new PuzzleMap.LayerInfo();
			param.Layer.LayerObject = layer.LayerObject;
			param.Layer.ScrollPixel = layer.ScrollPixel;

			param.InitPosition = layer.LayerObject.transform.localPosition;
			// Every layer starts at x = -MAP_WIDTH / 2 = -1136 and keeps its own y.
			param.InitPosition.x = -0.5f * MAP_WIDTH;
			// Later layers get smaller z, and layers from the front index on are lowered by a
			// further 200. Example: 4 layers with front index 2 give z 40, 30, -180 and -190.
			param.InitPosition.z = 10f * (layer_num - idx);

			if( idx >= _front_layer_idx ) {
				param.InitPosition.z -= 200f;	// 手前に表示するものだけ
			}

			param.CurPosition = param.InitPosition;

			m_parallax_obj[idx] = param;

			++idx;
		}

		// スクロール速度更新
		SetUpdateSec( 0.1f );
	}

	/// <summary>
	/// クローンを生成する
	/// </summary>
	/// <param name="_dupli"></param>
	//--------------------------------------------------------------
	private void SetupClones( Transform _dupli )
	{
		// Destroys every chip under the clone whose PuzzleMapChipAttribute has IsNotDuplicate set.
		if( _dupli == null ) { return; }

		PuzzleMapChipAttribute[] attr_array = _dupli.GetComponentsInChildren<PuzzleMapChipAttribute>();
		if( attr_array == null ) { return; }

		foreach( var attr in attr_array ) {

			if( attr == null ) { continue; }

			if( attr.IsNotDuplicate ) {
				// 消す
				Destroy( attr.gameObject );
			}
		}
	}

	/// <summary>
	/// カメラを複製する
	/// </summary>
	/// <param name="_layer_num"></param>
	/// <param name="_front_layer_idx"></param>
	//--------------------------------------------------------------
	private void DuplicateCamera( int _layer_num, int _front_layer_idx )
	{
		// リセット
		foreach( var cams in m_Objects.TransCamera ) {
			// The children of each camera anchor are destroyed first, so cameras from an earlier
			// map don't remain.
			foreach( Transform trans in cams ) {
				Destroy( trans.gameObject );
			}
		}


		// カメラの設定

		Rect rect = new Rect(0f,0f,1f,1f);
		// The viewport is anchored at the bottom and shortened by m_OffsetTop UI units, which
		// leaves that strip at the top uncovered; an offset of 0 gives full height.
		rect.height = (UIUtility.NGUI_SCREEN_HEIGHT - m_OffsetTop) / UIUtility.NGUI_SCREEN_HEIGHT;


		for( int i = 0; i < _layer_num; ++i ) {

			string cam_name = string.Format( "MapCamera{0:00}", i );
			string layer_name = string.Format( "MapLayer{0:00}", i );

			// Each camera sees only the Unity layer named MapLayerNN with the same index.
			int cull_mask = 1 << LayerMask.NameToLayer( layer_name );

			// From the front index on, depth gets +10 so those layers draw after the back ones; a
			// negative front index keeps depth equal to the index. Example: 4 layers with front
			// index 2 give depths 0, 1, 12 and 13.
			int depth = ( _front_layer_idx >= 0 && i >= _front_layer_idx ) ? i + 10 : i;

			foreach( var trans in m_Objects.TransCamera ) {

				Camera cam = Instantiate<Camera>(m_Objects.CameraTemplate);
				cam.name = cam_name;
				cam.transform.Reset(trans);

				cam.cullingMask = cull_mask;
				cam.depth = depth;
				// With no clearing, each camera draws over the output of lower-depth cameras,
				// which stacks the layers.
				cam.clearFlags = CameraClearFlags.Nothing;
				cam.rect = rect;
			}
		}
	}

	/// <summary>
	/// リセットする
	/// </summary>
	//--------------------------------------------------------------
	public void Reset()
	{
		// リソースが無ければ弾く
		if( !IsLoadedMap() ) {
			return;
		}

		//------------------------------
		// 原点の更新
		//------------------------------

		// ステージ角度更新
		m_stg_angle = 0f;

		// Restores each layer origin and sets the base angle to 0, so the next scroll window
		// applies the full current stage angle to the initial layout.
		int arr_len = Utility.GetArrayLength( m_parallax_obj );
		for( int i = 0; i < arr_len; ++i ) {
			var parallax = m_parallax_obj[i];
			parallax.CurPosition = parallax.InitPosition;
		}

		// スクロール速度更新
		SetUpdateSec( 0.01f );
	}

	/// <summary>
	/// スクロール原点を更新する
	/// </summary>
	//--------------------------------------------------------------
	public void UpdateOrigin()
	{
		// リソースが無ければ弾く
		if( !IsLoadedMap() ) {
			return;
		}

		// ステージ角度更新
		m_stg_angle = m_Objects.TransStageCenter.localEulerAngles.z;

		// 原点となる座標の更新
		foreach( var parallax in m_parallax_obj ) {
			parallax.CurPosition.x = parallax.Layer.LayerObject.transform.localPosition.x;
		}
	}

	/// <summary>
	/// スクロール速度を更新する
	/// </summary>
	/// <param name="_sec"></param>
	//--------------------------------------------------------------
	public void SetUpdateSec( float _sec )
	{
		// The larger value wins, so a short request never cuts off a longer window that is still
		// running.
		m_update_sec = Mathf.Max( _sec, m_update_sec );
	}

	//==============================================================
	// プライベート関数
	//==============================================================

	/// <summary>
	/// 更新
	/// </summary>
	//--------------------------------------------------------------
	private void Update()
	{
		UpdateScroll();
	}

	/// <summary>
	/// スクロールを更新する
	/// </summary>
	//--------------------------------------------------------------
	private void UpdateScroll()
	{
		// リソースが無ければ弾く
		if( !IsLoadedMap() ) {
			return;
		}

		if( m_update_sec <= 0f ) {
			return;
		}
		m_update_sec -= TimeManager.DeltaTime;

		// 角度変化量を計測する
		var angle = m_Objects.TransStageCenter.localEulerAngles.z;

		var stg_ofs_ang = angle - m_stg_angle;
		// Euler angles wrap, so a difference beyond ±DEG_PI is shifted by DEG_PI_2 toward zero,
		// which gives the shorter rotation.
		if( stg_ofs_ang > MathHelper.DEG_PI || stg_ofs_ang < -MathHelper.DEG_PI ) {
			stg_ofs_ang += -Mathf.Sign( stg_ofs_ang ) * MathHelper.DEG_PI_2;
		}

		// A tilt of DEG_PI_H or more counts as full, so each layer shifts at most ScrollPixel
		// either way.
		var ofs_ang = Mathf.Clamp( stg_ofs_ang / MathHelper.DEG_PI_H, -1f, 1f );

		// 背景をスクロールさせる
		foreach( var parallax in m_parallax_obj ) {

			if( parallax == null ) { continue; }

			var pos = parallax.CurPosition;

			// The offset is applied in a 0-based frame with InitPosition.x removed, wrapped once
			// into [0, MAP_WIDTH), then shifted back. Example: origin x -1136, ScrollPixel 30 and
			// ofs_ang 0.5 give 15, which is kept, so x is -1121. Origin 1129 gives 2280, which
			// wraps to 8, so x is -1128.
			pos.x += ofs_ang * parallax.Layer.ScrollPixel - parallax.InitPosition.x;

			if( pos.x < 0f ) {
				pos.x += MAP_WIDTH;
			} else if( pos.x >= MAP_WIDTH ) {
				pos.x -= MAP_WIDTH;
			}

			pos.x += parallax.InitPosition.x;

			parallax.Layer.LayerObject.transform.localPosition = pos;
		}
	}
}
