/*
 * Gives a new flower its starting state from generic bool parameter 0 of its gimmick and applies
 * it through the flower's contact event, which also writes the shared blossom flag that later
 * contacts toggle. It returns false without changes when there is no model.
 */
using UnityEngine;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickCreateFlower : GimmickEventBase
    {
        //=========================================================================
        // オーバーライド
        //=========================================================================
        
        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            if( !IsExistsModel )
            {   return false;   }

            PuzzleStageController.PuzzleObjectData pod = _info.running_gimmick_data;
            GimmickBase gmk = pod.PuzzleObject as GimmickBase;

            bool is_blossom = gmk.GetGenericParamBool( 0 );

            GimmickCollidePlayerFlower evt = gmk.GetEvent( GimmickEventType.OnSameAreaWithPlayer ) as GimmickCollidePlayerFlower;
            evt.SetFlowerState( pod, is_blossom );

            return true;
        }
    }
}
