/*
 * Queues a goal check when the player enters the goal's area instead of judging the goal
 * immediately; returns true without queuing when the event info or its running data is null.
 */
using UnityEngine;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickCollidePlayerGoal : GimmickEventBase
    {
        //=========================================================================
        // オーバーライド
        //=========================================================================

        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            if( _info == null || _info.running_gimmick_data == null )
            {   return true;   }

            // 他イベント処理が終わったあとにゴールを判定する.
            PuzzleManager pzd_mng = PuzzleManager.GetInstance();
            pzd_mng.ReserveCheckGoal();

            return true;
        }
    }
}
