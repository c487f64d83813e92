/*
 * Item that swaps two front-layer objects. Clicking a selected cell deselects it, and clicking
 * another valid cell fills the next slot. UpdateUseItem swaps the two objects' map entries and
 * positions, then reserves a fall pass.
 */
using UnityEngine;
using System.Linq;

public class PuzzleItemBlockChange : PuzzleItemBase
{
	public PuzzleItemBlockChange() : base( PuzzleItemBase.eSelectType.TWO_AREA ){}
	
	public override void SetTargetArea( IntVector2 _area, bool _is_drag )
	{
		// ドラッグ無理だよ
		if( _is_drag || !IsNeedAreaSelect || !CheckSelectedArea( _area ) )
		{
			return;
		}
		
		// 指定対象済みのエリアへのクリックだったら外すように
		IntVector2[] arr = SelectAreaArray;
		bool is_setted = false;
		for( int i = 0, max = Utility.GetArrayLength( arr ); i < max; ++i )
		{
			// is_setted stays true when the loop breaks, which skips the fill step below.
			is_setted = arr[ i ] == _area;
			if( is_setted )
			{
				// エリア指定を外す
				arr[ i ] = INVALID_AREA;
				break;
			}
		}
		
		// 入れ替え対象したものではなかったら
		if( !is_setted )
		{
			// The override makes this the first slot whose cell is no longer a valid front-layer
			// object.
			int idx = GetCurrentAreaIndex();
			if( Utility.GetArrayLength( arr ) <= idx )
			{
				return;
			}
			
			arr[ idx ] = _area;

			// 全て指定済みなら選択済みにする
			bool has_any = 
				arr.Any( x => x == INVALID_AREA );

			// 元に戻す
			SelectAreaArray = arr;
			IsSelectedArea = !has_any;
		}
	}
	
	protected override bool CheckSelectedArea( IntVector2 _area )
	{
		PuzzleStageController.PuzzleObjectData data = 
			PuzzleStageController.GetInstance().GetPuzzleObjectDataArea( _area, PuzzleConfig.Layer.Front );
		// A cell is valid only if it holds a front-layer object that is neither held nor the
		// player.
		bool is_valid = data != null && !data.IsHold && !data.IsPlayerType;
		return is_valid;
	}
	
	//! 入れ替え
	public override bool UpdateUseItem()
	{
		IntVector2[] arr = SelectAreaArray;
		
		PuzzleStageController p_stage_ctrl = PuzzleStageController.GetInstance();
		
		var data1 = p_stage_ctrl.GetPuzzleObjectDataArea( arr[ 0 ], PuzzleConfig.Layer.Front );
		var data2 = p_stage_ctrl.GetPuzzleObjectDataArea( arr[ 1 ], PuzzleConfig.Layer.Front );

		// A missing object still returns true.
		if ( data1 == null || data2 == null )
		{
			// ないこともないが
			return true;
		}
		
		// Both areas are read before the swap, because the swap changes the object data.
		IntVector2 area1 = data1.CurrentArea;
		IntVector2 area2 = data2.CurrentArea;
	
		// 交換
		p_stage_ctrl.ReplacePuzzleObjectAreaData( data1.ObjectHandle, data2.ObjectHandle, PuzzleConfig.Layer.Front );
		p_stage_ctrl.SetPuzzleObjectArea( data1.ObjectHandle, area2 );
		p_stage_ctrl.SetPuzzleObjectArea( data2.ObjectHandle, area1 );
		
		// 落下処理を予約
		base.ReserveFallTask();
		
		return true;
	}
}
