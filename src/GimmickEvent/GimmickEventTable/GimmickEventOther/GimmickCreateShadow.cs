/*
 * Makes a shadow look grey and silences its motion sounds on creation. Begin tints the view
 * through SetShadowColor and, only when that succeeds, mutes the first SoundMotionEvent found
 * under the object; a failed tint returns false and leaves the sound on.
 */
using UnityEngine;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickCreateShadow : GimmickEventBase
    {
        //=========================================================================
        // オーバーライド
        //=========================================================================
        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            // 見た目をグレーに変更.
            GameObject view = _info.running_gimmick_data.PuzzleObject.gameObject;
            bool result = SetShadowColor( view );
            if( !result )
            {   return false;   }

            // 影の移動の間/その前後には効果音出すなよ.
            SoundMotionEvent se_evt = view.GetComponentInChildren<SoundMotionEvent>();
            if( se_evt != null )
            {   se_evt.IsMute = true;   }

            return true;
        }

        //=========================================================================
        // メソッド.
        //=========================================================================
        //---------------------------------------
        // シャッドーの見た目をグレーにする.
        // 適用が他のギミックにも必要な時のためメソッド化しておく.
        //---------------------------------------
        public static bool SetShadowColor( GameObject _go )
        {
            if( _go == null )
            {   return false;   }

            // Rendererがないなら見た目の変更なく抜ける.
            Renderer view_rdr = _go.GetComponentInChildren<Renderer>();
            if( view_rdr == null )
            {   return false;   }
            
            // Only the first Renderer found under the object is tinted, and each of its materials
            // is set to grey; in Unity, reading materials gives that renderer its own material
            // instances, so shared materials are left alone.
            foreach( var mtl in view_rdr.materials )
            {   mtl.color = Color.gray;   }

            return true;
        }
    }
}
