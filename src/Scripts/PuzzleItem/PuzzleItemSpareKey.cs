/*
 * Uses a spare key: finds the first key-type object on the stage and runs its
 * same-area-with-player gimmick with the player's data. It always finishes in one call, and does
 * nothing when there is no key.
 */
using System.Linq;

public class PuzzleItemSpareKey : PuzzleItemBase
{
	public PuzzleItemSpareKey()
		: base(eSelectType.NONE)
	{
	}

	// 処理
	public override bool UpdateUseItem()
	{
		PuzzleStageController instance = AbstractManager<PuzzleStageController>.GetInstance();
		// 最初に見つかった鍵なら、範囲アクション
		PuzzleStageController.PuzzleObjectData puzzleObjectData =
				instance.PuzzleObjectList.FirstOrDefault(x => x.ObjType == PuzzleConfig.PuzzleObjectType.Key);
		if (puzzleObjectData != null)
		{
			PuzzleStageController.PuzzleObjectData player_data = instance.GetPlayerData();
			AbstractManager<PuzzleStageController>
				.GetInstance()
				.RunGimmick(puzzleObjectData, PuzzleConfig.GimmickEventType.OnSameAreaWithPlayer, player_data);
		}
		
		return true;
	}
}
