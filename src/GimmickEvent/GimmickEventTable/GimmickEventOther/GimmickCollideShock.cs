/*
 * Turns on the Electric effect for the running gimmick's own object data and plays the shock
 * sound; it returns true without doing anything when the event info or its running data is null.
 */
using UnityEngine;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickCollideShock : GimmickEventBase
    {
        //=========================================================================
        // オーバーライド
        //=========================================================================

        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            if( _info == null || _info.running_gimmick_data == null )
            {   return true;   }

            // エフェクト設定.
            PuzzleStageController.PuzzleObjectData pod = _info.running_gimmick_data;
            AbstractManager<PuzzleStageController>.GetInstance().SetOnEffect( EffectType.Electric, pod );

            // SEを再生.
            AbstractManager<SoundManager>.GetInstance().PlaySE( SoundSE.SE_GMK_SHOCK );

            return true;
        }
    }
}
