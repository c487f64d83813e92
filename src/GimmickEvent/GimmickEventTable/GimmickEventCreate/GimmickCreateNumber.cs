/*
 * Sets a number ball's displayed digit on creation from its object type, then passes the manager's
 * next ball number to the model. It returns true without change when there is no data and false
 * when there is no model.
 */
using UnityEngine;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickCreateNumber : GimmickEventBase
    {
        //=========================================================================
        // オーバーライド
        //=========================================================================

        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            PuzzleStageController.PuzzleObjectData pod = _info.running_gimmick_data;
            if( pod == null )
            {   return true;   }

            if( !IsExistsModel )
            {   return false;   }

            PuzzleManager pzd_mng = PuzzleManager.GetInstance();
            GimmickModelNumber number = GetModel<GimmickModelNumber>();
            if( number != null )
            {
                // オブジェクトの種類から数字を求める.
                int num = (int)pod.LayoutInfo.PuzzleObjectType - (int)PuzzleObjectType.Number;
                // The digit is the offset from PuzzleObjectType.Number: a layout type three past
                // it gives 3.
                number.SetNumber( num );
                number.ExecuteGetNumberEvent( pzd_mng.GetNextNumberBallNum() );
            }

            return true;
        }
    }
}
