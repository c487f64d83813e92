/*
 * Colours a frame gimmick from the map environment's frame color array on creation. It returns
 * true without change when there is no map environment or no frame model, and false when
 * IsExistsModel is false even though a frame model was found.
 */
using UnityEngine;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickCreateFrame : GimmickEventBase
    {
        //=========================================================================
        // オーバーライド
        //=========================================================================

        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            PuzzleMapEnv map_env = PuzzleMapEnv.GetInstance();
            if( map_env == null )
            {   return true;   }

            GimmickModelFrame frame_model = GetModel<GimmickModelFrame>();
            if( frame_model == null )
            {   return true;   }

            // モデルがない場合は見た目の変更なく抜ける.
            if( !IsExistsModel )
            {   return false;   }

            frame_model.SetColor( map_env.FrameColorArray );

            return true;
        }
    }
}
