/*
 * Moves a dragged object one cell toward where the touch was released and animates the move over
 * later frames. Begin shows an input guide arrow, picks the first free neighbouring cell from the
 * resolved drag vector, records the new area at once and creates the move enumerator. Loop
 * advances that enumerator each call until its completion callback sets the end flag, and End
 * reserves the fall and gimmick-use tasks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickDragSwipe : GimmickEventBase
    {
        public GimmickDragSwipe() : base() {}

        //=========================================================================
        // オーバーライド
        //=========================================================================
        
        private bool m_is_end_loop;
        private IEnumerator m_move_enm;

        public override void PreBegin( CEventInfo _info, GimmickEventController _ctrl )
        {
            // Reset on each start so a finished earlier drag cannot end this drag's loop or leave
            // its enumerator behind.
            m_is_end_loop = false;
            m_move_enm = null;
        }

        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            PuzzleStageController.PuzzleObjectData pod = _info.running_gimmick_data;
            // The object's view position is converted to an area and then back out of the stage's
            // turned frame so it can be compared with the touch area.
            IntVector2 depart_area = PuzzleStageController.ConvertTurnedAreaToArea
                ( PuzzleConfig.ConvertCoordinateToArea( pod.PuzzleObject.CachedTransform.localPosition ) );
            IntVector2 release_area = _info.ctrl_gmk_param.cur_touch_area;

            // 事前誘導のための矢印配置.
            UIInputGuide.eArrow arrow = GimmickEventUtil.FindArrowBlank( depart_area, UIInputGuide.eArrow.ALL );
            PuzzleStageController pzl_ctrl = AbstractManager<PuzzleStageController>.GetInstance();
            float stage_rot = -pzl_ctrl.ConvertStageRotationToDegree();
            AbstractManager<UIInputGuide>.GetInstance().SetArrowType( arrow, stage_rot );

            // 要素ベクトルを加算して、移動先があるなら移動する.
            if( depart_area != release_area )
            {
                IntVector2[] resolve_vec = GimmickEventUtil.ResolveVector( release_area - depart_area );
                foreach( var vec in resolve_vec )
                {
                    // Each component is clamped to -1..1, so only an adjacent cell is tried; a
                    // resolved vector of (3, 0) tries one cell along x. Cells that do not exist or
                    // are not blank on the front layer are skipped.
                    IntVector2 tri_space = depart_area + IntVector2.Clamp( vec, -1, 1 );
                    bool is_tri_space = pzl_ctrl.IsExistAndBlankArea( tri_space, Layer.Front );

                    // 移動できない！.
                    if( !is_tri_space )
                    {
                        continue;
                    }
                    
                    // 実体.
                    pzl_ctrl.SetPuzzleObjectAreaData( pod.ObjectHandle, tri_space, Layer.Front );

                    // 見た目.
                    m_move_enm = GimmickEventUtil.MovePuzzleObject( pod, tri_space, MoveAttr.Swipe, () =>
                    {
                        m_is_end_loop = true;
                    } );

                    // キャッシュ.
                    AddGimmickMove( _ctrl, tri_space );

                    // 先頭から来た順番に進む.
                    break;
                }
            }
            
            return !( m_move_enm == null );
        }

        public override bool Loop( CEventInfo _info, GimmickEventController _ctrl )
        {
            m_move_enm.MoveNext();
            return m_is_end_loop;
        }
        
        public override bool End( CEventInfo _info, GimmickEventController _ctrl )
        {
            // 移動する時だけ落下を予約する.
            ReserveFallTask( _ctrl );
            ReserveUseGimmick( _ctrl );
            return true;
        }
    }
}
