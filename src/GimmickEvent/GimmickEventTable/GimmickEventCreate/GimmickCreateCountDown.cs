/*
 * Runs a block that, after a random delay in turns, counts down from LIMIT_NUM and then removes
 * itself. Begin shows 0, stores the delay under PRM_BGN_COUNT and registers OnTurnEvent with the
 * stage controller. Each turn, OnTurnEvent first spends the delay; then BeginCowntDown stores and
 * shows the limit, and CountDown lowers and shows it until the block is deleted and PuzzleManager
 * is told to let objects fall. Both counters live in LocalSharedParam under the BlockCowntDown
 * type, not in fields.
 */
using UnityEngine;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickCreateCountDown : GimmickEventBase
    {
        /// <summary>
        /// Cached lazily by SetNumber; stays null when the object has no countdown model, in which
        /// case numbers are simply not shown.
        /// </summary>
        private GimmickModelCountDown m_model;

        public static readonly string PRM_BGN_COUNT = "BGN_COUNT";
        public static readonly string PRM_KILL_COUNT = "KILL_COUNT";

        public static readonly int LIMIT_NUM = 3;

        //=========================================================================
        // オーバーライド
        //=========================================================================
        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            if( !IsExistsModel )
            {
                return false;
            }

            // 数字を初期化.
            SetNumber( 0 );

            // まだ爆発寸前じゃない.
            PuzzleManager pzd_mng = PuzzleManager.GetInstance();
            int turn_limit = pzd_mng.StartTurnLimit;
            // Unity's integer Random.Range excludes the upper bound, so the delay runs from 10 up
            // to StartTurnLimit minus one; with a limit of 30 the delay is 10 to 29 turns.
            int rand_bgn_cnt = Random.Range( 10, turn_limit );
            LocalSharedParam.SetParamInt
            (
                PuzzleObjectType.BlockCowntDown,
                PRM_BGN_COUNT,
                rand_bgn_cnt
            );
            PuzzleStageController.GetInstance().AddTurnEvent( ObjectHandle, OnTurnEvent );

            return true;
        }

        //=========================================================================
        // テンプレメソッド
        //=========================================================================
        private void SetNumber( int _num )
        {
            if( m_model == null )
            {   m_model = GetModel<GimmickModelCountDown>();   }
            
            // マネージャに必要なオブジェクトがない.
            if( m_model == null )
            {   return;   }

            m_model.SetNumber( _num );
        }

        private void OnTurnEvent( TurnDirection _turn_dir )
        {
            // まだ爆発寸前じゃない.
            int bgn_cnt = LocalSharedParam.GetParamInt
            (
                PuzzleObjectType.BlockCowntDown,
                PRM_BGN_COUNT
            );
            if( bgn_cnt > 0 )
            {   
                bgn_cnt--;
                LocalSharedParam.SetParamInt
                (
                    PuzzleObjectType.BlockCowntDown,
                    PRM_BGN_COUNT,
                    bgn_cnt
                );
                
                // 開始.
                if( bgn_cnt <= 0 )
                {
                    // Example: a delay of 12 reaches 0 on the twelfth turn, which starts the
                    // countdown and shows 3 in that same turn.
                    BeginCowntDown();
                }
            }
            // 自爆に向けてカウントダウン.
            else
            {   
                CountDown();
            }
        }

        // カウントダウン開始.
        private void BeginCowntDown()
        {
            LocalSharedParam.SetParamInt
            (
                PuzzleObjectType.BlockCowntDown,
                PRM_KILL_COUNT,
                LIMIT_NUM
            );
            SetNumber( LIMIT_NUM );
        }

        // カウントダウン 数字.
        private void CountDown()
        {
            // カウントダウン.
            int kill_cnt = LocalSharedParam.GetParamInt
            (
                PuzzleObjectType.BlockCowntDown,
                PRM_KILL_COUNT
            );
            kill_cnt--;

            // 更新.
            LocalSharedParam.SetParamInt
            (
                PuzzleObjectType.BlockCowntDown,
                PRM_KILL_COUNT,
                kill_cnt
            );
            SetNumber( kill_cnt );

            // 爆発.
            if( kill_cnt <= 0 )
            {
                // With LIMIT_NUM at 3 the following turns show 2, 1 and 0, and the turn that shows
                // 0 deletes the block.
                PuzzleStageController stage_ctrl = PuzzleStageController.GetInstance();
                stage_ctrl.DeletePuzzleObject( ObjectHandle );

                // パズルマネージャにイベント通知.
                PuzzleManager pzd_mng = PuzzleManager.GetInstance();
                pzd_mng.FallPuzzleObject();
            }
        }
    }
}
