/*
 * Rebuilds a hand's grab after an undo when the stored KEY_GRAB flag is true, by running the click
 * event's CatchObject again and closing the hand model. The reach area display is hidden only when
 * the caught object is of type PlayerNormal; nothing is done when the flag is false, and false is
 * returned when there is no model.
 */
using UnityEngine;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickUndoHand : GimmickEventBase
    {
        //=========================================================================
        // オーバーライド
        //=========================================================================
        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            if( !IsExistsModel )
            {   return false;   }

            bool is_grab = LocalSharedParam.GetParamBool( PuzzleObjectType.BlockDraw, GimmickClickHand.KEY_GRAB );
            if( is_grab )
            {
                PuzzleStageController.PuzzleObjectData pod = _info.running_gimmick_data;
                GimmickClickHand evt = pod.PuzzleObject.GetEvent( GimmickEventType.OnClick ) as GimmickClickHand;
                
                // CatchObject searches again from the hand's area and may find nothing, so tgt_pod
                // can be null here.
                PuzzleStageController.PuzzleObjectData tgt_pod = evt.CatchObject( _info, _ctrl );

                // 掴み手を掴ませる.
                GimmickModelHand model = GetModel<GimmickModelHand>();
                if( model != null )
                {   model.Grab( true );   }

                // プレイヤーを掴んでいる場合は到達可能エリアの表示を消す.
                if( tgt_pod != null && tgt_pod.ObjType == PuzzleObjectType.PlayerNormal )
                {
                    PuzzleStageController pzl_ctrl = AbstractManager<PuzzleStageController>.GetInstance();
                    pzl_ctrl.HideReachableArea( true );
                }
            }
            return true;
        }
    }
}
