/*
 * Lowers the block maker's shared alive count by one when a child block goes outside, which gives
 * the next drag one more cell of reach.
 */
using Puzzle;

namespace GimmickEvent
{
	/// <summary>
	/// ブロックの外に出た時イベント
	/// </summary>
	public class GimmickGoOutsideBlockMakerChild : GimmickEventBase
	{
		public override bool Begin(CEventInfo _info, GimmickEventController _ctrl)
		{
			int alive_num = GrobalSharedParam.GetParamInt(PuzzleConfig.PuzzleObjectType.BlockMaker, GimmickCreateBlockMaker.KEY_ALIVE_NUM);
			GrobalSharedParam.SetParamInt(PuzzleConfig.PuzzleObjectType.BlockMaker, GimmickCreateBlockMaker.KEY_ALIVE_NUM, alive_num - 1);
			return true;
		}
	}
}
