/*
 * Handles the player touching a numbered ball, which must be collected in order. Begin compares
 * the ball's object type with the next type PuzzleManager expects; a match collects it through
 * GetNumber, and a mismatch kills the touching object when CanDead allows it. GetNumber removes
 * the ball, advances the manager's count, refreshes the model with the next number and queues a
 * goal check.
 */
using UnityEngine;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickCollidePlayerNumber : GimmickEventBase
    {
        //=========================================================================
        // オーバーライド
        //=========================================================================

        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            if( _info == null || _info.running_gimmick_data == null )
            {   return true;   }

            PuzzleStageController.PuzzleObjectData pod = _info.running_gimmick_data;

            PuzzleManager pzd_mng = PuzzleManager.GetInstance();
            PuzzleObjectType next_num = pzd_mng.GetNextNumberBall();
            // Example: if the manager expects the type for ball 2 and this ball's layout type is
            // the one for ball 3, the check fails and the death branch runs.
            bool is_success_get = ( next_num == pod.LayoutInfo.PuzzleObjectType );
            if( is_success_get )
            {   GetNumber();   }
            // 取得失敗した時は死亡
            else if( PuzzleStageController.CanDead( _info.effected_pzl_obj_data ) )
            {
                PuzzleStageController.GetInstance().SetDeath( _info.effected_pzl_obj_data,
                    PuzzleManager.DeathType.DeathNumber, CharaAnimController.eAnimParamVal.IsOnBall, false );
            }

            return true;
        }

        // 数字を取る.
        public void GetNumber()
        {
            // オブジェクトを削除する.
            AbstractManager<PuzzleStageController>.GetInstance().DeletePuzzleObject( ObjectHandle );

            PuzzleManager pzd_mng = PuzzleManager.GetInstance();
            pzd_mng.AddGetNumberBall();
            
            GimmickModelNumber number = GetModel<GimmickModelNumber>();
            if( number != null )
            {   number.ExecuteGetNumberEvent( pzd_mng.GetNextNumberBallNum() );   }

            // ゴールできるかをチェックする.
            // 他イベント処理が終わったあとにゴールを判定する.
            pzd_mng.ReserveCheckGoal();
        }
    }
}
