/*
 * Plays the character's glad animation when the player is clicked, and does nothing when the stage
 * controller returns no character controller; Begin always returns true.
 */
using UnityEngine;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickClickPlayer : GimmickEventBase
    {
        //=========================================================================
        // オーバーライド
        //=========================================================================
        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            // プレイヤーが喜ぶ.
            PuzzleStageController pzl_ctrl = AbstractManager<PuzzleStageController>.GetInstance();
            CharaController chr_ctrl = pzl_ctrl.GetCharaController();
            if( chr_ctrl != null )
            {   chr_ctrl.PlayGladAnim();   }

            return true;
        }
    }
}
