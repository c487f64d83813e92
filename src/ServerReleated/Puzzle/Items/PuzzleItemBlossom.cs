/*
 * Item that makes one unbloomed back-layer flower bloom, enables the flower, and reserves a goal
 * check.
 */
using UnityEngine;

public class PuzzleItemBlossom : PuzzleItemBase
{
	public PuzzleItemBlossom() : base( PuzzleItemBase.eSelectType.ONE_AREA ){}

	protected override bool CheckSelectedArea( IntVector2 _area )
	{
		// まずは花のを探して
		PuzzleStageController.PuzzleObjectData data = PuzzleStageController.GetInstance().GetPuzzleObjectDataArea( _area, PuzzleConfig.Layer.Back );
		if( data == null )
		{
			return false;
		}
		
		// 花だったら
		bool is_valid_flower = data.ObjType == PuzzleConfig.PuzzleObjectType.Flower;
		if( !is_valid_flower )
		{
			return false;
		}
		
		// まだ咲いていないこと
		GimmickEvent.GimmickCollidePlayerFlower evt = data.PuzzleObject.GetEvent( PuzzleConfig.GimmickEventType.OnSameAreaWithPlayer ) as GimmickEvent.GimmickCollidePlayerFlower;
		return !evt.IsBlossom();
	}
	
	//! アイテム使用(花咲かす)
	public override bool UpdateUseItem()
	{
		PuzzleStageController p_stage_ctrl = PuzzleStageController.GetInstance();
		
		// Uses the first selected slot, looked up on the back layer as in CheckSelectedArea.
		PuzzleStageController.PuzzleObjectData data = p_stage_ctrl.GetPuzzleObjectDataArea( SelectAreaOne, PuzzleConfig.Layer.Back );
		
		GimmickEvent.GimmickCollidePlayerFlower evt = data.PuzzleObject.GetEvent( PuzzleConfig.GimmickEventType.OnSameAreaWithPlayer ) as GimmickEvent.GimmickCollidePlayerFlower;
		evt.SetFlowerState( true );
		
		// フラワー出現
		PuzzleManager p_manager = PuzzleManager.GetInstance();
		p_manager.SetEnableFlower( true );
		
		// 勝利判定予約
		p_manager.ReserveCheckGoal();
		
		return true;
	}
}
