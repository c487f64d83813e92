/*
 * Toggles a gorgon block's petrify effect on each click and keeps the on/off flag in
 * LocalSharedParam under the BlockGorgon type and KEY_ENABLE. Begin flips the flag through
 * SetEnableGorgon and reserves the fall and gimmick-use tasks. SetEnableGorgon updates the flag,
 * the model's animation and the stage's Petrified effect, and the undo event calls it with the
 * undo flag to force a refresh.
 */
using UnityEngine;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickClickGorgon : GimmickEventBase
    {
        //=========================================================================
        // オーバーライド
        //=========================================================================
        public static readonly string KEY_ENABLE = "enable";

        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            if( _info == null || _info.running_gimmick_data == null )
            {   return true;   }

            PuzzleStageController.PuzzleObjectData pod = _info.running_gimmick_data;
            PuzzleObjectBase gmk_obj = pod.PuzzleObject;

            // 効果を切り替え.
            bool is_enable = !LocalSharedParam.GetParamBool( PuzzleObjectType.BlockGorgon, KEY_ENABLE );
            SetEnableGorgon( pod, is_enable );

            ReserveFallTask( _ctrl );
            ReserveUseGimmick( _ctrl );

            // SEを再生.
            AbstractManager<SoundManager>.GetInstance().PlaySE( SoundSE.SE_GMK_GORGON_PETRI );

            return true;
        }

        //=========================================================================
        // テンプレメソッド
        //=========================================================================
        public void SetEnableGorgon( PuzzleStageController.PuzzleObjectData _pod, bool _enable, bool _is_undo = false )
        {
            if( _pod == null )
            {   return;   }

            // うちけしタイプによっては、true->trueを呼ばれて、保護処理かけて
            // 影のアウトライン消えない状態でプレイヤーが戻ったことがある.
            bool is_enable = LocalSharedParam.GetParamBool( PuzzleObjectType.BlockGorgon, KEY_ENABLE );
            // Skips a same-state request unless it comes from undo, where the model and effect are
            // reapplied even though the flag already matches.
            if( is_enable == _enable && !_is_undo )
            {   return;   }

            PuzzleStageController pzd_ctrl = AbstractManager<PuzzleStageController>.GetInstance();
            LocalSharedParam.SetParamBool( PuzzleObjectType.BlockGorgon, KEY_ENABLE, _enable );
            // The model is cast with as and used without a check, so the object's model must be a
            // GimmickModelGorgon.
            GimmickModelGorgon gorgon_model = _pod.PuzzleObject.Model as GimmickModelGorgon;
            gorgon_model.SetAnime( _enable );
            // Turning on applies the effect now, while turning off only reserves its removal.
            if( _enable )
            {   pzd_ctrl.SetOnEffect( EffectType.Petrified, _pod );   }
            else
            {   pzd_ctrl.ReserveSetOffEffect( EffectType.Petrified, _pod );   }
        }

        //---------------------------------------
        // イベント順番簡略化処理.
        //---------------------------------------
        public void SetEnableGorgon( int _obj_hdl, bool _enable )
        {
            PuzzleStageController.PuzzleObjectData pod
                = AbstractManager<PuzzleStageController>.GetInstance().GetPuzzleObjectDataHdl( _obj_hdl );
            SetEnableGorgon( pod, _enable );
        }
    }
}
