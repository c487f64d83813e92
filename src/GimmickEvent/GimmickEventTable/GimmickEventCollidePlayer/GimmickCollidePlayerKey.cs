/*
 * Picks up a key on player contact: removes the key object, adds one key to PuzzleManager's count,
 * plays the pickup sound and queues a goal check to run after the other events.
 */
using UnityEngine;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickCollidePlayerKey : GimmickEventBase
    {
        //=========================================================================
        // オーバーライド
        //=========================================================================

        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            // Precondition: _info and its running_gimmick_data must be non-null, as nothing here
            // checks them.
            AbstractManager<PuzzleStageController>.GetInstance().DeletePuzzleObject( _info.running_gimmick_data.ObjectHandle );

            PuzzleManager pzd_mng = PuzzleManager.GetInstance();
            pzd_mng.AddGetKey();

            // SEを再生.
            AbstractManager<SoundManager>.GetInstance().PlaySE( SoundSE.SE_GMK_KEY_GET );

            // ゴールと鍵の前に囲まれた空間のゴールできるかをチェックする.
            // プレイヤーが鍵を取る速度が速すぎると、鍵取得が失敗する.
            // パズルマネージャがお知らせを受け取って、ゴール判定処理されると、
            // movingアニメが操作できない間にゴール判定処理してしまって退場演出が出るため
            // 他イベント処理が終わったあとにゴールを判定する.
            PuzzleManager.GetInstance().ReserveCheckGoal();
            return true;
        }
    }
}
