/*
 * Item that places a new front-layer object on one blank front-layer cell.
 */
using UnityEngine;

public class PuzzleItemCreateBlock : PuzzleItemBase
{
	public PuzzleItemCreateBlock() : base( PuzzleItemBase.eSelectType.ONE_AREA ){}

	protected override bool CheckSelectedArea( IntVector2 _area )
	{
		return PuzzleStageController.GetInstance().IsBlankArea( _area, PuzzleConfig.Layer.Front );
	}
	
	//! アイテム使用
	public override bool UpdateUseItem()
	{
		// 配置する
		PuzzleStageController p_stage_ctrl = PuzzleStageController.GetInstance();
		// The object is created from the fixed value 21 at the selected cell.
		p_stage_ctrl.CreatePuzzleObjectData( 21, SelectAreaOne );
		
		return true;
	}
}
