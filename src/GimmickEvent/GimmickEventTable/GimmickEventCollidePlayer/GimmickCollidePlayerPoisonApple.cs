/*
 * Kills the player on contact with a poison apple and then removes the apple. When CanDead rejects
 * the touched object, Begin returns at once and the apple stays on the stage.
 */
using UnityEngine;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickCollidePlayerPoisonApple : GimmickEventBase
    {
        //=========================================================================
        // オーバーライド
        //=========================================================================
        
        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            // 死亡判定.
            PuzzleStageController.PuzzleObjectData player_pod = _info.effected_pzl_obj_data;
            if( !PuzzleStageController.CanDead( player_pod ) )
            {   return true;   }

            // プレイヤーが死亡.
            PuzzleStageController pzl_ctrl = AbstractManager<PuzzleStageController>.GetInstance();
            pzl_ctrl.SetDeath( player_pod,
                    PuzzleManager.DeathType.DeathPoison, CharaAnimController.eAnimParamVal.IdleHot, false );

            // 死亡させたら、オブジェクトを削除する.
            pzl_ctrl.DeletePuzzleObject( _info.running_gimmick_data.ObjectHandle );

            return true;
        }
    }
}
