/*
 * Restores a gorgon's model and Petrified effect from the stored flag after an undo. It finds the
 * gorgon's click event on the object and calls SetEnableGorgon with the undo flag, which forces
 * the reapply even though the stored value is unchanged.
 */
using UnityEngine;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickUndoGorgon : GimmickEventBase
    {
        //=========================================================================
        // オーバーライド
        //=========================================================================
        
        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            if( !IsExistsModel )
            {   return false;   }

            PuzzleStageController.PuzzleObjectData pod = _info.running_gimmick_data;
            GimmickClickGorgon evt = pod.PuzzleObject.GetEvent( GimmickEventType.OnClick ) as GimmickClickGorgon;

            bool is_enable = LocalSharedParam.GetParamBool( PuzzleObjectType.BlockGorgon, GimmickClickGorgon.KEY_ENABLE );
            evt.SetEnableGorgon( pod, is_enable, true );
            
            return true;
        }
    }
}
