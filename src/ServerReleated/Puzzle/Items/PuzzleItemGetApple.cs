/*
 * Item that collects an apple from one selected cell through the apple's OnSameAreaWithPlayer
 * event.
 */
using UnityEngine;

public class PuzzleItemGetApple : PuzzleItemBase
{
	public PuzzleItemGetApple() : base( PuzzleItemBase.eSelectType.ONE_AREA ){}

	protected override bool CheckSelectedArea( IntVector2 _area )
	{
		// リンゴを探して
		var data = PuzzleStageController.GetInstance().GetPuzzleObjectDataArea( _area, PuzzleConfig.Layer.Back );
		if( data == null )
		{
			return false;
		}
		
		// リンゴだったら
		return data.ObjType == PuzzleConfig.PuzzleObjectType.Apple;
	}
	
	//! アイテム使用
	public override bool UpdateUseItem()
	{
		// 取得処理
		PuzzleStageController p_stage_ctrl = PuzzleStageController.GetInstance();
		var data = p_stage_ctrl.GetPuzzleObjectDataArea( SelectAreaOne, PuzzleConfig.Layer.Back );

		// リンゴを取る
		GimmickEvent.GimmickCollidePlayerApple evt = data.PuzzleObject.GetEvent( PuzzleConfig.GimmickEventType.OnSameAreaWithPlayer ) as GimmickEvent.GimmickCollidePlayerApple;
		evt.GetApple();
		
		return true;
	}
}
