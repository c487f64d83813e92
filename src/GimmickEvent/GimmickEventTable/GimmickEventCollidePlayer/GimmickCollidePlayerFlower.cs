/*
 * Toggles a flower between bud and full bloom when the player shares its area, and keeps the state
 * as a bool in LocalSharedParam under the flower type and KEY_BLOSSOM. Begin flips the stored
 * flag, writes it back through SetFlowerState, tells PuzzleManager and queues a goal check. The
 * create and undo events in this document call SetFlowerState to apply a chosen state to the
 * model.
 */
using UnityEngine;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickCollidePlayerFlower : GimmickEventBase
    {
        //=========================================================================
        // オーバーライド
        //=========================================================================
        public static readonly string KEY_BLOSSOM = "blossom";

        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            if( _info == null || _info.running_gimmick_data == null )
            {   return true;   }

            // 現在のお花の状態を取得.
            bool is_blossom = !LocalSharedParam.GetParamBool( PuzzleObjectType.Flower, KEY_BLOSSOM );
            SetFlowerState( _info.running_gimmick_data, is_blossom );

            // 更新.
            PuzzleManager pzd_mng = PuzzleManager.GetInstance();
            pzd_mng.SetEnableFlower( is_blossom );
            // Queued after the state change; the goal event uses the same call to judge the goal
            // once other events finish.
            pzd_mng.ReserveCheckGoal();

            // 満開時、SEを再生.
            if( is_blossom )
            {   AbstractManager<SoundManager>.GetInstance().PlaySE( SoundSE.SE_GMK_FLOWER_MAMKAI );   }

            return true;
        }

        //=========================================================================
        // テンプレメソッド
        //=========================================================================
        public void SetFlowerState( bool _is_blossom )
        {
            // Looks up this event's own object by ObjectHandle; nothing is stored or shown when
            // the handle has no data.
            PuzzleStageController.PuzzleObjectData pod = PuzzleStageController.GetInstance().GetPuzzleObjectDataHdl( ObjectHandle );
            if( pod == null )
            {   return;   }

            SetFlowerState( pod, _is_blossom );
        }

        //---------------------------------------
        // メンテしやすくするためメソッド化.
        //---------------------------------------
        public void SetFlowerState( PuzzleStageController.PuzzleObjectData _pod, bool _is_blossom )
        {
            // The flag is written before the model is touched, so IsBlossom and the undo event
            // read the new state even when no model exists.
            LocalSharedParam.SetParamBool( PuzzleObjectType.Flower, KEY_BLOSSOM, _is_blossom );
            GimmickModelFlower model = GetModel<GimmickModelFlower>();
            if( model != null )
            {
                if( _is_blossom )
                {   model.ShowFlower();   }
                else
                {   model.ShowBud();   }
            }
        }

        public bool IsBlossom()
        {
            return LocalSharedParam.GetParamBool( PuzzleObjectType.Flower, KEY_BLOSSOM );
        }
    }
}
