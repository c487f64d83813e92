/*
 * Sets up a flame gimmick's look when it is created: the model's sprite is chosen from the
 * object's ID and its range from the effect status. Missing data returns true with no change,
 * while a missing model returns false.
 */
using UnityEngine;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickCreateFlame : GimmickEventBase
    {
        //=========================================================================
        // オーバーライド
        //=========================================================================

        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            // データがない場合は見た目の変更なく抜ける.
            PuzzleStageController.PuzzleObjectData pod = _info.running_gimmick_data;
            if( pod == null )
            {   return true;   }

            // モデルがない場合は見た目の変更なく抜ける.
            GimmickModelFlame model = GetModel<GimmickModelFlame>();
            if( model == null )
            {   return false;   }

            // スプライト変更.
            model.SetSprite( pod.ID );

            // 個数指定.
            model.SetRange( pod.EffStatus.effect_range );

            return true;
        }
    }
}
