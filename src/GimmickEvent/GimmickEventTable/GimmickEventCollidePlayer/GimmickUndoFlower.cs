/*
 * Reapplies the stored blossom flag to a flower's model after an undo, so the visuals match
 * LocalSharedParam again. It fetches the flower's contact event from the object and reuses its
 * SetFlowerState; PuzzleManager is not told of the state here.
 */
using UnityEngine;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickUndoFlower : GimmickEventBase
    {
        //=========================================================================
        // オーバーライド
        //=========================================================================

        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            if( !IsExistsModel )
            {   return false;   }

            // 保存されているお花の状態を反映.
            bool is_blossom = LocalSharedParam.GetParamBool( PuzzleObjectType.Flower, GimmickCollidePlayerFlower.KEY_BLOSSOM );
            PuzzleStageController.PuzzleObjectData pod = _info.running_gimmick_data;
            GimmickCollidePlayerFlower evt = pod.PuzzleObject.GetEvent( GimmickEventType.OnSameAreaWithPlayer ) as GimmickCollidePlayerFlower;
            evt.SetFlowerState( pod, is_blossom );

            return true;
        }
    }
}
