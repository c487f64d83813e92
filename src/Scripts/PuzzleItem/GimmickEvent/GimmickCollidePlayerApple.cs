/*
 * Handles the player touching an apple: the event deletes its own object, adds one star, reserves
 * a goal check and plays a sound, all within one Begin call.
 */
using Puzzle;

namespace GimmickEvent
{
	/// <summary>
	/// プレイヤーリンゴ衝突イベント
	/// </summary>
	public class GimmickCollidePlayerApple : GimmickEventBase
	{
		public override bool Begin(CEventInfo _info, GimmickEventController _ctrl)
		{
			// 情報が無い場所は終了
			if (_info == null || _info.running_gimmick_data == null)
			{
				return true;
			}

			// リンゴを取る
			GetApple();

			// 終了
			return true;
		}

		public void GetApple()
		{
			PuzzleStageController psc = AbstractManager<PuzzleStageController>.GetInstance();
			psc.DeletePuzzleObject(ObjectHandle);

			// リンゴをゲット済み数+1
			PuzzleManager pm = PuzzleManager.GetInstance();
			pm.AddGetStar();

			// ゴールもチェック
			pm.ReserveCheckGoal();

			AbstractManager<SoundManager>.GetInstance().PlaySE(1125, 0f);
		}
	}
}
