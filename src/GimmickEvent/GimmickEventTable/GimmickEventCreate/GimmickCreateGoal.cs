/*
 * Registers the goal to open and close as clear progress changes. Begin subscribes
 * OnChangeProgress with PuzzleManager; each call compares progress against the clear condition and
 * opens or closes the goal model, playing the open sound only for calls not marked as
 * initialization.
 */
using UnityEngine;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickCreateGoal : GimmickEventBase
    {
        //=========================================================================
        // オーバーライド
        //=========================================================================

        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            if( !IsExistsModel )
            {   return false;   }

            PuzzleManager pzd_mng = PuzzleManager.GetInstance();
            pzd_mng.AddChangeProgressEvent( OnChangeProgress );

            return true;
        }

        //=========================================================================
        // テンプレメソッド
        //=========================================================================
        private void OnChangeProgress( PuzzleManager.ClearElement _clear_cond, PuzzleManager.ClearElement _progress, bool _is_initialize )
        {
            // クリア.
            bool is_clear = 
            (
                _progress.Key >= _clear_cond.Key &&
                _progress.Star >= _clear_cond.Star &&
                _progress.Number >= _clear_cond.Number &&
                _progress.Flower >= _clear_cond.Flower
            );

            // Every one of the four counts must reach its target; for example, a condition of 1
            // key and 2 stars with progress of 1 key and 1 star keeps the goal closed until a
            // second star arrives.
            GimmickModelGoal goal_model = GetModel<GimmickModelGoal>();
            if( goal_model != null )
            {
                if( is_clear )
                {
                    goal_model.Open();

                    // SEを再生.
                    if( !_is_initialize )
                    {   AbstractManager<SoundManager>.GetInstance().PlaySE( SoundSE.SE_GMK_GOAL_OPEN );   }
                }
                else
                {
                    goal_model.Close();
                }
            }
        }
    }
}
