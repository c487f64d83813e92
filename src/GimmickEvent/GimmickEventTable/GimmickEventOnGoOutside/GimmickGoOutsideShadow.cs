/*
 * Applies the same fall death as the player's go-outside event to a shadow leaving the stage: it
 * passes the running object, the DeathFall type, no animation value and true, with no CanDead
 * check.
 */
using UnityEngine;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickGoOutsideShadow : GimmickEventBase
    {
        //=========================================================================
        // オーバーライド
        //=========================================================================
        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            PuzzleStageController pzl_ctrl = AbstractManager<PuzzleStageController>.GetInstance();
            pzl_ctrl.SetDeath( _info.running_gimmick_data,
                PuzzleManager.DeathType.DeathFall, CharaAnimController.eAnimParamVal.None, true );

            return true;
        }
    }
}
