/*
 * Works out where a puzzle character can move on a grid. MarkReachableArea runs a
 * lowest-cost-first search from a start cell and keeps the best Node per cell in m_node_table. The
 * land rules use horizontal steps that may shift one cell along or against IntVector2.up. If the
 * start cell is water, water rules apply instead, with eight directions between water cells. Each
 * stored node records the move that reached it, so SearchPath can rebuild a route backwards.
 * CanMoveArea reports whether a cell is reachable without a death cell or an ice stop.
 * SetTableSize must run before the table-based methods, while SearchNextAreaPath is a static
 * one-step land query that does not use the table.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathFinder 
{
	/// <summary>
	/// Holds at most one node per cell, which is the best one found so far.
	/// </summary>
	private Table<Node>		m_node_table;					// ノード保管テーブル

	public PathFinder()
	{
	}

	public void SetTableSize( int _size )
	{
		// Both dimensions use _size, so the grid has to fit in a _size by _size square.
		m_node_table = new Table<Node>( _size, _size );
	}

	// 移動可能な経路を探します（噴水対応版）
	public static PathInfo SearchNextAreaPath( 
		Table<PuzzleStageController.PuzzleObjectData> _pzl_obj_tbl_f,
		Table<PuzzleStageController.PuzzleObjectData> _pzl_obj_tbl_b,
		Table<PuzzleStageController.AreaEffectData> _aed_tbl,
		IntVector2 _cur_area, 
		IntVector2 _move_vec )
	{
		// 陸上の経路を探します
		Node next_node = SearchNextNodeLand( 
			_pzl_obj_tbl_f,
			_pzl_obj_tbl_b,
			_aed_tbl,
			_cur_area, _move_vec );
		
		// 移動可能な場所がなかった
		if( next_node == null ) {
			return null;
		}

		// 行き先を求める
		next_node.Area = _cur_area + next_node.Path.Move;
		return next_node.Path;
	}


	// プレイヤーが初期地点から到達可能なマスに印をつける
	public bool MarkReachableArea( 
		Table<PuzzleStageController.PuzzleObjectData> _pzl_obj_tbl_f,
		Table<PuzzleStageController.PuzzleObjectData> _pzl_obj_tbl_b,
		Table<PuzzleStageController.AreaEffectData> _aed_tbl,
		IntVector2 _start_area )
	{
		if( _pzl_obj_tbl_f == null ||
			_pzl_obj_tbl_b == null ||
			_pzl_obj_tbl_f.IsExistElement( _start_area ) == false ) {
			// If the tables are missing or the start lies outside the front table, this returns
			// false and leaves the previous table untouched.
			return false;
		}

		// クリーンアップ
		m_node_table.Clear();

		// 水中スタートか
		bool is_in_water = false;
		PuzzleStageController.AreaEffectData area_effect = _aed_tbl.GetData( _start_area );
		// The mode is fixed by the start cell for the whole search. A land search can step into a
		// water cell, but SearchNextNodeLand refuses to continue from one.
		is_in_water = (area_effect != null && PuzzleConfig.IsOverlapEffect( area_effect.MixedType, PuzzleConfig.EffectType.Water ) );

		// 移動可能なエリアにマークをつける
		MarkTable(
			_pzl_obj_tbl_f,
			_pzl_obj_tbl_b,
			_aed_tbl,
			_start_area,
			is_in_water );

		return true;
	}

	// テーブルの移動可否のマークをつける
	private void MarkTable(
		Table<PuzzleStageController.PuzzleObjectData> _pzl_obj_tbl_f,
		Table<PuzzleStageController.PuzzleObjectData> _pzl_obj_tbl_b,
		Table<PuzzleStageController.AreaEffectData> _aed_tbl,
		IntVector2 _start_area,
		bool _is_water )
	{
		// 陸上用か水中用か
		SearchNodeFunc search_func = null;
		Vector2[] check_vec = null;
		if( _is_water == true ) {
			search_func = SearchNextNodeWater;	// 次の移動を探す関数
			check_vec = CHECK_VEC_WATER;
		}
		else {
			search_func = SearchNextNodeLand;	// 次の移動を探す関数
			check_vec = CHECK_VEC_LAND;
		}
		
		// スタート地点のノード
		Node start_node			= new Node();
		start_node.Area			= _start_area;
		start_node.Cost			= 0;
		// The start node's Move stays zero, and its Cost of 0 makes it the first node expanded.
		start_node.Path			= new PathInfo();
		start_node.Path.Area	= _start_area;		

		// スタートノードを登録
		var node_list			= new List<Node>();
		node_list.Add( start_node );

		// 移動予定地を全探査
		while( 0 < node_list.Count ) {
			// コストが低い移動予定地を探査する
			Node cur_node = GetLowestConstNode( node_list );
			node_list.Remove( cur_node );
			if( cur_node == null ) {
				continue;
			}

			// 四方法に対して探査
			foreach( Vector2 check_dir in check_vec ) {
				// 開始地点なら飛ばす
				if( _start_area == cur_node.Area + (IntVector2)check_dir ) {
					continue;
				}

				// 移動経路を求める
				Node next_node = search_func( 
					_pzl_obj_tbl_f,
					_pzl_obj_tbl_b,
					_aed_tbl,
					cur_node.Area, (IntVector2)check_dir );

				if( next_node != null ) {
					// The destination uses the actual move, which can differ from check_dir by one
					// vertical cell. For example, check (1,0) with a climb gives Move (1,1).
					next_node.Area			= cur_node.Area + next_node.Path.Move;	// 次の移動先
					next_node.Cost			= cur_node.Cost + 1;					// 移動先はコストが１つ増える
					// Death status carries forward: every node reached through a spike cell is
					// marked too, unless a better route later replaces it.
					next_node.IsDeathNode	|= cur_node.IsDeathNode;				// 毒沼上で行うと死亡
					
					// 次にたどれるノードなら
					if( IsEnableNode( next_node ) == true ) {
						// ノードを検索する候補に
						cur_node.NextNode = next_node;
						node_list.Add( next_node );

						// その探査位置に移動出来ます
						SetNode( next_node, next_node.Area );
						continue;
					}	
				}	
			}
		}

		// 元居た場所にもポイントをつける
		SetNode( null, _start_area );
		
		// 各ノードに対して移動属性を設定する
		foreach( Node node in m_node_table.GetTable() ) {
			if( node == null ) {
				continue;
			}

			// 各エリアの移動属性を設定する
			SetNodeAttribute(
				_pzl_obj_tbl_f,
				node,
				_is_water );
		}
		
	}

	// クリーンアップ
	public void Clear()
	{
		m_node_table.Clear();
	}

	// このノードはたどれるか
	private bool IsEnableNode( Node _node )
	{
		// ノードがない||検査マスに移動出来ないなら使えない
		if( _node == null ||
			_node.Path.Move == (IntVector2)Vector2.zero ) {
			// A node whose Move is zero does not go anywhere, so it is rejected.
			return false;
		}

		// 現状のノードがないないか（なら使える)
		Node cur_node = GetNode( _node.Area );
		if( cur_node == null ) {
			return true;
		}

		// あるなら再度候補に
		return cur_node.Cost > _node.Cost || ( cur_node.IsDeathNode == true && _node.IsDeathNode == false );
	}

	// 指定位置に移動するための道筋を検索します
	public PathInfo[] SearchPath( IntVector2 _area )
	{
		int x = _area.x;
		int y = _area.y;

		// パスが見つかっていれば移動できるはずなのでノードをたどる
		var area_list = new List<PathInfo>();
		// The table is indexed row first, so y comes before x.
		Node cur_node = GetNode( y, x );				// 現在のノード
		while( cur_node != null ) {
			area_list.Add( cur_node.Path );
			// Stepping back by Move reaches the previous cell. The null start cell ends the loop,
			// so the route after Reverse runs from the first step to the target, and an unreached
			// target gives an empty array.
			IntVector2 prev_area = cur_node.Area - cur_node.Path.Move;
			cur_node = GetNode( prev_area );
		}
		area_list.Reverse();

		return area_list.ToArray();
	}
		
	// 移動可能かフラグを取得します
	public bool CanMoveArea( IntVector2 _area )
	{
		return CanMoveArea( _area.y, _area.x );
	}
		
	// 移動可能かフラグを取得します
	public bool CanMoveArea( int _y, int _x )
	{
		Node node = GetNode( _y, _x );
		// An unmarked cell is false, and so is a reached cell that is a death node or carries the
		// Ice attribute.
		return node != null ? !node.IsDeathNode && node.Path.IsReachableArea() : false;
	}
		
	// ノードリストからINDEXで指定したノードを設定する
	private void SetNode( Node _node, IntVector2 _area )
	{
		m_node_table.SetData( _node, _area );
	}

	// ノードリストからINDEXで指定したノードを設定する
	private void SetNode( Node _node, int _y, int _x )
	{
		m_node_table.SetData( _node, _y, _x );
	}

	// ノードリストからINDEXで指定したノードを取得する
	private Node GetNode( IntVector2 _area )
	{
		return m_node_table.GetData( _area );
	}

	// ノードリストからINDEXで指定したノードを取得する
	private Node GetNode( int _y, int _x )
	{
		return m_node_table.GetData( _y, _x );
	}

	// 一番コストが低いノードを検索する
	private Node GetLowestConstNode( List<Node> _node_list )
	{
		if( _node_list.Count <= 0 ) {
			return null;
		}

		// とくにノードがなかったら先頭を取得
		Node low_node = _node_list[ 0 ];
 		foreach( Node check_node in _node_list ) {
			if( check_node.Cost < low_node.Cost ) {
				low_node = check_node;
			}
		}

		return low_node;
	}

	// 存在するエリアか
	private static bool IsExistArea( Table<PuzzleStageController.PuzzleObjectData> _pzl_obj_tbl, IntVector2 _area )
	{
		return _pzl_obj_tbl.IsExistElement( _area );
	}

	// 何もないエリアか
	private static bool IsBlankArea( Table<PuzzleStageController.PuzzleObjectData> _pzl_obj_tbl, IntVector2 _area )
	{
		// テーブルに存在していないマスも障害物があるものと考える
		if( _pzl_obj_tbl.IsExistElement( _area.y, _area.x ) == false ) {
			return false;
		}

		// プレイヤーは無いものと考える
		var is_ret = true;
		PuzzleStageController.PuzzleObjectData pzl_obj_data = _pzl_obj_tbl.GetData( _area );
		if( pzl_obj_data != null ) {
			var pzl_obj_info = GameDataManager.PuzzleConfig.SearchPuzzleObjectInfo( pzl_obj_data.ID );
			if( pzl_obj_info != null ) {
				// An occupied cell counts as blank only if its object's base type is Player, so
				// the player does not block its own search. An object with no info entry also
				// counts as blank.
				is_ret = PuzzleConfig.ConvertTypeBase( pzl_obj_info.pzl_obj_type ) == PuzzleConfig.PuzzleObjectType.Player;
			}
		}

		return is_ret;
	}

	// 水があるエリアか
	private static bool IsWaterArea( Table<PuzzleStageController.AreaEffectData> _aed_tbl, IntVector2 _area )
	{
		PuzzleStageController.AreaEffectData area_effect = _aed_tbl.GetData( _area );
		if( area_effect == null ) {
			return false;
		}
		return PuzzleConfig.IsOverlapEffect( area_effect.MixedType, PuzzleConfig.EffectType.Water );
	}

	// 死亡エリア
	private static bool IsDeathArea( Table<PuzzleStageController.PuzzleObjectData> _pzl_obj_tbl_b, IntVector2 _area )
	{
		// Only a Spike object in the back table makes a cell deadly.
		PuzzleStageController.PuzzleObjectData data_bottom = _pzl_obj_tbl_b.GetData( _area );
		if( data_bottom == null ) {
			return false;
		}
		return data_bottom.ObjType == PuzzleConfig.PuzzleObjectType.Spike;
	}

	// 次の移動先を探索する(陸)
	private static Node SearchNextNodeLand( 
		Table<PuzzleStageController.PuzzleObjectData> _pzl_obj_tbl_f,
		Table<PuzzleStageController.PuzzleObjectData> _pzl_obj_tbl_b,
		Table<PuzzleStageController.AreaEffectData> _aed_tbl,
		IntVector2 _cur_area, 
		IntVector2 _move_vec )
	{
		if( IsWaterArea( _aed_tbl, _cur_area ) == true ) {
			return null;
		}

		PathInfo		path = null; // 結果格納用

		IntVector2 move_area	= _cur_area + _move_vec;
		IntVector2 upper_area	= move_area + IntVector2.up;
		// When the destination and the cell above it are blank and the cell two above exists, the
		// move along IntVector2.up is taken only if is_no_jump holds. Otherwise path stays null,
		// because the later branches are not tried.
		if( IsExistArea( _pzl_obj_tbl_f, upper_area + IntVector2.up ) == true &&
			IsBlankArea( _pzl_obj_tbl_f, upper_area ) == true && 
			IsBlankArea( _pzl_obj_tbl_f, move_area ) == true ) {
			// 上昇後はジャンプ不可能の場合など
			bool is_no_jump = !IsBlankArea( _pzl_obj_tbl_f, move_area + IntVector2.up * 2 ) ||		// ジャンプ先がつっかえている
				                IsWaterArea( _aed_tbl, move_area + IntVector2.up );	// ジャンプ先が水でジャンプすると水死

			// 上をつっかえずに上昇後の軌道に1マスの段差があり、また上に登れる
			if( is_no_jump ) {
				path = new PathInfo() {
					Move = _move_vec + IntVector2.up,
				};
			}
		}
		// １マスの段差
		else if( 
			IsBlankArea( _pzl_obj_tbl_f, move_area ) &&
			IsBlankArea( _pzl_obj_tbl_f, move_area + IntVector2.up ) == false ) {
			// 移動マスは空きエリアで移動先の上は空きでない
			path = new PathInfo() {
				Move = _move_vec,
			};
		}
		// 穴マス
		else if( IsBlankArea( _pzl_obj_tbl_f, move_area - IntVector2.up ) && 
			IsBlankArea( _pzl_obj_tbl_f, _cur_area + IntVector2.down ) && 
			!IsBlankArea( _pzl_obj_tbl_f, move_area ) ) {
			// 移動するマスがあき |
			// 現在地の足元に穴があり |
			// 移動するマスが現在地の軌道上にある
			path = new PathInfo() {
				Move = _move_vec - IntVector2.up,
			};
		}

		// パスなし
		if( path == null ) {
			return null;
		}

		// ノード作成
		Node node = new Node() {
			Path = path,						// 移動するマス位置
			IsDeathNode = IsDeathArea( _pzl_obj_tbl_b, _cur_area + path.Move ),		// 移動先が毒沼で行うと死亡
		};

		return node;
	}

	// 次の移動先を探索する(水)
	private static Node SearchNextNodeWater( 
		Table<PuzzleStageController.PuzzleObjectData> _pzl_obj_tbl_f,
		Table<PuzzleStageController.PuzzleObjectData> _pzl_obj_tbl_b,
		Table<PuzzleStageController.AreaEffectData> _aed_tbl,
		IntVector2 _cur_area, 
		IntVector2 _move_vec )
	{
		if( IsWaterArea( _aed_tbl, _cur_area ) == false ) {
			return null;
		}

		IntVector2 move_area	= _cur_area + _move_vec;

		bool is_enable_move = false;
		// A diagonal move needs a blank destination and at least one blank side cell, so it cannot
		// pass between two filled corners. It also needs either water at the destination or a
		// filled cell above the destination.
		if( _move_vec.x != 0 && _move_vec.y != 0 ) {
			if( IsBlankArea( _pzl_obj_tbl_f, move_area ) ) {
				//	隣接するタイルがどちらも埋まっているなら抜けられない
				if( IsBlankArea( _pzl_obj_tbl_f, new IntVector2( move_area.x, _cur_area.y ) ) ||
					IsBlankArea( _pzl_obj_tbl_f, new IntVector2( _cur_area.x, move_area.y ) ) ) {
					if( IsWaterArea( _aed_tbl, move_area ) ) {
						is_enable_move = true;
					}
					// 上昇位置が空いていること
					else if( IsBlankArea( _pzl_obj_tbl_f, move_area+IntVector2.up ) == false ) {
						is_enable_move = true;
					}
				}
			}
		}
		else {
			// Straight moves need a destination that is both blank and water.
			is_enable_move = IsBlankArea( _pzl_obj_tbl_f, move_area ) && IsWaterArea( _aed_tbl, move_area );
		}

		// パスなし
		Node next_node = null;
		if( is_enable_move ) {
			// The nested initializer sets Move on the PathInfo already created by Node's field
			// initializer.
			next_node = new Node() {
				Path = {
					Move = _move_vec,
				},
				IsDeathNode = IsDeathArea( _pzl_obj_tbl_b, move_area ),		// 移動先が毒沼で行うと死亡
			};
		}

		return next_node;
	}

	// 移動属性を設定する
	private void SetNodeAttribute( Table<PuzzleStageController.PuzzleObjectData> _pzl_obj_tbl, Node _cur_node, bool _is_in_water )
	{
		// 次の移動先を調べる
		Node next_node = _cur_node.NextNode;

		// 現在地の上に氷ブロックがあるならエリアは氷ブロック床となる
		var pzl_obj_data = _pzl_obj_tbl.GetData( _cur_node.Area + IntVector2.up );
		// Attr is reset to Walk each time. Ice bits are added only in land searches, when the cell
		// along IntVector2.up holds an object with the Ice attribute.
		_cur_node.Path.Attr = PuzzleConfig.MoveAttr.Walk;
		if( _is_in_water == false && pzl_obj_data != null && PuzzleConfig.IsValidAttribute( pzl_obj_data.ID, PuzzleConfig.Attribute.Ice ) ) {
			_cur_node.Path.Attr |= PuzzleConfig.MoveAttr.FloorIce;

			// 現在地も移動先も縦移動がない場合、氷の上に乗る
			if( _cur_node.Path.Move.y == 0 && 
				next_node != null && next_node.Path.Move.y == 0 ) {
				// The Ice bit is set only when this node's move and its NextNode's move are both
				// horizontal, and IsReachableArea then treats the cell as unreachable.
				_cur_node.Path.Attr |= PuzzleConfig.MoveAttr.Ice;
			}
		}
	}

	//========================================
	// ノード管理用の一時データ
	//----------------------------------------
	// パス情報
	public class PathInfo
	{
		public PuzzleConfig.MoveAttr	Attr;
		public IntVector2				Area	= IntVector2.zero;	// タイル位置
		public IntVector2				Move	= IntVector2.zero;	// 移動方向

		// 直前位置を取得する
		public IntVector2	PrevArea { get { return Area - Move; } }

		// その座標に移動可能か
		public bool IsReachableArea()
		{
			// FloorIce alone does not block a cell; only the Ice bit does.
			return ( Attr & PuzzleConfig.MoveAttr.Ice )==0;
		}

	}

	// ノード
	private class Node
	{
		public Node 		NextNode;
		public bool			IsDeathNode;
		/// <summary>
		/// -1 marks a node whose cost has not been assigned by the search yet.
		/// </summary>
		public int			Cost = -1;
		public PathInfo		Path = new PathInfo();	// パス情報

		public IntVector2 Area {
			get { return Path.Area; }
			set { Path.Area = value; }
		}
	}
	
	// 移動可能移動先を探索する関数型
	private delegate Node SearchNodeFunc(
		Table<PuzzleStageController.PuzzleObjectData> _pzl_obj_tbl_f,
		Table<PuzzleStageController.PuzzleObjectData> _pzl_obj_tbl_b,
		Table<PuzzleStageController.AreaEffectData> _aed_tbl,
		IntVector2 _cur_area, IntVector2 _move_area );

	//========================================
	// 定数
	//----------------------------------------
	// 探索ベクトル(陸用)
	private static readonly Vector2[] CHECK_VEC_LAND = new Vector2[] { Vector2.right, -Vector2.right, };

	// 探索ベクトル用(水用)
	private static readonly Vector2[] CHECK_VEC_WATER = new Vector2[] {
		new Vector2( -1,  0 ), new Vector2 ( 1,  0 ), new Vector2 (  0, -1 ), new Vector2 (  0,  1 ),
		new Vector2 ( -1, -1 ), new Vector2 ( -1,  1 ), new Vector2 (  1, -1 ), new Vector2 (  1,  1 ),	// 斜めへも移動キャラいる
	};
}
