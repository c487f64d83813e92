/*
 * Collects a jewel when the player touches it: the object is removed from the stage,
 * PuzzleManager's ObtainPiece mission is updated with the jewel's area, and a collect sound plays.
 */
using UnityEngine;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickCollidePlayerJewel : GimmickEventBase
    {
        //=========================================================================
        // オーバーライド
        //=========================================================================

        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            if( _info == null || _info.running_gimmick_data == null )
            {   return true;   }

            // Kept in a local so the jewel's area can still be passed to the mission update after
            // the object is deleted.
            PuzzleStageController.PuzzleObjectData pod = _info.running_gimmick_data;
            AbstractManager<PuzzleStageController>.GetInstance().DeletePuzzleObject( pod.ObjectHandle );

            // ミッションの更新.
            PuzzleManager pzd_mng = PuzzleManager.GetInstance();
            pzd_mng.UpdateMission
            (
                MissionType.ObtainPiece,
                new object[]{ pod.CurrentArea }
            );

            // SE.
            AbstractManager<SoundManager>.GetInstance().PlaySE( SoundSE.SE_GMK_COLLECT_JEWEL );

            return true;
        }
    }
}
