/*
 * Item that needs no cell. It collects the next number ball on the stage through that ball's
 * event.
 */
using UnityEngine;
using System.Linq;

public class PuzzleItemGetNumber : PuzzleItemBase
{
	public PuzzleItemGetNumber() : base( PuzzleItemBase.eSelectType.NONE ){}
	
	//! アイテム使用
	public override bool UpdateUseItem()
	{
		// 取得処理
		PuzzleStageController p_stage_ctrl = PuzzleStageController.GetInstance();
		
		var type = PuzzleManager.GetInstance().GetNextNumberBall();
		// Takes the first object in PuzzleObjectList whose type matches the next number ball. If
		// there is none, it returns true with no effect.
		var data = p_stage_ctrl.PuzzleObjectList.FirstOrDefault( x => x.ObjType == type );
		if( data == null )
		{
			return true;
		}

		// 数字を取る
		GimmickEvent.GimmickCollidePlayerNumber evt = data.PuzzleObject.GetEvent( PuzzleConfig.GimmickEventType.OnSameAreaWithPlayer ) as GimmickEvent.GimmickCollidePlayerNumber;
		evt.GetNumber();
		
		return true;
	}
}
